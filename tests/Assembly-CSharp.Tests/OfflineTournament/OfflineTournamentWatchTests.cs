using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Wizard.Tests.NetBattle;
using Xunit;

namespace Wizard.Tests.OfflineTournament
{
    /// <summary>
    /// A running offline fast tournament watched, through the game's tasks and sockets: the
    /// battle room of a table, once made, is in the tournament's detail, and a player out watches
    /// it (the watched player first, the tournament's comment room given); a watcher's comment on
    /// its comment socket is told to the tournament's players and back to the watcher.
    /// </summary>
    public sealed class OfflineTournamentWatchTests : IDisposable
    {
        private readonly NetBattleSession _session = new NetBattleSession();

        public void Dispose()
        {
            ToolboxGame.DestroyAllZenvalorNetworkAgent();
            OCFastCompetitionDanmakuUI.Instance = null;
            OCFastCompetitionRoomDetail.CurRoomDetail = null;
            typeof(OCBattleDanmakuSocketManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(OCFastCompetitionManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            _session.Dispose();
        }

        /// <summary>open_room/create_room as a table's left player's battle room sends it (friends may watch).</summary>
        private sealed class CreateTableRoomTask : BaseRoomBattleCreateRoomTask
        {
            public sealed class CreateRoomParam : BaseParam
            {
                public int battle_type;
                public int deck_format;
                public int can_friend_watch;
                public int deck_no;
            }

            public CreateTableRoomTask()
            {
                type = ApiType.Type.OpenRoomBattleCreateRoom;
                Params = new CreateRoomParam { battle_type = (int)NetworkDefine.ServerBattleType.OpenRoom, deck_format = Wizard.Data.FormatConvertApi(Format.Unlimited), can_friend_watch = 1, deck_no = 1 };
            }
        }

        /// <summary>
        /// A tournament of 4 (comments on) made by the session's player, the opponent and a third
        /// player entered, seated as their sockets would seat them, its first round begun: table 1
        /// the player against the opponent, table 2 the third alone. The third player.
        /// </summary>
        private GameServer.User RunningTournament(out int id, out GameServer.Tournament tournament)
        {
            OCFastCompetitionCreateRoomTask create = new OCFastCompetitionCreateRoomTask();
            create.SetParameter((int)OCFastCompetitionManager.ROOM_TYPE.NORMAL, 0, true, 4, "Cup", "", Wizard.Data.FormatConvertApi(Format.Unlimited));
            _session.ConnectOk(create);
            id = OCFastCompetitionManager.GetInstance().OCFastRoomId;
            GameServer.User third = _session.Server.Users.SignUp("third", u => u.Name = "Third");
            foreach (GameServer.User player in new[] { _session.Opponent, third })
            {
                _session.SignInAs(player);
                OCFastCompetitionEnterRoomTask enter = new OCFastCompetitionEnterRoomTask();
                enter.SetParameter(id, "", false);
                _session.ConnectOk(enter);
            }
            GameServer.Tournaments all = GameServer.Tournaments.Of(_session.Server.Users);
            lock (all.Lock)
            {
                tournament = all.Rooms[id];
                foreach (int player in tournament.Reserved.Keys.ToList())
                {
                    tournament.Seats[player] = tournament.Reserved[player];
                    tournament.Reserved.Remove(player);
                }
                GameServer.Tournaments.BeginRound(tournament);
                tournament.State = (int)OCFastCompetitionManager.RoomStateType.ROOM_STATE_FIGHTING;
            }
            return third;
        }

        [Fact]
        public void APlayerOutWatchesATablesBattleRoomWithTheTournamentsCommentRoom()
        {
            OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();
            GameServer.User third = RunningTournament(out int id, out GameServer.Tournament tournament);

            // table 1's battle room: made by its left player (the node keeps it for the table as it is told), entered by the right one
            _session.SignInAs(_session.Player);
            CreateTableRoomTask room = new CreateTableRoomTask();
            _session.ConnectOk(room);
            _session.SignInAs(_session.Opponent);
            OpenRoomBattleEnterRoomTask entered = new OpenRoomBattleEnterRoomTask();
            entered.SetParameter(room.BattleID);
            _session.ConnectOk(entered);
            lock (GameServer.Tournaments.Of(_session.Server.Users).Lock)
            {
                tournament.BattleRooms[1] = int.Parse(room.BattleID);
            }

            // the third, watching: the tournament's detail has the table's battle room
            _session.SignInAs(third);
            _session.LoadUserData();
            OCFastCompetitionRoomInfoTask info = new OCFastCompetitionRoomInfoTask();
            info.SetParameter(id);
            _session.ConnectOk(info);
            OCFastCompetitionTable table = OCFastCompetitionRoomDetail.CurRoomDetail.current_encounter[1];
            Assert.Equal(int.Parse(room.BattleID), table.BattleRoomId);

            // its watch button on the right player: the room watched, that player first, with the tournament's comment room
            manager.IsWatchBattle = true;
            OpenRoomBattleWatchTask watch = new OpenRoomBattleWatchTask(true);
            watch.SetParameter(table.BattleRoomId.ToString(), _session.Opponent.ViewerId);
            _session.ConnectOk(watch);
            Assert.Equal(0, watch.result_reason);
            Assert.Equal(_session.Opponent.ViewerId, watch.owner_info.viewerId);
            Assert.Equal(_session.Player.ViewerId, watch.visitor_info.viewerId);
            Assert.Equal(Format.Unlimited, watch.Format);
            OCBattleDanmakuSocketManager danmaku = OCBattleDanmakuSocketManager.GetInstance();
            Assert.Equal(id, danmaku.danmakuRoomID);
            Assert.Equal(manager.OCFastRoomNodeUrl, danmaku.danmakuUrl);
        }

        [Fact]
        public void AWatchersCommentIsToldToThePlayersAndBackToTheWatcher()
        {
            OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();
            GameServer.User third = RunningTournament(out int id, out GameServer.Tournament tournament);
            string address = manager.OCFastRoomNodeUrl;
            // the comment box, shown
            GameObject box = PrefabBuilder.Filled<OCFastCompetitionDanmakuUI>("OCFastCompetitionDanmaku");
            OCFastCompetitionDanmakuUI.Instance = box;

            // the opponent in the tournament's room on its socket
            _session.SignInAs(_session.Opponent);
            _session.LoadUserData();
            bool connected = false;
            _session.NetworkManager.StartCoroutine(Connected(manager.initOcNetWork(), () => connected = true));
            Assert.True(PlayerLoop.RunUntil(() => connected, 10f));
            manager.EmitMsg(OCFastCompetitionManager.OCFAST_NOTIFY.ENTERROOM);
            Assert.True(PlayerLoop.RunUntil(() => { lock (GameServer.Tournaments.Of(_session.Server.Users).Lock) { return tournament.Sessions.ContainsKey(_session.Opponent.ViewerId); } }, 10f));

            // the third watching: its comment socket joined to the tournament's comment room, its comment sent
            _session.SignInAs(third);
            _session.LoadUserData();
            OCBattleDanmakuSocketManager danmaku = OCBattleDanmakuSocketManager.GetInstance();
            danmaku.danmakuRoomID = id;
            danmaku.danmakuUrl = address;
            bool joined = false;
            danmaku.JoinDanmakuRoom(() => joined = true);
            Assert.True(PlayerLoop.RunUntil(() => joined, 10f));
            Assert.True(danmaku.IsInOCDanmakuSocket());
            danmaku.EmitCommentMsg("good game", 3);

            // told on both sockets: the comment box has it twice
            List<DanmakuItemData> shown = PrefabBuilder.Get<List<DanmakuItemData>>(box.GetComponent<OCFastCompetitionDanmakuUI>().DanmakuPanel, "DanmakuDataList");
            Assert.True(PlayerLoop.RunUntil(() => shown.Count + RunningComments(box) >= 2, 10f));
            Assert.Equal(new[] { "good game", "good game" }, shown.Select(d => d.content).Concat(Enumerable.Repeat("good game", RunningComments(box))));
        }

        /// <summary>The comments running across the box.</summary>
        private static int RunningComments(GameObject box)
        {
            return box.GetComponentsInChildren<UILabel>().Count(l => l.text == "good game");
        }

        private static System.Collections.IEnumerator Connected(System.Collections.IEnumerator connect, Action done)
        {
            yield return connect;
            done();
        }
    }
}
