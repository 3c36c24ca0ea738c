using Wizard.Battle.View.Vfx;

/// <summary>
/// Evolves the target units that can evolve, without spending evolution points.
/// </summary>
public class Skill_evolve : SkillBase
{
	public Skill_evolve(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		foreach (BattleCardBase card in parameter.targetCards)
		{
			if (card.CanEvolution(true, false))
			{
				card.SelfBattlePlayer.RecordEvolve(card);
				vfx.RegisterToMainVfx(card.Evolve());
				BattleLog?.AddLogEvolve(card, this);
			}
		}
		vfx.RegisterToMainVfx(DestroyDeadCards());
		return vfx;
	}
}
