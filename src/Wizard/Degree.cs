namespace Wizard
{
	/// <summary>
	/// A degree (title) of the master, with whether the player has it and whether it is new to
	/// them. A special degree is listed only once acquired.
	/// </summary>
	public class Degree
	{
		public int _id { get; private set; }
		public string _name { get; private set; }
		public string _path { get; private set; }
		public int _categoryId { get; private set; }
		public bool _isSpecial { get; private set; }
		/// <summary>The text id of how the degree is acquired.</summary>
		public string _achievementText { get; private set; }
		/// <summary>A premium degree is drawn with its own material as well as its texture.</summary>
		public bool IsPremium { get; private set; }
		/// <summary>Whether the degree is offered in the language the game runs in.</summary>
		public bool IsEnableInCurrentLanguage { get; private set; }

		public bool IsAcquired { get; private set; }
		public bool IsNew { get; private set; }

		/// <summary>
		/// Columns: id, name text id, resource path, category id, special flag, achievement text id,
		/// premium flag, enabled flag (a missing flag column counts as enabled).
		/// </summary>
		public Degree(string[] columns)
		{
			int index = 0;
			_id = int.Parse(columns[index++]);
			_name = Data.Master.GetDegreeText(columns[index++]);
			_path = columns[index++];
			_categoryId = columns.Length > index ? int.Parse(columns[index++]) : 0;
			_isSpecial = columns.Length > index && columns[index++] == "1";
			_achievementText = columns.Length > index ? columns[index++] : string.Empty;
			IsPremium = columns.Length > index && columns[index++] == "1";
			IsEnableInCurrentLanguage = columns.Length <= index || columns[index++] != "0";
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
