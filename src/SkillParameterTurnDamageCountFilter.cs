/*
 * Maps each card lazily to GetSpecificTurnDamageCount for the parsed target and turn offset;
 * unlike its sibling filters, it has no all mode.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

public class SkillParameterTurnDamageCountFilter : ISkillParameterSelectFilter
{
	protected readonly int _turnOffset;
	protected readonly string _target = string.Empty;

	public SkillParameterTurnDamageCountFilter(string option)
	{
		// Option takes the form target:turn; without exactly one colon, or with a non-numeric
		// turn, the offset stays 0.
		var args = option.Split(':');
		if (args.Count() == 2)
		{
			_target = args[0];
			int.TryParse(args[1], out _turnOffset);
		}
	}

	#region ISkillParameterSelectFilter 実装

	public IEnumerable<int> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption checkerOption = null)
	{
		return cardInfos.Select(c => c.SkillApplyInformation.GetSpecificTurnDamageCount(c, _target, _turnOffset));
	}

	#endregion
}
