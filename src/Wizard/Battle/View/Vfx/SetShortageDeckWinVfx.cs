/*
 * Lifts one card object out of the given side's deck holder and flies it to CARD_EFFECT_POSITION
 * while rotating it. It then turns the card round, swapping its texture to sleeve_deckout_win and
 * playing two loaded effects, and finally flies it back to its original position and rotation.
 * Nothing is queued in forecast mode or when the holder has no children, and in recovery only the
 * texture is swapped, with no animation. All steps form one sequential chain whose waits are
 * derived from the same time constants as the tweens, so changing one constant shifts several
 * steps.
 */
using UnityEngine;
using Cute;

namespace Wizard.Battle.View.Vfx {
	/// <summary>
	/// デッキアウト勝利一歩手前のビジュアルエフェクト
	/// </summary>
	public class SetShortageDeckWinVfx : SequentialVfxPlayer {

		private static readonly float MOVE_TIME = 1f;
		private static readonly float TURN_TIME_1 = 0.5f;
		private static readonly float TURN_TIME_2 = 1.2f;
		private static readonly float END_WAIT_TIME = 1.5f;
		private static readonly float END_MOVE_TIME = 1.0f;
		/// <summary>
		/// MOVE_INTERMEDIATE_TIME is both a time fraction and a distance fraction. The first leg
		/// covers 25% of the way in 0.25 s, so a local x of 400 becomes 300; the second leg covers
		/// the rest in 0.75 s.
		/// </summary>
		private static readonly float MOVE_INTERMEDIATE_TIME = 0.25f;
		public static readonly Vector3 CARD_EFFECT_POSITION = new Vector3(0f, -50f, -500f);
		public static readonly Vector3 CARD_EFFECT_ROTATION = new Vector3(-10, 0, 0);

		/// <summary>
		/// iTween RotateBy takes fractions of a full turn, so these turn the card by 90, 79.2 and
		/// 18 degrees.
		/// </summary>
		private static readonly float START_CARD_ROTATE_Y = 0.25f;
		private static readonly float MIDDLE_CARD_ROTATE_Y  = 0.22f;
		private static readonly float END_CARD_ROTATE_Y = 0.05f;

		public static readonly Vector3 HALF_ROTATE_Y = new Vector3(0, 180, 0);

