/*
 * Parses the key as an index into the card's SkillGenericValueArray. It returns 0 for a stored
 * value of zero or less, otherwise a StableRandom draw.
 */
using Wizard.Battle;

public class SkillParameterSelectRandomGenericValueFilter : SkillParameterSelectGenericValueFilter
{
	public SkillParameterSelectRandomGenericValueFilter(string index, SkillBase skill) : base(index, skill) { }

	protected override int GetGenericValue(BattleCardBase card)
	{
		var genericValueIndex = int.Parse(_key);
		var specificCardGenericValue = card.SkillApplyInformation.SkillGenericValueArray[genericValueIndex];
		// A stored value of 3 passes 4 to StableRandom.
		return specificCardGenericValue <= 0 ? 0 : card.SelfBattlePlayer.BattleMgr.StableRandom(specificCardGenericValue+1);
	}
}
