// Stand-in for the game's node (realtime) server, its battles: it matches two clients and relays
// their messages to each other as the client's RealTimeNetworkAgent and Gungnir speak.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// Clients connect with their BattleId and (encrypted) viewerId in the query. Events:
    ///   msg   a packed message: InitNetwork is answered, InitBattle/InitRoomBattle joins the battle
    ///         of the BattleId (or the next free one) and two joined are sent Matched, Loaded from
    ///         both starts the battle (BattleStart), any other uri goes to the opponent as
    ///         synchronize, numbered for the receiver (playSeq; an Echo, the answer to an operation
    ///         the receiver waits for before it plays more, goes unnumbered). An ack answers the sender's pubSeq;
    ///         a pubSeq already had is answered but not passed on again.
    ///   hand  a packed list, passed on to the opponent as it is.
    ///   alive the keep-alive (Gungnir): answered with both sides' connection states and the last
    ///         pubSeq had; after a reconnection, what the client missed follows as Resume.
    /// </summary>
    public sealed partial class NodeBattles
    {
        /// <summary>How long an opponent who lost its connection counts as waiting before offline.</summary>
        public static readonly TimeSpan OfflineAfter = TimeSpan.FromSeconds(30);
        /// <summary>How long a room's player who lost its connection counts as waiting before timed out (gone from its room).</summary>
        public static TimeSpan RoomTimeOutAfter = OfflineAfter;

        private sealed class Player
        {
            public int ViewerId;
            public string BattleId;
            public NodeSession Session;
            public Battle Battle;
            public int LastPubSeq;
            public bool Loaded;
            public bool ResumePending;
            public bool Swapped;
            public DateTime LostAt;
            /// <summary>What was sent to this player, numbered from 1 (playSeq).</summary>
            public readonly List<JsonObject> Received = new List<JsonObject>();
        }

        private sealed class Battle
        {
            public string Id;
            public readonly List<Player> Players = new List<Player>();
            public bool Matched;
            public bool Started;
            /// <summary>The room whose battle this is, or null.</summary>
            public string RoomId;
        }

        private readonly object _lock = new object();
        private readonly UserStore _users;
        private readonly Matchmaking _matching;
        private readonly Dictionary<string, Battle> _battles = new Dictionary<string, Battle>();
        private readonly Dictionary<NodeSession, Player> _players = new Dictionary<NodeSession, Player>();
        /// <summary>When each viewer's last connection went, for a room's opponent's state.</summary>
        private readonly Dictionary<int, DateTime> _lostAt = new Dictionary<int, DateTime>();
        private int _nextBattleId = 1;

        public NodeBattles(UserStore users, Matchmaking matching = null)
        {
            _users = users;
            _matching = matching ?? new Matchmaking(users);
        }

        public void Connected(NodeSession session)
        {
            string battleId = session.Query["BattleId"] ?? "";
            int viewerId;
            int.TryParse(NodeCodec.Decrypt(session.Query["viewerId"]) ?? session.Query["viewerId"], out viewerId);
            bool reconnected = false;
            lock (_lock)
            {
                Player player = null;
                Battle battle;
                if (battleId.Length > 0 && viewerId != 0 && _battles.TryGetValue(battleId, out battle))
                {
                    player = battle.Players.FirstOrDefault(p => p.ViewerId == viewerId);
                }
                if (player != null)
                {
                    reconnected = true;
                    player.ResumePending = true;
                }
                else
                {
                    player = new Player { ViewerId = viewerId, BattleId = battleId };
                }
                player.Session = session;
                _players[session] = player;
            }
            session.Emit("connect_socket");
            if (reconnected)
            {
                session.Emit("reconnect_socket");
            }
        }

        public void Disconnected(NodeSession session)
        {
            NodeSession opponent = null;
            lock (_lock)
            {
                Player player;
                if (!_players.TryGetValue(session, out player))
                {
                    return;
                }
                _players.Remove(session);
                _lostAt[player.ViewerId] = DateTime.UtcNow;
                if (player.Session != session)
                {
                    return;
                }
                player.Session = null;
                player.LostAt = DateTime.UtcNow;
                Player other = Opponent(player);
                opponent = other != null ? other.Session : null;
            }
            if (opponent != null)
            {
                opponent.Emit("opponent_lost");
            }
        }

        public void OnEvent(NodeSession session, string eventName, List<object> args, int ack)
        {
            byte[] data = args.Count > 0 ? args[0] as byte[] : null;
            switch (eventName)
            {
                case "msg":
                    OnMessage(session, NodeCodec.Unpack(data), ack);
                    break;
                case "hand":
                    OnHand(session, data, ack);
                    break;
                case "alive":
                    OnAlive(session, NodeCodec.Unpack(data), ack);
                    break;
            }
        }

        private void OnMessage(NodeSession session, JsonObject message, int ack)
        {
            if (message == null)
            {
                return;
            }
            string uri = Text(message, "uri");
            int pubSeq;
            bool numbered = int.TryParse(Text(message, "pubSeq"), out pubSeq);
            List<KeyValuePair<NodeSession, JsonObject>> sends = new List<KeyValuePair<NodeSession, JsonObject>>();
            lock (_lock)
            {
                Player player;
                if (!_players.TryGetValue(session, out player))
                {
                    return;
                }
                bool already = numbered && pubSeq <= player.LastPubSeq;
                if (numbered && !already)
                {
                    player.LastPubSeq = pubSeq;
                }
                if (!already)
                {
                    Handle(player, uri, message, sends);
                }
            }
            if (ack >= 0)
            {
                session.Ack(ack, numbered ? new JsonNode[] { pubSeq } : new JsonNode[0]);
            }
            foreach (KeyValuePair<NodeSession, JsonObject> send in sends)
            {
                send.Key.Emit("synchronize", NodeCodec.Pack(send.Value));
            }
        }

        private void Handle(Player player, string uri, JsonObject message, List<KeyValuePair<NodeSession, JsonObject>> sends)
        {
            switch (uri)
            {
                case "InitNetwork":
                    sends.Add(new KeyValuePair<NodeSession, JsonObject>(player.Session, new JsonObject { ["uri"] = "InitNetwork" }));
                    break;
                case "InitBattle":
                case "InitRoomBattle":
                    Join(player, sends);
                    break;
                case "Loaded":
                    player.Loaded = true;
                    Battle battle = player.Battle;
                    if (battle != null && battle.Matched && !battle.Started && battle.Players.All(p => p.Loaded))
                    {
                        battle.Started = true;
                        RecordStart(battle);
                        long startDate = (DateTime.UtcNow - DateTime.UnixEpoch).Ticks / 10;
                        for (int i = 0; i < battle.Players.Count; i++)
                        {
                            JsonObject start = SeatInfo(battle, i, "BattleStart");
                            start["battleStartDate"] = startDate.ToString();
                            Queue(battle.Players[i], start, sends);
                        }
                    }
                    break;
                case "Kill":
                case "PingStat":
                    break;
                default:
                    if (HandleRoom(player, uri, message, sends))
                    {
                        break;
                    }
                    Record(player, uri, message);
                    if (uri == "Swap")
                    {
                        player.Swapped = true;
                    }
                    Player opponent = Opponent(player);
                    if (opponent != null)
                    {
                        JsonObject relayed = (JsonObject)message.DeepClone();
                        relayed.Remove("pubSeq");
                        relayed.Remove("try");
                        if (uri != "Echo")
                        {
                            opponent.Received.Add(relayed);
                            relayed["playSeq"] = opponent.Received.Count;
                        }
                        Queue(opponent, relayed, sends);
                    }
                    break;
            }
        }

        /// <summary>Joins the battle of the player's BattleId (a room's: its battle now, NodeRooms), or the one waiting for a second player.</summary>
        private void Join(Player player, List<KeyValuePair<NodeSession, JsonObject>> sends)
        {
            if (player.Battle != null)
            {
                return;
            }
            Battle battle = null;
            if (player.BattleId.Length > 0)
            {
                battle = RoomBattle(player.BattleId);
                if (battle == null && !_battles.TryGetValue(player.BattleId, out battle))
                {
                    battle = new Battle { Id = player.BattleId };
                    _battles[battle.Id] = battle;
                }
            }
            else
            {
                battle = _battles.Values.FirstOrDefault(b => !b.Matched && b.Players.All(p => p.BattleId.Length == 0));
                if (battle == null)
                {
                    battle = new Battle { Id = (_nextBattleId++).ToString() };
                    _battles[battle.Id] = battle;
                }
            }
            if (battle.Matched)
            {
                return;
            }
            player.Battle = battle;
            battle.Players.Add(player);
            if (battle.Players.Count < 2)
            {
                return;
            }
            battle.Matched = true;
            Matchmaking.Entry first = _matching.Find(battle.Players[0].ViewerId);
            if (first != null && first.Queue != "room" && first.IsOwner)
            {
                // the matching's owner (the first of the pair to wait) takes the second seat
                battle.Players.Reverse();
            }
            for (int i = 0; i < battle.Players.Count; i++)
            {
                Queue(battle.Players[i], SeatInfo(battle, i, "Matched"), sends);
            }
        }

        /// <summary>The message for seat i: the battle id, who goes first (turnState 0) and both players.</summary>
        private JsonObject SeatInfo(Battle battle, int i, string uri)
        {
            JsonObject info = new JsonObject();
            info["uri"] = uri;
            info["bid"] = battle.Id;
            info["turnState"] = i;
            info["selfInfo"] = PlayerInfo(battle.Players[i]);
            info["oppoInfo"] = PlayerInfo(battle.Players[1 - i]);
            return info;
        }

        /// <summary>The player's name, class, character, sleeve and deck as matching kept them.</summary>
        private JsonObject PlayerInfo(Player player)
        {
            return _matching.PlayerInfo(player.ViewerId);
        }

        private void OnHand(NodeSession session, byte[] data, int ack)
        {
            JsonArray list = null;
            try
            {
                list = JsonNode.Parse(NodeCodec.UnpackString(data) ?? "") as JsonArray;
            }
            catch (Exception)
            {
                list = null;
            }
            if (list == null)
            {
                return;
            }
            NodeSession opponentSession = null;
            int pubSeq = 0;
            bool numbered = ack >= 0 && list.Count > 3 && int.TryParse(list[3].ToString(), out pubSeq);
            lock (_lock)
            {
                Player player;
                if (!_players.TryGetValue(session, out player))
                {
                    return;
                }
                bool already = numbered && pubSeq <= player.LastPubSeq;
                if (numbered && !already)
                {
                    player.LastPubSeq = pubSeq;
                }
                Player opponent = Opponent(player);
                if (!already && opponent != null)
                {
                    opponentSession = opponent.Session;
                }
            }
            if (ack >= 0)
            {
                session.Ack(ack, numbered ? new JsonNode[] { pubSeq } : new JsonNode[0]);
            }
            if (opponentSession != null)
            {
                opponentSession.Emit("hand", data);
            }
        }

        private void OnAlive(NodeSession session, JsonObject message, int ack)
        {
            if (ack >= 0)
            {
                session.Ack(ack);
            }
            if (message == null)
            {
                return;
            }
            JsonObject answer = new JsonObject();
            JsonObject resume = null;
            lock (_lock)
            {
                Player player;
                if (!_players.TryGetValue(session, out player))
                {
                    return;
                }
                answer["uri"] = "Gungnir";
                answer["scs"] = "ONLINE";
                // in a battle its opponent's state, else (in a room) the room's other player's
                answer["ocs"] = player.Battle != null ? State(Opponent(player)) : RoomOpponentState(player);
                answer["clientPubSeq"] = player.LastPubSeq;
                answer["reqResend"] = 0;
                int currentSeq;
                if (player.ResumePending && int.TryParse(Text(message, "currentSeq"), out currentSeq))
                {
                    player.ResumePending = false;
                    List<JsonObject> missed = player.Received.Skip(Math.Max(0, currentSeq)).ToList();
                    if (missed.Count > 0)
                    {
                        resume = new JsonObject();
                        resume["uri"] = "Resume";
                        resume["resume"] = new JsonArray(missed.Select(m => (JsonNode)m.DeepClone()).ToArray());
                    }
                }
            }
            session.Emit("alive", NodeCodec.Pack(answer));
            if (resume != null)
            {
                session.Emit("synchronize", NodeCodec.Pack(resume));
            }
        }

        /// <summary>Cuts the viewer's connection, as a network gone; false when it has none.</summary>
        public bool Drop(int viewerId)
        {
            NodeSession session;
            lock (_lock)
            {
                session = _players.Where(p => p.Value.ViewerId == viewerId && p.Value.Session == p.Key).Select(p => p.Key).FirstOrDefault();
            }
            if (session == null)
            {
                return false;
            }
            session.Drop();
            return true;
        }

        /// <summary>How far a viewer's battle went, as a recovery asks (battle/get_recovery_params).</summary>
        public sealed class Progress
        {
            /// <summary>The viewer id of the one who went first (seat 0).</summary>
            public int FirstViewerId;
            /// <summary>How many messages the node sent the viewer (its last playSeq).</summary>
            public int ReceivedCount;
            /// <summary>The last pubSeq the node had from the viewer.</summary>
            public int LastPubSeq;
            /// <summary>Whether both sides sent their mulligan (Swap).</summary>
            public bool IsMulliganEnd;
            /// <summary>Whether the viewer was sent its opening deal (Deal).</summary>
            public bool IsReceivedDeal;
        }

        /// <summary>The progress of the battle the viewer joined, or null when it joined none.</summary>
        public Progress FindProgress(int viewerId)
        {
            lock (_lock)
            {
                foreach (Battle battle in _battles.Values)
                {
                    Player player = battle.Players.FirstOrDefault(p => p.ViewerId == viewerId);
                    if (player == null)
                    {
                        continue;
                    }
                    return new Progress
                    {
                        FirstViewerId = battle.Players[0].ViewerId,
                        ReceivedCount = player.Received.Count,
                        LastPubSeq = player.LastPubSeq,
                        IsMulliganEnd = battle.Players.Count == 2 && battle.Players.All(p => p.Swapped),
                        IsReceivedDeal = player.Received.Any(m => Text(m, "uri") == "Deal"),
                    };
                }
                return null;
            }
        }

        private static string State(Player opponent)
        {
            if (opponent == null || opponent.Session != null)
            {
                return "ONLINE";
            }
            return DateTime.UtcNow - opponent.LostAt < OfflineAfter ? "WAITING" : "OFFLINE";
        }

        /// <summary>
        /// The state of the other player of the player's room: online while it has a connection
        /// (its room's or another, e.g. its battle's), waiting for RoomTimeOutAfter once it has none,
        /// then timed out, which ends its part in the room.
        /// </summary>
        private string RoomOpponentState(Player player)
        {
            List<Player> room = RoomOf(player);
            Player other = room != null ? room.FirstOrDefault(p => p != player) : null;
            DateTime lostAt;
            if (other == null || other.Session != null || _players.Values.Any(p => p.ViewerId == other.ViewerId) || !_lostAt.TryGetValue(other.ViewerId, out lostAt))
            {
                return "ONLINE";
            }
            return DateTime.UtcNow - lostAt < RoomTimeOutAfter ? "WAITING" : "TIMEOUT";
        }

        private static Player Opponent(Player player)
        {
            return player.Battle == null ? null : player.Battle.Players.FirstOrDefault(p => p != player);
        }

        private static void Queue(Player player, JsonObject message, List<KeyValuePair<NodeSession, JsonObject>> sends)
        {
            if (player.Session != null)
            {
                sends.Add(new KeyValuePair<NodeSession, JsonObject>(player.Session, message));
            }
        }

        private static string Text(JsonObject message, string key)
        {
            JsonNode node = message[key];
            return node == null ? "" : node.ToString();
        }
    }
}
