namespace Wizard
{
	/// <summary>
	/// A category of degrees (titles): its id and name.
	/// </summary>
	public class DegreeCategory
	{
		public int Id { get; }

		public string Name { get; }

		/// <summary>
		/// Columns: id, then the text id of the name, translated here.
		/// </summary>
		public DegreeCategory(string[] columns)
		{
			var index = 0;
			Id = int.Parse(columns[index++]);
			Name = Data.Master.GetDegreeCategoryText(columns[index++]);
		}
	}
}
