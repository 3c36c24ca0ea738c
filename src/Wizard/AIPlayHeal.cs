/*
 * Simulates a heal-on-play effect on a virtual field and judges whether a targeted heal is worth
 * delaying. The heal amount is the second-to-last parsed expression, and targets come from the
 * base class using the status-effective filtering in GetFilteredTargets. Execute heals every
 * target for ALL_SELECT, picks the single target with the largest capped gain for TARGET_SELECT,
 * and does nothing for RANDOM_SELECT. IsDelayHeal compares the best side-weighted immediate gain
 * against the best after-attack heal estimate for the field's best play pattern.
 */
namespace Wizard
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// 《場に出たとき:回復》クラス
    /// </summary>
    public class AIPlayHeal : AIFiltersAndSelectTypeArgument
    {
        /// <summary>
        /// 回復値
        /// </summary>
        public AIPolishConvertedExpression Heal { get; private set; }

        /// <summary>
        /// Target指定を飛ばした先頭Tokenインデックス、
        /// オーバーライドしなければ0を返す
        /// </summary>
        protected override int NON_FILTER_FIRST_OFFSET
        {
            get
            {
                return HEAL_ARG_OFFSET;
            }
        }

        /// <summary>
        /// The heal amount is the second expression from the end, and filter parsing stops at it.
        /// </summary>
        private readonly int HEAL_ARG_OFFSET = 2;

        public AIPlayHeal(string text)
            : base(text)
        {
        }

        /// <summary>
        /// 式解析場を作成
        /// </summary>
        protected override void InitExpressions(string text)
        {
            base.InitExpressions(text);

            Heal = _exprList[_exprList.Count - HEAL_ARG_OFFSET];
        }

        public override void Execute(AIVirtualCard tagOwner,
            AIVirtualField field, List<int> playPtn,
            AISituationInfo situation = null)
        {
            List<AIVirtualCard> targets = GetTargetsFromField(tagOwner, field, playPtn, situation);
            if (targets == null || targets.Count <= 0)
            {
                // ターゲット0体はスルー
                return;
            }

            // The evaluated heal is truncated to int once and reused for every target.
            int healValue = (int)Heal.EvalArg(tagOwner, playPtn, field, situation);
            switch (SelectType)
            {
                case AIScriptTokenArgType.ALL_SELECT:
                    {
                        AISkillSimulationUtility.HealAll(targets, field, healValue, playPtn, situation);
                        break;
                    }
                case AIScriptTokenArgType.TARGET_SELECT:
                    {
                        // Starting at 0 means a target with no missing life is never picked, so if
                        // every target is at full life no heal happens.
                        float maxHealValue = 0.0f;
                        AIVirtualCard healTarget = null;

                        for (int i = 0; i < targets.Count; i++)
                        {
                            // Cards flagged IsIndependent are never chosen as the heal target.
                            if (targets[i].IsIndependent)
                            {
                                continue;
                            }

                            //回復対象を選ぶ。マックスはgain値に丸め込んで考える（満タン近くはできるだけ排除したいので）
                            //追加で、先の方が倒しやすいのでヘイトが出る。
                            float gain = Mathf.Min(healValue, targets[i].MaxLife - targets[i].Life);
                            // Example: with heal 3 and targets missing 1 and 5 life, the gains are
                            // 1 then 3, so the second target replaces the first.
                            if (gain > maxHealValue)
                            {
                                maxHealValue = gain;
                                healTarget = targets[i];
                            }

                            //回復がhealValueを上回ったらそれ以上のことはないので
                            if (gain >= healValue)
                            {
                                break;
                            }
                        }

                        if (healTarget != null)
                        {
                            // The chosen target receives the full healValue, not the capped gain
                            // used for ranking.
                            AISkillSimulationUtility.HealSingle(healTarget, field, healValue, playPtn, situation);
                        }

                        break;
                    }
                case AIScriptTokenArgType.RANDOM_SELECT:
                    {
                        //即時回復は考慮しない
                        break;
                    }
            }
        }

        /// <summary>
        /// そのターン中にattackedを回復できるかどうか
        /// </summary>
        public bool IsDelayHeal(AIVirtualCard tagOwner, AIVirtualField field)
        {
            List<AIVirtualCard> targets = GetTargetsFromField(tagOwner, field, field.BestPlayPtn);
            if (targets != null && targets.Count > 0)
            {
                int healValue = (int)Heal.EvalArg(tagOwner, field.BestPlayPtn, field);

                if (SelectType == AIScriptTokenArgType.TARGET_SELECT)
                {
                    // Both trackers start at float.MinValue so that negative gains, such as
                    // healing an enemy, can still be picked.
                    float maxValue = float.MinValue;
                    AIVirtualCard healTarget = null;

                    float maxHealValue = float.MinValue;
                    AIVirtualCard healTarget2 = null;
                    for (int i = 0; i < targets.Count; i++)
                    {
                        AIVirtualCard target = targets[i];
                        // Dead cards are skipped for both comparisons.
                        if (target.IsDead)
                        {
                            continue;
                        }

                        //ゲインを陣営別に別ける
                        float gain = Mathf.Min(healValue, target.MaxLife - target.Life) * (target.IsAlly ? 1 : -1);
                        // Example: with heal 4, an ally missing 2 life gives +2 and an enemy
                        // missing 6 life gives -4, so the ally wins.
                        if (maxValue < gain)
                        {
                            maxValue = gain;
                            healTarget = target;
                        }

                        // The second ranking uses the after-attack heal estimate from
                        // AIHealSimulationUtility.
                        float health = AIHealSimulationUtility.CalcEvalHealAfterAttack(target, healValue);
                        if (maxHealValue < health)
                        {
                            maxHealValue = health;
                            healTarget2 = target;
                        }
                    }

                    // With no live target both maxima stay at float.MinValue, so they are reset to
                    // 0 and the result is false.
                    maxValue = healTarget == null ? 0.0f : maxValue;
                    maxHealValue = healTarget2 == null ? 0.0f : maxHealValue;

                    // True when the best after-attack estimate beats the best immediate
                    // side-weighted gain.
                    return maxHealValue > maxValue;
                }
            }
            // Any select type other than TARGET_SELECT, or having no targets, gives false.
            return false;
        }

        /// <summary>
        /// 合法なSelectTypeの生成。
        /// </summary>
        protected override void CreateLegalSelectTypes()
        {
            LegalSelecyTypes = new AIScriptTokenArgType[]
            {
                AIScriptTokenArgType.ALL_SELECT,
                AIScriptTokenArgType.RANDOM_SELECT,
                AIScriptTokenArgType.TARGET_SELECT
            };
        }

        public override List<AIVirtualCard> GetFilteredTargets(List<AIVirtualCard> candidates, AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation, bool isBlockDead = true)
        {
            return AIFilteringUtility.FilteringForStatusEffectiveAbility(candidates, tagOwner, Filters, playPtn, situation, false, isBlockDead);
        }
    }
}
