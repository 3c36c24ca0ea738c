/*
 * Remembers keyword lists by card ID, so GetKeywords runs once per card in each cache; a stored
 * value, even null, is returned as is.
 */
using Wizard;
using System.Collections.Generic;
public class CardKeyWordCache
{
	private Dictionary<int, IList<string>> _cache = new Dictionary<int, IList<string>>();

	public IList<string> Get(Wizard.CardParameter param)
	{
		IList<string> value;
		if (this._cache.TryGetValue(param.CardId, out value))
		{
			return value;
		}
		IList<string> keywords = BattleKeywordInfoListMgr.GetKeywords(param);
		this._cache[param.CardId] = keywords;
		return keywords;
	}
}
