/*
 * Hooks skill-end handlers onto cards whose heal-attach tags choose targets at random, so that the
 * targets each such skill picks are appended to a caller-supplied list. One entry point walks the
 * virtual field's referable cards and enemy hand, consulting and updating an event record so a
 * card is hooked at most once for WHEN_HEAL. The other returns a delegate that walks both players'
 * class-and-in-play and hand lists, maps each battle card to its virtual card, and hooks it
 * without any record check. Both paths share AttachRandomSelectEvent for the actual hooking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard
{
	public static class AIAttachRandomSelectEvent
	{
		public static void AttachEventToRandomAttachTagHolders(AIVirtualField field, List<BattleCardBase> selectedTargetList, AIAttachedEventRecordCollection attachedEventRecordCollection, AIAttachedTagCollection attachedTagCollection)
		{
			AttachRandomSelectEventToCardList(field.CardListSet.AllReferableCards, field, selectedTargetList, attachedEventRecordCollection);
			// The enemy hand is wrapped in a new list because the helper only accepts a
			// List<AIVirtualCard>.
			AttachRandomSelectEventToCardList(new List<AIVirtualCard>(field.EnemyHandCards), field, selectedTargetList, attachedEventRecordCollection);
		}

		private static void AttachRandomSelectEventToCardList(List<AIVirtualCard> cardList, AIVirtualField field, List<BattleCardBase> selectedTargetList, AIAttachedEventRecordCollection attachedEventRecordCollection)
		{
			for (int i = 0; i < cardList.Count; i++)
			{
				AIVirtualCard card = cardList[i];
				HealTagCollection healTags = card.TagCollectionContainer.HealTags;
				// Already-registered cards are skipped; hooking them again would add a second
				// handler and append each chosen target twice.
				if (!attachedEventRecordCollection.IsRegisterdCard(card, AIScriptTokenArgType.WHEN_HEAL) && healTags != null && healTags.HasHealAttachTag)
				{
					for (int j = 0; j < healTags.HealAttachTagList.Count; j++)
					{
						AIHealAttachTag healAttachTag = healTags.HealAttachTagList[j].ArgumentExpressions as AIHealAttachTag;
						if (healAttachTag == null)
						{
							continue;
						}
						if (healAttachTag.SelectType == AIScriptTokenArgType.RANDOM_SELECT || healAttachTag.SelectType == AIScriptTokenArgType.RANDOM_MULTI_SELECT)
						{
							// The filter keeps skills whose OnWhenHealingSelfAndOtherStart has its
							// lowest bit set. If no skill matched, the card is left unregistered;
							// either way only the first random-select tag is acted on.
							if (!AttachRandomSelectEvent(card.BaseCard, selectedTargetList, AIScriptTokenArgType.WHEN_HEAL, (SkillBase skill) => (skill.OnWhenHealingSelfAndOtherStart & 1u) != 0))
							{
								break;
							}
							attachedEventRecordCollection.RegisterCard(card, AIScriptTokenArgType.WHEN_HEAL);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds the handler to every skill passing the filter and returns true if at least one did.
		/// Each time a hooked skill ends, its targets are appended to selectedTargetList.
		/// </summary>
		private static bool AttachRandomSelectEvent(BattleCardBase card, List<BattleCardBase> selectedTargetList, AIScriptTokenArgType timing, Func<SkillBase, bool> skillCheckFunc)
		{
			SkillCollectionBase skills = card.Skills;
			int count = skills.Count();
			bool result = false;
			for (int i = 0; i < count; i++)
			{
				SkillBase skillBase = skills.Get(i);
				if (skillCheckFunc(skillBase))
				{
					skillBase.OnSkillEnd += delegate (SkillBase skill, List<BattleCardBase> targets, SkillConditionCheckerOption option)
					{
						selectedTargetList.AddRange(targets);
						return NullVfx.GetInstance();
					};
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// The delegate captures field and the target list, and reads the pair's card lists only
		/// when invoked.
		/// </summary>
		public static Action<BattlePlayerPair> AttachEventToRandomAttachTagHolderForOprSim(AIVirtualField field, List<BattleCardBase> selectedSkillTargets)
		{
			return delegate (BattlePlayerPair pair)
			{
				AttachRandomSelectEventToCardListForOprSim(pair.Self.ClassAndInPlayCardList, field, selectedSkillTargets);
				AttachRandomSelectEventToCardListForOprSim(pair.Self.HandCardList, field, selectedSkillTargets);
				AttachRandomSelectEventToCardListForOprSim(pair.Opponent.ClassAndInPlayCardList, field, selectedSkillTargets);
				AttachRandomSelectEventToCardListForOprSim(pair.Opponent.HandCardList, field, selectedSkillTargets);
			};
		}

		private static void AttachRandomSelectEventToCardListForOprSim(List<BattleCardBase> cardList, AIVirtualField field, List<BattleCardBase> selectedSkillTargets)
		{
			if (cardList == null)
			{
				return;
			}
			for (int i = 0; i < cardList.Count; i++)
			{
				BattleCardBase battleCardBase = cardList[i];
				// Battle cards without a virtual counterpart are skipped.
				AIVirtualCard card = field.SearchVirtualCard(battleCardBase);
				if (card != null)
				{
					HealTagCollection healTags = card.TagCollectionContainer.HealTags;
					if (healTags != null && healTags.HasHealAttachTag)
					{
						for (int j = 0; j < healTags.HealAttachTagList.Count; j++)
						{
							AIHealAttachTag healAttachTag = healTags.HealAttachTagList[j].ArgumentExpressions as AIHealAttachTag;
							if (healAttachTag != null)
							{
								if (healAttachTag.SelectType == AIScriptTokenArgType.RANDOM_SELECT || healAttachTag.SelectType == AIScriptTokenArgType.RANDOM_MULTI_SELECT)
								{
									// No record is consulted and the result is ignored, so
									// invoking the delegate twice on the same cards attaches a
									// second handler to each matching skill.
									AttachRandomSelectEvent(battleCardBase, selectedSkillTargets, AIScriptTokenArgType.WHEN_HEAL, (SkillBase skill) => (skill.OnWhenHealingSelfAndOtherStart & 1u) != 0);
									break;
								}
							}
						}
					}
				}
			}
		}
	}
}
