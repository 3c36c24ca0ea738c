using System;
using System.Collections.Generic;
using Cute;
using GameServer;
using UnityEngine;
using Xunit;

namespace Wizard.Tests.Shop
{
    /// <summary>
    /// The game signed in to the game server stand-in (on a free port of 127.0.0.1) as a user made
    /// by setup, after the load: the user's data, the cards owned in the data manager (as the first
    /// scene puts them there) and the server's card master.
    /// </summary>
    internal sealed class ShopClient : IDisposable
    {
        public const int FAILED = -1;

        public Server Server { get; private set; }
        public NetworkManager Network { get; private set; }
        public GameServer.User User { get; private set; }

        public DataMgr DataMgr
        {
            get { return TestGame.DataMgr; }
        }

        public ShopClient(Action<GameServer.User> setup)
        {
            TestGame.Start();
            Server = new Server(0);
            Server.Start();
            LocalServerSetting.Apply(Server.HostAndPort);
            Certification.InitializeFileds();
            Network = new GameObject("Network").AddComponent<NetworkManager>();
            Network.Certification();
            Toolbox.NetworkManager = Network;
            User = Server.Users.SignUp(Certification.Udid, setup);
            Certification.ViewerId = User.ViewerId;
            Certification.SessionId = User.SessionId;

            LoadTask load = new LoadTask();
            load.SetParameter();
            Assert.Equal(Apis.OK, Connect(load));
            // the cards owned, as the first scene puts them in the data manager
            Dictionary<int, int> owned = new Dictionary<int, int>();
            foreach (UserCard card in Wizard.Data.Load.data.UserCardList)
            {
                owned[card.card_id] = card.number;
            }
            DataMgr.SetUserOwnCardData(owned);

            bool isReady = false;
            CardMaster.InitializeCardMaster(Wizard.Data.Load.data.CardMasterUpdateInfo, () => isReady = true);
            RunUntil(() => isReady);
        }

        public void Dispose()
        {
            Server.Dispose();
            Toolbox.NetworkManager = null;
            UnityEngine.Networking.ServerRedirect.Target = null;
            PlayerLoop.Reset();
        }

        /// <summary>Runs the task to its end: Apis.OK on success, the server's result code, or FAILED.</summary>
        public int Connect(NetworkTask task)
        {
            int? result = null;
            Network.StartCoroutine(Network.Connect(task, r => result = Apis.OK, r => result = FAILED, c => result = c));
            RunUntil(() => result.HasValue && !Network.isConnect);
            return result.Value;
        }

        /// <summary>Frames run until the condition holds. The server answers in real time, however fast the clock steps: the wait is limited in real seconds.</summary>
        public void RunUntil(Func<bool> condition)
        {
            System.Diagnostics.Stopwatch real = System.Diagnostics.Stopwatch.StartNew();
            bool held = false;
            PlayerLoop.RunUntil(() => (held = condition()) || real.Elapsed.TotalSeconds > 20, float.MaxValue);
            Assert.True(held);
        }
    }
}
