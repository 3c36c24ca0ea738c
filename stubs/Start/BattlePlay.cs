// The start's way through a battle: the player keeps its opening hand; on each of its turns against
// the computer it plays the cards it can pay for (as a card dragged past the play line is played, by
// the battle's touch processors) and attacks with its followers, then ends the turn, until the battle
// has a result; then from the result to my page.
using System.Linq;
using Wizard.Battle.Phase;
using Wizard.Battle.Touch;
using Wizard.Battle.Tutorial;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// The battle shown: the mulligan submitted, each of the player's turns played and ended, then the
        /// result played to its end, its missions opened and closed, and from its home button my
        /// page again (or the view the battle goes back to; with retry, by the result's retry
        /// button, which leads an arena's battle back to its run).
        /// </summary>
        private void PlayBattle(Player player, UIManager.ViewScene back = UIManager.ViewScene.MyPage, bool retry = false)
        {
            Add("mulligan: keep the hand", () => IsIdle() && (Battle.GetCurrentPhase() is MulliganPhase || Battle.GetCurrentPhase() is NetworkMulliganPhase),
                () => Battle.MulliganSubmit());
            // Each of the player's turns: against the computer its cards played and its followers'
            // attacks made, one at a time, then the turn ended; until the battle has a result.
            Add("turns played until the battle has a result", () =>
            {
                if (!Battle.IsBattleEnd && IsIdle() && Battle.BattlePlayer.IsSelfTurn && !Battle.TouchControl.HasTouchProcessor && !Battle.IsStopOperate)
                {
                    if (!(Battle is NetworkBattleManagerBase) && (PlayCard() || Attack()))
                    {
                        return false;
                    }
                    System.Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": end (leaders' life " + Battle.BattlePlayer.Class.Life + " : " + Battle.BattleEnemy.Class.Life + ")");
                    Battle.VfxMgr.RegisterSequentialVfx(Battle.OperateMgr.TurnEndOperation(true));
                }
                return Battle.IsBattleEnd;
            });
            Add("battle result", () => true, () => System.Console.WriteLine("battle over: " + (Battle.IsPlayerWin ? "won" : "lost")));
            // the result's animations played: its buttons have risen to their place; its missions
            // button opens the list of missions (the player closes it), then its home button leaves
            UIButton missions = null;
            Add("tap on the result's missions button", () => IsResultShown() && (missions = Battle.BattleResultControl.MissionBtnObj.buttons[0]).onClick.Count > 0
                && UIManager.GetInstance().NowOpenDialog == null, () => player.Tap(missions));
            DialogBase missionList = null;
            Add("the result's missions: close", () => (missionList = Battle.BattleResultControl._missionDialog) != null && missionList.GetNowScene() == DialogBase.DialogScene.WAIT,
                () => player.Tap(missionList.transform.Find("ButtonBase/Button1")));
            UIButton home = null;
            Add(retry ? "tap on the result's retry button" : "tap on the result's home button", () => IsResultShown() && Battle.BattleResultControl._missionDialog == null
                && (home = (retry ? Battle.BattleResultControl.RetryBtnObj : Battle.BattleResultControl.HomeBtnObj).buttons[0]) != null && home.gameObject.activeInHierarchy && home.onClick.Count > 0, () => player.Tap(home));
            Add(back == UIManager.ViewScene.MyPage ? "my page" : back + " again", () => UIManager.GetInstance().GetCurrentScene() == back);
        }

        /// <summary>
        /// A class's tutorial battle, played as its manager directs: the mulligan kept, each pop-up
        /// closed by its button, and on each of the player's turns the tutorial's current action
        /// done through the game's own touch paths (the card played, the attack made, the target
        /// chosen, the card evolved), the turn ended when the script leaves it free; then its
        /// result, which goes back to the chapter's scenario.
        /// </summary>
        private void PlayTutorialBattle(Player player)
        {
            Add("mulligan: keep the hand", () => IsIdle() && Battle is TutorialBattleMgrBase && (Battle.GetCurrentPhase() is MulliganPhase || Battle.BattlePlayer.Turn > 0),
                () => { if (Battle.GetCurrentPhase() is MulliganPhase) { Battle.MulliganSubmit(); } });
            string last = null;
            float tappedAt = -1f;
            Add("the tutorial's actions followed until the battle has a result", () =>
            {
                DialogBase dialog = UIManager.GetInstance().NowOpenDialog;
                TutorialAction action = CurrentTutorialAction();
                string now = action == null ? "none" : action.actionType + " " + action.targetCardID1 + " " + action.targetCardID2;
                if (now != last)
                {
                    System.Console.WriteLine("tutorial: turn " + Battle.BattlePlayer.Turn + ", action " + now + " (hand " + string.Join(",", Battle.BattlePlayer.HandCardList.Select(c => c.CardId)) + "; field " + string.Join(",", Battle.BattlePlayer.InPlayCards.Select(c => c.CardId + (c.IsEvolution ? " (evolved)" : "")))
                        + "; enemy's hand " + string.Join(",", Battle.BattleEnemy.HandCardList.Select(c => c.CardId)) + "; enemy's field " + string.Join(",", Battle.BattleEnemy.InPlayCards.Select(c => c.CardId)) + "; pp " + Battle.BattlePlayer.Pp + "/" + Battle.BattleEnemy.Pp + ")");
                    last = now;
                }
                if (Battle.IsBattleEnd)
                {
                    return true;
                }
                if (dialog != null)
                {
                    if (dialog.GetNowScene() == DialogBase.DialogScene.WAIT)
                    {
                        System.Console.WriteLine("tutorial: pop-up closed");
                        player.Tap(dialog.transform.Find("ButtonBase/Button1"));
                    }
                    return false;
                }
                if (action != null && (action.actionType == TutorialAction.ActionType.SELECT_ENEMY || action.actionType == TutorialAction.ActionType.SELECT_SELF))
                {
                    SelectTarget(action);
                    return false;
                }
                // the evolve from the detail panel (the cards are not touched until it is done):
                // the panel's evolve button tapped once the panel shows the card; its confirmation
                // is a dialog, whose button evolves the card
                DetailPanelControl detail = Battle.DetailMgr.DetailPanelControl;
                if (action != null && action.actionType == TutorialAction.ActionType.EVOLVE_OPEN_DIALOGUE)
                {
                    if (detail.IsShow && detail.EvolveButton.gameObject.activeInHierarchy && detail.EvolveButton.isEnabled && UnityEngine.Time.time - tappedAt > PACE)
                    {
                        tappedAt = UnityEngine.Time.time;
                        System.Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": tap on the detail panel's evolve button (" + detail._card.CardId + ")");
                        player.Tap(detail.EvolveButton);
                    }
                    return false;
                }
                if (!IsIdle() || !Battle.BattlePlayer.IsSelfTurn || Battle.TouchControl.HasTouchProcessor)
                {
                    return false;
                }
                if (action == null)
                {
                    System.Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": end (leaders' life " + Battle.BattlePlayer.Class.Life + " : " + Battle.BattleEnemy.Class.Life + ")");
                    Battle.VfxMgr.RegisterSequentialVfx(Battle.OperateMgr.TurnEndOperation(true));
                    return false;
                }
                TutorialAct(action);
                return false;
            });
            Add("battle result", () => true, () => System.Console.WriteLine("battle over: " + (Battle.IsPlayerWin ? "won" : "lost")));
        }

        /// <summary>
        /// The target the tutorial names chosen in the skill's target selection, once the selection
        /// waits for a touch: what the touch control does when the selection's processor has hit
        /// the target under a touch let go (the cards have no objects here to hit-test): the
        /// processor, its target recorded, ends and plays the card on it, and the processor it
        /// hands on runs.
        /// </summary>
        private static void SelectTarget(TutorialAction action)
        {
            SkillTargetSelectTouchProcessor select = Field(Battle.TouchControl, typeof(TouchControl), "_touchProcessor") as SkillTargetSelectTouchProcessor;
            BattleCardBase target = (action.actionType == TutorialAction.ActionType.SELECT_ENEMY ? Battle.BattleEnemy.ClassAndInPlayCardList : Battle.BattlePlayer.ClassAndInPlayCardList)
                .FirstOrDefault(c => c.BaseParameter.BaseCardId == action.targetCardID1 && c.AreCanBeSelectedConditionsFulfilled);
            if (select == null || target == null || !(bool)Field(select, typeof(SkillTargetSelectTouchProcessor), "_isSelectNow"))
            {
                return;
            }
            System.Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": choose " + target.CardId);
            // the card hit, the selection complete and the target taken once for each skill it answers
            typeof(SkillTargetSelectTouchProcessor).GetField("_selectedCard", FIELDS).SetValue(select, target);
            typeof(SkillTargetSelectTouchProcessor).GetField("_selectCompleteFlag", FIELDS).SetValue(select, true);
            for (int i = 0; i < (int)Field(select, typeof(SkillTargetSelectTouchProcessor), "_extractionSelectSkillCount"); i++)
            {
                ((System.Collections.Generic.List<BattleCardBase>)Field(select, typeof(SkillTargetSelectTouchProcessor), "_selectedCards")).Add(target);
            }
            Wizard.Battle.View.Vfx.VfxWith<ITouchProcessor> next = select.End();
            typeof(TouchControl).GetField("_touchProcessor", FIELDS).SetValue(Battle.TouchControl, null);
            Battle.VfxMgr.RegisterImmediateVfx(next.Vfx);
            if (next.Value != null)
            {
                Battle.TouchControl.RegisterTouchProcessor(next.Value);
            }
        }

        private const System.Reflection.BindingFlags FIELDS = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

        private static object Field(object owner, System.Type type, string name)
        {
            return type.GetField(name, FIELDS).GetValue(owner);
        }

        /// <summary>The tutorial battle's current action (the manager keeps it to itself), null when the script leaves the player free.</summary>
        private static TutorialAction CurrentTutorialAction()
        {
            return Field(Battle, typeof(TutorialBattleMgrBase), "currentAction") as TutorialAction;
        }

        /// <summary>The tutorial's current action done as the player's touches do it (a wait or a pop-up's turn is waited for).</summary>
        private static void TutorialAct(TutorialAction action)
        {
            BattlePlayer player = Battle.BattlePlayer;
            switch (action.actionType)
            {
                case TutorialAction.ActionType.PLAY:
                    BattleCardBase card = player.HandCardList.FirstOrDefault(c => c.BaseParameter.BaseCardId == action.targetCardID1);
                    if (card != null)
                    {
                        System.Console.WriteLine("turn " + player.Turn + ": play " + card.CardId);
                        Battle.TouchControl.RegisterTouchProcessor(Battle.TouchControl.CreateSetCardProcessor(card));
                    }
                    break;
                case TutorialAction.ActionType.ATTACK:
                    BattleCardBase attacker = player.InPlayCards.FirstOrDefault(c => c.BaseParameter.BaseCardId == action.targetCardID1 && TouchControl.CanInPlayCardBeDragged(c, player));
                    BattleCardBase target = Battle.BattleEnemy.ClassAndInPlayCardList.FirstOrDefault(t => t.BaseParameter.BaseCardId == action.targetCardID2);
                    if (attacker != null && target != null && Battle.OperateMgr.CanAttack(attacker, target))
                    {
                        System.Console.WriteLine("turn " + player.Turn + ": attack with " + attacker.CardId + " on " + (target.IsClass ? "the leader" : target.CardId.ToString()));
                        Battle.TouchControl.GetPrediction().Clear();
                        Battle.VfxMgr.RegisterSequentialVfx(Battle.OperateMgr.Attack(attacker, target, true));
                    }
                    break;
                case TutorialAction.ActionType.OPEN_DETAIL:
                    // a tap on the card in play: the touch control's processor for a touch on it
                    // opens its detail panel as the touch is let go
                    BattleCardBase shown = player.InPlayCards.FirstOrDefault(c => c.BaseParameter.BaseCardId == action.targetCardID1);
                    if (shown != null)
                    {
                        System.Console.WriteLine("turn " + player.Turn + ": tap on " + shown.CardId + " for its detail");
                        Battle.TouchControl.RegisterTouchProcessor((ITouchProcessor)typeof(TouchControl).GetMethod("CreateTouchProcessor", FIELDS)
                            .Invoke(Battle.TouchControl, new object[] { shown, GameMgr.GetIns().GetInputMgr() }));
                    }
                    break;
            }
        }

        /// <summary>
        /// A card of the hand the player can pay for and play without choosing a target, played as
        /// a card dragged past the play line is: the set card's processor, then the play's. False
        /// when there is none.
        /// </summary>
        private static bool PlayCard()
        {
            BattleCardBase card = Battle.BattlePlayer.HandCardList.FirstOrDefault(c => c.Movable(true, false) && c.AreCanPlayConditionsFulfilled
                && c.GetSelectTypeSkill().Count == 0 && c.GetAccelerateOrCrystallizeTransformSkill() == null && !c.IsFusionable);
            if (card == null)
            {
                return false;
            }
            System.Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": play " + card.CardId + " (cost " + card.Cost + ", pp " + Battle.BattlePlayer.Pp + ")");
            Battle.TouchControl.RegisterTouchProcessor(Battle.TouchControl.CreateSetCardProcessor(card));
            return true;
        }

        /// <summary>
        /// A follower that may attack attacks the enemy leader (or, when the leader may not be
        /// attacked, a follower that may be): what the attack selection's processor does when its
        /// arrow is let go on the target (the cards' views have no colliders here to hit-test the
        /// drop). False when no follower may attack.
        /// </summary>
        private static bool Attack()
        {
            BattlePlayer player = Battle.BattlePlayer;
            foreach (BattleCardBase attacker in player.InPlayCards.Where(c => TouchControl.CanInPlayCardBeDragged(c, player)).ToList())
            {
                BattleCardBase target = Battle.BattleEnemy.ClassAndInPlayCardList.FirstOrDefault(t => Battle.OperateMgr.CanAttack(attacker, t)
                    && !(t.IsClass && attacker.IsCantAttackClass) && (t.IsClass ? !HasGuard() : !HasGuard() || t.SkillApplyInformation.IsGuard));
                if (target == null)
                {
                    continue;
                }
                System.Console.WriteLine("turn " + player.Turn + ": attack with " + attacker.CardId + " (" + attacker.Atk + ") on " + (target.IsClass ? "the leader (" + target.Life + ")" : target.CardId.ToString()));
                Battle.TouchControl.GetPrediction().Clear();
                Battle.VfxMgr.RegisterSequentialVfx(Battle.OperateMgr.Attack(attacker, target, true));
                return true;
            }
            return false;
        }

        /// <summary>The enemy has a follower with ward on the field, which must be attacked first.</summary>
        private static bool HasGuard()
        {
            return Battle.BattleEnemy.InPlayCards.Any(c => c.IsUnit && c.SkillApplyInformation.IsGuard);
        }

        private static BattleManagerBase Battle
        {
            get { return BattleManagerBase.GetIns(); }
        }

        /// <summary>The result screen has played its animations: its buttons have risen to their place.</summary>
        private static bool IsResultShown()
        {
            BattleResultUIController result = Battle != null ? Battle.BattleResultControl : null;
            return result != null && result.ButtonGrid.gameObject.activeInHierarchy && result.DefaultPosDict.ContainsKey("ButtonGrid")
                && result.ButtonGrid.transform.localPosition == result.DefaultPosDict["ButtonGrid"];
        }

        /// <summary>The battle waits for the player: its effects have played and no answer of the opponent is awaited.</summary>
        private static bool IsIdle()
        {
            NetworkBattleManagerBase network = Battle as NetworkBattleManagerBase;
            return Battle != null && Battle.VfxMgr != null && Battle.VfxMgr.IsEnd && (network == null || !network.IsEchoWait());
        }
    }
}
