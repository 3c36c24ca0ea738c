using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Changes the play points of the targets' sides by add_pp (never above the most play points),
/// and their most play points by add (never above ten).
/// </summary>
public class Skill_pp_modifier : SkillBase
{
	public Skill_pp_modifier(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		int addPp = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add_pp, 0);
		int addTotal = OptionValue.GetInt(SkillFilterCreator.ContentKeyword.add, 0);
		foreach (var player in parameter.targetCards.Select(c => c.SelfBattlePlayer).Distinct().ToList())
		{
			if (addTotal != 0)
			{
				vfx.RegisterToMainVfx(player.SetPpTotal(player.PpTotal + addTotal, false));
				BattleLog?.AddLogPp(player, addTotal, true, this);
			}
			if (addPp != 0)
			{
				player.SetPp(System.Math.Min(player.Pp + addPp, player.PpTotal));
				vfx.RegisterToMainVfx(player.UsePp());
				BattleLog?.AddLogPp(player, addPp, false, this);
			}
		}
		return vfx;
	}
}
