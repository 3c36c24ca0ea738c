/*
 * Attaches an FlCheckButtonList to a GameObject that the root manager resolves to an FlBase,
 * together with "MOT_" and the camera chosen by the base class. It passes "OBJ_btn_checkButton00_"
 * in the position where the single-button components pass their hit-area path. Create builds the
 * list at most once while enabled, and Release frees it and clears _exist, so a later enable
 * builds a fresh list.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELVEFEN.Main.Utility
{
    /// <summary>
    ///  チェックボタンのリストを制御するコンポーネント
    /// </summary>
    public class FlCheckButtonListComponent : FlComponentBase
    {
        /// <summary>
        /// 設定情報
        /// </summary>
        private FlCheckButtonList _checkButtonList;
        public FlCheckButtonList CheckButtonList
        {
            get { return _checkButtonList; }
        }
        // --------------------------------------

        /// <summary>
        ///　初期化
        /// </summary>
        protected override void Create()
        {
            // 基底クラスの初期化
            base.Create();

            // 存在しない場合はFlCheckButtonList作らない
            if (!_exist)
            {
                return;
            }

            // 存在する場合はやめる
            if (_checkButtonList != null)
            {
                return;
            }

            // チェックボタンのリストを作る
            _checkButtonList = new FlCheckButtonList(_objectBase.Root, _objectBase.GameObject, _camera, "MOT_", "OBJ_btn_checkButton00_");

            // デバックを確認
            DebugValue();
        }

        /// <summary>
        /// FlCheckButtonList解放
        /// </summary>
        protected override void Release()
        {
            base.Release();

            // 設定情報が存在する場合は解放
            if (_checkButtonList != null)
            {
                _checkButtonList.Release();
                // Clearing the reference lets the next OnEnable-driven Create build a new list
                // instead of stopping at the non-null check.
                _checkButtonList = null;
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
