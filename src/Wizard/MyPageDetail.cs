/*
 * Collects the state shown on the my page screen: unread counts, several notification holders,
 * room rules, banners, lottery, gathering and campaign data. The constructor creates the
 * notification and info holders so callers can fill them directly. The banner lists, gathering
 * info, new-player lists and campaign stay null until assigned. The current time is estimated from
 * a server Unix time plus the real time elapsed since SinceTime, and the campaign checks rely on
 * that estimate.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Wizard.Lottery;

namespace Wizard
{
    public class MyPageDetail
    {
        /// <summary>
        /// 未読メール件数
        /// </summary>
        public int unread_mail_count;

        /// <summary>
        /// MyPageDetail コンストラクタ
        /// </summary>
        public MyPageDetail()
        {
            // These eight holders exist from construction onward; the other reference members
            // start null.
            this.GuildNotification = new GuildNotification();
            this.CampaignBattleWin = new CampaignBattleWin();
            this.RoomRule = new RoomRuleInfo();
            this.ShopNotification = new ShopNotification();
            this._lotteryData = new LotteryLoadTaskData();
            this.StoryNotification = new StoryNotification();
            this.QuestOpenInfo = new QuestOpenInfo();
            this.MyPageHomeDialogData = new MyPageHomeDialogData();
        }

        /// <summary>
        /// 未読お知らせID
        /// </summary>
        public int last_announce_id;

        /// <summary>
        /// お知らせ日時
        /// </summary>
        public DateTime last_announce_time;

        /// <summary>
        /// 未受け取りのミッション報酬数
        /// </summary>
        public int unreceived_mission_reward_count;

        public bool IsExistUnfinishedBattle { get; set; }

        public bool IsExistUnfinishedRoom { get; set; }

        public int BattleFinishWaitTime { get; set; }

        public GuildNotification GuildNotification { get; set; }

        public CampaignBattleWin CampaignBattleWin { get; set; }

        public int ReceiveFriendApplyCount;

        public int ReceiveFriendMailCount;
        /// <summary>
        /// GetNowUnixTime treats this as the realtimeSinceStartup reading taken when ServerUnixTime
        /// was received, so the two must be set together.
        /// </summary>
        public float SinceTime { get; set; }
        public double ServerUnixTime { get; set; }
        public bool IsChallangeMissionEnable { get; set; }

        public RoomRuleInfo RoomRule;
        public List<MyPageBannerBase.BannerInfo> _bannerList;
        public List<MyPageBannerBase.BannerInfo> _subBannerInfoList;
        public LotteryLoadTaskData _lotteryData;
        public bool _isJoinConvention;
        public bool _isAdminWatcher;
        public string _conventionBattleStartTime;
        public GatheringMyPageInfo GatheringMyPageInfo;
        public ShopNotification ShopNotification { get; set; }
        public StoryNotification StoryNotification { get; private set; }
        public QuestOpenInfo QuestOpenInfo { get; set; }

        public string NtActivityEndTime;
        public int NtActivityMaxNum;
        public int NtUserGotNum;

        public bool IsOfflineFlag;
        public bool ExistNtActivity;
        public bool IsBackFlowPlayer = true;
        public List<NtNewerGuideInfo> newerGuideInfos { get; set; }
        public bool isNewerTutorial { get; set; }
        public List<NtGlowEmblemInfo> glowEmblemInfos { get; set; }
        public List<NtGlowSleeveInfo> glowSleeveInfos { get; set; }
        public int userGlowNumber { get; set; }
        //グローチップ
        public int userGlowChipNum { get; set; }
        public int gachaGlowChipNum { get; set; }

        public MyPageHomeDialogData MyPageHomeDialogData { get; set; }

        //***** カスタムトップ *****
        public bool IsExistCustomMain { get; set; }
        public int customMainBgId { get; set; }
        public int customMainBgmId { get; set; }

        /// <summary>
        /// ルーム非所持カードキャンペーン
        /// </summary>
        public RoomNonPossessionCardCampaign RoomNonPossessionCardCampaign { get; set; }

        /// <summary>
        /// ルーム非所持カードキャンペーンの開催中か判定
        /// </summary>
        /// <returns>>キャンペーンも開催中の場合</returns>
        public bool IsRoomNonPossessionCardCampaign()
        {
            // No campaign assigned means no campaign running.
            if (RoomNonPossessionCardCampaign == null)
            {
                return false;
            }
            double nowUnixTime = GetNowUnixTime();
            // The window is half-open. With start 1000 and end 2000, a current time of 1000 is
            // inside and 2000 is outside.
            if (nowUnixTime < RoomNonPossessionCardCampaign.StartUnixTime ||
                nowUnixTime >= RoomNonPossessionCardCampaign.EndUnixTime)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// ルーム非所持カードキャンペーンの残り時間（秒）
        /// </summary>
        /// <returns>残り時間（秒）</returns>
        public int GetRoomNonPossessionCardCampaignRemainTimeSec()
        {
            // There is no null check, so the campaign must be assigned first. Both times are
            // truncated to int before subtracting: end 2000.0 and now 1500.7 give 500. The result
            // goes negative once the end has passed.
            return (int)RoomNonPossessionCardCampaign.EndUnixTime - (int)GetNowUnixTime();
        }

        private double GetNowUnixTime()
        {
            // Example: ServerUnixTime 1,000,000, SinceTime 10 and realtimeSinceStartup 70 give
            // 1,000,060.
            return this.ServerUnixTime + Time.realtimeSinceStartup - this.SinceTime;
        }
    }
}
