/*
 * Collects practice AI rows keyed by the pair of class and difficulty, keeping the first row added
 * for each pair.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
    public class PracticeAISettingDataSet
    {
        List<PracticeAISettingData> _dataTable;

        public PracticeAISettingDataSet()
        {
            _dataTable = new List<PracticeAISettingData>();
        }

        public void AddData(PracticeAISettingData data)
        {
            // A linear scan, so a later row with the same class and difficulty is dropped without
            // notice.
            if (!_dataTable.Any(d => (d.ClassId == data.ClassId && d.Difficulty == data.Difficulty)))
            {
                _dataTable.Add(data);
            }
        }

        public PracticeAISettingData GetSettingData(int classId, int difficulty)
        {
            // First throws InvalidOperationException when no row matches the pair.
            return _dataTable.First(d => (d.ClassId == classId && d.Difficulty == difficulty));
        }

        public List<PracticeAISettingData> GetSettingDataTable()
        {
            // Returns the internal list itself, not a copy.
            return _dataTable;
        }
    }
}
