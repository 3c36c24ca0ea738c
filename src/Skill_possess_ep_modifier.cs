using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Changes the evolution points the targets' sides hold by the add_ep option.
/// </summary>
public class Skill_possess_ep_modifier : SkillBase
{
	public Skill_possess_ep_modifier(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		int addEp = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add_ep, 0);
		foreach (var player in parameter.targetCards.Select(c => c.SelfBattlePlayer).Distinct().ToList())
		{
			player.AddEp(addEp);
			BattleLog?.AddLogEp(player, addEp, this);
		}
		return NullVfxWithLoading.GetInstance();
	}
}
