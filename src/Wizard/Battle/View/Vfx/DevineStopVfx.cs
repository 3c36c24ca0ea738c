/*
 * Stops the looping protection-1 buff on the card view's wrap object, then marks itself ended
 * within the same Play call.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	public class DevineStopVfx : VfxBase
	{
		private IBattleCardView cardView;

		public DevineStopVfx(IBattleCardView cardView)
		{
			this.cardView = cardView;
		}

		public override void Play()
		{
            GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.STT_LOOP_PROTECTION_1, cardView.CardWrapObject);
			IsEnd = true;
		}
	}
}
