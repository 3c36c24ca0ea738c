/*
 * Simulates ally attacks on the AI's virtual field: it checks whether an attack is legal, resolves
 * either a clash with a unit or damage to the leader, and runs the skill hooks before, during and
 * after. ExecuteAttack and ForceExecuteAttack are the entry points. They send unit targets to
 * SimulateAttackFollower and leader targets to SimulateAttackLeader. Both paths share state on the
 * field and cards: field.SimulationExtraBonus, field.ActionLength, attacker.AttackableCount and
 * field.BestPlayPtn. GetFirstActionInfo separately scans a planned action sequence for the action
 * that decides what happens next.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Wizard
{
	/// <summary>
	/// 仮想攻撃のsimulation用クラス
	/// </summary>
	public static class AIVirtualAttackSimulator
	{
		#region 仮想アクション

		/// <summary>
		/// 最初に実行されている仮想攻撃アクション情報を返却
		/// </summary>
		/// <param name="actionInfoSequence"></param>
		/// <param name="field"></param>
		/// <param name="playPtn"></param>
		/// <returns></returns>
		public static AIVirtualActionInfo GetFirstActionInfo(List<AIVirtualActionInfo> actionInfoSequence, AIVirtualField field, List<int> playPtn)
		{
			AIVirtualActionInfo ret = null;
			// Actions whose actor is no longer in play, and attacks with a null target, are
			// skipped. An evolution, or an attack whose target is still in its side's
			// class-and-inplay list, replaces any earlier candidate and ends the scan. A
			// break-last, non-guard target only sets ret if nothing was chosen yet. Example: [A1
			// on a break-last target, A2 on a surviving target] returns A2, while [A1] alone
			// returns A1.
			for (int i = 0; i < actionInfoSequence.Count; i++)
			{
				AIVirtualActionInfo actionInfo = actionInfoSequence[i];
				AIVirtualCard actor = actionInfo.Actor;
				bool isActorInPlay = (actor.IsAlly ? field.AllyBattlePlayer : field.EnemyBattlePlayer).InPlayCards.Any(c => c.Index == actor.CardIndex);	//actorがinPlay状態にあるか。
				if (isActorInPlay)
				{
					if (actionInfo is AIVirtualEvolutionInfo)
					{
						ret = actionInfo;
						break;
					}
					else if (actionInfo is AIVirtualAttackInfo)
					{
						AIVirtualCard target = actionInfo.ActionTarget;
						if (target != null)
						{
							if (target.IsBreakLast(playPtn) && !target.IsGuard)
							{
								if (ret == null)
								{
									ret = actionInfo;
								}
								// Direct follow-up attacks chained to this action by PremiseAction
								// are consumed here. Setting i to j makes the outer loop resume
								// after the chain, so those follow-ups are never examined as
								// candidates themselves.
								for (int j = i + 1; j < actionInfoSequence.Count; j++)
								{
									//上記break対象Card攻撃の場合、続くbreak対象Card攻撃（攻撃回数増加などの場合）も検討させる
									if (actionInfoSequence[j].PremiseAction != actionInfo)
									{
										break;
									}
									i = j;
								}
							}
							else if ((target.IsAlly ? field.AllyBattlePlayer : field.EnemyBattlePlayer).ClassAndInPlayCardList.Any(c => c.Index == target.CardIndex))
							{
								//このAction対象Cardは死なないため、ここまで
								ret = actionInfo;
								break;
							}
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// 強制的に攻撃を実行(対象のkillはAIが事前に担保済みであることが前提)
		/// </summary>
		/// <param name="field"></param>
		/// <param name="situation"></param>
		public static void ForceExecuteAttack(AIVirtualField field, AISituationInfo situation)
		{
			AIVirtualCard attacker = situation.Actor;
			AIVirtualCard target = situation.ActionTarget;
			// The bonus is added before anything else and without a legality check, because this
			// path assumes the AI has already made sure the target is killed.
			field.SimulationExtraBonus += AIEvaluateTagExtension.GetAttackBonus(attacker, field.BestPlayPtn, situation);
			if (target.IsUnit)
			{
				SimulateAttackFollower(situation, field);
			}
			else if(target.IsLeader)
			{
				// Only the leader path needs the buff collection, which SimulateAttackLeader
				// applies before dealing damage.
				AISimulationBuffInfoCollection buffCollection = AIAttackTagSimulator.GetBuffInfoListWhenCertainAttack(field, situation);
				SimulateAttackLeader(situation, field, buffCollection);
			}
		}

		/// <summary>
		/// 攻撃の実行
		/// </summary>
		/// <param name="situation"></param>
		/// <param name="field"></param>
		/// <param name="useAttackLeaderPreCheck">リーダー攻撃前に攻撃の有効性を判定するか</param>
		/// <param name="isAttackerUsed">攻撃を取りやめた場合にもtrue(攻撃はしていないが、使った扱い)</param>
		/// <returns></returns>
		public static bool ExecuteAttack(AISituationInfo situation, AIVirtualField field, bool useAttackLeaderPreCheck, ref bool isAttackerUsed)
		{
			AIVirtualCard attacker = situation.Actor;
			AIVirtualCard target = situation.ActionTarget;
			AIVirtualCard allyClass = field.AllyClass;
			// This predicts the damage the attack would cause to the ally class. If the simulated
			// amount reaches the class's life, the attack is abandoned but the attacker is still
			// counted as used.
			int attackDamageToCertainCard = AIAttackTagSimulator.GetAttackDamageToCertainCard(field, situation, allyClass);
			if (field.AllyClass.SimulateDamageAmount(attackDamageToCertainCard, true, false) >= allyClass.Life)
			{
				isAttackerUsed = true;
				return false; // 自分のクラスがやられたら攻撃しない
			}
			// Discard check: if the attack would send the target away too early, the attacker is
			// marked used and nothing is simulated.
			if (AIDiscardUtility.CheckAttackDiscardTargetInPlayPtn(attacker.SelfField, field.BestPlayPtn, situation))
			{
				isAttackerUsed = true;	//無駄な攻撃命令であり、使用扱い
				// さよならさせてしまうなら周りが逃げたり破壊するのを待ってから攻撃する
				return false;
			}
			// The bonus is computed once. It is only added to SimulationExtraBonus on the unit
			// path, or on the leader path when the attack actually goes ahead.
			float bonus = AIEvaluateTagExtension.GetAttackBonus(attacker, field.BestPlayPtn, situation);
			bool attackResult = false;
			if (target.IsUnit)
			{
				field.SimulationExtraBonus += bonus;
				attackResult = SimulateAttackFollower(situation, field);
			}
			else if (IsAttackPossible(field, situation))
			{
				// The damage this attack would deal back to the attacker becomes the preDamage in
				// IsExecuteAttackValuable.
				int attackDamageToAttacker = AIAttackTagSimulator.GetAttackDamageToCertainCard(field, situation, attacker);
				AISimulationBuffInfoCollection buffCollection = AIAttackTagSimulator.GetBuffInfoListWhenCertainAttack(field, situation);
				AISimulationBuffInfo buffInfo =
					buffCollection != null && buffCollection.Contains(attacker)
					? buffCollection.GetBuffInfo(attacker) : null;
				// When the pre-check is disabled, a legal leader attack always goes ahead.
				// Otherwise it goes ahead only if the attacker survives or the score gain is
				// positive.
				if (!useAttackLeaderPreCheck || IsExecuteAttackValuable(field, attacker, attackDamageToAttacker, buffInfo, bonus))
				{
					field.SimulationExtraBonus += bonus;
					SimulateAttackLeader(situation, field, buffCollection);
					attackResult = true;
				}
				else
				{
					isAttackerUsed = true;
				}
			}
			else
			{
				isAttackerUsed = true;
			}

			// isAttackerUsed is only ever set to true here, never reset, so the caller's starting
			// value is kept when no branch marks it.
			if (attacker.IsDead || !attacker.IsAttackable(EnemyAI.EmptyPlayPtn))
			{
				isAttackerUsed = true;
			}

			// The attack may have changed the board, so each living unit holding an
			// AttackableClass tag recomputes its attackable-class status.
			if (field.CardListSet.HasAttackableClassHolder)
			{
				for (int i = 0; i < field.CardListSet.AttackableClassHolders.Count; i++)
				{
					AIVirtualCard tagOwner = field.CardListSet.AttackableClassHolders[i];
					if (tagOwner.IsUnit && !tagOwner.IsDead)
					{
						(tagOwner.TagCollectionContainer.GetTagCollection(AIPlayTagType.AttackableClass, true) as AttackableClassTagCollection).ChangeAttackableClassStatus(tagOwner, field, field.BestPlayPtn);
					}
				}
			}
			// This necromance hook runs after every path that passes the two early returns,
			// including skipped leader attacks.
			AINecromanceUtility.NecromanceWhenAttack(attacker, field, EnemyAI.EmptyPlayPtn);
			return attackResult;
		}

		/// <summary>
		/// 敵Unitへの攻撃実行
		/// </summary>
		/// <param name="situation"></param>
		/// <param name="field"></param>
		public static bool SimulateAttackFollower(AISituationInfo situation, AIVirtualField field)
		{
			// Returns false only when the action is not an attack or is not legal. It returns true
			// even if a pre-clash effect kills one side and the clash never happens.
			if (situation.ActionType != EvaluateType.Attack)
			{
				return false;
			}

			AIVirtualCard attacker = situation.Actor;
			AIVirtualCard defender = situation.ActionTarget;
			List<int> playPtn = field.BestPlayPtn;
			if (!IsAttackPossible(field, situation))
			{
				return false;
			}

			// Order matters: before-clash skills first, then destroyed-card tags, then survived
			// skills. This settles pre-clash deaths before the alive check below.
			ExecBeforeClashSkills(situation, field);
			field.ExecuteTagsWhenCardDestroyed();
			field.ApplySurvivedSkillsAll(situation, field.BestPlayPtn);

			if (!attacker.IsDead && !defender.IsDead)
			{
				// 攻撃力を設定しておく、クラッシュ中に攻撃力やバリアの発生などを考慮したい
				int attackerAtk = attacker.Attack;
				int defenderAtk = defender.Attack;

				ExecDuringClashSkills(attacker, defender, field, ref attackerAtk, ref defenderAtk);

				// クラッシュ攻撃ダメージやその他補正を加算する
				attackerAtk = AIDamageSimulationUtility.CalcDamageModifier(field, attacker, playPtn, situation, attackerAtk);
				defenderAtk = AIDamageSimulationUtility.CalcDamageModifier(field, defender, playPtn, situation, defenderAtk);

				// The amounts returned by AddDamage are passed on as the damage dealt to
				// ExecAfterClashSkills.
				int attackDamage = defender.AddDamage(situation, attackerAtk, false);
				int defendDamage = attacker.AddDamage(situation, defenderAtk, false);

				ExecAfterClashSkills(situation, field, attackDamage, defendDamage);
				field.ExecuteTagsWhenCardDestroyed();
				field.ApplySurvivedSkillsAll(situation, playPtn);
			}
			return true;
		}

		/// <summary>
		/// お互いが攻撃出来る場所　+　いくつかの条件が成り立っているかを検証
		/// </summary>
		/// <param name="field"></param>
		/// <param name="attackSituation"></param>
		/// <param name="replacedEnemyInplayCards">攻撃チェック上存在するとみなす対象。nullの場合は場の敵カードを使用する</param>
		/// <returns></returns>
		public static bool IsAttackPossible(AIVirtualField field, AISituationInfo attackSituation, List<AIVirtualCard> replacedEnemyInplayCards = null)
		{
			// Checks run in order, and the first failing rule returns false.
			if (attackSituation == null || attackSituation.ActionType != EvaluateType.Attack)
			{
				return false;
			}
			AIVirtualCard attacker = attackSituation.Actor;
			AIVirtualCard target = attackSituation.ActionTarget;
			if (attacker.IsDead || target.IsDead || !attacker.IsAttackable(EnemyAI.EmptyPlayPtn))
			{
				return false;
			}
			// Only an ally attacker against a non-ally target is simulated.
			if (!attacker.IsAlly || target.IsAlly)
			{
				return false;
			}

			// Callers can pass a hypothetical enemy board. When it is null, the field's real enemy
			// in-play cards are used.
			List<AIVirtualCard> enemyInplayCards = replacedEnemyInplayCards == null ? field.EnemyInplayCards : replacedEnemyInplayCards;
			bool hasGuard = false;
			if (enemyInplayCards != null)
			{
				for (int i = 0; i < enemyInplayCards.Count; i++)
				{
					AIVirtualCard enemy = enemyInplayCards[i];
					// A guard only counts if it is alive and this attacker is able to attack it.
					if (enemy.IsGuard && !enemy.IsDead && !enemy.IsCantUnderAttack(field.ParamQuery, attacker, null, field))
					{
						hasGuard = true;
						break;
					}
				}
			}
			bool defenderisGuard = target.IsGuard;
			bool targetIsLeader = target == field.EnemyClass;
			//相手Unitへの攻撃チェック
			if (attacker.IsSkillCantAttackUnit)
			{
				return targetIsLeader && !attacker.IsCantAttackClass();
			}
			else if (targetIsLeader && attacker.IsCantAttackClass())
			{
				return false;
			}

			// The attacker must be one of the ally in-play cards.
			if (!field.AllyInplayCards.Contains(attacker))
			{
				return false;
			}

			if (target.IsAmulet)
			{
				return false;
			}

			if (target.IsCantUnderAttack(field.ParamQuery, attacker, null, field))
			{
				return false;
			}

			if (targetIsLeader)
			{
				bool hasAttackEnemyUnitTruth = false;
				// A holder of a ForceAttackUnit tag can force this attacker to attack units. If
				// that is the case and at least one enemy unit is a valid target, a leader attack
				// is refused. For an attacker flagged IsSkillCantAtkUnitNotHasGuard, a valid
				// target must also be a guard.
				List<AIVirtualCard> forceAttackUnitTagHolders = field.CardListSet.ForceAttackUnitTagHolders;
				if (forceAttackUnitTagHolders != null)
				{
					for (int i = 0; i < forceAttackUnitTagHolders.Count; i++)
					{
						var card = forceAttackUnitTagHolders[i];
						if ((card.TagCollectionContainer.GetTagCollection(AIPlayTagType.ForceAttackUnit, true) as ForceAttackUnitTagCollection).IsForceAttackUnit(card, attacker, field.BestPlayPtn, attackSituation))
						{
							hasAttackEnemyUnitTruth = true;
							break;
						}
					}
				}
				if (hasAttackEnemyUnitTruth && enemyInplayCards.Any(c => !c.IsCantUnderAttack(field.ParamQuery, attacker, null, field) && !c.IsAmulet && (!attacker.IsSkillCantAtkUnitNotHasGuard || c.IsGuard)))
				{
					//ユニットへの攻撃が強制されていて、攻撃可能な相手ユニットがいればリーダー攻撃は不可
					return false;
				}
			}
			// The guard rule covers the leader too. A leader is not a guard, so with a guard
			// present only an IsIgnoreGuard attacker can reach it.
			if (hasGuard)	//守護がいる場合
			{
				if (!attacker.IsIgnoreGuard)
				{
					if (!defenderisGuard)
					{
						return false;
					}
				}
			}
			if (!targetIsLeader && attacker.IsSkillCantAtkUnitNotHasGuard && !defenderisGuard)	//SkillCantAtkUnitNotHasGuard状態な攻撃者は守護以外のユニットに攻撃できない
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 有効な攻撃タイミングか(攻撃を実行した後も攻撃者が生存している)
		/// </summary>
		/// <param name="field"></param>
		/// <param name="attacker"></param>
		/// <param name="preDamage"></param>
		/// <param name="buffInfo"></param>
		/// <param name="attackBonus"></param>
		/// <returns></returns>
		public static bool IsExecuteAttackValuable(AIVirtualField field, AIVirtualCard attacker, int preDamage, AISimulationBuffInfo buffInfo, float attackBonus)
		{
			// Stats are projected after the damage taken back and any buff. Example: Attack 2,
			// Life 3, preDamage 3, life buff +1 gives life 1, so the result is true. With no buff,
			// life is 0.
			int attack = attacker.Attack;
			int life = attacker.Life;
			life -= preDamage;
			if (buffInfo != null)
			{
				attack += buffInfo.TotalAttackBuff;
				life += buffInfo.TotalLifeBuff;
			}
			if (life > 0 && attack > 0)
			{
				return true;
			}

			float addPriority = attackBonus;
			// When the attacker would die, the score is the bonus plus its break and leave value
			// minus its own Value. If only attack is 0 or less, the bonus alone decides.
			if (life <= 0)
			{
				float priorityOnBreak = AIEvaluateTagExtension.EvaluateBreakValue(attacker, field.BestPlayPtn, true) + AIEvaluateTagExtension.EvaluateLeaveValue(attacker, field.BestPlayPtn, true, null);
				addPriority += priorityOnBreak - attacker.Value;
			}
			return addPriority > 0;
		}
		#endregion

		#region Attack関連処理
		/// <summary>
		/// クラッシュ前の処理実行
		/// </summary>
		/// <param name="situation"></param>
		/// <param name="field"></param>
		public static void ExecBeforeClashSkills(AISituationInfo situation, AIVirtualField field)
		{
			AIVirtualCard attacker = situation.Actor;
			AIVirtualCard defender = situation.ActionTarget;
			if (attacker.IsDead || defender.IsDead || situation.ActionType != EvaluateType.Attack)
			{
				return;
			}
			// One attack is consumed and one action counted before any skill runs. This happens
			// even if the attacker then dies from its own attack skills.
			attacker.AttackableCount--;
			field.ActionLength++;

			attacker.ActivateSkillsWhenAttackFollower(situation);

			if (attacker.IsDead)
			{
				field.ExecuteTagsWhenCardDestroyed();
				return;
			}
			attacker.Clash(situation, false);
			// Ally clash-damage tags fire between the attacker's Clash and the defender's Clash. A
			// defender killed by them skips its own Clash.
			ExecuteAllyClashDamage(situation, field);
			if (defender.IsDead)
			{
				field.ExecuteTagsWhenCardDestroyed();
				return;
			}
			defender.Clash(situation, false);

			field.ExecuteTagsWhenCardDestroyed();
		}

		/// <summary>
		/// クラッシュ時、味方へのダメージ方法を変更することがある処理
		/// </summary>
		/// <param name="situation"></param>
		/// <param name="field"></param>
		private static void ExecuteAllyClashDamage(AISituationInfo situation, AIVirtualField field)
		{
			List<AIVirtualCard> cards = field.CardListSet.BothClassAndInplayCards;
			for (int i = 0; i < cards.Count; ++i)
			{
				var card = cards[i];
				// The attacker and defender, matched by CardIndex, never run their own ally
				// clash-damage tags here.
				if (card.TagCollectionContainer.HasTag(AIPlayTagType.AllyClashDamage) && card.CardIndex != situation.Actor.CardIndex && card.CardIndex != situation.ActionTarget.CardIndex)
				{
					(card.TagCollectionContainer.GetTagCollection(AIPlayTagType.AllyClashDamage, true) as AllyClashDamageTagCollection).ExecuteAllyClashDamage(card, field.BestPlayPtn, situation);
				}
			}
		}

		/// <summary>
		/// クラッシュ中の効果の処理
		/// </summary>
		/// <param name="attacker"></param>
		/// <param name="target"></param>
		/// <param name="field"></param>
		/// <param name="attackerAtk"></param>
		/// <param name="targetAtk"></param>
		private static void ExecDuringClashSkills(AIVirtualCard attacker, AIVirtualCard target, AIVirtualField field, ref int attackerAtk, ref int targetAtk)
		{
			// Attack-by-life effects come first. After that, each side's value passes through
			// SimulateAttackAmount using the field-wide extra damage for its own side.
			AIAttackTagSimulator.ExecuteAttackByLife(field, attacker, target, ref attackerAtk, ref targetAtk);
			int attackerRecAttack = attacker.IsAlly ? field.AllyAddDamageFromAll : field.EnemyAddDamageFromAll;
			attackerAtk = attacker.SimulateAttackAmount(attackerAtk, attackerRecAttack);
			int targetRecAttack = target.IsAlly ? field.AllyAddDamageFromAll : field.EnemyAddDamageFromAll;
			targetAtk = target.SimulateAttackAmount(targetAtk, targetRecAttack);
		}

		/// <summary>
		/// クラッシュ後の処理
		/// </summary>
		/// <param name="situation"></param>
		/// <param name="field"></param>
		/// <param name="attackDamage"></param>
		/// <param name="defendDamage"></param>
		private static void ExecAfterClashSkills(AISituationInfo situation, AIVirtualField field, int attackDamage, int defendDamage)
		{
			AIVirtualCard attacker = situation.Actor;
			AIVirtualCard defender = situation.ActionTarget;
			var playPtn = field.BestPlayPtn;
			// The attacker is resolved before the defender. The boolean marks which side is the
			// attacker.
			attacker.AfterClash(defender, attackDamage, true, playPtn, situation);
			defender.AfterClash(attacker, defendDamage, false, playPtn, situation);

			AIAttackTagSimulator.ApplyOtherAfterAttackOrClashTags(field, situation);
		}

		/// <summary>
		/// リーダーへの攻撃シミュレーション
		/// </summary>
		/// <param name="situation"></param>
		/// <param name="field"></param>
		/// <param name="buffCollection"></param>
		public static void SimulateAttackLeader(AISituationInfo situation, AIVirtualField field, AISimulationBuffInfoCollection buffCollection)
		{
			if (!situation.ActionTarget.IsLeader)
			{
				return;
			}
			AIVirtualCard attacker = situation.Actor;
			AIVirtualCard defender = situation.ActionTarget;
			List<int> playPtn = field.BestPlayPtn;

			AIParamQuery condEval = field.ParamQuery;
			// The attack count and action length are updated before buffs or damage. A later early
			// return does not undo them.
			attacker.AttackableCount--;
			field.ActionLength++;

			//バフがある場合はそのバフが適用された攻撃結果
			if (buffCollection != null)
			{
				// Each buff is split into a temporary part (flag true) and the rest (flag false).
				// Example: total attack 3 with temp 2 applies 2 as temporary and 1 as lasting.
				for (int i = 0; i < buffCollection.Count; i++)
				{
					var buffCard = buffCollection.GetBuffTarget(i);
					var buffInfo = buffCollection.GetBuffInfo(i);
					AISkillSimulationUtility.BuffSingle(buffCard, field, buffInfo.TempAttackBuff, buffInfo.TempLifeBuff, true, playPtn, situation);
					int atkDiff = buffInfo.TotalAttackBuff - buffInfo.TempAttackBuff;
					int lifeDiff = buffInfo.TotalLifeBuff - buffInfo.TempLifeBuff;
					AISkillSimulationUtility.BuffSingle(buffCard, field, atkDiff, lifeDiff, false, playPtn, situation);
				}
			}
			// Pre-attack skills can remove the defender or lower the attacker's life, which the
			// next two checks handle.
			attacker.BeforeAttackProcess(situation);		// 敵と戦闘する前にHP削られるスキルとかバフ系
			if(defender.IsDead)
			{
				return;
			}
			if (attacker.Life <= 0)
			{
				attacker.Destroy(situation);
				field.ExecuteTagsWhenCardDestroyed();
				return;
			}

			field.ApplySurvivedSkillsAll(situation, playPtn);

			int recDamageFromAll = attacker.IsAlly ? field.AllyAddDamageFromAll : field.EnemyAddDamageFromAll;
			int damage = attacker.SimulateAttackAmount(attacker.Attack, recDamageFromAll);
			// クラッシュ攻撃ダメージやその他補正を加算する
			damage = AIDamageSimulationUtility.CalcDamageModifier(field, attacker, playPtn, situation, damage);

			// If any enabled countdown shield exists, the damage goes to the shields instead of
			// the leader.
			List<AIVirtualCard> countDownShieldSummons = GetCountdownShieldCards(field, situation);
			if (countDownShieldSummons == null || countDownShieldSummons.Count <= 0)
			{
				defender.AddDamage(situation, damage, false);
			}
			else
			{
				ExecuteCountdownShield(countDownShieldSummons, defender, damage, situation);
			}
			field.ApplySurvivedSkillsAll(situation, playPtn);

			// Temporary buffs are removed after the damage. Life is checked again because losing
			// temporary life can take the attacker to 0.
			attacker.RemoveTempBuff();

			if (attacker.Life <= 0)
			{
				attacker.Destroy(situation);
			}

			if (!attacker.IsDead)
			{
				AIAttackTagSimulator.ApplyOtherAfterAttackOrClashTags(field, situation);
				field.ExecuteTagsWhenCardDestroyed();
			}
		}

		/// <summary>
		/// カウントダウンシールド持ちを返却
		/// </summary>
		/// <param name="field"></param>
		/// <param name="situation"></param>
		/// <returns></returns>
		private static List<AIVirtualCard> GetCountdownShieldCards(AIVirtualField field, AISituationInfo situation)
		{
			// Stays null when no enemy countdown amulet has a positive count and an enabled
			// CountdownShield tag. The caller treats null and empty the same way.
			List<AIVirtualCard> countDownShieldSummons = null;
			var playPtn = field.BestPlayPtn;
			for (int i = 0; i < field.EnemyInplayCards.Count; i++)
			{
				var card = field.EnemyInplayCards[i];
				if (card.IsCountdownAmulet && card.ChantCount > 0 && card.TagCollectionContainer.HasTag(AIPlayTagType.CountdownShield) && card.TagCollectionContainer.CountdownShieldTags.IsEnabledTag(card, field, playPtn, situation))
				{
					countDownShieldSummons = AIParamQuery.AddElementToList(card, countDownShieldSummons, false);
				}
			}
			return countDownShieldSummons;
		}

		/// <summary>
		/// カウントダウンシールド処理
		/// </summary>
		/// <param name="countdownShields"></param>
		/// <param name="target"></param>
		/// <param name="attack"></param>
		/// <param name="situation"></param>
		private static void ExecuteCountdownShield(List<AIVirtualCard> countdownShields, AIVirtualCard target, int attack, AISituationInfo situation)
		{
			for (int i = 0; i < countdownShields.Count; i++)
			{
				AIVirtualCard card = countdownShields[i];
				// Every shield counts down by the full attack amount. Each one that reaches 0
				// removes damage clipping from the target's barrier collection.
				card.ChantCountDown(situation, attack);
				if (card.ChantCount <= 0)
				{
					var barrierInfoCollection = target.BarrierInfoCollection;
					barrierInfoCollection.DepriveDamageClipping(0, AIDamageType.All, 9999);
				}
			}
		}
		#endregion
	}
}
