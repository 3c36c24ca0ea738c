// Stand-in for the game's node (realtime) server, the watchers of its rooms: a watcher connects
// under the room's id and asks for the room (InitWatch), then, every while, for what is new
// (Watch): each player's state in the room, what its players said in it since its last battle
// began (a take-two draft, the decks each registered of a rule of several), and, once the room's
// battle is on, both players as the battle has them and the battle's messages (as the replays keep
// them) from the watcher's last on.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class NodeBattles
    {
        /// <summary>The category of a watcher's messages (the client's RealTimeNetworkAgent.EmitCategory.watch).</summary>
        private const string WATCH_CATEGORY = "11";

        // A player's state as a watcher is told it (the client's PlayerControllerForWatching.STATE):
        // in the room, ready, its battle loading, loaded, and the battle on.
        private const int WATCH_PREPARATION = 200;
        private const int WATCH_READY = 201;
        private const int WATCH_LOAD = 202;
        private const int WATCH_LOADEND = 310;
        private const int WATCH_BATTLE = 400;

        /// <summary>A watcher of a room: what it was told of the room's players, and the battle it watches once it began.</summary>
        private sealed class Watcher
        {
            public string RoomId;
            public readonly HashSet<int> Known = new HashSet<int>();
            public Battle Battle;
        }

        private readonly Dictionary<Player, Watcher> _watchers = new Dictionary<Player, Watcher>();
        /// <summary>The players of a room told it is ready (RoomReady), until they are in its battle or back in the room.</summary>
        private readonly HashSet<int> _roomLoading = new HashSet<int>();
        /// <summary>How often a room's owner and its guest left it (the watchers' leaveCount), by the room's id.</summary>
        private readonly Dictionary<string, int[]> _roomLeaves = new Dictionary<string, int[]>();
        /// <summary>The decks each player of a room registered (its DeckEntry's deckList), by the room's id, then the player's viewer id.</summary>
        private readonly Dictionary<string, Dictionary<int, JsonArray>> _roomWatchDecks = new Dictionary<string, Dictionary<int, JsonArray>>();
        /// <summary>The ban each player of a room sent (its DeckBan's banDeckIdxList), by the room's id, then the player's viewer id.</summary>
        private readonly Dictionary<string, Dictionary<int, JsonArray>> _roomWatchBans = new Dictionary<string, Dictionary<int, JsonArray>>();

        /// <summary>What a room's players said since its last battle began (a watcher's playlist_room), each numbered (seq) from 1.</summary>
        private sealed class RoomPlays
        {
            /// <summary>The room's battles begun when these were said.</summary>
            public int Battles;
            public readonly List<JsonObject> Plays = new List<JsonObject>();
        }

        private readonly Dictionary<string, RoomPlays> _roomPlays = new Dictionary<string, RoomPlays>();

        /// <summary>
        /// A watcher's message (cat 11): InitWatch makes the connection a watcher of the room of its
        /// battle id and is answered with the room's players (userInfoList), how often each side
        /// left it, how many battles it played and each side's wins, and, once the owner
        /// registered its decks (a rule of several), the decks each player registered (deckList)
        /// and, both in, the bans each sent (banDeckIdxList); Watch is answered with the room as it
        /// is now (WatchAnswer); anything else with nothing. A player's room message is only
        /// looked at: one back in the room, or gone, is no longer loading its battle, and a guest
        /// who leaves counts; what a player says in the room is kept for the room's watchers
        /// (RoomPlayed). False for a message of no watcher.
        /// </summary>
        private bool HandleWatch(Player player, string uri, JsonObject message, List<KeyValuePair<NodeSession, JsonObject>> sends)
        {
            if (Text(message, "cat") != WATCH_CATEGORY)
            {
                if (uri == "Reenter" || uri == "Leave" || uri == "Release" || uri == "SetupCancel")
                {
                    _roomLoading.Remove(player.ViewerId);
                }
                List<Player> left = uri == "Leave" ? RoomOf(player) : null;
                if (left != null && left.IndexOf(player) > 0)
                {
                    RoomLeaves(RoomIdOf(left))[1]++;
                }
                if (Text(message, "cat") == ROOM_CATEGORY)
                {
                    RoomPlayed(player, uri, message);
                }
                return false;
            }
            Watcher watcher;
            if (!_watchers.TryGetValue(player, out watcher))
            {
                watcher = new Watcher { RoomId = player.BattleId };
                _watchers[player] = watcher;
            }
            List<Player> room;
            _rooms.TryGetValue(watcher.RoomId, out room);
            switch (uri)
            {
                case "InitWatch":
                    JsonObject init = new JsonObject { ["uri"] = uri, ["cat"] = WATCH_CATEGORY, ["resultCode"] = ROOM_SUCCESS };
                    JsonArray users = new JsonArray();
                    if (room != null)
                    {
                        for (int i = 0; i < room.Count; i++)
                        {
                            users.Add(WatchUserInfo(room[i], i == 0));
                            watcher.Known.Add(room[i].ViewerId);
                        }
                    }
                    init["userInfoList"] = users;
                    init["leaveCount"] = new JsonArray(RoomLeaves(watcher.RoomId).Select(n => (JsonNode)n).ToArray());
                    init["battleNum"] = RoomBattles(watcher.RoomId).Count(b => b.Started);
                    if (room != null && room.Count > 0)
                    {
                        JsonObject wins = RoomWins(room);
                        init["ownerWin"] = wins["ownerWin"]?.DeepClone();
                        init["guestWin"] = wins["guestWin"]?.DeepClone();
                        JsonObject decks = WatchDeckList(watcher.RoomId, room);
                        if (decks != null)
                        {
                            init["deckList"] = decks;
                            JsonObject bans = WatchBans(watcher.RoomId, room);
                            if (bans != null)
                            {
                                init["banDeckIdxList"] = bans;
                            }
                        }
                    }
                    Queue(player, init, sends);
                    break;
                case "Watch":
                    Queue(player, WatchAnswer(watcher, room, message), sends);
                    break;
            }
            return true;
        }

        /// <summary>
        /// What a watcher is told of its room: each player's state (roomInfo), a guest it was not
        /// yet told of (userInfo), how often each side left, what its players said since the
        /// watcher's last (wSeq) of the plays since the room's last battle began (playlist_room),
        /// and "release" once the room is gone.
        /// Once the room's battle is loading, who goes first, both players as the battle has them
        /// (uinfoList), the seed and field. A watch of the battle itself (no users named) is
        /// given the battle's messages after its wSeq (playlist): the battle's start at seq 1,
        /// then each side's messages as the node had them, each card of a side's deal marked
        /// with its player (vid).
        /// </summary>
        private JsonObject WatchAnswer(Watcher watcher, List<Player> room, JsonObject message)
        {
            JsonObject answer = new JsonObject { ["uri"] = "Watch", ["cat"] = WATCH_CATEGORY, ["resultCode"] = ROOM_SUCCESS };
            bool battleWatch = message["users"] == null;
            if (room == null && !battleWatch)
            {
                answer["release"] = 1;
                return answer;
            }
            Battle battle = watcher.Battle;
            if (battle == null)
            {
                battle = RoomBattles(watcher.RoomId).LastOrDefault(b => b.Matched && !WatchedBattleOver(b));
            }
            if (room != null)
            {
                JsonObject states = new JsonObject();
                foreach (Player player in room)
                {
                    states[player.ViewerId.ToString()] = WatchState(player.ViewerId, battle);
                }
                answer["roomInfo"] = states;
                Player guest = room.Skip(1).FirstOrDefault(p => !watcher.Known.Contains(p.ViewerId));
                if (guest != null)
                {
                    answer["userInfo"] = WatchUserInfo(guest, false);
                    watcher.Known.Add(guest.ViewerId);
                }
                int seen;
                if (!battleWatch && message["wSeq"] != null && int.TryParse(Text(message, "wSeq"), out seen))
                {
                    answer["playlist_room"] = new JsonArray(RoomPlaysOf(watcher.RoomId).Plays.Where(p => (int)p["seq"] > seen).Select(p => p.DeepClone()).ToArray());
                }
            }
            answer["leaveCount"] = new JsonArray(RoomLeaves(watcher.RoomId).Select(n => (JsonNode)n).ToArray());
            answer["battleNum"] = RoomBattles(watcher.RoomId).Count(b => b.Started);
            if (battle == null || battle.Players.Count < 2)
            {
                return answer;
            }
            JsonObject first = PlayerInfo(battle.Players[0]);
            answer["firstTurn"] = battle.Players[0].ViewerId;
            answer["uinfoList"] = new JsonArray(battle.Players.Select(p => (JsonNode)PlayerInfo(p)).ToArray());
            answer["fieldId"] = first["fieldId"]?.DeepClone();
            answer["seed"] = first["seed"]?.DeepClone();
            ReplayRecord record = battle.Started ? WatchedRecord(battle) : null;
            if (!battleWatch || record == null)
            {
                return answer;
            }
            watcher.Battle = battle;
            int after;
            int.TryParse(Text(message, "wSeq"), out after);
            answer["playlist"] = Playlist(battle, record, after);
            return answer;
        }

        /// <summary>
        /// The battle's messages after the seq (after), as a watch's playlist carries them: the
        /// battle's start at seq 1, then each side's messages as the node had them, each card of a
        /// side's deal marked with its player (vid).
        /// </summary>
        private JsonArray Playlist(Battle battle, ReplayRecord record, int after)
        {
            JsonArray playlist = new JsonArray();
            if (after < 1)
            {
                playlist.Add(new JsonObject { ["uri"] = "BattleStart", ["seq"] = 1, ["vid"] = battle.Players[0].ViewerId });
            }
            List<JsonObject> plays = record.Plays.Skip(System.Math.Max(0, after - 1)).ToList();
            for (int i = 0; i < plays.Count; i++)
            {
                JsonObject play = (JsonObject)plays[i].DeepClone();
                play["seq"] = System.Math.Max(0, after - 1) + i + 2;
                JsonArray cards = play["cards"] as JsonArray;
                if (Text(play, "uri") == "Deal" && cards != null)
                {
                    foreach (JsonObject card in cards.OfType<JsonObject>())
                    {
                        card["vid"] = play["vid"]?.DeepClone();
                    }
                }
                playlist.Add(play);
            }
            return playlist;
        }

        /// <summary>
        /// What a room's player says in it, as its watchers are told it (a play of playlist_room,
        /// under the player's vid): its take-two draft (the owner's candidates, class, picks and
        /// deck; the guest's progress), the deck it chooses, the first turn, a chat stamp, a
        /// notice of the draft, a rematch. The decks a player registers (DeckEntry, of a rule of
        /// several) are kept, and once the owner's are in, its watchers are told both players'
        /// as the room has them; the ban each sends (DeckBan) is kept, and once both are in, its
        /// watchers are told both. The guest's rematch (after the owner's) drops the decks and
        /// bans both registered; a guest who leaves drops its own and the room's plays (the room
        /// begins anew); the owner closing the room drops them all.
        /// </summary>
        private void RoomPlayed(Player player, string uri, JsonObject message)
        {
            List<Player> room = RoomOf(player);
            if (room == null || room.Count == 0)
            {
                return;
            }
            string roomId = RoomIdOf(room);
            Dictionary<int, JsonArray> decks = RoomWatchKept(_roomWatchDecks, roomId);
            Dictionary<int, JsonArray> bans = RoomWatchKept(_roomWatchBans, roomId);
            switch (uri)
            {
                case "DeckEntry":
                case "DeckBan":
                    bool isEntry = uri == "DeckEntry";
                    JsonArray sent = message[isEntry ? "deckList" : "banDeckIdxList"] as JsonArray;
                    if (sent == null)
                    {
                        return;
                    }
                    (isEntry ? decks : bans)[player.ViewerId] = (JsonArray)sent.DeepClone();
                    JsonObject both = isEntry ? WatchDeckList(roomId, room) : WatchBans(roomId, room);
                    if (both != null)
                    {
                        RoomPlay(roomId, new JsonObject { ["uri"] = uri, ["vid"] = player.ViewerId, [isEntry ? "deckList" : "banDeckIdxList"] = both });
                    }
                    break;
                case "Leave":
                    decks.Remove(player.ViewerId);
                    bans.Clear();
                    _roomPlays.Remove(roomId);
                    break;
                case "Release":
                case "ForceRelease":
                    _roomWatchDecks.Remove(roomId);
                    _roomWatchBans.Remove(roomId);
                    _roomPlays.Remove(roomId);
                    break;
                default:
                    if (!WATCHED_ROOM_PLAYS.Contains(uri))
                    {
                        return;
                    }
                    JsonObject play = (JsonObject)message.DeepClone();
                    foreach (string key in new[] { "cat", "battleId", "pubSeq", "try" })
                    {
                        play.Remove(key);
                    }
                    play["vid"] = player.ViewerId;
                    WatchPickTurn(play);
                    RoomPlay(roomId, play);
                    if (uri == "Rematch" && room.IndexOf(player) > 0)
                    {
                        decks.Clear();
                        bans.Clear();
                    }
                    break;
            }
        }

        /// <summary>The picks of a take-two draft.</summary>
        private const int TWO_PICK_PICKS = 15;

        /// <summary>
        /// The pick of the draft each pair of candidates a take-two play names is offered for
        /// (its turn, from 1): the one after the pairs already in its deck (none at its class's
        /// choice), the last pick's once the deck is whole (the last candidates stay).
        /// </summary>
        private static void WatchPickTurn(JsonObject play)
        {
            JsonArray candidates = play["candidate_card_list"] as JsonArray;
            if (candidates == null)
            {
                return;
            }
            JsonArray cards = play["deck_info"]?["cardIds"] as JsonArray;
            int turn = System.Math.Min((cards != null ? cards.Count : 0) / 2 + 1, TWO_PICK_PICKS);
            foreach (JsonObject candidate in candidates.OfType<JsonObject>())
            {
                candidate["turn"] = turn;
            }
        }

        /// <summary>The room messages of its players a watcher is told as they are said (the client's ROOM_URI its watch handles).</summary>
        private static readonly HashSet<string> WATCHED_ROOM_PLAYS = new HashSet<string>
        {
            "BeginCreateDeck", "SelectClass", "SelectCardSet", "DeckNotify", "DeckSelect", "DeckConfirm", "TurnSelect", "ChatStamp", "RoomNotify", "Rematch",
        };

        /// <summary>What the players of a room sent that its watchers are told, by the player's viewer id.</summary>
        private static Dictionary<int, JsonArray> RoomWatchKept(Dictionary<string, Dictionary<int, JsonArray>> kept, string roomId)
        {
            Dictionary<int, JsonArray> byPlayer;
            if (!kept.TryGetValue(roomId, out byPlayer))
            {
                byPlayer = new Dictionary<int, JsonArray>();
                kept[roomId] = byPlayer;
            }
            return byPlayer;
        }

        /// <summary>The ban each player of the room sent (the number of the other's deck), under its viewer id, as a watcher reads them; null until both are in.</summary>
        private JsonObject WatchBans(string roomId, List<Player> room)
        {
            Dictionary<int, JsonArray> bans;
            if (room.Count < 2 || !_roomWatchBans.TryGetValue(roomId, out bans) || !room.All(p => bans.ContainsKey(p.ViewerId)))
            {
                return null;
            }
            JsonObject list = new JsonObject();
            foreach (Player player in room)
            {
                list[player.ViewerId.ToString()] = bans[player.ViewerId].DeepClone();
            }
            return list;
        }

        /// <summary>The decks the room's players registered, under each one's viewer id (the owner's first), as a watcher reads them; null until the owner's are in.</summary>
        private JsonObject WatchDeckList(string roomId, List<Player> room)
        {
            Dictionary<int, JsonArray> decks;
            if (!_roomWatchDecks.TryGetValue(roomId, out decks) || !decks.ContainsKey(room[0].ViewerId))
            {
                return null;
            }
            JsonObject list = new JsonObject();
            foreach (Player player in room.Where(p => decks.ContainsKey(p.ViewerId)))
            {
                list[player.ViewerId.ToString()] = decks[player.ViewerId].DeepClone();
            }
            return list;
        }

        /// <summary>The plays of a room since its last battle began (those of an earlier battle dropped).</summary>
        private RoomPlays RoomPlaysOf(string roomId)
        {
            int battles = RoomBattles(roomId).Count(b => b.Started);
            RoomPlays plays;
            if (!_roomPlays.TryGetValue(roomId, out plays) || plays.Battles != battles)
            {
                plays = new RoomPlays { Battles = battles };
                _roomPlays[roomId] = plays;
            }
            return plays;
        }

        /// <summary>A play of the room for its watchers, numbered after the last.</summary>
        private void RoomPlay(string roomId, JsonObject play)
        {
            RoomPlays plays = RoomPlaysOf(roomId);
            play["seq"] = plays.Plays.Count + 1;
            plays.Plays.Add(play);
        }

        /// <summary>A player's state in its room: in the battle, loaded, loading it, ready, or in the room.</summary>
        private int WatchState(int viewerId, Battle battle)
        {
            Player inBattle = battle != null ? battle.Players.FirstOrDefault(p => p.ViewerId == viewerId) : null;
            if (inBattle != null && !WatchedBattleOver(battle))
            {
                return battle.Started ? WATCH_BATTLE : inBattle.Loaded ? WATCH_LOADEND : WATCH_LOAD;
            }
            // told the room is ready, it loads its battle until it is in it
            if (_roomLoading.Contains(viewerId) && inBattle == null)
            {
                return WATCH_LOAD;
            }
            return _roomReady.Any(p => p.ViewerId == viewerId) ? WATCH_READY : WATCH_PREPARATION;
        }

        /// <summary>A room's battles, in the order they began.</summary>
        private List<Battle> RoomBattles(string roomId)
        {
            return _battles.Values.Where(b => b.RoomId == roomId).OrderBy(b => int.TryParse(b.Id, out int id) ? id : 0).ToList();
        }

        /// <summary>A battle of the room is over once one of its players reported its result.</summary>
        private bool WatchedBattleOver(Battle battle)
        {
            ReplayRecord record = WatchedRecord(battle);
            return battle.Started && (record == null || record.WinnerViewerId != 0);
        }

        /// <summary>The record of a battle begun: kept while it is played, then among the replays.</summary>
        private ReplayRecord WatchedRecord(Battle battle)
        {
            ReplayRecord record;
            if (_recording.TryGetValue(battle, out record))
            {
                return record;
            }
            return _replays.FirstOrDefault(r => r.BattleId.ToString() == battle.Id);
        }

        private int[] RoomLeaves(string roomId)
        {
            int[] leaves;
            if (!_roomLeaves.TryGetValue(roomId, out leaves))
            {
                leaves = new int[2];
                _roomLeaves[roomId] = leaves;
            }
            return leaves;
        }

        private string RoomIdOf(List<Player> room)
        {
            return _rooms.Where(r => r.Value == room).Select(r => r.Key).FirstOrDefault() ?? "";
        }

        /// <summary>A player of the room as its watchers are told it (the owner first).</summary>
        private JsonObject WatchUserInfo(Player player, bool isOwner)
        {
            User user = _users.Find(player.ViewerId);
            JsonObject info = new JsonObject();
            info["viewerId"] = player.ViewerId;
            info["userName"] = user != null ? user.Name : "";
            info["country_code"] = "";
            info["rank"] = 1;
            info["battlePoint"] = 0;
            info["emblemId"] = user != null ? user.EmblemId : 0;
            info["degreeId"] = user != null ? user.DegreeId : 0;
            info["honourId"] = 0;
            info["isOfficial"] = 0;
            info["isOwner"] = isOwner ? 1 : 0;
            return info;
        }
    }
}
