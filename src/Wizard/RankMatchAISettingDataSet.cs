/*
 * Stores rank-match AI rows that are unique by enemy AI id, keeping the first row added for each
 * id.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
    public class RankMatchAISettingDataSet
    {
        List<RankMatchAISettingData> _dataTable;

        public RankMatchAISettingDataSet()
        {
            _dataTable = new List<RankMatchAISettingData>();
        }

        public void AddData(RankMatchAISettingData data)
        {
            // A later row with an existing id is dropped without notice.
            if (!_dataTable.Any(d => d.EnemyAiId == data.EnemyAiId))
            {
                _dataTable.Add(data);
            }
        }

        public RankMatchAISettingData GetSettingData(int enemyAiId)
        {
            // Throws InvalidOperationException if the id was never added.
            return _dataTable.First(d => d.EnemyAiId == enemyAiId);
        }
    }
}
