/*
 * Keeps story AI rows unique by enemy AI id and offers lookup by id and access to the full list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
    public class StoryAISettingDataSet
    {
        List<StoryAISettingData> _dataTable;

        public StoryAISettingDataSet()
        {
            _dataTable = new List<StoryAISettingData>();
        }

        public void AddData(StoryAISettingData data)
        {
            // A duplicate id is skipped silently, so a later row never replaces an earlier one.
            if (!_dataTable.Any(d => (d.EnemyAiId == data.EnemyAiId)))
            {
                _dataTable.Add(data);
            }
        }

        public StoryAISettingData GetSettingData(int enemyAiId)
        {
            // Throws InvalidOperationException when no row has this id.
            return _dataTable.First(d => (d.EnemyAiId == enemyAiId));
        }

        public List<StoryAISettingData> GetSettingDataTable()
        {
            // Returns the internal list itself, not a copy.
            return _dataTable;
        }
    }
}
