// The start's way through a battle: the player keeps its opening hand, ends each of its turns
// until the battle has a result, and goes on from the result to my page.
using Wizard.Battle.Phase;

namespace Start
{
    public sealed partial class Route
    {
        /// <summary>
        /// The battle shown: the mulligan submitted, each of the player's turns ended, then the
        /// result played to its end, its missions opened and closed, and from its home button my
        /// page again (or the view the battle goes back to).
        /// </summary>
        private void PlayBattle(Player player, UIManager.ViewScene back = UIManager.ViewScene.MyPage)
        {
            Add("mulligan: keep the hand", () => IsIdle() && (Battle.GetCurrentPhase() is MulliganPhase || Battle.GetCurrentPhase() is NetworkMulliganPhase),
                () => Battle.MulliganSubmit());
            // Each of the player's turns is ended as it comes, until the battle has a result.
            Add("turns ended until the battle has a result", () =>
            {
                if (!Battle.IsBattleEnd && IsIdle() && Battle.BattlePlayer.IsSelfTurn)
                {
                    System.Console.WriteLine("turn " + Battle.BattlePlayer.Turn + ": end");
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
            Add("tap on the result's home button", () => IsResultShown() && Battle.BattleResultControl._missionDialog == null
                && (home = Battle.BattleResultControl.HomeBtnObj.buttons[0]) != null && home.gameObject.activeInHierarchy && home.onClick.Count > 0, () => player.Tap(home));
            Add(back == UIManager.ViewScene.MyPage ? "my page" : back + " again", () => UIManager.GetInstance().GetCurrentScene() == back);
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
