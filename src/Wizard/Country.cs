/*
 * Builds one country record from a row, keeping column 0 as the id and looking up column 1 in the
 * text dictionary.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class Country
    {
        // 国ID
        public readonly string _countryId;

        // カテゴリー名
        public readonly string _categoryText;

        /// <summary>
        /// Starts at -1 so the first pre-increment reads column 0.
        /// </summary>
        private int index = -1;

        public Country(string[] columns, IDictionary<string, string> textDic)
        {
            _countryId = columns[++index];

            _categoryText = textDic[columns[++index]];
        }
    }
}
