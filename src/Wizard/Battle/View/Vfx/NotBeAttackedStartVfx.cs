/*
 * Starts the looping unattackable buff effect on a card's wrap object and finishes at once.
 */
namespace Wizard.Battle.View.Vfx
{
	//コンストラクタ、実装
	public class NotBeAttackedStartVfx : VfxBase
	{
		private IBattleCardView cardView;

		public NotBeAttackedStartVfx(IBattleCardView cardView)
		{
			this.cardView = cardView;
		}

		public override void Play()
		{
			GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.STT_LOOP_UNATTACKED_1, cardView.CardWrapObject);
			// Ending right away lets the queue move on while the loop keeps running.
			IsEnd = true;
		}
	}
}
