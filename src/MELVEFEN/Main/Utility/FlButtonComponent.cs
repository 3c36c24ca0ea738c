/*
 * Attaches an FlButton to a GameObject that the root manager resolves to an FlBase. The button is
 * built with the motion path "MOT_", the hit-area path "OBJ_hit", the camera chosen by the base
 * class and the OutOn button type. The base class runs Create on Awake and again on OnEnable, and
 * Release on OnDisable or OnDestroy, so the button is built once per enabled period and rebuilt
 * after a disable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELVEFEN.Main.Utility
{
    /// <summary>
    ///  FlButtonのコンポーネント
    /// </summary>
    public class FlButtonComponent : FlComponentBase
    {
        /// <summary>
        /// 設定情報
        /// </summary>
        private FlButton _button;
        /// <summary>
        /// Null until Create has run with a resolved FlBase, and null again after Release.
        /// </summary>
        public FlButton Button
        {
            get { return _button; }
        }
        // --------------------------------------

        /// <summary>
        ///　初期化
        /// </summary>
        protected override void Create()
        {
            // 基底クラスの初期化
            base.Create();

            // 存在しない場合はFlUIBase作らない
            if (!_exist) {
                return;
            }

            // 存在する場合はやめる
            if (_button != null) {
                return;
            }

            // ボタンを作る
            _button = new FlButton(_objectBase.Root, _objectBase.GameObject, _camera, "MOT_", "OBJ_hit", FlButton.ButtonTypes.OutOn);
            
            // デバックを確認
            DebugValue();
        }

        /// <summary>
        /// FlButton解放
        /// </summary>
        protected override void Release()
        {
            base.Release();

            // 設定情報が存在する場合は解放
            if (_button != null)
            {
                _button.Release();
                _button = null;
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
