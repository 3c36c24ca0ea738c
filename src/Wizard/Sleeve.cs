namespace Wizard {
	/// <summary>
	/// A card sleeve of the master: columns id, name text id, category id and premium flag.
	/// </summary>
	public class Sleeve {
		public long sleeve_id { get; private set; }
		public string sleeve_name { get; private set; }
		public int _categoryId { get; private set; }
		/// <summary>A premium sleeve is drawn with its own material as well as its texture.</summary>
		public bool IsPremiumSleeve { get; private set; }
		public bool IsAcquired { get; private set; }
		public bool IsNew { get; private set; }

		public Sleeve(string[] columns)
		{
			int index = 0;
			sleeve_id = long.Parse(columns[index++]);
			sleeve_name = Wizard.Data.Master.GetSleeveText(columns[index++]);
			_categoryId = columns.Length > index ? int.Parse(columns[index++]) : 0;
			IsPremiumSleeve = columns.Length > index && columns[index++] == "1";
		}

		public void Acquired()
		{
			IsAcquired = true;
		}

		public void SetNew()
		{
			IsNew = true;
		}

		public void UnsetNew()
		{
			IsNew = false;
		}
	}
}
