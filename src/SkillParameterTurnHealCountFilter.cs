/*
 * Counts heals per card for the parsed target and turn offset, through the card's skill records,
 * and passes the all flag through. The Text subclass swaps in the OnlySelf count query and drops
 * the flag.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

public class SkillParameterTurnHealCountFilter : ISkillParameterSelectFilter
{
	protected readonly int _turnOffset;
	protected readonly bool _isAll;
	protected readonly string _target = string.Empty;

	public SkillParameterTurnHealCountFilter(string option)
	{
		var args = option.Split(':');
		if (args.Count() == 2)
		{
			_target = args[0];
			// Unlike the sibling filters, all is matched here by exact equality with the custom
			// keyword text, not by Contains.
			if (args[1] == SkillFilterCreator.ContentKeyword.all.ToStringCustom())
			{
				_isAll = true;
				return;
			}
			int.TryParse(args[1], out _turnOffset);
		}
	}

	#region ISkillParameterSelectFilter 実装

	public virtual IEnumerable<int> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption checkerOption)
	{
		return cardInfos.Select(c => c.SkillApplyInformation.GetSpecificTurnHealCount(c, _target, _turnOffset, _isAll));
	}

	#endregion
}

/// <summary>
/// Shares the base option parsing; _isAll is still set but is not read here.
/// </summary>
public class SkillParameterTurnHealCountTextFilter : SkillParameterTurnHealCountFilter
{
	public SkillParameterTurnHealCountTextFilter(string option) : base(option) { }

	public override IEnumerable<int> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption checkerOption)
	{
		return cardInfos.Select(c => c.SkillApplyInformation.GetSpecificTurnHealCountOnlySelf(c, _target, _turnOffset));
	}

}
