// Stand-in for the game server's matching: do_matching pairs two waiting players into a battle of
// the node server, and open rooms are made and entered by their battle id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class Matchmaking
    {
        // matching_state values (the client's Matching.DoMatchingResult).
        public const int MATCHING_WAITING = 3003;
        public const int MATCHING_SUCCEEDED = 3004;
        public const int MATCHING_SUCCEEDED_OWNER = 3007;

        /// <summary>Seconds the client waits for a match, and between its do_matching calls.</summary>
        public const int TIMEOUT_PERIOD = 60;
        public const int RETRY_PERIOD = 1;

        /// <summary>The field every battle of this server is fought on.</summary>
        public const int FIELD_ID = 1;

        /// <summary>What a player brings to a battle: the deck chosen when matching.</summary>
        public sealed class Entry
        {
            public int ViewerId;
            public string Queue;
            public Deck Deck;
            public string BattleId;
            public bool IsOwner;
            public int Seed;
            // The rules a room was made with (open_room/create_room's battle_type, deck_format,
            // battle_rule and two_pick_type); the one who enters is told them.
            public int BattleType;
            public int DeckFormat;
            public int Rule;
            public int TwoPickType;
            /// <summary>A room's owner let others watch its battles (open_room/create_room's can_friend_watch or can_guild_watch).</summary>
            public bool CanWatch;
            /// <summary>A room's battle is over and its next not begun: its players stay in the room.</summary>
            public bool BattleOver;
            /// <summary>A room's decks of a rule of several (deck/deck_entry), in their order.</summary>
            public List<Deck> RoomDecks;
            /// <summary>Of a rule of several decks with a ban: the number (from 1, in RoomDecks' order) of the deck the opponent banned, 0 while none is.</summary>
            public int RoomBannedDeck;
            /// <summary>A room's past battles against each opponent (its viewer id): the class played and whether it won.</summary>
            public readonly Dictionary<int, List<KeyValuePair<int, bool>>> RoomResults = new Dictionary<int, List<KeyValuePair<int, bool>>>();
        }

        private readonly object _lock = new object();
        private readonly UserStore _users;
        private readonly Dictionary<int, Entry> _entries = new Dictionary<int, Entry>();
        private readonly Random _random = new Random();
        private int _nextBattleId = 100001;
        /// <summary>A room's id has five digits, as the client's id input takes it.</summary>
        private int _nextRoomId = 10001;

        public Matchmaking(UserStore users)
        {
            _users = users;
        }

        /// <summary>
        /// A do_matching call: the player waits in the queue of its API until a second one comes;
        /// then both are given the same new battle id (the first to wait owns the battle). The deck
        /// is the user's of the deck number, or the one given (an arena run's own deck).
        /// </summary>
        public Entry DoMatching(User user, string queue, int deckNo, Deck deck = null)
        {
            lock (_lock)
            {
                Entry entry;
                if (_entries.TryGetValue(user.ViewerId, out entry) && entry.BattleId != null && entry.Queue == queue)
                {
                    return entry;
                }
                entry = new Entry { ViewerId = user.ViewerId, Queue = queue, Deck = deck ?? FindDeck(user, deckNo) };
                _entries[user.ViewerId] = entry;
                Entry waiting = _entries.Values.FirstOrDefault(e => e != entry && e.Queue == queue && e.BattleId == null);
                if (waiting != null)
                {
                    Pair(waiting, entry);
                }
                return entry;
            }
        }

        /// <summary>An open room: its owner waits under a new battle id until a guest enters.</summary>
        public Entry CreateRoom(User user, int deckNo)
        {
            lock (_lock)
            {
                Entry entry = new Entry { ViewerId = user.ViewerId, Queue = "room", Deck = FindDeck(user, deckNo), IsOwner = true, Seed = _random.Next(1, int.MaxValue) };
                entry.BattleId = (_nextRoomId++).ToString();
                _entries[user.ViewerId] = entry;
                return entry;
            }
        }

        /// <summary>Enters the room of the battle id; null when there is none or it is full.</summary>
        public Entry EnterRoom(User user, string battleId, int deckNo)
        {
            lock (_lock)
            {
                Entry owner = _entries.Values.FirstOrDefault(e => e.Queue == "room" && e.BattleId == battleId && e.IsOwner);
                if (owner == null || _entries.Values.Any(e => e != owner && e.BattleId == battleId))
                {
                    return null;
                }
                Entry entry = new Entry { ViewerId = user.ViewerId, Queue = "room", Deck = FindDeck(user, deckNo), BattleId = battleId, Seed = owner.Seed };
                _entries[user.ViewerId] = entry;
                return entry;
            }
        }

        /// <summary>The owner of the open room of the battle id, or null.</summary>
        public Entry RoomOwner(string battleId)
        {
            lock (_lock)
            {
                return _entries.Values.FirstOrDefault(e => e.Queue == "room" && e.BattleId == battleId && e.IsOwner);
            }
        }

        /// <summary>The other player of a battle, or null.</summary>
        public Entry Opponent(int viewerId)
        {
            lock (_lock)
            {
                Entry entry;
                if (!_entries.TryGetValue(viewerId, out entry) || entry.BattleId == null)
                {
                    return null;
                }
                return _entries.Values.FirstOrDefault(e => e != entry && e.BattleId == entry.BattleId);
            }
        }

        public Entry Find(int viewerId)
        {
            lock (_lock)
            {
                Entry entry;
                return _entries.TryGetValue(viewerId, out entry) ? entry : null;
            }
        }

        /// <summary>The battle is over: its players may match again.</summary>
        public void Finish(int viewerId)
        {
            lock (_lock)
            {
                _entries.Remove(viewerId);
            }
        }

        /// <summary>
        /// The player's battle is over: it may match again; a room's players stay in their room for
        /// its next battle, and the first of them to report it keeps its result for both (the
        /// class each played, who won).
        /// </summary>
        public void FinishBattle(int viewerId, int classId = 0, bool isWin = false)
        {
            lock (_lock)
            {
                Entry entry;
                if (_entries.TryGetValue(viewerId, out entry) && entry.Queue == "room")
                {
                    Entry other = _entries.Values.FirstOrDefault(e => e != entry && e.BattleId == entry.BattleId);
                    if (other != null && !other.BattleOver && !entry.BattleOver)
                    {
                        RoomResult(entry, other.ViewerId, classId, isWin);
                        RoomResult(other, viewerId, other.Deck.ClassId, !isWin);
                    }
                    entry.BattleOver = true;
                }
                else
                {
                    _entries.Remove(viewerId);
                }
            }
        }

        private static void RoomResult(Entry entry, int opponentId, int classId, bool isWin)
        {
            List<KeyValuePair<int, bool>> results;
            if (!entry.RoomResults.TryGetValue(opponentId, out results))
            {
                results = new List<KeyValuePair<int, bool>>();
                entry.RoomResults[opponentId] = results;
            }
            results.Add(new KeyValuePair<int, bool>(classId, isWin));
        }

        /// <summary>True while the player's battle is paired and not over.</summary>
        public bool InBattle(int viewerId)
        {
            Entry entry = Find(viewerId);
            return entry != null && !entry.BattleOver && Opponent(viewerId) != null;
        }

        private void Pair(Entry owner, Entry guest)
        {
            string battleId = (_nextBattleId++).ToString();
            int seed = _random.Next(1, int.MaxValue);
            owner.BattleId = battleId;
            owner.IsOwner = true;
            owner.Seed = seed;
            guest.BattleId = battleId;
            guest.Seed = seed;
        }

        /// <summary>The default deck of a deck number, for a player with no deck of that number; null when there is none.</summary>
        public Func<int, Deck> DefaultDeck = deckNo => null;

        private Deck FindDeck(User user, int deckNo)
        {
            return user.Decks.FirstOrDefault(d => d.DeckNo == deckNo) ?? DefaultDeck(deckNo) ?? user.Decks.FirstOrDefault() ?? new Deck();
        }

        /// <summary>
        /// A player as the realtime messages name it (Matched, BattleStart): who it is, its class,
        /// character, sleeve and deck, and the battle's seed and field.
        /// </summary>
        public JsonObject PlayerInfo(int viewerId)
        {
            User user = _users.Find(viewerId);
            Entry entry = Find(viewerId);
            Deck deck = entry != null ? entry.Deck : new Deck();
            JsonObject info = new JsonObject();
            info["viewerId"] = viewerId;
            info["name"] = user != null ? user.Name : "";
            info["classId"] = deck.ClassId;
            info["charaId"] = deck.LeaderSkinId != 0 ? deck.LeaderSkinId : deck.ClassId;
            info["sleeveId"] = deck.SleeveId;
            info["emblemId"] = user != null ? user.EmblemId : 0;
            info["degreeId"] = user != null ? user.DegreeId : 0;
            RankState rank;
            if (user != null && user.Ranks.TryGetValue(deck.Format, out rank))
            {
                info["rank"] = rank.Rank;
                info["battlePoint"] = rank.BattlePoint;
                info["masterPoint"] = rank.MasterPoint;
            }
            info["seed"] = entry != null ? entry.Seed : 0;
            info["fieldId"] = FIELD_ID;
            JsonArray cards = new JsonArray();
            for (int i = 0; i < deck.CardIds.Count; i++)
            {
                cards.Add(new JsonObject { ["cardId"] = deck.CardIds[i], ["idx"] = i + 1 });
            }
            info["deck"] = cards;
            return info;
        }
    }
}
