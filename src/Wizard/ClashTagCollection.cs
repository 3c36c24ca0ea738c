/*
 * Holds clash-triggered skill tags for a card, and both runs them and answers questions the AI
 * asks while simulating attacks. AddTag sets flags for the destroy, damage and barrier types and
 * gathers buff tags into a separate list. The query methods use these flags to skip scanning when
 * a type is absent. Execute judges every condition against the field's best play pattern before
 * running any effect. Other methods estimate clash damage, apply barrier simulation, and add clash
 * buffs to attack evaluation.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class ClashTagCollection : TagCollection
    {
        /// <summary>
        /// Seven clash effect kinds, returned to the base class as MANAGED_TAG_TYPES.
        /// </summary>
        readonly AIPlayTagType[] _managedTagTypes = new AIPlayTagType[7]
        {
            AIPlayTagType.ClashDestroy,
            AIPlayTagType.ClashDamage,
            AIPlayTagType.ClashBarrier,
            AIPlayTagType.ClashBuff,
            AIPlayTagType.ClashSkill,
            AIPlayTagType.ClashRemoveSkill,
            AIPlayTagType.ClashHeal
        };
        #region fields
        /// <summary>
        /// ClashBuff tags, which are also kept in the base list; null until one is added, and again
        /// after Clear.
        /// </summary>
        List<AIPlayTag> _clashBuffTagList;
        #endregion fields



        #region 複数参照プロパティ
        protected override AIPlayTagType[] MANAGED_TAG_TYPES { get { return _managedTagTypes; } }

        /// <summary>
        /// Flags set by AddTag and reset only by Clear; they let the queries return early without
        /// scanning TagList.
        /// </summary>
        public bool HasClashDestroy { get; private set; }
        public bool HasClashDamage { get; private set; }
        public bool HasClashBarrier { get; private set; }

        /// <summary>
        /// Derived from the buff list, so it needs no separate reset.
        /// </summary>
        public bool HasClashBuff { get { return _clashBuffTagList != null && _clashBuffTagList.Count > 0; } }
        #endregion



        public ClashTagCollection()
        {
            HasClashDestroy = false;
            HasClashDamage = false;
            HasClashBarrier = false;
            _clashBuffTagList = null;
        }

        /// <summary>
        /// Copies the three flags and passes the buff list through CloneTagList; everything else
        /// goes to the base copy constructor.
        /// </summary>
        ClashTagCollection(ClashTagCollection param) : base(param)
        {
            HasClashDestroy = param.HasClashDestroy;
            HasClashDamage = param.HasClashDamage;
            HasClashBarrier = param.HasClashBarrier;
            _clashBuffTagList = AIPlayTagInitializingUtility.CloneTagList(param._clashBuffTagList);
        }

        public override TagCollection Clone()
        {
            return new ClashTagCollection(this);
        }

        public void Execute(AIVirtualCard tagOwner, AISituationInfo situation)
        {
            if (HasTag)
            {
                AIVirtualField field = tagOwner.SelfField;

                // All conditions are judged before any effect runs, so effects executed in this
                // call cannot change which tags fire.
                var passedIndexList = new List<int>();
                for (int i = 0; i < TagList.Count; i++)
                {
                    if (TagList[i].CheckCondition(tagOwner, field.BestPlayPtn, field, situation))
                    {
                        passedIndexList.Add(i);
                    }
                }

                if (passedIndexList.Count > 0)
                {
                    for (int i = 0; i < passedIndexList.Count; i++)
                    {
                        AIPlayTag tag = TagList[passedIndexList[i]];

                        // Filter-based tags receive a one-element trigger list that contains the
                        // owner itself.
                        if (tag.ArgumentExpressions is AITriggerAndTargetFiltersTagBase)
                        {
                            (tag.ArgumentExpressions as AITriggerAndTargetFiltersTagBase).Execute(tagOwner, field, field.BestPlayPtn, new List<AIVirtualCard>() { tagOwner }, situation, true);
                        }
                        else
                        {
                            tag.ArgumentExpressions.Execute(tagOwner, field, field.BestPlayPtn, situation);
                        }
                    }
                }
            }
        }

        public bool IsActiveClashDestroy(AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
        {
            // True when any ClashDestroy tag passes its condition on the owner's field; a dead
            // owner or one with no destroy tag returns false.
            if (tagOwner.IsDead || !HasClashDestroy) return false;

            for (int i = 0; i < TagList.Count; i++)
            {
                AIPlayTag tag = TagList[i];
                if (tag.Type == AIPlayTagType.ClashDestroy && tag.CheckCondition(tagOwner, playPtn, tagOwner.SelfField, situation))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsDamageKillOtherAllyAttacker(AIVirtualCard tagOwner, AISituationInfo situation, List<AIVirtualCard> restAttackers, AIVirtualField field)
        {
            // The scan runs only when a damage tag exists; barrier tags alone never enter it.
            // Conditions use the empty play pattern. Barrier tags update the barrier list, and
            // damage tags ask whether another attacker in restAttackers would die.
            if (HasClashDamage)
            {
                // Local reference to the field's barrier list, handed by ref to each passing
                // barrier tag.
                var simulateAttackBarrierList = field.AllAttackBarrierList;
                for (int i = 0; i < TagList.Count; i++)
                {
                    AIPlayTag tag = TagList[i];
                    if (tag.Type == AIPlayTagType.ClashDamage || tag.Type == AIPlayTagType.ClashBarrier)
                    {
                        if (tag.CheckCondition(tagOwner, EnemyAI.EmptyPlayPtn, field, situation))
                        {
                            if (tag.Type == AIPlayTagType.ClashDamage)
                            {
                                // The first damage tag that predicts a kill returns true, and the
                                // remaining tags are not visited.
                                if ((tag.ArgumentExpressions as AIClashDamage).WillOtherAttackerbeKilled(tagOwner, situation, restAttackers, field, field.BestPlayPtn)) return true;
                            }
                            else if (tag.Type == AIPlayTagType.ClashBarrier)
                            {
                                (tag.ArgumentExpressions as AIClashBarrier).ApplyToTargets(tagOwner, tagOwner, EnemyAI.EmptyPlayPtn, field, situation, ref simulateAttackBarrierList);
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the expectation of every ClashDamage tag without checking conditions, using the
        /// owner's own field and best play pattern; the result is 0 when no damage tag was added.
        /// </summary>
        public int GetClashDamageExpectation(AIVirtualCard tagOwner)
        {
            int retVal = 0;
            if (HasClashDamage)
            {
                for (int i = 0; i < TagList.Count; i++)
                {
                    AIPlayTag tag = TagList[i];
                    if (tag.Type == AIPlayTagType.ClashDamage)
                    {
                        AIClashDamage expression = tag.ArgumentExpressions as AIClashDamage;
                        AIVirtualField ownerField = tagOwner.SelfField;
                        ParamQuery query = ownerField.ParamQuery;
                        List<int> playPtn = ownerField.BestPlayPtn;
                        retVal += expression.GetClashDamageExpectation(tagOwner, ownerField, playPtn);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Forwards to every tag whose arguments are AIClashBarrier, with no flag or condition
        /// check here, and accumulates into simBarrier by ref.
        /// </summary>
        public void ApplyClashBarrierSimulationInfoToCertainTarget(AIVirtualCard tagOwner, AIVirtualCard triggerCard, AIVirtualCard barrierTarget, AISituationInfo situation, ref AIRemoveBarrierSimulationInfo simBarrier)
        {
            for (int i = 0; i < TagList.Count; i++)
            {
                AIClashBarrier expression = TagList[i].ArgumentExpressions as AIClashBarrier;
                if (expression != null)
                {
                    expression.ApplyToCertainTarget(tagOwner, triggerCard, barrierTarget, EnemyAI.EmptyPlayPtn, situation, ref simBarrier);
                }
            }
        }

        /// <summary>
        /// クラッシュバトル時のスキルは、攻守逆転になり得るので、それを評価
        /// </summary>
        public void GetBuffValueToSituationForInstantAttackEvaluation(AIVirtualCard owner, AIVirtualField field, List<int> playPtn, AISituationInfo situation, ref int attackerAtkBuff, ref int targetLifeBuff)
        {
            // Only attack actions are considered; with no buff tags, the ref totals stay
            // unchanged.
            if (!HasClashBuff || situation.ActionType != AIOperationType.ATTACK)
            {
                return;
            }

            for (int i = 0; i < _clashBuffTagList.Count; i++)
            {
                AIPlayTag tag = _clashBuffTagList[i];
                if (tag.CheckCondition(owner, playPtn, field, situation))
                {
                    AIClashBuff expression = tag.ArgumentExpressions as AIClashBuff;

                    // The same expression is asked separately for the buff it gives the attacker
                    // and the attack target. Only the attacker's attack buff and the target's life
                    // buff are added, so +2/+2 to both adds 2 to attackerAtkBuff and 2 to
                    // targetLifeBuff.
                    AISimulationBuffInfo attackerBuff = expression.GetBuffToTarget(owner, field, situation.Actor, playPtn, situation);
                    AISimulationBuffInfo targetBuff = expression.GetBuffToTarget(owner, field, situation.ActionTarget, playPtn, situation);

                    if (attackerBuff != null)
                    {
                        attackerAtkBuff += attackerBuff.TotalAttackBuff;
                    }
                    if (targetBuff != null)
                    {
                        targetLifeBuff += targetBuff.TotalLifeBuff;
                    }
                }
            }
        }

        /// <summary>
        /// Each type check is an independent if, so a tag sets only the one flag or list that
        /// matches its type.
        /// </summary>
        public override void AddTag(AIPlayTag tag)
        {
            base.AddTag(tag);

            if (tag.Type == AIPlayTagType.ClashDestroy)
            {
                HasClashDestroy = true;
            }
            if (tag.Type == AIPlayTagType.ClashDamage)
            {
                HasClashDamage = true;
            }
            if (tag.Type == AIPlayTagType.ClashBarrier)
            {
                HasClashBarrier = true;
            }
            if (tag.Type == AIPlayTagType.ClashBuff)
            {
                _clashBuffTagList = AIParamQuery.AddElementToList(tag, _clashBuffTagList);
            }
        }

        public override void Clear()
        {
            base.Clear();



            HasClashDestroy = false;
            HasClashDamage = false;
            HasClashBarrier = false;
            // HasClashBuff also serves as the null check before clearing.
            if (HasClashBuff)
            {
                _clashBuffTagList.Clear();
                _clashBuffTagList = null;
            }
        }
    }
}
