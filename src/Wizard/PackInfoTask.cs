/*
 * Rebuilds the client's pack list from the pack configuration response. On failure, Parse returns
 * the base result and leaves the data untouched. On success, it clears Data.PackInfo.dataList and
 * builds one PackConfig per pack_config_list entry, with its banners, card ids and child gachas.
 * It then sorts the list by PackId descending and moves one additional pack next to its partner.
 * Last, it records optional first-transition data, whose serial PackFirstTransition checks and
 * saves through PlayerPrefs, and sets NeedsFooterBadgeIcon.
 */
using System;
using System.Collections.Generic;
using Cute;
using LitJson;
using Monster.Library;
using Wizard;
using Wizard.Lottery;
using static Cute.Toolbox;
using System.Linq;
using NtBattlePass;

namespace Wizard
{
    public class PackInfoTask : BaseTask
    {
        /// <summary>
        /// The API type comes from the caller, so the same parsing serves every type the task is
        /// constructed with.
        /// </summary>
        public PackInfoTask(ApiType.Type apiType)
        {
            type = apiType;
        }

        public void SetParameter()
        {
            var param = new PackInfoTaskParam();
            Params = param;
        }

        //if need to open footer badge icon
        public bool NeedsFooterBadgeIcon = false;
        protected override int Parse()
        {
            int functionResult = base.Parse();
            if (functionResult != Const.FUNCTION_RESULT_TRUE)
            {
                return functionResult;
            }

            // Cleared first, so each successful response replaces the list instead of appending to
            // it. fake_limit falls back to 0 when absent.
            Data.PackInfo.dataList.Clear();
            if (ResponseData["data"].Keys.Contains("fake_limit"))
            {
                Data.PackInfo.fake_limit = ResponseData["data"]["fake_limit"].ToInt();
            }
            else
            {
                Data.PackInfo.fake_limit = 0;
            }

            // すり抜け祈願情報
            var packInfoData = ResponseData["data"]["pack_config_list"];  
            for (int i = 0; i < packInfoData.Count; i++)
            {
                var packConfigData = packInfoData[i];
                PackConfig packConfig = new PackConfig();
                packConfig.PackId = packConfigData["parent_gacha_id"].ToInt();
                packConfig.BasePackId = packConfigData["base_pack_id"].ToInt();
                packConfig.GachaType = packConfigData["gacha_type"].ToInt();
                if (packConfigData["gacha_detail"] != null)
                {
                    // The server text holds a literal backslash followed by n, and each such pair
                    // becomes a real line break. A null gacha_detail leaves Description unset.
                    var replacedText = packConfigData["gacha_detail"].ToString().Replace("\\n", "\n");
                    packConfig.Description = replacedText;
                }
				packConfig.Category = (PackCategory)Enum.ToObject(typeof(PackCategory), packConfigData["pack_category"].ToInt());
                packConfig.RemainTime = new RemainTime(packConfigData["complete_date"].ToString(), ResponseData["data_headers"]["servertime"].ToDouble());
                packConfig.IsHideNotEnoughBuy = packConfigData ["is_hide"].ToBoolean ();
                packConfig.OpenCount = packConfigData ["open_count"].ToInt();
                packConfig.OpenCountLimit = packConfigData["open_count_limit"].ToInt();
                // Special card packs with PackId 90001 or above take their title from card set
                // 90002; every other pack uses its own id. For example, special pack 90005 looks
                // up "90002", while normal pack 10003 looks up "10003".
                var tempPackId = packConfig.IsSpecialCardPack && packConfig.PackId >= 90001 ? 90002 : packConfig.PackId;
                packConfig.Title = Data.Master.CardSetNameMgr.Get(tempPackId.ToString()).LongName;
                if (packConfigData.Keys.Contains("sleeve_id"))
                {
                    packConfig.SleeveId = packConfigData["sleeve_id"].ToInt();
                }
                else
                {
                    // Without sleeve_id, the sleeve defaults to 3000011; the special sleeve on the
                    // next line uses the same fallback.
                    packConfig.SleeveId = 3000011;
                }

                packConfig.SpecialSleeveId = packConfigData.Keys.Contains ("special_sleeve_id") ? packConfigData ["special_sleeve_id"].ToInt () : 3000011;
                //メイン画面カード演出
                if (packConfigData["override_draw_effect_pack_id"] != null)
                {
                    packConfig.OverrideDrawEffectPackId = packConfigData["override_draw_effect_pack_id"].ToInt();
                }
                //ガチャごとに引く際の排出演出
                if (packConfigData["override_ui_effect_pack_id"] != null)
                {
                    packConfig.OverrideUIEffectPackId = packConfigData["override_ui_effect_pack_id"].ToInt();
                }
                // Each banner's dialog_title is a system text key, resolved through
                // Data.SystemText before it is stored.
                JsonData packBannerData = packConfigData["cardpack_banner_list"];
                for (int j = 0; j < packBannerData.Count; ++j)
                {
                    PackBannerData info = new PackBannerData();
                    info.BannerFileName = packBannerData[j]["banner_name"].ToString();
                    info.BannerTitle = Data.SystemText.Get(packBannerData[j]["dialog_title"].ToString());
                    packConfig.ListPackBanner.Add(info);
                }
                if (packConfigData["gacha_point"] != null)
                {
                    packConfig.GachaPointData = new GachaPointData(packConfigData["gacha_point"]);
                }
                packConfig.IsNew = packConfigData["is_new"].ToBoolean();
                // A missing info_url becomes an empty string rather than staying unset.
                if (packConfigData.Keys.Contains("info_url"))
                {
                    packConfig.info_url = packConfigData["info_url"].ToString();
                }
                else
                {
                    packConfig.info_url = "";
                }

                // Missing card_ids produce an empty array, so the field is always allocated.
                if (packConfigData.Keys.Contains("card_ids"))
                {
                    JsonData datas = packConfigData["card_ids"];
                    packConfig.card_ids = new int[datas.Count];
                    for (int j = 0; j < datas.Count; j++)
                    {
                        packConfig.card_ids[j] = (int)datas[j];
                    }
                }
                else
                {
                    packConfig.card_ids = new int[0];
                }

                // ガチャID、ガチャタイプ、単発価格
                JsonData childGachaInfoData = packConfigData["child_gacha_info"];
                // One PackChildGachaInfo is added per child_gacha_info row. item_id is read only
                // when present, and is_daily_single, daily_draw_max and daily_draw fall back to
                // false or 0.
                for (int j = 0; j < childGachaInfoData.Count; j++)
                {
                    var childGachaInfoRow = childGachaInfoData[j];
                    PackChildGachaInfo childGachaInfo = new PackChildGachaInfo();
                    childGachaInfo.GachaId = childGachaInfoRow["gacha_id"].ToInt();
                    childGachaInfo.PackType = (GachaUI.CardPackType)childGachaInfoRow["type_detail"].ToInt();
                    childGachaInfo.Cost = childGachaInfoRow["cost"].ToInt();
                    if (childGachaInfoRow.Keys.Contains("item_id"))
                    {
                        childGachaInfo.UserGoodsId = childGachaInfoRow["item_id"].ToLong();
                    }
                    if (childGachaInfoRow.Keys.Contains("is_daily_single"))
                    {
                        childGachaInfo.IsDailySingle = childGachaInfoRow["is_daily_single"].ToBoolean();
                    }
                    else
                    {
                        childGachaInfo.IsDailySingle = false;
                    }

                    //直前の存在チェックをしても、なぜかnull入ってきた...
                    childGachaInfo.AvailableCount = childGachaInfoRow.GetValueOrDefault("purchase_limit_count", 0);

                    // AvailableCount just above defaults to 0 through GetValueOrDefault; the
                    // footer badge check at the end reads that value.
                    if (childGachaInfoRow.Keys.Contains("daily_draw_max"))
                    {
                        childGachaInfo.daily_draw_max = (int)childGachaInfoRow["daily_draw_max"];
                    }
                    else
                    {
                        childGachaInfo.daily_draw_max = 0;
                    }
                    if (childGachaInfoRow.Keys.Contains("daily_draw"))
                    {
                        childGachaInfo.daily_draw = (int)childGachaInfoRow["daily_draw"];
                    }
                    else
                    {
                        childGachaInfo.daily_draw = 0;
                    }
                    packConfig.ChildGachaInfoList.Add(childGachaInfo);
                }

                //[Prerelease:仮] ガチャの種別が[Prerelease]の場合は[PrereleasePurchaseInfo]をコンストラクトしておく
                packConfig.IsPrerelease = packConfigData["is_pre_release"].ToBoolean();
                // PrereleasePurchaseInfo is created only for prerelease packs, using the header
                // server time.
                if (packConfig.IsPrerelease)
                {
                    packConfig.PrereleasePurchaseInfo = new PrereleasePurchaseInfo(packConfigData["pre_release_gacha_info"], ResponseData["data_headers"]["servertime"].ToDouble());
                }

                //合成優先券
                packConfig.SetSpecialPackRewardsList(packConfigData);

                // Special grace purchase info is likewise optional and built with the header
                // server time.
                if (packConfigData.Keys.Contains("special_grace_gacha_info"))
                    packConfig.NtSpecialPurchaseInfo = new NtSpecialPurchaseInfo(packConfigData["special_grace_gacha_info"], ResponseData["data_headers"]["servertime"].ToDouble());


                Data.PackInfo.dataList.Add(packConfig);
            }

            // IDが大きい順にソート(NOTE:経皿、通常祈願同士のソート順が変わるので、一旦これは変えない)
            Data.PackInfo.dataList.Sort((x, y) => y.PackId.CompareTo(x.PackId));

            // [rase 成長の儀]は[運命の祈願2]よりも後に連なるように並び替え
            int thRaseIndex = Data.PackInfo.dataList.FindIndex(p => GachaUI.IsAdditionalPackId(p.PackId));
            // Only the first additional pack found is moved. Example: suppose the sorted ids are
            // 15003, 10004, 10003 and 15003 is the additional pack. It is removed, packThNumber is
            // 3, and 10003 is found at index 1 of the shortened list, giving 10004, 15003, 10003.
            // If no partner exists, the pack goes back to its old index.
            if (thRaseIndex >= 0)
            {
                PackConfig packConfig = Data.PackInfo.dataList[thRaseIndex];
                Data.PackInfo.dataList.Remove(packConfig);
                int packThNumber = packConfig.PackId - 15000;
                int insertIndex = Data.PackInfo.dataList.FindIndex(p => p.PackId - 10000 == packThNumber);
                Data.PackInfo.dataList.Insert(insertIndex >= 0 ? insertIndex : thRaseIndex, packConfig);
            }

            //[バトルパス] 体験PVオーブ演出
            if (ResponseData["data"].Keys.Contains("pack_first_transition_data"))
            {
                var packFirstTransitionData = ResponseData["data"]["pack_first_transition_data"];
                var serialId = packFirstTransitionData["serial_id"].ToInt();
                var packId = packFirstTransitionData["pack_id"].ToInt();
                // Assigned only when pack_first_transition_data is present. Otherwise the property
                // keeps its current value, which is null on a new task.
                PackFirstTransitionData = new PackFirstTransition(serialId, packId);
            }

            // True when any child gacha of any pack has AvailableCount above 0; false for an empty
            // list.
            NeedsFooterBadgeIcon = Data.PackInfo.dataList.Any((config) => { return config.ChildGachaInfoList.Any((child) => { return child.AvailableCount > 0; }); });


            return functionResult;
        }

        public PackFirstTransition PackFirstTransitionData { get; private set; }

        public bool isNewCardPack;

        /// <summary>
        /// Holds the server's serial id for the first-transition effect together with its pack id.
        /// </summary>
        public class PackFirstTransition
        {
            int _serialId;
            public int PackId { get; private set; }

            public PackFirstTransition(int serialId, int packId)
            {
                _serialId = serialId;
                PackId = packId;
            }

            public bool IsUpdate()
            {
                // Reports an update whenever the received serial differs from the one last saved,
                // whether higher or lower.
                int updatedSerialId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.PACK_FIRST_TRANSITION_SERIAL_ID);
                bool isUpdate = _serialId != updatedSerialId;
                return isUpdate;
            }

            public void SaveViewed()
            {
                // Stores the serial, so IsUpdate returns false for it until the server sends a
                // different one.
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.PACK_FIRST_TRANSITION_SERIAL_ID, _serialId);
            }
        }

        public class PackInfoTaskParam : BaseParam
        {
            public PackInfoTaskParam()
            {
            }
        }
    }
}
