/*
 * Wraps one row's columns for reading in order, with the file name kept beside them.
 */
namespace Wizard
{
    public class CsvColumns
    {
        public string NextValue
        {
            get
            {
                // The cursor starts at -1, so the first read returns column 0, and reading past
                // the last column throws.
                _index++;

                return _columnArray[_index];
            }
        }

        private string[] _columnArray = null;
        private int _index = -1;
        private string _fileName = null;

        public CsvColumns(string[] columns, string fileName)
        {
            _columnArray = columns;
            _fileName = fileName;
        }
    }
}
