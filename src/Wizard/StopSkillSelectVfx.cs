/*
 * Ends a skill selection and undoes the setup done by StartSkillSelectVfx. The constructor queues
 * one sequence from StopSelectVfx. That sequence fades the background back if it was faded in and
 * restores the glow on the actor's attackable non-target cards. Then, if any target is in hand, it
 * blocks touch, drops hand frames, returns the cards to the hand, waits 0.2 s, unblocks and clears
 * the no-cancel colliders. Otherwise it drops field frames and drops field cards back into place.
 * Last, it starts removal of the actor's side log and, in network battles, clears the skill-select
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

namespace Wizard
{
    namespace Battle.View.Vfx
    {
        /// <summary>
        /// スキル確定.
        /// </summary>
        public class StopSkillSelectVfx : SequentialVfxPlayer
        {
            private IList<BattleCardBase> _targetCards;
            private BattleCardBase _actCard;
            private HandViewBase _handView;
            /// <summary>
            /// Forwarded to StopSideLogVfx as its isTransformSelect argument.
            /// </summary>
            private bool _isTransformskill;

            /// <summary>
            /// スキル確定.
            /// </summary>
            /// <param name="list">対象リスト</param>
            /// <param name="actCard">使用者</param>
            /// <param name="handView">使用者の手札ビュー</param>
            /// <param name="isTurnEnd">未使用</param>
            public StopSkillSelectVfx(IList<BattleCardBase> list, BattleCardBase actCard, HandViewBase handView, bool isTurnEnd,bool isTransformskill = false)
            {
                this._targetCards = list;
                this._actCard = actCard;
                this._handView = handView;
                this._isTransformskill = isTransformskill;

                // The whole sequence is built now, so list checks such as IsInHand use the cards'
                // state at construction.
                Register(StopSelectVfx());
            }

            /// <summary>
            /// 演出開始.
            /// </summary>
            /// <returns></returns>
            public VfxBase StopSelectVfx()
            {
                SequentialVfxPlayer ret = SequentialVfxPlayer.Create();

                ret.Register(InstantVfx.Create(() => {
                    SetShaderGlobalColorBG shaderScriptCost = _actCard.BattleCardView.m_BackGround.SetShaderGlobalColorBG;
                    // Fades out only when the shader reports a fade-in, so a selection that never
                    // dimmed leaves the color alone.
                    if (shaderScriptCost.IsFadeIn)
                    {
                        shaderScriptCost.ChangeGlobalShaderColorFadeOut();
                    }
                }));

                ret.Register(ShowNonTargetCardAttackEffects());

                // A single in-hand target sends the whole list down the hand path, even if other
                // targets are on the field.
                if (_targetCards.Any(card => card.IsInHand))
                {
                    // Started when its step plays and ended with End(false) after the 0.2 s wait,
                    // so it spans the hand cards' return.
                    CanNotTouchCardVfx handCardHideVfx = new CanNotTouchCardVfx(true);
                    ret.Register(InstantVfx.Create(() =>
                    {
                        BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx(handCardHideVfx);
                    }));

                    ret.Register(HideInHandSelectFrames());
                    ret.Register(ReturnHandCardsBack());
                    ret.Register(WaitVfx.Create(0.2f));//ハンドのカードが戻ってくるのを待つ
                    ret.Register(InstantVfx.Create(() =>
                    {
                        handCardHideVfx.End(false);
                    }));
                    ret.Register(InstantVfx.Create(() => {
                        //エアプレイ状態解除
                        _actCard.SelfBattlePlayer.BattleView.SetNotCancelCollider(_targetCards.ToList(), false);
                    }));
                }
                else
                {
                    ret.Register(HideInPlaySelectFrames());
                    // Field frames are always removed, but cards are moved back only when some
                    // target is in play.
                    if (_targetCards.Any(card => card.IsInplay))
                    {
                        ret.Register(ReturnInPlayCardsBack());
                    }
                }
                ret.Register(InstantVfx.Create(() => {
                    // The side log removal goes to the manager as a separate immediate vfx rather
                    // than into this sequence.
                    StopActCardLog();
                }));
                //NetworkBattle時の場合はスキル演出終了フラグを立てる. 
                if (GameMgr.GetIns().IsNetworkBattle)
                {
                    ret.Register(InstantVfx.Create(() =>
                    {
                        NetworkBattleManagerBase mainBtlMgr = BattleManagerBase.GetIns() as NetworkBattleManagerBase;
                        mainBtlMgr.SetIsSkillSelectTiming(false);

                        //スキルが終わったのでコスト表記最新に
                        if(GameMgr.GetIns().IsWatchBattle)
                        {
                            // In watch battles, both players' fixed-use cost info is reapplied
                            // once the skill ends.
                            _actCard.SelfBattlePlayer.ApplyFixedUseCostInfo();
                            _actCard.OpponentBattlePlayer.ApplyFixedUseCostInfo();
                        }
                    }));
                }

                return ret;
            }

            /// <summary>
            /// 場のカードを戻す.
            /// </summary>
            private VfxBase ReturnInPlayCardsBack()
            {
                ParallelVfxPlayer ret = ParallelVfxPlayer.Create();
                foreach (var card in _targetCards)
                {
                    ret.Register(ReturnCardToGround(card));
                }
                return ret;
            }

            /// <summary>
            /// 選択したカードを元の位置に戻す
            /// </summary>
            /// <param name="targetCard">target card.</param>
            /// <returns>VfxBase</returns>
            private VfxBase ReturnCardToGround(BattleCardBase targetCard)
            {
                // Class cards get NullVfx and are not moved.
                if (targetCard.IsClass)
                    return NullVfx.GetInstance();

                return InstantVfx.Create(() =>
                {
                    targetCard.BattleCardView.HideAttackFinished(); //スキル選択時に出るattackfinishedを消しておく
                    GameObject CardObject = targetCard.BattleCardView.GameObject;

                    //同じオブジェクトに入っているスクリプト用apiを停止してコントロールを確保
                    iTween.Stop(CardObject);
                    // Stops the hover on the card object and the wobble on the template wrap so
                    // the return tweens take control.
                    iTween.Stop(targetCard.BattleCardView.CardTemplate.CardWrapObjTemp);

                    //同じカードの選択演出が組み合わさった時にカードの位置をリセットする
                    ResetCardPosition(targetCard);

                    //位置がずれている場合に戻す&元々回転している場合も戻す
                    float cardFrontness = -targetCard.BattleCardView.CardWrapObject.transform.localPosition.z / 40;// 行き帰りで40度変化する
                    Vector3 rotateValue = new Vector3(
                                            UnityEngine.Random.value * 40f - 20f,
                                            UnityEngine.Random.value * 40f - 20f,
                                            0f);
                    // Scales both axes of the random tilt by that factor, so a card closer to the
                    // base depth tilts less.
                    rotateValue = cardFrontness * rotateValue;//位置が変わると回転幅を縮める

                    //戻る動作
                    iTween.MoveTo(targetCard.BattleCardView.CardWrapObject,
                        iTween.Hash("z", 0f, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutBounce));
                    // Tilts over the first 0.2 s, then the delayed tween springs back to zero over
                    // 0.5 s.
                    iTween.RotateTo(targetCard.BattleCardView.CardWrapObject,
                        iTween.Hash("rotation", rotateValue, "time", 0.2f, "easetype", iTween.EaseType.easeInQuad));

                    iTween.RotateTo(targetCard.BattleCardView.CardWrapObject,
                        iTween.Hash("rotation", Vector3.zero, "time", 0.5f, "delay", 0.2f, "easetype", iTween.EaseType.easeOutElastic));
                });

            }

            //カードの位置をリセットする
            private void ResetCardPosition(BattleCardBase targetCard)
            {
                BattlePlayerBase selfPlayer = targetCard.SelfBattlePlayer;
                // -1 means the view is not in the in-play view, and then the position is left
                // unchanged.
                int index = selfPlayer.BattleView.InPlayView.GetViewIndex(targetCard.BattleCardView);
                // カードが見つからなければそのまま返す。
                if (index == -1)
                {
                    return;
                }
                //position　
                Vector3 position = selfPlayer.BattleView.InPlayView.GetPositionInView(index);
                // Only x is taken from the card's in-play slot; y and z keep their current values.
                targetCard.BattleCardView.GameObject.transform.localPosition = new Vector3(position.x, targetCard.BattleCardView.GameObject.transform.localPosition.y, targetCard.BattleCardView.GameObject.transform.localPosition.z);
            }

            /// <summary>
            /// 手札選択用のカード移動演出
            /// </summary>
            /// <returns></returns>
            private VfxBase ReturnHandCardsBack()
            {
                BattleManagerBase battleMgr = BattleManagerBase.GetIns();

                ParallelVfxPlayer ret = ParallelVfxPlayer.Create();
                foreach (var card in _targetCards)
                {
                    IBattleCardView targetCardView = card.BattleCardView;
                    ret.Register(InstantVfx.Create(() =>
                    {
                        GameObject CardObject = targetCardView.GameObject;

                        //回転をやめる。
                        iTween.Stop(CardObject);
                        // Ends the hover and wobble started by SkillSelectHandCardsVfx before
                        // levelling the card.
                        iTween.Stop(targetCardView.CardTemplate.CardWrapObjTemp);

                        // 回転を元に戻す(rotationRateをかけたので)
                        iTween.RotateTo(
                                targetCardView.CardTemplate.CardWrapObjTemp,
                                iTween.Hash("rotation", Vector3.zero, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeInCubic));

                        // Handの位置に戻す
                        CardObject.transform.parent = battleMgr.GetBattlePlayer(_actCard.IsPlayer).HandControl.Transform;

                        // The card goes to layer 10 and keeps the active state it had before.
                        bool localActive = CardObject.activeSelf;
                        CardObject.SetActive(false);
                        MotionUtils.SetLayerAll(CardObject, 10);
                        CardObject.SetActive(localActive);

                        // 移動が終わったらHandに差し戻し
                        _handView.UnhideCardFromView(targetCardView, 0.2f);
                        targetCardView.HideAttackFinished();//スキル選択時に出るattackfinishedを消しておく
                    }));
                    ret.Register(targetCardView.ShowHandCardInfo(false));
                    // CalcHandCost runs now, while the sequence is built; only its returned Vfx
                    // waits to play.
                    ret.Register(card.CalcHandCost(true).Vfx);
                }

                return ret;
            }

            /// <summary>
            /// 場のカードのエフェクト削除.
            /// </summary>
            /// <returns></returns>
            private VfxBase HideInPlaySelectFrames()
            {
                return InstantVfx.Create(() =>
                {
                    for (int i = 0; i < _targetCards.Count; i++)
                    {
                        _targetCards[i].BattleCardView._inPlayFrameEffect.ToggleTargetSelectEffect(false);
                    }
                });
            }

            /// <summary>
            /// 手札のカードのエフェクト削除.
            /// </summary>
            /// <returns></returns>
            private VfxBase HideInHandSelectFrames()
            {
                return InstantVfx.Create(() =>
                {
                    for (int i = 0; i < _targetCards.Count; i++)
                    {
                        _targetCards[i].BattleCardView.ShowInHandFrameEffect(false);
                    }
                });
            }

            /// <summary>
            /// 対象外のカードの攻撃エフェクトを表示
            /// </summary>
            private VfxBase ShowNonTargetCardAttackEffects()
            {
                ParallelVfxPlayer ret = ParallelVfxPlayer.Create();
                // The list is read at build time; a card is added if it can attack and is not a
                // target.
                List<BattleCardBase> inPlayCardList = BattleManagerBase.GetIns().GetBattlePlayer(this._actCard.IsPlayer).ClassAndInPlayCardList;
                for (int i = 0; i < inPlayCardList.Count; i++)
                {
                    var inPlayCard = inPlayCardList[i];
                    if (inPlayCard.Attackable && !_targetCards.Contains(inPlayCard))
                    {
                        ret.Register(InstantVfx.Create(() =>
                        {
                            //非選択対象の場にある攻撃可能なカードの光りを復帰
                            inPlayCard.BattleCardView._inPlayFrameEffect.UpdateCanAttackEffect(null, true);

                        }));
                    }
                }
                return ret;
            }

            private void StopActCardLog()
            {
                var battleMgr = BattleManagerBase.GetIns();
                // Uses the acting player's side log control and passes the transform flag through.
                battleMgr.VfxMgr.RegisterImmediateVfx(new StopSideLogVfx(_actCard,
                                                        _actCard.SelfBattlePlayer.BattleView.GetSideLogControl(true), _isTransformskill));
            }
        }
    }
}
