/*
 * Builds one tutorial area selection entry from a row of six columns read in order: chapter, step,
 * coordinates, background file and subtitle setting.
 */
using UnityEngine;

namespace Wizard
{
    public class TutorialAreaSelect
    {
        public int ChapterId { get; private set; }

        public int _tutorialStep;
        public float _x_coordinate;
        public float _y_coordinate;
        public string _bg_file_name = "";
        public int _show_subtitles;

        private int _index = 0;

        public TutorialAreaSelect(string[] columns)
        {
            ChapterId = int.Parse(columns[_index++]);
            _tutorialStep = int.Parse(columns[_index++]);
            // float.Parse follows the current culture's decimal separator.
            _x_coordinate = float.Parse(columns[_index++]);
            _y_coordinate = float.Parse(columns[_index++]);
            _bg_file_name = columns[_index++];
            _show_subtitles = int.Parse(columns[_index++]);
            
        }

    }
}
