/*
 * Animates the opponent's mulligan. New card resources load in parallel, and the new cards' meshes
 * are hidden. The old cards are reparented under PCardPlace. All old cards tween back to the enemy
 * deck in parallel, wait 0.5 seconds and are deactivated. Only after that are the new cards placed
 * at the deck and tweened together to their hand slots. During recovery, old cards snap to the
 * deck, and new cards are neither activated nor moved.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	/// <summary>
	/// マリガンする際の相手の演出
	/// </summary>
	public class EnemyMulliganSwapVfx : SequentialVfxPlayer
	{
		private IList<BattleCardBase> m_changeList;			//埋める予定のカード
		/// <summary>
		/// Parallel to m_drawCards: entry i is the slot index for new card i. It must hold at least
		/// as many entries as there are new cards.
		/// </summary>
		private IList<int> m_PosIndexList;					//ソート順
		private const float SCREEN_WIDTH = 800F;

		private IList<BattleCardBase> m_drawCards;			//引かれた予定のカード

		/// <summary>
		/// Slot spacing along X. A card at slot index n goes to x = 180 + n × 220.
		/// </summary>
		private const float CARD_SORT_OFFSET=220F;			//次のカードとの間隔
		private const float FIRST_CARD_POSITION_X = 180F;	//一枚目のXの座標
		private const float CARD_POSITION_Y = 500F;			//カードのY座標
		private const float CARD_POSITION_Z = -50F;			//カードのZ座標
		
		private static readonly Vector3 CARD_ROTATION = new Vector3(10F, -180F, 0F);
		
		public EnemyMulliganSwapVfx(IList<BattleCardBase> newCards, IList<int> posList, IList<BattleCardBase> oldCards)
		{
			m_drawCards = newCards;
			m_changeList= oldCards;
			m_PosIndexList = posList;

			//カードリソース　ロード
			Register(ParallelVfxPlayer.Create(newCards.Select(c=>c.LoadResource())));
			//先に非表示にしておく
			Register(HandViewBase.CreateHideCardMeshesVfx(newCards));
			//埋める準備
			Register(InstantVfx.Create(() => PrepareBuryCard()));
			//埋めて引く
			Register(BuryAndDrawVfx());

			//待ち時間
			Register(new DelaySetupVfx(()=>WaitVfx.Create(0.5F)));
		}

		//カードのON/OFF準備
		private void PrepareBuryCard()
		{
			foreach (var battleCard in m_changeList)
			{
				battleCard.BattleCardView.GameObject.SetActive(false);
				// Old cards are moved under PCardPlace before they tween, so their local positions
				// are read against that parent.
				battleCard.BattleCardView.GameObject.transform.parent=BattleManagerBase.GetIns().PCardPlace.transform;
				battleCard.BattleCardView.GameObject.SetActive(true);
			}
		}
		
		//引くカードの位置準備
		private void PrepareDrawCard()
		{
			foreach (var battleCard in m_drawCards)
			{
				var cardObject = battleCard.BattleCardView.GameObject;
				cardObject.transform.localPosition = BattleManagerBase.GetIns().ECardHolder.transform.localPosition;
				// Sets a Y rotation of 180 degrees by reusing FIRST_CARD_POSITION_X, whose value
				// is also 180.
				cardObject.transform.rotation = Quaternion.Euler(new Vector3(0F, FIRST_CARD_POSITION_X, 0F));
			}
		}
		
		//カードを土の中に埋めて出す　演出
		private VfxBase BuryAndDrawVfx()
		{
			var vfx=SequentialVfxPlayer.Create();
			//古いカードを捨てる　演出
			var sqVfx1=ReturnOldCardsVfx();
			vfx.Register(sqVfx1);
			var sqVfx2=SequentialVfxPlayer.Create();
			sqVfx2.Register(InstantVfx.Create(()=>PrepareDrawCard()));
			//新しいカードを出す演出
			var pVfx= ParallelVfxPlayer.Create();

			var cnt = m_drawCards.Count();
			for (int i = 0; i < cnt; i++)
			{
				var offset=m_PosIndexList.ElementAt(i);
				var card=m_drawCards.ElementAt(i);
				var cardObject = card.BattleCardView.GameObject;
				// Example: slot offset 2 gives x = 180 + 2 × 220 = 620, at y 500 and z -50, in
				// local space.
				var position = new Vector3(FIRST_CARD_POSITION_X + offset * CARD_SORT_OFFSET, CARD_POSITION_Y, CARD_POSITION_Z);
				// The lambda captures this iteration's cardObject and position. Each new card's
				// instant step registered here starts its own tween, and all of them start
				// together inside the parallel player.
				pVfx.Register(InstantVfx.Create(() =>
				{
					if (BattleManagerBase.GetIns().IsRecovery)
					{
						return;
					}
					cardObject.SetActive(true);
					iTween.MoveTo(cardObject, iTween.Hash("position", position, "time", 0.4F, "islocal", true, "easetype", iTween.EaseType.easeOutCirc));
					iTween.RotateTo(cardObject, iTween.Hash("rotation", CARD_ROTATION, "time", 0.4F, "islocal", true, "easetype", iTween.EaseType.easeOutCirc));
				}));
			}

			sqVfx2.Register(pVfx);
			// Nesting sqVfx2 after sqVfx1 makes new cards appear only after every old card has
			// been hidden.
			vfx.Register(sqVfx2);
			return vfx;
		}

		//既存のカードを戻す演出
		private VfxBase ReturnOldCardsVfx()
		{
			var pVfx = ParallelVfxPlayer.Create();
			foreach (var oldCard in m_changeList)
			{
				pVfx.Register(MoveCardBackToDeck(oldCard.BattleCardView));
			}
			return pVfx;
		}

		//カードを戻す演出
		private VfxBase MoveCardBackToDeck(IBattleCardView view)
		{
			var vfx = SequentialVfxPlayer.Create();
			// The deck's local position is read when the sequence is built, not when it plays.
			var DeckPosition = BattleManagerBase.GetIns().ECardHolder.transform.localPosition;
			var cardObject = view.GameObject;
			vfx.Register(InstantVfx.Create(() =>
			{
				if (BattleManagerBase.GetIns().IsRecovery)
				{
					cardObject.transform.localPosition = DeckPosition;
					cardObject.transform.localRotation = Quaternion.Euler(0F, FIRST_CARD_POSITION_X, -100F);
					return;
				}

				iTween.MoveTo(cardObject, iTween.Hash("position", DeckPosition, "time", 0.5F, "islocal", true, "easetype", iTween.EaseType.easeInOutCubic));
				iTween.RotateTo(cardObject, iTween.Hash("x", 0F, "y", FIRST_CARD_POSITION_X, "z", -100F, "time", 0.5F, "islocal", true, "easetype", iTween.EaseType.easeInOutCubic));
			}));
			// The 0.5-second wait matches the return tween's length, so the card is hidden only
			// after the move ends.
			vfx.Register(new DelaySetupVfx(() => WaitVfx.Create(0.5F)));
			vfx.Register(InstantVfx.Create(() =>
			{
				var go = view.GameObject;
				// Any running tween is stopped before the card is deactivated.
				iTween.Stop(go);
				go.SetActive(false);
			}));
			return vfx;
		}
	}
}
