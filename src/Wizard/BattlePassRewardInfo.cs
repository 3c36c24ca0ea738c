/*
 * Models battle pass rewards and the player's point gauge. BattlePassRewardInfo holds one track's
 * reward list. Each BattlePassReward is read from JSON and can later be linked to card display
 * data. BattlePassGaugeInfo reads the current points and level; it reads the before values and
 * point breakdowns only when the server reports a point gain. It derives gauge fill fractions and
 * points still needed by indexing the loaded BattlePassLevelInfoList by level. BattlePassLevelInfo
 * is one row of that table, pairing a level with the point total where it starts.
 */
using LitJson;
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
    public class BattlePassRewardInfo
    {
        public List<BattlePassReward> RewardList { get; private set; }
        public BattlePassRewardInfo(List<BattlePassReward> rewards)
        {
            RewardList = rewards;
        }
    }

    public class BattlePassReward
    {
        public int RewardLevel { get; private set; }
        public int RewardType { get; private set; }
        public long RewardDetailId { get; private set; }
        public int RewardNumber { get; private set; }
        public bool IsReceived { get; private set; }
        public Wizard.UserGoods UserGoodsData { get; private set; }
        public bool IsAppealExclusion { get; private set; }
        public UIBase_CardManager.CardObjData CardData { get; private set; }
        public BattlePassReward(JsonData jsonData)
        {
            RewardLevel = jsonData["reward_level"].ToInt();
            RewardType = jsonData["reward_type"].ToInt();
            RewardDetailId = jsonData["reward_detail_id"].ToLong();
            RewardNumber = jsonData["reward_number"].ToInt();
            IsReceived = jsonData["is_received"].ToBoolean();
            // The reward type number is cast straight to UserGoods.Type, so server reward types
            // and that enum must share the same numbering.
            UserGoodsData = new Wizard.UserGoods((UserGoods.Type)RewardType, RewardDetailId);
            // Optional field: a missing key counts as 0, so only an explicit 1 sets the flag.
            IsAppealExclusion = jsonData.GetValueOrDefault("is_appeal_exclusion", 0) == 1;
        }

        /// <summary>
        /// Ignores the data unless this reward is a card and the card data's ids equals the
        /// reward's goods id, so CardData stays null for every other reward.
        /// </summary>
        public void SetCardData(UIBase_CardManager.CardObjData cardData)
        {
            if (UserGoodsData.GoodsType != UserGoods.Type.Card)
                return;

            if (UserGoodsData.Id != cardData.ids)
                return;

            CardData = cardData;
        }
    }

    public class BattlePassGaugeInfo
    {
        /// <summary>現在ポイント</summary>
        public int CurrentPoint { get; private set; }
        /// <summary>レベル</summary>
        public int CurrentLevel { get; private set; }
        /// <summary>
        /// Indexes the level table by CurrentLevel, so a table position must equal its level
        /// number.
        /// </summary>
        public BattlePassLevelInfo BattlePassLevelInfo { get { return Data.Load.data.BattlePassLevelInfoList[CurrentLevel]; } }
        /// <summary>ポイント最大フラグ</summary>
        public bool IsMaxPoint { get { return CurrentPoint >= BattlePassUtility.BattlePassMaxPoint; } }

        /// <summary>変化前現在ポイント</summary>
        public int BeforeCurrentPoint { get; private set; }
        /// <summary>変化前レベル</summary>
        public int BeforeCurrentLevel { get; private set; }
        public BattlePassLevelInfo BeforeBattlePassLevelInfo { get { return Data.Load.data.BattlePassLevelInfoList[BeforeCurrentLevel]; } }
        /// <summary>ポイント最大フラグ</summary>
        public bool IsBeforeMaxPoint { get { return BeforeCurrentPoint >= BattlePassUtility.BattlePassMaxPoint; } }

        /// <summary>加算したポイント</summary>
        public int PointAdd { get; private set; }
        /// <summary>デイリーミッション加算ポイント</summary>
        public int DailryMissionPoint { get; private set; }
        /// <summary>バトルパスミッション加算ポイント</summary>
        public int BattlePassMissionPoint { get; private set; }
        /// <summary>対戦結果加算ポイント</summary>
        public int BattleResultPoint { get; private set; }

        /// <summary>週単位のバトルパス加算ポイント</summary>
        public int WeeklyBattlePassPoint { get; private set; }
        /// <summary>週制限ポイント</summary>
        public int WeeklyLimitPoint { get; private set; }

        /// <summary>プレミアム判定</summary>
        public bool IsPremium { get; private set; }

        public BattlePassGaugeInfo(JsonData jsonData)
        {
            CurrentPoint = jsonData["current_point"].ToInt();
            CurrentLevel = jsonData["current_level"].ToInt();

            // point_add marks a response that carries a point change; without it the before values
            // and breakdown points stay 0 and IsPremium stays false.
            if (jsonData.Keys.Contains("point_add"))
            {
                BeforeCurrentPoint = jsonData["before_current_point"].ToInt();
                // The before level is read from the before_target_level key.
                BeforeCurrentLevel = jsonData["before_target_level"].ToInt();
                DailryMissionPoint = jsonData["daily_mission_point"].ToInt();
                BattlePassMissionPoint = jsonData["battle_pass_mission_point"].ToInt();
                BattleResultPoint = jsonData["battle_result_point"].ToInt();
                IsPremium = jsonData["is_premium"].ToBoolean();
                PointAdd = jsonData["point_add"].ToInt();
            }

            // Both weekly values are optional and default to 0 when missing.
            WeeklyBattlePassPoint = jsonData.GetValueOrDefault("weekly_battle_pass_point", 0);
            WeeklyLimitPoint = jsonData.GetValueOrDefault("weekly_limit_point", 0);
        }

        /// <summary>
        /// True whenever the two levels differ; on a response without point_add BeforeCurrentLevel
        /// is 0, so any current level above 0 counts as a change.
        /// </summary>
        public bool IsLevelChange { get { return !(CurrentLevel == BeforeCurrentLevel); } }

        /// <summary>
        /// Fraction of the current level that is filled: points above the level's start, divided by
        /// what BattlePassUtility.NextLevelRequiredPoint returns for the level. For example, a
        /// level starting at 100 with 150 current points and 100 needed gives 0.5. At or above the
        /// maximum point total the result is 1.
        /// </summary>
        public float CurrentGaugeValue()
        {
            if (IsMaxPoint)
                return 1f;

            return (float)(CurrentPoint - BattlePassLevelInfo.RequiredPoint) / (float)BattlePassUtility.NextLevelRequiredPoint(CurrentLevel);
        }

        /// <summary>
        /// Before-change counterpart of CurrentGaugeValue, computed from BeforeCurrentPoint and
        /// BeforeCurrentLevel.
        /// </summary>
        public float BeforeGaugeValue
        {
            get
            {
                return (float)(BeforeCurrentPoint - BeforeBattlePassLevelInfo.RequiredPoint) / (float)BattlePassUtility.NextLevelRequiredPoint(BeforeCurrentLevel);
            }
        }

        /// <summary>
        /// Points still missing to reach the next level: the start of table entry CurrentLevel + 1
        /// minus CurrentPoint, e.g. 300 - 250 = 50; returns 0 once the maximum point total is
        /// reached.
        /// </summary>
        public int NextLevelRequiredPoint
        {
            get
            {
                if (!IsMaxPoint)
                    return Data.Load.data.BattlePassLevelInfoList[CurrentLevel + 1].RequiredPoint - CurrentPoint;

                return 0;
            }
        }

        /// <summary>
        /// Same calculation from the before point and level, returning 0 when the before points
        /// were at the maximum.
        /// </summary>
        public int BeforeLevelNextLevelRequiredPoint
        {
            get
            {
                if (!IsBeforeMaxPoint)
                    return Data.Load.data.BattlePassLevelInfoList[BeforeCurrentLevel + 1].RequiredPoint - BeforeCurrentPoint;

                return 0;
            }
        }
    }

    public class BattlePassLevelInfo
    {
        public int Level { get; private set; }
        public int RequiredPoint { get; private set; }
        public BattlePassLevelInfo(JsonData jsonData)
        {
            Level = jsonData["level"].ToInt();
            RequiredPoint = jsonData["required_point"].ToInt();
        }
    }
}
