/*
 * The skill effect is queued first; then, for each target that is not a class, the card's death is
 * marked as a banish, its banish effect is queued, its owner banishes it and the banish is logged.
 */
using Wizard.Battle.View.Vfx;

/// <summary>
/// Banishes the targets: they leave the battle without going to the cemetery.
/// </summary>
public class Skill_banish : SkillBase
{
	public Skill_banish(SkillParameter skillPrm, string option) : base(skillPrm, option)
	{
	}

	public override VfxWithLoading Start(CallParameter parameter)
	{
		var vfx = VfxWithLoadingSequential.Create();
		vfx.RegisterVfxWithLoading(CreateSkillEffect(SkillPrm.resourceMgr, parameter.targetCards));
		foreach (BattleCardBase card in parameter.targetCards)
		{
			if (card.IsClass)
			{
				continue;
			}
			var player = card.SelfBattlePlayer;
			// The flag is set before the effect is created and the card is banished, so both see
			// the banish death type.
			card.DeathTypeInfo.BanishDestroy = true;
			// A card still in hand gets the hand banish effect, and any other card the board
			// effect.
			vfx.RegisterToMainVfx(card.IsInHand ? card.VfxCreator.CreateBanishHand(card.DeathTypeInfo, player) : card.VfxCreator.CreateBanish(card.DeathTypeInfo, player));
			player.Banish(card);
			BattleLog?.AddLogBanish(card, this);
		}
		return vfx;
	}
}
