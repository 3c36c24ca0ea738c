/*
 * Typed policy collections, each of which folds its held policies into one value for the AI. With
 * no policies held, each method returns a neutral value: 0 for bonuses, 1 for rates, false for
 * flags and -1 for emotes. Otherwise it walks PolicyList in order and tests each policy's
 * CheckCondition against a card, a play pattern and a field, and sometimes a situation. Bonus
 * collections add the values of passing policies, rate collections multiply them, flag collections
 * stop at the first policy that passes, and emote collections return the first non-negative id.
 */
using System.Collections.Generic;

namespace Wizard
{
//====================================================================================================
//全Policyに必要なコレクション
//====================================================================================================
    public class AllyPlayBonusPolicyCollection : AIPolicyCollection
    {
        public AllyPlayBonusPolicyCollection() : base() { }

        /// <summary>
        /// Sums the values of AllyPlayBonus-type policies that hold an AIOtherPlayBonus argument
        /// and pass both checks: the condition, tested on the ally class, and the target filters,
        /// tested on playCard. Arguments marked IsUseMin are not added to the sum. Instead they can
        /// replace currentUseMinValue, which the caller owns across calls and reads separately.
        /// </summary>
        public float GetAllyPlayBonus( AIVirtualCard playCard
                                     , List<int> playPtn
                                     , AISituationInfo situation
                                     , ref float currentUseMinValue
                                     )
        {
            if ( !HasPolicy ) { return 0f; }

            float bonusSum = 0f;

            // Conditions and values are taken from the ally class's point of view, not from the
            // played card's.
            AIVirtualField field = playCard.SelfField;
            AIVirtualCard allyClass = field.AllyClass;

            for ( int i = 0; i < PolicyList.Count; i++ )
            {
                AIPolicyData policy = PolicyList[i];
                // A policy must pass both the policy type check and the argument type check before
                // its condition is evaluated.
                if( policy.PolicyType == AIPolicyType.AllyPlayBonus )
                {
                    if ( policy.Argument is AIOtherPlayBonus )
                    {
                        if ( policy.CheckCondition( allyClass, playPtn, field, situation ) )
                        {
                            AIOtherPlayBonus arg = policy.Argument as AIOtherPlayBonus;
						    if( AIFilteringUtility.CheckMatchTargetFiltering( playCard, null, arg.Filters, playPtn, allyClass, situation ) )
						    {
                                if ( arg.IsUseMin )
                                {
                                    float value = arg.GetEvaluateValue( allyClass, playPtn, situation );
                                    // Example: if currentUseMinValue is 5 and value is 3, and
                                    // IsLargerThan(5, 3) holds, the minimum becomes 3 and bonusSum
                                    // does not change.
                                    if( EnemyAI.IsLargerThan( currentUseMinValue, value ) )
                                    {
                                        currentUseMinValue = value;
                                    }
                                }
                                else
                                {
                                    bonusSum += arg.GetEvaluateValue( allyClass, playPtn, situation );
                                }
						    }
                        }
                    }
                }
            }

            return bonusSum;
        }
    }


    public class AllyPlayBonusRatePolicyCollection : AIPolicyCollection
    {
        public AllyPlayBonusRatePolicyCollection() : base() { }

        /// <summary>
        /// Multiplies the rates of passing AIOtherPlayBonusRate policies, starting from 1. For
        /// example, rates 1.5 and 0.5 give 0.75, and one passing rate of 0 makes the result 0
        /// whatever the other rates are.
        /// </summary>
        public float GetAllyPlayBonusRate( AIVirtualCard playCard, List<int> playPtn, AISituationInfo situation )
        {
            if ( !HasPolicy ) { return 1f; }

            float bonusRateSum = 1f;

            AIVirtualField field = playCard.SelfField;
            AIVirtualCard allyClass = field.AllyClass;

            for ( int i = 0; i < PolicyList.Count; i++ )
            {
                AIPolicyData policy = PolicyList[i];
                if ( policy.Argument is AIOtherPlayBonusRate )
                {
                    if ( policy.CheckCondition( allyClass, playPtn, field, situation ) )
                    {
                        AIOtherPlayBonusRate arg = policy.Argument as AIOtherPlayBonusRate;

                        bonusRateSum *= arg.GetBonusRate( allyClass, playCard, playPtn, situation );
                    }
                }
            }

            return bonusRateSum;
        }
    }


    public class BarrierBonusPolicyCollection : AIPolicyCollection
    {
		public BarrierBonusPolicyCollection() : base() { }

