/*
 * Lays out a skill's target cards in the middle of the screen so one can be chosen. The
 * constructor computes one slot per target with CalculatePositions and queues two stages in order.
 * ShiftLayer reparents every card under the cut-in container on layer 31, and
 * MoveHandCardsToCenter then runs one MoveHandCard sequence per card, all in parallel. Each
 * sequence pulls the card out of the hand view, tweens it to its slot, waits, and starts a
 * ping-pong hover. Choice kinds tilt the card, halve the hover and add a colored frame from
 * AddChoiceEffect in place of a random wobble. A card's index in the target list fixes both its
 * slot and its frame color.
 */
using UnityEngine;
using System;
using DragSystem;
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
    namespace Battle.View.Vfx
    {
        /// <summary>
        /// 手札のカードのスキル選択対象演出.
        /// </summary>
        public class SkillSelectHandCardsVfx : SequentialVfxPlayer
        {
            /// <summary>
            /// Added to every choice position before the CHOICE_CARD_RATE scaling, so it grows with
            /// it: its 50 in y becomes 85 after multiplying by 1.7.
            /// </summary>
            static Vector3 CHOICE_CARD_POSITION_OFFSET = new Vector3(0, 50, 0);
            /// <summary>
            /// 通常手札 or 選択手札.
            /// </summary>
            public enum Kind
            {
                Default, // 通常
                Choice, // ハンデス的な
                ChoiceEvolution, // 進化前になんかする奴
            }

            /// <summary>
            /// 手札選択系か.
            /// </summary>
            bool IsChoice
            {
                // True for both choice kinds; it switches on the scaled layout, the tilt, the
                // halved hover and the colored frame effect.
                get { return _kind == Kind.Choice || _kind == Kind.ChoiceEvolution; }
            }

            /// <summary>
            /// Applied to each choice frame effect so it matches the card's 1.7 layout scale.
            /// </summary>
            readonly Vector3 EFFECT_SCALE = new Vector3(1.3f, 1.3f, 1.3f);
            /// <summary>
            /// The four colors are picked by list index in AddChoiceEffect; index 4 and above fall
            /// back to this first color.
            /// </summary>
            readonly Color EFFECT_COLOR_0 = new Color(20 / 255f, 118 / 255f, 1);
            readonly Color EFFECT_COLOR_1 = new Color(241 / 255f, 88 / 255f, 58 / 255f);
            readonly Color EFFECT_COLOR_2 = new Color(27 / 255f, 122 / 255f, 110 / 255f);
            readonly Color EFFECT_COLOR_3 = new Color(1, 194 / 255f, 13 / 255f);

            // y座標(上段).
            const float UPPER_CORDINATE_Y = 150;
            // y座標(中段).
            const float CENTER_CORDINATE_Y = 0;
            // y座標(下段).
            const float BOTTOM_CORDINATE_Y = -150;
            // 9枚カードが出る時の画面スケール2分の1の横幅座標.
            const float FOUR_CARDS_HORIZONTAL_BORDER = 350;
            // z座標.
            const float CORDINATE_Z = -20;
            // 選択手札の時、大きさにかける率.
            const float CHOICE_CARD_RATE = 1.7f;
            // 選択時の回転度.
            const float CHOICE_ROTATION = -11.5f;
            // z座標-selectionEffect.
            const float SELECTION_MOVE_Z = -0.0390625f;

            const float ROTATE_TIME = 0.4f;
            const float WAIT_TIME = 0.4f;
            const float ROTATION_RANDOM_RANGE = 10f;
            /// <summary>
            /// Each card draws its hover period from 1 to 1.5 seconds, so cards in the same layout
            /// bob out of step.
            /// </summary>
            const float LOOP_TIME_MIN = 1;
            const float LOOP_TIME_MAX = 1.5f;

            const float MOVE_AND_ROTATE_TIME = 0.4f;//通常選択演出で変更
            const float SCALE_TIME = 0.2f;          //通常選択演出で変更
            //数字表記OFFSET
            const int CHOICE_OFFSET_Y = -35;

            //今のMode.
            private Kind _kind;

            /// <summary>
            /// Target order matters: index i gets slot i from CalculatePositions and color i in
            /// AddChoiceEffect.
            /// </summary>
            BattleManagerBase m_BattleMgrBase;
            IList<BattleCardBase> m_TargetCards;

            /// <summary>
            /// スキル選択対象演出を生成.
            /// </summary>
            /// <param name="targets">対象カード</param>
            /// <param name="kind">種類</param>
            public SkillSelectHandCardsVfx(IList<BattleCardBase> targets, Kind kind = Kind.Default)
            {
                _kind = kind;
                m_TargetCards = targets;
                m_BattleMgrBase = BattleManagerBase.GetIns();

                //カードを整列させる
                IList<Vector3> posList = CalculatePositions(m_TargetCards.Count, IsChoice);
                // The layer shift is queued before the movement, so the cards are already under
                // the cut-in container when they start to move.
                Register(ShiftLayer());
                Register(MoveHandCardsToCenter(posList));
            }

            /// <summary>
            /// カードを移動.
            /// </summary>
            private VfxBase MoveHandCardsToCenter(IList<Vector3> PosList)
            {
                ParallelVfxPlayer ret = ParallelVfxPlayer.Create();
                // Stays null outside watch battles, or when the manager is not a
                // NetworkWatchBattleMgr, and then no position reset is queued.
                NetworkWatchBattleMgr watchBtlMgr = null;
                if(GameMgr.GetIns().IsWatchBattle)
                {
                    watchBtlMgr = BattleManagerBase.GetIns() as NetworkWatchBattleMgr;
                }
                // Handから出たカードを中央により更新
                for (int i = 0; i < m_TargetCards.Count; i++)
                {
                    IBattleCardView view = m_TargetCards.ElementAt(i).BattleCardView;
                    Vector3 pos = PosList.ElementAt(i);

                    //NetworkBattle対応:表示位置系のキャラ位置ずれ対応
                    if (watchBtlMgr != null)
                    {
                        // The reset for a card goes into the same parallel group as that card's
                        // move.
                        ret.Register(watchBtlMgr.CreateVfxResetPositionByCardBase(m_TargetCards.ElementAt(i)));
                    }
                    ret.Register(MoveHandCard(view, pos, i));
                }
                return ret;
            }

            /// <summary>
            /// リストに従ってカードをレイヤー移動.
            /// </summary>
            private VfxBase ShiftLayer()
            {
                ParallelVfxPlayer ret = ParallelVfxPlayer.Create();
                //カードをカットイン用にレイヤー移動
                foreach (BattleCardBase card in m_TargetCards)
                {
                    //ラムダ用のコピー変数
                    BattleCardBase targetCard = card;
                    // The object is read now, but the reparenting below runs only when the stage
                    // plays.
                    GameObject CardObject = card.BattleCardView.GameObject;
                    ret.Register(InstantVfx.Create(() =>
                    {
                        targetCard.BattleCardView.InitCostViewAnim();
                        // Reparenting under CutInContainer happens at play time, so the card stays
                        // in the hand until the sequence reaches this stage.
                        targetCard.BattleCardView.Transform.parent = m_BattleMgrBase.CutInContainer.transform;
                        CardObject.SetActive(false);
                        MotionUtils.SetLayerAll(CardObject, 31);
                        // The object's earlier active state is not kept: it ends active either
                        // way.
                        CardObject.SetActive(true);
                    }));
                }
                return ret;
            }

            /// <summary>
            /// カードを移動.
            /// </summary>
            private VfxBase MoveHandCard(IBattleCardView cardView, Vector3 pos, int index)
            {
                HandViewBase playerHandView;
                // In admin watch, the card is hidden from its owner's hand view; otherwise it is
                // always hidden from the local player's hand.
                if (GameMgr.GetIns().IsAdminWatch)
                {
                    playerHandView = m_BattleMgrBase.GetBattlePlayer(cardView.CardInfo.IsPlayer).BattleView.HandView;
                }
                else
                {
                    playerHandView = m_BattleMgrBase.GetBattlePlayer(true).BattleView.HandView;
                }
                GameObject cardObject = cardView.GameObject;
                // Drawn once per card, so the hover and the wobble for that card share one period
                // and stay in phase.
                float floatLoopTime = UnityEngine.Random.Range(LOOP_TIME_MIN, LOOP_TIME_MAX);

                // カードを解除対象にした演出
                VfxBase cardEffectVfx = InstantVfx.Create(() =>
                {
                    // Cancels any tween still running on the card so the move and scale below do
                    // not compete with it.
                    iTween.Stop(cardObject);
                    // Handから取り除く
                    playerHandView.HideCardFromView(cardView);

                    // ChoiceEvolution snaps straight to the slot; the other kinds tween there in
                    // 0.4 s with an overshoot ease.
                    if (_kind == Kind.ChoiceEvolution)
                    {
                        // 進化前、移動しない
                        cardObject.transform.localPosition = pos;
                    }
                    else
                    {
                        iTween.MoveTo(cardObject, iTween.Hash(
                                "position", pos,
                                "islocal", true,
                                "time", MOVE_AND_ROTATE_TIME,
                                "easetype", iTween.EaseType.easeOutBack));
                    }

                    // Choice kinds end tilted by -11.5 degrees about x; Default levels the card to
                    // zero rotation.
                    Vector3 rotation = IsChoice ? new Vector3(CHOICE_ROTATION, 0, 0) : Vector3.zero;
                    OpenCardVfx.RotateToAndShowCardName(cardView, iTween.Hash(
                            "rotation", rotation,
                            "islocal", true,
                            "time", MOVE_AND_ROTATE_TIME,
                            "easetype", iTween.EaseType.easeOutBack));

                    // Scaling takes 0.2 s, half the 0.4 s move, so the card reaches full size
                    // before it settles in its slot.
                    iTween.ScaleTo(cardObject, iTween.Hash(
                            "scale", Global.CARD_BATTLE_SCALE,
                            "time", SCALE_TIME, 
                            "islocal", true,
                            "easetype", iTween.EaseType.easeInCubic));
                });

                // カード情報を非表示(その後カーソル乗らない限り上がらない).
                VfxBase hideHandCardInfoVfx = InstantVfx.Create(() =>
                {
                    // カード情報を非表示(その後カーソル乗らない限り上がらない)
                    cardView.HideHandCardInfo();

                });

                // 少し待つ
                VfxBase waitVfx = WaitVfx.Create(WAIT_TIME);

                // カードを浮かせる
                VfxBase floatUpVfx = InstantVfx.Create(() =>
                {
                    // With the constant -0.0390625, choice cards hover by -0.01953125 in z, half
                    // as far as default cards.
                    float floatUpValue = SELECTION_MOVE_Z;
                    if (IsChoice)
                        floatUpValue /= 2f;

                    // A ping-pong MoveAdd loops with no end, so the hover lasts until something
                    // stops the tweens on this object.
                    iTween.MoveAdd(
                            cardObject,
                            iTween.Hash(
                                "z", floatUpValue,
                                "time", floatLoopTime,
                                "looptype", iTween.LoopType.pingPong,
                                "easetype", iTween.EaseType.easeInOutQuad));

                    if (!IsChoice)
                    {
                        // 回す
                        iTween.RotateTo(
                            cardView.CardTemplate.CardWrapObjTemp,
                            iTween.Hash(
                            "rotation", new Vector3((UnityEngine.Random.value - 0.5f) * ROTATION_RANDOM_RANGE, 0f, 0f),
                                "time", floatLoopTime,
                                "islocal", true,
                                "looptype", iTween.LoopType.pingPong,
                                "easetype", iTween.EaseType.easeInOutQuad));
                    }
                    else
                    {
                        // Choice cards get the colored frame in place of the wobble.
                        AddChoiceEffect(index, cardView);
                    }
                });

                // Per card: move, hide info, wait 0.4 s, then hover. The whole set of cards runs
                // side by side in MoveHandCardsToCenter.
                return SequentialVfxPlayer.Create(cardEffectVfx, hideHandCardInfoVfx, waitVfx, floatUpVfx);
            }

            void AddChoiceEffect(int index, IBattleCardView cardView)
            {
                Color color;
                // Index 0 to 3 map to the four colors; any other index reuses the first color, so
                // a fifth card matches the first.
                if (index == 0)
                    color = EFFECT_COLOR_0;
                else if (index == 1)
                    color = EFFECT_COLOR_1;
                else if (index == 2)
                    color = EFFECT_COLOR_2;
                else if (index == 3)
                    color = EFFECT_COLOR_3;
                else
                    color = EFFECT_COLOR_0;

                GameObject go = cardView.GameObject;

                Effect effect;
                // The frame effect type follows the card kind: unit, field, or any other card.
                if (cardView.CardInfo.IsUnit)
                {
                    effect = GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.CMN_FRAME_CHOICE_1, go);
                }
                else if (cardView.CardInfo.IsField)
                {
                    effect = GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.CMN_FRAME_CHOICE_2, go);
                }
                else
                {
                    effect = GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.CMN_FRAME_CHOICE_3, go);
                }

                effect.transform.localScale = EFFECT_SCALE;
                // Matches the effect to the card's current layer, which is 31 after ShiftLayer, so
                // both render in the same layer.
                effect.gameObject.SetLayer(go.layer);
                effect.ChangeParticleColor(color);
            }

            /// <summary>
            /// Returns one local position per card; for an empty count the loop never runs and the
            /// list comes back empty.
            /// </summary>
            public static IList<Vector3> CalculatePositions(int count, bool isChoice)
            {
                // 9枚を超える場合は実行しない
                if (count > 9)
                {
                    // Counts over nine get null, not a list.
                    return null;
                }

                IList<Vector3> ret = new List<Vector3>();

                // A single card sits at (0, 0, -20) and gets neither the choice offset nor the
                // choice scaling.
                if (count == 1)
                {
                    // 1枚
                    ret.Add(new Vector3(0, 0, CORDINATE_Z));
                }
                else
                {
                    // 二段に表示する場合は上段
                    int loop = count > 3 ? 4 : count;
                    // loop is the column count, at most 4. limit is the number of cards per upper
                    // row, and is 5 only when there are exactly nine cards, which splits them five
                    // over four.
                    int limit = count == 9 ? 5 : loop;
                    // Half-width shrinks by 100 for each column under four: two cards give 150,
                    // three give 250, four or more give 350.
                    float CARD_HORIZONTAL_BORDER = FOUR_CARDS_HORIZONTAL_BORDER - (4 - loop) * 100;

                    float upperLeftX = -CARD_HORIZONTAL_BORDER;
                    float xLength = 2 * CARD_HORIZONTAL_BORDER;
                    // More than four cards use two rows; up to four use one centered row.
                    int topOrMiddle = count > 4 ? 2 : 1;

                    for (int i = 0; i < count; i++)
                    {
                        int idxPosition = i % limit;
                        // Spreads columns evenly over minus border to plus border. For three cards
                        // the x values are -250, 0 and 250.
                        float x = upperLeftX + (idxPosition / (loop - 1.0f)) * xLength;

                        float y; // y座標
                        if (topOrMiddle == 1)
                        {
                            // 上段のみの場合
                            y = CENTER_CORDINATE_Y; //0

                            // 選択画面は下に寄せて表示し、素材と重ならないようにする
                            if (isChoice)
                                y += CHOICE_OFFSET_Y;
                        }
                        else
                        {
                            // 上段、下段に分ける場合
                            y = (i / limit) + 1 > 1 ? BOTTOM_CORDINATE_Y : UPPER_CORDINATE_Y;
                        }

                        Vector3 pos = new Vector3(x, y, CORDINATE_Z);

                        // The offset is added first, then the whole vector, z included, is scaled.
                        // Three choice cards land at x -425, 0 and 425, y 25.5, z -34.
                        if (isChoice)
                        {
                            pos += CHOICE_CARD_POSITION_OFFSET;
                            pos *= CHOICE_CARD_RATE;
                        }

                        ret.Add(pos);
                    }
                }

                return ret;
            }
        }
    }
}
