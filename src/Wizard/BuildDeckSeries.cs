/*
 * Fills series data from five CSV columns in order; the name and introduction columns hold text
 * IDs that are resolved through the master's series text.
 */
using brokenjp.CsvParser;

namespace Wizard
{
	public class BuildDeckSeries : BaseSeriesData
	{
		private  int     _index;
		public BuildDeckSeries(string[] columns)
		{
			this.Id = int.Parse(columns[_index++]);
			this.Name = ConvSeriesText(columns[_index++]);
			this.Introduction = ConvSeriesText(columns[_index++]);
			this.TitlePath = columns[_index++];
			this.DrumrollPath = columns[_index++];
		}

		private string ConvSeriesText(string id)
		{
			return Data.Master.GetBuildDeckSeriesText(id);
		}
	}
}
