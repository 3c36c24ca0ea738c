/*
 * Maps each card lazily to GetSpecificTurnHealValue for the parsed target and turn, passing false
 * as the last argument on every call.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

public class SkillParameterTurnHealValueFilter : ISkillParameterSelectFilter
{
	protected readonly int _turnOffset;
	protected readonly string _target = string.Empty;

	public SkillParameterTurnHealValueFilter(string option)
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

	public IEnumerable<int> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption checkerOption)
	{
		return cardInfos.Select(c => c.SkillApplyInformation.GetSpecificTurnHealValue(c, _target, _turnOffset, false));
	}
	#endregion
}
