/*
 * Decides whether cards pass tag filters, with every filter in a list required to hold. IsMatch
 * handles each token by kind. A calculation token re-enters IsMatch for each of its variables. ID
 * tokens compare card ids, and other non-keyword tokens pass when their value is positive. Keyword
 * tokens are resolved in IsMatchArgument, relative to the owner's side and the current situation.
 * MultipleFiltering applies the filters to a list and uses that whole list as the reference set
 * for minimum and maximum keywords. The FilteringFor methods then drop cards of the wrong kind.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Tells whether cards pass the filters of tags: every filter must hold, keywords are read from
	/// the tag owner's side, a leading '!' turns a filter round, and filters joined by AND/OR are
	/// read together.
	/// </summary>
	public static class AIFilteringUtility
	{
		/// <summary>
		/// Whether the card passes every filter. The reference cards are those minimum and maximum
		/// keywords compare with.
		/// </summary>
		public static bool CheckMatchTargetFiltering(AIVirtualCard card, List<AIVirtualCard> referenceCards, List<AIScriptTokenBase> filters, List<int> playPtn, AIVirtualCard owner, AISituationInfo situation = null)
		{
			// A null card never matches. Null or empty filters match any other card.
			if (card == null)
			{
				return false;
			}
			if (filters == null)
			{
				return true;
			}
			// The check stops at the first filter that fails.
			for (int i = 0; i < filters.Count; i++)
			{
				if (!IsMatch(card, referenceCards, filters[i], playPtn, owner, situation))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The candidates that pass every filter (living ones only, with isBlockDead).
		/// </summary>
		public static List<T> MultipleFiltering<T>(List<T> candidates, List<AIScriptTokenBase> filters, AIVirtualCard owner, List<int> playPtn, AISituationInfo situation = null, bool isBlockDead = true) where T : AIVirtualCard
		{
			var result = new List<T>();
			if (candidates == null)
			{
				return result;
			}
			// The reference set for MIN_ and MAX_ keywords is the whole candidate list, dead cards
			// included; IsExtreme skips the dead ones itself.
			List<AIVirtualCard> reference = candidates.ConvertAll(c => (AIVirtualCard)c);
			for (int i = 0; i < candidates.Count; i++)
			{
				T card = candidates[i];
				// Dead cards are skipped only when isBlockDead is set; null entries are always
				// skipped.
				if (card == null || (isBlockDead && card.IsDead))
				{
					continue;
				}
				if (CheckMatchTargetFiltering(card, reference, filters, playPtn, owner, situation))
				{
					result.Add(card);
				}
			}
			return result;
		}

		/// <summary>
		/// The candidates an effect on stats can reach: those passing the filters, leaders and
		/// followers only, and no card the owner's side cannot touch.
		/// </summary>
		public static List<AIVirtualCard> FilteringForStatusEffectiveAbility(List<AIVirtualCard> candidates, AIVirtualCard owner, List<AIScriptTokenBase> filters, List<int> playPtn, AISituationInfo situation, bool isAttackBuff, bool isBlockDead = true)
		{
			List<AIVirtualCard> result = MultipleFiltering(candidates, filters, owner, playPtn, situation, isBlockDead);
			// Amulets and spells are dropped, and so are independent cards of the other side when
			// there is an owner. Leaders are dropped when the effect is an attack buff.
			result.RemoveAll(c => c.IsAmulet || c.IsSpell || (owner != null && c.IsIndependent && c.IsAlly != owner.IsAlly) || (isAttackBuff && c.IsLeader));
			return result;
		}

		public static List<AIVirtualCard> FilteringForFollowerOnly(List<AIVirtualCard> candidates, AIVirtualCard owner, List<AIScriptTokenBase> filters, List<int> playPtn, AISituationInfo situation, bool isBlockDead = true)
		{
			List<AIVirtualCard> result = MultipleFiltering(candidates, filters, owner, playPtn, situation, isBlockDead);
			// Follower status comes from IsFollower with the play pattern, so it can depend on
			// which cards the pattern plays.
			result.RemoveAll(c => !c.IsFollower(playPtn));
			return result;
		}

		public static List<AIVirtualCard> FilteringForCountdownAmuletOnly(List<AIVirtualCard> candidates, AIVirtualCard owner, List<AIScriptTokenBase> filters, List<int> playPtn, AISituationInfo situation, bool isBlockDead = true)
		{
			List<AIVirtualCard> result = MultipleFiltering(candidates, filters, owner, playPtn, situation, isBlockDead);
			result.RemoveAll(c => !c.IsCountdownAmulet);
			return result;
		}

		private static bool IsMatch(AIVirtualCard card, List<AIVirtualCard> referenceCards, AIScriptTokenBase filter, List<int> playPtn, AIVirtualCard owner, AISituationInfo situation)
		{
			var calculation = filter as AIScriptCalculationToken;
			if (calculation != null)
			{
				// Each variable of the calculation is evaluated as a filter on the current card,
				// giving 1 for a match and 0 otherwise. The calculation's own arithmetic then
				// joins the results, and a value above 0 passes. The delegate is replaced on every
				// call, so the shared token always reads the card being checked.
				calculation.VariableProcesses = token => IsMatch(card, referenceCards, token, playPtn, owner, situation) ? 1f : 0f;
				return calculation.Value > 0f;
			}
			var id = filter as AIScriptIDToken;
			if (id != null)
			{
				// An ID matches either the card's base id or the card id of its battle card.
				return card.BaseId == id.ID || (card.BaseCard != null && card.BaseCard.CardId == id.ID);
			}
			var argument = filter as AIScriptArgumentToken;
			if (argument == null)
			{
				// Any other token, such as a plain number, passes when its value is positive.
				return filter.Value > 0f;
			}
			bool isMatch = IsMatchArgument(card, referenceCards, argument, playPtn, owner, situation);
			// A reversed keyword passes exactly when the keyword itself fails.
			return argument.IsReverse ? !isMatch : isMatch;
		}

		private static bool IsMatchArgument(AIVirtualCard card, List<AIVirtualCard> referenceCards, AIScriptArgumentToken argument, List<int> playPtn, AIVirtualCard owner, AISituationInfo situation)
		{
			// The bound is truncated to an int, e.g. ATK_INF with 2.5 means attack of at least 2.
			int bound = (int)argument.BoundValue;
			// With no owner, the owner's side counts as the ally side for every side keyword
			// below.
			bool isOwnerAlly = owner == null || owner.IsAlly;
			// The field comes from the card itself and falls back to the owner's field; it is null
			// when neither has one.
			AIVirtualField field = card.SelfField ?? (owner != null ? owner.SelfField : null);
			switch (argument.ArgumentType)
			{
			case AIScriptTokenArgType.NONE:
			case AIScriptTokenArgType.ALL:
			case AIScriptTokenArgType.BOTH:
			case AIScriptTokenArgType.IN_BATTLE_SIMULATION:
				return true;
			case AIScriptTokenArgType.LEGION:
			case AIScriptTokenArgType.LORD:
			case AIScriptTokenArgType.WHITE_RITUAL:
			case AIScriptTokenArgType.ARTIFACT:
			case AIScriptTokenArgType.MANARIA:
			case AIScriptTokenArgType.MACHINE:
			case AIScriptTokenArgType.FOOD:
			case AIScriptTokenArgType.LEVIN:
			case AIScriptTokenArgType.NATURE:
			case AIScriptTokenArgType.LOOT:
				// The tribe is looked up by the keyword's enum name as a string.
				return AIScriptEvaluator.IsTribe(card, argument.ArgumentType.ToString());
			case AIScriptTokenArgType.AI_TRIBE:
				return owner != null && AIScriptEvaluator.IsAITribe(card, owner);
			case AIScriptTokenArgType.CLASS:
				return card.IsLeader;
			case AIScriptTokenArgType.ALLY_CLASS:
				return card.IsLeader && card.IsAlly == isOwnerAlly;
			case AIScriptTokenArgType.ENEMY_CLASS:
				return card.IsLeader && card.IsAlly != isOwnerAlly;
			case AIScriptTokenArgType.SPELL:
				return card.IsSpell;
			case AIScriptTokenArgType.ALL_SPELLBOOST:
				return card.IsInHand && card.BaseCard != null && card.BaseCard.HasSpellCharge;
			case AIScriptTokenArgType.FIELD:
				return card.IsAmulet;
			case AIScriptTokenArgType.CHANT_FIELD:
				return card.IsCountdownAmulet;
			case AIScriptTokenArgType.ACCELERATE:
				return card.AccelerateCostList != null && card.AccelerateCostList.Count > 0;
			case AIScriptTokenArgType.CRYSTALIZE_HOLDER:
				return card.CrystalizeCostList != null && card.CrystalizeCostList.Count > 0;
			case AIScriptTokenArgType.TAG_OWNER:
			case AIScriptTokenArgType.SELF:
				// TAG_OWNER and SELF both mean the tag owner itself, and neither ever passes
				// without an owner.
				return owner != null && card.IsSameCard(owner);
			case AIScriptTokenArgType.LASTWORD:
				return AIScriptEvaluator.HasLastword(card);
			case AIScriptTokenArgType.KILLER:
				return card.IsKiller;
			case AIScriptTokenArgType.SNEAK:
				return card.IsSneak;
			case AIScriptTokenArgType.MEDUSA:
				return card.IsDestroyWhenAttack;
			case AIScriptTokenArgType.QUICK:
				return card.IsQuick;
			case AIScriptTokenArgType.RUSH:
				return card.IsRush;
			case AIScriptTokenArgType.DRAIN:
				return card.IsDrain;
			case AIScriptTokenArgType.GUARD:
				return card.IsGuard;
			case AIScriptTokenArgType.DAMAGE_CLIP:
				// Both damage-clipping barrier kinds count as DAMAGE_CLIP.
				return card.BarrierInfoCollection.Infos.Exists(b => b.BarrierType == AIBarrierType.DamageClipping || b.BarrierType == AIBarrierType.DamageClippingLifeLowerLimit);
			case AIScriptTokenArgType.DAMAGE_CUT:
				return card.BarrierInfoCollection.Infos.Exists(b => b.BarrierType == AIBarrierType.DamageCut);
			case AIScriptTokenArgType.NOT_BE_ATTACKED:
				// Without a field, null is passed in place of both the parameter query and the
				// field.
				return card.IsCantUnderAttack(field != null ? field.ParamQuery : null, null, playPtn, field);
			case AIScriptTokenArgType.UNION_BURST:
				return card.BaseCard != null && card.BaseCard.HasUnionBurst;
			case AIScriptTokenArgType.NO_SKILL:
				return card.BaseCard == null || card.BaseCard.Skills == null || card.BaseCard.Skills.Count == 0;
			case AIScriptTokenArgType.ELF:
				return card.Clan == CardBasePrm.ClanType.ELF;
			case AIScriptTokenArgType.ROYAL:
				return card.Clan == CardBasePrm.ClanType.ROYAL;
			case AIScriptTokenArgType.WITCH:
				return card.Clan == CardBasePrm.ClanType.WITCH;
			case AIScriptTokenArgType.DRAGON:
				return card.Clan == CardBasePrm.ClanType.DRAGON;
			case AIScriptTokenArgType.NECROMANCER:
				return card.Clan == CardBasePrm.ClanType.NECRO;
			case AIScriptTokenArgType.VAMPIRE:
				return card.Clan == CardBasePrm.ClanType.VAMPIRE;
			case AIScriptTokenArgType.BISHOP:
				return card.Clan == CardBasePrm.ClanType.BISHOP;
			case AIScriptTokenArgType.NEMESIS:
				return card.Clan == CardBasePrm.ClanType.NEMESIS;
			case AIScriptTokenArgType.NEUTRAL:
				return card.Clan == CardBasePrm.ClanType.NEUTRAL;
			case AIScriptTokenArgType.FIRST_TURN:
				return card.IsFirstTurn;
			case AIScriptTokenArgType.EVOLVED:
				return card.IsEvolved;
			case AIScriptTokenArgType.ATTACKABLE:
				return card.IsAttackable(playPtn);
			case AIScriptTokenArgType.CANT_ATTACK:
				// Unlike ATTACKABLE, CANT_ATTACK requires a unit on the field, so cards in hand
				// never pass.
				return card.IsOnField && card.IsUnit && !card.IsAttackable(playPtn);
			case AIScriptTokenArgType.PREVIOUS_TURN_ATTACKED:
				// A card on the field with fewer attacks left than its maximum counts as having
				// attacked.
				return card.IsOnField && card.AttackableCount < card.MaxAttackableCount;
			case AIScriptTokenArgType.CONSUME_EP_ZERO:
				return card.BaseCard != null && card.BaseCard.SelfBattlePlayer != null && card.BaseCard.SelfBattlePlayer.CheckNotConsumeEpCard(card.BaseCard);
			case AIScriptTokenArgType.ALLY:
				return card.IsAlly == isOwnerAlly;
			case AIScriptTokenArgType.OPPONENT:
				return card.IsAlly != isOwnerAlly;
			case AIScriptTokenArgType.SUMMON_FOLLOWER:
				return situation != null && situation.SummonCardList != null && situation.SummonCardList.Exists(c => c.IsSameCard(card));
			case AIScriptTokenArgType.CLASH_TARGET:
				// Passes when the owner and the card are the two sides of the current attack, in
				// either role.
				return situation != null && situation.ActionType == AIOperationType.ATTACK
					&& ((owner != null && owner.IsSameCard(situation.Actor) && card.IsSameCard(situation.ActionTarget))
						|| (owner != null && owner.IsSameCard(situation.ActionTarget) && card.IsSameCard(situation.Actor)));
			case AIScriptTokenArgType.ATTACKER:
				return situation != null && situation.ActionType == AIOperationType.ATTACK && card.IsSameCard(situation.Actor);
			case AIScriptTokenArgType.EVOLVER:
				return situation != null && situation.ActionType == AIOperationType.EVOLVE && card.IsSameCard(situation.Actor);
			case AIScriptTokenArgType.PLAYED_CARD:
				return situation != null && situation.ActionType == AIOperationType.PLAY && card.IsSameCard(situation.Actor);
			case AIScriptTokenArgType.SELECTED_TARGET:
				return situation != null && (situation.IsFirstTarget(card) || situation.IsSecondTarget(card));
			case AIScriptTokenArgType.OTHER_FOLLOWER:
				// Passes for followers on the field other than the owner and the first selected
				// target.
				return card.IsOnField && card.IsFollower(playPtn) && (owner == null || !card.IsSameCard(owner)) && (situation == null || !situation.IsFirstTarget(card));
			case AIScriptTokenArgType.MIN_ATTACK:
				// Minimum and maximum keywords compare against the reference cards; see IsExtreme.
				return IsExtreme(card, referenceCards, c => c.Attack, false);
			case AIScriptTokenArgType.MAX_ATTACK:
				return IsExtreme(card, referenceCards, c => c.Attack, true);
			case AIScriptTokenArgType.MIN_COST:
				return IsExtreme(card, referenceCards, c => c.Cost, false);
			case AIScriptTokenArgType.MAX_COST:
				return IsExtreme(card, referenceCards, c => c.Cost, true);
			case AIScriptTokenArgType.ALLY_AMULET:
				return card.IsAmulet && card.IsAlly == isOwnerAlly;
			case AIScriptTokenArgType.FOLLOWER_AND_AMULET:
				return card.IsAmulet || card.IsFollower(playPtn);
			case AIScriptTokenArgType.FOLLOWER:
				return card.IsFollower(playPtn);
			case AIScriptTokenArgType.AMULET:
				return card.IsAmulet;
			case AIScriptTokenArgType.DAMAGED_FOLLOWER:
				return card.IsFollower(playPtn) && card.Life < card.MaxLife;
			case AIScriptTokenArgType.NO_DAMAGED_FOLLOWER:
				return card.IsFollower(playPtn) && card.Life >= card.MaxLife;
			case AIScriptTokenArgType.EVOLVED_FOLLOWER:
				return card.IsFollower(playPtn) && card.IsEvolved;
			case AIScriptTokenArgType.BUFFED_FOLLOWER:
				return card.IsFollower(playPtn) && card.BuffCount > 0;
			case AIScriptTokenArgType.CHILDREN_TOKEN:
				// Cards whose base rarity is 0 or less count as children tokens.
				return card.BaseCard != null && card.BaseCard.BaseParameter != null && card.BaseCard.BaseParameter.Rarity <= 0;
			case AIScriptTokenArgType.TARGET_ID:
				return card.BaseId == bound;
			case AIScriptTokenArgType.IN_HAND:
				return card.IsInHand;
			case AIScriptTokenArgType.IN_PLAY:
				return card.IsOnField;
			case AIScriptTokenArgType.PLAYED:
				return field != null && field.PlayedCards.Exists(c => c.IsSameCard(card));
			case AIScriptTokenArgType.PLAYPTN:
				// -1 means no upper place, so the card passes if it appears anywhere in the play
				// pattern.
				return IsInPlayPtn(card, field, playPtn, -1);
			case AIScriptTokenArgType.BEFORE_PLAYPTN:
				// The card must come before the owner in the play pattern. When the owner is not
				// found, its index is -1, and any card in the pattern passes.
				return owner != null && IsInPlayPtn(card, field, playPtn, IndexInPlayPtn(owner, field, playPtn));
			case AIScriptTokenArgType.LAST_DRAW_CARD:
				// Passes only for the last card in its player's TurnDrawCards list.
				return card.BaseCard != null && card.BaseCard.SelfBattlePlayer != null && card.BaseCard.SelfBattlePlayer.TurnDrawCards.Count > 0
					&& card.BaseCard.SelfBattlePlayer.TurnDrawCards[card.BaseCard.SelfBattlePlayer.TurnDrawCards.Count - 1] == card.BaseCard;
			case AIScriptTokenArgType.PLAY_DISCARD:
				return situation != null && situation.DiscardInfo != null && situation.DiscardInfo.TargetsAndSelectTypePairs != null
					&& situation.DiscardInfo.TargetsAndSelectTypePairs.Exists(p => p.DiscardTargets.Exists(c => c.IsSameCard(card)));
			// INF keywords are inclusive lower bounds, SUP keywords are inclusive upper bounds and
			// EQL keywords require equality; e.g. LIFE_INF 3 passes life 3 and up.
			case AIScriptTokenArgType.LIFE_INF:
				return card.Life >= bound;
			case AIScriptTokenArgType.ATK_INF:
				return card.Attack >= bound;
			case AIScriptTokenArgType.COST_INF:
				return card.Cost >= bound;
			case AIScriptTokenArgType.BASE_COST_INF:
				return card.BaseCost >= bound;
			case AIScriptTokenArgType.LIFE_SUP:
				return card.Life <= bound;
			case AIScriptTokenArgType.ATK_SUP:
				return card.Attack <= bound;
			case AIScriptTokenArgType.COST_SUP:
				return card.Cost <= bound;
			case AIScriptTokenArgType.BASE_COST_SUP:
				return card.BaseCost <= bound;
			case AIScriptTokenArgType.ATK_EQL:
				return card.Attack == bound;
			case AIScriptTokenArgType.LIFE_EQL:
				return card.Life == bound;
			case AIScriptTokenArgType.COST_EQL:
				return card.Cost == bound;
			case AIScriptTokenArgType.BASE_COST_EQL:
				return card.BaseCost == bound;
			case AIScriptTokenArgType.COUNTDOWN_EQL:
				// A countdown equality applies only to countdown amulets.
				return card.IsCountdownAmulet && card.ChantCount == bound;
			default:
				// Timings, select types and durations say nothing about the card.
				return true;
			}
		}

		private static bool IsExtreme(AIVirtualCard card, List<AIVirtualCard> referenceCards, System.Func<AIVirtualCard, int> value, bool isMax)
		{
			// With no reference cards, every card counts as the extreme.
			if (referenceCards == null || referenceCards.Count == 0)
			{
				return true;
			}
			int own = value(card);
			for (int i = 0; i < referenceCards.Count; i++)
			{
				AIVirtualCard other = referenceCards[i];
				// Null, dead and leader references are ignored. Ties pass, so with attacks 2, 2
				// and 5, both cards with 2 pass MIN_ATTACK.
				if (other == null || other.IsDead || other.IsLeader)
				{
					continue;
				}
				if (isMax ? value(other) > own : value(other) < own)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Play pattern entries are indices into the ally hand. The first position whose hand card
		/// is this card is returned, and out-of-range indices are skipped. The result is -1 when
		/// there is no field or pattern, or when the card is absent.
		/// </summary>
		private static int IndexInPlayPtn(AIVirtualCard card, AIVirtualField field, List<int> playPtn)
		{
			if (field == null || playPtn == null)
			{
				return -1;
			}
			for (int i = 0; i < playPtn.Count; i++)
			{
				int handIndex = playPtn[i];
				if (handIndex >= 0 && handIndex < field.AllyHandCards.Count && field.AllyHandCards[handIndex].IsSameCard(card))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Whether the card is in the play pattern (before the given place, when there is one).
		/// </summary>
		private static bool IsInPlayPtn(AIVirtualCard card, AIVirtualField field, List<int> playPtn, int before)
		{
			int index = IndexInPlayPtn(card, field, playPtn);
			// For example, a card at place 1 passes when the bound is 3 and fails when the bound
			// is 1.
			return index >= 0 && (before < 0 || index < before);
		}
	}
}
