namespace Wizard
{
	/// <summary>
	/// An emblem of the master, with whether the player has it and whether it is new to them.
	/// </summary>
	public class Emblem
	{
		public long _id { get; private set; }
		public string _name { get; private set; }
		public string _path { get; private set; }
		public int _categoryId { get; private set; }
		/// <summary>A premium emblem is drawn with its own material as well as its texture.</summary>
		public bool IsPremium { get; private set; }
		/// <summary>Whether the emblem is offered in the language the game runs in.</summary>
		public bool IsEnableInCurrentLanguage { get; private set; }

		public bool IsAcquired { get; private set; }
		public bool IsNew { get; private set; }

		/// <summary>
		/// Columns: id, name text id, resource path, category id, premium flag, enabled flag (a
		/// missing flag column counts as enabled).
		/// </summary>
		public Emblem(string[] columns)
		{
			int index = 0;
			_id = long.Parse(columns[index++]);
			_name = Data.Master.GetEmblemText(columns[index++]);
			_path = columns[index++];
			_categoryId = columns.Length > index ? int.Parse(columns[index++]) : 0;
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
