// The start's way through a battle: the player keeps its opening hand; on each of its turns against
// the computer it plays the cards it can pay for (as a card dragged past the play line is played, by
// the battle's touch processors) and attacks with its followers, then ends the turn, until the battle
// has a result; then from the result to my page.
using System.Linq;
using Wizard.Battle.Phase;
using Wizard.Battle.Touch;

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
