/*
 * Keeps a virtual field and replays battle operations on it. Each Call method looks up the virtual
 * counterparts of the battle cards, runs the field's matching simulation and returns the pair it
 * was given untouched. Every call changes CurrentField, so calls must come in the order the battle
 * would make them.
 */
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// Carries operations out on a virtual field the way the battle would: plays, evolutions,
	/// attacks, a turn's end and the opponent's turn start. The pair passed in is passed on, since
	/// the battle sides themselves are never changed.
	/// </summary>
	public class AIOperationSimulatorAccessor
	{
		private readonly EnemyAI _ai;

		public AIVirtualField CurrentField { get; private set; }

		/// <summary>
		/// The one-argument constructor works on Clone of the AI's current virtual field, or on
		/// null when the AI has none.
		/// </summary>
		public AIOperationSimulatorAccessor(EnemyAI ai)
			: this(ai, ai.CurrentVirtualField != null ? ai.CurrentVirtualField.Clone() : null)
		{
		}

		public AIOperationSimulatorAccessor(EnemyAI ai, AIVirtualField field)
		{
			_ai = ai;
			CurrentField = field;
		}

		private List<AIVirtualCard> ToVirtualCards(List<BattleCardBase> cards)
		{
			var result = new List<AIVirtualCard>();
			// A null list gives an empty result, and battle cards with no virtual counterpart are
			// dropped.
			for (int i = 0; cards != null && i < cards.Count; i++)
			{
				AIVirtualCard card = CurrentField.SearchVirtualCard(cards[i]);
				if (card != null)
				{
					result.Add(card);
				}
			}
			return result;
		}

		public BattlePlayerPair CallPlay(BattlePlayerPair pair, BattleCardBase playCard, List<BattleCardBase> targets, List<int> playPtn)
		{
			AIVirtualCard card = CurrentField.SearchVirtualCard(playCard);
			// A card that is not on the virtual field leaves everything unchanged.
			if (card == null)
			{
				return pair;
			}
			PlaySimulationType playType;
			// The cost is worked out from the PP of the card's side and from the play pattern.
			int cost = card.GetUseCost(CurrentField.GetPp(card.IsAlly), playPtn, null, out playType);
			var situation = new AIPlayEvaluationInfo(card, null, null);
			// The targets are recorded with the default select type, so the played card's effects
			// aim at them.
			situation.SetTargetsInInfo(ToVirtualCards(targets), TargetSelectType.Default, AIScriptTokenArgType.TARGET_SELECT);
			CurrentField.SimulatePlay(card, cost, playPtn, situation);
			return pair;
		}

		public BattlePlayerPair CallEvolve(BattlePlayerPair pair, BattleCardBase evoCard, List<BattleCardBase> targets, List<int> playPtn)
		{
			AIVirtualCard card = CurrentField.SearchVirtualCard(evoCard);
			if (card != null)
			{
				var situation = new AIVirtualEvolutionInfo(card);
				situation.SetTargetsInInfo(ToVirtualCards(targets), TargetSelectType.Default, AIScriptTokenArgType.TARGET_SELECT);
				CurrentField.SimulateEvolution(card, situation);
			}
			return pair;
		}

		public BattlePlayerPair CallAttack(BattlePlayerPair pair, BattleCardBase attacker, BattleCardBase target, List<int> playPtn)
		{
			AIVirtualCard attackerCard = CurrentField.SearchVirtualCard(attacker);
			AIVirtualCard targetCard = CurrentField.SearchVirtualCard(target);
			// Nothing happens unless both the attacker and the target have virtual counterparts.
			if (attackerCard != null && targetCard != null)
			{
				CurrentField.SimulateAttack(attackerCard, targetCard, false);
			}
			return pair;
		}

		public BattlePlayerPair CallTurnEnd(BattlePlayerPair pair)
		{
			CurrentField.SimulateTurnEnd(true);
			return pair;
		}

		public BattlePlayerPair CallOpponentTurnStart(BattlePlayerPair pair)
		{
			CurrentField.SimulateTurnStart(false);
			return pair;
		}
	}
}
