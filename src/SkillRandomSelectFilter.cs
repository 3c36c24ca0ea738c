using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

/// <summary>
/// Takes a number of the candidates at random, each at most once; all of them when there are no
/// more. The number (Context) may be a variable. The draws use the battle's shared random, so
/// both sides of a battle pick alike.
/// </summary>
public class SkillRandomSelectFilter : ISkillSelectFilter
{
	protected readonly BattleCardBase _ownerCard;

	public string Context { get; private set; }

	public SkillRandomSelectFilter(string context, BattleCardBase ownerCard)
	{
		Context = context;
		_ownerCard = ownerCard;
	}

	public bool IsContainVariableValue()
	{
		return SkillOptionValue.IsContainVariableValue(Context);
	}

	public int CalcCount(SkillOptionValue optionValue)
	{
		return optionValue.ParseInt(Context);
	}

	public virtual IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IReadOnlyBattleCardInfo> cardInfos, SkillConditionCheckerOption option, SkillOptionValue optionValue)
	{
		return PickRandom(cardInfos.ToList(), CalcCount(optionValue));
	}

	protected List<IReadOnlyBattleCardInfo> PickRandom(List<IReadOnlyBattleCardInfo> candidates, int count)
	{
		var picked = new List<IReadOnlyBattleCardInfo>();
		while (picked.Count < count && candidates.Count > 0)
		{
			int index = _ownerCard.SelfBattlePlayer.BattleMgr.StableRandom(candidates.Count);
			picked.Add(candidates[index]);
			candidates.RemoveAt(index);
		}
		return picked;
	}
}
