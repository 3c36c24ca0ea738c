using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The owner takes the targets' skills of leaving play ("when_destroy"): the targets lose them
/// and the owner gets a copy of each, marked as robbed from them.
/// </summary>
public class Skill_rob_skill : SkillBase
{
	public Skill_rob_skill(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var owner = SkillPrm.ownerCard;
		if (owner.Skills == null)
		{
			return NullVfxWithLoading.GetInstance();
		}
		var creator = owner.CreateSkillCreator(owner.SelfBattlePlayer, owner.OpponentBattlePlayer, SkillPrm.resourceMgr);
		foreach (BattleCardBase card in parameter.targetCards)
		{
			if (card == owner || card.Skills == null)
			{
				continue;
			}
			foreach (var skill in card.Skills.Where(s => s.IsWhenDestroySkill).ToList())
			{
				card.Skills.Remove(skill);
				var robbed = creator.Create(skill.SkillPrm.buildInfo, this, IsBattleLog);
				if (robbed == null)
				{
					continue;
				}
				owner.Skills.Add(robbed);
				var buff = new BuffInfo(robbed);
				buff.IsRobbed = true;
				buff.IsRobbedEvolutionSkill = skill.SkillPrm.buildInfo != null && skill.SkillPrm.buildInfo._isEvolutionSkill;
				buff.PreviousOwnerId = card.BaseParameter.BaseCardId;
				owner.AddBuff(buff, 0, 0);
			}
		}
		return NullVfxWithLoading.GetInstance();
	}
}
