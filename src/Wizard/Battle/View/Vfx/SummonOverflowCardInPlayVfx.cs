/*
 * Summons a card into an overflow slot. It starts from the base class's empty constructor and
 * registers its own steps: placement at the overflow-list position for the index and side together
 * with the field-look switch, then the summon effect, a voiceless appearance and the card's
 * destruction. No landing step is registered.
 */
using UnityEngine;

using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
	public class SummonOverflowCardInPlayVfx : SummonCardInPlayVfx
	{
		public SummonOverflowCardInPlayVfx(BattleCardBase pickCard, int overflowIndex, IBattleResourceMgr resourceMgr, VfxBase summonEffect)
		{
			this.Register(PrepareOverflowCardForSummonVfx(pickCard, overflowIndex));
			this.Register(LoadAndPlaySummonEffectVfx(pickCard, resourceMgr, summonEffect));
			// playVoice false skips voice loading and every voice step.
			this.Register(CardAppearanceVfx(pickCard, false));
			this.Register(new DestroyOverflowCard(pickCard.BattleCardView, pickCard.SelfBattlePlayer, resourceMgr));
		}

		private VfxBase PrepareOverflowCardForSummonVfx(BattleCardBase pickCard, int overflowIndex)
		{
			return ParallelVfxPlayer.Create(
				InstantVfx.Create(() =>
				{
					var cardPos = pickCard.SelfBattlePlayer.BattleView.InPlayView.GetPositionInOverflowList(overflowIndex, pickCard.IsPlayer);
					pickCard.BattleCardView.GameObject.transform.localPosition = cardPos;
				}),
				new ChangeInPlayViewVfx(pickCard.BattleCardView)
			);
		}
	}
}
