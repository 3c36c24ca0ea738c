namespace Wizard
{
	/// <summary>
	/// The tags of a card in the opponent's hand: only those that tell what the card is worth in
	/// hand or what it costs.
	/// </summary>
	public class AIEnemyHandTagCollectionContainer : AITagCollectionContainer
	{
		public AIEnemyHandTagCollectionContainer()
		{
		}

		public AIEnemyHandTagCollectionContainer(AITagCollectionContainer original, AIVirtualCard owner)
			: base(original, owner)
		{
		}

		protected override bool IsAcceptedTag(AIPlayTagType type)
		{
			switch (type)
			{
			case AIPlayTagType.HandBonus:
			case AIPlayTagType.HandPlus:
			case AIPlayTagType.CostBonus:
			case AIPlayTagType.Priority:
			case AIPlayTagType.Accelerate:
			case AIPlayTagType.Enhance:
			case AIPlayTagType.Crystalize:
			case AIPlayTagType.ChoiceTransform:
			case AIPlayTagType.Fusion:
			case AIPlayTagType.FusionBonus:
				return true;
			default:
				return false;
			}
		}
	}
}
