/*
 * Builds a row of page marker sprites inside an NGUI grid and highlights the current page. Init
 * must run before SetActivePageNo, because it creates the icon array. It clones the template
 * sprite once per page, sizes each clone, and repositions the grid.
 */
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// ページアイコン
    /// </summary>
    public class PageIcons : MonoBehaviour
    {
        #region Field

        [SerializeField]
        private UIGrid _iconsGrid;

        [SerializeField]
        private UISprite _iconOriginal;

        private UISprite[] _iconList;

        private const int DEFAULT_ICON_SIZE = 16;

        private const int DEFAULT_GRID_CELL_WIDTH = 26;

        #endregion


        #region Method

        public void Init(int pageNum, int iconSize = DEFAULT_ICON_SIZE, int gridCellWidth = DEFAULT_GRID_CELL_WIDTH)
        {
            _iconsGrid.cellWidth = gridCellWidth;

            _iconList = new UISprite[pageNum];
            var iconOriginalObj = _iconOriginal.gameObject;
            for (int i = 0; i < pageNum; i++)
            {
                // AddChild clones the template under the grid, so the template itself is never
                // used as a marker.
                var icon = NGUITools.AddChild(_iconsGrid.gameObject, iconOriginalObj).GetComponent<UISprite>();
                _iconList[i] = icon;
                icon.width = icon.height = iconSize;
            }

            _iconsGrid.Reposition();
        }


        /// <summary>
        /// 現在のページを設定
        /// </summary>
        /// <param name="pageNo"></param>
        public void SetActivePageNo(int pageNo)
        {
            for (int i = 0; i < _iconList.Length; i++)
            {
                // Page numbers are 1-based. With three icons and pageNo 2, only the second icon
                // uses the on sprite, and a pageNo of 0 or above the count leaves all icons off.
                _iconList[i].spriteName = (i + 1) == pageNo ? "carousel_marker_on" : "carousel_marker_off";
            }
        }

        #endregion
    }
}
