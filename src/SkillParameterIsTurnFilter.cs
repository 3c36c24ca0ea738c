/*
 * Maps each card to 1 when its IsSelfTurn equals _isSelf and to 0 otherwise, lazily and in input
 * order; the checker option is unused.
 */
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

public class SkillParameterIsTurnFilter : ISkillParameterSelectFilter
{
	private readonly bool _isSelf;

	public SkillParameterIsTurnFilter(string target)
	{
		// Any target other than the self keyword text, null included, sets false.
		_isSelf = target == SkillFilterCreator.ContentKeyword.self.ToString();
	}

    #region ISkillParameterSelectFilter 実装
    public virtual IEnumerable<int> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption checkerOption)
	{
		return cardInfos.Select(c => c.IsSelfTurn != _isSelf?0:1);
	}
	#endregion
}
