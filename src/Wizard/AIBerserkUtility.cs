/*
 * Decides whether one side counts as berserk for AI simulation. This holds if that side's class
 * life, minus the life penalties of the ally cards in the play pattern, meets the half-life
 * condition. It also holds if any force-berserk tag holder on that side reports true.
 */
using System.Collections.Generic;

namespace Wizard {
	public static class AIBerserkUtility {
		public static bool IsToBeBerserk(AIVirtualField field, List<int> playPtn, AISituationInfo situation, bool isAlly) {
			var damage = 0;
			// Penalties are counted only for the ally side and only when a pattern is given;
			// playPtn holds indices into AllyHandCards.
			if(isAlly && playPtn != null) {
				for(int i = 0; i < playPtn.Count; ++i) {
					var index = playPtn[i];
					var card = field.AllyHandCards[index].BaseCard;
					damage += AIPlayOnSkillUtility.GetLifePenaltyOnPlay(card, field.AI);
				}
			}

			if(SkillConditionHalfLife.IsHalfLife((isAlly ? field.AllyClass : field.EnemyClass).Life - damage) || IsForceBerserk(field, playPtn, situation, isAlly)) {
				return true;
			}
			return false;
		}

		public static bool IsForceBerserk(AIVirtualField field, List<int> playPtn, AISituationInfo situation, bool isAlly) {
			var handCases = field.CardListSet.ForceBerserkTagHolders;
			if(handCases == null || handCases.Count <= 0) {
				return false;
			}

			for(int i = 0; i < handCases.Count; ++i) {
				var handCase = handCases[i];
				var tag = handCase.TagCollectionContainer.GetTagCollection(AIPlayTagType.ForceBerserk, true) as ForceBerserkTagCollection;

				// A holder counts only if it is on the requested side, and the first match ends
				// the search.
				if(handCase.IsAlly == isAlly && tag.IsForceBerserk(handCase, playPtn, situation)) {
					return true;
				}
			}

			return false;
		}
	}
}
