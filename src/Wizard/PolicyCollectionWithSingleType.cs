namespace Wizard
{
    /// <summary>
    /// The policies of one AI policy type, in a collection of that type's own class.
    /// </summary>
    public class PolicyCollectionWithSingleType : PolicyCollectionWithTypeBase
    {
        private readonly AIPolicyType _type;

        public PolicyCollectionWithSingleType( AIPolicyType type, AIPolicyCollection collection )
        {
            _type = type;
            PolicyCollection = collection;
        }

        public override bool IsUnderManagement( AIPolicyType type )
        {
            return type == _type;
        }

        public override void AddPolicy( AIPolicyData policy )
        {
            PolicyCollection.AddPolicy( policy );
        }

        public override bool HasTag( AIPolicyType type )
        {
            return type == _type && PolicyCollection.HasPolicy;
        }

        /// <summary>
        /// Removes the policy; true when none of the type is left.
        /// </summary>
        public override bool RemovePolicyAndCheckIsNoLongerHoldThisType( AIPolicyData policy )
        {
            PolicyCollection.RemovePolicy( policy );
            return !PolicyCollection.HasPolicy;
        }
    }
}
