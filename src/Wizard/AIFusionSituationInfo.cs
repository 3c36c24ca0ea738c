/*
 * Describes a possible fusion of an actor card with target cards. It holds a bonus and a priority,
 * which the two update methods recompute for a given play pattern.
 */
using System.Collections.Generic;

namespace Wizard
{
	public class AIFusionSituationInfo : AISituationInfo
	{
		public List<AIVirtualCard> Targets;

		public float Priority { get; private set; }

		public bool HasTargets
		{
			get
			{
				// A null target list and an empty one both count as having no targets.
				if (Targets != null)
				{
					return Targets.Count > 0;
				}
				return false;
			}
		}

		public float FusionBonus { get; private set; }

		public AIFusionSituationInfo(AIVirtualCard actor, List<AIVirtualCard> targets)
			: base(actor, null, null, AIOperationType.FUSION)
		{
			Targets = targets;
		}

		public void UpdateFusionBonus(List<int> playPtn)
		{
			FusionBonus = AIEvaluateTagExtension.GetFusionBonus(Actor, playPtn, this);
		}

		public void UpdatePriority(List<int> playPtn)
		{
			// If the lookup or the cast gives null, the next line throws, so this needs the
			// actor's fusion tag collection to be present as a FusionTagCollection.
			FusionTagCollection tagCollection = Actor.TagCollectionContainer.GetTagCollection(AIPlayTagType.Fusion, returnNullIfNotActive: true) as FusionTagCollection;
			Priority = tagCollection.GetPriority(Actor, Actor.SelfField, playPtn, this);
		}
	}
}
