/*
 * Base sequence for attaching a forecast icon to a card view. At construction it removes any child
 * with the icon name and reserves the slot. It then registers a shared-resource load and an
 * instant step that, only if the reservation still holds, instantiates, activates and attaches the
 * icon, then calls Setup.
 */
using Wizard.Battle.Resource;
using UnityEngine;

namespace Wizard.Battle.View.Vfx {
    /// <summary>
    /// フォーキャストアイコンを追加する処理。
    /// </summary>
    public abstract class ForecastIconVfxBase : SequentialVfxPlayer {
        protected readonly IBattleCardView _view;

        public const float OFFSET_Z = -0.1f;

        protected ForecastIconVfxBase(IBattleCardView view, IBattleResourceMgr resourceMgr) {
            _view = view;

            // view.HasReservedAttachChild等への参照を見る限り、一度DestroyChildを呼んで消さないといけないみたい
            view.DestroyChild(FORECAST_ICON_NAME);
            view.ReserveAttachChild(FORECAST_ICON_NAME);

            var loadIconMaterial = resourceMgr.LoadShardObject(ResourcePath, false);
            Register(loadIconMaterial);
            Register(InstantVfx.Create(() => {
                if (!view.HasReservedAttachChild(FORECAST_ICON_NAME)) return;
                var icon = resourceMgr.InstantiateSharedObject(ResourcePath);
                icon.SetActive(true);
                view.AttachChild(FORECAST_ICON_NAME, icon);

                Setup(icon);
            }));
        }

        protected abstract string FORECAST_ICON_NAME { get; }
        protected abstract string ResourcePath       { get; }

        protected virtual void Setup(GameObject iconObject) {
            // Placed at the view's forecast position, moved 0.1 toward negative z.
            iconObject.transform.localPosition = _view.ForecastIconPosition + new Vector3(0, 0, OFFSET_Z);
            iconObject.transform.localScale    = _view.ForecastIconScale;
            iconObject.transform.localRotation = Quaternion.identity;
        }
    }
}
