/*
 * Maps style IDs to file names from parsed CSV rows, where column 0 holds the ID and column 1 the
 * name, and answers lookups by ID or returns every name.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
    public class AIStyleFileNameList
    {
        private const int STYLE_ID_INDEX  = 0;
        private const int FILE_NAME_INDEX = 1;

        private readonly Dictionary<int, string> _dataTable = new Dictionary<int, string>();

        public AIStyleFileNameList(List<string[]> csvData)
        {
            foreach (var row in csvData) {
                int styleId     = int.Parse(row[STYLE_ID_INDEX]);
                string fileName = row[FILE_NAME_INDEX];
                // A repeated style ID makes Add throw, so IDs must be unique in the CSV.
                _dataTable.Add(styleId, fileName);
            }
        }

        public string GetFileName(int id)
        {
            if (_dataTable.ContainsKey(id)) {
                return _dataTable[id];
            }
            // An unknown style ID yields an empty string instead of throwing.
            return "";
        }

        public List<string> GetFileNameList()
        {
            return _dataTable.Values.ToList();
        }
    }
}