		/// <summary>
		/// Null or dead cards give 0. Otherwise the method sums EvalArg over passing policies, all
		/// evaluated against the field's best play pattern, and then scales the sum by the card's
		/// barrier count. For example, policies giving 2 and 3 on a card with 2 barriers yield 10,
		/// and a card with no barriers yields 0.
		/// </summary>
		public float GetBarrierBonus( AIVirtualCard card )
		{
			if ( card == null || card.IsDead || !HasPolicy ) { return 0f; }

			float barrierBonus = 0f;

			AIVirtualField field = card.SelfField;
			List<int> playPtn = field.BestPlayPtn;

			for ( int i = 0; i < PolicyList.Count; i++ )
			{
                var policy = PolicyList[i];
				if ( policy.CheckCondition( card, playPtn, field ) )
				{
					barrierBonus += policy.EvalArg( card, playPtn, field );
				}
			}

			barrierBonus *= card.BarrierInfoCollection.BarrierCount;
			return barrierBonus;
		}
    }
    public class DisableLethalCheckPolicyCollection : AIPolicyCollection
    {
        public DisableLethalCheckPolicyCollection() : base() { }

        /// <summary>
        /// Returns true as soon as any policy's condition passes for the ally class; no argument is
        /// evaluated.
        /// </summary>
        public bool IsDisableLethalCheck( AIVirtualField field, List<int> playPtn, AISituationInfo situation )
        {
            if ( !HasPolicy ) { return false; }

            AIVirtualCard allyClass = field.AllyClass;
            for ( int i = 0; i < PolicyList.Count; i++ )
            {
                AIPolicyData policy = PolicyList[i];

                if ( policy.CheckCondition( allyClass, playPtn, field, situation ) )
                {
                    return true;
                }
            }

            return false;
        }
    }
    public class EmoOnLeaderDamagedPolicyCollection : AIPolicyCollection
    {
        public EmoOnLeaderDamagedPolicyCollection() : base() { }

        /// <summary>
        /// Returns the first non-negative emote id from passing policies, evaluated with an empty
        /// play pattern. EvalArg's float is truncated to int. A passing policy that yields a
        /// negative id is skipped, so later policies still get a chance.
        /// </summary>
        public int GetEmoOnLeaderDamaged( AIVirtualField field )
        {
            if ( !HasPolicy ) { return -1; }

            AIVirtualCard allyClass = field.AllyClass;
            List<int> playPtn = EnemyAI.EmptyPlayPtn;

            for ( int i = 0; i < PolicyList.Count; i++ )
            {
                AIPolicyData policy = PolicyList[i];
                if ( policy.CheckCondition( allyClass, playPtn, field ) )
                {
                    int emoteId = ( int )policy.EvalArg( allyClass, playPtn, field );

                    if ( emoteId >= 0 )
                    {
                        return emoteId;
                    }
                }
            }

            return -1;
        }
    }
    public class EmoOnTurnEndPolicyCollection : AIPolicyCollection
    {
        public EmoOnTurnEndPolicyCollection() : base() { }

        /// <summary>
        /// The argument decides from isAllyTurn which id to give. A negative result falls through
        /// to the next policy, and -1 is returned if none gives an id.
        /// </summary>
        public int GetEmoOnTurnEnd( AIVirtualField field, bool isAllyTurn )
        {
            if ( HasPolicy )
            {
                AIVirtualCard allyClass = field.AllyClass;
                List<int> playPtn = EnemyAI.EmptyPlayPtn;

                for ( int i = 0; i < PolicyList.Count; i++ )
                {
                    AIPolicyData policy = PolicyList[i];
                    if ( policy.CheckCondition( allyClass, playPtn, field ) )
                    {
                        AIEmoteOnTurnEnd emoteTurnEndArg = policy.Argument as AIEmoteOnTurnEnd;

                        int emoteId = emoteTurnEndArg.GetEmoteIdIfSideIsCorrect( isAllyTurn );

                        if ( emoteId >= 0 )
                        {
                            return emoteId;
                        }
                    }
                }
            }
            return -1;
        }
    }
    public class EmoOnTurnStartPolicyCollection : AIPolicyCollection
    {
        public EmoOnTurnStartPolicyCollection() : base() { }

