/*
 * Sends a rank battle's finish and fills Wizard.Data.RankMatchFinish.data. Point fields are turned
 * into differences from the stored pre-battle values, the rank texture is reloaded on a rank
 * change, class win and battle counts are updated, and the cheer activity and rank protection
 * figures are recorded. CreateFinishParam adds SDTRB from the saved preferences to the request.
 */
using System;

namespace Wizard
{
    public class RankBattleFinishTask : FinishTaskBase
    {
        /// <summary>The finish of a rank battle also tells how a disconnection of this side was shown (SDTRB).</summary>
        public class RankBattleFinishParam : FinishTaskParam
        {
            public int SDTRB;
        }

        /// <summary>
        /// RankMatchFinish API用のタスク
        /// </summary>
        public RankBattleFinishTask()
        {
            // Against the AI network the AI endpoints are used. Any format other than Rotation
            // maps to the unlimited variant.
            if (GameMgr.GetIns().IsAINetwork)
                type = Wizard.Data.CurrentFormat == Format.Rotation ? ApiType.Type.AIRotationRankBattleFinish : ApiType.Type.AIUnlimitedRankBattleFinish;
            else
                type = Wizard.Data.CurrentFormat == Format.Rotation ? ApiType.Type.RankMatchFinishRotation : ApiType.Type.RankMatchFinishUnlimited;

            // An empty result is in place during the request. Parse replaces it again.
            Wizard.Data.RankMatchFinish.data = new RankMatchFinishDetail();
        }
        protected override int Parse()
        {
            int eResult = base.Parse();

            if (IsEffectiveErrorCode(eResult))
            {
                return eResult;
            }

            Wizard.Data.RankMatchFinish.data = new RankMatchFinishDetail();

            if (IsResponseDataExist(ResponseData))
            {
                // These are zeroed before processing, so any field the reply lacks reads as 0.
                Wizard.Data.RankMatchFinish.data.before_battle_point = 0;
                Wizard.Data.RankMatchFinish.data.battle_point = 0;
                Wizard.Data.RankMatchFinish.data.before_master_point = 0;
                Wizard.Data.RankMatchFinish.data.master_point = 0;

                Wizard.Data.RankMatchFinish.data.class_chara_experience = 0;
                Wizard.Data.RankMatchFinish.data.class_chara_level = 0;

                Wizard.Data.RankMatchFinish.data.successive_win_number = 0;
                Wizard.Data.RankMatchFinish.data.successive_win_bonus = 0;

                // Resets the current format's promotion match before the processor fills it from
                // the reply.
                Wizard.Data.Load.data._userRank[(int)Wizard.Data.CurrentFormat].user_promotion_match = new UserPromotionMatch();
                BattleFinishResponsProcessing processor = new BattleFinishResponsProcessing();
                processor.Processing(ResponseData, Wizard.Data.RankMatchFinish.data);
                //差分
                Wizard.Data.RankMatchFinish.data.battle_point = Wizard.Data.RankMatchFinish.data.after_battle_point - PlayerStaticData.UserBattlePointCurrentFormat();
                Wizard.Data.RankMatchFinish.data.master_point = Wizard.Data.RankMatchFinish.data.after_master_point - PlayerStaticData.UserMasterPointCurrentFormat();
                {
                    // The texture is reloaded only when the rank changes. Ranks are padded to two
                    // digits, so 7 becomes "07".
                    var oldRank = PlayerStaticData.UserRankCurrentFormat();
                    if (oldRank != Wizard.Data.RankMatchFinish.data.user_rank)
                    {
                        PlayerStaticData.ReLoadUserRankTexture(oldRank.ToString("00"), Wizard.Data.RankMatchFinish.data.user_rank.ToString("00"), Wizard.Data.CurrentFormat);
                    }
                }

                // Class 0 is used when no FinishParam was built.
                ClassCharaPrm ccp = GameMgr.GetIns().GetDataMgr().GetClassPrm(FinishParam != null ? FinishParam.class_id : 0);
                ccp.AddClassCharaBattleCount();

                // On a win only, both win-streak maxima are required in the reply.
                if (Wizard.Data.RankMatchFinish.data.battleResult == BattleManagerBase.BATTLE_RESULT_TYPE.WIN)
                {
                    ccp.AddClassCharaWin();

                    Wizard.Data.Load.data._userRank[(int)Wizard.Data.CurrentFormat].max_successive_win_number = ResponseData[data_str]["max_successive_win_number"].ToInt();
                    ccp.SetContinueWinNumber(ResponseData[data_str]["class_max_successive_win_number"].ToInt());
                }

                LitJson.JsonData ResponseData_data = ResponseData[data_str];
                NtActivityManager ntam = NtActivityManager.GetInstance();

                // When cheer_activity_info is absent, the fields reset to null or 0 so the last
                // battle's values don't show.
                if (ResponseData_data.Keys.Contains("cheer_activity_info"))
                {
                    LitJson.JsonData cheerActivityInfo = ResponseData_data["cheer_activity_info"];
                    ntam.RankBattleFinishCampName = cheerActivityInfo["camp_name"].ToString();
                    ntam.RankBattleFinishCurrency_type = cheerActivityInfo["currency_type"].ToInt();
                    ntam.RankBattleFinishCurrency_id = cheerActivityInfo["currency_id"].ToInt();
                    ntam.RankBattleFinishCurrency_before = cheerActivityInfo["currency_before"].ToLong();
                    ntam.RankBattleFinishCurrency_after = cheerActivityInfo["currency_after"].ToLong();
                }
                else
                {
                    ntam.RankBattleFinishCampName = null;
                    ntam.RankBattleFinishCurrency_type = 0;
                    ntam.RankBattleFinishCurrency_id = 0;
                    ntam.RankBattleFinishCurrency_before = 0;
                    ntam.RankBattleFinishCurrency_after = 0;
                }

                // continue_lose and sakura_reward_list are optional. If they are missing, the
                // defaults from the fresh object stay.
                if (ResponseData[data_str].Keys.Contains("continue_lose"))
                {
                    Wizard.Data.RankMatchFinish.data.continue_lose = ResponseData[data_str]["continue_lose"].ToInt();
                }

                if (ResponseData[data_str].Keys.Contains("sakura_reward_list") && ResponseData[data_str]["sakura_reward_list"] != null)
                {
                    Wizard.Data.RankMatchFinish.data.nt_activity_data = new NtActivityData(ResponseData[data_str]["sakura_reward_list"]);
                }

                // Both rank protection fields must be present in every reply that has data.
                Wizard.Data.RankMatchFinish.data.rank_protect_trigger = ResponseData[data_str]["rank_protect_trigger"].ToInt();
                Wizard.Data.RankMatchFinish.data.rank_protect_setting = ResponseData[data_str]["rank_protect_setting"].ToInt();
            }
            return (eResult);
        }

        /// <summary>
        /// Builds the rank-specific request param, reading SDTRB from the saved preferences as an
        /// int.
        /// </summary>
        protected override FinishTaskParam CreateFinishParam()
        {
            RankBattleFinishParam resultParam = new RankBattleFinishParam();
            resultParam.SDTRB = (int)PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.SELF_DISCONNECT_OPEN_STATUS_TO_REPLACE_LOG);
            return resultParam;
        }
    }
}
