/*
 * Builds the visible reward cells for a product. The first five rewards are taken and reordered so
 * sleeves come before emblems, then bound to cached cell objects. Sleeve and emblem cells live in
 * separate pools cloned from two template objects, and the pools only grow. Every call first hides
 * the templates and all pooled cells, then reactivates just the cells it fills. When the
 * serialized flag is on, each cell also shows whether the player already owns that item.
 */
namespace Wizard
{
    using System.Collections.Generic;
    using UnityEngine;

    public class CardSleeveRewardView : MonoBehaviour
    {
        private const int MAX_VIEW_REWARD = 5;

        [SerializeField]
        private CardSleeveRewardItem _sleeveItemOriginal;

        [SerializeField]
        private CardSleeveRewardItem _emblemItemOriginal;

        [SerializeField]
        private bool _enableAlreadyGetCheck;

        /// <summary>
        /// Pools are reused across calls and indexed in order of use, so the n-th sleeve of a call
        /// always gets the n-th sleeve cell.
        /// </summary>
        private List<CardSleeveRewardItem> _sleeveItemList = new List<CardSleeveRewardItem>();

        private List<CardSleeveRewardItem> _emblemItemList = new List<CardSleeveRewardItem>();

        public List<CardSleeveRewardItem> SetRewardItems(List<ShopCommonRewardInfo> infoList, GameObject parent)
        {
            var viewRewardInfoList = this.GetViewRewardList(infoList);
            var sortedViewRewardInfoList = this.SortRewardList(viewRewardInfoList);

            // Hiding everything first keeps cells left over from a longer earlier list from
            // staying visible.
            this.HideAllItems();
            var currentSleeveItemIndex = 0;
            var currentEmblemItemIndex = 0;
            var rewardItems = new List<CardSleeveRewardItem>();
            // Example: rewards [emblem, sleeve, emblem] with empty pools yield sleeve cell 0 and
            // emblem cells 0 and 1, all three newly cloned. A repeat call reuses the same three.
            for (var i = 0; i < sortedViewRewardInfoList.Count; i++)
            {
                CardSleeveRewardItem sleeveItem = null;
                switch ((UserGoods.Type)sortedViewRewardInfoList[i].Type)
                {
                    case UserGoods.Type.Sleeve:
                        if (currentSleeveItemIndex < _sleeveItemList.Count)
                        {
                            sleeveItem = _sleeveItemList[currentSleeveItemIndex];
                        }
                        else
                        {
                            // A new clone is kept for later calls and stays under the parent of
                            // the call that created it, even if later calls pass another parent.
                            // The z of 10 is set only on sleeve clones.
                            sleeveItem = NGUITools.AddChild(parent, this._sleeveItemOriginal.gameObject).GetComponent<CardSleeveRewardItem>();
                            sleeveItem.transform.localPosition = new Vector3(sleeveItem.transform.localPosition.x, sleeveItem.transform.localPosition.y, 10);
                            _sleeveItemList.Add(sleeveItem);
                        }
                        if (_enableAlreadyGetCheck)
                            {
                                var sleeve = Data.Master.SleeveMgr.Get(sortedViewRewardInfoList[i].UserGoodsId);
                                sleeveItem.SetArleadyGetVisible(sleeve.IsAcquired);
                            }
                        currentSleeveItemIndex++;
                        break;
                    case UserGoods.Type.Emblem:
                        if (currentEmblemItemIndex < _emblemItemList.Count)
                        {
                            sleeveItem = _emblemItemList[currentEmblemItemIndex];
                        }
                        else
                        {
                            sleeveItem = NGUITools.AddChild(parent, this._emblemItemOriginal.gameObject).GetComponent<CardSleeveRewardItem>();
                            _emblemItemList.Add(sleeveItem);
                            
                        }
                        if (_enableAlreadyGetCheck)
                            {
                                var emblem = Data.Master.EmblemMgr.Get(sortedViewRewardInfoList[i].UserGoodsId);
                                sleeveItem.SetArleadyGetVisible(emblem.IsAcquired);
                            }
                        currentEmblemItemIndex++;
                        break;
                    default:
                        break;
                }
                // Rewards of any type other than sleeve or emblem get no cell and are left out of
                // the returned list.
                if (sleeveItem != null)
                {
                    sleeveItem.gameObject.SetActive(true);
                    sleeveItem.SetReward(sortedViewRewardInfoList[i]);
                    rewardItems.Add(sleeveItem);
                }
            }
            return rewardItems;
        }

        /// <summary>
        /// Copies at most the first five entries, and an empty list gives an empty result. Entries
        /// past five are dropped before sorting, so a sixth sleeve never displaces an earlier
        /// emblem.
        /// </summary>
        private List<ShopCommonRewardInfo> GetViewRewardList(List<ShopCommonRewardInfo> infoList)
        {
            var viewRewardInfoList = new List<ShopCommonRewardInfo>();
            for (var i = 0; i < infoList.Count; i++)
            {
                if (i >= MAX_VIEW_REWARD)
                {
                    break;
                }
                viewRewardInfoList.Add(infoList[i]);
            }
            return viewRewardInfoList;
        }

        /// <summary>
        /// Two filter passes keep the relative order within each type and drop entries of any other
        /// type.
        /// </summary>
        private List<ShopCommonRewardInfo> SortRewardList(List<ShopCommonRewardInfo> infoList)
        {
            var sortedList = new List<ShopCommonRewardInfo>();
            sortedList.AddRange(infoList.FindAll(info => info.Type == (int)UserGoods.Type.Sleeve));
            sortedList.AddRange(infoList.FindAll(info => info.Type == (int)UserGoods.Type.Emblem));
            return sortedList;
        }

        private void HideAllItems()
        {
            // The templates are deactivated as well, so only cloned cells are ever shown.
            this._sleeveItemOriginal.gameObject.SetActive(false);
            this._emblemItemOriginal.gameObject.SetActive(false);
            for (var i = 0; i < this._sleeveItemList.Count; i++)
            {
                this._sleeveItemList[i].gameObject.SetActive(false);
            }
            for (var i = 0; i < this._emblemItemList.Count; i++)
            {
                this._emblemItemList[i].gameObject.SetActive(false);
            }
        }
    }
}
