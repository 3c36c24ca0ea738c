/*
 * Moves each target that is still in hand to its owner's discard, queuing a hand destroy effect
 * and a log entry; cards elsewhere are skipped, and no skill effect plays first.
 */
using Wizard.Battle.View.Vfx;

/// <summary>
/// Discards the targets in hand to the cemetery.
/// </summary>
public class Skill_discard : SkillBase
{
	public Skill_discard(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		foreach (BattleCardBase card in parameter.targetCards)
		{
			if (!card.IsInHand)
			{
				continue;
			}
			vfx.RegisterToMainVfx(card.VfxCreator.CreateDestroyHand(card.DeathTypeInfo, card.SelfBattlePlayer));
			card.SelfBattlePlayer.Discard(card);
			BattleLog?.AddLogDiscard(card, this);
		}
		return vfx;
	}
}
