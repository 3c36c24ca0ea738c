/*
 * Stops the looping STT_LOOP_UNSELECTED_1 buff on the card's wrapper object and ends within the
 * same Play call.
 */
namespace Wizard.Battle.View.Vfx
{
	public class UntouchableStopVfx : VfxBase
	{
		private IBattleCardView cardView;

		public UntouchableStopVfx(IBattleCardView cardView)
		{
			this.cardView = cardView;
		}

		public override void Play()
		{
			GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.STT_LOOP_UNSELECTED_1, cardView.CardWrapObject);
			IsEnd = true;
		}
	}
}
