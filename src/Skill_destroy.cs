/*
 * Queues the skill effect, then handles each target that is in play, is not a class and is not
 * indestructible. A card marked to be destroyed by banishing is banished, and any other card is
 * destroyed, and each gets its own effect and log.
 */
using Wizard.Battle.View.Vfx;

/// <summary>
/// Destroys the targets in play; a card that is destroyed by banishing is banished instead.
/// </summary>
public class Skill_destroy : SkillBase
{
	public Skill_destroy(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		vfx.RegisterVfxWithLoading(CreateSkillEffect(SkillPrm.resourceMgr, parameter.targetCards));
		foreach (BattleCardBase card in parameter.targetCards)
		{
			// Cards out of play, class cards and indestructible cards are skipped with no effect
			// or log.
			if (!card.IsInplay || card.IsClass || card.SkillApplyInformation.IsIndestructible)
			{
				continue;
			}
			var player = card.SelfBattlePlayer;
			if (card.SkillApplyInformation.IsDestroyByBanish)
			{
				card.DeathTypeInfo.BanishDestroy = true;
				vfx.RegisterToMainVfx(card.VfxCreator.CreateBanish(card.DeathTypeInfo, player));
				player.Banish(card);
				BattleLog?.AddLogBanish(card, this);
				// Skips the destroy path, so a banished card is not also destroyed.
				continue;
			}
			// Here the effect and the log come before the card is destroyed, while the banish path
			// logs after banishing.
			vfx.RegisterToMainVfx(card.VfxCreator.CreateDestroy(card.DeathTypeInfo, player));
			BattleLog?.AddLogDestroy(card, this);
			player.DestroyInPlay(card);
		}
		return vfx;
	}
}
