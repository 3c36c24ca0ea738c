using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Cute;
using Wizard.RoomMatch;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.Gathering
{
    /// <summary>
    /// A tournament match of a gathering watched through the game's own tasks, against the server
    /// stand-in: a tournament of three whose rule lets every member watch; the member with the bye
    /// is offered the first match's room (its chat message, the bracket's watch) and watches it.
    /// </summary>
    public sealed class GatheringTournamentWatchTests : IDisposable
    {
        private const int DECK_ENTRY_SECONDS = 2;

        private readonly ServerSession _session = new ServerSession();

        private readonly SystemText _texts = Wizard.Data.SystemText;

        private readonly CardMaster.CardMasterId _cardMaster = CardMaster.BatttleCardMasterId;

        public void Dispose()
        {
            GameServer.Apis.GatheringDeckEntrySeconds = -1;
            RoomBase.ConnectController = null;
            GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.None;
            GameMgr.GetIns().IsAdmin = false;
            GameMgr.GetIns().HasAuthAdmin = false;
            CardMaster.SetBattleCardMasterId(_cardMaster);
            Wizard.Data.SystemText = _texts;
            _session.Dispose();
            Certification.InitializeFileds();
        }

        /// <summary>The chat's messages as the chat asks for them, read as the chat reads them.</summary>
        private sealed class ChatMessagesTask : BaseTask
        {
            public ChatMessagesTask()
            {
                type = ApiType.Type.GatheringChatMessages;
                Params = new ChatGetMessagesTask.ChatGetMessagesTaskParam { start_message_id = 0, direction = (int)Chat.eRequestDirection.OLD, wait_interval = 0 };
            }

            public ChatInfo Info()
            {
                return new ChatInfo(ResponseData["data"]);
            }
        }

        /// <summary>The tournament match's room as the signed-in member's chat tells it.</summary>
        private ChatMessageInfo.RoomMatchData OfferedRoom()
        {
            ChatMessagesTask chat = new ChatMessagesTask();
            _session.ConnectOk(chat);
            return chat.Info().MessageList.Single(m => m.MessageType == ChatMessageInfo.eMessageType.GATHERING_TOURNAMENT_ROOM).GatheringTournamentRoom.RoomData;
        }

        [Fact]
        public void TheMemberWithTheByeMayWatchTheFirstMatchOfATournamentEveryMemberMayWatchItsPlayersMayNot()
        {
            GameServer.Apis.GatheringDeckEntrySeconds = DECK_ENTRY_SECONDS;
            // the game's managers (the watch's answers set its battle type and admin flags)
            TestGame.Managers();
            GatheringRule rule = new GatheringRule();
            rule.LoadFromPlayerPrefs();
            rule.Type = GatheringRule.eType.TOURNAMENT;
            rule.TournamentType = GatheringRule.eTournamentType.SINGLE_ELIMINATION;
            rule.MaxMember = 4;
            rule.WatchSetting = GatheringRule.eWatchSetting.ALL_MEMBER;
            DeckData deck = new DeckData(Format.Rotation);
            deck.SetDeckID(1);
            GatheringTornamentCreateTask create = new GatheringTornamentCreateTask();
            create.SetParameter(rule, new System.Collections.Generic.List<DeckData> { deck });
            _session.ConnectOk(create);
            GatheringGetSelfInfoTask self = new GatheringGetSelfInfoTask(true);
            _session.ConnectOk(self);
            GameServer.User[] members = new[] { "Second", "Third" }.Select(name =>
            {
                GameServer.User member = _session.Server.Users.SignUp("tournament-" + name, u => u.Name = name);
                _session.SignInAs(member);
                GatheringEntryTask entry = new GatheringEntryTask();
                entry.SetParameter(self.Info.Id, new System.Collections.Generic.List<DeckData> { deck });
                _session.ConnectOk(entry);
                return member;
            }).ToArray();
            GameServer.User third = members[1];
            Stopwatch waited = Stopwatch.StartNew();
            GatheringGetSelfInfoTask state;
            do
            {
                Thread.Sleep(200);
                state = new GatheringGetSelfInfoTask(true);
                _session.ConnectOk(state);
            }
            while (state.Info.State == GatheringInfo.eState.BEFORE_BATTLE && waited.Elapsed.TotalSeconds < DECK_ENTRY_SECONDS + 2);

            // the bracket's first round: the owner against the second, its room's watch; the third's bye
            GatheringTournamentInfoTask bracket = new GatheringTournamentInfoTask();
            _session.ConnectOk(bracket);
            TournamentWatchData match = Assert.Single(bracket.TournamentDataList[0].Rounds[0].Watchs);
            Assert.Equal(new[] { _session.User.ViewerId, members[0].ViewerId }, new[] { match.ViewerId0, match.ViewerId1 });

            // its player is not offered the watch; the third is, and watches the room
            _session.SignInAs(_session.User);
            Assert.False(OfferedRoom().IsWatchEnabled);
            _session.SignInAs(third);
            ChatMessageInfo.RoomMatchData offered = OfferedRoom();
            Assert.True(offered.IsWatchEnabled);
            Assert.Equal(match.RoomId.ToString(), offered.RoomId);
            GatheringRoomWatchRoomTask watch = new GatheringRoomWatchRoomTask();
            watch.SetParameter(offered.RoomId);
            _session.ConnectOk(watch);
            Assert.Equal(0, watch.result_reason);
            Assert.Equal(match.ViewerId0, watch.owner_info.viewerId);
        }
    }
}
