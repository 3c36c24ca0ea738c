using System;
using System.Collections.Generic;
using UnityEngine;
using Wizard.Tests.Screens;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>
    /// A room's guest on the node before its owner, against the server stand-in: the room is made
    /// and entered on the game server, the guest's room connection enters it first, and the
    /// owner's, making it, is told of the guest once the owner's room, still being set up when
    /// told, reads its node (as the room's opponent controller does: nothing before its setup
    /// starts it reading, each message it reads taken off its network agent's stock).
    /// </summary>
    public sealed class RoomEarlyGuestTests
    {
        [Fact]
        public void TheOwnerComingAfterItsGuestIsToldOfIt()
        {
            using (var game = new GameAtMyPage())
            {
                RealTimeNetworkAgent ownerAgent = null;
                RealTimeNetworkAgent guestAgent = null;
                try
                {
                    GameServer.User owner = game.Session.Server.Users.SignUp("early-owner", u => u.Name = "Owner");
                    GameServer.User guest = game.Session.Server.Users.SignUp("early-guest", u => u.Name = "Guest");
                    string roomId = game.Session.Server.Matching.CreateRoom(owner, 0).BattleId;
                    game.Session.SignInAs(guest);
                    var enter = new OpenRoomBattleEnterRoomTask();
                    enter.SetParameter(roomId);
                    game.Session.ConnectOk(enter);
                    game.Session.SignInAs(game.User);
                    // the node answers in real time: frames run at its pace
                    PlayerLoop.FixedStep = 0f;

                    // the guest enters before the owner's room is on the node: it is let in
                    var guestHeard = new List<Dictionary<string, object>>();
                    guestAgent = RoomConnection(guest, roomId, guestHeard);
                    guestAgent.EmitMsgPack("RoomEntry", RealTimeNetworkAgent.EmitCategory.room, new Dictionary<string, object> { { "battleId", roomId } });
                    Assert.True(PlayerLoop.RunUntil(() => guestHeard.Exists(m => m["uri"].ToString() == "RoomEntry"), 20f));
                    Assert.Equal("1", guestHeard.Find(m => m["uri"].ToString() == "RoomEntry")["resultCode"].ToString());

                    // the owner makes it: its RoomCreate done, and the guest's entry offered while its room does not read yet
                    var ownerOffered = new List<Dictionary<string, object>>();
                    ownerAgent = RoomConnection(owner, roomId, ownerOffered);
                    ownerAgent.SetCurrentMatchingStatus(RealTimeNetworkAgent.MatchingStatus.Room);
                    var ownerRead = new List<Dictionary<string, object>>();
                    bool ownerReading = false;
                    ownerAgent.OnReceivedEvent += m =>
                    {
                        if (ownerReading)
                        {
                            ownerRead.Add(m);
                            ownerAgent.UpdateReciveSeqNumber(m);
                        }
                    };
                    ownerAgent.EmitMsgPack("RoomCreate", RealTimeNetworkAgent.EmitCategory.room, new Dictionary<string, object> { { "battleId", roomId } });
                    Assert.True(PlayerLoop.RunUntil(() => ownerOffered.Exists(m => m["uri"].ToString() == "RoomEntry"), 20f));
                    Assert.Equal("1", ownerOffered.Find(m => m["uri"].ToString() == "RoomCreate")["resultCode"].ToString());

                    // its room set up, it reads the guest's entry, its name and id
                    ownerReading = true;
                    Assert.True(PlayerLoop.RunUntil(() => ownerRead.Exists(m => m["uri"].ToString() == "RoomEntry"), 20f));
                    Dictionary<string, object> entry = ownerRead.Find(m => m["uri"].ToString() == "RoomEntry");
                    Assert.Equal("Guest", entry["userName"].ToString());
                    Assert.Equal(guest.ViewerId.ToString(), entry["oppoId"].ToString());
                    Assert.False(entry.ContainsKey("resultCode"));
                }
                finally
                {
                    PlayerLoop.FixedStep = 0f;
                    foreach (RealTimeNetworkAgent side in new[] { ownerAgent, guestAgent })
                    {
                        if (side != null)
                        {
                            side.DestroyObj(RealTimeNetworkAgent.DESTROY_OBJECT_LOG.Room);
                        }
                    }
                    ToolboxGame.DestroyNetworkAgent();
                    GameMgr.GetIns().SetNetworkUserInfoData(null);
                    GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.None;
                }
            }
        }

        /// <summary>A player's open connection to the room's node, what it is sent put in heard.</summary>
        private static RealTimeNetworkAgent RoomConnection(GameServer.User user, string roomId, List<Dictionary<string, object>> heard)
        {
            RealTimeNetworkAgent agent = new GameObject("Agent" + user.ViewerId).AddComponent<RealTimeNetworkAgent>();
            agent.OnReceivedEvent += m => heard.Add(m);
            agent.Connect(user.ViewerId, roomId, () => { });
            Assert.True(PlayerLoop.RunUntil(() => agent.IsOpen(), 20f));
            return agent;
        }
    }
}
