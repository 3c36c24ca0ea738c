/*
 * Sends a colosseum battle's finish and turns the reply into Wizard.Data.ColosseumBattleFinish. It
 * also updates the colosseum run state and the cheer activity figures in NtActivityManager. The
 * endpoint depends on whether the colosseum is rank matching at the time of construction.
 */
using Wizard;
using System;
using Wizard.Scripts.Network;

namespace Wizard
{
    public class ColosseumBattleFinishTask : FinishTaskBase
    {
        /// <summary>
        /// ColosseumBattleFinish API用のタスク
        /// </summary>
        public ColosseumBattleFinishTask()
        {
            // This is read once, in the constructor. Changing IsRankMatching later does not change
            // this task's endpoint.
            if (!Wizard.Data.ArenaData.ColosseumData.IsRankMatching)
            {
                type = ApiType.Type.ColosseumBattleFinish;
            }
            else
            {
                type = ApiType.Type.ColosseumBattleFinishRankMatch;
            }

            // Clears the previous result so nothing stale is read while the request is in flight
            // or after an error.
            Wizard.Data.ColosseumBattleFinish = null;
        }

        /// <summary>
        /// リザルト情報を取得する
        /// </summary>
        protected override int Parse()
        {
            int eResult = base.Parse();

            // Only codes that IsEffectiveErrorCode accepts stop parsing. Any other result falls
            // through and still builds a result object.
            if (IsEffectiveErrorCode(eResult))
            {
                return eResult;
            }

            // This is created even when the response has no data, leaving its data field null in
            // that case.
            Wizard.Data.ColosseumBattleFinish = new ColosseumBattleFinish();

            if (IsResponseDataExist(ResponseData))
            {
                ColosseumBattleFinishDetail data = new ColosseumBattleFinishDetail();
                Wizard.Data.ColosseumBattleFinish.data = data;
                new BattleFinishResponsProcessing().Processing(ResponseData, data);

                LitJson.JsonData ResponseData_data = ResponseData[data_str];
                // The run's end and the round it goes on to, which the result's banner reads.
                if (ResponseData_data.Keys.Contains("is_finish"))
                {
                    Wizard.Data.ArenaData.ColosseumData.IsFinish = ResponseData_data["is_finish"].ToBoolean();
                }
                if (ResponseData_data.Keys.Contains("colosseum_status"))
                {
                    ColosseumEntryInfoTask.SetColosseumOwnStatus(ResponseData_data["colosseum_status"]);
                }
                // When cheer_activity_info is absent, every cheer field is reset to null or 0, so
                // the previous battle's values don't show.
                NtActivityManager ntam = NtActivityManager.GetInstance();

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
            }

            return (eResult);
        }
    }
}
