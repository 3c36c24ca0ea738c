/*
 * Builds the mulligan swap animation for either side. The first step, run when the VFX plays,
 * reparents the returned cards under PCardPlace on the UI_DYNAMIC layer. Next comes one parallel
 * group. In it the old cards move to the card holder and hide. Unless a watch recovery is running,
 * each old card's detail is hidden after 0.3 s. The new cards' resources load, and only then are
 * they drawn into their slots. A return sound also plays. A 0.2 s wait ends the sequence.
 * _isPlayer picks the holder and the Z rotation used for every returned card.
 */
using System.Collections;
using System.Collections.Generic;
using Wizard.Battle.View.Vfx;
using UnityEngine;
using System.Linq;

namespace Wizard.Battle.View.Vfx
{
    public class PlayerMulliganSwapVfx : SequentialVfxPlayer
    {
        /// <summary>
        /// Z rotation of a returned player card at the holder; CARD_ROT_Z_OPPONENT is the
        /// opponent's value, and GetCardRotZ picks between them.
        /// </summary>
        private const float CARD_ROT_Z_PLAYER = 280f;
        private const float CARD_ROT_Z_OPPONENT = -100f;
        
        private IList<BattleCardBase> m_changeList;
        private IList<BattleCardBase> m_drawCards;
        /// <summary>
        /// Slot index for each new card; entry i pairs with m_drawCards[i], so it must be at least
        /// as long as m_drawCards.
        /// </summary>
        private IList<int> m_PosIndexList;
        private bool _isPlayer = true;
        public PlayerMulliganSwapVfx(IList<BattleCardBase> newCards, IList<int> posList, IList<BattleCardBase> oldCards, bool isPlayer)
        {
            m_drawCards = newCards;
            m_changeList = oldCards;
            m_PosIndexList = posList;
            _isPlayer = isPlayer;

            // Wrapped in InstantVfx so the reparenting happens when the sequence plays, not when
            // it is built.
            Register(InstantVfx.Create(() =>
            {
                PrepareBuryCard();
            }));
            // The whole bury-and-draw tree is built now, so values read while building it, such as
            // the holder position, come from construction time.
            Register(BuryAndDrawVfx());
        }

        /// <summary>
        /// 埋達演出作成
        /// </summary>
        /// <returns></returns>
        private VfxBase BuryAndDrawVfx()
        {
            // Aspect ratio scaled by 0.9; the draw slots are spread across this width.
            var aspect = (float)Screen.width / Screen.height * 0.9f;
            var vfxList = SequentialVfxPlayer.Create();
            ParallelVfxPlayer buryVfx = ParallelVfxPlayer.Create();

            //引き直しカードをしまう演出
            var returnCardVfx = ReturnOldCardsVfx();
            buryVfx.Register(returnCardVfx);

            // During a watch recovery the per-card detail-hiding steps are left out entirely.
            if(!OCFastCompetitionManager.GetInstance().IsWatchRecovery )
            {
                ParallelVfxPlayer waitVfx = ParallelVfxPlayer.Create();
                for (int i = 0; i < m_changeList.Count; i++)
                {
                    var card = m_changeList[i];
                    var vfxPlayer = SequentialVfxPlayer.Create();
                    // Each old card waits 0.3 s and then hides its detail; cards with no view or
                    // template are skipped.
                    vfxPlayer.Register(WaitVfx.Create(0.3f));
                    vfxPlayer.Register(
                        InstantVfx.Create(() =>
                        {
                            if (card.BattleCardView != null && card.BattleCardView.CardTemplate != null)
                            {
                                card.BattleCardView.CardTemplate.HideOrShowCardDetail(false);
                            }
                        })
                    );
                    waitVfx.Register(vfxPlayer);
                }
                buryVfx.Register(waitVfx);
            }

            //引き直したカードをひく演出
            SequentialVfxPlayer DrawCardVfx = SequentialVfxPlayer.Create();
            // The loading step comes first in DrawCardVfx, so the new cards start drawing only
            // after it finishes, while the return moves run in parallel.
            var LoadingVfx = LoadDrawCardsResourcesVfx();
            DrawCardVfx.Register(LoadingVfx);
            ParallelVfxPlayer parallelDrawVfx = ParallelVfxPlayer.Create();
            for (var i = 0; i < m_drawCards.Count(); i++)
            {
                // The width is split into thirds: slot 0 gives x = -aspect/3, slot 1 gives 0 and
                // slot 2 gives +aspect/3, with y and z fixed.
                var target = new Vector3((aspect / 3f * m_PosIndexList[i]) + (aspect / 3f * 0.5f) - (aspect * 0.5f), -0.19f, -0.8499999f);
                parallelDrawVfx.Register((m_drawCards.ToList()[i].Draw(target)));
            }
            DrawCardVfx.Register(parallelDrawVfx);
            buryVfx.Register(DrawCardVfx);

            //カードの移動時にSE再生
            buryVfx.Register(InstantVfx.Create(() =>
            {
                // The sound is one member of the parallel group, so it starts together with the
                // moves rather than after them.
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.MULLIGAN_CARD_RETURN);
            }));
                
