/*
 * Starts the looping damage reduction buff effect on a card's wrap object and finishes within the
 * same Play call; DamageCutStopVfx stops the same effect type.
 */
using UnityEngine;
using Wizard.Battle.Model;

namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// ダメージカット開始
	/// </summary>
	public class DamageCutStartVfx : VfxBase
	{
		private IBattleCardView cardView;

		public DamageCutStartVfx(IBattleCardView cardView){
			this.cardView = cardView;
		}

		public override void Play()
		{
			GameMgr.GetIns().GetEffectMgr().StartBuff ( EffectMgr.EffectType.STT_LOOP_REDUCTION_1, cardView.CardWrapObject );
			IsEnd = true;
		}
	}
	
}
