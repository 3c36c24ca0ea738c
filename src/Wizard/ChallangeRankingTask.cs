/*
 * Reads the player's past challenge ranking results for two-pick and sealed play from the server
 * response into two lists. Each entry of either JSON array becomes one ChallangeMasterRankingInfo,
 * which turns the raw fields into display values: the season text looked up by period id, local
 * long-format times, the score and the rank.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// One ranking record, built entirely from a single JSON entry; the properties cannot change
    /// after construction.
    /// </summary>
    public class ChallangeMasterRankingInfo
    {
        public string SeasonName { get; private set; }
        public string BeginTime { get; private set; }
        public string EndTime { get; private set; }
        public int CompleteCount { get; private set; }
        public int Order { get; private set; }

        public ChallangeMasterRankingInfo(LitJson.JsonData json)
        {
            // The season label is not sent as text; it is looked up in master data from
            // ranking_period_id.
            SeasonName = Data.Master.GetMasterRankingSeasonText(json["ranking_period_id"].ToInt());
            BeginTime = ConvertTime.ToLocal(Cute.TimeUtil.CstToUtc(json["begin_time"].ToString()), ConvertTime.FORMAT.TIME_DATE_LONG).ToString();
            EndTime = ConvertTime.ToLocal(Cute.TimeUtil.CstToUtc(json["end_time"].ToString()), ConvertTime.FORMAT.TIME_DATE_LONG).ToString();
            // The server's score field becomes CompleteCount and its rank field becomes Order.
            CompleteCount = json["score"].ToInt();
            Order = json["rank"].ToInt();
        }
    }

    public class ChallangeRankingTask : BaseTask
    {
        public ChallangeRankingTask() :
            base()
        {
            type = ApiType.Type.ChallangeRankingHistory;
        }

        public List<ChallangeMasterRankingInfo> RankingList2Pick { get; private set; }
        public List<ChallangeMasterRankingInfo> RankingListSealed { get; private set; }

        protected override int Parse()
        {
            int gameErrorId = base.Parse();
            // Any result other than 1 returns at once, so the lists keep their earlier values,
            // which are null before the first successful parse.
            if (gameErrorId != 1)
            {
                return gameErrorId;
            }

            // Both lists are created fresh on each successful parse, so no results carry over from
            // an earlier call.
            RankingList2Pick = new List<ChallangeMasterRankingInfo>();
            RankingListSealed = new List<ChallangeMasterRankingInfo>();

            // Entries are added in the order the server sends them; an empty array gives an empty
            // list.
            LitJson.JsonData array2p  = ResponseData["data"]["two_pick"];
            for (int i = 0; i < array2p.Count; i++)
            {
                RankingList2Pick.Add(new ChallangeMasterRankingInfo(array2p[i]));
            }

            LitJson.JsonData arrayS = ResponseData["data"]["sealed"];
            for (int i = 0; i < arrayS.Count; i++)
            {
                RankingListSealed.Add(new ChallangeMasterRankingInfo(arrayS[i]));
            }

            return gameErrorId;
        }
    }
}
