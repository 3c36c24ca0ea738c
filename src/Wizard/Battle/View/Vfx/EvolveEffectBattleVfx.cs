/*
 * Snaps the evolve effect to the position the supplied function returns, plays it, then waits the
 * card's EvolTime. A null effect registers no steps.
 */
using System;
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
	public class EvolveEffectBattleVfx : EffectBattleVfxBase
	{
		public EvolveEffectBattleVfx(EffectBattle effect, IBattleCardView cardView, IBattleResourceMgr resourceMgr, Func<Vector3> getTargetPositionFunc) : base(effect, cardView, resourceMgr, getTargetPositionFunc)
		{
			if (effect == null) return;

			// 位置を更新する
			Register(InstantVfx.Create(() =>
			{
				// The position is read when this step plays, not when the vfx is built.
				_effectObject.transform.position = _getTargetPositionFunc();
			}));
			// 演出を流す
			Register(CreatePlayVfx());
			// 進化にかかる時間待つ
			Register(WaitVfx.Create(cardView.CardInfo.BaseParameter.EvolTime));
		}
	}
}
