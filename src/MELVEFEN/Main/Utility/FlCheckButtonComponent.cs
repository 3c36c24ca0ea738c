/*
 * Attaches an FlCheckButton to a GameObject that the root manager resolves to an FlBase, using the
 * motion path "MOT_", the hit-area path "OBJ_hit" and the camera chosen by the base class. The
 * check button lives from the first Create after enabling until Release. Release drops it and
 * clears _exist, so the base class's OnDestroy that follows a disable does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELVEFEN.Main.Utility
{
    /// <summary>
    ///  チェックボタンを制御するコンポーネント
    /// </summary>
    public class FlCheckButtonComponent : FlComponentBase
    {
        /// <summary>
        /// 設定情報
        /// </summary>
        private FlCheckButton _checkButton;
        public FlCheckButton CheckButton
        {
            get { return _checkButton; }
        }
        // --------------------------------------

        /// <summary>
        ///　初期化
        /// </summary>
        protected override void Create()
        {
            // 基底クラスの初期化
            base.Create();

            // 存在しない場合はFlCheckButton作らない
            if (!_exist)
            {
                return;
            }

            // 存在する場合はやめる
            if (_checkButton != null)
            {
                // Awake and OnEnable both run Create, so this return stops the second call from
                // replacing the check button that was already built.
                return;
            }

            // チェックボタンを作る
            _checkButton = new FlCheckButton(_objectBase.Root, _objectBase.GameObject, _camera, "MOT_", "OBJ_hit");

            // デバックを確認
            DebugValue();
        }

        /// <summary>
        /// FlCheckButton解放
        /// </summary>
        protected override void Release()
        {
            base.Release();

            // 設定情報が存在する場合は解放
            if (_checkButton != null)
            {
                _checkButton.Release();
                _checkButton = null;
            }

            // 無効判定に変更
            _exist = false;
        }

        // ----- デバッグ用 ------------------------------------ 

        /// <summary>
        /// デバッグ値
        /// </summary>
        protected override void DebugValue()
        {

        }
    }
}
