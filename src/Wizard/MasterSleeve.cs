namespace Wizard {
	/// SleeveCategory of マスタ game data.
	public class SleeveCategory {
		/// ID
		public int Id { get; private set; }
		/// name
		public string Name { get; private set; }
		
		/// <summary>
		/// Columns in fixed order: numeric ID, then name text ID; a non-numeric ID or missing
		/// column throws.
		/// </summary>
		public SleeveCategory( string[] columns )
		{
			var index = 0;
			Id = int.Parse( columns[index++] );
			Name = ConvertToCategoryText( columns[index++] );
		}
		
		private string ConvertToCategoryText( string textId )
		{
			return Wizard.Data.Master.GetSleeveCategoryText( textId );
		}
	} // class SleeveCategory
	
	/// SleeveSeries of マスタ game data.
	public class SleeveSeries
		: BaseSeriesData
	{
		private int index = 0;
		
		public SleeveSeries( string[] columns )
		{
			// Order: ID, name and introduction text IDs, then title and drumroll paths stored
			// unconverted.
			Id = int.Parse( columns[index++] );
			Name = ConvName( columns[index++] );
			Introduction = ConvName( columns[index++] );
			TitlePath = columns[index++];
			DrumrollPath = columns[index++];
		}
		
		private string ConvName( string id )
		{
			return Wizard.Data.Master.GetSleeveSeriesText( id );
		}
	} // public class SleeveSeries
} // namespace Wizard
