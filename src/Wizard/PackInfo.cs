/*
 * Models shop card pack data. PackInfo carries a list of PackConfig entries, and each entry
 * describes one pack with its child gachas, banners and purchase rewards. PackConfig derives
 * layout flags from its category and prerelease state, and picks which pack id to use for effect
 * and UI resources. It then builds the resource names for posters, logos and icons from those ids.
 * Purchase rewards are parsed from JSON on demand by SetSpecialPackRewardsList. The child gacha
 * entries decide whether any cost item is held and which id the icon uses.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Wizard
{
    public class PackInfo : HeaderData
    {
        /// <summary>
        /// Exposes the list created with the object, so it is never null and callers fill it in
        /// place.
        /// </summary>
        public List<PackConfig> dataList { get { return m_dataList; } }
        public int fake_limit { get; set; }

        private List<PackConfig> m_dataList = new List<PackConfig>();
    }

    public class PackBannerData
    {
        public string BannerFileName { get; set; }
        public string BannerTitle { get; set; }
    }

    public class PackConfig
    {
        public int PackId { get; set; }

        public int BasePackId { get; set; }

        public int GachaType { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public int SleeveId { get; set; }

        public int SpecialSleeveId { get; set; }

        public PackCategory Category { get; set; }

        public string info_url { get; set; }

        public int OverrideDrawEffectPackId { get; set; }

        public int OverrideUIEffectPackId { get; set; }

        public bool IsHideNotEnoughBuy { get; set; }

        public int OpenCount { get; set; }

        public int OpenCountLimit { get; set; }

        public RemainTime RemainTime { get; set; }

        public bool IsNew { get; set; }

        public int[] card_ids { get; set; }

        public GachaPointData GachaPointData { get; set; }

        public bool IsSpecialLayout
        {
            // True for special, limited special and legend packs; these use the long poster and
            // skip the pack point layout.
            get { return IsSpecialCardPack || IsLegendCardPack; }
        }

        public bool IsUseLongPoster
        {
            get
            {
                return IsSpecialLayout;
            }
        }

        public bool IsUsePackPointLayout
        {
            get
            {
                // The pack point layout is used only for ordinary packs that are not prerelease.
                return (IsSpecialLayout == false && IsPrerelease == false);
            }
        }

        public bool IsSpecialCardPack
        {
            get { return Category == PackCategory.SpecialCardPack || Category == PackCategory.LimitedSpecialCardPack; }
        }

        public bool IsLegendCardPack
        {
            get { return Category == PackCategory.LegendCardPack ; }
        }

        public int GetGachaIdForEffectResource()
        {
            // Ordinary, non-additional packs use their own id for draw effects. Special-layout
            // packs and additional pack ids use OverrideDrawEffectPackId instead.
            if (IsSpecialLayout == false && GachaUI.IsAdditionalPackId(this.PackId) == false)
            {
                return this.PackId;
            }
            else
            {
                return this.OverrideDrawEffectPackId;
            }
        }

        public int GetGachaIdForUIResource()
        {
            // Only special and limited special packs switch to OverrideUIEffectPackId. A legend
            // pack keeps its own id for UI but uses the override for draw effects.
            if (IsSpecialCardPack == false)
            {
                return this.PackId;
            }
            else
            {
                return this.OverrideUIEffectPackId;
            }
        }

        public bool IsPrerelease { get; set; }

        public NtSpecialPurchaseInfo NtSpecialPurchaseInfo{ get; set; }


        public List<PackChildGachaInfo> ChildGachaInfoList { get; } = new List<PackChildGachaInfo>();

        public List<PackBannerData> ListPackBanner { get; } = new List<PackBannerData>();
        
        public PrereleasePurchaseInfo PrereleasePurchaseInfo { get; set; }
        /// <summary>
        /// True only after SetSpecialPackRewardsList has found the reward key; before that the list
        /// is null.
        /// </summary>
        public bool IsExistSpecialPackPurchaseRewards { get { return SpecialPackRewardsList != null; } }
        public List<PurchaseRewardInfo> SpecialPackRewardsList { get; private set; }
        public void SetSpecialPackRewardsList(LitJson.JsonData parentJsonData)
        {
            // Without the key the method returns early and any list from an earlier call is kept.
            if (parentJsonData.Keys.Contains("gacha_purchase_reward") == false)
            {
                return;
            }
            // A fresh list replaces any previous one, so calling again does not append duplicates.
            SpecialPackRewardsList = new List<PurchaseRewardInfo>();
            var jsonDataArray = parentJsonData["gacha_purchase_reward"];
            for (int listIndex = 0; listIndex < jsonDataArray.Count; listIndex++)
            {
                var jsonData = jsonDataArray[listIndex];
                var purchaseReward = new PurchaseRewardInfo();

                var rewardInfoArray = jsonData["reward_list"];
                for (int rewardIndex = 0; rewardIndex < rewardInfoArray.Count; rewardIndex++) 
                {
                    var rewardInfo = new ShopCommonRewardInfo();
                    rewardInfo.Type = rewardInfoArray[rewardIndex]["reward_type"].ToInt();
                    rewardInfo.UserGoodsId = rewardInfoArray[rewardIndex]["reward_detail_id"].ToLong();
                    rewardInfo.Num = rewardInfoArray[rewardIndex]["reward_number"].ToInt();
                    purchaseReward.RewardInfoList.Add(rewardInfo);
                }

                // Integer division, so purchase_count 30 gives 3 and 25 gives 2. That number is
                // inserted into the Shop_0186 system text.
                var nth = jsonData["purchase_count"].ToInt() / 10;
                purchaseReward.PurchaseNthText = Data.SystemText.Get("Shop_0186", nth.ToString());

                purchaseReward.IsGet = jsonData["is_received"].ToBoolean();

                SpecialPackRewardsList.Add(purchaseReward);
            }
        }

        public string GetPackPosterTexturePath(bool isFetch)
        {
            var packId = GetGachaIdForUIResource();

            string resourceName;
            // Prerelease packs get a "_pre" suffix. For UI id 10001 that gives
            // "card_pack_10001_poster_pre", otherwise "card_pack_10001_poster".
            if (IsPrerelease == true)
            {
                resourceName = string.Format("card_pack_{0}_poster_pre", packId);
            }
            else
            {
                resourceName = string.Format("card_pack_{0}_poster", packId);
            }

            return Cute.Toolbox.ResourcesManager.GetAssetTypePath(resourceName, Cute.ResourcesManager.AssetLoadPathType.ShopCardPack, isFetch);
        }
        
        public string GetPackBounsPosterTexturePath(bool isFetch)
        {
            // Unlike the poster and title logo, the bonus poster has no prerelease variant.
            string resourceName = string.Format("card_pack_{0}_poster_bonus", GetGachaIdForUIResource());
            return Cute.Toolbox.ResourcesManager.GetAssetTypePath(resourceName, Cute.ResourcesManager.AssetLoadPathType.ShopCardPack, isFetch);
        }

        public string GetPackTitleLogoTexturePath(bool isFetch)
        {
            var packId = GetGachaIdForUIResource();
            string resourceName;
            if (IsPrerelease == true)
            {
                resourceName = string.Format("card_pack_{0}_logo_01_pre", packId);
            }
            else
            {
                resourceName = string.Format("card_pack_{0}_logo_01", packId);
            }
            return Cute.Toolbox.ResourcesManager.GetAssetTypePath(resourceName, Cute.ResourcesManager.AssetLoadPathType.ShopCardPack, isFetch);
        }

        public string GetPackIconTexturePath(bool isFetch)
        {
            // The icon uses the ticket id rather than the UI resource id, so a pack with a
            // multi-ticket child shows that child's goods id.
            var packId = GetTicketId();
            string resourceName = string.Format("card_pack_{0}_icon", packId);
            return Cute.Toolbox.ResourcesManager.GetAssetTypePath(resourceName, Cute.ResourcesManager.AssetLoadPathType.ShopCardPack, isFetch);
        }

        public string GetPackDrumrollLogoTexturePath(bool isFetch)
        {
            string resourceName = string.Format("card_pack_{0}_logo_02", GetGachaIdForUIResource());
            return Cute.Toolbox.ResourcesManager.GetAssetTypePath(resourceName, Cute.ResourcesManager.AssetLoadPathType.ShopCardPack, isFetch);
        }

        public bool EnableBuyPack()
        {
            bool ret = false;
            // Stops at the first child whose item count is positive. An empty child list gives
            // false.
            for (int i = 0; i < ChildGachaInfoList.Count; ++i)
            {
                if (0 < ChildGachaInfoList[i].CostGoodsCount)
                {
                    ret = true;
                    break;
                }
            }
            return ret;
        }

        public int GetTicketId()
        {
            int ticketId = this.PackId;
            // Uses the first multi-ticket child, casting its long goods id to int; with none, the
            // pack's own id is returned.
            var query = this.ChildGachaInfoList.Find(x => x.PackType == GachaUI.CardPackType.TICKET_MULTI);
            if (query != null)
            {
                ticketId = (int)query.UserGoodsId;
            }
            return ticketId;
        }
    }

    public class PackChildGachaInfo
    {
        public int GachaId { get; set; }
        public GachaUI.CardPackType PackType { get; set; }
        public int Cost { get; set; }
        public long UserGoodsId { get; set; }
        /// <summary>
        /// Looked up from PlayerStaticData on every read, so it always reflects the current item
        /// count for this goods id.
        /// </summary>
        public int CostGoodsCount { get { return PlayerStaticData.GetItemNum((int)UserGoodsId); } }
        public bool IsDailySingle { get; set; }
        public int AvailableCount { get; set; }
        public int daily_draw_max { get; set; }
        public int daily_draw { get; set; }
    }
}
