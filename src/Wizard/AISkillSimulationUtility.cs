/*
 * Applies skill effects to cards on a simulated field, then runs the follow-up work each effect
 * causes. Buffs fire the buff tags of the class and in-play cards once per batch. Damage runs the
 * owner's DamageEvo tags, then destroyed-card tags and survived skills. Heals record counts and
 * run attach tags card by card. Buffs, damage and heals skip dead targets and finish by calling
 * ExecuteTagsWhenCardDestroyed on the field.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Effects of skills as the AI simulates them on a virtual field: buffs, damage, healing,
	/// abilities, evolution by skill and countdowns.
	/// </summary>
	public static class AISkillSimulationUtility
	{
		public static void BuffSingle(AIVirtualCard target, AIVirtualField field, int attack, int life, bool isTemporary, List<int> playPtn, AISituationInfo situation)
		{
			// A null or dead target, or a change of zero, does nothing, so no triggers fire.
			if (target == null || target.IsDead || (attack == 0 && life == 0))
			{
				return;
			}
			target.Buff(attack, life, isTemporary);
			ExecuteBuffTriggers(new List<AIVirtualCard> { target }, field, playPtn, situation);
			field.ExecuteTagsWhenCardDestroyed();
		}

		public static void BuffAll(List<AIVirtualCard> targets, AIVirtualField field, int attack, int life, bool isTemporary, List<int> playPtn, AISituationInfo situation)
		{
			if (targets == null || (attack == 0 && life == 0))
			{
				return;
			}
			// Dead cards are neither buffed nor passed to the triggers, and the triggers run once
			// for the whole batch rather than once per card.
			var buffed = new List<AIVirtualCard>();
			for (int i = 0; i < targets.Count; i++)
			{
				if (!targets[i].IsDead)
				{
					targets[i].Buff(attack, life, isTemporary);
					buffed.Add(targets[i]);
				}
			}
			ExecuteBuffTriggers(buffed, field, playPtn, situation);
			field.ExecuteTagsWhenCardDestroyed();
		}

		/// <summary>
		/// The tags that fire when cards are buffed.
		/// </summary>
		private static void ExecuteBuffTriggers(List<AIVirtualCard> buffed, AIVirtualField field, List<int> playPtn, AISituationInfo situation)
		{
			if (buffed.Count == 0)
			{
				return;
			}
			// The holders are copied first so that triggers which change the field's card lists
			// cannot shift this loop. Each holder is checked for death when its turn comes, so one
			// killed by an earlier trigger is skipped.
			List<AIVirtualCard> holders = new List<AIVirtualCard>(field.CardListSet.BothClassAndInplayCards);
			for (int i = 0; i < holders.Count; i++)
			{
				var buffTags = holders[i].TagCollectionContainer.GetTagCollection(AIPlayTagType.BuffDamage, true) as BuffTriggerTagCollection;
				if (buffTags != null && !holders[i].IsDead)
				{
					buffTags.Execute(holders[i], buffed, playPtn, situation);
				}
			}
		}

		public static void DamageAll(List<AIVirtualCard> targets, AIVirtualCard owner, AIVirtualField field, int damage, AISituationInfo situation)
		{
			if (targets == null || damage <= 0)
			{
				return;
			}
			var damaged = new List<AIVirtualCard>();
			for (int i = 0; i < targets.Count; i++)
			{
				// Only cards for which AddDamage returns more than 0 go on to the DamageEvo tags.
				if (!targets[i].IsDead && targets[i].AddDamage(situation, damage, true) > 0)
				{
					damaged.Add(targets[i]);
				}
			}
			AfterDamage(damaged, owner, field, situation);
		}

		/// <summary>
		/// Damage to one of the targets at random; the simulation takes the one the owner would
		/// least like to hit (the opponent's card with the most life, or its own with the least).
		/// </summary>
		public static void DamageRandom(List<AIVirtualCard> targets, AIVirtualCard owner, AIVirtualField field, int damage, AISituationInfo situation)
		{
			AIVirtualCard target = SelectRandomStandIn(targets, owner);
			if (target == null)
			{
				return;
			}
			DamageAll(new List<AIVirtualCard> { target }, owner, field, damage, situation);
		}

		/// <summary>
		/// Trace: for an ally owner and opponent cards with life 3, 5 and 2, it picks the 5; for
		/// its own cards with the same lives, it picks the 2. Ties keep the earlier card, dead
		/// cards are skipped, and a null owner treats every card as its own.
		/// </summary>
		public static AIVirtualCard SelectRandomStandIn(List<AIVirtualCard> targets, AIVirtualCard owner)
		{
			AIVirtualCard chosen = null;
			for (int i = 0; targets != null && i < targets.Count; i++)
			{
				AIVirtualCard card = targets[i];
				if (card.IsDead)
				{
					continue;
				}
				bool isOpposing = owner != null && card.IsAlly != owner.IsAlly;
				if (chosen == null || (isOpposing ? card.Life > chosen.Life : card.Life < chosen.Life))
				{
					chosen = card;
				}
			}
			return chosen;
		}

		private static void AfterDamage(List<AIVirtualCard> damaged, AIVirtualCard owner, AIVirtualField field, AISituationInfo situation)
		{
			if (damaged.Count == 0)
			{
				return;
			}
			if (owner != null)
			{
				var damageEvo = owner.TagCollectionContainer.GetTagCollection(AIPlayTagType.DamageEvo, true) as DamageEvoTagCollection;
				if (damageEvo != null)
				{
					// The DamageEvo tags and the survived skills use field.BestPlayPtn, because
					// the damage methods take no play pattern.
					damageEvo.Execute(owner, damaged, field.BestPlayPtn, situation);
				}
			}
			field.ExecuteTagsWhenCardDestroyed();
			field.ApplySurvivedSkillsAll(situation, field.BestPlayPtn);
		}

		public static void HealSingle(AIVirtualCard target, AIVirtualField field, int amount, List<int> playPtn, AISituationInfo situation)
		{
			HealAll(new List<AIVirtualCard> { target }, field, amount, playPtn, situation);
		}

		/// <summary>
		/// Heals the targets; every card healed is counted and sets off the heal tags of the cards
		/// in play.
		/// </summary>
		public static void HealAll(List<AIVirtualCard> targets, AIVirtualField field, int amount, List<int> playPtn, AISituationInfo situation)
		{
			if (targets == null || amount <= 0)
			{
				return;
			}
			for (int i = 0; i < targets.Count; i++)
			{
				AIVirtualCard card = targets[i];
				// Cards for which Heal returns 0 are neither counted nor passed to attach tags.
				if (card == null || card.IsDead || card.Heal(amount) <= 0)
				{
					continue;
				}
				// The heal is recorded under the turn of the healed card's own side: the AI's
				// TurnCount for an ally, the opponent's Turn otherwise, and 0 when there is no AI.
				int turn = field.AI != null ? (card.IsAlly ? field.AI.TurnCount : field.AI.OPPONENT.Turn) : 0;
				field.HealRecorderCollection.AppendHealCount(turn, card, card.IsAlly);
				field.SkillActivateCountRecorder.IncrementHeal(card, playPtn, situation);
				AIAttachTagExecutingInformation info = AIAttachSkillUtility.GetHealAttachTagExecutingInfo(card, field, playPtn, situation);
				if (info != null)
				{
					// The attach tag runs with just this card as its list, so it fires once per
					// healed card.
					AIAttachSkillUtility.ExecuteAttachTagOnField(info, field, null, null, new List<AIVirtualCard> { card });
				}
			}
			field.ExecuteTagsWhenCardDestroyed();
		}

		public static void GiveSkill(AIVirtualCard target, AIVirtualField field, AIScriptTokenArgType skill)
		{
			if (target != null && !target.IsDead)
			{
				target.GiveSkill(skill);
				field.CardListSet.MarkDirty();
			}
		}

		/// <summary>
		/// Evolves the targets without evolution points: all of them, or for a single pick the one
		/// in the situation (else the first).
		/// </summary>
		public static void AutoEvolution(AIVirtualField field, List<AIVirtualCard> targets, List<int> playPtn, AISituationInfo situation, AIScriptTokenArgType selectType)
		{
			if (targets == null || targets.Count == 0)
			{
				return;
			}
			var evolving = new List<AIVirtualCard>();
			if (selectType == AIScriptTokenArgType.ALL_SELECT)
			{
				evolving.AddRange(targets);
			}
			else
			{
				AISelectedTargetInfo chosen = situation != null ? situation.GetSituationTarget(selectType) : null;
				// A single pick uses the situation's chosen card only if it is one of the
				// candidates; otherwise, or with no situation, the first candidate evolves. With
				// candidates A and B, a chosen B evolves B, while a chosen C evolves A.
				AIVirtualCard target = chosen != null && chosen.HasTarget && targets.Contains(chosen.Targets[0]) ? chosen.Targets[0] : targets[0];
				evolving.Add(target);
			}
			for (int i = 0; i < evolving.Count; i++)
			{
				field.EvolveBySkill(evolving[i], situation);
			}
		}

		public static void SubtractCountdownAll(List<AIVirtualCard> targets, int count, AISituationInfo situation)
		{
			// A null list does nothing, since the loop condition checks it.
			for (int i = 0; targets != null && i < targets.Count; i++)
			{
				targets[i].ChantCountDown(situation, count);
			}
		}

		public static void SubtractCountdownTarget(AISituationInfo situation, List<AIVirtualCard> candidates, AIScriptTokenArgType selectType, int count)
		{
			AISelectedTargetInfo chosen = situation != null ? situation.GetSituationTarget(selectType) : null;
			if (chosen == null || !chosen.HasTarget)
			{
				return;
			}
			for (int i = 0; i < chosen.Targets.Count; i++)
			{
				// Only chosen cards that are also candidates count down. Membership here uses
				// List.Contains, not IsSameCard.
				if (candidates.Contains(chosen.Targets[i]))
				{
					chosen.Targets[i].ChantCountDown(situation, count);
				}
			}
		}
	}
}
