using System;
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The battle as the AI simulates it: both leaders, the cards in play, the AI's hand, the
	/// opponent's hand as far as it is known, play and evolution points. Built from the battle's
	/// real state and copied for every line of play the AI weighs.
	/// </summary>
	public partial class AIVirtualField
	{
		private readonly List<AIVirtualCard> _evaluationPlayedCards = new List<AIVirtualCard>();
		private Queue<Action> _whenBreakQueue = new Queue<Action>();

		public EnemyAI AI { get; private set; }
		public AIParamQuery ParamQuery { get; private set; }

		public BattlePlayerBase AllyBattlePlayer { get; private set; }
		public BattlePlayerBase EnemyBattlePlayer { get; private set; }

		public AIVirtualCard AllyClass { get; private set; }
		public AIVirtualCard EnemyClass { get; private set; }
		public List<AIVirtualCard> AllyInplayCards { get; private set; }
		public List<AIVirtualCard> EnemyInplayCards { get; private set; }
		/// <summary>The AI's hand in the battle's order; a card played in the simulation stays in
		/// its place but is no longer in hand.</summary>
		public List<AIVirtualCard> AllyHandCards { get; private set; }
		public List<EnemyHandVirtualCard> EnemyHandCards { get; private set; }

		public int AllyDeckCount { get; set; }
		public int OpponentDeckCount { get; set; }
		public int AllyPp { get; set; }
		public int AllyPpTotal { get; set; }
		public int EnemyPp { get; set; }
		public int EnemyPpTotal { get; set; }
		public int AllyEp { get; set; }
		public int EnemyEp { get; set; }
		/// <summary>Whether the ally has waited long enough in the game to evolve.</summary>
		public bool IsAllyEvolveTurn { get; set; }
		public bool IsUsedEvoThisTurn { get; set; }
		public int AllyRallyCount { get; private set; }
		public int EnemyRallyCount { get; private set; }

		/// <summary>The play pattern (indexes into AllyHandCards) the field is weighed for.</summary>
		public List<int> BestPlayPtn { get; set; }
		public AIPlayPtnRecord PlayPtnRecord { get; private set; }
		public CardListsForReference CardListSet { get; private set; }

		/// <summary>Worth the simulated actions add beyond the state they leave.</summary>
		public float SimulationExtraBonus { get; set; }
		/// <summary>How many attacks the simulation made.</summary>
		public int ActionLength { get; set; }
		public int AllyAddDamageFromAll { get; set; }
		public int EnemyAddDamageFromAll { get; set; }
		public List<AIRemoveBarrierSimulationInfo> AllAttackBarrierList { get; set; }

		public AIHealRecorderCollection HealRecorderCollection { get; private set; }
		public AISkillActivateCountRecorder SkillActivateCountRecorder { get; private set; }
		public AIVirtualCemetery VirtualCemetery { get; private set; }

		/// <summary>The cards played so far in this simulation, in order.</summary>
		public List<AIVirtualCard> PlayedCards { get; private set; }

		private AIVirtualField(EnemyAI ai, AIParamQuery paramQuery)
		{
			AI = ai;
			ParamQuery = paramQuery;
			AllyInplayCards = new List<AIVirtualCard>();
			EnemyInplayCards = new List<AIVirtualCard>();
			AllyHandCards = new List<AIVirtualCard>();
			EnemyHandCards = new List<EnemyHandVirtualCard>();
			PlayedCards = new List<AIVirtualCard>();
			BestPlayPtn = EnemyAI.EmptyPlayPtn;
			CardListSet = new CardListsForReference(this);
			PlayPtnRecord = new AIPlayPtnRecord(this);
		}

		#region building

		/// <summary>
		/// The field of the battle now, seen from the ally side.
		/// </summary>
		public static AIVirtualField Create(EnemyAI ai, AIParamQuery paramQuery, BattlePlayerBase ally, BattlePlayerBase enemy, AIVirtualFieldBuildParameterCollction buildParameter)
		{
			var field = new AIVirtualField(ai, paramQuery);
			field.AllyBattlePlayer = ally;
			field.EnemyBattlePlayer = enemy;
			field.AllyClass = new AIVirtualCard(ally.Class, field);
			field.EnemyClass = new AIVirtualCard(enemy.Class, field);
			for (int i = 0; i < ally.InPlayCards.Count; i++)
			{
				field.AllyInplayCards.Add(new AIVirtualCard(ally.InPlayCards[i], field));
			}
			for (int i = 0; i < enemy.InPlayCards.Count; i++)
			{
				field.EnemyInplayCards.Add(new AIVirtualCard(enemy.InPlayCards[i], field));
			}
			for (int i = 0; i < ally.HandCardList.Count; i++)
			{
				field.AllyHandCards.Add(new AIVirtualCard(ally.HandCardList[i], field));
			}
			for (int i = 0; i < enemy.HandCardList.Count; i++)
			{
				field.EnemyHandCards.Add(new EnemyHandVirtualCard(enemy.HandCardList[i], field));
			}
			field.AllyDeckCount = ally.DeckCardList.Count;
			field.OpponentDeckCount = enemy.DeckCardList.Count;
			field.AllyPp = ally.Pp;
			field.AllyPpTotal = ally.PpTotal;
			field.EnemyPp = enemy.Pp;
			field.EnemyPpTotal = enemy.PpTotal;
			field.AllyEp = ally.CurrentEpCount;
			field.EnemyEp = enemy.CurrentEpCount;
			field.IsAllyEvolveTurn = ally.EvolveWaitTurnCount == 0;
			field.IsUsedEvoThisTurn = ally.IsTurnEvolved;
			field.AllyRallyCount = ally.RallyCount;
			field.EnemyRallyCount = enemy.RallyCount;
			field.VirtualCemetery = new AIVirtualCemetery(ally.CemeteryList.Count, enemy.CemeteryList.Count);
			field.HealRecorderCollection = buildParameter.HealRecorderCollection != null ? buildParameter.HealRecorderCollection.Clone() : new AIHealRecorderCollection();
			field.InitializeTags(buildParameter);
			field.SkillActivateCountRecorder = new AISkillActivateCountRecorder();
			field.SkillActivateCountRecorder.UpdateFromVirtualField(field);
			return field;
		}

		/// <summary>
		/// A field for a simulation that starts from the sides of the pair, weighed for the play
		/// pattern.
		/// </summary>
		public static AIVirtualField CreateTemporaryVirtualField(EnemyAI ai, AIParamQuery paramQuery, AIStyleQuery styleQuery, BattlePlayerPair pair, List<int> playPtn, AIVirtualFieldBuildParameterCollction buildParameter)
		{
			AIVirtualField field = Create(ai, paramQuery, pair.Self, pair.Opponent, buildParameter);
			field.BestPlayPtn = playPtn ?? EnemyAI.EmptyPlayPtn;
			return field;
		}

		private void InitializeTags(AIVirtualFieldBuildParameterCollction buildParameter)
		{
			List<AIVirtualCard> cards = CardListSet.AllReferableCards;
			for (int i = 0; i < cards.Count; i++)
			{
				cards[i].InitializeTags(ParamQuery, buildParameter.AttachedTagCollection, buildParameter.RemovedTagCollection);
			}
			for (int i = 0; i < EnemyHandCards.Count; i++)
			{
				EnemyHandCards[i].InitializeTags(ParamQuery, buildParameter.AttachedTagCollection, buildParameter.RemovedTagCollection);
			}
			if (buildParameter.AttachedTagCollection != null)
			{
				buildParameter.AttachedTagCollection.ApplyToField(this);
			}
			CardListSet.MarkDirty();
		}

		/// <summary>
		/// A copy to simulate on; the battle players and the AI are shared.
		/// </summary>
		public AIVirtualField Clone()
		{
			var clone = new AIVirtualField(AI, ParamQuery);
			clone.AllyBattlePlayer = AllyBattlePlayer;
			clone.EnemyBattlePlayer = EnemyBattlePlayer;
			clone.AllyClass = new AIVirtualCard(AllyClass, clone);
			clone.EnemyClass = new AIVirtualCard(EnemyClass, clone);
			var copies = new Dictionary<AIVirtualCard, AIVirtualCard>();
			for (int i = 0; i < AllyHandCards.Count; i++)
			{
				var copy = new AIVirtualCard(AllyHandCards[i], clone);
				copies[AllyHandCards[i]] = copy;
				clone.AllyHandCards.Add(copy);
			}
			for (int i = 0; i < AllyInplayCards.Count; i++)
			{
				AIVirtualCard copy;
				if (!copies.TryGetValue(AllyInplayCards[i], out copy))
				{
					copy = new AIVirtualCard(AllyInplayCards[i], clone);
				}
				clone.AllyInplayCards.Add(copy);
			}
			for (int i = 0; i < EnemyInplayCards.Count; i++)
			{
				clone.EnemyInplayCards.Add(new AIVirtualCard(EnemyInplayCards[i], clone));
			}
			for (int i = 0; i < EnemyHandCards.Count; i++)
			{
				clone.EnemyHandCards.Add(new EnemyHandVirtualCard(EnemyHandCards[i], clone));
			}
			for (int i = 0; i < PlayedCards.Count; i++)
			{
				AIVirtualCard copy;
				clone.PlayedCards.Add(copies.TryGetValue(PlayedCards[i], out copy) ? copy : new AIVirtualCard(PlayedCards[i], clone));
			}
			clone.AllyDeckCount = AllyDeckCount;
			clone.OpponentDeckCount = OpponentDeckCount;
			clone.AllyPp = AllyPp;
			clone.AllyPpTotal = AllyPpTotal;
			clone.EnemyPp = EnemyPp;
			clone.EnemyPpTotal = EnemyPpTotal;
			clone.AllyEp = AllyEp;
			clone.EnemyEp = EnemyEp;
			clone.IsAllyEvolveTurn = IsAllyEvolveTurn;
			clone.IsUsedEvoThisTurn = IsUsedEvoThisTurn;
			clone.AllyRallyCount = AllyRallyCount;
			clone.EnemyRallyCount = EnemyRallyCount;
			clone.BestPlayPtn = BestPlayPtn;
			clone.SimulationExtraBonus = SimulationExtraBonus;
			clone.ActionLength = ActionLength;
			clone.AllyAddDamageFromAll = AllyAddDamageFromAll;
			clone.EnemyAddDamageFromAll = EnemyAddDamageFromAll;
			clone.AllAttackBarrierList = AllAttackBarrierList == null ? null : new List<AIRemoveBarrierSimulationInfo>(AllAttackBarrierList);
			clone.HealRecorderCollection = HealRecorderCollection.Clone();
			clone.SkillActivateCountRecorder = SkillActivateCountRecorder.Clone();
			clone.VirtualCemetery = VirtualCemetery.Clone();
			clone.CardListSet.CopyHistoryFrom(CardListSet, clone);
			return clone;
		}

		#endregion

		#region finding cards

		/// <summary>
		/// The virtual card of the battle card on this field; null when it is not here.
		/// </summary>
		public AIVirtualCard SearchVirtualCard(BattleCardBase battleCard)
		{
			if (battleCard == null)
			{
				return null;
			}
			List<AIVirtualCard> cards = CardListSet.AllReferableCards;
			for (int i = 0; i < cards.Count; i++)
			{
				if (cards[i].IsEqual(battleCard))
				{
					return cards[i];
				}
			}
			for (int i = 0; i < EnemyHandCards.Count; i++)
			{
				if (EnemyHandCards[i].IsEqual(battleCard))
				{
					return EnemyHandCards[i];
				}
			}
			return null;
		}

		public List<AIVirtualCard> GetInplayCards(bool isAlly)
		{
			return isAlly ? AllyInplayCards : EnemyInplayCards;
		}

		public AIVirtualCard GetClass(bool isAlly)
		{
			return isAlly ? AllyClass : EnemyClass;
		}

		public int GetPp(bool isAlly)
		{
			return isAlly ? AllyPp : EnemyPp;
		}

		public bool IsInplayFull(bool isAlly)
		{
			return GetInplayCards(isAlly).Count >= BattlePlayerBase.MAX_INPLAY;
		}

		#endregion

		#region play pattern costs

		/// <summary>
		/// While play costs are weighed, a card counts as played for the cards after it.
		/// </summary>
		public void UpdateVirtualFieldWhenEvaluation(AIVirtualCard card, List<int> playPtn)
		{
			if (!_evaluationPlayedCards.Contains(card))
			{
				_evaluationPlayedCards.Add(card);
			}
		}

		public void ResetVirtualFieldAfterEvaluation()
		{
			_evaluationPlayedCards.Clear();
		}

		/// <summary>
		/// How many cards count as played: those played in the simulation and those counted while
		/// costs are weighed.
		/// </summary>
		public int GetPlayedCount(bool isAlly)
		{
			int count = 0;
			for (int i = 0; i < PlayedCards.Count; i++)
			{
				if (PlayedCards[i].IsAlly == isAlly)
				{
					count++;
				}
			}
			if (isAlly)
			{
				count += _evaluationPlayedCards.Count;
			}
			return count;
		}

		#endregion

		public void AddRallyCount(int count, bool isAlly)
		{
			if (isAlly)
			{
				AllyRallyCount += count;
			}
			else
			{
				EnemyRallyCount += count;
			}
		}

		/// <summary>
		/// Puts an effect off until the cards destroyed now have all left play.
		/// </summary>
		public void RegistWhenBreakSKill(Action<Queue<Action>> register)
		{
			if (register != null)
			{
				register(_whenBreakQueue);
			}
		}
	}
}
