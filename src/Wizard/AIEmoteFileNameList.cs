/*
 * Maps emote IDs to file names from parsed CSV rows, where column 0 holds the ID and column 1 the
 * name, and answers lookups by ID or returns every name.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
    public class AIEmoteFileNameList
    {
        private const int EMOTE_ID_INDEX  = 0;
        private const int FILE_NAME_INDEX = 1;

        private readonly Dictionary<int, string> _dataTable = new Dictionary<int, string>();

        public AIEmoteFileNameList(List<string[]> csvData)
        {
            foreach (var row in csvData) {
                int emoteId     = int.Parse(row[EMOTE_ID_INDEX]);
                string  fileName = row[FILE_NAME_INDEX];
                // A repeated emote ID makes Add throw, so IDs must be unique in the CSV.
                _dataTable.Add(emoteId, fileName);
            }
        }

        public string GetFileName(int emoteId)
        {
            if (_dataTable.ContainsKey(emoteId)) {
                return _dataTable[emoteId];
            }
            // An unknown emote ID yields an empty string instead of throwing.
            return "";
        }

        public List<string> GetFileNameList()
        {
            // ToList builds a new list, so callers can change it without touching the table.
            return _dataTable.Values.ToList();
        }
    }
}
