using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Wizard.Tests.NetBattle;
using Xunit;

namespace Wizard.Tests.OfflineTournament
{
    /// <summary>
    /// The offline fast tournament through the game's tasks and its socket: a player makes one and
    /// invites another to its first table; the other finds the invitation in its list, enters the
    /// tournament and, on the tournament's socket, is given the room with both in their seats.
    /// </summary>
    public sealed class OfflineTournamentTests : IDisposable
    {
        private readonly NetBattleSession _session = new NetBattleSession();

        public void Dispose()
        {
            ToolboxGame.DestroyAllZenvalorNetworkAgent();
            typeof(OCFastCompetitionManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            _session.Dispose();
        }

        [Fact]
        public void AnInvitedPlayerEntersTheTournamentAndIsGivenTheRoomWithBothSeated()
        {
            OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();
            GameServer.User owner = _session.Player;
            GameServer.User guest = _session.Opponent;

            // a tournament of 4, one game a table, unlimited; the guest invited to the first table's right seat
            OCFastCompetitionCreateRoomTask create = new OCFastCompetitionCreateRoomTask();
            create.SetParameter((int)OCFastCompetitionManager.ROOM_TYPE.NORMAL, 0, false, 4, "Cup", "", Wizard.Data.FormatConvertApi(Format.Unlimited));
            _session.ConnectOk(create);
            Assert.Equal(owner.ViewerId, manager.OCFastRoomId);
            string token = manager.OCFastToken;
            OCFastCompetitionInviteTask invite = new OCFastCompetitionInviteTask();
            invite.SetParameter(guest.ViewerId, 1, 2, manager.getRoundTypeNo(1, 2));
            _session.ConnectOk(invite);

            // the guest's client, its user's data loaded (the ranks' table a player's rank is read against)
            _session.SignInAs(guest);
            _session.LoadUserData();
            manager.OCFastRoomId = 0;
            _session.ConnectOk(new OCFastCompetitionInviteListTask());
            OCFastCompetitionInvitor invitation = Assert.Single(manager.OCFastCompetitionInviteList);
            Assert.Equal(owner.ViewerId, invitation.room_id);
            Assert.Equal("Cup", invitation.room_name);
            Assert.Equal(owner.ViewerId, invitation.own_info.ViewerId);

            OCFastCompetitionEnterRoomTask enter = new OCFastCompetitionEnterRoomTask();
            enter.SetParameter(invitation.room_id, "", true);
            _session.ConnectOk(enter);
            Assert.Equal(owner.ViewerId, manager.OCFastRoomId);
            Assert.Equal(token, manager.OCFastToken);
            Assert.Equal((int)OCFastCompetitionManager.RoomStateType.ROOM_STATE_INIT, manager.RoomState);

            // on the tournament's socket, as the guest
            bool connected = false;
            _session.NetworkManager.StartCoroutine(Connected(manager, () => connected = true));
            Assert.True(PlayerLoop.RunUntil(() => connected, 10f));
            manager.EmitMsg(OCFastCompetitionManager.OCFAST_NOTIFY.ENTERROOM);
            Assert.True(PlayerLoop.RunUntil(() => manager.InitedRoomInfo, 10f));

            Assert.Equal(owner.ViewerId, manager.OwnerViewID);
            Assert.Equal(4, manager.MaxCompetitor);
            Assert.Equal(new[] { owner.ViewerId, guest.ViewerId }, manager.OCFastCompetitorDic.Values.OrderBy(c => c.TreeNO).Select(c => c.ViewerId));
            Assert.Equal(new[] { 1, manager.getRoundTypeNo(1, 2) }, manager.OCFastCompetitorDic.Values.OrderBy(c => c.TreeNO).Select(c => c.TreeNO));
            Assert.Empty(manager.OCFastCompetitorInviteDic);
            OCFastCompetitionTable table = manager.getTableInfoByViewId(guest.ViewerId);
            Assert.Equal(owner.ViewerId, table.CompetitorLeftViewId);
            Assert.Equal(guest.ViewerId, table.CompetitorRightViewId);
        }

        private static System.Collections.IEnumerator Connected(OCFastCompetitionManager manager, Action done)
        {
            yield return manager.initOcNetWork();
            done();
        }
    }
}
