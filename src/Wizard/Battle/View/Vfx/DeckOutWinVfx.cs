/*
 * Builds the deck-out victory sequence in the constructor as one registered chain. Two loading
 * steps fetch the win effect, then the deck-out effect with its sound. Next, the card at the
 * deck-count index of the chosen holder is lifted forward, tinted and followed by a travelling
 * effect toward the other side's class card. The card is then hidden and the screen shakes. Locals
 * captured by the lambdas carry the loaded objects and the card from step to step, so the steps
 * depend on running in the registered order.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// デッキアウト勝利演出
	/// </summary>
	public class DeckOutWinVfx : SequentialVfxPlayer
	{
		public static readonly Vector3 CARD_EFFECT_POSITION = new Vector3(0f, -110f, -500f);
		private static readonly float MOVE_TIME = 1f;
		private static readonly float EFFECT_TIME = 2f;
		private static readonly float EFFECT_DELAY_TIME = 0.75f;
		private static readonly float EFFECT_MOVE_TIME = 0.25f;

		private static readonly string DECK_OUT_WIN_EFFECT = "stt_deckout_win_1";
		private static readonly string DECK_OUT_EFFECT = "btl_deckout_change_1";
		private static readonly string SE_DECK_OUT_WIN = "se_btl_deckout_win_1";

		private static readonly Color CARD_COLOR = new Color(1f, 0.875f, 0.25f);

		public DeckOutWinVfx(BattlePlayerBase battlePlayer)
		{
			var battleMgr = battlePlayer.BattleMgr;
			// The holder depends on battlePlayer.IsPlayer, and its child at index GetMaxDeckCount
			// is the card that gets animated.
			GameObject holderObject = battlePlayer.IsPlayer ? battleMgr.CardHolder : battleMgr.ECardHolder;

			// These stay null until the loading callbacks or the first instant step assign them;
			// every later step reads them only after that point in the chain.
			GameObject card = null;
			GameObject effectGameObject = null;
			GameObject deckOutEffect = null;

			var loadEffectVfx = new WaitLoadEffectVfx(DECK_OUT_WIN_EFFECT, (e) =>
			{
				effectGameObject = e;
			});

			var loadEffectAndSeVfx = new WaitLoadEffectAndSetSeVfx(DECK_OUT_EFFECT, SE_DECK_OUT_WIN, (e) =>
			{
				deckOutEffect = e;
			});

			Register(SequentialVfxPlayer.Create(
				// エフェクト読み込み演出
				UIManager.GetInstance().CreateNowLoadingVfx(loadEffectVfx),
				UIManager.GetInstance().CreateNowLoadingVfx(loadEffectAndSeVfx),

				InstantVfx.Create(() =>
				{
					// カードを前にに移動する演出
					card = holderObject.transform.GetChild(battleMgr.GetMaxDeckCount(battlePlayer.IsPlayer)).gameObject;
					// Reparenting to the battle container before tweening takes the card out of
					// its holder; because islocal is true, the target position and rotation are
					// relative to that container.
					card.transform.SetParent(battleMgr.BtlContainer.transform);
					iTween.MoveTo(card, iTween.Hash("position", CARD_EFFECT_POSITION, "time", MOVE_TIME, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
					iTween.RotateTo(card, iTween.Hash("rotation", SetShortageDeckWinVfx.CARD_EFFECT_ROTATION, "time", MOVE_TIME, "islocal", true, "easetype", iTween.EaseType.easeInOutExpo));
				}),

				// エフェクト
				new PlayEffectAndSeVfx(() => deckOutEffect, Vector3.zero, false),
				WaitVfx.Create(MOVE_TIME / 2f),

				// カードの色を変更する演出
				InstantVfx.Create(() =>
				{
					// The tint runs over half of MOVE_TIME, 0.5 s, which is the same length as the
					// wait that follows.
					TweenColor.Begin(card.gameObject, MOVE_TIME / 2f, CARD_COLOR);
				}),
				WaitVfx.Create(MOVE_TIME / 2f),

				// 移動エフェクト
				new PlayEffectVfx(() => effectGameObject, () => card.transform.position, false),
				InstantVfx.Create(() =>
				{
					effectGameObject.transform.position = card.transform.position;
					var targetPos = battlePlayer.IsPlayer
							  ? battleMgr.BattleEnemy.Class.BattleCardView.Transform.position
							  : battleMgr.BattlePlayer.Class.BattleCardView.Transform.position;
					// The travel is timed to the waits below: with EFFECT_TIME 2 it starts after 2
					// × 0.75 = 1.5 s, which matches the next wait, and it lasts 2 × 0.25 = 0.5 s,
					// which matches the wait after the card is hidden.
					iTween.MoveTo(effectGameObject, iTween.Hash("position", targetPos, "time", EFFECT_TIME * EFFECT_MOVE_TIME, "delay", EFFECT_TIME * EFFECT_DELAY_TIME, "easetype", iTween.EaseType.easeInQuad));
				}),
				WaitVfx.Create(EFFECT_TIME * EFFECT_DELAY_TIME),

				// カードを非表示にする
				InstantVfx.Create(() =>
				{
					card.SetActive(false);
				}),
				WaitVfx.Create(EFFECT_TIME * EFFECT_MOVE_TIME),

				InstantVfx.Create(() =>
				{
					// Last step; it runs once the effect's travel time has passed.
					Skill_special_win.ShakeScreen(10);
				})
			));
		}
	}
}
