/*
 * Drives the gathering tasks end to end through a ServerSession, switching the signed-in account
 * with SignInAs before each request so the server attributes it to that player. Each test first
 * creates a gathering from the rule's saved prefs and reads it back through SelfInfo. SelfInfo
 * needs the credentials and the client's loaded viewer id set first, because the self-info task is
 * answered for whoever is signed in. The second test also opens a room bound to the gathering,
 * enters it, reports a battle finish and reads the ranking. Dispose closes the session and
 * reinitializes Certification's static fields, which SignInAs writes.
 */
using System;
using System.Linq;
using Cute;
using GameServer;
using UnityEngine;
using Wizard;
using Wizard.RoomMatch;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Gathering
{
    /// <summary>
    /// A gathering through the game's own tasks, sent by NetworkManager.Connect to the game server
    /// stand-in: made by one player with the rules the create dialog starts from, found by its id
    /// and entered by a second player, both then in its member list.
    /// </summary>
    public sealed class GatheringTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every Fact, so each test gets its own session and
        /// Dispose runs after each one.
        /// </summary>
        private readonly ServerSession _session = new ServerSession();

        public void Dispose()
        {
            _session.Dispose();
            Certification.InitializeFileds();
        }

        /// <summary>The player's own gathering as its screen asks for it, read as the signed-in player's.</summary>
        private GatheringInfo SelfInfo(GameServer.User user)
        {
            _session.SignInAs(user);
            // Keeps the client's loaded user record in step with the credentials, for code that
            // reads the viewer id from loaded data rather than from Certification.
            Wizard.Data.Load.data._userInfo.viewer_id = user.ViewerId;
            GatheringGetSelfInfoTask self = new GatheringGetSelfInfoTask(true);
            _session.ConnectOk(self);
            return self.Info;
        }

        [Fact]
        public void AGatheringMadeByOnePlayerIsFoundByItsIdAndEnteredByAnotherBothInItsMemberList()
        {
            GatheringRule rule = new GatheringRule();
            // Starts from the same saved rule the create dialog starts from, so the FREE_BATTLE
            // assert below checks those defaults.
            rule.LoadFromPlayerPrefs();
            GatheringCreateTask create = new GatheringCreateTask();
            create.SetParameter(rule, null);
            _session.ConnectOk(create);
            // Reads the gathering back as its creator, because ConnectOk only proves the request
            // succeeded, not what the server stored.
            GatheringInfo made = SelfInfo(_session.User);
            Assert.Equal(GatheringRule.eRole.OWNER, made.Role);
            Assert.Equal(GatheringRule.eType.FREE_BATTLE, made.Rule.Type);
            // The id must be exactly ID_NUMBER_OF_DIGIT characters and pass the UI's own digit
            // check, because the second player searches by that id.
            Assert.Equal(GatheringRule.ID_NUMBER_OF_DIGIT, made.Id.Length);
            Assert.True(UIUtil.IsValidIdDigits(made.Id));

            // SignUp only registers the account, so requests still go out as the owner until
            // SignInAs. _session.User keeps naming the first account afterwards, which is why it
            // stands for the owner in the asserts below.
            GameServer.User second = _session.Server.Users.SignUp("gathering-second", u => u.Name = "Second");
            _session.SignInAs(second);
            GatheringGetInfoTask search = new GatheringGetInfoTask();
            search.SetParameter(made.Id);
            _session.ConnectOk(search);
            Assert.Equal(_session.User.ViewerId, search.Info.OwnerInfo.ViewerId);
            GatheringEntryTask entry = new GatheringEntryTask();
            // Enters by the id from the search answer, as the search screen would.
            entry.SetParameter(search.Info.Id);
            _session.ConnectOk(entry);

            GatheringInfo entered = SelfInfo(second);
            Assert.Equal(GatheringRule.eRole.GUEST, entered.Role);
            Assert.Equal(made.Id, entered.Id);
            // The owner is listed first and the entrant after: { owner, second }.
            Assert.Equal(new[] { _session.User.ViewerId, second.ViewerId }, entered.MemberList.Select(m => m.ViewerId));
            Assert.True(entered.MemberList[0].IsOwner);
            // The owner's own view also shows two members, so the entry was stored on the
            // gathering and not only reported to the guest.
            Assert.Equal(2, SelfInfo(_session.User).MemberList.Count);

            // the gathering full, no one else enters it
            GameServer.User third = _session.Server.Users.SignUp("gathering-third", u => u.Name = "Third");
            _session.SignInAs(third);
            // Reuses the entry task, which still holds made.Id. Connect does not require success
            // and collects the server's error codes in ErrorCodes.
            _session.Connect(entry);
            Assert.NotEmpty(_session.ErrorCodes);
        }

        [Fact]
        public void AGatheringPastItsDeckEntryPeriodIsInItsBattlesItsOwnersRoomEnteredByAMemberWhoseWinThereHeadsItsRanking()
        {
            // With zero seconds of deck entry the gathering starts in ACTIVE_BATTLE at once, as
            // asserted below. The finally block puts back -1.
            GameServer.Apis.GatheringDeckEntrySeconds = 0;
            // Saved so the finally block can restore the SystemText this test replaces and the
            // CurrentFormat the room and battle tasks may change.
            SystemText texts = Wizard.Data.SystemText;
            Format format = Wizard.Data.CurrentFormat;
            Wizard.Data.SystemText = new SystemText();
            try
            {
                GatheringRule rule = new GatheringRule();
                rule.LoadFromPlayerPrefs();
                GatheringCreateTask create = new GatheringCreateTask();
                create.SetParameter(rule, null);
                _session.ConnectOk(create);
                GatheringInfo made = SelfInfo(_session.User);
                Assert.Equal(GatheringInfo.eState.ACTIVE_BATTLE, made.State);
                GameServer.User second = _session.Server.Users.SignUp("gathering-second", u => u.Name = "Second");
                _session.SignInAs(second);
                GatheringEntryTask entry = new GatheringEntryTask();
                entry.SetParameter(made.Id);
                _session.ConnectOk(entry);

                // the owner's room, from the chat's room match, with the gathering's rules
                SelfInfo(_session.User);
                // The controller carries the gathering's battle parameters, so the room plays
                // under the gathering's rules. IsGathering is set on param before the controller
                // is built from it.
                RoomConnectController.InitializeParameter param = new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.OWNER, made.Rule.BattleParameterInstance, "");
                param.IsGathering = true;
                RoomConnectController room = new RoomConnectController(param);
                // On success the controller holds the new RoomID, which the member then enters by.
                _session.ConnectOk(new GatheringRoomCreateRoomTask(room));

                // the member enters it by its id
                SelfInfo(second);
                GatheringRoomEnterRoomTask enter = new GatheringRoomEnterRoomTask();
                enter.SetParameter(room.RoomID);
                _session.ConnectOk(enter);
                // The entered room id must echo the id the owner's room received.
                Assert.Equal(room.RoomID, enter.RoomId);

                // the member's win there heads the gathering's ranking
                RoomBattleFinishTask finish = new RoomBattleFinishTask(false, true);
                // Sent while still signed in as the second player, so this finish counts for the
                // member. The arguments are passed as the task takes them.
                finish.SettingFinishBattleParameter(1, 6, 0, 0, 1, 0);
                _session.ConnectOk(finish);
                // Switches back to the owner for the ranking. Only one finish was reported, so
                // there is a single entry with Order 1 and WinCount 1.
                SelfInfo(_session.User);
                GatheringRankingTask ranking = new GatheringRankingTask();
                _session.ConnectOk(ranking);
                GatheringRankingTask.RankingUserInfo first = Assert.Single(ranking.RankingList);
                Assert.Equal(second.ViewerId, first.gatheringUserInfo.ViewerId);
                Assert.Equal(1, first.Order);
                Assert.Equal(1, first.WinCount);
            }
            finally
            {
                // Runs even after a failed assert, so later tests see -1 deck entry seconds, no
                // room controller and no finish data. The room and finish steps can leave those
                // last two set.
                GameServer.Apis.GatheringDeckEntrySeconds = -1;
                Wizard.RoomMatch.RoomBase.ConnectController = null;
                Wizard.Data.RoomMatchFinish.data = null;
                Wizard.Data.SystemText = texts;
                Wizard.Data.CurrentFormat = format;
            }
        }
    }
}
