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

        /// <summary>The real seconds a request's answer is waited for.</summary>
        private const double ANSWER_SECONDS = 20;
        private const int ANSWER_FRAME_MILLISECONDS = 5;

        /// <summary>Sends the task and waits for its answer (a success or an error code).</summary>
        public void Connect(NetworkTask task)
        {
            Successes.Clear();
            ErrorCodes.Clear();
            _networkManager.StartCoroutine(_networkManager.Connect(task,
                r => Successes.Add(r), r => { }, c => ErrorCodes.Add(c), true, false, false, true));
            // the server answers in real time, however fast the loop steps its clock: the wait is
            // of real seconds, a frame a few milliseconds apart
            System.Diagnostics.Stopwatch real = System.Diagnostics.Stopwatch.StartNew();
            Func<bool> answered = () => !_networkManager.isConnect && Successes.Count + ErrorCodes.Count > 0;
            PlayerLoop.RunUntil(() =>
            {
                if (answered())
                {
                    return true;
                }
                System.Threading.Thread.Sleep(ANSWER_FRAME_MILLISECONDS);
                return real.Elapsed.TotalSeconds > ANSWER_SECONDS;
            }, float.MaxValue);
            Assert.True(answered());
        }

        public void ConnectOk(NetworkTask task)
        {
            Connect(task);
            Assert.Equal(new[] { NetworkTask.ResultCode.Success }, Successes);
        }
    }
}
