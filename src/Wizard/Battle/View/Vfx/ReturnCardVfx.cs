/*
 * Builds one sequential effect that takes cards off the field and returns them to their owners'
 * hands, handling the player's and the enemy's lists together. The constructor queues six stages
 * in order. First comes a flash and sound per card, then each card's view is reset and its normal
 * image reloaded. The cards are then lined up in one or two rows, removed from the in-play view
 * and moved to the hands, and leftover enemy card meshes are hidden. During recovery the flash,
 * sound and row layout are skipped. Outside recovery, when both lists are empty nothing is queued
 * and the effect ends at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx {
	/// <summary>
	/// 場に出ているカードを手札に戻すエフェクト
	/// </summary>
	public class ReturnCardVfx : SequentialVfxPlayer {
		#region Fields

		// 並んだ時のカードのX幅
		private const float cardWidth = 200f;

		// 敵・プレイヤー並び中心のY・Z座標
		private const float enemyCenterY = -225f;
		private const float enemyCenterZ = -135f;
		private const float playerCenterY = 55f;
		private const float playerCenterZ = -135f;

		// 上の並び中心のY・Z座標
		private const float topY = -40f;
		private const float topZ = -130f;

		// 下の並び中心のY・Z座標
		private const float bottomY = -40f;
		private const float bottomZ = -80f;

		#endregion
		#region Method

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="playerCardsToReturn">プレイヤー側の返したいカードのリスト</param>
		/// <param name="enemyCardsToReturn">敵側の返したいカードのリスト</param>
		public ReturnCardVfx(List<BattleCardBase> playerCardsToReturn, List<BattleCardBase> enemyCardsToReturn,IBattleResourceMgr resourceMgr) {
			//演出を同時再生するために2つのPVPを用意する
			var returnEffectVfx = ParallelVfxPlayer.Create();
			// returnEffectVfx collects the per-card flash and the sound, and parallelVfx collects
			// the view reset and image swap. Both are registered on this sequence below, so the
			// reset starts only after every flash has been started.
			var parallelVfx = ParallelVfxPlayer.Create();

			// In recovery no flash or sound is registered, and construction goes on even when both
			// lists are empty.
			if (BattleManagerBase.GetIns().IsRecovery) {
				// プレイヤー側の返したいカードを演出に登録する
				foreach (BattleCardBase card in playerCardsToReturn) {
					parallelVfx.Register(CreateInPlayToHandCardVfx(card));     //カードのViewをノーマルカードに直す
					parallelVfx.Register(NormalImageChangeVfx(card, resourceMgr)); //ノーマルカード画像に戻すVfxを追加
					card.SetOnDraw(true);
				}

				// 敵側の返したいカードを演出に登録する
				foreach (BattleCardBase card in enemyCardsToReturn) {
					parallelVfx.Register(CreateInPlayToHandCardVfx(card));     //カードのViewをノーマルカードに直す
					parallelVfx.Register(NormalImageChangeVfx(card, resourceMgr)); //ノーマルカード画像に戻すVfxを追加
				}
			} else {
				// プレイヤー側の返したいカードを演出に登録する
				foreach (BattleCardBase card in playerCardsToReturn) {
					parallelVfx.Register(CreateInPlayToHandCardVfx(card));     //カードのViewをノーマルカードに直す
					parallelVfx.Register(NormalImageChangeVfx(card, resourceMgr)); //ノーマルカード画像に戻すVfxを追加
					returnEffectVfx.Register(CreateReturnEffectVfx(card));
					card.SetOnDraw(true);
				}

				// 敵側の返したいカードを演出に登録する
				foreach (BattleCardBase card in enemyCardsToReturn) {
					parallelVfx.Register(CreateInPlayToHandCardVfx(card));     //カードのViewをノーマルカードに直す
					parallelVfx.Register(NormalImageChangeVfx(card, resourceMgr)); //ノーマルカード画像に戻すVfxを追加
					returnEffectVfx.Register(CreateReturnEffectVfx(card));

					// Enemy cards get SetOnDraw(true) only outside recovery and only while
					// IsAdminWatch is on, whereas player cards get it in both branches.
					if (GameMgr.GetIns().IsAdminWatch)
						card.SetOnDraw(true);
				}

				// カードが１つもないときは音を鳴らさず、演出も登録しない
				if (playerCardsToReturn.Any() || enemyCardsToReturn.Any()) {
					returnEffectVfx.Register(InstantVfx.Create(() => {
						// カードを戻す音を鳴らす
						GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CMN_CARD_RETURN_1);
					}));
				} else {
					// Returning here leaves this sequence empty, so IsEnd is true at once and
					// IsVfxNonEmpty is false, which makes a parent's Register drop it.
					return;
				}
			}

			//重なりを解消するためのエフェクト(どちらかにしか使われないのでListを結合していない)
			ParallelVfxPlayer comorobuParallelVfx = ParallelVfxPlayer.Create();
			// Each list is removed through the in-play view of its first card's owner, with 0.1f
			// passed along, so every card in one list must belong to the same player.
			if (playerCardsToReturn.Any()) {
				VfxBase removeCardsFromView = playerCardsToReturn[0].SelfBattlePlayer.BattleView.InPlayView.CreateRemoveCardsFromViewVfx(playerCardsToReturn.ConvertToViewList(), 0.1f);
				comorobuParallelVfx.Register(removeCardsFromView);
			}
			if (enemyCardsToReturn.Any()) {
				VfxBase removeCardsFromView = enemyCardsToReturn[0].SelfBattlePlayer.BattleView.InPlayView.CreateRemoveCardsFromViewVfx(enemyCardsToReturn.ConvertToViewList(), 0.1f);
				comorobuParallelVfx.Register(removeCardsFromView);
			}

			//演出を登録する
			Register(returnEffectVfx);
			Register(parallelVfx);
			Register(CreateLineUpCardsVfx(playerCardsToReturn, enemyCardsToReturn));
			Register(comorobuParallelVfx);
			Register(CreateReturnCardsToHandVfx(playerCardsToReturn, enemyCardsToReturn));

			//非表示にする敵側のカードにメッシュがあれば非表示にして2枚表示している状態を解消する
			Register(HandViewBase.CreateHideCardMeshesVfx(enemyCardsToReturn));
		}

		/// <summary>
		/// 場の札から手札のオブジェクトに変更する演出を作る
		/// </summary>
		/// <param name="targetCard">戻すカード</param>
		/// <returns>戻す演出</returns>
		protected VfxBase CreateInPlayToHandCardVfx(BattleCardBase targetCard) {
			// The instant reset, the unit stat refresh and the chant count removal are registered
			// on one parallel player and start together.
			var parallelVfxPlayer = ParallelVfxPlayer.Create();

			IBattleCardView targetCardView = targetCard.BattleCardView;

			//=========クラスティの訓練、背面への反転によって見た目上の反転が起こっている演出を打ち消す。
			parallelVfxPlayer.Register(InstantVfx.Create(() => {
				// Running tweens are stopped first; otherwise a tween still in progress would keep
				// writing the position or rotation that the lines below reset.
				iTween.Stop(targetCardView.CardWrapObject);
				iTween.Stop(targetCardView.GameObject);

				//大本のオブジェクトを初期化する
				Transform wrapTransform = targetCardView.CardWrapObject.transform;
				wrapTransform.localPosition = UnityEngine.Vector3.zero;
				wrapTransform.localRotation = UnityEngine.Quaternion.identity;

				targetCardView.ResetCardView(targetCard.BaseParameter);

				CardTemplate cardTemplate = targetCardView.CardTemplate;
                //手札状態に存在できないパーツを非表示にする
                if (!targetCard.IsField) {
					// Cards that are not IsField lose the field evolve mesh and the field stat
					// labels and show the normal attack and life labels instead.
					cardTemplate.FieldEvolMeshTemp.gameObject.SetActive(false);
					cardTemplate.AtkLabelTemp.transform.parent.gameObject.SetActive(false);
					cardTemplate.LifeLabelTemp.transform.parent.gameObject.SetActive(false);
					cardTemplate.NormalAtkLabelTemp.gameObject.SetActive(true);
					cardTemplate.NormalLifeLabelTemp.gameObject.SetActive(true);
				}
				cardTemplate.FieldNormalMeshTemp.gameObject.SetActive(false);
				cardTemplate.CardNormalTemp.gameObject.SetActive(true);
				cardTemplate.SkillIconTemp.gameObject.SetActive(false);

				targetCard.BattleCardView.BattleCardIconAnimations.DeleteUnneededSkillIcons();

				// The card's own transform gets Euler (-10, 180, 0), while its wrap object was set
				// to identity above.
				targetCardView.Transform.localRotation = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(-10, 180, 0));
			}));
			//クラスティの訓練--------------ここまで

			//ユニットカードの場合には名前と数値のリセット
			if (targetCard.IsUnit) {
				// Life is passed as all three health values and Atk together with BaseAtk, so the
				// labels are redrawn from the card's current stats.
				parallelVfxPlayer.Register(new RefreshHealthVfx(targetCardView, targetCard.Life, targetCard.Life, targetCard.Life));
				parallelVfxPlayer.Register(new RefreshAttackVfx(targetCardView, targetCard.Atk, targetCard.BaseAtk, false));
			}
			parallelVfxPlayer.Register(new RemoveChantCountVfx(targetCardView));

			return parallelVfxPlayer;
		}

		/// <summary>
		/// 戻した札から戻るエフェクトを作る
		/// </summary>
		/// <param name="targetCard">戻すカード</param>
		/// <returns>戻す演出</returns>
		protected VfxBase CreateReturnEffectVfx(BattleCardBase targetCard) {
			// In recovery NullVfx is returned. Otherwise the instant effect hides a unit's evolve
			// frame effect and starts CMN_CARD_RETURN_1 at the card's current world position,
			// passing the card object along.
			if (BattleManagerBase.GetIns().IsRecovery) {
				return NullVfx.GetInstance();
			} else {
				return InstantVfx.Create(() => {
					if (targetCard.IsUnit) {
						targetCard.BattleCardView.CardTemplate.FrameEffectEvolve.SetActive(false);
					}

					GameMgr.GetIns().GetEffectMgr().Start(
						EffectMgr.EffectType.CMN_CARD_RETURN_1, 
						targetCard.BattleCardView.Transform.position,
						targetCard.BattleCardView.GameObject);
				});
			}
		}

		/// <summary>
		/// 戻すカードを綺麗に並べるエフェクトを作る
		/// </summary>
		/// <param name="playerCardsToReturn">
		/// playerCardsToReturn
		/// </param>
		/// <param name="enemyCardsToReturn">
		/// enemyCardsToReturn
		/// </param>
		/// <returns>
		/// 戻すカードを綺麗に並べるエフェクト
		/// </returns>
		protected VfxBase CreateLineUpCardsVfx(List<BattleCardBase> playerCardsToReturn, List<BattleCardBase> enemyCardsToReturn) {
			bool anyPlayerCards = playerCardsToReturn.Any();
			bool anyEnemyCards = enemyCardsToReturn.Any();
			// onlyOneSideReturn is also true when both lists are empty; then no row is registered
			// and only the 0.5 second wait below remains.
			bool onlyOneSideReturn = !(anyPlayerCards && anyEnemyCards);

			var lineUpCardsVfx = ParallelVfxPlayer.Create();

			if (onlyOneSideReturn) {
				//片側のみ並べ替える場合には、そのまま中央に並べて表示する。
				if (anyPlayerCards) {
					lineUpCardsVfx.Register(CreateLineUpSingleRowVfx(playerCardsToReturn, playerCenterY, enemyCenterZ, true));
				} else if (anyEnemyCards) {
					lineUpCardsVfx.Register(CreateLineUpSingleRowVfx(enemyCardsToReturn, enemyCenterY, enemyCenterZ, false));
				}
			} else {
				//両側を並び替える場合には、上下２列で並べて表示する。
				lineUpCardsVfx.Register(CreateLineUpSingleRowVfx(enemyCardsToReturn, topY, topZ, false));
				lineUpCardsVfx.Register(CreateLineUpSingleRowVfx(playerCardsToReturn, bottomY, bottomZ, true));
			}

			//並び終わるまで待機
			var sequentialVfxPlayer = SequentialVfxPlayer.Create(
				lineUpCardsVfx,
				WaitVfx.Create(0.5f));
			// The 0.5 second wait matches the 0.5 second tweens started in
			// CreateLineUpSingleRowVfx, so the next stage begins only once the cards have settled.
			return sequentialVfxPlayer;
		}

		/// <summary>
		/// 単一の列に指定したカードを並べるエフェクトを作る
		/// </summary>
		/// <param name="cardsToReturn">並べる対象のカード</param>
		/// <param name="yCoord">並ぶカードのY座標</param>
		/// <param name="zCoord">並ぶカードのZ座標</param>
		/// <param name="isPlayer">プレイヤー側のカードの並びかどうか</param>
		/// <returns>並べるエフェクト</returns>
		protected VfxBase CreateLineUpSingleRowVfx(List<BattleCardBase> cardsToReturn, float yCoord, float zCoord, bool isPlayer) {
			//復帰戦闘はスキップ
			if (BattleManagerBase.GetIns().IsRecovery) {
				return NullVfx.GetInstance();
			} else {
				var parallelVfxPlayer = ParallelVfxPlayer.Create();

				//カードの枚数とインデックスを元に並んだあとの位置を求めて移動させる
				for (int currentCardIndex = 0; currentCardIndex < cardsToReturn.Count; currentCardIndex++) {
					//並んだあとの位置を求める
					var positionInRow = new UnityEngine.Vector3(
							CalculateXCoordInRow(currentCardIndex, cardsToReturn.Count, isPlayer),
							yCoord,
                            zCoord
					);

					//移動カードの参照をキャプチャする
					BattleCardBase currentCardToReturn = cardsToReturn[currentCardIndex];
					// The card and its target position are copied into per-iteration locals before
					// the lambda, because the for loop's index is one shared variable that would
					// hold its final value when the effect plays.
					parallelVfxPlayer.Register(InstantVfx.Create(() => {
						//並びに移動
						iTween.MoveTo(currentCardToReturn.BattleCardView.GameObject, iTween.Hash(
							"position", positionInRow,
							"time", 0.5f,
							"islocal", true,
							"easetype", iTween.EaseType.easeInOutExpo
						));

						//移動前に裏でカードを置いた場合はオープンして表面を見せる
						OpenCardVfx.RotateToAndShowCardName(
							currentCardToReturn.BattleCardView,
							iTween.Hash(
								"y", 0,
								"time", 0.5f,
								"easetype", iTween.EaseType.easeInOutExpo
								));
					}));
				}
				return parallelVfxPlayer;
			}
		}

		/// <summary>
		/// カードが並んだ時のX座標を計算する
		/// </summary>
		/// <param name="indexInLine">インデックス</param>
		/// <param name="totalNumberOfCardsInLine">カードの総数</param>
		/// <param name="isPlayer">プレイヤー側のカードの並びかどうか</param>
		/// <returns>X座標</returns>
		protected float CalculateXCoordInRow(int indexInLine, int totalNumberOfCardsInLine, bool isPlayer) {
			//プレイヤー出側のときは左に、敵側の場合には右に寄せる
			float playerXSign = isPlayer ? -1f : 1f;
			// Cards are spaced cardWidth apart and centred on X = 0. For 3 player cards (sign -1)
			// the result is 200*i - 200, giving -200, 0, 200 for i = 0, 1, 2. For 3 enemy cards
			// (sign 1) it is 200 - 200*i, giving 200, 0, -200, so the enemy row runs the other
			// way. With 2 player cards the positions are -100 and 100.
			return -playerXSign * (cardWidth * indexInLine) + playerXSign * cardWidth * ((totalNumberOfCardsInLine - 1) / 2f);
		}

		/// <summary>
		/// カードを手札に戻すエフェクトを作る
		/// </summary>
		/// <param name="playerCardsToReturn">プレイヤーの手札に戻すカード</param>
		/// <param name="enemyCardsToReturn">敵の手札に戻すカード</param>
		/// <returns>移動させるエフェクト</returns>
		protected VfxBase CreateReturnCardsToHandVfx(List<BattleCardBase> playerCardsToReturn, List<BattleCardBase> enemyCardsToReturn) {
			//両方の移動を同時再生するようにする
			var returnToHand = ParallelVfxPlayer.Create();
			//プレイヤー側と敵側のカードを移動させるコルーチンを登録する
			if (playerCardsToReturn.Any()) {
				// MoveToHand is called on the first card's owner for the whole list, so each list
				// must hold cards of one player; both sides' moves run at the same time.
				returnToHand.Register(playerCardsToReturn[0].SelfBattlePlayer.MoveToHand(playerCardsToReturn));
			}
			if (enemyCardsToReturn.Any()) {
				returnToHand.Register(enemyCardsToReturn[0].SelfBattlePlayer.MoveToHand(enemyCardsToReturn));
			}
			
			return returnToHand;
		}

		/// <summary>
		/// ノーマルカード画像に戻すVfxの生成(WaitLoad)
		/// </summary>
		/// <param name="card">戻したいカード</param>
		/// <returns>変更Vfx</returns>
		protected VfxBase NormalImageChangeVfx(BattleCardBase card, IBattleResourceMgr resourceMgr) {
			// The material load is queued first so that the image swap runs only after it
			// completes. If building either step throws, the error is logged and NullVfx is
			// returned instead.
			var waitLoadVfx = SequentialVfxPlayer.Create();

			try {
				waitLoadVfx.Register(resourceMgr.LoadCardImageMaterial(card.BaseParameter.CardId, false, card.IsUnit));
				waitLoadVfx.Register(InstantVfx.Create(() => {
					try {
						CardTemplate cardTemplate = card.BattleCardView.GameObject.GetComponent<CardTemplate>();

						UnityEngine.Material cardMaterial = resourceMgr.GetCardImageMaterial(card.BaseParameter.CardId, false, card.IsUnit);

						// LODに対応するためにLODGroupから直接Meshを変更する
						LODGroup lodGroup = cardTemplate.CardNormalTemp.GetComponent<LODGroup>();

						// Renderer.materials hands back a copy of the array, so the array is
						// changed and assigned back; slot 1 of each LOD's first renderer receives
						// the card image.
						foreach (LOD lod in lodGroup.GetLODs()) {
							Material[] materials = lod.renderers[0].materials;
							materials[1] = cardMaterial;
							lod.renderers[0].materials = materials;

							// For units the field evolve mesh also gets the rarity-based in-play
							// evolve frame in slot 0 and the card image in slot 1.
							if (card.IsUnit) {
								Material[] field_evoloutin = cardTemplate.FieldEvolMeshTemp.materials;
								field_evoloutin[0] = SBattleLoad.CardFrameMaterialHolder.GetInPlayEvolveUnitFrame(card.BaseParameter.Rarity);
								field_evoloutin[1] = cardMaterial;
								cardTemplate.FieldEvolMeshTemp.materials = field_evoloutin;
							}
						}
					} catch (Exception e) {
						// An exception while applying materials is only logged, and the step still
						// ends normally.
						LocalLog.AccumulateTraceLog(e.ToString());
					}
				}));
			} catch (Exception e) {
				LocalLog.AccumulateTraceLog(e.ToString());
				return NullVfx.GetInstance();
			}
			return waitLoadVfx;
		}
		#endregion
	}
}
