/*
 * Abstract base for the battle log tabs, built on NGUI. It holds the shared window, panel, title,
 * scroll view and grid references that each subclass drives from its Show override. CachePosY
 * records the scroll view's top-aligned resting Y, and subclasses guard it with
 * _isPosYDefaultCached so it runs once. ScrollBottom lays the grid out again and snaps the view to
 * the newest entries. SortLogItem renames the children by sibling order so that numeric comparers
 * can parse their names.
 */
using UnityEngine;

namespace Wizard.Battle.UI
{
    public abstract class BattleLogTabBase : MonoBehaviour
    {
        [SerializeField]
        public GameObject BattleWindow;
        [SerializeField]
        public UIPanel MainPanel;
        [SerializeField]
        public UILabel MainPanelTitle;
        [SerializeField]
        public UIScrollView ScrollView;
        [SerializeField]
        public UIGrid LogGrid;
        [SerializeField]
        protected UISprite _lowerLine;

        public float _posYDefault;
        protected bool _isPosYDefaultCached;

        public abstract void Show();

        public void SetActiveLogItemAll(bool isActive)
        {
            for (int i = 0; i < LogGrid.transform.childCount; i++)
            {
                GameObject go = LogGrid.transform.GetChild(i).gameObject;
                // Children already in the requested state are skipped, so SetActive is called only
                // on those that change.
                if (go.activeSelf == isActive) continue;
                go.SetActive(isActive);
            }
        }

        protected void CachePosY()
        {
            var temp = ScrollView.contentPivot;
            // The pivot is forced to Top only for this reset, so the recorded Y is the top-aligned
            // position; the caller's pivot is restored afterwards so later resets keep their own
            // alignment.
            ScrollView.contentPivot = UIWidget.Pivot.Top;
            ScrollView.ResetPosition();
            _posYDefault = ScrollView.transform.localPosition.y;
            _isPosYDefaultCached = true;
            ScrollView.contentPivot = temp;
        }

        protected void ScrollBottom()
        {
            LogGrid.Reposition();
            ScrollView.InvalidateBounds();
            // When the content is taller than the view, the view is pinned to the bottom so the
            // latest entries are visible. A short list stays top-aligned instead of being pushed
            // down.
            ScrollView.contentPivot = ScrollView.shouldMoveVertically
                ? UIWidget.Pivot.Bottom
                : UIWidget.Pivot.Top;
            ScrollView.ResetPosition();
        }


        public virtual void SortLogItem()
        {
            for (int i = 0; i < LogGrid.transform.childCount; i++)
            {
                // Names become 1-based positions ("1", "2", ...), which the custom sort comparers
                // read back with int.Parse.
                LogGrid.transform.GetChild(i).gameObject.name = (i + 1).ToString();
            }

            LogGrid.Reposition();
        }

    }
}
