/*
 * Shows a recycled scroll list of mission guide entries, where each row is a DialogTaskItem1.
 * Start builds SCROLL_ITEM_COUNT holder objects under the wrap content and routes its item
 * callback to InitScrollItem. The caller sets CurrentList and then calls resetScrollWrap.
 * resetScrollWrap reads CurrentList.Count to set the index range, so the list must be assigned
 * first. InitScrollItem maps each slot's non-positive realIndex to a list position and fills that
 * row through UpdateItem.
 */
namespace Zenvalor
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class DialogTaskGuide1 : MonoBehaviour
    {
        [SerializeField]
        private UIWrapContentWizard WrapContent;
        [SerializeField]
        private GameObject Item;
        [SerializeField]
        private UIScrollBarWrapContent ScrollBar;
        [SerializeField]
        private WrapContentsScrollBarSize WrapScrollbar;
        [SerializeField]
        private UIScrollView ScrollView;
        [SerializeField]
        private UILabel _emptyLabel;
        [SerializeField]
        private UILabel _tips;
        /// <summary>
        /// This is the number of reusable holder slots, not the list length; longer lists reuse
        /// these slots as the view scrolls.
        /// </summary>
        private const int SCROLL_ITEM_COUNT = 10;
        private const int HISTORY_ITEM_SPRITE_WIDTH = 767;
        private GameObject[] Items;
        private List<Wizard.ZenvalorMissionGuideData> _currentList;

        private void Awake()
        {
        }

        /// <summary>
        /// Each holder is an empty object with an identity local transform on the wrap content's
        /// layer, holding one clone of Item as child 0, which InitScrollItem reads.
        /// </summary>
        private void CreateSomeItems()
        {
            this.Items = new GameObject[SCROLL_ITEM_COUNT];
            for (int i = 0; i < SCROLL_ITEM_COUNT; i++)
            {
                GameObject holder = new GameObject();
                Transform holderTransform = holder.transform;
                holderTransform.parent = this.WrapContent.transform;
                holderTransform.localPosition = Vector3.zero;
                holderTransform.localRotation = Quaternion.identity;
                holderTransform.localScale = Vector3.one;
                holder.layer = this.WrapContent.gameObject.layer;
                NGUITools.AddChild(holder, this.Item).SetActive(true);
                holder.SetActive(true);
                this.Items[i] = holder;
            }
        }

        public void resetScrollWrap()
        {
            // The indices run from -(Count-1) up to 0, so realIndex is never positive. For
            // example, three entries give minIndex -2 and maxIndex 0.
            this.WrapContent.minIndex = -(this.CurrentList.Count - 1);
            this.WrapContent.maxIndex = 0;
            this.ScrollView.ResetPosition();
            this.WrapContent.resetItems();
            this.WrapScrollbar.ContentUpdate();
            this.ScrollView.ResetPosition();
            this.ScrollBar.gameObject.SetActive(true);
            this.ScrollView.UpdateScrollbars();
        }

        public void SetDetph(int depth)
        {
            // The scroll view's panel goes one above this panel, so the list draws over the rest
            // of the content.
            UIPanel panel = base.transform.GetComponent<UIPanel>();
            if (panel != null)
            {
                panel.depth = depth;
            }
            if ((this.ScrollView != null) && (this.ScrollView.panel != null))
            {
                this.ScrollView.panel.depth = depth + 1;
            }
        }

        public void Start()
        {
            this.CreateSomeItems();
            this.WrapContent.onInitializeItem = new UIWrapContent.OnInitializeItem(this.InitScrollItem);
            this.ScrollBar.m_WrapContents = this.WrapContent;
        }

        /// <summary>
        /// Fills the list from master data only when it is empty, keeping entries whose isNormal is
        /// 0, and assigns it through CurrentList so the empty label is updated.
        /// </summary>
        private void initData()
        {
            if (this._currentList == null)
            {
                this._currentList = new List<Wizard.ZenvalorMissionGuideData>();
            }
            if (this._currentList.Count == 0)
            {
                foreach (KeyValuePair<int, Wizard.ZenvalorMissionGuideData> pair in Wizard.Data.Master.ZenvalorMissionGuideDic)
                {
                    if (pair.Value.isNormal == 0)
                    {
                        this._currentList.Add(pair.Value);
                    }
                }
            }
            this.CurrentList = this._currentList;
        }

        /// <summary>
        /// realIndex is negated to get the list position, so realIndex -2 shows entry 2. Slots
        /// outside 0..Count-1 are hidden instead of filled.
        /// </summary>
        private void InitScrollItem(GameObject obj, int wrapIndex, int realIndex)
        {
            GameObject item = obj.transform.GetChild(0).gameObject;
            if ((-realIndex < 0) || (-realIndex >= this.CurrentList.Count))
            {
                item.SetActive(false);
            }
            else
            {
                item.SetActive(true);
                int index = -realIndex;
                this.UpdateItem(item, this.CurrentList[index], index == (this.CurrentList.Count - 1));
            }
        }

        private void UpdateItem(GameObject item, Wizard.ZenvalorMissionGuideData data, bool isLastItem)
        {
            // The component is added at runtime when the Item prefab lacks it.
            DialogTaskItem1 taskItem = item.GetComponent<DialogTaskItem1>();
            if (taskItem == null)
            {
                taskItem = item.AddComponent<DialogTaskItem1>();
            }
            // Dragging on the row is forwarded to this list's scroll view, so rows scroll the list
            // instead of swallowing the drag.
            taskItem._dragScrollView.scrollView = this.ScrollView;
            taskItem.UpdateItem(data, isLastItem);
            // _tips is shared by all rows, so it shows the tips of whichever entry was filled most
            // recently.
            this._tips.text = data.tips;
        }

        /// <summary>
        /// The setter needs a non-null list, and it shows _emptyLabel exactly when the list has
        /// zero entries.
        /// </summary>
        public List<Wizard.ZenvalorMissionGuideData> CurrentList
        {
            get => 
                this._currentList;
            set
            {
                this._currentList = value;
                this._emptyLabel.gameObject.SetActive(this._currentList.Count == 0);
            }
        }

        public ResourceHandler Handler { get; set; }
    }
}
