/*
 * Declares start and stop calls for one battle card, each returning a VfxBase.
 */
using Wizard.Battle.View.Vfx;

public interface IBattlePlayerSkill
{
	VfxBase StartBattleHandCard(BattleCardBase card);

	VfxBase StopBattleHandCard(BattleCardBase card);
}
