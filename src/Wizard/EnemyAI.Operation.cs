using System.Collections.Generic;
using Wizard.Battle.View.Vfx;

namespace Wizard
{
	/// <summary>
	/// How the AI's decisions reach the battle: each action is queued and then sent through the
	/// battle's operations, with the targets the AI picks for skills.
	/// </summary>
	public partial class EnemyAI
	{
		/// <summary>
		/// Sends the action: a play, an evolution or an attack.
		/// </summary>
		protected void PerformAction(AISituationInfo action)
		{
			switch (action.ActionType)
			{
			case AIOperationType.PLAY:
				OprPlayAction(action.Actor, bestPlayPtn);
				RegisterEmote(_emoteCtrl.OnCardPlay(action));
				break;
			case AIOperationType.EVOLVE:
				OprEvolutionAction(action.Actor);
				RegisterEmote(_emoteCtrl.OnAllyEvolution(action));
				break;
			case AIOperationType.ATTACK:
				OprAttackAction(action.Actor, action.ActionTarget);
				break;
			}
		}

		protected virtual void OprPlayAction(AIVirtualCard card, List<int> playPtn)
		{
			SetupThinkingInterval();
			IsLockPlaySkip = false;
			_isSetCardReady = false;
			SelectSkillTarget(card, AIOperationType.PLAY, playPtn);
			_isSetCardReady = true;
		}

		protected virtual void OprEvolutionAction(AIVirtualCard card)
		{
			SetupThinkingInterval();
			isUsedEvo = true;
			SelectSkillTarget(card, AIOperationType.EVOLVE, bestPlayPtn);
		}

		protected void OprAttackAction(AIVirtualCard attacker, AIVirtualCard target)
		{
			SetupThinkingInterval();
			BattleCardBase attackerCard = attacker.BaseCard;
			BattleCardBase targetCard = target.BaseCard;
			RegistActionOperationQueue(() =>
			{
				if (battleMgr.OperateMgr.CanAttack(attackerCard, targetCard))
				{
					battleMgr.VfxMgr.RegisterSequentialVfx(battleMgr.OperateMgr.Attack(attackerCard, targetCard, attackerCard.SelfBattlePlayer.IsSelfTurn));
				}
			});
			OnFinishOprAttack();
		}

		/// <summary>
		/// Picks the targets of the card's skills and sends its play or evolution with them.
		/// </summary>
		public void SelectSkillTarget(AIVirtualCard actCard, AIOperationType operationType, List<int> playPtn)
		{
			BattleCardBase card = actCard.BaseCard;
			bool isEvolve = operationType == AIOperationType.EVOLVE;
			List<BattleCardBase> targets = EnemyAISkill.SelectTargets(card, isEvolve, playPtn ?? EmptyPlayPtn);
			bool isSelfTurn = card.SelfBattlePlayer.IsSelfTurn;
			if (isEvolve)
			{
				RegistActionOperationQueue(() =>
				{
					if (card.CanEvolution(false, true))
					{
						battleMgr.VfxMgr.RegisterSequentialVfx(battleMgr.OperateMgr.EvolutionCard(card, isSelfTurn, targets));
					}
				});
			}
			else
			{
				bool hasTarget = targets.Count > 0;
				RegistActionOperationQueue(() =>
				{
					if (!card.IsInHand || !card.Movable(true, false))
					{
						return;
					}
					battleMgr.VfxMgr.RegisterSequentialVfx(battleMgr.OperateMgr.InitSetCard(card, isSelfTurn, hasTarget));
					if (hasTarget)
					{
						// The card is set; it is played with the targets picked for it.
						battleMgr.VfxMgr.RegisterSequentialVfx(battleMgr.OperateMgr.PlayCard(card, isSelfTurn, targets, false));
					}
				});
			}
			OnFinishOprTargetSelect();
		}

		protected virtual void OnFinishOprAttack()
		{
			CheckIsStackAction();
		}

		protected virtual void OnFinishOprTargetSelect()
		{
			CheckIsStackAction();
		}
	}
}
