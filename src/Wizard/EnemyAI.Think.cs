using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// How the AI decides: it weighs every affordable set of hand cards, with or without an
	/// evolution, followed by the attacks that pay most, and first of all looks for a line that
	/// kills the opposing leader this turn.
	/// </summary>
	public partial class EnemyAI
	{
		/// <summary>What each play point spent is worth when the style does not say.</summary>
		private const float PP_USE_VALUE = 0.3f;

		/// <summary>What an evolution point is worth when kept.</summary>
		private const float EP_VALUE = 3f;

		/// <summary>How many play patterns are weighed (the most expensive first).</summary>
		private const int MAX_PLAY_PATTERNS = 48;
		private const int MAX_PLAY_PATTERNS_WEAK = 12;

		/// <summary>How many attacks deep the lethal search looks.</summary>
		private const int MAX_LETHAL_DEPTH = 10;

		/// <summary>
		/// A line of play: cards to play from hand, an evolution, then attacks, with what the field
		/// it leaves is worth.
		/// </summary>
		private class Plan
		{
			public List<int> PlayPtn = EmptyPlayPtn;
			public AIVirtualCard EvolveCard;
			public List<AIVirtualAttackInfo> Attacks = new List<AIVirtualAttackInfo>();
			public float Value = float.MinValue;
			public bool IsLethal;
		}

		#region deciding

		/// <summary>
		/// The next action of the best line of play on the current field; null when ending the turn
		/// is best.
		/// </summary>
		public AISituationInfo ThinkNextAction()
		{
			AIVirtualField root = CurrentVirtualField;
			if (root == null || root.AllyClass.Life <= 0 || root.EnemyClass.Life <= 0)
			{
				return null;
			}
			Plan plan = FindLethalPlan(root) ?? FindBestPlan(root);
			if (plan == null)
			{
				return null;
			}
			bestPlayPtn = plan.PlayPtn;
			return FirstAction(root, plan);
		}

		/// <summary>
		/// The first step of the plan, as an action on the current field.
		/// </summary>
		private AISituationInfo FirstAction(AIVirtualField root, Plan plan)
		{
			if (plan.PlayPtn.Count > 0)
			{
				AIVirtualCard card = root.AllyHandCards[plan.PlayPtn[0]];
				return new AIPlayEvaluationInfo(card, null, null);
			}
			if (plan.EvolveCard != null)
			{
				AIVirtualCard card = root.SearchVirtualCard(plan.EvolveCard.BaseCard);
				return card != null ? new AIVirtualEvolutionInfo(card) : null;
			}
			if (plan.Attacks.Count > 0)
			{
				AIVirtualCard attacker = root.SearchVirtualCard(plan.Attacks[0].Actor.BaseCard);
				AIVirtualCard target = root.SearchVirtualCard(plan.Attacks[0].ActionTarget.BaseCard);
				return attacker != null && target != null ? new AIVirtualAttackInfo(attacker, target) : null;
			}
			return null;
		}

		/// <summary>
		/// The play patterns to weigh: sets of hand cards the play points pay for, the most
		/// expensive first, and no play at all.
		/// </summary>
		private List<List<int>> GetPlayPatterns(AIVirtualField root)
		{
			var patterns = new List<List<int>>();
			List<Tuple<int, List<int>>> sorted = AIHandPtnCalculator.CreateSortedPlayPtnList(this);
			var hashes = new HashSet<ulong>();
			int max = IsRunWeakLogic || LogicLevel == AI_LOGIC_LV.WEAK ? MAX_PLAY_PATTERNS_WEAK : MAX_PLAY_PATTERNS;
			for (int i = 0; i < sorted.Count && patterns.Count < max; i++)
			{
				List<int> ptn = sorted[i].second;
				if (ptn.Count == 0 || !hashes.Add(AIHandPtnCalculator.CalculatePlayPtnHash(this, ptn)))
				{
					continue;
				}
				patterns.Add(ptn);
			}
			patterns.Add(EmptyPlayPtn);
			return patterns;
		}

		/// <summary>
		/// Plays the pattern's cards on the field in order; false when one cannot be played. The
		/// bonus is what playing them is worth beyond the field they leave.
		/// </summary>
		private bool SimulatePlays(AIVirtualField field, List<int> playPtn, out float playBonus)
		{
			playBonus = 0f;
			for (int i = 0; i < playPtn.Count; i++)
			{
				AIVirtualCard card = field.AllyHandCards[playPtn[i]];
				List<int> currentPtn = playPtn.GetRange(0, i + 1);
				var situation = new AIPlayEvaluationInfo(card, null, null);
				if (card.BaseCard != null && !card.BaseCard.AreCanPlayConditionsFulfilled)
				{
					return false;
				}
				if (StyleQuery.IsPlayBreak(card, currentPtn, situation))
				{
					return false;
				}
				PlaySimulationType playType;
				int cost = card.GetUseCost(field.AllyPp, currentPtn, situation, out playType);
				if (cost < 0 || cost > field.AllyPp)
				{
					return false;
				}
				if ((card.IsUnit || card.IsAmulet) && field.IsInplayFull(true))
				{
					return false;
				}
				float? epValue = StyleQuery.GetEpValue(situation, currentPtn);
				playBonus += epValue ?? cost * PP_USE_VALUE;
				playBonus += StyleQuery.GetAllyPlayBonus(card, currentPtn, situation);
				if (!field.SimulatePlay(card, cost, currentPtn, situation))
				{
					return false;
				}
			}
			playBonus += StyleQuery.GetPlayptnBonus(field, playPtn);
			return true;
		}

		/// <summary>
		/// The best line: for each play pattern and each evolution (or none), the greedy attacks,
		/// weighed by the field they leave.
		/// </summary>
		private Plan FindBestPlan(AIVirtualField root)
		{
			Plan best = null;
			List<List<int>> patterns = GetPlayPatterns(root);
			for (int p = 0; p < patterns.Count; p++)
			{
				List<int> ptn = patterns[p];
				AIVirtualField played = root.Clone();
				played.BestPlayPtn = ptn;
				float playBonus;
				if (!SimulatePlays(played, ptn, out playBonus))
				{
					continue;
				}
				List<AIVirtualCard> evolveOptions = GetEvolveOptions(played);
				for (int e = 0; e < evolveOptions.Count; e++)
				{
					AIVirtualField field = played.Clone();
					AIVirtualCard evolveCard = null;
					float evolveCost = 0f;
					if (evolveOptions[e] != null)
					{
						evolveCard = FindSame(field, evolveOptions[e]);
						if (evolveCard == null || !field.SimulateEvolution(evolveCard, null))
						{
							continue;
						}
						evolveCost = EP_VALUE;
					}
					List<AIVirtualAttackInfo> attacks = SimulateGreedyAttacks(ref field, ptn);
					float value = field.Evaluate(ptn) + playBonus - evolveCost;
					if (best == null || IsLargerThan(value, best.Value))
					{
						best = new Plan { PlayPtn = ptn, EvolveCard = evolveCard, Attacks = attacks, Value = value };
					}
				}
			}
			return best;
		}

		/// <summary>
		/// No evolution, and every follower that could evolve now.
		/// </summary>
		private List<AIVirtualCard> GetEvolveOptions(AIVirtualField field)
		{
			var options = new List<AIVirtualCard> { null };
			for (int i = 0; i < field.AllyInplayCards.Count; i++)
			{
				if (field.AllyInplayCards[i].IsAbleEvolution())
				{
					options.Add(field.AllyInplayCards[i]);
				}
			}
			return options;
		}

		private static AIVirtualCard FindSame(AIVirtualField field, AIVirtualCard card)
		{
			List<AIVirtualCard> cards = field.CardListSet.AllReferableCards;
			for (int i = 0; i < cards.Count; i++)
			{
				if (cards[i].IsSameCard(card))
				{
					return cards[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Attacks one at a time, each time the one that leaves the field worth most, while one is
		/// worth more than not attacking.
		/// </summary>
		private List<AIVirtualAttackInfo> SimulateGreedyAttacks(ref AIVirtualField field, List<int> playPtn)
		{
			var attacks = new List<AIVirtualAttackInfo>();
			for (int step = 0; step < MAX_LETHAL_DEPTH; step++)
			{
				float current = field.Evaluate(playPtn);
				AIVirtualField bestField = null;
				AIVirtualAttackInfo bestAttack = null;
				float bestValue = current;
				List<AIVirtualAttackInfo> candidates = GetAttackCandidates(field, false);
				for (int i = 0; i < candidates.Count; i++)
				{
					AIVirtualField simulated = field.Clone();
					AIVirtualCard attacker = FindSame(simulated, candidates[i].Actor);
					AIVirtualCard target = FindSame(simulated, candidates[i].ActionTarget);
					if (attacker == null || target == null || !simulated.SimulateAttack(attacker, target, true))
					{
						continue;
					}
					float value = simulated.Evaluate(playPtn);
					if (IsLargerThan(value, bestValue))
					{
						bestValue = value;
						bestField = simulated;
						bestAttack = candidates[i];
					}
				}
				if (bestField == null)
				{
					break;
				}
				attacks.Add(bestAttack);
				field = bestField;
			}
			return attacks;
		}

		/// <summary>
		/// Every attack the ally side can make now; for the lethal search only those at the leader
		/// and at guards.
		/// </summary>
		private static List<AIVirtualAttackInfo> GetAttackCandidates(AIVirtualField field, bool isLethalOnly)
		{
			var candidates = new List<AIVirtualAttackInfo>();
			List<AIVirtualCard> attackers = field.AllyInplayCards;
			var targets = new List<AIVirtualCard> { field.EnemyClass };
			targets.AddRange(field.EnemyInplayCards);
			for (int i = 0; i < attackers.Count; i++)
			{
				AIVirtualCard attacker = attackers[i];
				if (!attacker.IsAttackable(EmptyPlayPtn))
				{
					continue;
				}
				for (int j = 0; j < targets.Count; j++)
				{
					AIVirtualCard target = targets[j];
					if (isLethalOnly && !target.IsLeader && !target.IsGuard)
					{
						continue;
					}
					var info = new AIVirtualAttackInfo(attacker, target);
					if (AIVirtualAttackSimulator.IsAttackPossible(field, info))
					{
						candidates.Add(info);
					}
				}
			}
			return candidates;
		}

		#endregion

		#region lethal

		/// <summary>
		/// A line that kills the opposing leader this turn: a play pattern, an evolution, then
		/// attacks at guards and at the leader. Null when there is none.
		/// </summary>
		private Plan FindLethalPlan(AIVirtualField root)
		{
			if (StyleQuery.IsDisableLethalCheck(root, EmptyPlayPtn, null))
			{
				return null;
			}
			List<List<int>> patterns = GetPlayPatterns(root);
			patterns.Remove(EmptyPlayPtn);
			patterns.Insert(0, EmptyPlayPtn);
			for (int p = 0; p < patterns.Count; p++)
			{
				List<int> ptn = patterns[p];
				AIVirtualField played = root.Clone();
				played.BestPlayPtn = ptn;
				float playBonus;
				if (!SimulatePlays(played, ptn, out playBonus))
				{
					continue;
				}
				if (played.EnemyClass.Life <= 0)
				{
					return new Plan { PlayPtn = ptn, IsLethal = true, Value = AIVirtualField.LETHAL_VALUE };
				}
				List<AIVirtualCard> evolveOptions = GetEvolveOptions(played);
				for (int e = 0; e < evolveOptions.Count; e++)
				{
					AIVirtualField field = played.Clone();
					AIVirtualCard evolveCard = null;
					if (evolveOptions[e] != null)
					{
						evolveCard = FindSame(field, evolveOptions[e]);
						if (evolveCard == null || !field.SimulateEvolution(evolveCard, null))
						{
							continue;
						}
					}
					var attacks = new List<AIVirtualAttackInfo>();
					if (field.EnemyClass.Life <= 0 || SearchLethalAttacks(field, attacks, 0))
					{
						return new Plan { PlayPtn = ptn, EvolveCard = evolveCard, Attacks = attacks, IsLethal = true, Value = AIVirtualField.LETHAL_VALUE };
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Depth-first: attacks at the leader first, at guards when they are in the way, until the
		/// leader dies. The attacks found are left in the list.
		/// </summary>
		private bool SearchLethalAttacks(AIVirtualField field, List<AIVirtualAttackInfo> attacks, int depth)
		{
			if (field.EnemyClass.Life <= 0)
			{
				return true;
			}
			if (depth >= MAX_LETHAL_DEPTH || MaxFaceDamage(field) < field.EnemyClass.Life && !HasAttackableGuard(field))
			{
				return false;
			}
			List<AIVirtualAttackInfo> candidates = GetAttackCandidates(field, true);
			candidates.Sort((a, b) => (b.ActionTarget.IsLeader ? 1 : 0).CompareTo(a.ActionTarget.IsLeader ? 1 : 0));
			for (int i = 0; i < candidates.Count; i++)
			{
				AIVirtualField simulated = field.Clone();
				AIVirtualCard attacker = FindSame(simulated, candidates[i].Actor);
				AIVirtualCard target = FindSame(simulated, candidates[i].ActionTarget);
				if (attacker == null || target == null || !simulated.SimulateAttack(attacker, target, false))
				{
					continue;
				}
				attacks.Add(candidates[i]);
				if (SearchLethalAttacks(simulated, attacks, depth + 1))
				{
					return true;
				}
				attacks.RemoveAt(attacks.Count - 1);
			}
			return false;
		}

		/// <summary>
		/// The most damage the ally followers could deal to the leader if nothing stood in the way.
		/// </summary>
		private static int MaxFaceDamage(AIVirtualField field)
		{
			int damage = 0;
			for (int i = 0; i < field.AllyInplayCards.Count; i++)
			{
				AIVirtualCard card = field.AllyInplayCards[i];
				if (card.IsAttackable(EmptyPlayPtn) && !card.IsCantAttackClass())
				{
					damage += card.SimulateAttackAmount(card.Attack, field.AllyAddDamageFromAll) * card.AttackableCount;
				}
			}
			return damage;
		}

		private static bool HasAttackableGuard(AIVirtualField field)
		{
			for (int i = 0; i < field.EnemyInplayCards.Count; i++)
			{
				if (field.EnemyInplayCards[i].IsGuard && !field.EnemyInplayCards[i].IsDead)
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		#region other judgements

		/// <summary>
		/// The hand cards to swap at the start: those the first turns cannot pay for.
		/// </summary>
		public void Mulligan(List<BattleCardBase> dstList, BattlePlayerBase selfBattlePlayer, BattlePlayerBase opponentBattlePlayer)
		{
			int maxKeepCost = selfBattlePlayer.IsGameFirst ? 2 : 3;
			for (int i = 0; i < selfBattlePlayer.HandCardList.Count; i++)
			{
				BattleCardBase card = selfBattlePlayer.HandCardList[i];
				if (card.Cost > maxKeepCost && !dstList.Contains(card))
				{
					dstList.Add(card);
				}
			}
		}

		/// <summary>
		/// How good the battle stands for the AI now.
		/// </summary>
		public float CalcFieldAdvantage()
		{
			UpdateAICurrentVirtualField();
			return CurrentVirtualField == null ? 0f : CurrentVirtualField.Evaluate(EmptyPlayPtn);
		}

		/// <summary>
		/// What destroying the card is worth to the AI: what it is worth on the field, less what it
		/// gives when it leaves; negative for the AI's own cards.
		/// </summary>
		public float Atk_EvaluateBattleCardOnErase(BattleCardBase card, List<int> playPtn, bool useStyle)
		{
			AIVirtualCard virtualCard = CurrentVirtualField == null ? null : CurrentVirtualField.SearchVirtualCard(card);
			if (virtualCard == null)
			{
				return 0f;
			}
			float value = virtualCard.EvaluateValueOnField(playPtn, true, true, false, useStyle) - virtualCard.EvaluateBreakValue(playPtn, true) - virtualCard.EvaluateLeaveValue(playPtn, true, null);
			return virtualCard.IsAlly ? -value : value;
		}

		/// <summary>
		/// What returning the card to its owner's hand is worth to the AI: what it is worth on the
		/// field, less what it is worth in hand and can be played again for.
		/// </summary>
		public float Atk_EvaluateBattleCardOnReturn(BattleCardBase card, List<int> playPtn, int restPp, bool useStyle)
		{
			AIVirtualCard virtualCard = CurrentVirtualField == null ? null : CurrentVirtualField.SearchVirtualCard(card);
			if (virtualCard == null)
			{
				return 0f;
			}
			float fieldValue = virtualCard.EvaluateValueOnField(playPtn, true, true, false, useStyle) - virtualCard.EvaluateLeaveValue(playPtn, true, null);
			float replayValue = virtualCard.BaseCost <= restPp ? HandBonusTagCollection.DEFAULT_HAND_BONUS + virtualCard.BaseCost * PP_USE_VALUE : HandBonusTagCollection.DEFAULT_HAND_BONUS;
			float value = fieldValue - replayValue;
			return virtualCard.IsAlly ? -value : value;
		}

		#endregion
	}
}
