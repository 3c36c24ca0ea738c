/*
 * Two JSON-built ranking containers. MyMasterPointHistories pairs each period with the history
 * stored under the given format, and Ranking reads a ranking table plus the player's own entry,
 * which it completes from local player data. Both start from an empty list and return early on an
 * empty object.
 */
using System.Linq;
using System.Collections.Generic;
using LitJson;
using System;

using Wizard.Scripts.Network.Data.TaskData;
using Wizard.Scripts.Network.Data.TableData.Ranking;

namespace Wizard.Scripts.Network.Data.TaskData.Ranking
{
    public class MyMasterPointHistories : HeaderData
    {
        public List<MyMasterRanking> rankingHistories;

        #region Constructor

        public MyMasterPointHistories()
        {
            Initialize();
        }

        public MyMasterPointHistories(JsonData data, Format inFormat)
        {
            Initialize();
            if (data.Count < 1)
                return;

            JsonData periodData = data["periods"];
            JsonData historyData = data["histories"];
            
            for (int i = 0; i < periodData.Count; ++i)
            {
                // This key depends only on inFormat and is the same on every pass, so if histories
                // lacks it no period is kept. Example: period ids 5 and 6, with only 5 under that
                // key, give one MyMasterRanking.
                string periodId = Wizard.Data.FormatConvertApi(inFormat).ToString();
                if (!historyData.Keys.Contains(periodId))
                    continue;

                JsonData data2 = periodData[i];
                if (!historyData[periodId].Keys.Contains(data2["id"].ToString()))
                    continue;

                MyMasterRanking myMasterRanking = new MyMasterRanking(periodData[i], historyData[periodId]);
                rankingHistories.Add(myMasterRanking);
            }
        }

        public void Initialize()
        {
            rankingHistories = new List<MyMasterRanking>();
        }

        #endregion
    }

    public class Ranking : HeaderData
    {
        // Properties
        public List<RankingUser> rankingUserList;
        public RankingUser myInfo;
        public string m_SeasonAwardURL;

        #region Constructor

        public Ranking()
        {
            Initialize();
        }

        public Ranking(JsonData data)
        {
            Initialize();
            if (data.Count < 1)
                return;

            // Each entry of data.ranking becomes one RankingUser, in array order.
            for (int i = 0; i < data["ranking"].Count; ++i)
            {
                RankingUser rankingUser = new RankingUser(data["ranking"][i]);
                rankingUserList.Add(rankingUser);
            }

            // An empty my_info leaves myInfo null; otherwise MyOwnContruct completes the entry
            // before it is parsed.
            if (data["my_info"].Count > 0)
            {
                JsonData jsonData = data["my_info"];
                jsonData = MyOwnContruct(jsonData);
                RankingUser rankingUser = new RankingUser(jsonData);
                myInfo = rankingUser;
            }
            else
                myInfo = null;
            // Read unconditionally once the object is non-empty; after the early return it stays
            // null.
            m_SeasonAwardURL = data["reward_url"].ToString();
        }

        public void Initialize()
        {
            rankingUserList = new List<RankingUser>();
        }

        /// <summary>
        /// Edits the passed JsonData in place and returns the same object, so the caller's my_info
        /// node changes too.
        /// </summary>
        public JsonData MyOwnContruct(JsonData data)

        {
            // Must run before rank is overwritten below: it keeps the server's ranking position
            // under ranking_rank, while rank becomes the player's rank from PlayerStaticData.
            data["ranking_rank"] = data["rank"];
            data["name"] = PlayerStaticData.UserName;
            data["country_code"] = PlayerStaticData.UserCountryCode;
            data["emblem_id"] = PlayerStaticData.UserEmblemID;
            data["degree_id"] = PlayerStaticData.UserDegreeID;

            // Rotation and Standard use the rank for the current format; every other format uses
            // the highest rank across formats.
            if (Wizard.Data.CurrentFormat == Format.Rotation
                || Wizard.Data.CurrentFormat == Format.Standard)
            {
                data["rank"] = PlayerStaticData.UserRankCurrentFormat();
            }
            else
            {
                data["rank"] = PlayerStaticData.UserRankHighAllFormat();
            }
            data["last_play_time"] = DateTime.UtcNow.ToString();
            return data;
        }
        #endregion
    }
}
