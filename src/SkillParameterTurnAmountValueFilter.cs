/*
 * Nets damage taken against healing received, using the cards' skill records. Normally this is
 * done per card for the turn picked by the offset. In all mode it is summed over every given card
 * and grouped per turn and side, giving one value per group.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

public class SkillParameterTurnAmountValueFilter : ISkillParameterSelectFilter
{
	protected readonly int _turnOffset;
	protected readonly bool _isAllTurnAmountValue;
	protected readonly string _target = string.Empty;
	/// <summary>
	/// Created only in all mode. It is cleared on each call and returned through its live Values
	/// view, so a result must be used before the next call.
	/// </summary>
	private Dictionary<string, int> _searchedTurnAmountDictionary;
	public SkillParameterTurnAmountValueFilter(string option)
	{
		// Option takes the form target:turn, e.g. "x:1"; without exactly one colon, the target
		// stays empty and the offset stays 0.
		var args = option.Split(':');
		if (args.Count() == 2)
		{
			_target = args[0];
			if (args[1].ToString().Contains(SkillFilterCreator.ContentKeyword.all.ToString())) // 全ターン分の被ダメージと回復を集計します。
			{
				_isAllTurnAmountValue = true;
				_searchedTurnAmountDictionary = new Dictionary<string, int>();
				return;
			}
			// An unparseable turn leaves the offset at 0.
			int.TryParse(args[1], out _turnOffset);
		}
	}

	#region ISkillParameterSelectFilter 実装

	public IEnumerable<int> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption checkerOption)
	{
		IEnumerable<int> searchTurnAmountValue = null;
		if (_isAllTurnAmountValue)
		{
			//各ダメージリスト
			var searchTurnDamages = cardInfos.Select(c =>
				c.SkillApplyInformation.GetSpecificTurnDamageValueList(c, _target, _turnOffset,true));
			//各回復リスト
			var searchTurnHeals = cardInfos.Select(c =>
				c.SkillApplyInformation.GetSpecificTurnHealValueList(c, _target, _turnOffset,true));
			//集計
			_searchedTurnAmountDictionary.Clear();

			foreach (var damages in searchTurnDamages)
			{
				for (var i = 0; i < damages.Count; i++)
				{
					// The key joins the turn and side text, e.g. turn 3 on a self turn gives
					// "3True", so each side of a turn totals separately.
					if (_searchedTurnAmountDictionary.Keys.Contains(damages[i].Turn.ToString() + damages[i].IsSelfTurn.ToString()))
					{
						_searchedTurnAmountDictionary[damages[i].Turn.ToString() + damages[i].IsSelfTurn.ToString()] += damages[i].Damage;
					}
					else
					{
						_searchedTurnAmountDictionary.Add(damages[i].Turn.ToString() + damages[i].IsSelfTurn.ToString(), damages[i].Damage);
					}
				}
			}
			//各ターンの差分取得
			foreach (var heals in searchTurnHeals)
			{
				for (var i = 0; i < heals.Count; i++)
				{
					if (_searchedTurnAmountDictionary.Keys.Contains(heals[i].Turn.ToString() + heals[i].IsSelfTurn.ToString()))
					{
						// Heals subtract from the same key. For example, damage 5 and heal 2 in
						// "3True" give 3, while heal 2 alone gives -2.
						_searchedTurnAmountDictionary[heals[i].Turn.ToString() + heals[i].IsSelfTurn.ToString()] -= heals[i].Heal;
					}
					else
					{
						_searchedTurnAmountDictionary.Add(heals[i].Turn.ToString() + heals[i].IsSelfTurn.ToString(), -heals[i].Heal);
					}
				}
			}

			searchTurnAmountValue = _searchedTurnAmountDictionary.Values;
		}
		else
		{
			// Per-card net of damage minus healing for the single turn chosen by _turnOffset.
			searchTurnAmountValue = cardInfos.Select(c =>
				c.SkillApplyInformation.GetSpecificTurnDamageValue(c, _target, _turnOffset) -
				c.SkillApplyInformation.GetSpecificTurnHealValue(c, _target, _turnOffset, false));
		}

		return searchTurnAmountValue;
	}
    #endregion
}
