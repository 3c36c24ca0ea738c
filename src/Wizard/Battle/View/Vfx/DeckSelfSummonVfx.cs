/*
 * Builds the sequence for a card summoned from its own deck. First the bright and summon effects
 * load in parallel, with their sounds, and load callbacks store them in locals. The bright effect
 * then plays at this side's deck holder. After a 0.3-second wait the card is prepared. Last,
 * DeckSelfSummonEffectBattleVfx moves the summon effect to the card's board position.
 */
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
	public class DeckSelfSummonVfx : SequentialVfxPlayer
	{
		private static readonly string DECK_SUMMON_EFFECT_PATH = "stt_act_invocation_1";
		private static readonly string DECK_BRIGHT_EFFECT_PATH = "stt_act_invocation_2";

		private static readonly string DECK_SUMMON_SE_PATH = "se_stt_act_invocation_1";
		private static readonly string DECK_BRIGHT_SE_PATH = "se_stt_act_invocation_2";

		private const float DECK_BRIGHT_TIME = 0.3f;
		
		public DeckSelfSummonVfx(BattleCardBase card,IBattleResourceMgr resourceMgr)
		{
			{
				// These start null and are set only by the load callbacks, so every later step
				// reads them through closures at play time.
				GameObject brightEffect=null;
				EffectBattle summonEffect=null;
				var view = card.BattleCardView;
				
				//リソース読み込み待ち
				Register(ParallelVfxPlayer.Create(
					new WaitLoadEffectAndSetSeVfx(DECK_BRIGHT_EFFECT_PATH, DECK_BRIGHT_SE_PATH, e=>brightEffect=e),
					new SkillBase.WaitEffectLoadVfx(DECK_SUMMON_EFFECT_PATH, EffectMgr.EngineType.SHURIKEN, DECK_SUMMON_SE_PATH, resourceMgr,eb=>summonEffect=eb)
				));
				//デッキの位置
				var deckHolder = card.IsPlayer ? card.SelfBattlePlayer.BattleMgr.CardHolder : card.SelfBattlePlayer.BattleMgr.ECardHolder;
				//演出プレイ
				Register(new PlayEffectAndSeVfx(
					() => brightEffect,
					() => deckHolder.transform.position
				));
				Register(WaitVfx.Create(DECK_BRIGHT_TIME));
				Register(new SummonCardPreperationVfx(card));
				// The lambda puts off building the effect vfx. Its constructor reads summonEffect
				// at once and registers nothing when it is null. Building it here would see the
				// local before loading has set it.
				Register(new DelaySetupVfx(()=>new DeckSelfSummonEffectBattleVfx(
					summonEffect,
					view,
					resourceMgr,
					()=>card.SelfBattlePlayer.BattleView.InPlayView.GetPositionInView(view)
				)));
			}
		}
	}
}
