using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// Counts the cards a variable found; with unique, cards of the same base card count once.
/// </summary>
public class SkillCardCountFilter
{
	private readonly bool _isUniqueBaseCardId;

	public SkillCardCountFilter(bool isUniqueBaseCardId)
	{
		_isUniqueBaseCardId = isUniqueBaseCardId;
	}

	public int Count(IEnumerable<IReadOnlyBattleCardInfo> cards)
	{
		if (_isUniqueBaseCardId)
		{
			return cards.Select(c => c.BaseParameter.BaseCardId).Distinct().Count();
		}
		return cards.Count();
	}
}
