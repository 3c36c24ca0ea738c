/*
 * Starts the looping STT_LOOP_UNSELECTED_1 buff on the card's wrapper object and ends within the
 * same Play call.
 */
namespace Wizard.Battle.View.Vfx
{
	public class UntouchableStartVfx : VfxBase
	{
		private IBattleCardView cardView;

		public UntouchableStartVfx(IBattleCardView cardView)
		{
			this.cardView = cardView;
		}

		public override void Play()
		{
			GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.STT_LOOP_UNSELECTED_1, cardView.CardWrapObject);
			IsEnd = true;
		}
	}
}
