/*
 * Returns the recorded fixed cost of an in-hand card's choice-transform play, or -1 otherwise;
 * only ally cards are checked against the play pattern.
 */
using System.Collections.Generic;

namespace Wizard {
	public static class AIChoiceTransformUtility {
		public static int GetChoiceTransformCost(AIVirtualCard card, AIVirtualField field, List<int> playPtn) {
			if(card == null || card.ChoiceTransformCostList == null || card.IsInHand == false) {
				return -1;
			}

			var ptn = card.IsAlly ? playPtn : null;
			var cost = field.PlayPtnRecord.GetFixedCostWithCheckingPlayType(card, ptn, out var type);
			if(type != PlaySimulationType.ChoiceTransform) {
				return -1;
			}

			return cost;
		}
	}
}
