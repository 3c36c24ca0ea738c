/*
 * Base for per-card generic value filters. The constructor settles the lookup key once, and
 * Filtering asks the subclass's GetGenericValue for each card in order, returning a fully built
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

public abstract class SkillParameterSelectGenericValueFilter : ISkillParameterSelectFilter
{
	private const string IS_INDIVIDUAL = "$is_individual";
	private const string INDIVIDUAL_TRUE = "true";

	protected string _key = string.Empty;

	protected SkillParameterSelectGenericValueFilter(string key, SkillBase skill)
	{
		_key = key;
		if (_key == string.Empty)
        {
			// An empty key reads index 0.
			_key = "0";
		}
		//$ 区分されている場合は分ける
		if(_key.Contains(IS_INDIVIDUAL))
		{
			var keyOptions = _key.Split('$');//0:番地	1:個体差 
			_key = keyOptions[0];
			// Example: "2$is_individual=true" with a skill becomes "2" followed by that skill's
			// IndividualId; without "true" or without a skill it stays "2".
			if (keyOptions[1].Contains(INDIVIDUAL_TRUE) && skill != null)
			{
				_key += skill.IndividualId;
			}
		}
	}

	#region ISkillParameterSelectFilter 実装

	public IEnumerable<int> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption checkerOption)
	{
		var searchCardGenericValue = new List<int>();
		foreach (var card in cardInfos)
		{
			var battleCard = card as BattleCardBase;
			searchCardGenericValue.Add(GetGenericValue(battleCard));
		}

		return searchCardGenericValue;
	}

	#endregion

	protected abstract int GetGenericValue(BattleCardBase card);
}
