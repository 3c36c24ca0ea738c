/*
 * Keeps a policy collection to one AI policy type. Only policies of that type are added, and only
 * that type answers as managed. The tag holds only while the collection still has a policy.
 */
namespace Wizard
{
	/// <summary>
	/// The policies of one type, in the collection that reads that type.
	/// </summary>
	public class PolicyCollectionWithSingleType : PolicyCollectionWithTypeBase
	{
		public AIPolicyType PolicyType { get; private set; }

		public PolicyCollectionWithSingleType(AIPolicyType type, AIPolicyCollection collection)
		{
			PolicyType = type;
			PolicyCollection = collection;
		}

		public override bool IsUnderManagement(AIPolicyType type)
		{
			return type == PolicyType;
		}

		public override void AddPolicy(AIPolicyData policy)
		{
			if (policy != null && policy.PolicyType == PolicyType)
			{
				PolicyCollection.AddPolicy(policy);
			}
		}

		public override bool HasTag(AIPolicyType type)
		{
			return type == PolicyType && PolicyCollection.HasPolicy;
		}

		/// <summary>
		/// The policy is removed without checking its type; true means the collection has no policy
		/// left.
		/// </summary>
		public override bool RemovePolicyAndCheckIsNoLongerHoldThisType(AIPolicyData policy)
		{
			PolicyCollection.RemovePolicy(policy);
			return !PolicyCollection.HasPolicy;
		}
	}
}
