using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// What the owner does when a card is summoned: buffs, damage and other effects, and tags it
	/// gives the summoned card.
	/// </summary>
	public class SummonTagCollection : TagCollection
	{
		private readonly AIPlayTagType[] _managedTagTypes = new[]
		{
			AIPlayTagType.SummonBuff, AIPlayTagType.SummonEvo, AIPlayTagType.SummonRush, AIPlayTagType.SummonDamage,
			AIPlayTagType.SummonSkill, AIPlayTagType.SummonGiveTribe, AIPlayTagType.SummonBanish, AIPlayTagType.SummonRecoverPp,
			AIPlayTagType.SummonHeal, AIPlayTagType.SummonAttachTag,
		};

		protected override AIPlayTagType[] MANAGED_TAG_TYPES => _managedTagTypes;

		public bool HasSummonAttachTag
		{
			get { return HasTagOfType(AIPlayTagType.SummonAttachTag); }
		}

		public SummonTagCollection() { }

		private SummonTagCollection(SummonTagCollection param) : base(param) { }

		public override TagCollection Clone()
		{
			return new SummonTagCollection(this);
		}

		/// <summary>
		/// Runs the effects (not the attach tags) that hold for a summoned card.
		/// </summary>
		public void ExecuteWhenSummon(AIVirtualCard tagOwner, AIVirtualCard summonedCard, AIVirtualField field, List<int> playPtn, AISituationInfo situation)
		{
			if (tagOwner.IsDead)
			{
				return;
			}
			var summoned = new List<AIVirtualCard> { summonedCard };
			for (int i = 0; i < TagList.Count; i++)
			{
				AIPlayTag tag = TagList[i];
				if (tag.Type == AIPlayTagType.SummonAttachTag || !tag.CheckCondition(tagOwner, playPtn, field, situation))
				{
					continue;
				}
				var triggered = tag.ArgumentExpressions as AITriggerAndTargetFiltersTagBase;
				if (triggered != null)
				{
					triggered.Execute(tagOwner, field, playPtn, summoned, situation, true);
				}
				else
				{
					tag.ArgumentExpressions.Execute(tagOwner, field, playPtn, situation);
				}
			}
		}
	}
}
