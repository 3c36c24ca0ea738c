/*
 * A ranking that also carries its period; the period is an empty RankingPeriod unless the JSON
 * object is non-empty.
 */
using LitJson;

using Wizard.Scripts.Network.Data.TaskData;
using Wizard.Scripts.Network.Data.TableData.Ranking;

namespace Wizard.Scripts.Network.Data.TaskData.Ranking
{
    public class MonthlyRanking : Ranking
    {
        public RankingPeriod period;

        public MonthlyRanking()
        {
            Initialize();
        }

        public MonthlyRanking(JsonData data)
            : base(data)
        {
            // Runs after the Ranking constructor has parsed the user lists; an empty object keeps
            // the default period.
            Initialize();
            if (data.Count < 1)
                return;
            period = new RankingPeriod(data["period"]);
        }

        public void Initialize()
        {
            period = new RankingPeriod();
        }
    }
}
