/*
 * Plays the travel effect for a card summoned from its own deck. When an effect is given, its play
 * step runs alongside a linear move from the deck toward the position that getTargetPositionFunc
 * returns. The sequence then waits the same half second. A null effect registers no steps.
 */
using System;
using TcgRenderer;
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// デッキからの召喚演出Effect
	/// </summary>
	public class DeckSelfSummonEffectBattleVfx : EffectBattleVfxBase
	{
		/// <summary>
		/// Seconds used for both the move tween and the wait after it, so the wait covers the whole
		/// move.
		/// </summary>
		private const float SUMMON_TIME = 0.5f;
		public DeckSelfSummonEffectBattleVfx(
			EffectBattle effect,
			IBattleCardView cardView,
			IBattleResourceMgr resourceMgr,
			Func<Vector3> getTargetPositionFunc) :
			base(effect, cardView, resourceMgr, getTargetPositionFunc)
		{
			if (effect == null) return;

			var parameter = cardView.CardInfo.BaseParameter;

			Register(ParallelVfxPlayer.Create(
				CreatePlayVfx(),
				CreateStartTweenVfx(EffectMgr.MoveType.LINEAR_FROM_DECK, EffectMgr.TargetType.NONE, getTargetPositionFunc, SUMMON_TIME, cardView.CardInfo.IsPlayer)
			));
			Register(WaitVfx.Create(SUMMON_TIME));
		}
	}
}
