using System;
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The actions the AI simulates on a virtual field: playing, summoning, evolving, attacking,
	/// destruction and the ends and starts of turns.
	/// </summary>
	public partial class AIVirtualField
	{
		private const int MAX_DESTROY_LOOP = 16;

		private static readonly AIPlayTagType[] PLAY_EFFECT_TAGS =
		{
			AIPlayTagType.PlayDestroy, AIPlayTagType.PlayDamage, AIPlayTagType.PlayHeal, AIPlayTagType.PlayBounce,
			AIPlayTagType.PlayBuff, AIPlayTagType.FanfareDamage, AIPlayTagType.FanfareBuff, AIPlayTagType.FanfareDestroy,
			AIPlayTagType.FanfareBounce, AIPlayTagType.AddDeck, AIPlayTagType.GiveBarrier, AIPlayTagType.PlayRecoverPP,
		};

		private static readonly AIPlayTagType[] EVOLUTION_EFFECT_TAGS =
		{
			AIPlayTagType.EvoDestroy, AIPlayTagType.EvoBuff, AIPlayTagType.EvoHeal, AIPlayTagType.EvoBanish,
			AIPlayTagType.EvoSubtractCountdown, AIPlayTagType.EvoRecoverPp, AIPlayTagType.EvoSetMaxLife, AIPlayTagType.EvoDiscard,
			AIPlayTagType.EvoMetamorphose, AIPlayTagType.EvoBounce, AIPlayTagType.EvoBarrier, AIPlayTagType.EvoToken,
			AIPlayTagType.EvoDamage,
		};

		private static readonly AIPlayTagType[] LASTWORD_EFFECT_TAGS =
		{
			AIPlayTagType.LastwordToken, AIPlayTagType.LastwordBuff, AIPlayTagType.LastwordDestroy, AIPlayTagType.LastwordDamage,
			AIPlayTagType.LastwordHeal, AIPlayTagType.LastwordMetamorphose, AIPlayTagType.LastwordBanish, AIPlayTagType.LastwordDraw,
			AIPlayTagType.LastwordAddDeck, AIPlayTagType.LastwordReanimate,
		};

		/// <summary>Whether the turn being simulated is the ally's.</summary>
		public bool IsAllyTurn { get; set; } = true;

		#region playing

		/// <summary>
		/// Plays the card from hand for the cost: pays it, puts a follower or amulet into play (or
		/// a spell into the cemetery), and runs the card's effects on playing. False when the card
		/// is not in hand or the points do not suffice.
		/// </summary>
		public bool SimulatePlay(AIVirtualCard card, int cost, List<int> playPtn, AISituationInfo situation)
		{
			if (card == null || !card.IsInHand || cost < 0 || cost > GetPp(card.IsAlly))
			{
				return false;
			}
			if (card.IsAlly)
			{
				AllyPp -= cost;
			}
			else
			{
				EnemyPp -= cost;
			}
			card.LeaveHand();
			PlayedCards.Add(card);
			if (situation == null)
			{
				situation = new AIPlayEvaluationInfo(card, null, null);
			}
			if (card.IsUnit || card.IsAmulet)
			{
				if (!Summon(card, playPtn, situation))
				{
					VirtualCemetery.AddCard(card.IsAlly);
				}
			}
			else
			{
				VirtualCemetery.AddCard(card.IsAlly);
			}
			SkillActivateCountRecorder.IncrementPlay(card, playPtn);
			ExecuteTags(card, PLAY_EFFECT_TAGS, playPtn, situation);
			List<int> tokenIds = AIPlayTokenSimulationUtility.GetAllTokenIdsWhenPlay(this, card, playPtn ?? EnemyAI.EmptyPlayPtn, situation, true);
			if (tokenIds != null && tokenIds.Count > 0)
			{
				AISummonTokenUtility.SummonTokenOnVirtualField(tokenIds, card, this, situation, card.IsAlly, AISummonTokenUtility.TokenType.Default);
			}
			AIAttachTagExecutingInformation information = null;
			AIAttachSkillUtility.AttachTagAndStyleWhenPlayCard(situation, this, playPtn, false, ref information);
			if (information != null)
			{
				AIAttachSkillUtility.ExecuteAttachTagOnField(information, this, null);
			}
			AINecromanceUtility.NecromanceWhenPlay(card, this, playPtn);
			ExecuteTagsWhenCardDestroyed();
			CardListSet.MarkDirty();
			return true;
		}

		/// <summary>
		/// Puts a card into play on its side: the summon effects of the cards there fire. False when
		/// the side has no room.
		/// </summary>
		public bool Summon(AIVirtualCard card, List<int> playPtn, AISituationInfo situation)
		{
			List<AIVirtualCard> inplay = GetInplayCards(card.IsAlly);
			if (inplay.Count >= BattlePlayerBase.MAX_INPLAY)
			{
				return false;
			}
			card.EnterField();
			inplay.Add(card);
			CardListSet.MarkDirty();
			if (situation != null)
			{
				situation.AddSummonCard(card);
			}
			SkillActivateCountRecorder.UpdateWhenSummonCardInSimulation(card);
			List<AIVirtualCard> holders = CardListSet.BothClassAndInplayCards;
			for (int i = 0; i < holders.Count; i++)
			{
				SummonTagCollection summonTags = holders[i].TagCollectionContainer.SummonTags;
				if (summonTags != null && holders[i] != card)
				{
					summonTags.ExecuteWhenSummon(holders[i], card, this, playPtn ?? BestPlayPtn, situation);
				}
			}
			AIAttachTagExecutingInformation information = AIAttachSkillUtility.GetSummonAttachTagExecutingInfo(card, this, playPtn ?? BestPlayPtn, CardListSet.BothClassAndInplayCards.IndexOf(card), situation);
			if (information != null)
			{
				AIAttachSkillUtility.ExecuteAttachTagOnField(information, this, null, null, new List<AIVirtualCard> { card });
			}
			AIRallySimulationUtility.ExecuteAppendRallyCount(this, new List<AIVirtualCard> { card });
			AINecromanceUtility.NecromanceWhenSummon(card, this, playPtn ?? BestPlayPtn);
			return true;
		}

		/// <summary>
		/// The card in play goes back to its owner's hand as it is printed; with the hand full it
		/// goes to the cemetery instead. No last words run.
		/// </summary>
		public void ReturnToHand(AIVirtualCard card)
		{
			List<AIVirtualCard> inplay = GetInplayCards(card.IsAlly);
			if (!inplay.Remove(card))
			{
				return;
			}
			card.Leave();
			CardListSet.MarkDirty();
			SkillActivateCountRecorder.UpdateWhenLeaveCardInSimulation(card);
			if (card.IsAlly && CountAllyHandCards() < BattlePlayerBase.MAX_HAND)
			{
				card.ResetToPrinted();
				card.AddToHand();
			}
			else
			{
				VirtualCemetery.AddCard(card.IsAlly);
			}
		}

		/// <summary>
		/// The card becomes the card of the id in its place: the old one leaves without its last
		/// words and the new one comes in as if just summoned. An unknown id changes nothing.
		/// </summary>
		public void Metamorphose(AIVirtualCard card, int cardId, AISituationInfo situation)
		{
			if (card == null || card.IsLeader || card.IsDead || AI == null || AI.tokenManager == null)
			{
				return;
			}
			AIVirtualCard after = ParamQuery.processToken(AI.tokenManager.GetTokenFromId(cardId, card.IsAlly), this, situation);
			if (after == null)
			{
				return;
			}
			List<AIVirtualCard> inplay = GetInplayCards(card.IsAlly);
			int index = inplay.IndexOf(card);
			if (index >= 0)
			{
				card.Leave();
				SkillActivateCountRecorder.UpdateWhenLeaveCardInSimulation(card);
				after.EnterField();
				inplay[index] = after;
				SkillActivateCountRecorder.UpdateWhenSummonCardInSimulation(after);
				CardListSet.MarkDirty();
				return;
			}
			index = AllyHandCards.IndexOf(card);
			if (index >= 0 && card.IsInHand)
			{
				card.LeaveHand();
				after.AddToHand();
				AllyHandCards[index] = after;
				CardListSet.MarkDirty();
			}
		}

		/// <summary>
		/// How many cards the ally holds now (cards played in the simulation are no longer held).
		/// </summary>
		public int CountAllyHandCards()
		{
			int count = 0;
			for (int i = 0; i < AllyHandCards.Count; i++)
			{
				if (AllyHandCards[i].IsInHand)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Evolves the follower with an evolution point and runs its effects on evolving. False when
		/// it cannot evolve now.
		/// </summary>
		public bool SimulateEvolution(AIVirtualCard card, AISituationInfo situation)
		{
			if (card == null || !card.IsAbleEvolution())
			{
				return false;
			}
			AllyEp--;
			IsUsedEvoThisTurn = true;
			card.Evolve();
			if (situation == null)
			{
				situation = new AIVirtualEvolutionInfo(card);
			}
			ExecuteTags(card, EVOLUTION_EFFECT_TAGS, BestPlayPtn, situation);
			var choice = card.TagCollectionContainer.GetTagCollection(AIPlayTagType.EvoChoice, true) as ChoiceTagCollection;
			if (choice != null)
			{
				choice.Execute(card, this, situation);
			}
			AIAttachTagExecutingInformation information = AIAttachSkillUtility.GetWhenEvoAttachTagExecutingInfo(card.BaseCard, null, this);
			if (information != null)
			{
				AIAttachSkillUtility.ExecuteAttachTagOnField(information, this, null);
			}
			AINecromanceUtility.NecromanceWhenEvo(card, this, BestPlayPtn);
			ExecuteTagsWhenCardDestroyed();
			CardListSet.MarkDirty();
			return true;
		}

		/// <summary>
		/// A skill evolves the follower: no evolution point is spent.
		/// </summary>
		public bool EvolveBySkill(AIVirtualCard card, AISituationInfo situation)
		{
			if (card == null || card.IsDead || card.IsEvolved || !card.IsUnit)
			{
				return false;
			}
			card.Evolve();
			ExecuteTags(card, EVOLUTION_EFFECT_TAGS, BestPlayPtn, situation ?? new AIVirtualEvolutionInfo(card));
			ExecuteTagsWhenCardDestroyed();
			CardListSet.MarkDirty();
			return true;
		}

		/// <summary>
		/// The attacker attacks the target; false when the attack did not happen.
		/// </summary>
		public bool SimulateAttack(AIVirtualCard attacker, AIVirtualCard target, bool useAttackLeaderPreCheck)
		{
			var info = new AIVirtualAttackInfo(attacker, target);
			bool isAttackerUsed = false;
			bool result = AIVirtualAttackSimulator.ExecuteAttack(info, this, useAttackLeaderPreCheck, ref isAttackerUsed);
			ExecuteTagsWhenCardDestroyed();
			CardListSet.MarkDirty();
			return result;
		}

		private void ExecuteTags(AIVirtualCard owner, AIPlayTagType[] types, List<int> playPtn, AISituationInfo situation)
		{
			for (int i = 0; i < types.Length; i++)
			{
				if (!owner.TagCollectionContainer.HasTag(types[i]))
				{
					continue;
				}
				TagCollection tags = owner.TagCollectionContainer.GetTagCollection(types[i]);
				for (int j = 0; j < tags.TagList.Count; j++)
				{
					AIPlayTag tag = tags.TagList[j];
					if (tag.Type == types[i] && tag.CheckCondition(owner, playPtn, this, situation))
					{
						tag.ArgumentExpressions.Execute(owner, this, playPtn, situation);
					}
				}
			}
		}

		#endregion

		#region destruction and damage

		/// <summary>
		/// Cards destroyed by now leave play (to the cemetery) and their last words and what waits
		/// on destruction run, until no more cards are destroyed.
		/// </summary>
		public void ExecuteTagsWhenCardDestroyed()
		{
			for (int loop = 0; loop < MAX_DESTROY_LOOP; loop++)
			{
				List<AIVirtualCard> destroyed = null;
				CollectDestroyed(AllyInplayCards, ref destroyed);
				CollectDestroyed(EnemyInplayCards, ref destroyed);
				if (destroyed == null)
				{
					break;
				}
				CardListSet.MarkDirty();
				for (int i = 0; i < destroyed.Count; i++)
				{
					AIVirtualCard card = destroyed[i];
					CardListSet.AddDestroyedCard(card);
					VirtualCemetery.AddCard(card.IsAlly);
					SkillActivateCountRecorder.UpdateWhenLeaveCardInSimulation(card);
					ExecuteTags(card, LASTWORD_EFFECT_TAGS, BestPlayPtn, null);
					if (card.TagCollectionContainer.HasTag(AIPlayTagType.GiveTag))
					{
						(card.TagCollectionContainer.GetTagCollection(AIPlayTagType.GiveTag) as GiveTagTagCollection).ExecuteGiveTag(card, BestPlayPtn, AIScriptTokenArgType.WHEN_DESTROY, null);
					}
					AIRemoveTagUtility.RegisterWhenLastwordRemoveTag(card, this, null);
					AINecromanceUtility.NecromanceWhenDestroy(card, this, BestPlayPtn);
				}
				while (_whenBreakQueue.Count > 0)
				{
					_whenBreakQueue.Dequeue()();
				}
			}
		}

		private static void CollectDestroyed(List<AIVirtualCard> inplay, ref List<AIVirtualCard> destroyed)
		{
			for (int i = inplay.Count - 1; i >= 0; i--)
			{
				if (inplay[i].IsDead)
				{
					destroyed = AIParamQuery.AddElementToList(inplay[i], destroyed, false);
					inplay.RemoveAt(i);
				}
			}
			if (destroyed != null)
			{
				destroyed.Reverse();
			}
		}

		/// <summary>
		/// Cards that took damage and lived run their survive effects once for every time.
		/// </summary>
		public void ApplySurvivedSkillsAll(AISituationInfo situation, List<int> playPtn)
		{
			List<AIVirtualCard> cards = CardListSet.BothClassAndInplayCards;
			List<AIVirtualCard> survivors = null;
			for (int i = 0; i < cards.Count; i++)
			{
				if (!cards[i].IsDead && cards[i].DamagedIncrement > 0)
				{
					survivors = AIParamQuery.AddElementToList(cards[i], survivors, false);
				}
			}
			if (survivors == null)
			{
				return;
			}
			var increments = new int[survivors.Count];
			for (int i = 0; i < survivors.Count; i++)
			{
				increments[i] = survivors[i].DamagedIncrement;
			}
			for (int i = 0; i < cards.Count; i++)
			{
				SurvivedTagCollection survivedTags = cards[i].TagCollectionContainer.SurvivedTags;
				if (survivedTags == null || cards[i].IsDead)
				{
					continue;
				}
				for (int j = 0; j < survivors.Count; j++)
				{
					survivors[j].DamagedIncrement = increments[j];
				}
				survivedTags.ApplyAllSurvivedSkills(cards[i], this, survivors, playPtn, situation);
			}
			for (int i = 0; i < survivors.Count; i++)
			{
				survivors[i].DamagedIncrement = 0;
			}
			ExecuteTagsWhenCardDestroyed();
		}

		/// <summary>
		/// Whether the card's own tags destroy it when it attacks.
		/// </summary>
		public bool CheckDestroyByAttackTags(AIVirtualAttackInfo info, AIVirtualCard card)
		{
			if (card == null || !card.TagCollectionContainer.HasTag(AIPlayTagType.AttackDestroy))
			{
				return false;
			}
			TagCollection tags = card.TagCollectionContainer.GetTagCollection(AIPlayTagType.AttackDestroy);
			for (int i = 0; i < tags.TagList.Count; i++)
			{
				if (tags.TagList[i].Type == AIPlayTagType.AttackDestroy && tags.TagList[i].CheckCondition(card, BestPlayPtn, this, info))
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		#region turns

		/// <summary>
		/// The side's turn ends: its turn-end effects run, temporary buffs and tags end.
		/// </summary>
		public void SimulateTurnEnd(bool isAlly)
		{
			List<AIVirtualCard> cards = new List<AIVirtualCard>(CardListSet.BothClassAndInplayCards);
			for (int i = 0; i < cards.Count; i++)
			{
				AIVirtualCard card = cards[i];
				TurnEndTagCollection turnEnd = card.TagCollectionContainer.TurnEndTags;
				if (turnEnd != null)
				{
					turnEnd.ExecuteTurnEnd(card, this, BestPlayPtn, card.IsAlly == isAlly);
				}
			}
			ExecuteTagsWhenCardDestroyed();
			cards = new List<AIVirtualCard>(CardListSet.BothClassAndInplayCards);
			for (int i = 0; i < cards.Count; i++)
			{
				AIAttachSkillUtility.RemoveTemporarilyAttachedTag(cards[i], AIScriptTokenArgType.WHEN_TURNEND, this);
				if (cards[i].IsAlly == isAlly)
				{
					cards[i].EndOwnerTurn();
				}
			}
			AIRemoveTagUtility.RegisterWhenTurnEndRemoveTag(this, AI != null ? AI.RemovedTagCollection : null, isAlly);
			IsAllyTurn = !isAlly;
			CardListSet.MarkDirty();
		}

		/// <summary>
		/// The side's turn starts: its cards may attack again and its countdowns go down.
		/// </summary>
		public void SimulateTurnStart(bool isAlly)
		{
			IsAllyTurn = isAlly;
			List<AIVirtualCard> inplay = new List<AIVirtualCard>(GetInplayCards(isAlly));
			for (int i = 0; i < inplay.Count; i++)
			{
				inplay[i].StartOwnerTurn();
				if (inplay[i].IsCountdownAmulet)
				{
					inplay[i].ChantCountDown(null, 1);
				}
			}
			GetClass(isAlly).StartOwnerTurn();
			ExecuteTagsWhenCardDestroyed();
			CardListSet.MarkDirty();
		}

		#endregion
	}
}
