/*
 * Sums damage taken, using the cards' skill records. It works per card for the turn picked by the
 * offset, or in all mode across every given card, grouped per turn and side.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

public class SkillParameterTurnDamageValueFilter : ISkillParameterSelectFilter
{
	protected readonly int _turnOffset;
	protected readonly bool _isAllTurnDamageValue;
	protected readonly string _target = string.Empty;
	/// <summary>
	/// Created only in all mode. It is cleared on each call and returned through its live Values
	/// view, so a result must be consumed before the next call.
	/// </summary>
	private Dictionary<string, int> _searchedTurnDamageDictionary;
	public SkillParameterTurnDamageValueFilter(string option)
	{
		// Option takes the form target:turn. A second part containing the all keyword selects all
		// mode; otherwise it parses as the offset, defaulting to 0.
		var args = option.Split(':');
		if (args.Count() == 2)
		{
			_target = args[0];
			if (args[1].ToString().Contains(SkillFilterCreator.ContentKeyword.all.ToString())) // 全ての被ダメージを加算します。
			{
				_isAllTurnDamageValue = true;
				_searchedTurnDamageDictionary = new Dictionary<string, int>();
				return;
			}
			int.TryParse(args[1], out _turnOffset);
		}
	}

	#region ISkillParameterSelectFilter 実装

	public IEnumerable<int> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption checkerOption)
	{
		IEnumerable<int> searchTurnDamageValue = null;
		if (_isAllTurnDamageValue)
		{
			var searchTurnDamages = cardInfos.Select(c =>
				c.SkillApplyInformation.GetSpecificTurnDamageValueList(c, _target, _turnOffset, true));
			_searchedTurnDamageDictionary.Clear();
			foreach (var damages in searchTurnDamages)
			{
				for (var i = 0; i < damages.Count; i++)
				{
					// IsSelfTurn false on turn 2 gives the key "2False"; damage of 3 and 1 there
					// totals 4.
					if (_searchedTurnDamageDictionary.Keys.Contains(damages[i].Turn.ToString() + damages[i].IsSelfTurn.ToString()))
					{
						_searchedTurnDamageDictionary[damages[i].Turn.ToString()+ damages[i].IsSelfTurn.ToString()] += damages[i].Damage;
					}
					else
					{
						_searchedTurnDamageDictionary.Add(damages[i].Turn.ToString() + damages[i].IsSelfTurn.ToString(), damages[i].Damage);
					}
				}
			}
			searchTurnDamageValue = _searchedTurnDamageDictionary.Values;
		}
		else
		{
			searchTurnDamageValue = cardInfos.Select(c => c.SkillApplyInformation.GetSpecificTurnDamageValue(c, _target, _turnOffset));
		}
		return searchTurnDamageValue;
	}

	#endregion
}
