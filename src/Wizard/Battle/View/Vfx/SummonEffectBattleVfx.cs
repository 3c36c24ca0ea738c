/*
 * Plays the card's summon effect alongside a start tween to the supplied position. The tween uses
 * the move type and duration from the card's base parameters, then waits that same duration. A
 * null effect registers no steps.
 */
using System;
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// 召喚（Start-Tween）演出のEffect
	/// </summary>
	public class SummonEffectBattleVfx : EffectBattleVfxBase
	{
		public SummonEffectBattleVfx(EffectBattle effect,IBattleCardView cardView,IBattleResourceMgr resourceMgr,Func<Vector3> getTargetPositionFunc) :
			base(effect,cardView,resourceMgr,getTargetPositionFunc)
		{
			if (effect==null)return;
			
			var parameter = cardView.CardInfo.BaseParameter;

			Register(ParallelVfxPlayer.Create(
				CreatePlayVfx(),
				CreateStartTweenVfx(parameter.SummonMoveType,EffectMgr.TargetType.NONE,getTargetPositionFunc,parameter.SummonTime,cardView.CardInfo.IsPlayer)
				));
			Register(WaitVfx.Create(parameter.SummonTime));
		}
	}
}
