namespace Wizard
{
	/// <summary>
	/// An evolution the AI simulates.
	/// </summary>
	public class AIVirtualEvolutionInfo : AIVirtualActionInfo
	{
		public AIVirtualEvolutionInfo(AIVirtualCard sourceCard, AIVirtualActionInfo premise = null)
			: base(sourceCard, AIOperationType.EVOLVE, premise)
		{
		}

		public override System.UInt64 GetHash()
		{
			return base.GetHash() * 7477;
		}
	}
}
