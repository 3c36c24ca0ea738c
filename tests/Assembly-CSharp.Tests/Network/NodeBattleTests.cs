/*
 * Connects two Socket.IO clients of different viewers to one battle id on the local realtime
 * server and checks matching and message relay. Connect sets the query parameters the server
 * reads: the battle id and the viewer id encrypted for node. It decodes each synchronize packet, a
 * MessagePack string that is decrypted and then read as JSON, into the given list. Emit turns the
 * message info into JSON, then encrypts, packs and sends it on msg. Its ack records the number the
 * server returns. Dispose closes every opened manager before stopping the server.
 */
using System;
using System.Collections.Generic;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using BestHTTP.SocketIO.Transports;
using GameServer;
using LitJson;
using MessagePack;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Network
{
    /// <summary>
    /// Two clients on the node (realtime) server stand-in, each speaking as RealTimeNetworkAgent does:
    /// packed, encrypted messages on "msg" with an ack, answers on "synchronize".
    /// </summary>
    public sealed class NodeBattleTests : IDisposable
    {
        private readonly Server _server;
        /// <summary>
        /// Every client made by Connect, kept so Dispose can close each one.
        /// </summary>
        private readonly List<SocketManager> _managers = new List<SocketManager>();

        public NodeBattleTests()
        {
            PlayerLoop.Reset();
            _server = new Server(0);
            _server.Start();
        }

        public void Dispose()
        {
            foreach (SocketManager manager in _managers)
            {
                manager.Close();
            }
            _server.Dispose();
            PlayerLoop.Reset();
        }

        /// <summary>A client of one viewer, connected as the agent connects, that keeps what it is sent.</summary>
        private SocketManager Connect(int viewerId, string battleId, TransportTypes transport, List<Dictionary<string, object>> received)
        {
            SocketOptions options = new SocketOptions();
            options.ConnectWith = transport;
            options.AutoConnect = true;
            options.AdditionalQueryParams = new PlatformSupport.Collections.ObjectModel.ObservableDictionary<string, string>();
            // These pairs are sent in the connect query, and that is how the server learns the
            // battle id and who is connecting.
            options.AdditionalQueryParams.Add("BattleId", battleId);
            options.AdditionalQueryParams.Add("viewerId", CryptAES.encryptForNode(viewerId.ToString()));
            SocketManager manager = new SocketManager(new Uri("ws://" + _server.HostAndPort), options);
            // The handler is registered before Open so the first synchronize packet has somewhere
            // to go; only the first attachment is read.
            manager.Socket.On("synchronize", (socket, packet, args) =>
            {
                string text = CryptAES.decryptForNode(MessagePackSerializer.Deserialize<string>(packet.Attachments[0]));
                received.Add(MiniJSON.Json.Deserialize(text) as Dictionary<string, object>);
            });
            manager.Open();
            _managers.Add(manager);
            return manager;
        }

        private static void Emit(SocketManager manager, string uri, int pubSeq, List<int> acks)
        {
            Dictionary<string, object> info = new Dictionary<string, object>
            {
                { "uri", uri }, { "viewerId", 0 }, { "try", 1 }, { "pubSeq", pubSeq }
            };
            byte[] packed = MessagePackSerializer.Serialize(CryptAES.encryptForNode(JsonMapper.ToJson(info)));
            // The ack's first argument is parsed as an int, and the test expects it to equal the
            // message's pubSeq, 2 and then 3.
            manager.Socket.Emit("msg", (SocketIOAckCallback)((socket, packet, args) => acks.Add(int.Parse(args[0].ToString()))), packed);
        }

        [Fact]
        public void TwoClientsAreMatchedAndOnesMessageReachesTheOther()
        {
            List<Dictionary<string, object>> first = new List<Dictionary<string, object>>();
            List<Dictionary<string, object>> second = new List<Dictionary<string, object>>();
            List<int> acks = new List<int>();
            SocketManager a = Connect(101, "7001", TransportTypes.WebSocket, first);
            // Both clients share battle id 7001 but use different transports, WebSocket and
            // polling, so matching must work across both.
            SocketManager b = Connect(102, "7001", TransportTypes.Polling, second);

            // Sent before the connections are open: they go once they are.
            Emit(a, "InitBattle", 2, acks);
            // The second client's acks go to a discarded list; only the first client's sequence is
            // checked.
            Emit(b, "InitBattle", 2, new List<int>());
            Assert.True(PlayerLoop.RunUntil(() => first.Count > 0 && second.Count > 0, 20f));
            Assert.Equal(SocketManager.States.Open, a.State);
            Assert.Equal(SocketManager.States.Open, b.State);
            Assert.Equal(new[] { 2 }, acks);
            Assert.Equal("Matched", first[0]["uri"]);
            Assert.Equal("Matched", second[0]["uri"]);
            // The first client gets turnState 0 and the second 1. MiniJSON reads integers as long,
            // hence the L suffixes.
            Assert.Equal(0L, first[0]["turnState"]);
            Assert.Equal(1L, second[0]["turnState"]);
            // Each side's oppoInfo names the other viewer, so the first client sees 102.
            Assert.Equal(102L, ((Dictionary<string, object>)first[0]["oppoInfo"])["viewerId"]);

            Emit(a, "PlayActions", 3, acks);
            Assert.True(PlayerLoop.RunUntil(() => second.Count > 1 && acks.Count > 1, 20f));
            Assert.Equal(new[] { 2, 3 }, acks);
            Assert.Equal("PlayActions", second[1]["uri"]);
            // The receiver gets the relayed PlayActions with playSeq 1, and nothing comes back to
            // the sender, whose list holds only Matched.
            Assert.Equal(1L, second[1]["playSeq"]);
            Assert.Single(first);
        }
    }
}
