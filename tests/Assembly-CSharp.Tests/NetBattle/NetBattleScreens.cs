using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.Battle.Phase;
using Xunit;

namespace Wizard.Tests.NetBattle
{
    /// <summary>
    /// The two screens of one network battle in this one process. The player's is the game as it
    /// runs: its realtime agent (RealTimeNetworkBattleAgent) plays what it receives into its battle
    /// manager each frame, and the manager runs each frame (UnityEventAgent). The opponent's is a
    /// second connection of the project's own agent (RealTimeNetworkAgent) and a second battle
    /// manager: what it receives is handed to that manager's receiver, as the battle agent does,
    /// and its manager runs, between the player's frames, with the game's statics (the agent the
    /// sender uses, the players' info, the signed-in user, the finish request) the opponent's
    /// while it runs.
    /// </summary>
    internal sealed class NetBattleScreens
    {
        /// <summary>What one screen holds: its connection, what the node server told it, its battle.</summary>
        public sealed class Screen
        {
            public GameServer.User User;
            public RealTimeNetworkAgent Agent;
            public NetworkUserInfoData Info;
            /// <summary>The request that reports the battle's end (the matching sets it).</summary>
            public FinishTaskBase FinishTask = new FreeBattleFinishTask();
            public NetworkBattleManagerBase Mgr;
            public readonly List<Dictionary<string, object>> Inbox = new List<Dictionary<string, object>>();
            /// <summary>Every message the screen was sent, in the order it played them.</summary>
            public readonly List<string> Played = new List<string>();
        }

        private readonly NetBattleSession _session;
        public readonly Screen Player = new Screen();
        public readonly Screen Opponent = new Screen();
        public string BattleId { get; private set; }

        public NetBattleScreens(NetBattleSession session)
        {
            _session = session;
            Player.User = session.Player;
            Opponent.User = session.Opponent;
        }

        /// <summary>
        /// Both players are paired, connect to the node server and join the battle (the player
        /// first: it goes first) and are told each other (Matched).
        /// </summary>
        public void Connect()
        {
            BattleId = _session.Pair();
            Player.Agent = new GameObject("_TurnBaseManager").AddComponent<RealTimeNetworkBattleAgent>();
            Player.Info = GameMgr.GetIns().GetNetworkUserInfoData();
            Use(Player);
            Player.Agent.OnReceivedEvent = m => Player.Played.Add(m["uri"].ToString());

            Player.Agent.Connect(_session.Player.ViewerId, BattleId, () => { });
            Player.Agent.EmitMsgPack(NetworkBattleDefine.NetworkBattleURI.InitBattle);
            Assert.True(RunUntil(() => Player.Agent.IsOpen() && Player.Agent.StockEmitCount == 0));
            ConnectOpponent();
            Assert.True(RunUntil(() => Player.Info.GetOpponentUserID() == _session.Opponent.ViewerId && Opponent.Info.GetOpponentUserID() == _session.Player.ViewerId));
            // the keep-alive runs from now on, as the matching starts it once connected
            Player.Agent.StartGungnir();
            Opponent.Agent.StartGungnir();
        }

        /// <summary>The opponent's screen connects to the node server and joins the battle.</summary>
        private void ConnectOpponent()
        {
            Opponent.Agent = new GameObject("OpponentAgent").AddComponent<RealTimeNetworkAgent>();
            Opponent.Info = new NetworkUserInfoData();
            Opponent.Agent.OnReceivedEvent = m => Opponent.Inbox.Add(m);
            Opponent.Agent.Connect(_session.Opponent.ViewerId, BattleId, () => { });
            Opponent.Agent.EmitMsgPack(NetworkBattleDefine.NetworkBattleURI.InitBattle);
        }

