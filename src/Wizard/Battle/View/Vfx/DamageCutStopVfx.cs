/*
 * Stops the looping damage reduction buff effect on a card's wrap object, matching
 * DamageCutStartVfx, and finishes within Play.
 */
using UnityEngine;
using Wizard.Battle.Model;

namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// ダメージカットストップ
	/// </summary>
	public class DamageCutStopVfx : VfxBase
	{
		private IBattleCardView cardView;

		public DamageCutStopVfx(IBattleCardView cardView){
			this.cardView = cardView;
		}

		public override void Play()
		{
			GameMgr.GetIns().GetEffectMgr().StopBuff ( EffectMgr.EffectType.STT_LOOP_REDUCTION_1, cardView.CardWrapObject );
			IsEnd = true;
		}
	}
}
