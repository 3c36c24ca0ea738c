/*
 * Abstract wrapper that holds an AIPolicyCollection, plus a factory that maps each supported
 * AIPolicyType to its typed collection. Create builds the matching collection and wraps it in a
 * PolicyCollectionWithSingleType together with the type. Unsupported types return null, so callers
 * must check the result before using it.
 */
namespace Wizard
{
    public abstract class PolicyCollectionWithTypeBase
    {
        /// <summary>
        /// Only derived classes can assign this property.
        /// </summary>
        public AIPolicyCollection PolicyCollection { get; protected set; }

        protected PolicyCollectionWithTypeBase() { }

        public abstract bool IsUnderManagement( AIPolicyType type );
        public abstract void AddPolicy( AIPolicyData policy );
        public abstract bool HasTag( AIPolicyType type );
        public abstract bool RemovePolicyAndCheckIsNoLongerHoldThisType( AIPolicyData policy );
    }

    public static class PolicyCollectionWithTypeCreator
    {
        public static PolicyCollectionWithTypeBase Create( AIPolicyType type )
        {
            AIPolicyCollection collection = null;
            // Any AIPolicyType value without a case here reaches default and yields null instead
            // of a wrapper.
            switch ( type )
            {
            case AIPolicyType.AllyPlayBonus:
                collection = new AllyPlayBonusPolicyCollection();
                break;
            case AIPolicyType.AllyPlayBonusRate:
                collection = new AllyPlayBonusRatePolicyCollection();
                break;
            case AIPolicyType.DisableLethalCheck:
                collection = new DisableLethalCheckPolicyCollection();
                break;
            case AIPolicyType.EpValue:
                collection = new EpValuePolicyCollection();
                break;
            case AIPolicyType.ModUnitRate:
                collection = new ModUnitRatePolicyCollection();
                break;
            case AIPolicyType.UnitBonus:
                collection = new UnitBonusPolicyCollection();
                break;
            case AIPolicyType.PlayptnBonus:
                collection = new PlayptnBonusPolicyCollection();
                break;
            case AIPolicyType.BarrierBonus:
                collection = new BarrierBonusPolicyCollection();
                break;
            case AIPolicyType.PlayBreak:
                collection = new PlayBreakPolicyCollection();
                break;
            case AIPolicyType.EmoOnTurnEnd:
                collection = new EmoOnTurnEndPolicyCollection();
                break;
            case AIPolicyType.EmoOnTurnStart:
                collection = new EmoOnTurnStartPolicyCollection();
                break;
            case AIPolicyType.DelayTurnEndTime:
                collection = new AIDelayTurnEndTimePolicyCollection();
                break;
            case AIPolicyType.EmoOnLeaderDamaged:
                collection = new EmoOnLeaderDamagedPolicyCollection();
                break;
            default:
                return null;
            }

            // This line is reached only after a case has assigned collection, so the wrapper is
            // never given a null collection.
            var result = new PolicyCollectionWithSingleType( type, collection );
            return result;
        }
    }
}
