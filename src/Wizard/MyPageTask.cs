/*
 * Fetches the home screen state and spreads it across the client's shared data. SetParameter sends
 * the device carrier. Parse first sets the grey mask from the current server info, even if the
 * response then fails. After a successful base parse, it replaces Data.MyPage.data with a fresh
 * MyPageDetail and fills it, Data.Load.data, Data.ArenaData and several singleton managers from
 * the data section, refreshing footer badges along the way. Steps that write Data.MyPage.data or
 * Data.ArenaData must stay after the lines that create them. The tutorial flag must be stored
 * before the banner filter that reads it.
 */
using UnityEngine;
using System;
using LitJson;
using Wizard;
using System.Collections.Generic;
using System.Linq;
using Tutorial;
using Cute;

namespace Wizard
{
	public class MyPageTask : BaseTask
	{
		public MyPageTask ()
		{
			this.type = ApiType.Type.Mypage;
		}

		/* ------------------------------------------------------------
		 * 名前 : SetParameter()
		 * 用途 : 送信に必要なパラメータをセットする
		 * 引数 : なし
		 * 戻値 : なし
		 * ------------------------------------------------------------ */
		public void SetParameter ()
		{
			// Only the carrier is sent; the value from DeviceManager replaces the param's
			// empty-string default.
			MyPageTaskParam param = new MyPageTaskParam ();

			// キャリア設定
			param.carrier = Cute.Toolbox.DeviceManager.GetCarrier ();

			this.Params = param;
		}

