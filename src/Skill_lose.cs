using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The targets lose every ability and skill: what other skills gave them is taken back, their own
/// lasting skills stop, and they keep no skills.
/// </summary>
public class Skill_lose : SkillBase
{
	public Skill_lose(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		foreach (BattleCardBase card in parameter.targetCards)
		{
			vfx.RegisterToMainVfx(card.LoseSkillOneTime(this));
			BattleLog?.AddLogLose(card, this);
			if (card.Skills == null)
			{
				continue;
			}
			vfx.RegisterToMainVfx(card.Skills.StopAll());
			foreach (var skill in card.Skills.ToList())
			{
				card.Skills.Remove(skill);
			}
		}
		return vfx;
	}
}
