/*
 * Runs a player's and an opponent's battle screens over one shared session and checks that a
 * retire ends both battles with opposite results. The constructor builds the screens on the
 * session, and Dispose releases the session after each test. The first test calls PlayRetire
 * directly. It then also checks that the server drops both players from matching and adds the
 * losing and winning class experience. The second test reaches the same retire by tapping through
 * the battle menu.
 */
using System;
using Wizard;
using Wizard.Battle.Phase;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>A side that gives the battle up.</summary>
    public sealed class RetireTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own session with fresh
        /// server and player data.
        /// </summary>
        private readonly NetBattleSession _session = new NetBattleSession();
        private readonly NetBattleScreens _screens;

        public RetireTests()
        {
            _screens = new NetBattleScreens(_session);
        }

        public void Dispose()
        {
            _session.Dispose();
        }

        /// <summary>
        /// The player retires: its battle ends lost, the opponent's screen is told and its battle
        /// ends won, and both report the end to the server.
        /// </summary>
        [Fact]
        public void ARetireEndsTheBattleOnBothScreensAsTheRetiringSidesLoss()
        {
            _screens.Connect();
            _screens.Start();
            _screens.Opening();
            NetworkBattleManagerBase player = _screens.Player.Mgr;
            NetworkBattleManagerBase opponent = _screens.Opponent.Mgr;
            // Experience is read before the retire so the server's award can be checked as a
            // difference, e.g. playerExp plus CLASS_EXP_LOSE, not as an absolute value.
            int playerExp = _session.Player.Classes[NetBattleSession.CLASS_ID].Exp;
            int opponentExp = _session.Opponent.Classes[NetBattleSession.CLASS_ID].Exp;

            player.PlayRetire();
            // The retire starts on the player's screen and must reach the opponent's, so the run
            // continues until both managers are in ResultPhase; the assert fails if RunUntil
            // returns false.
            Assert.True(_screens.RunUntil(() => player.GetCurrentPhase() is ResultPhase && opponent.GetCurrentPhase() is ResultPhase));
            Assert.Equal(NetworkBattleReceiver.RESULT_CODE.RetireLose, player.JudgeResultReceiveCode);
            Assert.False(player.IsPlayerWin);
            Assert.Equal(NetworkBattleReceiver.RESULT_CODE.RetireWin, opponent.JudgeResultReceiveCode);
            Assert.True(opponent.IsPlayerWin);

            // Both players leaving matching shows that both ends were reported, so this is awaited
            // before the stored experience is compared.
            Assert.True(_screens.RunUntil(() => _session.Server.Matching.Find(_session.Player.ViewerId) == null && _session.Server.Matching.Find(_session.Opponent.ViewerId) == null));
            Assert.Equal(playerExp + GameServer.BattleFinish.CLASS_EXP_LOSE, _session.Server.Users.Find(_session.Player.ViewerId).Classes[NetBattleSession.CLASS_ID].Exp);
            Assert.Equal(opponentExp + GameServer.BattleFinish.CLASS_EXP_WIN, _session.Server.Users.Find(_session.Opponent.ViewerId).Classes[NetBattleSession.CLASS_ID].Exp);
        }

        /// <summary>
        /// In the battle view the player taps the menu button, the menu's retire and its
        /// confirmation: its battle ends lost, the opponent's won.
        /// </summary>
        [Fact]
        public void ARetireFromTheBattleMenuIsTheOpponentsWin()
        {
            _screens.MatchInTheBattleView();
            _screens.Opening();
            NetworkBattleManagerBase player = _screens.Player.Mgr;
            NetworkBattleManagerBase opponent = _screens.Opponent.Mgr;

            Tap(player.MenuButtonObject);
            // The retire button is found through PrefabBuilder.Get by the field name
            // "_retireButton" on the BattleMenuMgr in the scene. That menu exists only after the
            // menu button's tap.
            Tap(PrefabBuilder.Get<UIButton>(UnityEngine.Object.FindObjectOfType<BattleMenuMgr>(), "_retireButton").gameObject);
            BattleButtonControl control = player.BattleUIContainer.ButtonControl;
            // The confirmation dialog is tapped only once it exists and sits in its WAIT scene.
            Assert.True(_screens.RunUntil(() => control.RetireMenu != null && control.RetireMenu.GetNowScene() == DialogBase.DialogScene.WAIT));
            // Button1 under ButtonBase is the confirming button, and tapping it starts the retire.
            Tap(control.RetireMenu.transform.Find("ButtonBase/Button1").gameObject);
            Assert.True(_screens.RunUntil(() => player.GetCurrentPhase() is ResultPhase && opponent.GetCurrentPhase() is ResultPhase));
            Assert.False(player.IsPlayerWin);
            Assert.True(opponent.IsPlayerWin);
        }

        /// <summary>
        /// Sends OnClick to the object through UICamera.Notify, as a click would, without any
        /// pointer or raycast.
        /// </summary>
        private static void Tap(UnityEngine.GameObject target)
        {
            UICamera.Notify(target, "OnClick", null);
        }
    }
}
