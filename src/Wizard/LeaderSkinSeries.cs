/*
 * Builds one leader skin series entry from a row of columns read in fixed order, resolving the
 * name, set name and introduction through the master text lookup.
 */
using UnityEngine;

namespace Wizard
{
    public class LeaderSkinSeries : BaseSeriesData
    {
        public string SetName { get; private set; }
        public bool IsLargeImage { get; private set; }

        private int index = 0;

        public LeaderSkinSeries(string[] columns)
        {
            Id = int.Parse(columns[index++]);
            Name = ConvSeriesText(columns[index++]);
            SetName = ConvSeriesText(columns[index++]);
            Introduction = ConvSeriesText(columns[index++]);
            TitlePath = columns[index++];
            DrumrollPath = columns[index++];
            // Only the value 1 counts as a large image.
            IsLargeImage = (int.Parse(columns[index++]) == 1);
        }

        private string ConvSeriesText(string id)
        {
            return Data.Master.GetLeaderSkinSeriesText(id);
        }
    }
}
