/*
 * Maps each card lazily to DamagedCounter.GetDamageCount. It passes true only when the
 * constructor's option equals the self keyword text; any other option, null included, passes
 * false.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

public class SkillParameterSelectDamageCount : ISkillParameterSelectFilter
{
	private readonly string _option = string.Empty;

	public SkillParameterSelectDamageCount(string option)
	{
		_option = option;
	}

	#region ISkillParameterSelectFilter 実装

	public IEnumerable<int> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption checkerOption)
	{
		return cardInfos.Select(c => c.DamagedCounter.GetDamageCount(_option == SkillFilterCreator.ContentKeyword.self.ToStringCustom()));
	}

	#endregion
}