        /// <summary>
        /// The game's own way into a free battle: the opponent waits in the queue; the player's
        /// matching (Matching_Free, run each frame as the matching screen runs it) finds it,
        /// connects and, once the opponent's screen has joined, opens the battle view. The view
        /// makes and loads the player's battle, sets up its start screen and says it has loaded;
        /// the opponent's screen makes and loads its battle (as Start does). The node server
        /// starts the battle on both (BattleStart): the player's matching goes to the battle and
        /// the battle view opens it; the opponent's opens with the first player the server named.
        /// </summary>
        public void MatchInTheBattleView()
        {
            Assert.Equal((int)Matching.DoMatchingResult.RC_BATTLE_MATCHING_WAITING, _session.DoMatching(_session.Opponent, 1).matchingState);
            _session.LoadUserData();
            // the battle view waits for the game's data: held until the opponent's screen has made
            // its battle, so that the battle the game names (BattleManagerBase.GetIns) is the player's
            Global.IS_LOAD_ALLDONE = false;
            Matching_Free matching = new Matching_Free();
            matching.FirstSetting(NetBattleSession.CLASS_ID, 1, false);
            _matching = matching;
            Assert.True(PlayerLoop.RunUntil(() => { matching.UpdateOffLineMatching(); return ToolboxGame.RealTimeNetworkAgent != null && ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus == RealTimeNetworkAgent.MatchingStatus.Connect; }, 20f));
            Player.Agent = ToolboxGame.RealTimeNetworkAgent;
            Player.Agent.OnReceivedEvent += m => Player.Played.Add(m["uri"].ToString());
            Player.Info = GameMgr.GetIns().GetNetworkUserInfoData();
            Player.FinishTask = RealTimeNetworkAgent.FinishTaskBase;
            BattleId = _session.DoMatching(_session.Opponent, 0).battleId;
            ConnectOpponent();
            Opponent.Agent.StartGungnir();
            Assert.True(RunUntil(() => Opponent.Info.GetOpponentUserID() == _session.Player.ViewerId && UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle));

            // the data manager the matching set for the player is the opponent's while its battle loads
            DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
            List<int> deck = dataMgr.GetCurrentDeckData().ToList();
            List<int> enemyDeck = dataMgr.GetCurrentEnemyDeckData().ToList();
            int charaId = dataMgr.GetPlayerCharaId();
            int enemyCharaId = dataMgr.GetEnemyCharaId();
            Opponent.Mgr = Make(Opponent);
            AsOpponent(() => Load(Opponent.Mgr));
            dataMgr.SetCurrentDeckData(deck);
            dataMgr.SetCurrentEnemyDeckData(enemyDeck);
            dataMgr.SetPlayerCharaId(charaId);
            dataMgr.SetEnemyCharaId(enemyCharaId);
            Global.IS_LOAD_ALLDONE = true;

            Assert.True(RunUntil(() => BattleManagerBase.GetIns() != Opponent.Mgr && BattleManagerBase.GetIns() is NetworkBattleManagerBase));
            Player.Mgr = (NetworkBattleManagerBase)BattleManagerBase.GetIns();
            Assert.True(RunUntil(() => Opponent.Info.SelfBattleStartInfo != null && Player.Mgr.GetCurrentPhase() is NetworkMulliganPhase));
            AsOpponent(() => Opponent.Mgr.StartOpening(Opponent.Info.TurnState));
        }

        /// <summary>Both keep their opening hands; the first player's (the player's) turn starts on both screens.</summary>
        public void Opening()
        {
            NetworkBattleManagerBase player = Player.Mgr;
            NetworkBattleManagerBase opponent = Opponent.Mgr;
            Assert.True(RunUntil(() => player.GetCurrentPhase() is NetworkMulliganPhase && opponent.GetCurrentPhase() is NetworkMulliganPhase && player.VfxMgr.IsEnd && opponent.VfxMgr.IsEnd));
            AsOpponent(() => opponent.MulliganSubmit());
            player.MulliganSubmit();
            Assert.True(RunUntil(() => player.BattlePlayer.IsSelfTurn && opponent.BattleEnemy.IsSelfTurn));
        }

        /// <summary>The opponent plays the first card of its hand.</summary>
        public BattleCardBase OpponentPlaysACard()
        {
            BattleCardBase card = null;
            AsOpponent(() =>
            {
                card = Opponent.Mgr.BattlePlayer.HandCardList.First();
                Opponent.Mgr.VfxMgr.RegisterSequentialVfx(Opponent.Mgr.OperateMgr.InitSetCard(card, true, false));
            });
            return card;
        }

        public void OpponentEndsItsTurn()
        {
            AsOpponent(() => Opponent.Mgr.VfxMgr.RegisterSequentialVfx(Opponent.Mgr.OperateMgr.TurnEndOperation(true)));
        }

        /// <summary>
        /// Each screen makes its battle as the battle view does, loads it and says so (Loaded); the
        /// node starts the battle (BattleStart) and both open it with the first player the server
        /// named, the player's agent now past its matching (as the matching leaves it).
        /// </summary>
        public void Start()
        {
            Opponent.Mgr = Make(Opponent);
            Player.Mgr = Make(Player);
            new GameObject("BattleUI").AddComponent<UnityEventAgent>().SetBattleMgr(Player.Mgr);
            AsOpponent(() => Load(Opponent.Mgr));
            Load(Player.Mgr);
            Assert.True(RunUntil(() => Player.Info.SelfBattleStartInfo != null && Opponent.Info.SelfBattleStartInfo != null));
            Player.Agent.SetCurrentMatchingStatus(RealTimeNetworkAgent.MatchingStatus.Prepared);
            AsOpponent(() => Opponent.Mgr.StartOpening(Opponent.Info.TurnState));
            Player.Mgr.StartOpening(Player.Info.TurnState);
        }

