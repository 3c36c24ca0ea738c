using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
	/// <summary>
	/// The card set names of the master, by set id.
	/// </summary>
	public class CardSetNameMgr
	{
		private Dictionary<string, CardSetName> _dic = new Dictionary<string, CardSetName>();
		private List<CardSetName> _sortedList = new List<CardSetName>();

		public void Add(CardSetName setName)
		{
			_dic[setName.ID] = setName;
		}

		/// <summary>
		/// Orders the sets by id, once all are added.
		/// </summary>
		public void Setup()
		{
			_sortedList = _dic.Values.OrderBy(x => x.NumericId).ToList();
		}

		/// <summary>
		/// An unknown id gives its own id as both names.
		/// </summary>
		public CardSetName Get(string id)
		{
			CardSetName setName;
			if (id != null && _dic.TryGetValue(id, out setName))
			{
				return setName;
			}
			return new CardSetName(id, id, id);
		}

		public CardSetName Get(int id)
		{
			return Get(id.ToString());
		}

		public List<CardSetName> GetListBasicAndPack()
		{
			return _sortedList.Where(x => x.IsBasic || x.IsCardPack).ToList();
		}
	}
}
