/*
 * Deals damage for the tag owner when a clash happens. ExecuteAllyClashDamage finds which card of
 * the situation is on the owner's side, then, for each tag whose condition and filters pass,
 * damages the other card.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// When an ally of the owner that passes the filters clashes, the card it clashes with takes
	/// damage.
	/// </summary>
	public class AllyClashDamageTagCollection : TagCollection
	{
		public AllyClashDamageTagCollection() { }

		private AllyClashDamageTagCollection(AllyClashDamageTagCollection param) : base(param) { }

		public override TagCollection Clone()
		{
			return new AllyClashDamageTagCollection(this);
		}

		public void ExecuteAllyClashDamage(AIVirtualCard tagOwner, List<int> playPtn, AISituationInfo situation)
		{
			if (!HasTag || tagOwner.IsDead || situation == null || situation.Actor == null || situation.ActionTarget == null)
			{
				return;
			}
			// The actor is chosen when it is on the owner's side. For example, an enemy attacking
			// the owner's follower makes the target the ally and the attacker the card to damage.
			AIVirtualCard ally = situation.Actor.IsAlly == tagOwner.IsAlly ? situation.Actor : situation.ActionTarget;
			AIVirtualCard other = ally == situation.Actor ? situation.ActionTarget : situation.Actor;
			// Stops when neither card is on the owner's side, and when the other card is dead or a
			// leader, so leaders never take this damage.
			if (ally.IsAlly != tagOwner.IsAlly || other.IsDead || other.IsLeader)
			{
				return;
			}
			AIVirtualField field = tagOwner.SelfField;
			for (int i = 0; i < TagList.Count; i++)
			{
				AIPlayTag tag = TagList[i];
				var argument = tag.ArgumentExpressions as AIAllyClashDamage;
				if (argument == null || !tag.CheckCondition(tagOwner, playPtn, field, situation))
				{
					continue;
				}
				// Filters test the ally card, not the damaged one. Every tag that passes deals its
				// own damage, so two passing tags hit the other card twice.
				if (AIFilteringUtility.CheckMatchTargetFiltering(ally, null, argument.Filters, playPtn, tagOwner, situation))
				{
					other.AddDamage(situation, argument.GetDamage(tagOwner, playPtn, situation), true);
				}
			}
		}
	}
}