		/* ------------------------------------------------------------
		* 名前 : Parse()
		* 用途 : 正常時に呼ばれるコールバック
		* 引数 : なし
		* 戻値 : なし
		* ------------------------------------------------------------ */
		protected override int Parse ()
		{
            // Runs before base.Parse, so the mask is set even for failed responses. Only an IsGrey
            // value of 2 turns it on. A missing server list or current server turns it off.
            if (Cute.Toolbox.ServerListManager != null && Cute.Toolbox.ServerListManager.CurServerInfo != null)
            {
                UIManager.GetInstance().NtGreyMask.SetActive((int)Cute.Toolbox.ServerListManager.CurServerInfo.IsGrey == 2);
            }
            else
            {
                UIManager.GetInstance().NtGreyMask.SetActive(false);
            }

            int result = base.Parse();
			if (result != Const.FUNCTION_RESULT_TRUE)
			{
				return result;
			}

			var data = ResponseData["data"];
            // Every successful response starts from a new MyPageDetail, so any field not set below
            // holds that object's default, not the previous response's value. Every later write to
            // Data.MyPage.data depends on this line.
            Data.MyPage.data = new MyPageDetail();
            Data.MyPage.data.unread_mail_count = 0;

            // Reads the data section on its own and sets only Data.MyPage's notice flag and
            // maintenance time, not fields of the new detail.
            this.CheckDisplayMaintenanceNotice();

			Data.Load.data._userInfo.name = data["user_info"]["name"].ToString();
            Data.MyPage.data.unreceived_mission_reward_count = data["unreceived_mission_reward_count"].ToInt();
            // Optional field: when absent, ReceiveFriendMailCount keeps the new detail's default.
            if (data.Keys.Contains("receive_friend_msg_count"))
            {
                Data.MyPage.data.ReceiveFriendMailCount = data["receive_friend_msg_count"].ToInt();
            }
            Data.MyPage.data.ReceiveFriendApplyCount = data["receive_friend_apply_count"].ToInt();
            UIManager.GetInstance()._Footer.UpdateOtherBadgeIcon();

            Data.MyPage.data.GuildNotification.SetGuildNotification(data["guild_notification"]);
			Data.MyPage.data.IsBackFlowPlayer = data["is_backflow"].ToBoolean ();

            //tutorial CN status
            Data.MyPage.data.isNewerTutorial = data["tutorial_cn_flag"].ToBoolean();

            // Overwrites the zero set right after the detail was created.
            Data.MyPage.data.unread_mail_count = data["unread_present_count"].ToInt();

			Data.ParseMaintenance (data["feature_maintenance_list"]);

            // シールド解除データは削除
            SealedController.RemoveDataAndAsset();
            // サーバータイム取得
            Data.MyPage.data.ServerUnixTime = ResponseData["data_headers"]["servertime"].ToInt();
            // アリーナ情報
            Data.ArenaData = new ArenaData(data["arena_info"]);
			// Data.ArenaData was replaced on the line before, so this flag and the sealed my-page
			// data land on the new instance.
			Data.MyPage.data.IsChallangeMissionEnable = data["is_arena_challenge_period"].ToBoolean();
			Data.ArenaData.SetSealedMyPageResponseData (data);
            // 大会情報
            Data.MyPage.data._isJoinConvention = data["convention"]["is_join_tournament"].ToBoolean();
			if (data["convention"]["recent_start_date"] != null) {
				// Parsed only when the value is not null, and stored as a local-time string in the
				// long date format. Otherwise the new detail's default stays.
				Data.MyPage.data._conventionBattleStartTime = ConvertTime.ToLocal(DateTime.Parse(data["convention"]["recent_start_date"].ToString()), ConvertTime.FORMAT.TIME_DATE_LONG).ToString();
			} 

			Data.MyPage.data._isAdminWatcher = data["convention"]["is_admin_watch_user"].ToBoolean();
			// 対戦中断フラグ
            Data.MyPage.data.IsExistUnfinishedBattle = data.GetValueOrDefault("unfinished_battle_exists", false);
            // The flag defaults to false when unfinished_battle_exists is missing. The wait time
            // is read only when the flag is true.
            if(Data.MyPage.data.IsExistUnfinishedBattle)
            {
                Data.MyPage.data.BattleFinishWaitTime = data["battle_finish_wait_time"].ToInt();
            }

			//TaskUtils に Task内の日時情報をセット
			Zenvalor.TaskUtils.GetInst().SetTaskServerTime(this.ResponseData);

			//ログインボーナス
			if (JsonDataExtension.GetValueOrDefault(data, "can_give_daily_login_bonus", false))
            {
                // Shown only when can_give_daily_login_bonus is true; a missing key counts as
                // false. The dialog uses the back-to-title button layout and tutorial depth, with
                // its fade button disabled.
                SystemText systemTextData = Data.SystemText;
                DialogBase createDialogClose = UIManager.GetInstance().CreateDialogClose(false);
                createDialogClose.SetTitleLabel(systemTextData.Get ("Dia_LoginBonus_001_Title"));
                createDialogClose.SetText(systemTextData.Get("Dia_LoginBonus_001_Body"));
                createDialogClose.SetButtonLayout(DialogBase.ButtonLayout.BackToTitleBtn);
                createDialogClose.SetPanelDepth(DialogBase.DialogDepth.DEPTH_TUTORIAL);
                createDialogClose.SetFadeButtonEnabled(false);
            }


            // ユーザー情報
            Data.Load.data._userConfig.Parse(data["user_config"]);
			// Same field that MyPageRefreshTask updates from its lighter response.
			Data.Load.data._receiveInviteCount = data["friend_battle_invite_count"].ToInt ();

			Data.MyPage.data.QuestOpenInfo.SetOpenInfo(data["quest"]);

            // マイページバナー情報
            Data.MyPage.data._bannerList = new List<MyPageBannerBase.BannerInfo>();
			JsonData bannerData;
			// _bannerList is reset just above, so a missing banner key leaves it empty.
			if (data.TryGetValue ("banner", out bannerData)) {
				for (int i = 0; i < bannerData.Count; i++) {
					MyPageBannerBase.BannerInfo info = new MyPageBannerBase.BannerInfo();
					info.Parse(bannerData[i]);
					Data.MyPage.data._bannerList.Add(info);
				}
			}

			JsonData subBannerData;
			// Unlike the main banner list, the sub banner list is replaced only when its key
			// exists. Otherwise it keeps whatever the new MyPageDetail holds.
			if (data.TryGetValue ("sub_banner_list", out subBannerData)) {
				Data.MyPage.data._subBannerInfoList = new List<MyPageBannerBase.BannerInfo> ();
				for (int i = 0; i < subBannerData.Count; i++) {
					var info = new MyPageBannerBase.BannerInfo ();
					info.Parse(subBannerData [i]);
					Data.MyPage.data._subBannerInfoList.Add(info);
				}
			}

			// This list is reset on every response. When banner_zenvalor is absent it stays empty
			// and unsorted.
			Data.Load.data._myPageBannerList = new List<NtMyPageBannerListWrap.BannerInfo>();
			// Banners that pass the filter below are sorted by Id ascending; for example, ids 3,
			// 1, 2 become 1, 2, 3.
			if (data.Keys.Contains("banner_zenvalor"))
			{
				var bannerData1 = data["banner_zenvalor"];
				for (int i = 0; i < bannerData1.Count; ++i)
				{
					var info = new NtMyPageBannerListWrap.BannerInfo();
					info.Id = bannerData1[i]["id"].ToInt();
					info.ImageName = bannerData1[i]["banner_image_link"].ToString();
					info.TagType = bannerData1[i]["tag_type"].ToInt();
					info.Click = bannerData1[i]["click"].ToString();
					info.Status = bannerData1[i]["status"].ToString();
                        // The nt_newer_guide banner is dropped unless isNewerTutorial, stored
                        // earlier from tutorial_cn_flag, is true. Every other banner is kept.
                        if (!Data.MyPage.data.isNewerTutorial && info.Click == "nt_newer_guide")
                        {
                            //do nothing
                        }
                        else
                        {
                            Data.Load.data._myPageBannerList.Add(info);
                        }
				}
				// タグ表示順に並び替え
				Data.Load.data._myPageBannerList.Sort((x, y) => x.Id.CompareTo(y.Id));
			}

            if (data.Keys.Contains("gm_msg"))
            {
                string str = data["gm_msg"].ToString();
                // The gm_msg text is passed unchanged to GMSDK, and only when the key is present.
                GMSDK.instance.ReceiveServerMessage(str);
            }


            // ホームダイアログ
            Data.MyPage.data.MyPageHomeDialogData = new MyPageHomeDialogData(data, "home_dialog_list");

            //tips
            this.ShowNotification(data);

			// エリートコロセウム情報
			ColosseumEntryInfoTask.SetColosseumInfo(ResponseData);
            // エリートコロセウム無料参加回数フラグ
            Data.ArenaData.ColosseumData.IsFreeEntry = data["is_available_colosseum_free_entry"].ToBoolean();
            UIManager.GetInstance()._Footer.UpdateArenaBadgeIcon();

			//考古学チャンネルの開放データを保存
			if (data.Keys.Contains("channel_switch") ) {
				long channelNum = data["channel_switch"].ToLong();
				// Read as a long and handed as-is to the open-flag manager.
				GameMgr.GetIns().GetOpenFlagMgrIns().UpdateServerFlag(channelNum);
			}

			var bindingData = Zenvalor.NtPhoneBindingData.GetInstance();
			// The same user_info object feeds the phone binding data, the new tutorial state and
			// the freshman dialog state below.
			bindingData.SetTaskInfo(data["user_info"]);

			// 新チュートリアルステータス更新
			NtTutorialUtils.GetInstance().UpdateServerStae(data["user_info"]);

            // 新手ガイドダイアログステータス更新
            NtFreshmanDialog.UpdateFreshManServerState(data["user_info"]);

			// プレイヤーのチャットスキンのIDを更新
			if (data["user_info"].Keys.Contains("chat_skin_id")) {
				// When chat_skin_id is missing, the stored id is kept, because it lives on
				// Data.Load.data, which this method does not recreate.
				Data.Load.data._playerChatSkinID = data ["user_info"] ["chat_skin_id"].ToInt();
			}

			// マスターポイントランキングのリセット時間
			if(Data.Load.data._masterResetNextTime == DateTime.MinValue) 
			{
				// Parsed only while the reset time is still DateTime.MinValue, so later responses
				// do not move it once it is set.
				var masterPointInfo = data["master_point_ranking_period"];
				Data.Load.data._masterResetNextTime = DateTime.Parse(masterPointInfo["end_time"].ToString());
			}

			JsonData treasureData;
			// Three cases: a missing key leaves the campaign data untouched, a null value clears
			// it, and any other value is parsed into it.
			if (data.TryGetValue ("treasure_info", out treasureData)) {
				
				CampaignBattleWin campaignBattleWinInfo = Data.MyPage.data.CampaignBattleWin;
				if (treasureData != null) {
					campaignBattleWinInfo.Parse (treasureData);
				} else {
					campaignBattleWinInfo.Clear ();
				}
			}

			Data.MyPage.data._lotteryData = Wizard.Lottery.LotteryLoadTaskData.Parse(this.ResponseData);

			// スペシャルクリスタルの各数を更新
			Data.Load.data._userCrystalCount.ParseSpecialCrystal (this.ResponseData);


            // ショップバッジ（ショップの交換）
            Data.MyPage.data.ShopNotification.SetShopNotification(this.ResponseData);
            // The shop notification is set from the whole response, not the data section, before
            // the footer shop badge is refreshed.
            UIManager.GetInstance()._Footer.UpdateShopBadgeIcon();

            // 幻影バトルバッジ
            Data.MyPage.data.StoryNotification.SetStoryNotification(this.ResponseData);
            UIManager.GetInstance()._Footer.UpdateSoloPlayBadgeIcon();


            //[Prerelease:仮] サーバからの事前リリース状態取得
            Prerelease.Status = (Prerelease.eStatus)data["pre_release_status"].ToInt();
            // ルールメモ情報
			Data.MyPage.data.RoomRule = new RoomRuleInfo(ResponseData["data"]);

			// 集いの酒場
			JsonData gathering_info;
			if (data.TryGetValue ("gathering_info", out gathering_info)) {
				// Built with the header server time. IsInviteGathering becomes true for any
				// nonzero has_invite, and false when it is 0 or missing.
				Data.MyPage.data.GatheringMyPageInfo = new GatheringMyPageInfo(gathering_info, ResponseData["data_headers"]["servertime"].ToDouble());
				Data.Load.data.IsInviteGathering = gathering_info.GetValueOrDefault("has_invite", 0) != 0;
			}
			else
			{
				// Without gathering_info, an empty GatheringMyPageInfo is stored instead of null,
				// and IsInviteGathering keeps its earlier value.
				Data.MyPage.data.GatheringMyPageInfo = new GatheringMyPageInfo();
			}

            // 全種別使用キャンペーンデータ
            JsonData allCardEnabledPeriod;
            if (data.TryGetValue("all_card_enabled_period", out allCardEnabledPeriod) && allCardEnabledPeriod != null)
            {
                var campaign = new RoomNonPossessionCardCampaign();
                // Both period bounds are China standard time strings, converted to UTC and then to
                // Unix time. The campaign is replaced only when the key exists and is not null.
                campaign.StartUnixTime = ConvertTime.DateTimeToUnixTime (TimeUtil.CstToUtc(allCardEnabledPeriod["begin_time"].ToString()));
                campaign.EndUnixTime = ConvertTime.DateTimeToUnixTime (TimeUtil.CstToUtc(allCardEnabledPeriod["end_time"].ToString()));
                Data.MyPage.data.RoomNonPossessionCardCampaign = campaign;
            }

            if (data.Keys.Contains("user_item_list"))
            {
                // The item dictionary is cleared only when a list is sent; each item's count is
                // then initialized from item_id and number. Without the key, counts stay as they
                // were.
                Data.Load.data._userItemDict.Clear();
                var userItems = data["user_item_list"];
                for (int i = 0; i < userItems.Count; ++i)
                {
                    int itemId = userItems[i]["item_id"].ToInt();
                    int itemNum = userItems[i]["number"].ToInt();
                    PlayerStaticData.InitializeItemNum(itemId, itemNum);
                }
			}

			Data.ParseIsBattlePassPeriod(data);

			// サーバータイムを使ってリモートタイマーのようなものを実現させる
			Data.MyPage.data.ServerUnixTime = ResponseData["data_headers"]["servertime"].ToInt();
			// Pairs the header server time with realtimeSinceStartup. The current server time can
			// then be estimated as ServerUnixTime plus the seconds elapsed since SinceTime.
			Data.MyPage.data.SinceTime = Time.realtimeSinceStartup; // アプリが起動して以来の秒数（コンソールのタイムスタンプと同じ時間軸）


            //FP情報をデータに取り込む
            JsonData dataInner = this.ResponseData["data"];
            if (dataInner.Keys.Contains("user_crystal_count"))
            {
                // Crystal counts are updated and the my-page menu refreshed only when
                // user_crystal_count is present.
                Data.Load.data._userCrystalCount.SetUserCrystalCount(dataInner["user_crystal_count"]);
                MyPageMenu.Instance.UpdateCrystalCount();
            }

            //favor addtional deck init
            if (this.ResponseData["data"].Keys.Contains("extra_deck_conf"))
            {
                zenvalor.NtRecommendDeckOpenType.ParseOpenType(this.ResponseData["data"]["extra_deck_conf"]);
            }

            //movie cheer activity
            NtActivityManager ntActivityManagerIns = NtActivityManager.GetInstance();
            if (dataInner.Keys.Contains("cheer_activity_info"))
            {
                //set cheer activity
                JsonData activityData = dataInner["cheer_activity_info"];
                ntActivityManagerIns.MypageRankBattleDes = activityData["str"].ToString();
                ntActivityManagerIns.MypageRankBattleImg = activityData["img"].ToString();
            }
            else
            {
                // Without cheer_activity_info, both strings are set to null, so a previous
                // activity does not linger in the singleton.
                ntActivityManagerIns.MypageRankBattleDes = null;
                ntActivityManagerIns.MypageRankBattleImg = null;
            }

            if (dataInner.Keys.Contains("oc_invite_data_count"))
            {
                OCFastCompetitionManager.GetInstance().oc_inivite_data_count = dataInner["oc_invite_data_count"].ToInt();
            }
            else
            {
                // A missing oc_invite_data_count resets the count to 0 rather than keeping the
                // last value.
                OCFastCompetitionManager.GetInstance().oc_inivite_data_count = 0;
            }

			// 桜ブレ情報
			if (ResponseData["data"].Keys.Contains("sakura_info")) {
				// ExistNtActivity is true only when sakura_info exists and is not null; both other
				// paths set it to false.
				if(ResponseData["data"]["sakura_info"] != null){
					Data.MyPage.data.NtActivityEndTime = ResponseData["data"]["sakura_info"]["end_time"].ToString();
					Data.MyPage.data.NtActivityMaxNum = ResponseData["data"]["sakura_info"]["max_daily_sakura_got_num"].ToInt();
					Data.MyPage.data.NtUserGotNum = ResponseData["data"]["sakura_info"]["user_sakura_got_num"].ToInt();
					// 花開きフラグ
					Data.MyPage.data.IsOfflineFlag = ResponseData ["data"] ["sakura_info"] ["offline_competition_sakura_flag"].ToBoolean ();
					// 桜ブレがあるよフラグ
					Data.MyPage.data.ExistNtActivity = true;
				}else{
					// 桜ブレがないよフラグ
					Data.MyPage.data.ExistNtActivity = false;
				}
			} else {
				// 桜ブレがないよフラグ
				Data.MyPage.data.ExistNtActivity = false;
			}

            //グロー機能
            if (ResponseData["data"].Keys.Contains("user_glow_number"))
            {
                // Each of the three glow values is optional and keeps the new detail's default
                // when its key is missing.
                Data.MyPage.data.userGlowNumber = ResponseData["data"]["user_glow_number"].ToInt();
            }
            if (ResponseData["data"].Keys.Contains("user_glow_chip_number"))
            {
                Data.MyPage.data.userGlowChipNum = ResponseData["data"]["user_glow_chip_number"].ToInt();
            }
            if (ResponseData["data"].Keys.Contains("gacha_base_glow_chip_number"))
            {
                Data.MyPage.data.gachaGlowChipNum = ResponseData["data"]["gacha_base_glow_chip_number"].ToInt();
            }

            // カスタマイズ要素BGID/BGMID取得
            if (data.Keys.Contains("user_customize_main") && data["user_customize_main"] != null)
            {
                Data.MyPage.data.customMainBgId = data["user_customize_main"]["bg_id"].ToInt();
                Data.MyPage.data.customMainBgmId = data["user_customize_main"]["bgm_id"].ToInt();
                //* メインメニュー背景ID = 0の場合は「Exist_CustomMain = false」として処理
                Data.MyPage.data.IsExistCustomMain = Data.MyPage.data.customMainBgId == 0 ? false : true;
            }
            else
            {
                // A missing or null user_customize_main also counts as no custom main, the same as
                // a bg_id of 0.
                Data.MyPage.data.IsExistCustomMain = false;
            }

            //recalculate footer bage
            UIManager.GetInstance()._Footer.UpdateArenaBadgeIcon();

			return result;
		}

