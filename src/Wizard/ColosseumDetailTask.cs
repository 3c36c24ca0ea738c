/*
 * Reads the colosseum detail response and writes it into the shared ArenaColosseum object under
 * Data.ArenaData, not into this task. It sets the rule format, the overall period text, the
 * optional announce URL and the final-round elimination count. It then walks stages 1 to 3, marks
 * the current stage, and fills one DetailData slot for each group round in order. Last, it passes
 * the player's own status to ColosseumEntryInfoTask.
 */
using Cute;
using LitJson;
using System;

namespace Wizard
{
    public class ColosseumDetailTask : BaseTask
    {
        public ColosseumDetailTask() :
            base()
        {
            type = ApiType.Type.ColosseumDetail;
        }

        protected override int Parse()
        {
            int gameErrorId = base.Parse();
            // Any result other than 1 returns before the shared colosseum data is touched.
            if (gameErrorId != 1)
            {
                return gameErrorId;
            }


            LitJson.JsonData result = ResponseData["data"];

            // 参加ステータス
            LitJson.JsonData statusData = result["colosseum_status"];

            // コロシアム情報
            LitJson.JsonData infoData = result["colosseum_info"];

            // The ArenaColosseum object is shared, so the writes below are visible to every reader
            // of Data.ArenaData.
            ArenaColosseum colo = Data.ArenaData.ColosseumData;
            colo.ApiRuleParseAndSet(infoData["format"].ToInt());

            string startTime = ConvertTime.ToLocal(TimeUtil.CstToUtc(infoData["start_time"].ToString()), ConvertTime.FORMAT.TIME_DATE_LONG);
            string endTime = ConvertTime.ToLocal(TimeUtil.CstToUtc(infoData["end_time"].ToString()), ConvertTime.FORMAT.TIME_DATE_LONG);
            colo.ColosseumTimeText = Data.SystemText.Get("Colosseum_0033", startTime, endTime);

            // announce_url is optional; when it is absent, the earlier value stays.
            if (infoData.Keys.Contains("announce_url"))
            {
                 colo.AnnounceNoUrl_NT = infoData["announce_url"].ToString();
            }
            colo.FinalRoundEliminateCount = infoData["final_round_eliminate_count"].ToInt();

            // detailIndex runs on across all three stages, so the slots are packed one after
            // another: stages with 2, 2 and 1 groups fill slots 0 to 4.
            int detailIndex = 0;
            // ステージ情報取得
            colo.FocusStageNo = ArenaColosseum.eStageNo.Max;
            // Stage keys in the response are the strings "1", "2" and "3".
            for (int json_stageNo = 1; json_stageNo <= 3; ++json_stageNo)
            {
                // i番目のstageNoのラウンド情報
                LitJson.JsonData roundTmpData = result[json_stageNo.ToString()];

                // Round times use the short format, unlike the long format used for the overall
                // period.
                startTime = ConvertTime.ToLocal(TimeUtil.CstToUtc(roundTmpData["start_time"].ToString()), ConvertTime.FORMAT.TIME_DATE_SHORT);
                endTime = ConvertTime.ToLocal(TimeUtil.CstToUtc(roundTmpData["end_time"].ToString()), ConvertTime.FORMAT.TIME_DATE_SHORT);

                if (roundTmpData["is_now_round"].ToBoolean())
                {
                    colo.FocusStageNo = (ArenaColosseum.eStageNo)json_stageNo;
                }

                LitJson.JsonData roundDetailData = roundTmpData["round_detail"];
                for (int detailNo = 0; detailNo < roundDetailData.Count; ++detailNo)
                {
                    // Every group in a stage shares that stage's start and end text.
                    colo.DetailData[detailIndex].RoundTimeText = Data.SystemText.Get("Colosseum_0033", startTime, endTime);
                    colo.DetailData[detailIndex].RoundTimeStartText = Data.SystemText.Get("Colosseum_0106", startTime);
                    colo.DetailData[detailIndex].RoundTimeEndText = Data.SystemText.Get("Colosseum_0107", endTime);
                    colo.DetailData[detailIndex].GroupName = roundDetailData[detailNo]["group"].ToString();
                    colo.DetailData[detailIndex].MaxBattleNum = roundDetailData[detailNo]["max_battle_count"].ToInt();
                    colo.DetailData[detailIndex].BreakThroughNum = roundDetailData[detailNo]["breakthrough_number"].ToInt();
                    colo.DetailData[detailIndex].MaxEntryNum = roundDetailData[detailNo]["entry_number"].ToInt();

                    // サーバーから来ない場合の簡易対応 
                    if (colo.DetailData[detailIndex].GroupName == "")
                    {
                        // An empty group name is replaced with fixed system text so the label is
                        // never blank.
                        colo.DetailData[detailIndex].GroupName = Data.SystemText.Get("Colosseum_0079");
                    }
                    ++detailIndex;
                }
            }
            
            // 自身の参加ステータス設定
            ColosseumEntryInfoTask.SetColosseumOwnStatus(statusData);

            return gameErrorId;
        }
    }
}
