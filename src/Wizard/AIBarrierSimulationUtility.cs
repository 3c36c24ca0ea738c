/*
 * Applies simulated damage barriers, either damage clipping or damage cut, to virtual cards. The
 * barrier goes either onto each card's own barrier collection or into per-card removal-simulation
 * records. AddBarrierToAll and AddBarrierToTarget both funnel into AddBarrier.
 * AddRemoveBarrierInfoToTargets finds or creates one record per card, then delegates to
 * AddRemoveBarrierInfo. Barrier types other than the two switch cases change nothing.
 */
using System.Collections.Generic;

namespace Wizard {
	public static class AIBarrierSimulationUtility {
		/// <summary>
		/// Lists the same two barrier types that the switch statements below act on.
		/// </summary>
		public static AIScriptTokenArgType[] LegalBarrierType = {
			AIScriptTokenArgType.DAMAGE_CUT,
			AIScriptTokenArgType.DAMAGE_CLIP,
		};

		public static void AddBarrierToAll(List<AIVirtualCard> targets, AIScriptTokenArgType barrierType, int barrierValue) {
			for(int i = 0; i < targets.Count; ++i) {
				AddBarrier(targets[i], barrierType, barrierValue);
			}
		}

		/// <summary>
		/// Only cards that are both in the situation's chosen target and in candidates receive the
		/// barrier; a missing target or one without targets leaves everything unchanged.
		/// </summary>
		public static void AddBarrierToTarget(AISituationInfo situation, List<AIVirtualCard> candidates, AIScriptTokenArgType barrierType, int barrierValue, AIScriptTokenArgType whichTarget) {
			var target = situation.GetSituationTarget(whichTarget);
			if(target == null || target.HasTarget == false) {
				return;
			}

			var targets = target.Targets;
			for(int i = 0; i < targets.Count; ++i) {
				var card = targets[i];
				if(candidates.Contains(card) == false) {
					continue;
				}

				AddBarrier(card, barrierType, barrierValue);
			}
		}

		/// <summary>
		/// Without an explicit damageType the barrier covers all damage types.
		/// </summary>
		public static void AddBarrier(AIVirtualCard barrierTarget, AIScriptTokenArgType barrierType, int barrierValue, AIDamageType damageType = AIDamageType.All) {
			switch(barrierType) {
				case AIScriptTokenArgType.DAMAGE_CLIP : {
					barrierTarget.BarrierInfoCollection.AddDamageClippingInfo(barrierValue, damageType, 9999);
					break;
				}

				case AIScriptTokenArgType.DAMAGE_CUT : {
					barrierTarget.BarrierInfoCollection.AddDamageCutInfo(barrierValue, damageType);
					break;
				}
			}
		}

		public static void AddRemoveBarrierInfoToTargets(ref List<AIRemoveBarrierSimulationInfo> simBarrierList, List<AIVirtualCard> targets, AIVirtualCard tagOwner, List<int> playPtn, AIVirtualField field, AISituationInfo situation, AIScriptTokenArgType barrierType, int barrierValue) {
			for(int i = 0; i < targets.Count; ++i) {
				var card = targets[i];
				// Matching by IsSameCard keeps one record per card, so a card already in the list,
				// or repeated in targets, accumulates onto the same record; a null list means
				// every card gets a new record.
				var simBarrier = simBarrierList != null ? simBarrierList.Find((AIRemoveBarrierSimulationInfo info) => { return info.Owner.IsSameCard(card); }) : null;
				if(simBarrier == null) {
					simBarrier = new AIRemoveBarrierSimulationInfo(card);
					// The returned list is stored back into the ref parameter so the caller sees
					// the list that now holds the new record.
					simBarrierList = AIParamQuery.AddElementToList(simBarrier, simBarrierList);
				}

				AddRemoveBarrierInfo(ref simBarrier, tagOwner, playPtn, field, situation, barrierType, barrierValue);
			}
		}

		/// <summary>
		/// Records the barrier on the simulation record, always for all damage types; any other
		/// barrier type leaves the record unchanged.
		/// </summary>
		public static void AddRemoveBarrierInfo(ref AIRemoveBarrierSimulationInfo simBarrier, AIVirtualCard tagOwner, List<int> playPtn, AIVirtualField field, AISituationInfo situation, AIScriptTokenArgType barrierType, int barrierValue) {
			switch(barrierType) {
				case AIScriptTokenArgType.DAMAGE_CLIP : {
					simBarrier.AddDamageClippingInfo(barrierValue, 9999, AIDamageType.All);
					break;
				}

				case AIScriptTokenArgType.DAMAGE_CUT : {
					simBarrier.AddDamageCutAmount(barrierValue, AIDamageType.All);
					break;
				}
			}
		}
	}
}
