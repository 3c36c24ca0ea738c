/*
 * A setting-dialog row that wraps one UIGrid and exposes its arrangement, cell width and cell
 * height through getter and setter pairs. AddChangeCallback and SetActive_SeparatorLine have empty
 * bodies, so callbacks passed to this row are dropped and separator requests have no effect.
 */
using UnityEngine;

namespace Wizard.Dialog.Setting
{
    /// <summary>
    /// 設定値アイテム グリッド
    /// </summary>
    public class ItemGrid : Item
    {
        /// <summary> アイテムグリッド</summary>
        [SerializeField] private UIGrid _grid;


        /// <summary>グリッドを取得します。</summary>
        public UIGrid GetUIGrid()
        {
            // Returns the serialized grid itself, so changes made through it act on the same grid
            // these setters change.
            return _grid;
        }

        /// <summary>アレンジメントを設定します。</summary>
        public void SetArangement(UIGrid.Arrangement arrangement)
        {
            _grid.arrangement = arrangement;
        }

        /// <summary>アレンジメント取得します。</summary>
        public UIGrid.Arrangement GetArrangement()
        {
            return _grid.arrangement;
        }

        /// <summary>表示するセルの幅を設定します。</summary>
        public void SetCellWidth(float width)
        {
            _grid.cellWidth = width;
        }

        /// <summary>セルの幅を取得します。</summary>
        public float GetCellWidth()
        {
            return _grid.cellWidth;
        }

        /// <summary>表示するセルの高さを設定します。</summary>
        public void SetCellHeight(float height)
        {
            _grid.cellHeight = height;
        }

        /// <summary>セルの高さを取得します。</summary>
        public float GetCellHeight()
        {
            return _grid.cellHeight;
        }


        /// <summary>変更時のコールバックを追加します。</summary>
        public override void AddChangeCallback(EventDelegate.Callback callback)
        {
        }

        /// <summary>
        /// A grid row has no separator line, so this body is empty.
        /// </summary>
        public override void SetActive_SeparatorLine(bool isActive)
        {

        }
    }
}
