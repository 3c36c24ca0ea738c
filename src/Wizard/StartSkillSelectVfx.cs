/*
 * Starts the selection phase of a skill. The constructor records the acting card, the skill and
 * the targets and queues one sequence from StartSelectVfx; during recovery it queues nothing. That
 * sequence sets the network skill-select flag, waits up to two seconds for the targets' tweens,
 * dims the background or plays the fusion overlay, raises OnStart, and hides attack effects of
 * other cards. It then branches: hand targets get frames, a cost refresh and
 * SkillSelectHandCardsVfx, while field targets get frames, attack-finished marks and a hover.
 * Several steps recheck _skill.SelectCompleteFlag when they play, so a selection already completed
 * skips the highlighting.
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
        public class StartSkillSelectVfx : SequentialVfxPlayer
        {
            /// <summary>
            /// Upper bound, in seconds, given to the wait on the targets' tweens.
            /// </summary>
            float WAIT_ITWEEN_TIMEOUT = 2f;

            /// <summary>
            /// Raised once, after the background step and before any frame or hand movement, so
            /// handlers must attach before the sequence reaches that step.
            /// </summary>
            public event Action OnStart;
            private readonly BattleCardBase _actCard;
            private readonly SkillBase _skill;
            private IList<BattleCardBase> _targetCards;
            private bool _isFusion;

            /// <summary>
            /// スキル使用可.
            /// </summary>
            /// <param name="actCard">使用者</param>
            /// <param name="skill">スキル</param>
            /// <param name="list">対象リスト</param>
            /// <param name="isHandSelect">手札選択か</param>
            public StartSkillSelectVfx(BattleCardBase actCard, SkillBase skill, IList<BattleCardBase> list, bool isHandSelect = false, bool isFusion = false)
            {
                // Returns before any field is set, so a recovery instance has no steps and never
                // raises OnStart.
                if (BattleManagerBase.GetIns().IsRecovery)
                {
                    return;
                }
                _actCard = actCard;
                _skill = skill;
                _targetCards = list;
                _isFusion = isFusion;

                Register(StartSelectVfx(isHandSelect));
            }

            /// <summary>
            /// 演出開始.
            /// </summary>
            /// <returns></returns>
            private VfxBase StartSelectVfx(bool isHandSelect)
            {
                SequentialVfxPlayer ret = SequentialVfxPlayer.Create();

                //通信時はスキル演出開始フラグを立てる
                if (GameMgr.GetIns().IsNetworkBattle)
                {
                    // The flag is set when this step plays; StopSkillSelectVfx clears it with
                    // false at the end of selection.
                    ret.Register(InstantVfx.Create(() =>
                    {
                        NetworkBattleManagerBase mainBtlMgr = BattleManagerBase.GetIns() as NetworkBattleManagerBase;
                        mainBtlMgr.SetIsSkillSelectTiming(true);
                    }));
                }

                // すべてのカードの演出が終わるまで待つ
                ret.Register(WaitEventVfx.Create(() =>
                {
                    // Stays false while any iTween on a target's wrap object or its children has a
                    // loop type other than loop, and pingPong counts as such.
                    foreach (BattleCardBase card in _targetCards)
                    {
                        var comps = card.BattleCardView.CardWrapObject.GetComponentsInChildren<iTween>();
                        var list = comps.Where(t => t.loopType != iTween.LoopType.loop);
                        if (list.Any())
                        {
                            return false;
                        }
                    }
                    return true;
                }, WAIT_ITWEEN_TIMEOUT));

                ret.Register(InstantVfx.Create(() =>
                {
                    //フュージョンの場合は
                    if (_isFusion)
                    {
                        // Fusion plays the overlay; otherwise the fade-in goes through the first
                        // target's background, and with no targets nothing is dimmed.
                        BattleManagerBase.GetIns().SubUIOverLayBG.PlayForward();
                    }
                    else
                    {
                        if (_targetCards.Count > 0)
                        {
                            _targetCards[0].BattleCardView.m_BackGround.SetShaderGlobalColorBG.ChangeGlobalShaderColorFadeIn();
                        }
                    }
                }));

                ret.Register(InstantVfx.Create(() =>
                {
                    if (OnStart != null)
                        OnStart();
                }));

                // Other cards' attack glow is hidden before any target is highlighted.
                ret.Register(HideNonTargetCardAttackEffects());

                if (isHandSelect)
                {
                    ret.Register(ShowInHandSelectFrames());
                    ret.Register(UpdateCostWithoutFixedUse());
                    // Built here, so its slot layout is computed when this player is constructed,
                    // using the Default kind.
                    ret.Register(new SkillSelectHandCardsVfx(_targetCards));
                    ret.Register(InstantVfx.Create(() => {
                        // Queued after the hand cards move out; StopSkillSelectVfx calls the same
                        // method with false.
                        _actCard.SelfBattlePlayer.BattleView.SetNotCancelCollider(_targetCards.ToList(), true);
                    }));
                }
                else
                {
                    ret.Register(ShowInPlaySelectFrames());
                    ret.Register(InstantVfx.Create(() => {
                        FloatUpAndDown();
                    }));
                }

                return ret;
            }

            /// <summary>
            /// 場の対象を浮かせる.
            /// </summary>
            private VfxBase ShowInPlaySelectFrames()
            {
                ParallelVfxPlayer ret = ParallelVfxPlayer.Create();
                ret.Register(InstantVfx.Create(() =>
                {
                    // Checked at play time, so a selection completed during the wait leaves the
                    // frames off.
                    if (!_skill.SelectCompleteFlag)
                    {
                        for (var i = 0; i < _targetCards.Count; i++)
                        {
                            _targetCards[i].BattleCardView._inPlayFrameEffect.ToggleTargetSelectEffect(true, false);
                        }
                    }
                }));
                for (int i = 0; i < _targetCards.Count; i++)
                {
                    // Only the acting player's own units with no attacks left get the
                    // attack-finished mark for this skill.
                    if (_targetCards[i].IsPlayer == _actCard.IsPlayer && _targetCards[i].IsUnit && _targetCards[i].AttackableCount <= 0)
                    {
                        ret.Register(_targetCards[i].BattleCardView.ShowAttackFinished(_skill));
                    }
                }
                return ret;
            }

            /// <summary>
            /// 手札の対象を浮かせる.
            /// </summary>
            private VfxBase ShowInHandSelectFrames()
            {
                return InstantVfx.Create(() =>
                {
                    if (!_skill.SelectCompleteFlag)
                    {
                        for (int i = 0; i < _targetCards.Count; i++)
                        {
                            _targetCards[i].BattleCardView.ShowInHandFrameEffect(true);
                        }
                    }
                });
            }

            private VfxBase UpdateCostWithoutFixedUse()
            {
                return InstantVfx.Create(() =>
                {
                    for (int i = 0, count = _targetCards.Count; i < count; ++i)
                    {
                        BattleCardBase targetCard = _targetCards[i];
                        // Refreshes each target's cost display from its current Cost before the
                        // cards leave the hand.
                        targetCard.BattleCardView.UpdateCostWithoutFixedUse(targetCard.Cost);
                    }
                });
            }

            private VfxBase HideNonTargetCardAttackEffects()
            {
                ParallelVfxPlayer ret = ParallelVfxPlayer.Create();
                ret.Register(InstantVfx.Create(() =>
                {
                    if (!_skill.SelectCompleteFlag)
                    {
                        // Register is called on this player itself, not on ret, and only when this
                        // step plays.
                        Register(BattleManagerBase.GetIns().BattlePlayer.BattleView.HideCardAttackEffects(_targetCards));
                    }
                }));
                // In admin watch, the enemy side's attack effects are hidden as well.
                if (GameMgr.GetIns().IsAdminWatch)
                {
                    ret.Register(InstantVfx.Create(() =>
                    {
                        if (!_skill.SelectCompleteFlag)
                        {
                            Register(BattleManagerBase.GetIns().BattleEnemy.BattleView.HideCardAttackEffects(_targetCards));
                        }
                    }));
                }
                return ret;
            }

            /// <summary>
            /// フィールドにある場合は浮かしましょう.
            /// </summary>
            private void FloatUpAndDown()
            {
                if (_skill.SelectCompleteFlag) return;

                foreach (var card in _targetCards)
                {
                    // Class cards are left as they are and do not hover.
                    if (!card.IsClass)
                    {
                        var cardObject = card.BattleCardView.CardWrapObject;
                        var cardTransform = card.BattleCardView.Transform;

                        float floatLoopTime = UnityEngine.Random.Range(1f, 1.5f);

                        // いったん演出キャンセル
                        iTween.Stop(cardObject);

                        // 回転を戻しておきましょう(効く)
                        cardTransform.rotation = Quaternion.identity;
                        // Both the card and its wrap object are leveled, since either may carry a
                        // leftover rotation.
                        cardObject.transform.rotation = Quaternion.identity;

                        // A quick 0.2 s move to the hover depth, then an endless ping-pong of the
                        // same depth with a 1 to 1.5 s period.
                        iTween.MoveTo(cardObject,
                            iTween.Hash("z", -0.0390625f, "time", 0.2f, "easetype", iTween.EaseType.easeOutBack));
                        iTween.MoveAdd(
                            cardObject,
                            iTween.Hash(
                                "z", -0.0390625f,
                                "time", floatLoopTime,
                                "looptype", iTween.LoopType.pingPong,
                                "easetype", iTween.EaseType.easeInOutQuad));

                    }
                }

            }
        }
    }
}