            vfxList.Register(buryVfx);

            //ボトム演出終了後、少し挙動を止める
            vfxList.Register(WaitVfx.Create(0.2f));

            // Order: parallel bury/draw group, then the 0.2 s pause.
            return vfxList;
        }

        /// <summary>
        /// カードを引く前に余計なカードを表示しないために戻り先へ移動させてカードを非表示にする
        /// </summary>
        private void PrepareBuryCard()
        {
            foreach (var card in m_changeList)
            {
                // The object is inactive while it is reparented and relayered, then shown again.
                card.BattleCardView.GameObject.SetActive(false);
                // Setting Transform.parent keeps the world position, so the card stays in place
                // and its localPosition is now relative to PCardPlace.
                card.BattleCardView.GameObject.transform.parent = BattleManagerBase.GetIns().PCardPlace.transform;
                MotionUtils.SetLayerAll(card.BattleCardView.GameObject, (int)GameMgr.LAYER.UI_DYNAMIC);
                card.BattleCardView.GameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 古いカードを山札に戻すVFXをまとめて返す
        /// </summary>
        private VfxBase ReturnOldCardsVfx()
        {
            // Every returned card moves at once.
            ParallelVfxPlayer player = ParallelVfxPlayer.Create();

            foreach (var card in m_changeList)
            {
                player.Register(MoveCardToDeck(card));
            }

            return player;
        }

        /// <summary>
        /// カードを山札に戻すVFX
        /// </summary>
        /// <param name="card">見せたいカード</param>
        private VfxBase MoveCardToDeck(BattleCardBase card)
        {
            // Read at construction; the holder's localPosition is used as a local target under the
            // card's parent at play time.
            var cardHolderPos = GetCardHolderPos();
            
            var vfxPlayer = SequentialVfxPlayer.Create();
            
            vfxPlayer.Register(InstantVfx.Create(() =>
            {
                //リプレイならば、移動させずに完了させる
                if (BattleManagerBase.GetIns().IsRecovery)
                {
                    card.BattleCardView.GameObject.transform.localPosition = cardHolderPos;
                    card.BattleCardView.GameObject.transform.localRotation = Quaternion.Euler(0f, 180f, GetCardRotZ());
                }
                else
                {
                    //戻るアニメーション
                    iTween.MoveTo(card.BattleCardView.GameObject, iTween.Hash(
                            "position", cardHolderPos,
                            "time", 0.5f,
                            "islocal", true,
                            "easetype", iTween.EaseType.easeInOutCubic)
                    );
                    // Turns the card to the same end rotation the snapped branch sets, over the
                    // same 0.5 s.
                    iTween.RotateTo(card.BattleCardView.GameObject, iTween.Hash(
                            "x",0f, "y", 180f, "z", GetCardRotZ(),
                            "time", 0.5f,
                            "islocal", true,
                            "easetype", iTween.EaseType.easeInOutCubic)
                    );
                }
            }));

            vfxPlayer.Register(InstantVfx.Create(() =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_HAND_MOVE_CENTER);
            }));
            
            // The 0.5 s wait matches the tween time, so the next step runs once the move should be
            // done.
            vfxPlayer.Register(WaitVfx.Create(0.5f));//トレーに格納される長さ
            vfxPlayer.Register(InstantVfx.Create(() =>
            {
                var card2 = card.BattleCardView.GameObject;
                // Any tween still running is stopped before the card is hidden.
                iTween.Stop(card2);
                card2.SetActive(false);
            }));

            return vfxPlayer;
        }

        protected VfxBase LoadDrawCardsResourcesVfx()
        {
            // The resource load is wrapped in a now-loading VFX built from m_drawCards.
            return UIManager.GetInstance().CreateNowLoadingVfx(new LoadDrawCardsResourcesVfx(m_drawCards));
        }
        
        /// <summary>
        /// カードホルダー座標取得
        /// </summary>
        private Vector3 GetCardHolderPos()
        {
            // The opponent uses ECardHolder and the player CardHolder, both as local positions.
            if(!_isPlayer)
            {
                return BattleManagerBase.GetIns().ECardHolder.transform.localPosition;
            }
            return BattleManagerBase.GetIns().CardHolder.transform.localPosition;
        }
        
        /// <summary>
        /// カードの回転角度Z軸を取得
        /// </summary>
        private float GetCardRotZ()
        {
            // The opponent gets -100 and the player 280.
            if(!_isPlayer)
            {
                return CARD_ROT_Z_OPPONENT;
            }
            return CARD_ROT_Z_PLAYER;
        }
    }
}