        private Screen _current;
        /// <summary>The player's matching, run each frame while it goes on.</summary>
        private Matching _matching;

        private Screen Use(Screen screen)
        {
            Screen previous = _current;
            if (previous != null)
            {
                // the matching's Matched starts the players' info anew
                previous.Info = GameMgr.GetIns().GetNetworkUserInfoData();
                previous.FinishTask = RealTimeNetworkAgent.FinishTaskBase;
            }
            _current = screen;
            _session.SignInAs(screen.User);
            RealTimeNetworkAgent.FinishTaskBase = screen.FinishTask;
            ToolboxGame.SetRealTimeNetworkBattle(screen.Agent);
            GameMgr.GetIns().SetNetworkUserInfoData(screen.Info);
            GameMgr.GetIns().SetBattleMgr(screen.Mgr);
            return previous;
        }

        /// <summary>Runs the action as the opponent's screen (the game's statics are its own meanwhile).</summary>
        public void AsOpponent(Action action)
        {
            Use(Opponent);
            try
            {
                action();
            }
            finally
            {
                Use(Player);
            }
        }

        /// <summary>The battle the battle view makes, with the decks and leaders the matching set.</summary>
        private NetworkBattleManagerBase Make(Screen screen)
        {
            Screen previous = Use(screen);
            DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
            dataMgr.SetCurrentDeckData(screen.Info.GetSelfDeck().Select(c => c.CardId).ToList());
            dataMgr.SetCurrentEnemyDeckData(screen.Info.GetOpponentDeck().Select(c => c.CardId).ToList());
            dataMgr.SetPlayerCharaId(screen.Info.GetSelfCharaId());
            dataMgr.SetEnemyCharaId(screen.Info.GetOpponentCharaId());
            NetworkBattleManagerBase mgr = (NetworkBattleManagerBase)BattleManagerBase.Create(dataMgr.m_BattleType);
            screen.Mgr = mgr;
            if (previous != null)
            {
                Use(previous);
            }
            return mgr;
        }

        private static void Load(NetworkBattleManagerBase mgr)
        {
            mgr.VfxMgr.RegisterSequentialVfx(mgr.ChangePhase(mgr.PhaseCreator.CreateFirstPhase()));
            Run(mgr);
            mgr.NetworkSender.SendLoaded();
        }

        /// <summary>Plays the battle's effects to their end.</summary>
        public static void Run(BattleManagerBase mgr)
        {
            for (int i = 0; i < 10000 && !mgr.VfxMgr.IsEnd; i++)
            {
                mgr.Update(1f);
            }
        }

        /// <summary>The opponent's screen takes what it was sent, as the battle agent plays it, and runs its battle.</summary>
        private void OpponentFrame()
        {
            Use(Opponent);
            try
            {
                while (Opponent.Inbox.Count > 0)
                {
                    Dictionary<string, object> message = Opponent.Inbox[0];
                    Opponent.Inbox.RemoveAt(0);
                    NetworkBattleDefine.NetworkBattleURI uri = NetworkBattleDefine.NetworkBattleURI.None;
                    Opponent.Agent.SetNetworkInfo(message, ref uri);
                    Opponent.Played.Add(message["uri"].ToString());
                    if (Opponent.Mgr != null && uri != NetworkBattleDefine.NetworkBattleURI.BattleStart && uri != NetworkBattleDefine.NetworkBattleURI.Matched)
                    {
                        Opponent.Mgr.GetNetworkBattleReceiver().ReceivedMessage(uri, true, message);
                    }
                }
                if (Opponent.Mgr != null)
                {
                    Opponent.Mgr.Update(Time.deltaTime);
                }
            }
            finally
            {
                Use(Player);
            }
        }

        /// <summary>
        /// Runs frames of both screens until the condition holds or the seconds (real time, for
        /// the network) have passed; with PlayerLoop.FixedStep set, the game's clock runs ahead.
        /// </summary>
        public bool RunUntil(Func<bool> condition, float seconds = 10f)
        {
            if (_current == null)
            {
                Use(Player);
            }
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            while (true)
            {
                OpponentFrame();
                if (_matching != null)
                {
                    _matching.UpdateOffLineMatching();
                }
                if (condition())
                {
                    return true;
                }
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                PlayerLoop.RunFrame();
                System.Threading.Thread.Sleep(PlayerLoop.FixedStep > 0f ? 2 : 15);
            }
        }
    }
}
