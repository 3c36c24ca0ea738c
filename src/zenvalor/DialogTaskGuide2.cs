/*
 * Shows a recycled scroll list of mission guide entries, where each row is a DialogTaskItem2, plus
 * a description label and a texture. The list side works as in DialogTaskGuide1. Start creates
 * holder slots and hooks InitScrollItem, the caller assigns CurrentList, and resetScrollWrap
 * derives the index range from its Count. UpdateDesc takes the first list entry and fills the
 * description label, and also the texture when the entry has an icon. SetTexture loads that
 * texture asynchronously through the resources manager and assigns it in the load callback.
 */
namespace Zenvalor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class DialogTaskGuide2 : MonoBehaviour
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
        [SerializeField]
        private UILabel _txtDesc;
        [SerializeField]
        private UITexture _texture;
        private const int SCROLL_ITEM_COUNT = 10;
        private const int HISTORY_ITEM_SPRITE_WIDTH = 767;
        private GameObject[] Items;
        private List<Wizard.ZenvalorMissionGuideData> _currentList;
        /// <summary>
        /// Reused by LoadTexture, which clears it on each call, so it holds exactly one path during
        /// a group load.
        /// </summary>
        private List<string> textureFilePath = new List<string>();

        private void Awake()
        {
        }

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

        /// <summary>
        /// Builds the unresolved NtMissionGuide path for filePath and waits on a group load of that
        /// single path, passing callBack through to the loader.
        /// </summary>
        private IEnumerator LoadTexture(string filePath, System.Action callBack)
        {
            this.textureFilePath.Clear();
            this.textureFilePath.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(filePath, Cute.ResourcesManager.AssetLoadPathType.NtMissionGuide, false));
            yield return base.StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(this.textureFilePath, callBack, true));
        }

        public void resetScrollWrap()
        {
            // As in DialogTaskGuide1, the range is -(Count-1)..0; five entries give minIndex -4.
            this.WrapContent.minIndex = -(this.CurrentList.Count - 1);
            this.WrapContent.maxIndex = 0;
            this.ScrollView.ResetPosition();
            this.WrapContent.resetItems();
            this.WrapScrollbar.ContentUpdate();
            this.ScrollView.ResetPosition();
            this.ScrollBar.gameObject.SetActive(true);
            this.ScrollView.UpdateScrollbars();
        }

        public void SetDescText(string text)
        {
            this._txtDesc.text = text;
        }

        public void SetDetph(int depth)
        {
            UIPanel panel = base.transform.GetComponent<UIPanel>();
            if (panel != null)
            {
                panel.depth = depth;
            }
            // The list panel sits one depth above the content panel.
            if ((this.ScrollView != null) && (this.ScrollView.panel != null))
            {
                this.ScrollView.panel.depth = depth + 1;
            }
        }

        /// <summary>
        /// Starts an asynchronous load of the unresolved path; the callback resolves the loaded
        /// path (true) and assigns the texture. If several calls overlap, each load assigns on
        /// completion, so the one that finishes last wins.
        /// </summary>
        public void SetTexture(string fileName)
        {
            Cute.ResourcesManager singleton = Cute.Toolbox.ResourcesManager;
            base.StartCoroutine(singleton.LoadAssetAsync(singleton.GetAssetTypePath(fileName, Cute.ResourcesManager.AssetLoadPathType.NtMissionGuide, false), () => {
                Texture texture = singleton.LoadObject<Texture>(singleton.GetAssetTypePath(fileName, Cute.ResourcesManager.AssetLoadPathType.NtMissionGuide, true), true, false);
                this._texture.mainTexture = texture;
            }));
        }

        public void Start()
        {
            this.CreateSomeItems();
            this.WrapContent.onInitializeItem = new UIWrapContent.OnInitializeItem(this.InitScrollItem);
            this.ScrollBar.m_WrapContents = this.WrapContent;
        }

        /// <summary>
        /// This is the complement of DialogTaskGuide1's filter: it keeps only entries whose
        /// isNormal is non-zero, and only when the list is empty.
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
                    if (pair.Value.isNormal != 0)
                    {
                        this._currentList.Add(pair.Value);
                    }
                }
            }
            this.CurrentList = this._currentList;
        }

        /// <summary>
        /// Slot mapping is the same as in DialogTaskGuide1: index = -realIndex, and out-of-range
        /// slots are hidden.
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

        /// <summary>
        /// Only the first entry feeds the description and texture. With an empty list nothing
        /// changes, and when icon is blank the texture keeps what it already had.
        /// </summary>
        public void UpdateDesc()
        {
            if (this.CurrentList.Count > 0)
            {
                Wizard.ZenvalorMissionGuideData data = this.CurrentList[0];
                if (data.icon != "")
                {
                    this.SetTexture(data.icon);
                }
                this.SetDescText(data.desc);
            }
        }

        private void UpdateItem(GameObject item, Wizard.ZenvalorMissionGuideData data, bool isLastItem)
        {
            // The component is added at runtime when the Item prefab lacks it.
            DialogTaskItem2 taskItem = item.GetComponent<DialogTaskItem2>();
            if (taskItem == null)
            {
                taskItem = item.AddComponent<DialogTaskItem2>();
            }
            taskItem._dragScrollView.scrollView = this.ScrollView;
            taskItem.UpdateItem(data, isLastItem);
            // _tips shows the tips of the most recently filled row.
            this._tips.text = data.tips;
        }

        public List<Wizard.ZenvalorMissionGuideData> CurrentList
        {
            get => 
                this._currentList;
            set
            {
                this._currentList = value;
                // The empty label is visible only when the assigned list has zero entries.
                this._emptyLabel.gameObject.SetActive(this._currentList.Count == 0);
            }
        }

        public ResourceHandler Handler { get; set; }
    }
}
