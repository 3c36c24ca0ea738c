/*
 * Builds the sequence that shows newly created token cards being drawn. The constructor stacks the
 * cards at a spawn point, plays the supplied spawn effect, flips the last token around, then fans
 * the cards out and moves them to the hand. CreateAddTokensToHandVfx is a separate static builder.
 * It attaches in-hand tokens to the hand, rearranges and shuffles the hand view, and refreshes
 * their info. It then plays a draw effect for the player's cards or hides the opponent's labels,
 * all in parallel with a given destroy effect.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	public class DrawTokenVfx : SpreadOutVfx
	{
		const float HAND_REARRANGE_TIME = 0.3f;
		protected float GetRotationYLastToken => _isVisible ? -180f : 0f;
		private BattlePlayerBase self;

		public DrawTokenVfx(List<BattleCardBase> drawList, VfxBase spawnEffectVfx, BattlePlayerBase selfBattlePlayer, VfxBase skillOrDestroyVfx, bool isVisible)
		{
			// During recovery nothing is registered, so this effect plays as empty.
			if (selfBattlePlayer.BattleMgr.IsRecovery)
			{
				return;
			}
			self = selfBattlePlayer;
			// Linq Last throws on an empty list, so drawList must hold at least one card.
			BattleCardBase lastToken = drawList.Last();

			SequentialVfxPlayer SpawnAndReturnVfx = SequentialVfxPlayer.Create();
			// カードの角度とレイヤーを更新
			_isVisible = isVisible;
			SpawnAndReturnVfx.Register<InstantVfx>(InstantVfx.Create(() =>
			{
				// Cards are stacked from the last to the first, each 5 units further along z. With
				// 3 cards, card 2 sits at z -330, card 1 at -325 and card 0 at -320.
				int i = drawList.Count - 1;
				for (int j = i; j >= 0; j--)
				{
					BattleCardBase card = drawList[j];
					card.BattleCardView.GameObject.transform.localPosition = new Vector3(0.0f, -50f, -330.0f + ((i - j) * 5.0f));
					card.BattleCardView.GameObject.transform.localRotation = Quaternion.Euler(-10f, GetRotationY, 1.5f);
					// Hidden draws lose their name label, unless an admin is watching.
					if (!_isVisible && !GameMgr.GetIns().IsAdminWatch)
					{
						card.BattleCardView.CardTemplate.HideNameLabel();
					}
					// For the opponent's cards, the stat labels that match the card kind are
					// switched back on. Cost is shown for units and fields, and atk and life only
					// where the template has them.
					if (!self.IsPlayer)
					{
						CardTemplate cardTemplate = drawList[j].BattleCardView.CardTemplate;
						if (cardTemplate != null && cardTemplate.NormalCostLabelTemp)
						{
							if (cardTemplate.NormalAtkLabelTemp != null)
							{
								cardTemplate.NormalAtkLabelTemp.enabled = true;
							}
							if (drawList[j].BattleCardView.CardInfo.IsUnit)
							{
								cardTemplate.NormalLifeLabelTemp.enabled = true;
								cardTemplate.NormalCostLabelTemp.enabled = true;
							}

							if (drawList[j].BattleCardView.CardInfo.IsField)
							{
								cardTemplate.NormalCostLabelTemp.enabled = true;
							}
							cardTemplate.HideOrShowCardDetail(true);
						}
					}
				}
			}));
			SpawnAndReturnVfx.Register(spawnEffectVfx);
			// The last token starts turned to y -180 and rotates to GetRotationY over 0.2s. The
			// following 0.2s wait lets that turn finish before the cards spread out.
			SpawnAndReturnVfx.Register<InstantVfx>(InstantVfx.Create(() =>
			{
				lastToken.BattleCardView.GameObject.transform.localRotation = Quaternion.Euler(10f, -180f, 1.5f);
				lastToken.BattleCardView.GameObject.SetActive(true);
				iTween.RotateTo(lastToken.BattleCardView.GameObject, iTween.Hash("x", -10f, "y", GetRotationY, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
			}));
			SpawnAndReturnVfx.Register(WaitVfx.Create(0.2f));
			// The spawn sequence, the spread-out step and the move to hand are registered in this
			// order, so each starts after the previous one.
			Register(SpawnAndReturnVfx);
			Register(CreateSpreadOutVfx(drawList));
			Register(selfBattlePlayer.MoveToHand(drawList));
		}

		public static VfxBase CreateAddTokensToHandVfx(List<BattleCardBase> drawList, BattlePlayerBase selfBattlePlayer, VfxBase destroyVfx)
		{
			//エフェクトを呼び出すVfxを作成
			SequentialVfxPlayer AddToHandAndUpdateCostVfx = SequentialVfxPlayer.Create();
			SequentialVfxPlayer changeCardAndUpdateCostVfx = SequentialVfxPlayer.Create();
			ParallelVfxPlayer updateCost = ParallelVfxPlayer.Create();
			List<BattleCardBase> tokensAddedToHand = new List<BattleCardBase>();
			for (int i = 0; i < drawList.Count; i++)
			{
				BattleCardBase card = drawList[i];
				// Only tokens that actually reached the hand are shown. The rest are left to
				// destroyVfx.
				if (card.IsInHand)
				{
					tokensAddedToHand.Add(card);
					// card is declared inside the loop, so each closure attaches its own card.
					changeCardAndUpdateCostVfx.Register<InstantVfx>(InstantVfx.Create(() =>
					{
						selfBattlePlayer.BattleView.HandControl.AttachCardView(card.BattleCardView);
					}));
					updateCost.Register(card.BattleCardView.ShowHandCardInfo(false));
				}
			}

			changeCardAndUpdateCostVfx.Register<InstantVfx>(InstantVfx.Create(() =>
			{
				selfBattlePlayer.BattleView.HandView.AddCardsToView(tokensAddedToHand.ConvertToViewList(), HAND_REARRANGE_TIME);
			}));
			// The wait matches the rearrange duration, so the shuffle starts once cards are in
			// place.
			changeCardAndUpdateCostVfx.Register(WaitVfx.Create(HAND_REARRANGE_TIME));
			changeCardAndUpdateCostVfx.Register(selfBattlePlayer.BattleView.HandView.ShuffleHand());
			// 更新
			changeCardAndUpdateCostVfx.Register(updateCost);

			// 回転再変更
			ParallelVfxPlayer rotateAterCardChange = ParallelVfxPlayer.Create();
			rotateAterCardChange.Register<InstantVfx>(InstantVfx.Create(
				() =>
				{
					foreach (var card in tokensAddedToHand)
					{
						// Player tokens get the draw effect aligned to the card's rotation. When
						// not in watch mode, opponent tokens have their LOD group and name, cost,
						// atk and life labels hidden.
						card.SetOnDraw(false);
						if (card.IsPlayer)
						{
							if (!BattleManagerBase.GetIns().IsRecovery)
							{
								// ドロー時Effect再生
								var drawEffect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CARD_DRAW_2, card.BattleCardView.Transform.position);
								drawEffect.GetGameObjIns().transform.rotation = card.BattleCardView.Transform.rotation;
							}
						}
						else
						{
							if (!GameMgr.GetIns().IsWatchBattle)
							{
								var cardTemplate = card.BattleCardView.GameObject.GetComponent<CardTemplate>();
								if (card.BattleCardView.CardInfo.IsUnit)
								{
									cardTemplate.NormalAtkLabelTemp.enabled = false;
									cardTemplate.NormalLifeLabelTemp.enabled = false;
								}

								cardTemplate.CardNormalLodGroup.enabled = false;
								cardTemplate.NormalNameLabelTemp.enabled = false;
								card.BattleCardView.SetCostLabelEnable(false);
							}
						}
					}
				}));
			//update->回転
			changeCardAndUpdateCostVfx.Register(rotateAterCardChange);

			// The hand-add chain and destroyVfx run at the same time.
			ParallelVfxPlayer costUpDestroy = ParallelVfxPlayer.Create();
			//表示と破壊の処理を同時実行
			costUpDestroy.Register(changeCardAndUpdateCostVfx);
			costUpDestroy.Register(destroyVfx);

			//最後
			AddToHandAndUpdateCostVfx.Register(costUpDestroy);

			return AddToHandAndUpdateCostVfx; ;
		}
	}
}
