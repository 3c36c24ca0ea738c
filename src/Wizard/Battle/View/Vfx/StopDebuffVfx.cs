/*
 * Queues a single instant step that stops the STT_LOOP_DOWN_1 buff effect attached to the target
 * card's wrap object.
 */
namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// デバフ解除演出
	/// </summary>
	public class StopDebuffVfx : SequentialVfxPlayer
	{
		public StopDebuffVfx(IBattleCardView targetCardView, BattleCardBase.ParameterChangeInformation parameterChangeInfo)
		{
			Register(InstantVfx.Create(() =>
			{
				GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.STT_LOOP_DOWN_1, targetCardView.CardWrapObject);
			}));
		}
	}
}
