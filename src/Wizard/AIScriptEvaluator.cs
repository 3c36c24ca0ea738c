/*
 * Turns the variable and function tokens of AI scripts into float values. Each value is read
 * against a virtual field from the side of the card that owns the script. GetVariable and
 * CallFunction both fall back to the owner's own field when none is passed, and return 0 when no
 * field can be found. Both settle the owner's side first, where a null owner counts as the ally
 * side, and then read players, followers, hands and counters from that side or the other one.
 * Yes/no results come back as 1 or 0. Filter arguments go to AIFilteringUtility, and many function
 * cases are handed whole to other utilities.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The values of the variables and functions of AI scripts, read from the owner's side of a
	/// virtual field. Without an owner or a field a value that needs them is 0.
	/// </summary>
	public static class AIScriptEvaluator
	{
		/// <summary>
		/// GetVariable reports this value for an owner with killer, in place of its attack.
		/// </summary>
		private const float KILLER_ATTACK_VALUE = 99f;

		#region helpers

		/// <summary>
		/// A null owner counts as the ally side, so evaluation without an owner reads the ally half
		/// of the field.
		/// </summary>
		private static bool IsOwnerAlly(AIVirtualCard owner)
		{
			return owner == null || owner.IsAlly;
		}

		/// <summary>
		/// Null when there is no field; otherwise the ally or enemy battle player, which may itself
		/// be null.
		/// </summary>
		private static BattlePlayerBase GetPlayer(AIVirtualField field, bool isAlly)
		{
			return field == null ? null : (isAlly ? field.AllyBattlePlayer : field.EnemyBattlePlayer);
		}

		/// <summary>
		/// Living in-play cards that count as followers under the given play pattern. The field
		/// must not be null here.
		/// </summary>
		private static List<AIVirtualCard> GetFollowers(AIVirtualField field, bool isAlly, List<int> playPtn)
		{
			List<AIVirtualCard> inplay = field.GetInplayCards(isAlly);
			return inplay.FindAll(c => !c.IsDead && c.IsFollower(playPtn));
		}

		/// <summary>
		/// Starts from 0, so an empty list gives 0, and so does a list whose values are all
		/// negative. For example, attacks 3, 5 and 2 give 5.
		/// </summary>
		private static float Max(List<AIVirtualCard> cards, System.Func<AIVirtualCard, int> value)
		{
			int max = 0;
			for (int i = 0; i < cards.Count; i++)
			{
				max = Mathf.Max(max, value(cards[i]));
			}
			return max;
		}

		private static float Min(List<AIVirtualCard> cards, System.Func<AIVirtualCard, int> value)
		{
			// An empty list returns 0 here instead of leaving int.MaxValue as the result.
			if (cards.Count == 0)
			{
				return 0f;
			}
			int min = int.MaxValue;
			// For example, attacks 3, 5 and 2 give 2.
			for (int i = 0; i < cards.Count; i++)
			{
				min = Mathf.Min(min, value(cards[i]));
			}
			return min;
		}

		/// <summary>
		/// A plain int sum; an empty list gives 0.
		/// </summary>
		private static float Sum(List<AIVirtualCard> cards, System.Func<AIVirtualCard, int> value)
		{
			int sum = 0;
			for (int i = 0; i < cards.Count; i++)
			{
				sum += value(cards[i]);
			}
			return sum;
		}

		private static float Bool(bool value)
		{
			return value ? 1f : 0f;
		}

		/// <summary>
		/// The ally hand keeps only cards still in hand, while the enemy hand is taken whole and
		/// cast to AIVirtualCard, so the two sides are counted by different rules.
		/// </summary>
		private static List<AIVirtualCard> GetHandCards(AIVirtualField field, bool isAlly)
		{
			if (isAlly)
			{
				return field.AllyHandCards.FindAll(c => c.IsInHand);
			}
			return field.EnemyHandCards.ConvertAll(c => (AIVirtualCard)c);
		}

		/// <summary>
		/// Asks the play pattern record how the owner would be played, and discards the fixed cost
		/// it also works out. Returns Undefined when the owner is missing, the field is missing or
		/// the owner is not in hand.
		/// </summary>
		private static PlaySimulationType GetPlayType(AIVirtualCard owner, AIVirtualField field, List<int> playPtn)
		{
			if (owner == null || field == null || !owner.IsInHand)
			{
				return PlaySimulationType.Undefined;
			}
			PlaySimulationType playType;
			field.PlayPtnRecord.GetFixedCostWithCheckingPlayType(owner, playPtn, out playType);
			return playType;
		}

		/// <summary>
		/// Whether any play pattern entry indexes an ally hand card that is the same card as the
		/// owner. Negative or out-of-range indices are skipped.
		/// </summary>
		private static bool IsInPlayPtn(AIVirtualCard owner, AIVirtualField field, List<int> playPtn)
		{
			if (owner == null || field == null || playPtn == null)
			{
				return false;
			}
			for (int i = 0; i < playPtn.Count; i++)
			{
				if (playPtn[i] >= 0 && playPtn[i] < field.AllyHandCards.Count && field.AllyHandCards[playPtn[i]].IsSameCard(owner))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tries three matches in turn. First, the name is parsed as a tribe enum value that the
		/// card has. Second, the name is matched as a case-insensitive substring of the base card's
		/// tribe name text. Third, the card's SetAITribe tags are checked on its own field with
		/// that field's best play pattern. A name that fails to parse as an enum can still match
		/// through the second or third test.
		/// </summary>
		public static bool IsTribe(AIVirtualCard card, string tribeName)
		{
			CardBasePrm.TribeType tribe;
			if (AIScriptParser.TryParseEnum(tribeName, out tribe) && card.HasTribe(tribe))
			{
				return true;
			}
			if (card.BaseCard != null && card.BaseCard.BaseParameter != null && !string.IsNullOrEmpty(card.BaseCard.BaseParameter.TribeName)
				&& card.BaseCard.BaseParameter.TribeName.IndexOf(tribeName, System.StringComparison.OrdinalIgnoreCase) >= 0)
			{
				return true;
			}
			var setTribe = card.TagCollectionContainer.GetTagCollection(AIPlayTagType.SetAITribe, true) as SetAITribeTagCollection;
			return setTribe != null && card.SelfField != null && setTribe.CheckTribe(card, card.SelfField, tribeName, card.SelfField.BestPlayPtn, null);
		}

		/// <summary>
		/// Whether the card counts, by its SetAITribe tags, as one of the tribes the owner names.
		/// </summary>
		public static bool IsAITribe(AIVirtualCard card, AIVirtualCard owner)
		{
			var ownerTribe = owner.TagCollectionContainer.GetTagCollection(AIPlayTagType.SetAITribe, true) as SetAITribeTagCollection;
			// An owner without SetAITribe tags treats every card on its own side as matching.
			if (ownerTribe == null)
			{
				return card.IsAlly == owner.IsAlly;
			}
			// Each expression of each AISetTribe argument is turned into an argument type, whose
			// name is checked with IsTribe. NONE results and arguments of other types are skipped.
			for (int i = 0; i < ownerTribe.TagList.Count; i++)
			{
				var setTribe = ownerTribe.TagList[i].ArgumentExpressions as AISetTribe;
				for (int j = 0; setTribe != null && j < setTribe.ExpressionCount; j++)
				{
					AIScriptTokenArgType tribe = AIPlayTagInitializingUtility.CreateSingleArgType(setTribe.GetExpression(j), null);
					if (tribe != AIScriptTokenArgType.NONE && IsTribe(card, tribe.ToString()))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Whether the card does something when it is destroyed.
		/// </summary>
		public static bool HasLastword(AIVirtualCard card)
		{
			// AI tags are checked first, then the battle skills for one that triggers on
			// destruction.
			List<AIPlayTag> tags = card.TagCollectionContainer.GetAllTags();
			for (int i = 0; i < tags.Count; i++)
			{
				if (tags[i].IsLastwordTag())
				{
					return true;
				}
			}
			if (card.BattleSkills != null)
			{
				foreach (SkillBase skill in card.BattleSkills)
				{
					if (skill.IsWhenDestroySkill)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A null or non-argument token resolves to the owner, and so does any argument type not
		/// listed. Targets and actors come from the situation and are null without one. Class
		/// arguments give the leader card of the owner's side or of the other side.
		/// </summary>
		private static AIVirtualCard ResolveCard(AIScriptTokenBase token, AIVirtualCard owner, AIVirtualField field, AISituationInfo situation)
		{
			var argument = token as AIScriptArgumentToken;
			if (argument == null)
			{
				return owner;
			}
			bool isAlly = IsOwnerAlly(owner);
			switch (argument.ArgumentType)
			{
			case AIScriptTokenArgType.SELF:
			case AIScriptTokenArgType.TAG_OWNER:
				return owner;
			case AIScriptTokenArgType.SELECTED_TARGET:
			case AIScriptTokenArgType.CLASH_TARGET:
				return situation != null ? situation.ActionTarget : null;
			case AIScriptTokenArgType.ATTACKER:
			case AIScriptTokenArgType.EVOLVER:
			case AIScriptTokenArgType.PLAYED_CARD:
				return situation != null ? situation.Actor : null;
			case AIScriptTokenArgType.ALLY_CLASS:
			case AIScriptTokenArgType.ALLY:
				return field == null ? null : field.GetClass(isAlly);
			case AIScriptTokenArgType.ENEMY_CLASS:
			case AIScriptTokenArgType.OPPONENT:
				return field == null ? null : field.GetClass(!isAlly);
			default:
				return owner;
			}
		}

		/// <summary>
		/// Returns the arguments from start to the end. When start is at or past the end, a new
		/// empty list is returned instead of calling GetRange.
		/// </summary>
		private static List<AIScriptTokenBase> FiltersOf(List<AIScriptTokenBase> args, int start)
		{
			return start >= args.Count ? new List<AIScriptTokenBase>() : args.GetRange(start, args.Count - start);
		}

		/// <summary>
		/// The value of the argument at index, or defaultValue when there are too few arguments.
		/// </summary>
		private static float Number(List<AIScriptTokenBase> args, int index, float defaultValue = 0f)
		{
			return index < args.Count ? args[index].Value : defaultValue;
		}

		/// <summary>
		/// The number of cards that MultipleFiltering keeps for these filters.
		/// </summary>
		private static int CountMatching(List<AIVirtualCard> cards, List<AIScriptTokenBase> filters, AIVirtualCard owner, List<int> playPtn, AISituationInfo situation)
		{
			return AIFilteringUtility.MultipleFiltering(cards, filters, owner, playPtn, situation, true).Count;
		}

		#endregion

		#region variables

		/// <summary>
		/// Works out one script variable. The owner's side picks which player, followers and
		/// counters are read, and names ending in E or starting with ENEMY read the other side.
		/// Living follower lists for both sides are built on every call, whatever the variable is.
		/// </summary>
		public static float GetVariable(AIScriptTokenVariableType type, AIVirtualCard owner, List<int> playPtn, AIVirtualField field, AISituationInfo situation)
		{
			// An owner carries its own field, so callers may pass the field as null.
			if (field == null && owner != null)
			{
				field = owner.SelfField;
			}
			if (field == null)
			{
				return 0f;
			}
			bool isAlly = IsOwnerAlly(owner);
			BattlePlayerBase player = GetPlayer(field, isAlly);
			BattlePlayerBase opponent = GetPlayer(field, !isAlly);
			List<AIVirtualCard> allies = GetFollowers(field, isAlly, playPtn);
			List<AIVirtualCard> enemies = GetFollowers(field, !isAlly, playPtn);
			AIVirtualCard leader = field.GetClass(isAlly);
			switch (type)
			{
			case AIScriptTokenVariableType.NOW_TURN:
				return player != null ? player.Turn : 0;
			case AIScriptTokenVariableType.COUNTDOWN:
				return owner != null ? owner.ChantCount : 0;
			case AIScriptTokenVariableType.REINCARNATION_MAX:
				// The number of destroyed cards on the owner's side.
				return (isAlly ? field.CardListSet.AllyDestroyedCards : field.CardListSet.EnemyDestroyedCards).Count;
			case AIScriptTokenVariableType.SPELLBOOST:
				return owner != null && owner.BaseCard != null ? owner.BaseCard.SpellChargeCount : 0;
			case AIScriptTokenVariableType.FIELD_SPACE:
				// Free board slots. Unlike the follower lists, this counts every in-play card of
				// the side, dead or not.
				return BattlePlayerBase.MAX_INPLAY - field.GetInplayCards(isAlly).Count;
			case AIScriptTokenVariableType.ALLY_UNIT_MIN:
				return Min(allies, c => c.Attack);
			case AIScriptTokenVariableType.ALLY_UNIT_MAX:
				return Max(allies, c => c.Attack);
			case AIScriptTokenVariableType.ALLY_ATTACKABLE_ATK_MAX:
				return Max(allies.FindAll(c => c.IsAttackable(playPtn)), c => c.Attack);
			case AIScriptTokenVariableType.ALLY_NON_ATTACKABLE_ATK_MAX:
				return Max(allies.FindAll(c => !c.IsAttackable(playPtn)), c => c.Attack);
			case AIScriptTokenVariableType.ALLY_MAX_ATTACKABLE_LIFE:
				return Max(allies.FindAll(c => c.IsAttackable(playPtn)), c => c.Life);
			case AIScriptTokenVariableType.ENEMY_UNIT_MIN:
				return Min(enemies, c => c.Attack);
			case AIScriptTokenVariableType.ENEMY_UNIT_MAX:
				return Max(enemies, c => c.Attack);
			case AIScriptTokenVariableType.HAND_COUNT_E:
				return GetHandCards(field, !isAlly).Count;
			case AIScriptTokenVariableType.DECK_COUNT_E:
				// The deck count of the side opposite the owner: the opponent's deck for an ally
				// owner, the ally's deck for an enemy owner.
				return isAlly ? field.OpponentDeckCount : field.AllyDeckCount;
			case AIScriptTokenVariableType.PLAYPTN_COUNT:
				return playPtn != null ? playPtn.Count : 0;
			case AIScriptTokenVariableType.PLAYPTN_TOTAL_SPACE:
				// Counts play pattern entries that index a unit or amulet in the ally hand.
				// Invalid indices are skipped, and a repeated index counts each time it appears.
				return playPtn == null ? 0 : playPtn.FindAll(i => i >= 0 && i < field.AllyHandCards.Count && (field.AllyHandCards[i].IsUnit || field.AllyHandCards[i].IsAmulet)).Count;
			case AIScriptTokenVariableType.MEMBER_MAX_LIFE:
				return Max(allies, c => c.Life);
			case AIScriptTokenVariableType.MEMBER_ATK_SUM:
				return Sum(allies, c => c.Attack);
			case AIScriptTokenVariableType.MEMBER_LIFE_SUM:
				return Sum(allies, c => c.Life);
			case AIScriptTokenVariableType.INPLAY_ATTACK_SUM_TO_LEADER:
				// Attack that followers still able to attack could send at the leader: each attack
				// is multiplied by its attack count, taken as at least 1. For example, attack 3
				// with count 2 and attack 4 with count 0 give 3*2 + 4*1 = 10.
				return Sum(allies.FindAll(c => c.IsAttackable(playPtn) && !c.IsCantAttackClass()), c => c.Attack * Mathf.Max(1, c.AttackableCount));
			case AIScriptTokenVariableType.ATTACK_TARGET_ATK_MAX:
			case AIScriptTokenVariableType.ENEMY_MAX_ATK:
				return Max(enemies, c => c.Attack);
			case AIScriptTokenVariableType.SUMMON_DRUNKEN_ATK_MAX:
				return Max(allies.FindAll(c => c.IsFirstTurn), c => c.Attack);
			case AIScriptTokenVariableType.ENEMY_MIN_ATK:
				return Min(enemies, c => c.Attack);
			case AIScriptTokenVariableType.ENEMY_ATK_SUM:
				return Sum(enemies, c => c.Attack);
			case AIScriptTokenVariableType.ALLY_INPLAY_MAX_ATK:
				return Max(allies, c => c.Attack);
			case AIScriptTokenVariableType.GRAVE_COUNT:
				return field.VirtualCemetery.GetCount(isAlly);
			case AIScriptTokenVariableType.ALLY_MAX_PP:
			case AIScriptTokenVariableType.REST_PP:
				// Both of these variables give the owner side's total PP.
				return isAlly ? field.AllyPpTotal : field.EnemyPpTotal;
			case AIScriptTokenVariableType.ENEMY_MAX_PP:
				return isAlly ? field.EnemyPpTotal : field.AllyPpTotal;
			case AIScriptTokenVariableType.NOW_REST_PP:
				// For an ally owner, the record gives the PP left after the play pattern. For an
				// enemy owner, it is the enemy's current PP.
				return isAlly ? field.PlayPtnRecord.GetRestPp(field, playPtn, situation) : field.EnemyPp;
			case AIScriptTokenVariableType.ALLY_EP:
				return isAlly ? field.AllyEp : field.EnemyEp;
			case AIScriptTokenVariableType.ENEMY_EP:
				return isAlly ? field.EnemyEp : field.AllyEp;
			case AIScriptTokenVariableType.OWN_ATK:
				return owner != null ? owner.Attack : 0;
			case AIScriptTokenVariableType.OWN_LIFE:
			case AIScriptTokenVariableType.LAST_LIFE:
				return owner != null ? owner.Life : 0;
			case AIScriptTokenVariableType.OWN_COST:
				return owner != null ? owner.Cost : 0;
			case AIScriptTokenVariableType.BASE_COST:
				return owner != null ? owner.BaseCost : 0;
			case AIScriptTokenVariableType.KILLER_ATTACK_VALUE:
				return owner == null ? 0f : (owner.IsKiller ? KILLER_ATTACK_VALUE : owner.Attack);
			case AIScriptTokenVariableType.ENHANCE_COST:
				// The largest enhance cost, through the local Max extension; a null or empty list
				// gives 0.
				return owner != null && owner.EnhanceCostList != null && owner.EnhanceCostList.Count > 0 ? owner.EnhanceCostList.Max() : 0;
			case AIScriptTokenVariableType.ACCELERATE_COST:
				// Only the first accelerate cost is used.
				return owner != null && owner.AccelerateCostList != null && owner.AccelerateCostList.Count > 0 ? owner.AccelerateCostList[0].Cost : 0;
			case AIScriptTokenVariableType.CHOICE_TRANSFORM_COST:
				return AIChoiceTransformUtility.GetChoiceTransformCost(owner, field, playPtn);
			case AIScriptTokenVariableType.BASE_SKILL_COUNT:
				return owner != null && owner.BattleSkills != null ? owner.BattleSkills.Count : 0;
			case AIScriptTokenVariableType.LEADER_DEF_LIFE:
				return leader.MaxLife;
			case AIScriptTokenVariableType.LEADER_CURRENT_LIFE:
				return leader.Life;
			case AIScriptTokenVariableType.MAX_ATTACKABLE_COUNT:
				return owner != null ? owner.MaxAttackableCount : 0;
			case AIScriptTokenVariableType.HAND_MIN_COST:
				return Min(GetHandCards(field, isAlly), c => c.Cost);
			case AIScriptTokenVariableType.HAND_MAX_COST:
				return Max(GetHandCards(field, isAlly), c => c.Cost);
			case AIScriptTokenVariableType.UNION_BURST_COUNT:
				// Reads the leader's union burst count, or 0 when the leader has no base card.
				return leader.BaseCard != null ? leader.BaseCard.SkillApplyInformation.UnionBurstCount : 0;
			case AIScriptTokenVariableType.CONSUME_EP:
				// Gives 0 only when the player says the owner's card does not consume EP. It gives
				// 1 otherwise, including when the owner, the card or the player is missing.
				return owner != null && owner.BaseCard != null && player != null && player.CheckNotConsumeEpCard(owner.BaseCard) ? 0f : 1f;
			case AIScriptTokenVariableType.LAST_HEAL_AMOUNT:
				return owner != null ? owner.LastHealAmount : 0;
			case AIScriptTokenVariableType.JUST_BEFORE_TURN_DAMAGE:
				// Damage to the class from its opponent, as recorded on the opposing player.
				return opponent != null ? opponent.DamageClassFromOpponent : 0;
			case AIScriptTokenVariableType.RALLY_COUNT:
				return isAlly ? field.AllyRallyCount : field.EnemyRallyCount;
			case AIScriptTokenVariableType.SKYBOUND_ART_COUNT:
				return leader.BaseCard != null ? leader.BaseCard.SkillApplyInformation.SkyboundArtCount : 0;
			case AIScriptTokenVariableType.SUPER_SKYBOUND_ART_COUNT:
				return leader.BaseCard != null ? leader.BaseCard.SkillApplyInformation.SuperSkyboundArtCount : 0;
			case AIScriptTokenVariableType.IS_EVO_TURN:
				// The ally side uses the field's evolve-turn flag. The enemy side needs both
				// players present and the owner's player to have no evolve wait turns left. Both
				// sides also need EP above 0.
				return Bool(isAlly ? field.IsAllyEvolveTurn && field.AllyEp > 0 : opponent != null && player != null && player.EvolveWaitTurnCount == 0 && field.EnemyEp > 0);
			case AIScriptTokenVariableType.IS_ABLE_EVO:
				return Bool(owner != null && owner.IsAbleEvolution());
			case AIScriptTokenVariableType.IS_F_ADV:
				return Bool(allies.Count > enemies.Count);
			case AIScriptTokenVariableType.IS_F_DISADV:
				return Bool(allies.Count < enemies.Count);
			case AIScriptTokenVariableType.IS_AWAKE:
				return Bool((isAlly ? field.AllyPpTotal : field.EnemyPpTotal) >= 7);
			case AIScriptTokenVariableType.IS_BERSERK:
				// Berserk holds when the leader's life passes the half-life check, or when the
				// berserk utility forces it for this pattern and situation.
				return Bool(SkillConditionHalfLife.IsHalfLife(leader.Life) || AIBerserkUtility.IsForceBerserk(field, playPtn, situation, isAlly));
			case AIScriptTokenVariableType.IS_TO_BE_BERSERK:
				return Bool(AIBerserkUtility.IsToBeBerserk(field, playPtn, situation, isAlly));
			case AIScriptTokenVariableType.IS_ON_FIELD:
				return Bool(owner != null && owner.IsOnField);
			case AIScriptTokenVariableType.IS_IN_HAND:
				return Bool(owner != null && owner.IsInHand);
			case AIScriptTokenVariableType.IS_IN_PLAYPTN:
				return Bool(IsInPlayPtn(owner, field, playPtn));
			case AIScriptTokenVariableType.IS_OWNER_TURN:
				return Bool(isAlly == field.IsAllyTurn);
			case AIScriptTokenVariableType.IS_ALLY:
				return Bool(isAlly);
			case AIScriptTokenVariableType.IS_ENEMY:
				return Bool(!isAlly);
			case AIScriptTokenVariableType.IS_ALLY_FIRST:
				return Bool(field.AllyBattlePlayer != null && field.AllyBattlePlayer.IsGameFirst);
			case AIScriptTokenVariableType.IS_SNEAK:
				return Bool(owner != null && owner.IsSneak);
			case AIScriptTokenVariableType.IS_MEDUSA:
				return Bool(owner != null && owner.IsDestroyWhenAttack);
			case AIScriptTokenVariableType.IS_KILLER:
				return Bool(owner != null && owner.IsKiller);
			case AIScriptTokenVariableType.IS_EVOLVED:
				return Bool(owner != null && owner.IsEvolved);
			case AIScriptTokenVariableType.IS_GUARD:
				return Bool(owner != null && owner.IsGuard);
			case AIScriptTokenVariableType.IS_RUSH:
				return Bool(owner != null && (owner.IsRush || owner.IsQuick));
			case AIScriptTokenVariableType.IS_PLAYOUT_ATTACKER:
				return Bool(owner != null && situation != null && situation.ActionType == AIOperationType.ATTACK && owner.IsSameCard(situation.Actor));
			case AIScriptTokenVariableType.IS_ENHANCED:
				return Bool(GetPlayType(owner, field, playPtn) == PlaySimulationType.Enhance);
			case AIScriptTokenVariableType.IS_ACCELERATE:
				return Bool(GetPlayType(owner, field, playPtn) == PlaySimulationType.Accelerate);
			case AIScriptTokenVariableType.IS_CRYSTALIZE:
				return Bool(GetPlayType(owner, field, playPtn) == PlaySimulationType.Crystalize);
			case AIScriptTokenVariableType.IS_ATTACK_LEADER:
				return Bool(situation != null && situation.ActionType == AIOperationType.ATTACK && situation.ActionTarget != null && situation.ActionTarget.IsLeader);
			case AIScriptTokenVariableType.IS_FANFARE:
				return Bool(owner != null && situation != null && situation.ActionType == AIOperationType.PLAY && owner.IsSameCard(situation.Actor));
			case AIScriptTokenVariableType.IS_SKILL_REMOVED:
				// Counted as skill-removed when the card has battle skills but no AI tags, and is
				// neither guard nor killer.
				return Bool(owner != null && owner.BattleSkills != null && owner.BattleSkills.Count > 0 && owner.TagCollectionContainer.GetAllTags().Count == 0 && !owner.IsGuard && !owner.IsKiller);
			case AIScriptTokenVariableType.IS_BARBAROSSA:
				// Whether the owner alone can still attack the opposing leader for at least that
				// leader's current life.
				return Bool(owner != null && owner.IsAttackable(playPtn) && !owner.IsCantAttackClass() && owner.Attack >= field.GetClass(!isAlly).Life);
			case AIScriptTokenVariableType.IS_RESONANCE:
				// 1 when the owner side's deck count is even. For example, 20 gives 1 and 19 gives
				// 0.
				return Bool((isAlly ? field.AllyDeckCount : field.OpponentDeckCount) % 2 == 0);
			case AIScriptTokenVariableType.IS_TO_BE_RESONANCE:
				// The same parity test, done after subtracting the record's draw count for this
				// play pattern, and only for ally owners. For example, 20 cards minus 1 draw
				// leaves 19, which gives 0.
				return Bool(((isAlly ? field.AllyDeckCount : field.OpponentDeckCount) - (isAlly && owner != null ? field.PlayPtnRecord.GetDrawCountPlayPtn(owner, playPtn) : 0)) % 2 == 0);
			case AIScriptTokenVariableType.IS_LETHAL:
				// A recursive call. The result is lethal when the opposing leader's life is at
				// most the INPLAY_ATTACK_SUM_TO_LEADER value. For example, life 8 against a sum of
				// 10 gives 1.
				return Bool(field.GetClass(!isAlly).Life <= GetVariable(AIScriptTokenVariableType.INPLAY_ATTACK_SUM_TO_LEADER, owner, playPtn, field, situation));
			case AIScriptTokenVariableType.IS_USED_EVO:
				return Bool(isAlly && field.IsUsedEvoThisTurn);
			case AIScriptTokenVariableType.IS_FIRST_TURN:
				return Bool(player != null && player.Turn <= 1);
			case AIScriptTokenVariableType.IS_FIRST_TARGET_SELECTED:
				return Bool(owner != null && situation != null && situation.IsFirstTarget(owner));
			case AIScriptTokenVariableType.IS_DAMAGED:
				return Bool(owner != null && owner.Life < owner.MaxLife);
			case AIScriptTokenVariableType.IS_DELAY_HEAL:
				return Bool(AIScriptEvaluator.HasHealInPlayPtn(field, playPtn));
			case AIScriptTokenVariableType.IS_NOT_ATTACK_YET:
				// True while the remaining attack count is still at its maximum.
				return Bool(owner != null && owner.AttackableCount >= owner.MaxAttackableCount);
			case AIScriptTokenVariableType.IS_EVOLVING:
				return Bool(owner != null && situation != null && situation.ActionType == AIOperationType.EVOLVE && owner.IsSameCard(situation.Actor));
			case AIScriptTokenVariableType.IS_LEADER:
				return Bool(owner != null && owner.IsLeader);
			case AIScriptTokenVariableType.IS_GET_ON:
				return Bool(owner != null && owner.TagCollectionContainer.HasTag(AIPlayTagType.GetOn));
			case AIScriptTokenVariableType.IS_SKILL_SUMMONED:
				// Whether the owner is among the cards summoned in this situation.
				return Bool(owner != null && situation != null && situation.SummonCardList != null && situation.SummonCardList.Exists(c => c.IsSameCard(owner)));
			default:
				return 0f;
			}
		}

		/// <summary>
		/// Whether any ally hand card indexed by the play pattern carries a PlayHeal tag. Invalid
		/// indices are skipped.
		/// </summary>
		private static bool HasHealInPlayPtn(AIVirtualField field, List<int> playPtn)
		{
			if (playPtn == null)
			{
				return false;
			}
			for (int i = 0; i < playPtn.Count; i++)
			{
				if (playPtn[i] >= 0 && playPtn[i] < field.AllyHandCards.Count && field.AllyHandCards[playPtn[i]].TagCollectionContainer.HasTag(AIPlayTagType.PlayHeal))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// With no System.Linq import, EnhanceCostList.Max() binds to this extension. It starts at
		/// 0, so an empty list gives 0.
		/// </summary>
		private static int Max(this List<int> values)
		{
			int max = 0;
			for (int i = 0; i < values.Count; i++)
			{
				max = Mathf.Max(max, values[i]);
			}
			return max;
		}

		#endregion

		#region functions

		/// <summary>
		/// Works out one script function. POW, CEILING, FLOOR and RANDOM are handled before the
		/// field check, so they work without a field. Every other function returns 0 when no field
		/// can be found. Most functions treat all their arguments as filters, and any function not
		/// listed goes to AIEffectEvaluationUtility.Evaluate.
		/// </summary>
		public static float CallFunction(AIScriptTokenFuncType type, List<AIScriptTokenBase> args, AIVirtualCard owner, List<int> playPtn, AIVirtualField field, AISituationInfo situation)
		{
			if (field == null && owner != null)
			{
				field = owner.SelfField;
			}
			switch (type)
			{
			case AIScriptTokenFuncType.POW:
				// The exponent defaults to 1, so POW with one argument returns that argument
				// unchanged.
				return Mathf.Pow(Number(args, 0), Number(args, 1, 1f));
			case AIScriptTokenFuncType.CEILING:
				return Mathf.Ceil(Number(args, 0));
			case AIScriptTokenFuncType.FLOOR:
				return Mathf.Floor(Number(args, 0));
			case AIScriptTokenFuncType.RANDOM:
				// The expected value of a random number between the two bounds.
				return (Number(args, 0) + Number(args, 1)) / 2f;
			}
			if (field == null)
			{
				return 0f;
			}
			bool isAlly = IsOwnerAlly(owner);
			BattlePlayerBase player = GetPlayer(field, isAlly);
			// The filters are all of the arguments. Cases that read args[0] as a card, an id or a
			// side take it out on their own.
			List<AIScriptTokenBase> filters = FiltersOf(args, 0);
			switch (type)
			{
			case AIScriptTokenFuncType.MEMBER_COUNT:
				// Counts matching cards among both classes and both sides' in-play cards.
				return CountMatching(field.CardListSet.BothClassAndInplayCards, filters, owner, playPtn, situation);
			case AIScriptTokenFuncType.HAND_COUNT:
				return CountMatching(GetHandCards(field, isAlly), filters, owner, playPtn, situation);
			case AIScriptTokenFuncType.DECK_COUNT:
				// The filters are ignored here.
				return isAlly ? field.AllyDeckCount : field.OpponentDeckCount;
			case AIScriptTokenFuncType.INPLAY_COUNT:
				return CountMatching(field.CardListSet.BothInplayCards, filters, owner, playPtn, situation);
			case AIScriptTokenFuncType.PLAYOUT_ATTACKER_COUNT:
				return CountMatching(field.GetInplayCards(isAlly).FindAll(c => c.IsAttackable(playPtn)), filters, owner, playPtn, situation);
			case AIScriptTokenFuncType.BEFORE_PLAYPTN_COUNT:
				return CountBeforeInPlayPtn(owner, field, playPtn, filters, situation);
			case AIScriptTokenFuncType.PLAY_TOKEN_COUNT:
				return owner == null ? 0 : AIPlayTokenSimulationUtility.GetPlayTokenCount(filters, owner, playPtn, situation);
			case AIScriptTokenFuncType.EVO_COUNT_IN_GAME:
				return player != null ? player._cumulativeEvolutionCount : 0;
			case AIScriptTokenFuncType.LIFE:
				{
					// ResolveCard with no argument gives the owner, so LIFE with no argument is
					// the owner's life.
					AIVirtualCard card = ResolveCard(args.Count > 0 ? args[0] : null, owner, field, situation);
					return card != null ? card.Life : 0;
				}
			case AIScriptTokenFuncType.ATTACK:
				{
					AIVirtualCard card = ResolveCard(args.Count > 0 ? args[0] : null, owner, field, situation);
					return card != null ? card.Attack : 0;
				}
			case AIScriptTokenFuncType.IS_CLASH_TARGET:
				// The clash target excludes leaders, while IS_ATTACK_TARGET below accepts them.
				return Bool(situation != null && situation.ActionType == AIOperationType.ATTACK && situation.ActionTarget != null && !situation.ActionTarget.IsLeader
					&& AIFilteringUtility.CheckMatchTargetFiltering(situation.ActionTarget, null, filters, playPtn, owner, situation));
			case AIScriptTokenFuncType.IS_ATTACK_TARGET:
				return Bool(situation != null && situation.ActionType == AIOperationType.ATTACK && situation.ActionTarget != null
					&& AIFilteringUtility.CheckMatchTargetFiltering(situation.ActionTarget, null, filters, playPtn, owner, situation));
			case AIScriptTokenFuncType.IS_NEXT_PLAY:
				return Bool(owner != null && IsNextInPlayPtn(owner, field, playPtn, filters, situation));
			case AIScriptTokenFuncType.DECK_NAME_COUNT:
				// Counts cards in the owner's deck whose base id or card id equals any id
				// argument.
				return CountIdIn(player != null ? player.DeckCardList : null, args);
			case AIScriptTokenFuncType.BROKEN_COUNT:
			case AIScriptTokenFuncType.DESTROYED_COUNT:
				return CountMatching(isAlly ? field.CardListSet.AllyDestroyedCards : field.CardListSet.EnemyDestroyedCards, filters, owner, playPtn, situation);
			case AIScriptTokenFuncType.BROKEN_NAME_COUNT:
			case AIScriptTokenFuncType.LEAVE_NAME_COUNT:
				// Only ids are compared here, so filter arguments have no effect.
				return CountIdInVirtual(isAlly ? field.CardListSet.AllyDestroyedCards : field.CardListSet.EnemyDestroyedCards, args);
			case AIScriptTokenFuncType.BROKEN_COST_SUM:
				return owner == null ? 0 : AIBrokenCostSumUtility.GetBrokenCostSum(field, owner, filters, playPtn, situation);
			case AIScriptTokenFuncType.IS_TRIBE:
				// Gives 1 when any argument token's type name is a tribe the owner has. Tokens of
				// other kinds are skipped.
				return Bool(owner != null && args.Exists(a => a is AIScriptArgumentToken && IsTribe(owner, ((AIScriptArgumentToken)a).ArgumentType.ToString())));
			case AIScriptTokenFuncType.SKILL_COUNT_FROM_ID:
				{
					var id = args.Count > 0 ? args[0] as AIScriptIDToken : null;
					// The first argument must be an id token; the rest are used as filters.
					return id == null || owner == null ? 0 : AIAttachSkillUtility.GetSkillCountFromID(FiltersOf(args, 1), id.ID, owner, playPtn, situation);
				}
			case AIScriptTokenFuncType.PLAYED_COUNT:
				// Cards the real player played this turn, plus matching cards played on the
				// owner's side of the simulated field. For example, 2 already played and 1
				// matching simulated play give 3.
				return (player != null ? (int)player.TurnPlayCardCount : 0) + CountMatching(field.PlayedCards.FindAll(c => c.IsAlly == isAlly), filters, owner, playPtn, situation);
			case AIScriptTokenFuncType.PLAYED_COUNT_IN_GAME:
				// The same as PLAYED_COUNT, but starting from the whole game's played cards.
				return (player != null ? player.SkillInfoGamePlayCards.Count() : 0) + CountMatching(field.PlayedCards.FindAll(c => c.IsAlly == isAlly), filters, owner, playPtn, situation);
			case AIScriptTokenFuncType.IS_REANIMATE:
				return Bool(owner != null && owner.TagCollectionContainer.HasTag(AIPlayTagType.PlayReanimate));
			case AIScriptTokenFuncType.DAMAGE_COUNT:
				{
					AIVirtualCard card = ResolveCard(args.Count > 0 ? args[0] : null, owner, field, situation);
					// Damage counts from both the card's own turns and its opponent's turns, added
					// together.
					return card == null ? 0 : card.SelfTurnDamagedCount + card.OpponentTurnDamagedCount;
				}
			case AIScriptTokenFuncType.TOTAL_DAMAGE:
				{
					AIVirtualCard card = ResolveCard(args.Count > 0 ? args[0] : null, owner, field, situation);
					// Missing life, clamped at 0. For example, max life 5 and life 2 give 3.
					return card == null ? 0 : Mathf.Max(0, card.MaxLife - card.Life);
				}
			case AIScriptTokenFuncType.HEAL_COUNT:
				// A copy of args is passed, so any change the utility makes to the list stays out
				// of args.
				return owner == null ? 0 : AIHealCountUtility.GetHealCount(owner, field, situation, playPtn, new List<AIScriptTokenBase>(args));
			case AIScriptTokenFuncType.FUSION_COUNT:
				// The situation is cast with as, so any other kind of situation arrives as null.
				return owner == null ? 0 : AIFusionCountUtility.GetFusionCount(owner, new List<AIScriptTokenBase>(args), playPtn, situation as AIFusionSituationInfo);
			case AIScriptTokenFuncType.NOW_FUSION_COUNT:
				return owner == null ? 0 : AIFusionCountUtility.GetNowFusionCount(owner, filters, playPtn);
			case AIScriptTokenFuncType.IS_SKILL_OCCURRED:
			case AIScriptTokenFuncType.SKILL_ACTIVATE_COUNT:
				{
					List<AIScriptTokenBase> countFilters;
					int skillOwnerId, skillIndex;
					// The recorder splits a copy of args into filters, a skill owner id and a
					// skill index. A failed split, or a missing owner, gives 0.
					if (owner == null || !field.SkillActivateCountRecorder.CheckActivateCounterFilteringArgument(new List<AIScriptTokenBase>(args), out countFilters, out skillOwnerId, out skillIndex))
					{
						return 0f;
					}
					return type == AIScriptTokenFuncType.IS_SKILL_OCCURRED
						? Bool(field.SkillActivateCountRecorder.IsSkillOccurred(owner, countFilters, playPtn, situation, skillOwnerId, skillIndex))
						: field.SkillActivateCountRecorder.GetSkillActivateCount(owner, countFilters, playPtn, situation, skillOwnerId, skillIndex);
				}
			case AIScriptTokenFuncType.HAND_MAX_ATTACK:
				return Max(GetHandCards(field, isAlly), c => c.Attack);
			case AIScriptTokenFuncType.DECK_MAX_COST:
				{
					// The highest cost in the player's deck list; 0 when there is no player or the
					// deck is empty.
					int max = 0;
					if (player != null)
					{
						for (int i = 0; i < player.DeckCardList.Count; i++)
						{
							max = Mathf.Max(max, player.DeckCardList[i].Cost);
						}
					}
					return max;
				}
			case AIScriptTokenFuncType.INPLAY_LARGEST_LIFE:
				// The largest life among in-play cards of both sides.
				return Max(field.CardListSet.BothInplayCards, c => c.Life);
			case AIScriptTokenFuncType.LEADER_MAX_LIFE:
				return field.GetClass(isAlly).MaxLife;
			case AIScriptTokenFuncType.FIXED_GENERIC_VALUE:
				return owner == null || owner.BaseCard == null || args.Count == 0 ? 0 : AIGetSkillGenericValueUtility.GetGenericValue(owner, args[0]);
			case AIScriptTokenFuncType.IS_DISCARD_TARGET:
				return Bool(owner != null && situation != null && situation.DiscardInfo != null && situation.DiscardInfo.TargetsAndSelectTypePairs != null
					&& situation.DiscardInfo.TargetsAndSelectTypePairs.Exists(p => p.DiscardTargets.Exists(c => c.IsSameCard(owner))));
			case AIScriptTokenFuncType.DISCARD_COUNT:
				return player != null ? player.SkillInfoDiscardedCards.Count() : 0;
			case AIScriptTokenFuncType.EMOTE_PLAY_COUNT:
				// The first argument's value is truncated to an int.
				return field.AI != null && args.Count > 0 ? field.AI.GetEmotePlayCount((int)args[0].Value) : 0;
			case AIScriptTokenFuncType.DRAW_COUNT:
				{
					var turnOrGame = args.Count > 0 ? args[0] as AIScriptArgumentToken : null;
					// Defaults to TURN when no argument token is given.
					return owner == null ? 0 : field.PlayPtnRecord.GetTotalDrawCountBeforePlayPtn(owner, playPtn, turnOrGame != null ? turnOrGame.ArgumentType : AIScriptTokenArgType.TURN);
				}
			case AIScriptTokenFuncType.MEMBER_MAX_ATK:
				// The largest attack among the owner side's in-play cards that pass the filters.
				return Max(AIFilteringUtility.MultipleFiltering(field.GetInplayCards(isAlly), filters, owner, playPtn, situation, true), c => c.Attack);
			case AIScriptTokenFuncType.IS_BURIAL_RITE:
				return Bool(situation != null && AIBurialUtility.IsBurialRite(situation, filters, field));
			case AIScriptTokenFuncType.BURIAL_COUNT:
				{
					var side = args.Count > 0 ? args[0] as AIScriptArgumentToken : null;
					// Defaults to the ALLY side when no argument token is given.
					return AIBurialUtility.GetBurialCount(side != null ? side.ArgumentType : AIScriptTokenArgType.ALLY, field);
				}
			case AIScriptTokenFuncType.RESONANCE_START_COUNT:
				return player != null ? player.TurnResonanceStartCount : 0;
			case AIScriptTokenFuncType.SUMMON_COUNT:
				return CountMatching(field.GetInplayCards(isAlly).FindAll(c => c.IsFirstTurn), filters, owner, playPtn, situation);
			case AIScriptTokenFuncType.BUFF_COUNT:
				{
					AIVirtualCard card = ResolveCard(args.Count > 0 ? args[0] : null, owner, field, situation);
					return card != null ? card.BuffCount : 0;
				}
			case AIScriptTokenFuncType.IS_HOLDING_BATTLE_SKILL:
				return Bool(owner != null && owner.TagCollectionContainer.HasTag(AIPlayTagType.ClashSkill));
			case AIScriptTokenFuncType.EVAL_CHANT_COUNT_CHANGE:
			case AIScriptTokenFuncType.EVAL_CHANT_COUNT_CHANGE_ALL:
				return AIEffectEvaluationUtility.EvaluateCountdownChange(type, args, owner, playPtn, field, situation);
			case AIScriptTokenFuncType.FORCED_EXCHANGE:
				// Always 0, so this function never reaches the default delegation.
				return 0f;
			default:
				return AIEffectEvaluationUtility.Evaluate(type, args, owner, playPtn, field, situation);
			}
		}

		/// <summary>
		/// Walks every item, so a one-shot sequence is used up by the count.
		/// </summary>
		private static int Count<T>(this IEnumerable<T> items)
		{
			int count = 0;
			foreach (var item in items)
			{
				count++;
			}
			return count;
		}

		/// <summary>
		/// Collects the ally hand cards that come before the owner's first entry in the pattern,
		/// then filters them. If the owner is absent from the pattern, every valid entry is
		/// collected. For example, pattern [2, 0, 1] with the owner at hand index 0 collects hand
		/// card 2 only.
		/// </summary>
		private static int CountBeforeInPlayPtn(AIVirtualCard owner, AIVirtualField field, List<int> playPtn, List<AIScriptTokenBase> filters, AISituationInfo situation)
		{
			if (owner == null || playPtn == null)
			{
				return 0;
			}
			var before = new List<AIVirtualCard>();
			for (int i = 0; i < playPtn.Count; i++)
			{
				if (playPtn[i] < 0 || playPtn[i] >= field.AllyHandCards.Count)
				{
					continue;
				}
				AIVirtualCard card = field.AllyHandCards[playPtn[i]];
				if (card.IsSameCard(owner))
				{
					break;
				}
				before.Add(card);
			}
			return AIFilteringUtility.MultipleFiltering(before, filters, owner, playPtn, situation, false).Count;
		}

		/// <summary>
		/// True when the entry right after the owner's first entry is a valid hand card that passes
		/// the filters. The loop stops one entry short because the last entry has no next entry.
		/// </summary>
		private static bool IsNextInPlayPtn(AIVirtualCard owner, AIVirtualField field, List<int> playPtn, List<AIScriptTokenBase> filters, AISituationInfo situation)
		{
			if (playPtn == null)
			{
				return false;
			}
			for (int i = 0; i + 1 < playPtn.Count; i++)
			{
				if (playPtn[i] >= 0 && playPtn[i] < field.AllyHandCards.Count && field.AllyHandCards[playPtn[i]].IsSameCard(owner))
				{
					int next = playPtn[i + 1];
					return next >= 0 && next < field.AllyHandCards.Count
						&& AIFilteringUtility.CheckMatchTargetFiltering(field.AllyHandCards[next], null, filters, playPtn, owner, situation);
				}
			}
			return false;
		}

		/// <summary>
		/// The break means each card counts at most once, even when several ids match it. A null
		/// list gives 0.
		/// </summary>
		private static int CountIdIn(List<BattleCardBase> cards, List<AIScriptTokenBase> args)
		{
			if (cards == null)
			{
				return 0;
			}
			int count = 0;
			for (int i = 0; i < cards.Count; i++)
			{
				for (int j = 0; j < args.Count; j++)
				{
					if (args[j] is AIScriptIDToken && ((cards[i].BaseParameter != null && cards[i].BaseParameter.BaseCardId == ((AIScriptIDToken)args[j]).ID) || cards[i].CardId == ((AIScriptIDToken)args[j]).ID))
					{
						count++;
						break;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Only BaseId is compared here, and each card counts at most once.
		/// </summary>
		private static int CountIdInVirtual(List<AIVirtualCard> cards, List<AIScriptTokenBase> args)
		{
			int count = 0;
			for (int i = 0; i < cards.Count; i++)
			{
				for (int j = 0; j < args.Count; j++)
				{
					if (args[j] is AIScriptIDToken && cards[i].BaseId == ((AIScriptIDToken)args[j]).ID)
					{
						count++;
						break;
					}
				}
			}
			return count;
		}

		#endregion
	}
}