		public SetShortageDeckWinVfx(bool isPlayer, SkillBase skill) {
			//先読み時には表示しない。
			if (BattleManagerBase.IsForecast)
				return;

			BattleManagerBase battleMgr = BattleManagerBase.GetIns();

			GameObject card = null;
			GameObject holderObject = isPlayer ? battleMgr.CardHolder : battleMgr.ECardHolder;
				if (holderObject.transform.childCount > 0) {
					// The card used is the holder child at the index returned by GetMaxDeckCount
					// for this side.
					card = holderObject.transform.GetChild(battleMgr.GetMaxDeckCount(isPlayer)).gameObject;
				} else {
					//デッキが0だった場合は何もしない
					return;
				}

			if (card != null) {
				Transform cardTransform = card.transform;
				Vector3 position = cardTransform.localPosition;
				Vector3 rotation = cardTransform.localEulerAngles;
				// position and rotation hold the card's local pose before the animation and are
				// restored at the end; intermediatePosition is overwritten with a world position
				// during the flight.
				Vector3 intermediatePosition = cardTransform.localPosition;

				if (battleMgr.IsRecovery) {
					//MeshRendererコンポーネント取得
					card.GetComponent<MeshRenderer>().material.mainTexture = Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath("sleeve_deckout_win", ResourcesManager.AssetLoadPathType.BattleTexture, true), true, false) as Texture;
				} else {

					//WaitLoadで演出の指定をして生成しないようにする
					GameObject effect1GameObject = null;
					// The effect objects are filled by the load callbacks, so the later steps read
					// them through lambdas rather than at construction time.
					GameObject effect2GameObject = null;
					var loadEffects = ParallelVfxPlayer.Create(
						new WaitLoadEffectVfx("stt_deckout_change_1", (e) => { effect1GameObject = e; }),
						new WaitLoadEffectVfx("stt_deckout_change_2", (e) => { effect2GameObject = e; })
					);

					// After loading, the first leg takes 0.25 s. A 0.25 s wait follows, then
					// effect 1 starts at the card alongside a 0.5 s wait. The card is therefore
					// stopped 1.0 s in, when the 1 s move and rotation are due to end.
					Register( SequentialVfxPlayer.Create(
						//ロード待機
						UIManager.GetInstance().CreateNowLoadingVfx(loadEffects),
						InstantVfx.Create(() => {
							//カードの親を狙うボタンの介入を防ぐために変更(元の位置を記録した後にやる)
							cardTransform.SetParent(battleMgr.BtlContainer.transform);

							//1段目のカードの移動
							iTween.MoveTo(card, iTween.Hash(
								"x", (CARD_EFFECT_POSITION.x * MOVE_INTERMEDIATE_TIME) + (cardTransform.localPosition.x * (1f - MOVE_INTERMEDIATE_TIME)), 
								"y", (CARD_EFFECT_POSITION.y * MOVE_INTERMEDIATE_TIME) + (cardTransform.localPosition.y * (1f - MOVE_INTERMEDIATE_TIME)), 
								"time", MOVE_TIME * MOVE_INTERMEDIATE_TIME, 
								"islocal", true, 
								"easetype", iTween.EaseType.linear
							));

							//途中で回転を開始する
							iTween.RotateTo(card, iTween.Hash(
								"rotation", CARD_EFFECT_ROTATION, 
								"time", MOVE_TIME,
								"islocal", true, 
								"easetype", iTween.EaseType.easeInOutExpo
							));
						}),
						WaitVfx.Create(MOVE_TIME * MOVE_INTERMEDIATE_TIME),
						InstantVfx.Create(() => {
							//途中で回転を開始するので微妙な位置覚えておくためにこの時点で取る
							intermediatePosition = cardTransform.position;

							//2段目のカードの移動
							iTween.MoveTo(card, iTween.Hash(
								"position", CARD_EFFECT_POSITION, 
								"time", MOVE_TIME * (1f - MOVE_INTERMEDIATE_TIME), 
								"islocal", true,
								"easetype", iTween.EaseType.easeOutQuart)
							);
						}),
						WaitVfx.Create((MOVE_TIME / 2) - (MOVE_TIME * MOVE_INTERMEDIATE_TIME)),
						ParallelVfxPlayer.Create(
						WaitVfx.Create(MOVE_TIME / 2),
						new PlayEffectVfx(() => effect1GameObject, () => card.transform.position, false, true)),
						InstantVfx.Create(() => {
							//そろそろ止めないと動きすぎて裏返らない可能性があるので止める
							iTween.Stop(card);
							// The quarter turn takes 0.25 s. The texture swap and the 180 degree
							// Rotate happen right after it, followed by two easeOutQuint turns.
							iTween.RotateBy(card, iTween.Hash(
								"y", START_CARD_ROTATE_Y, 
								"time", TURN_TIME_1 / 2,
								"easetype", iTween.EaseType.easeInQuint
							));
						}),
						WaitVfx.Create(TURN_TIME_1 / 2),
						//半分回転した時点で変える
						ParallelVfxPlayer.Create(
							InstantVfx.Create(() => {
								//MeshRendererコンポーネント取得
								card.GetComponent<MeshRenderer>().material.mainTexture = Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath("sleeve_deckout_win", ResourcesManager.AssetLoadPathType.BattleTexture, true), true, false) as Texture;

								//配置後に映像が変になるのでここで頑張って直す。
								cardTransform.Rotate(HALF_ROTATE_Y);
							}),
							new PlayEffectVfx(()=>effect2GameObject,card.transform,false,false,false)
						),
						ParallelVfxPlayer.Create(
							InstantVfx.Create(() => {
								iTween.RotateBy(card, iTween.Hash(
									"y", MIDDLE_CARD_ROTATE_Y, 
									"time", TURN_TIME_1 / 2, 
									"easetype", iTween.EaseType.easeOutQuint)
								);
							}),
							WaitVfx.Create(TURN_TIME_1 / 2)
						),
						InstantVfx.Create(() => {
							iTween.RotateBy(card, iTween.Hash(
								"y", END_CARD_ROTATE_Y, 
								"time",
								TURN_TIME_2,
								"easetype", iTween.EaseType.easeOutQuint)
							);
						}),
						WaitVfx.Create(END_WAIT_TIME),
						InstantVfx.Create(() => {
							// The card is put back under the holder before returning. The first
							// return leg runs in world space (islocal false) for 0.75 s because
							// intermediatePosition was read from Transform.position. A final 0.25
							// s linear leg then lands it on its original local position.
							cardTransform.SetParent(holderObject.transform);

							//カードを並び替えるときの演出を変えないためにこの方式を取る。
							//並び替えの演出自体は呼ばれたタイミングで動き始める。だから2回ずつ動いてややこしい
							iTween.MoveTo(card, iTween.Hash(
								"position", intermediatePosition,
								"time", END_MOVE_TIME * (1f - MOVE_INTERMEDIATE_TIME), 
								"islocal", false,
								"easetype", iTween.EaseType.easeInQuart)
							);

							//途中で回転を開始する
							iTween.RotateTo(card, iTween.Hash(
								"rotation", rotation, 
								"time", END_MOVE_TIME, "islocal", true, 
								"easetype", iTween.EaseType.easeInOutQuint)
							);
						}),
						WaitVfx.Create(END_MOVE_TIME * (1f - MOVE_INTERMEDIATE_TIME)),
						InstantVfx.Create(() => {
							//カードを並び替えるときの演出を変えないためにこの方式を取る。
							//並び替えの演出自体は呼ばれたタイミングで動き始める。だから2回ずつ動いてややこしい
							iTween.MoveTo(card, iTween.Hash(
								"position", position,
								"time", END_MOVE_TIME * MOVE_INTERMEDIATE_TIME, 
								"islocal", true, 
								"easetype", iTween.EaseType.linear)
							);
						})
					));
				}
			}
		}
	}
}
