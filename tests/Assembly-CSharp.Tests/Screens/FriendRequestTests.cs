/*
 * Starts an in-process server on a port the OS picks, points the game's network settings at it and
 * sends friend tasks through a real NetworkManager coroutine that PlayerLoop drives. Each Connect
 * clears the recorded outcomes, then waits until the manager is idle and has reported at least one
 * success or error code. The test checks that a first request is stored once, that a repeat is
 * refused, and that rejecting a player who is not a friend fails with its own code.
 */
using System;
using System.Collections.Generic;
using Cute;
using GameServer;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// Friend requests sent by the game's tasks to the game server stand-in, started here on a
    /// free port of 127.0.0.1.
    /// </summary>
    public sealed class FriendRequestTests : IDisposable
    {
        private readonly Server _server;
        private readonly NetworkManager _networkManager;
        private readonly List<NetworkTask.ResultCode> _successes = new List<NetworkTask.ResultCode>();
        private readonly List<int> _errorCodes = new List<int>();

        public FriendRequestTests()
        {
            PlayerLoop.Reset();
            // Port 0 lets the OS choose a free port, and HostAndPort then carries the one actually
            // bound.
            _server = new Server(0);
            _server.Start();
            CustomPreference.SetScemeMode(CustomPreference.eSchemeType.Http);
            CustomPreference.SetApplicationServerURL(_server.HostAndPort + Server.AppPath);
            // Certification's static fields are initialised before the NetworkManager's
            // certification step reads them.
            Certification.InitializeFileds();
            _networkManager = new GameObject("Network").AddComponent<NetworkManager>();
            _networkManager.Certification();
        }

        public void Dispose()
        {
            _server.Dispose();
            PlayerLoop.Reset();
        }

        private void Connect(NetworkTask task)
        {
            _successes.Clear();
            _errorCodes.Clear();
            _networkManager.StartCoroutine(_networkManager.Connect(task,
                r => _successes.Add(r), r => { }, c => _errorCodes.Add(c), true, false, false, true));
            // Waits at most 20 seconds for the manager to finish and report, failing the test on a
            // timeout rather than hanging.
            Assert.True(PlayerLoop.RunUntil(() => !_networkManager.isConnect && _successes.Count + _errorCodes.Count > 0, 20f));
        }

        [Fact]
        public void ARequestWaitsWithTheOtherPlayerOnceAndRejectingANonFriendFails()
        {
            GameServer.User self = _server.Users.SignUp(Certification.Udid, u => { });
            // The signed-up user's viewer and session ids go into Certification, so the tasks are
            // sent as that user.
            Certification.ViewerId = self.ViewerId;
            Certification.SessionId = self.SessionId;
            GameServer.User other = _server.Users.SignUp("other-device", u => { u.Name = "Other"; });

            FriendApplySendTask send = new FriendApplySendTask();
            send.SetParameter(other.ViewerId);
            Connect(send);
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, _successes);
            Assert.Equal(self.ViewerId, Assert.Single(_server.Users.Find(other.ViewerId).ReceivedApplies).ViewerId);

            FriendApplySendTask again = new FriendApplySendTask();
            again.SetParameter(other.ViewerId);
            Connect(again);
            // A second request to the same player is refused with INVALID_PARAMETER, and no second
            // apply is stored.
            Assert.Equal(new[] { Apis.INVALID_PARAMETER }, _errorCodes);
            Assert.Single(_server.Users.Find(other.ViewerId).ReceivedApplies);

            FriendRejectTask reject = new FriendRejectTask();
            reject.SetParameter(other.ViewerId);
            Connect(reject);
            // Rejecting fails with the not-friend code, because the request was never approved.
            Assert.Equal(new[] { (int)ErrorCode.CODE_1557_FRIEND_NOT_FRIEND }, _errorCodes);
        }
    }
}
