/*
 * Sets up a gathering with four seats and ALL_MEMBER watching, and signs up two members through
 * Member. The owner then creates a room, one member enters it and the other watches it. The checks
 * cover the watch answer's players, battle type and node URL, and that an account outside the
 * gathering gets result_reason 1 instead of 0. The watch tasks write into the game's managers, so
 * TestGame.Managers builds them first. The finally block resets the battle type, admin flags, card
 * master id, deck entry seconds and SystemText.
 */
using System;
using Cute;
using Wizard.RoomMatch;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Gathering
{
    /// <summary>
    /// A room of a gathering watched through the game's own tasks, against the server stand-in: a
    /// gathering whose rule lets every member watch, its owner's room entered by one member and
    /// watched by another, as the chat's watch button asks for it.
    /// </summary>
    public sealed class GatheringWatchTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a fresh instance per Fact, so every test has its own session, disposed
        /// after it.
        /// </summary>
        private readonly ServerSession _session = new ServerSession();

        public void Dispose()
        {
            _session.Dispose();
            Certification.InitializeFileds();
        }

        /// <summary>
        /// Signs up an account, signs in as it and enters the gathering. Credentials stay as the
        /// new member's on return, so callers must SignInAs before acting as anyone else.
        /// </summary>
        private GameServer.User Member(GatheringInfo made, string name)
        {
            GameServer.User member = _session.Server.Users.SignUp("gathering-" + name, u => u.Name = name);
            _session.SignInAs(member);
            GatheringEntryTask entry = new GatheringEntryTask();
            entry.SetParameter(made.Id);
            _session.ConnectOk(entry);
            return member;
        }

        [Fact]
        public void AMemberWatchesTheOwnersRoomOfAGatheringEveryMemberMayWatchAnOutsiderIsRefused()
        {
            // Zero seconds of deck entry puts the gathering straight into battle, so rooms can be
            // made at once. The finally block restores -1.
            GameServer.Apis.GatheringDeckEntrySeconds = 0;
            SystemText texts = Wizard.Data.SystemText;
            // Saved because the watch answers may switch the battle card master. It is put back
            // with SetBattleCardMasterId in finally.
            CardMaster.CardMasterId cardMaster = CardMaster.BatttleCardMasterId;
            // the game's managers (the watch's answers set its battle type and admin flags)
            TestGame.Managers();
            try
            {
                GatheringRule rule = new GatheringRule();
                rule.LoadFromPlayerPrefs();
                // Four seats fit the owner, the player and the watcher. ALL_MEMBER overrides
                // whatever the prefs hold, so the outsider's refusal below depends on membership,
                // not on the watch setting.
                rule.MaxMember = 4;
                rule.WatchSetting = GatheringRule.eWatchSetting.ALL_MEMBER;
                GatheringCreateTask create = new GatheringCreateTask();
                create.SetParameter(rule, null);
                _session.ConnectOk(create);
                // No SignInAs is needed here: the session is still signed in as its first account,
                // the creator, so Info is the owner's view.
                GatheringGetSelfInfoTask self = new GatheringGetSelfInfoTask(true);
                _session.ConnectOk(self);
                GatheringInfo made = self.Info;
                Assert.Equal(GatheringRule.eWatchSetting.ALL_MEMBER, made.Rule.WatchSetting);
                GameServer.User player = Member(made, "Player");
                GameServer.User watcher = Member(made, "Watcher");

                // the owner's room, entered by one member
                _session.SignInAs(_session.User);
                RoomConnectController.InitializeParameter param = new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.OWNER, made.Rule.BattleParameterInstance, "");
                param.IsGathering = true;
                RoomConnectController room = new RoomConnectController(param);
                _session.ConnectOk(new GatheringRoomCreateRoomTask(room));
                _session.SignInAs(player);
                GatheringRoomEnterRoomTask enter = new GatheringRoomEnterRoomTask();
                enter.SetParameter(room.RoomID);
                _session.ConnectOk(enter);

                // the other member watches it: its players, the gathering's rules and the node
                _session.SignInAs(watcher);
                GatheringRoomWatchRoomTask watch = new GatheringRoomWatchRoomTask();
                watch.SetParameter(room.RoomID);
                _session.ConnectOk(watch);
                // A refusal also comes back as a successful answer, with result_reason set to 1,
                // which is why the outsider's request below also uses ConnectOk.
                Assert.Equal(0, watch.result_reason);
                Assert.Equal(_session.User.ViewerId, watch.owner_info.viewerId);
                Assert.Equal(player.ViewerId, watch.visitor_info.viewerId);
                Assert.Equal(made.Rule.BattleParameterInstance.BattleType, watch.BattleParameterInstance.BattleType);
                Assert.StartsWith("ws://", watch.node_server_url);
                GatheringRoomDoWatchTask doWatch = new GatheringRoomDoWatchTask();
                doWatch.SetParameter(room.RoomID);
                // The actual watch follows the lookup, as the watch button does. Afterwards
                // GameMgr must not mark the watcher as admin.
                _session.ConnectOk(doWatch);
                Assert.False(GameMgr.GetIns().IsAdmin);

                // a player outside the gathering may not watch its room
                GameServer.User outsider = _session.Server.Users.SignUp("gathering-outsider", u => u.Name = "Outsider");
                _session.SignInAs(outsider);
                GatheringRoomWatchRoomTask refused = new GatheringRoomWatchRoomTask();
                refused.SetParameter(room.RoomID);
                _session.ConnectOk(refused);
                Assert.Equal(1, refused.result_reason);
            }
            finally
            {
                // Resets every global this test or the watch tasks touched, even after a failed
                // assert.
                GameServer.Apis.GatheringDeckEntrySeconds = -1;
                RoomBase.ConnectController = null;
                GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.None;
                GameMgr.GetIns().IsAdmin = false;
                GameMgr.GetIns().HasAuthAdmin = false;
                CardMaster.SetBattleCardMasterId(cardMaster);
                Wizard.Data.SystemText = texts;
            }
        }
    }
}
