/*
 * Sums damage dealt, using the cards' skill records. Normally this is done per card for the turn
 * picked by the offset. In all mode it is summed across every given card and grouped per turn and
 * side.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

public class SkillParameterTurnCausedDamageFromUnitFilter : ISkillParameterSelectFilter
{
	protected readonly int _turnOffset;
	protected readonly bool _isAllTurnDamageValue;
	protected readonly string _target = string.Empty;
	/// <summary>
	/// Created only in all mode. It is cleared on each call and handed out through its live Values
	/// view, so one call's result changes on the next.
	/// </summary>
	private Dictionary<string, int> _searchedTurnDamageDictionary;

	public SkillParameterTurnCausedDamageFromUnitFilter(string option)
	{
		// Option takes the form target:turn; anything other than exactly one colon leaves the
		// target empty and the offset 0.
		var args = option.Split(':');
		if (args.Count() == 2)
		{
			_target = args[0];
			if (args[1].ToString().Contains(SkillFilterCreator.ContentKeyword.all.ToString())) // 全ての与ダメージを加算します。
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
		IEnumerable<int> searchTurnCausedDamageValue = null;
		if (_isAllTurnDamageValue)
		{
			// Unlike the damage-taken filters, this list query passes false as its last argument.
			var searchTurnCausedDamages = cardInfos.Select(c =>
				c.SkillApplyInformation.GetSpecificTurnCausedDamageValueList(c, _target, _turnOffset,false));
			_searchedTurnDamageDictionary.Clear();
			foreach (var causedDamages in searchTurnCausedDamages)
			{
				for (var i = 0; i < causedDamages.Count; i++)
				{
					// Entries that share turn and side merge, e.g. two "3False" hits of 2 and 4
					// give 6.
					if (_searchedTurnDamageDictionary.Keys.Contains(causedDamages[i].Turn.ToString() + causedDamages[i].IsSelfTurn.ToString()))
					{
						_searchedTurnDamageDictionary[causedDamages[i].Turn.ToString() + causedDamages[i].IsSelfTurn.ToString()] += causedDamages[i].Damage;
					}
					else
					{
						_searchedTurnDamageDictionary.Add(causedDamages[i].Turn.ToString() + causedDamages[i].IsSelfTurn.ToString(), causedDamages[i].Damage);
					}
				}
			}
			searchTurnCausedDamageValue = _searchedTurnDamageDictionary.Values;
		}
		else
		{
			searchTurnCausedDamageValue = cardInfos.Select(c => c.SkillApplyInformation.GetSpecificTurnCausedDamageValue(c, _target, _turnOffset));
		}
		return searchTurnCausedDamageValue;
	}

	#endregion
}
