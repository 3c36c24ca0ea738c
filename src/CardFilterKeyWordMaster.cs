/*
 * Groups tag values by category from two-field rows, keeping categories in first-seen order and
 * each category's tags in the order added, duplicates included.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class CardFilterKeyWordMaster
{
	public List<string> CategoryList { get; private set; }

	private Dictionary<string, List<string>> _allData = new Dictionary<string, List<string>>();

	public CardFilterKeyWordMaster ()
	{
		CategoryList = new List<string> ();
	}

	public void Add(string[] line)
	{
		var tagValue = line[0];
		var category = line[1];

		if (CategoryList.Contains(category) == false) {
			CategoryList.Add (category);
			_allData [category] = new List<string> ();
		}

		(_allData [category] as List<string>).Add (tagValue);
	}

	/// <summary>
	/// An unknown category throws KeyNotFoundException, because the dictionary indexer is used with
	/// no lookup check.
	/// </summary>
	public List<string> GetCategory(string category)
	{
		return _allData [category];
	}
}
