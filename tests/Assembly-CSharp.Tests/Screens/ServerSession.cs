using System;
using System.Collections.Generic;
using Cute;
using GameServer;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Screens
{
    /// <summary>
    /// The game's network manager talking to the game server stand-in on a free port of
    /// 127.0.0.1, signed in as a new player.
    /// </summary>
    internal sealed class ServerSession : IDisposable
    {
        public readonly Server Server;
        public readonly GameServer.User User;
        private readonly NetworkManager _networkManager;

        public readonly List<NetworkTask.ResultCode> Successes = new List<NetworkTask.ResultCode>();
        public readonly List<int> ErrorCodes = new List<int>();

        public ServerSession(Action<GameServer.User> firstSetup = null)
        {
            PlayerLoop.Reset();
            Wizard.Data.Initialize();
            Server = new Server(0);
            Server.Start();
            CustomPreference.SetScemeMode(CustomPreference.eSchemeType.Http);
            CustomPreference.SetApplicationServerURL(Server.HostAndPort + Server.AppPath);
            Certification.InitializeFileds();
            _networkManager = new GameObject("Network").AddComponent<NetworkManager>();
            _networkManager.Certification();
            User = Server.Users.SignUp(Certification.Udid, firstSetup ?? (u => { }));
            SignInAs(User);
        }

        public void Dispose()
        {
            Server.Dispose();
            PlayerLoop.Reset();
        }

        /// <summary>The requests that follow are the given player's.</summary>
        public void SignInAs(GameServer.User user)
        {
            Certification.Udid = user.Udid;
            Certification.ViewerId = user.ViewerId;
            Certification.SessionId = user.SessionId;
        }

        /// <summary>Sends the task and waits for its answer (a success or an error code).</summary>
        public void Connect(NetworkTask task)
        {
            Successes.Clear();
            ErrorCodes.Clear();
            _networkManager.StartCoroutine(_networkManager.Connect(task,
                r => Successes.Add(r), r => { }, c => ErrorCodes.Add(c), true, false, false, true));
            Assert.True(PlayerLoop.RunUntil(() => !_networkManager.isConnect && Successes.Count + ErrorCodes.Count > 0, 20f));
        }

        public void ConnectOk(NetworkTask task)
        {
            Connect(task);
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, Successes);
        }
    }
}
