/*
 * Starts the game server in process and points the client's scheme and URL at it. Then it
 * certifies a NetworkManager and signs up a user, so the client holds a viewer id and a session
 * id. The test runs GetCardMasterTask and compares what it unpacked with the server's own
 * card_master.json. PlayerLoop is reset around each test, and RunUntil pumps frames because the
 * connection runs as a coroutine.
 */
using System;
using System.IO;
using System.Linq;
using Cute;
using GameServer;
using LitJson;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Data
{
    /// <summary>
    /// The card master through its task against the game server stand-in: the packed master
    /// arrives, is unpacked, and holds the server's cards.
    /// </summary>
    public sealed class CardMasterTaskTests : IDisposable
    {
        private readonly Server _server;
        private readonly NetworkManager _networkManager;

        public CardMasterTaskTests()
        {
            PlayerLoop.Reset();
            _server = new Server(0);
            _server.Start();
            CustomPreference.SetScemeMode(CustomPreference.eSchemeType.Http);
            CustomPreference.SetApplicationServerURL(_server.HostAndPort + Server.AppPath);
            Certification.InitializeFileds();
            _networkManager = new GameObject("Network").AddComponent<NetworkManager>();
            _networkManager.Certification();
            GameServer.User user = _server.Users.SignUp(Certification.Udid, u => { });
            Certification.ViewerId = user.ViewerId;
            Certification.SessionId = user.SessionId;
        }

        public void Dispose()
        {
            _server.Dispose();
            PlayerLoop.Reset();
        }

        [Fact]
        public void TheMasterIsUnpackedWithTheServersCards()
        {
            GetCardMasterTask task = new GetCardMasterTask("");
            NetworkTask.ResultCode? result = null;
            // The success and failure callbacks both record their result code, and the third
            // callback records Error, so every outcome ends the wait below.
            _networkManager.StartCoroutine(_networkManager.Connect(task, r => result = r, r => result = r, c => result = NetworkTask.ResultCode.Error, true, false, true, true));
            // Waits until a result is set and the manager has stopped connecting, with a time
            // limit; the assert fails if the limit is reached first.
            Assert.True(PlayerLoop.RunUntil(() => result.HasValue && !_networkManager.isConnect, 20f));

            Assert.Equal(NetworkTask.ResultCode.Success, result);
            JsonData cards = task.CardMasterJsonData["card_list"];
            JsonData expected = JsonMapper.ToObject(File.ReadAllText(Path.Combine(_server.DataDir, "card_master.json")))["card_list"];
            // Only the card count and the first card's id and name are compared.
            Assert.Equal(expected.Count, cards.Count);
            Assert.Equal(expected[0]["card_id"].ToString(), cards[0]["card_id"].ToString());
            Assert.Equal(expected[0]["card_name"].ToString(), cards[0]["card_name"].ToString());
        }
    }
}
