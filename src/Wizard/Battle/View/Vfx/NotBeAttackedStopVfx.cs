/*
 * Stops the looping unattackable buff effect on a card's wrap object and finishes at once.
 */
namespace Wizard.Battle.View.Vfx
{
	//コンストラクタ、実装
	public class NotBeAttackedStopVfx : VfxBase
	{
		private IBattleCardView cardView;

		public NotBeAttackedStopVfx(IBattleCardView cardView)
		{
			this.cardView = cardView;
		}

		public override void Play()
		{
			GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.STT_LOOP_UNATTACKED_1, cardView.CardWrapObject);
			// No wait is needed, because stopping the buff is immediate.
			IsEnd = true;
		}

	}
}