        /// <summary>
        /// Key shared by CheckDisplayMaintenanceNotice and ShowNotification.
        /// </summary>
        const string MAINTENANCE_TIME_KEY = "maintenance_time";

        /// <summary>
        /// A maintenance time (China standard time) in the answer shows the maintenance notice
        /// on the home screen while that time is still to come.
        /// </summary>
        private void CheckDisplayMaintenanceNotice()
        {
            JsonData data = ResponseData["data"];
            // Reset on every call, so a notice from an earlier response disappears when the key is
            // gone.
            Data.MyPage.DisplayMaintenanceNotice = false;
            if (data.Keys.Contains(MAINTENANCE_TIME_KEY) && data[MAINTENANCE_TIME_KEY] != null)
            {
                Data.MyPage.MaintenanceTime = ConvertTime.DateTimeToUnixTime(TimeUtil.CstToUtc(data[MAINTENANCE_TIME_KEY].ToString()));
                // Compared as Unix timestamps: a maintenance time one second after the current
                // timestamp shows the notice, while an equal or earlier time hides it.
                Data.MyPage.DisplayMaintenanceNotice = Data.MyPage.MaintenanceTime > TimeUtil.GetTimeStamp(true);
            }
        }
        /// <summary>
        /// Collects home-screen tips in a fixed order, maintenance first and gathering matching
        /// second. It passes them to MyPageMenu in one call, and only when at least one tip was
        /// added.
        /// </summary>
        private void ShowNotification(JsonData responseData)
        {
            //tips Manager
            List<NotificatonAnimation.Param> tips = new List<NotificatonAnimation.Param>();

            //maintenance time
            if (responseData.Keys.Contains(MAINTENANCE_TIME_KEY))
            {
                // Converted from China standard time to UTC, then formatted as local long-date
                // text inside the System_0044 message.
                var time = TimeUtil.CstToUtc(responseData[MAINTENANCE_TIME_KEY].ToString());
                tips.Add(
                         new NotificatonAnimation.Param(
                         NotificatonAnimation.Param.Type.MaintenanceOnHome,
                         Data.SystemText.Get("System_0044", ConvertTime.ToLocal(time, ConvertTime.FORMAT.TIME_DATE_LONG))
                     )
                 );
            }
            // 集いの酒場 - マッチング成立通知
            if(responseData.Keys.Contains("gathering_info"))
            {
                var gatheringInfo = responseData["gathering_info"];
                // A missing or empty matching message adds no tip.
                var message = gatheringInfo.GetValueOrDefault("matching_established_message", string.Empty);
                if(!string.IsNullOrEmpty(message))
                {
                    tips.Add(new NotificatonAnimation.Param(
                        NotificatonAnimation.Param.Type.GatheringMatching,
                        message));
                }
            }

            //check and execute
            if (tips.Count > 0)
            {
                MyPageMenu.Instance.ShowNotification(tips);
            }
        }

        public class MyPageTaskParam : BaseParam
        {
            /// <summary>
            /// キャリア種別
            /// </summary>
            public string carrier = "";

            public MyPageTaskParam ()
			{

			}
        }
    }
}
