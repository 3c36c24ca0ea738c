/*
 * Supports AI reasoning about burial rites. It checks whether a planned play would bury a card
 * that is itself in the same play pattern. It also counts and lists units eligible for burial and
 * buries selected targets during simulation. Finally, it reports the size of either side's burial
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using Cute;

namespace Wizard {
	public static class AIBurialUtility {
		/// <summary>
		/// Returns true when a pattern card with a burial-rite skill and a BurialSelect tag would
		/// pick, as its burial target, a hand card that the same pattern plans to play.
		/// </summary>
		public static bool IsBurialTargetInHandList(AIVirtualField field, List<int> playPtn) {
			// 複数のターゲットを持っていた場合、重複して選択しないため
			List<BattleCardBase> collected = null;

			for(int i = 0; i < playPtn.Count; ++i) {
				var playPtnIndex = playPtn[i];
				var card = field.AllyHandCards[playPtnIndex];
				var skills = card.BaseCard.GetSelectTypeSkill(false, false, false, false);
				if(skills.IsNotNullOrEmpty() == false) {
					continue;
				}

				if(skills.Any(s => s.IsBurialRite) == false) {
					continue;
				}

				if(card.TagCollectionContainer.HasTag(AIPlayTagType.BurialSelect) == false) {
					continue;
				}

				var tag = card.TagCollectionContainer.GetTagCollection(AIPlayTagType.BurialSelect, true) as BurialSelectTagCollection;

				if(collected == null) {
					collected = new List<BattleCardBase>();
				}

				foreach(var skill in skills) {
					IEnumerable<BattleCardBase> selectable = GetBurialSelectableCards(skill, card.BaseCard);
					if(selectable.IsNotNullOrEmpty() == false) {
						continue;
					}

					if(collected.Count > 0) {
						selectable = AITargetSelectFilteringUtility.RemoveDuplicatedCards(selectable, collected);
					}

					if(selectable.IsNotNullOrEmpty() == false) {
						continue;
					}

					var target = AITargetSelectFilteringUtility.ExecuteTargetFilteringTag(card, selectable, field, playPtn);
					var skillTarget = tag.GetBurialSelectTarget(card, field, playPtn, target);

					if(skillTarget != null) {
						// A target whose hand index appears in playPtn means a card meant to be
						// played would be buried instead.
						if(playPtn.Contains(field.AllyHandCards.IndexOf(skillTarget))) {
							return true;
						}

						// Otherwise the target is remembered so later skills in the pattern
						// exclude it.
						collected.Add(skillTarget.BaseCard);
					}
				}
			}

			return false;
		}

		public static IEnumerable<BattleCardBase> GetBurialSelectableCards(SkillBase skill, BattleCardBase card) {
			// Non-burial-rite skills yield null, which the caller skips through its
			// IsNotNullOrEmpty check.
			if(skill.IsBurialRite == false) {
				return null;
			}

			return SkillPreprocessBurialRite.GetBurialRiteTarget(card.SelfBattlePlayer, card);
		}

		/// <summary>
		/// Counts units other than the burial owner; for candidates [owner unit, another unit, a
		/// non-unit] the result is 1.
		/// </summary>
		public static int GetBurialSelectableCount(List<AIVirtualCard> candidates, AIVirtualCard burialOwner) {
			var count = 0;
			for(int i = 0; i < candidates.Count; ++i) {
				var unit = candidates[i];
				if(unit.IsUnit == false || unit.IsSameCard(burialOwner))	{
					continue;
				}

				count++;
			}

			return count;
		}

		/// <summary>
		/// Uses the same filter as the count above but collects the cards; returns null when no
		/// candidate qualifies, because the list is only created on the first addition.
		/// </summary>
		public static List<AIVirtualCard> GetBurialSelectableCards(List<AIVirtualCard> candidates, AIVirtualCard burialOwner) {
			List<AIVirtualCard> Selectable = null;
			for(int i = 0; i < candidates.Count; ++i) {
				var unit = candidates[i];
				if(unit.IsUnit == false || unit.IsSameCard(burialOwner))	{
					continue;
				}

				Selectable = AIParamQuery.AddElementToList(unit, Selectable);
			}

			return Selectable;
		}

		public static void ExecuteBurialRite(AISituationInfo situation, AIVirtualCard owner, AIVirtualField field, bool isEvol) {
			var tagType = isEvol ? AIPlayTagType.EvoBurialSelect : AIPlayTagType.BurialSelect;

			var tag = owner.TagCollectionContainer.GetTagCollection(tagType, true) as BurialSelectTagCollection;
			// The tag's count caps how many cards are buried in total across all selected target
			// slots.
			var burialCount = tag.GetBurialCount(owner, field, situation, isEvol);

			// リストで選択される可能性がある場合、最大値分
			for(int i = 0; i < AISelectedTargetInfoSet.LENGTH; ++i) {
				var targetInfo = situation.SelectedTargets.Get(i);
				// Only slots of burial-rite type that actually hold targets are processed.
				if(targetInfo == null || targetInfo.Type != TargetSelectType.BurialRite || targetInfo.HasTarget == false) {
					continue;
				}

				var targets = targetInfo.Targets;
				for(int j = 0; j < targets.Count; ++j) {
					--burialCount;
					targets[j].BurialRite();
					// With a count of 2 and a slot of three targets, the first two are buried and
					// both loops stop.
					if(burialCount <= 0) {
						break;
					}
				}

				if(burialCount <= 0) {
					break;
				}
			}
		}

		/// <summary>
		/// Returns true as soon as any burial-rite target passes the filters, checked against the
		/// ally hand and the situation's actor.
		/// </summary>
		public static bool IsBurialRite(AISituationInfo situation, List<AIScriptTokenBase> filters, AIVirtualField field) {
			for(int i = 0; i < AISelectedTargetInfoSet.LENGTH; ++i) {
				var targetInfo = situation.SelectedTargets.Get(i);
				if(targetInfo == null || targetInfo.Type != TargetSelectType.BurialRite || targetInfo.HasTarget == false) {
					continue;
				}

				var targets = targetInfo.Targets;
				for(int j = 0; j < targets.Count; ++j) {
					var card = targets[j];
					var isMatch = AIFilteringUtility.CheckMatchTargetFiltering(card, field.AllyHandCards, filters, null, situation.Actor, situation);
					if(isMatch) {
						return true;
					}
				}
			}

			return false;
		}

		public static int GetBurialCount(AIScriptTokenArgType burialListType, AIVirtualField field) {
			// Any list type other than ALLY or OPPONENT yields 0.
			switch(burialListType) {
				case AIScriptTokenArgType.ALLY: {
					return field.CardListSet.AllyBurialCards.Count;
				}

				case AIScriptTokenArgType.OPPONENT: {
					return field.CardListSet.EnemyBurialCards.Count;
				}
			}

			return 0;
		}
	}
}
