/*
 * Scripted opponent for tutorial battles: rather than choosing moves, it takes one prepared turn
 * of actions from a queue per enemy turn and replays it through the battle manager's operation
 * calls. ExecuteEnemyAI starts a coroutine that polls every half second and runs the next action
 * only while the battle is not over, queued effects are finished and no popup is open. When that
 * turn's actions run out, the coroutine waits 2.5 seconds and ends the turn. Play, attack and
 * evolve actions find their cards by base card ID and are skipped when no card matches. Most other
 * IEnemyAI members return neutral values or do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cute;
using Wizard.Battle;
using Wizard.Battle.View.Vfx;
using Wizard.Battle.Tutorial;

namespace Wizard
{
    public class EnemyAITutorial : IEnemyAI
    {
        BattleManagerBase               m_BtlMgrIns;
        /// <summary>
        /// Each dequeued entry supplies one enemy turn; once it is empty, later turns run no
        /// actions and just end.
        /// </summary>
        Queue<TutorialSingleTurnActions> actionQueue;
        /// <summary>
        /// Set by ExecuteSingleTutorialAction; SelectSkillTarget reads its targetCardID2, so it
        /// must hold an action before a skill target is requested.
        /// </summary>
        TutorialAction currentAction;
        /// <summary>
        /// Set by a popup action and cleared by that action's OnActionSuccess callback; while true,
        /// the turn coroutine keeps waiting.
        /// </summary>
        bool isShowingPopup = false;
        
        /// <summary>
        /// Held so StopEnemyAI can stop the running turn; each ExecuteEnemyAI call replaces it.
        /// </summary>
        IEnumerator aiCoroutine;
        
        public bool IsStackAction => false;
        public bool IsConnectNetwork => false;
        public bool IsAIExecution => false;

        public bool SetUpBattleState(int classId, AI_LOGIC_LV logicLv, string deckName, string styleName, string emoteName)
        {
            return true;
        }

        public EnemyAITutorial(Queue<TutorialSingleTurnActions> actionQueue)
        {
            m_BtlMgrIns = BattleManagerBase.GetIns();
            this.actionQueue = actionQueue;
        }

        public IAIEmoteCtrl EmoteCtrl()
        {
            return new AIEmoteCtrlNull();
        }

        public void ExecuteEnemyAI(bool useWait)
        {
            // useWait is ignored; pacing comes only from the coroutine's fixed waits.
            aiCoroutine = ExecuteCurrentTurnActions();
            EnemyAICoroutine.GetInstance().StartCoroutine(aiCoroutine);
        }
        
        public void StopEnemyAI()
        {
            if(aiCoroutine != null) EnemyAICoroutine.GetInstance().StopCoroutine(aiCoroutine);
        }

        public VfxBase GetEmote(AIEmoteCmdType cmdType, AISituationInfo situation = null, ClassCharaPrm.EmotionType receivedEmoteType = ClassCharaPrm.EmotionType.NULL, int emoteInput = -1)
        {
            return NullVfx.GetInstance();
        }

        public void TurnEnd()
        {
        }

        public void Retire()
        {
        }

        public void Disconnect()
        {
        }

        public void Reconnect()
        {
        }

        public void CleanupStackedAction()
        {
        }

        public void InitOnGame(BattlePlayerBase selfBattlePlayer, BattlePlayerBase opponentBattlePlayer)
        {
        }

        public void Mulligan(List<BattleCardBase> dstList, BattlePlayerBase selfBattlePlayer, BattlePlayerBase opponentBattlePlayer)
        {
        }

        public void SelectSkillTarget(AIVirtualCard actCard, AIOperationType operationType, List<int> playPtn)
        {
            // Both sides' leaders and in-play cards are searched, so the chosen target can be on
            // either side; the first base ID match wins, and with no match nothing is selected.
            var allCards = m_BtlMgrIns.BattlePlayer.ClassAndInPlayCardList
                .Concat(m_BtlMgrIns.BattleEnemy.ClassAndInPlayCardList);
            var selectCard
                = allCards.FirstOrDefault(c => c.BaseParameter.BaseCardId == currentAction.targetCardID2);
            if (selectCard == null)
            {
                return;
            }
            
            // The selection is delayed 0.2 seconds and then queued as a sequential effect.
            var vfxSeq = SequentialVfxPlayer.Create
            (
                WaitVfx.Create(0.2f),
                InstantVfx.Create(() =>
                {
                    var vfx = m_BtlMgrIns.OperateMgr.BattleCardSelect
                        (actCard.BaseCard, selectCard, false, true, false);
                    m_BtlMgrIns.VfxMgr.RegisterSequentialVfx(vfx);
                })
            );
            ImmediateVfxMgr.GetInstance().Register(vfxSeq);
        }

        public float CalcFieldAdvantage()
        {
            return 0.0f;
        }

        public float Atk_EvaluateBattleCardOnErase(BattleCardBase card, List<int> playPtn, bool useStyle)
        {
            return 0.0f;
        }

        public float Atk_EvaluateBattleCardOnReturn(BattleCardBase card, List<int> playPtn, int restPp, bool useStyle)
        {
            return 0.0f;
        }
        
        IEnumerator ExecuteCurrentTurnActions()
        {
            // Dequeued once, at coroutine start, so every ExecuteEnemyAI call consumes one queue
            // entry.
            var currentTurnActions = GetCurrentTurnActions();

            var shortWait = new WaitForSeconds(0.5f);
            var longWait = new WaitForSeconds(2.5f);

            // The loop condition also runs actions: because || short-circuits,
            // ExecuteSingleTutorialAction is called only when the battle is not over, effects are
            // idle and no popup shows. For a turn with a play then an attack, one idle poll runs
            // the play (true), polls then wait out its effects, the next idle poll runs the attack
            // (true), and the one after finds no action (false) and leaves the loop.
            do
            {
                yield return shortWait;
            } while (m_BtlMgrIns.IsBattleEnd
                   || !m_BtlMgrIns.VfxMgr.IsEnd
                   || isShowingPopup
                   || ExecuteSingleTutorialAction(currentTurnActions));
                
            // The 2.5 second pause comes before the turn-end operation is queued.
            yield return longWait;
            var turnEnd = m_BtlMgrIns.OperateMgr.TurnEndOperation(false);
            m_BtlMgrIns.VfxMgr.RegisterSequentialVfx(turnEnd);
        }

        TutorialSingleTurnActions GetCurrentTurnActions()
        {
            if (actionQueue.Count > 0)
            {
                return actionQueue.Dequeue();
            }
            
            return null;
        }

        bool ExecuteSingleTutorialAction(TutorialSingleTurnActions currentTurnActions)
        {
            // Null when the queue was already empty, so the coroutine goes straight to ending the
            // turn.
            if (currentTurnActions == null)
            {
                return false;
            }

            currentAction = currentTurnActions.GetNextAction();
            if (currentAction == null)
            {
                return false;
            }
            
            // An unrecognised type still uses up the action and returns true.
            switch (currentAction.actionType)
            {
                case TutorialAction.ActionType.ATTACK:
                    ExecuteAction_Attack(currentAction);
                    break;
                case TutorialAction.ActionType.PLAY:
                    ExecuteAction_Play(currentAction);
                    break;
                case TutorialAction.ActionType.EVOLVE:
                    ExecuteAction_Evolve(currentAction);
                    break;
                case TutorialAction.ActionType.POPUP:
                    ExecuteAction_Popup(currentAction);
                    break;
                default:
                    break;
            }

            return true;
        }

        void ExecuteAction_Play(TutorialAction currentAction)
        {
            // Only the enemy's hand is searched, taking the first card whose base ID matches.
            var card = m_BtlMgrIns.BattleEnemy.HandCardList
                .FirstOrDefault(c => c.BaseParameter.BaseCardId == currentAction.targetCardID1);
            if (card == null)
            {
                return;
            }

            // The card the action names second (a follower, or the leader as 0) is its skill's target.
            var targets = m_BtlMgrIns.BattlePlayer.ClassAndInPlayCardList.Concat(m_BtlMgrIns.BattleEnemy.ClassAndInPlayCardList)
                .Where(c => currentAction.targetCardID2 >= 0 && c.BaseParameter.BaseCardId == currentAction.targetCardID2).Take(1).ToList();
            // The setup effect is queued before the play effect; an empty target list is passed to
            // PlayCard as null.
            VfxBase MakeInitVfx() => m_BtlMgrIns.OperateMgr.InitSetCard(card, false, true, false, false, false, true, false);
            VfxBase MakePlayVfx() => m_BtlMgrIns.OperateMgr.PlayCard(card, false, targets.Count > 0 ? targets : null, false, null);

            m_BtlMgrIns.VfxMgr.RegisterSequentialVfx(MakeInitVfx());
            m_BtlMgrIns.VfxMgr.RegisterSequentialVfx(MakePlayVfx());
        }

        void ExecuteAction_Attack(TutorialAction currentAction)
        {
            // The attacker must be one of the enemy's in-play cards, while the defender is
            // searched among the player's leader and in-play cards.
            var aiAttackCard = m_BtlMgrIns.BattleEnemy.InPlayCards
                .FirstOrDefault(c => c.BaseParameter.BaseCardId == currentAction.targetCardID1);
            if (aiAttackCard == null)
            {
                return;
            }
            
            var enemyAttackCard = m_BtlMgrIns.BattlePlayer.ClassAndInPlayCardList
                .FirstOrDefault(c => c.BaseParameter.BaseCardId == currentAction.targetCardID2);
            if (enemyAttackCard == null)
            {
                return;
            }

            VfxBase ConvertAttackOperationToVfx()
            {
                return m_BtlMgrIns.OperateMgr.Attack(aiAttackCard, enemyAttackCard, false);
            }
            
            m_BtlMgrIns.VfxMgr.RegisterSequentialVfx(ConvertAttackOperationToVfx());
        }

        void ExecuteAction_Evolve(TutorialAction currentAction)
        {
            // Only the enemy's in-play cards are searched; a missing card skips the evolve.
            var evoCard = m_BtlMgrIns.BattleEnemy.InPlayCards
                .FirstOrDefault(c => c.BaseParameter.BaseCardId == currentAction.targetCardID1);
            if (evoCard == null)
            {
                return;
            }

            var vfx = m_BtlMgrIns.OperateMgr.EvolutionCard
                (evoCard, false, new List<BattleCardBase>(), null);
            m_BtlMgrIns.VfxMgr.RegisterSequentialVfx(vfx);
        }
        
        void ExecuteAction_Popup(TutorialAction currentAction)
        {
            // The flag is raised before the action's callbacks run, so the coroutine pauses even
            // after the popup's effects end, until OnActionSuccess clears it.
            isShowingPopup = true;
            void PopupEndCallback() => isShowingPopup = false;
            currentAction.OnActionSuccess += PopupEndCallback;
            
            currentAction.OnBecomeCurrentAction.Call();
            // The popup's effects come from the action's own registered functions, not from an
            // operation call.
            var vfx = currentAction.OnBecomeCurrentActionFunc.GetAllFuncVfxResults();

            m_BtlMgrIns.VfxMgr.RegisterSequentialVfx(vfx);
        }
    }
}
