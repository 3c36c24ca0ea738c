/*
 * Attaches an FlImageNumber to a GameObject that the root manager resolves to an FlBase, built
 * from the paths "MOT_", "OBJ_typ_num00_" and "MOT_typ_num00". Unlike the button components it
 * passes no camera, although the base class still picks one during Create. The number is built
 * once per enabled period and is released, with _exist cleared, on disable or destroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELVEFEN.Main.Utility
{
    public class FlImageNumberComponent : FlComponentBase
    {
        /// <summary>
        /// 設定情報
        /// </summary>
        private FlImageNumber _imageNumber;
        public FlImageNumber ImageNumber
        {
            get { return _imageNumber; }
        }
        // --------------------------------------

        /// <summary>
        /// override: 初期化
        /// </summary>
        protected override void Create()
        {
            // 基底クラスの初期化
            base.Create();

            // 存在しない場合はFlImageNumber作らない
            if (!_exist)
            {
                return;
            }

            // 存在する場合はやめる
            if (_imageNumber != null)
            {
                return;
            }

            // リソースをとる
            _imageNumber = new FlImageNumber(_objectBase.Root, _objectBase.GameObject, "MOT_", "OBJ_typ_num00_", "MOT_typ_num00");
            
            // デバックを確認
            DebugValue();
        }

        /// <summary>
        /// overrides: 開放
        /// </summary>
        protected override void Release()
        {
            base.Release();

            // 設定情報が存在する場合は解放
            if (_imageNumber != null)
            {
                _imageNumber.Release();
                _imageNumber = null;
            }

            // 無効判定に変更
            _exist = false;
        }

        // ----- デバッグ用 ------------------------------------ 

        /// <summary>
        /// overrides ; デバッグ値
        /// </summary>
        protected override void DebugValue()
        {

        }
    }
}