        /// <summary>
        /// Uses the same first non-negative id rule as the leader-damaged emote, here evaluated at
        /// turn start.
        /// </summary>
        public int GetEmoOnTurnStart( AIVirtualField field )
        {
            if ( !HasPolicy ) { return -1; }

            AIVirtualCard allyClass = field.AllyClass;
            List<int> playPtn = EnemyAI.EmptyPlayPtn;

            for ( int i = 0; i < PolicyList.Count; i++ )
            {
                AIPolicyData policy = PolicyList[i];
                if ( policy.CheckCondition( allyClass, playPtn, field ) )
                {
                    int emoteId = ( int )policy.EvalArg( allyClass, playPtn, field );

                    if( emoteId >= 0 )
                    {
                        return emoteId;
                    }
                }
            }

            return -1;
        }
    }
    public class EpValuePolicyCollection : AIPolicyCollection
    {
        public EpValuePolicyCollection() : base() { }

        /// <summary>
        /// Conditions and values are evaluated for situation.Actor on its own field, and the values
        /// of passing policies are summed.
        /// </summary>
        public float GetEpValue( AISituationInfo situation, List<int> playPtn )
        {
            if ( !HasPolicy ) { return 0f; }

            float sumValue = 0f;

            AIVirtualCard actor = situation.Actor;
            AIVirtualField field = actor.SelfField;

            for ( int i = 0; i < PolicyList.Count; i++ )
            {
                AIPolicyData policy = PolicyList[i];
                if ( policy.CheckCondition( actor, playPtn, field, situation ) )
                {
                    sumValue += policy.EvalArg( actor, playPtn, field, situation );
                }
            }

            return sumValue;
        }
    }
    public class ModUnitRatePolicyCollection : AIPolicyCollection
    {
        public ModUnitRatePolicyCollection() : base() { }

        /// <summary>
        /// Multiplies the EvalArg values of passing policies, starting at 1. If no policy passes
        /// the rate stays 1, and values 2 and 0.5 give 1.
        /// </summary>
        public float GetUnitRate( AIVirtualCard card, AIVirtualField field, List<int> playPtn )
        {
            if ( !HasPolicy ) { return 1f; }

            float productValue = 1f;
            for ( int i = 0; i < PolicyList.Count; i++ )
            {
                AIPolicyData policy = PolicyList[i];
                if ( policy.CheckCondition( card, playPtn, field ) )
                {
                    productValue *= policy.EvalArg( card, playPtn, field );
                }
            }

            return productValue;
        }
    }
    public class PlayBreakPolicyCollection : AIPolicyCollection
    {
        public PlayBreakPolicyCollection() : base() { }

        public bool IsPlayBreak( AIVirtualCard card, List<int> playPtn, AISituationInfo situation )
        {
            if ( !HasPolicy ) { return false; }

            // A card that is not in hand never breaks play, whatever the policies say.
            if( !card.IsInHand )
            {
                return false;
            }
            AIVirtualField field = card.SelfField;
            for ( int i = 0; i < PolicyList.Count; i++ )
            {
                AIPolicyData policy = PolicyList[i];
                if ( policy.CheckCondition( card, playPtn, field, situation ) )
                {
                    // A passing condition is not enough on its own: the AIPlayBreak argument must
                    // also confirm the break.
                    var argument = policy.Argument as AIPlayBreak;
                    if( argument.IsPlayBreak( card, field, playPtn, situation ) )
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
    public class PlayptnBonusPolicyCollection : AIPolicyCollection
    {
        public PlayptnBonusPolicyCollection() : base() { }

        /// <summary>
        /// Sums the values of passing policies, each evaluated for the ally class with the given
        /// play pattern.
        /// </summary>
        public float GetPlayptnBonus( AIVirtualField field, List<int> playPtn )
        {
            if ( !HasPolicy ) { return 0f; }

            float sumValue = 0f;

            AIVirtualCard allyClass = field.AllyClass;
            for ( int i = 0; i < PolicyList.Count; i++ )
            {
                AIPolicyData policy = PolicyList[i];
                if ( policy.CheckCondition( allyClass, playPtn, field ) )
                {
                    sumValue += policy.EvalArg( allyClass, playPtn, field);
                }
            }

            return sumValue;
        }
    }
    public class UnitBonusPolicyCollection : AIPolicyCollection
    {
        public UnitBonusPolicyCollection() : base() { }

        /// <summary>
        /// Sums the values of passing policies for the given card. The field is passed in rather
        /// than read from the card.
        /// </summary>
        public float GetUnitBonus( AIVirtualCard card, AIVirtualField field, List<int> playPtn )
        {
            if ( !HasPolicy ) { return 0f; }

            float sumValue = 0f;
            for ( int i = 0; i < PolicyList.Count; i++ )
            {
                AIPolicyData policy = PolicyList[i];
                if ( policy.CheckCondition( card, playPtn, field ) )
                {
                    sumValue += policy.EvalArg( card, playPtn, field );
                }
            }

            return sumValue;
        }
    }
}
