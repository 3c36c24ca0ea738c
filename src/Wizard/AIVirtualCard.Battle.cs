using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// What happens to a virtual card in a simulated battle: damage, healing, buffs, clashes,
	/// evolution and leaving play.
	/// </summary>
	public partial class AIVirtualCard
	{
		#region zones

		/// <summary>
		/// The card leaves the hand to be played.
		/// </summary>
		public void LeaveHand()
		{
			IsInHand = false;
		}

		/// <summary>
		/// The card goes to its owner's hand (the AI's hand holds only the AI's own cards; the
		/// opponent's returned cards are only counted as gone).
		/// </summary>
		public void AddToHand()
		{
			IsInHand = true;
			IsOnField = false;
			_isDestroyed = false;
			if (_field != null && IsAlly && !_field.AllyHandCards.Contains(this) && _field.CountAllyHandCards() < BattlePlayerBase.MAX_HAND)
			{
				_field.AllyHandCards.Add(this);
				_field.CardListSet.MarkDirty();
			}
		}

		/// <summary>
		/// The card loses what happened to it in play: stats, evolution and the abilities it was
		/// given go back to the printed card.
		/// </summary>
		public void ResetToPrinted()
		{
			if (BaseCard == null || BaseCard.BaseParameter == null)
			{
				return;
			}
			CardParameter printed = BaseCard.BaseParameter;
			Attack = printed.Atk;
			Life = printed.Life;
			MaxLife = printed.Life;
			Cost = printed.Cost;
			IsEvolved = false;
			BuffCount = 0;
			DamagedIncrement = 0;
			_tempAttackBuff = 0;
			_tempLifeBuff = 0;
			_isCantAttackClass = false;
		}

		/// <summary>
		/// The card comes into play now; it may not attack this turn unless an ability lets it.
		/// </summary>
		public void EnterField()
		{
			IsInHand = false;
			IsOnField = true;
			_isDestroyed = false;
			IsFirstTurn = true;
			IsSelfTurn = _field == null || IsAlly == _field.IsAllyTurn;
			AttackableCount = MaxAttackableCount;
			_isCantAttackClass = false;
		}

		/// <summary>
		/// The owner's turn begins: the card may attack again.
		/// </summary>
		public void StartOwnerTurn()
		{
			IsFirstTurn = false;
			IsSelfTurn = true;
			AttackableCount = MaxAttackableCount;
			_isCantAttackClass = BaseCard != null && BaseCard.SkillApplyInformation != null && BaseCard.SkillApplyInformation.IsCantAttackClass;
		}

		/// <summary>
		/// The owner's turn ends.
		/// </summary>
		public void EndOwnerTurn()
		{
			IsSelfTurn = false;
			RemoveTempBuff();
		}

		/// <summary>
		/// Gives an ability keyword.
		/// </summary>
		public void GiveSkill(AIScriptTokenArgType skill)
		{
			switch (skill)
			{
			case AIScriptTokenArgType.GUARD:
				IsGuard = true;
				break;
			case AIScriptTokenArgType.KILLER:
				IsKiller = true;
				break;
			case AIScriptTokenArgType.DRAIN:
				IsDrain = true;
				break;
			case AIScriptTokenArgType.RUSH:
				IsRush = true;
				break;
			case AIScriptTokenArgType.QUICK:
				IsQuick = true;
				_isCantAttackClass = false;
				break;
			case AIScriptTokenArgType.SNEAK:
				IsSneak = true;
				break;
			case AIScriptTokenArgType.NOT_BE_ATTACKED:
				IsSneak = true;
				break;
			}
		}

		#endregion

		#region attack rules

		/// <summary>
		/// Whether the card can still attack this turn.
		/// </summary>
		public bool IsAttackable(List<int> playPtn)
		{
			if (!IsUnit || IsLeader || !IsOnField || IsDead || IsCantAttack || AttackableCount <= 0 || Attack < 0)
			{
				return false;
			}
			if (TagCollectionContainer.HasTag(AIPlayTagType.CantAttack))
			{
				var cantAttack = TagCollectionContainer.GetTagCollection(AIPlayTagType.CantAttack) as CantAttackTagCollection;
				if (cantAttack.IsCantAttack(this, playPtn, null))
				{
					return false;
				}
			}
			return !IsFirstTurn || IsQuick || IsRush || IsEvolved;
		}

		/// <summary>
		/// Whether the card may not attack the opposing leader.
		/// </summary>
		public bool IsCantAttackClass()
		{
			return _isCantAttackClass || (IsFirstTurn && !IsQuick);
		}

		public void SetCantAttackClass(bool isCantAttackClass)
		{
			_isCantAttackClass = isCantAttackClass;
		}

		/// <summary>
		/// Whether the attacker may not attack this card: ambush, its own tags, or a tag of the
		/// attacker's opponents that keeps it from attack.
		/// </summary>
		public bool IsCantUnderAttack(AIParamQuery query, AIVirtualCard attacker, List<int> playPtn, AIVirtualField field)
		{
			if (IsSneak || IsAmulet)
			{
				return true;
			}
			if (BaseCard != null && BaseCard.SkillApplyInformation != null && BaseCard.SkillApplyInformation.IsNotBeAttacked && IsOnField)
			{
				return true;
			}
			if (TagCollectionContainer.HasTag(AIPlayTagType.CantBeAttacked))
			{
				var cantBeAttacked = TagCollectionContainer.GetTagCollection(AIPlayTagType.CantBeAttacked) as CantBeAttackedTagCollection;
				if (attacker != null && cantBeAttacked.CantBeAttacked(this, attacker, playPtn, field ?? _field))
				{
					return true;
				}
			}
			if (TagCollectionContainer.HasTag(AIPlayTagType.SurvivedCantUnderAttack) && DamagedIncrement > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Whether the card can evolve now with an evolution point.
		/// </summary>
		public bool IsAbleEvolution()
		{
			if (!IsAlly || !IsUnit || IsLeader || !IsOnField || IsDead || IsEvolved || _field == null)
			{
				return false;
			}
			if (BaseCard != null && BaseCard.SkillApplyInformation != null && BaseCard.SkillApplyInformation.IsCantEvolution)
			{
				return false;
			}
			return _field.AllyEp > 0 && _field.IsAllyEvolveTurn && !_field.IsUsedEvoThisTurn;
		}

		/// <summary>
		/// Whether destroying this card is better left to the end of the turn (its last word helps
		/// the side that destroys it less than its break bonus).
		/// </summary>
		public bool IsBreakLast(List<int> playPtn)
		{
			return TagCollectionContainer.HasTag(AIPlayTagType.BreakLast) || (TagCollectionContainer.HasTag(AIPlayTagType.IgnoreBreak)
				&& (TagCollectionContainer.GetTagCollection(AIPlayTagType.IgnoreBreak) as IgnoreBreakTagCollection).IsIgnoreBreak(this, playPtn));
		}

		#endregion

		#region damage

		/// <summary>
		/// The damage this card's attack deals, with the bonus every attack of its side gets.
		/// </summary>
		public int SimulateAttackAmount(int attack, int addDamageFromAll)
		{
			return Mathf.Max(0, attack + addDamageFromAll);
		}

		/// <summary>
		/// The damage the card would take after its barriers.
		/// </summary>
		public int SimulateDamageAmount(int damage, bool isBattle, bool isSkill)
		{
			if (damage <= 0)
			{
				return 0;
			}
			AIDamageType type = isSkill ? AIDamageType.Skill : (isBattle ? AIDamageType.Attack : AIDamageType.All);
			return BarrierInfoCollection == null ? damage : BarrierInfoCollection.CalcDamageAmount(this, damage, type, false);
		}

		/// <summary>
		/// How much of the damage the barriers would take away.
		/// </summary>
		public int SimulateDamageShield(int damage, bool isBattle, bool isSkill)
		{
			return Mathf.Max(0, damage - SimulateDamageAmount(damage, isBattle, isSkill));
		}

		/// <summary>
		/// The card takes damage (after its barriers) and returns how much it took. Damage from a
		/// card with bane destroys a follower, and damage from a card with drain heals that card's
		/// leader.
		/// </summary>
		public int AddDamage(AISituationInfo situation, int damage, bool isSkillDamage)
		{
			if (damage <= 0 || IsDead)
			{
				return 0;
			}
			AIVirtualCard source = GetDamageSource(situation);
			bool isBattle = !isSkillDamage && source != null && situation.ActionType == AIOperationType.ATTACK;
			AIDamageType type = isSkillDamage ? AIDamageType.Skill : (isBattle ? AIDamageType.Attack : AIDamageType.All);
			int amount = BarrierInfoCollection == null ? damage : BarrierInfoCollection.CalcDamageAmount(this, damage, type, true);
			if (amount <= 0)
			{
				return 0;
			}
			Life -= amount;
			DamagedIncrement++;
			if (IsSelfTurn)
			{
				SelfTurnDamagedCount++;
			}
			else
			{
				OpponentTurnDamagedCount++;
			}
			if (source != null && !isSkillDamage)
			{
				if ((source.IsKiller || (source.IsDestroyWhenAttack && source == situation.Actor)) && IsUnit && !IsLeader && !IsIndestructible)
				{
					_isDestroyed = true;
				}
				if (source.IsDrain && source.IsAlly != IsAlly && _field != null)
				{
					AIVirtualCard leader = source.IsAlly ? _field.AllyClass : _field.EnemyClass;
					leader.Heal(amount);
				}
			}
			if (_field != null && !IsLeader && Life <= 0 && IsIndestructible)
			{
				Life = 1;
			}
			return amount;
		}

		private AIVirtualCard GetDamageSource(AISituationInfo situation)
		{
			if (situation == null || situation.ActionType != AIOperationType.ATTACK)
			{
				return null;
			}
			if (IsSameCard(situation.ActionTarget))
			{
				return situation.Actor;
			}
			if (IsSameCard(situation.Actor))
			{
				return situation.ActionTarget;
			}
			return null;
		}

		/// <summary>
		/// Heals up to the maximum life; returns how much was healed.
		/// </summary>
		public int Heal(int amount)
		{
			if (amount <= 0 || IsDead)
			{
				return 0;
			}
			int healed = Mathf.Min(amount, MaxLife - Life);
			if (healed <= 0)
			{
				return 0;
			}
			Life += healed;
			HealCount++;
			LastHealAmount = healed;
			return healed;
		}

		/// <summary>
		/// Raises (or lowers) attack and life; a temporary buff ends with the attack it was given
		/// for.
		/// </summary>
		public void Buff(int attack, int life, bool isTemporary)
		{
			if (IsDead || (attack == 0 && life == 0))
			{
				return;
			}
			Attack = Mathf.Max(0, Attack + attack);
			MaxLife = Mathf.Max(0, MaxLife + life);
			Life = Mathf.Min(MaxLife, Life + life);
			if (life > 0 && !isTemporary)
			{
				Life = Mathf.Max(Life, 0);
			}
			if (isTemporary)
			{
				_tempAttackBuff += attack;
				_tempLifeBuff += life;
			}
			BuffCount++;
		}

		/// <summary>
		/// Ends the temporary buffs.
		/// </summary>
		public void RemoveTempBuff()
		{
			if (_tempAttackBuff == 0 && _tempLifeBuff == 0)
			{
				return;
			}
			Attack = Mathf.Max(0, Attack - _tempAttackBuff);
			MaxLife = Mathf.Max(0, MaxLife - _tempLifeBuff);
			Life = Mathf.Min(Life, MaxLife);
			_tempAttackBuff = 0;
			_tempLifeBuff = 0;
		}

		public void SetMaxLife(int maxLife)
		{
			MaxLife = Mathf.Max(0, maxLife);
			Life = Mathf.Min(Life, MaxLife);
		}

		/// <summary>
		/// The card is destroyed (an indestructible one stays).
		/// </summary>
		public void Destroy(AISituationInfo situation)
		{
			if (IsDead || IsLeader || (IsIndestructible && Life > 0))
			{
				return;
			}
			_isDestroyed = true;
		}

		/// <summary>
		/// The card leaves play without being destroyed (returned or banished).
		/// </summary>
		public void Leave()
		{
			_isDestroyed = true;
			IsOnField = false;
		}

		/// <summary>
		/// The countdown of a countdown amulet goes down; at zero the amulet is destroyed.
		/// </summary>
		public void ChantCountDown(AISituationInfo situation, int count)
		{
			if (!IsCountdownAmulet || count <= 0)
			{
				return;
			}
			ChantCount = Mathf.Max(0, ChantCount - count);
			if (ChantCount == 0)
			{
				_isDestroyed = true;
			}
		}

		/// <summary>
		/// The card is put into play as a burial rite and destroyed at once.
		/// </summary>
		public void BurialRite()
		{
			IsBurialRited = true;
			IsInHand = false;
			_isDestroyed = true;
		}

		/// <summary>
		/// The card loses every ability and every tag.
		/// </summary>
		public void RemoveAllSkills()
		{
			IsGuard = false;
			IsKiller = false;
			IsDrain = false;
			IsIgnoreGuard = false;
			IsRush = false;
			IsQuick = false;
			IsSneak = false;
			IsCantAttack = false;
			IsIndestructible = false;
			IsSkillCantAttackUnit = false;
			IsSkillCantAtkUnitNotHasGuard = false;
			_isCantAttackClass = IsFirstTurn;
			BarrierInfoCollection = new AIBarrierInfoCollection();
			TagCollectionContainer.ClearAll();
			AttachedTags.Clear();
			if (_field != null)
			{
				_field.CardListSet.RemoveCardFromAllTagHolders(this);
			}
		}

		/// <summary>
		/// The follower evolves: the evolved stats and the bonus the evolution gives.
		/// </summary>
		public void Evolve()
		{
			if (IsEvolved || !IsUnit)
			{
				return;
			}
			int attackGain = EvolutionAttack - (BaseCard != null && BaseCard.BaseParameter != null ? BaseCard.BaseParameter.Atk : Attack);
			int lifeGain = EvolutionLife - DefLife;
			if (EvolutionAttack <= 0 && EvolutionLife <= 0)
			{
				attackGain = 2;
				lifeGain = 2;
			}
			Attack = Mathf.Max(0, Attack + attackGain);
			MaxLife = Mathf.Max(0, MaxLife + lifeGain);
			Life = Mathf.Max(0, Life + lifeGain);
			IsEvolved = true;
		}

		#endregion

		#region clashes

		/// <summary>
		/// The card attacks a follower: its attack buffs apply, then what fires on attacking.
		/// </summary>
		public void ActivateSkillsWhenAttackFollower(AISituationInfo situation)
		{
			if (_field == null)
			{
				return;
			}
			if (TagCollectionContainer.HasTag(AIPlayTagType.AttackBuff))
			{
				TagCollection attackBuff = TagCollectionContainer.GetTagCollection(AIPlayTagType.AttackBuff);
				for (int i = 0; i < attackBuff.TagList.Count; i++)
				{
					AIPlayTag tag = attackBuff.TagList[i];
					if (tag.Type == AIPlayTagType.AttackBuff && tag.CheckCondition(this, _field.BestPlayPtn, _field, situation))
					{
						Buff((int)tag.EvalArg(this, _field.BestPlayPtn, _field, situation, 0), (int)tag.EvalArg(this, _field.BestPlayPtn, _field, situation, 1), true);
					}
				}
			}
			ActivateSkillsWhenAttack(situation);
		}

		private void ActivateSkillsWhenAttack(AISituationInfo situation)
		{
			if (TagCollectionContainer.HasTag(AIPlayTagType.GiveTag))
			{
				(TagCollectionContainer.GetTagCollection(AIPlayTagType.GiveTag) as GiveTagTagCollection).ExecuteGiveTag(this, _field.BestPlayPtn, AIScriptTokenArgType.WHEN_ATTACK, situation);
			}
			_field.SkillActivateCountRecorder.IncrementAttack(situation);
		}

		/// <summary>
		/// Effects of the card that fire before it fights a follower.
		/// </summary>
		public void Clash(AISituationInfo situation, bool isReal)
		{
			if (IsDead || _field == null)
			{
				return;
			}
			var clash = TagCollectionContainer.GetTagCollection(AIPlayTagType.ClashDamage, true) as ClashTagCollection;
			if (clash != null)
			{
				clash.Execute(this, situation);
			}
			_field.SkillActivateCountRecorder.IncrementClash(this, situation);
		}

		/// <summary>
		/// After a fight: the card that took damage and lived counts it, and after-clash effects run.
		/// </summary>
		public void AfterClash(AIVirtualCard other, int damageDealt, bool isAttacker, List<int> playPtn, AISituationInfo situation)
		{
			if (_field == null)
			{
				return;
			}
			if (IsDead && other != null && !other.IsDead)
			{
				_field.SkillActivateCountRecorder.IncrementBreak(this, playPtn, situation);
			}
			if (IsDead)
			{
				return;
			}
			var clash = TagCollectionContainer.GetTagCollection(AIPlayTagType.AfterClashDamage, true);
			if (clash != null)
			{
				clash.ExecuteAll(this, _field, playPtn, situation);
			}
		}

		/// <summary>
		/// Effects that fire before the card hits the leader (its attack buffs came with the attack).
		/// </summary>
		public void BeforeAttackProcess(AISituationInfo situation)
		{
			if (IsDead || _field == null)
			{
				return;
			}
			// The attack buffs were applied by the attack itself (GetBuffInfoListWhenCertainAttack).
			ActivateSkillsWhenAttack(situation);
		}

		#endregion

		#region necromance

		/// <summary>
		/// How many cemetery cards the card spends at the timing; -1 when it spends none then.
		/// </summary>
		public int GetNecromanceCountOrDefault(List<int> playPtn, AIScriptTokenArgType timing)
		{
			var necromance = TagCollectionContainer.GetTagCollection(AIPlayTagType.Necromance, true) as WhenNecromanceTagCollection;
			return necromance == null ? -1 : necromance.GetNecromanceCount(this, playPtn, timing);
		}

		#endregion
	}
}
