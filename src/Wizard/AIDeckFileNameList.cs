/*
 * Maps deck IDs to file names from parsed CSV rows, where column 0 holds the ID and column 1 the
 * name, and answers lookups by ID or returns every name.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
    public class AIDeckFileNameList
    {
        private const int DECK_ID_INDEX   = 0;
        private const int FILE_NAME_INDEX = 1;

        private readonly Dictionary<int, string> _dataTable = new Dictionary<int, string>();

        public AIDeckFileNameList(List<string[]> csvData)
        {
            foreach (var row in csvData) {
                int deckId       = int.Parse(row[DECK_ID_INDEX]);
                string fileName = row[FILE_NAME_INDEX];
                // A repeated deck ID makes Add throw, and a non-numeric ID makes int.Parse throw
                // first.
                _dataTable.Add(deckId, fileName);
            }
        }

        public string GetFileName(int id)
        {
            // An ID not in the table throws here rather than giving an empty string.
            return _dataTable[id];
        }

        public List<string> GetFileNameList()
        {
            return _dataTable.Values.ToList();
        }
    }
}
