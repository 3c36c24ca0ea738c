// Stand-in for the game's node (realtime) server, its rooms (private matches): the owner makes a
// room under its battle id, a guest enters it, and what one says in the room goes to the other (the one who closes or leaves is told it is done);
// once both players are ready, both are told the room is ready (RoomReady) and go to the room's battle.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class NodeBattles
    {
        /// <summary>The category of a room's messages (the client's RealTimeNetworkAgent.EmitCategory.room).</summary>
        private const string ROOM_CATEGORY = "3";
        /// <summary>The answer's resultCode (the client's ReceiveNodeResultCode): done, or no such room to enter.</summary>
        private const int ROOM_SUCCESS = 1;
        private const int ROOM_NOT_FOUND = 5002;

        /// <summary>Each open room's players by its battle id, the owner first.</summary>
        private readonly Dictionary<string, List<Player>> _rooms = new Dictionary<string, List<Player>>();
        /// <summary>A guest who entered a room (made, by its battle id) before its owner's RoomCreate, with its RoomEntry, by the battle id.</summary>
        private readonly Dictionary<string, KeyValuePair<Player, JsonObject>> _roomEarlyGuests = new Dictionary<string, KeyValuePair<Player, JsonObject>>();
        /// <summary>The players of a room who said they are ready (SetupComplete) and have not cancelled it.</summary>
        private readonly HashSet<Player> _roomReady = new HashSet<Player>();
        /// <summary>The decks a player of a room registered (DeckEntry), held until the other has registered its own.</summary>
        private readonly Dictionary<Player, JsonObject> _roomDeckEntries = new Dictionary<Player, JsonObject>();
        /// <summary>The ban a player of a room sent (DeckBan), held until the other has sent its own.</summary>
        private readonly Dictionary<Player, JsonObject> _roomBans = new Dictionary<Player, JsonObject>();

        /// <summary>
        /// A room's message (cat 3): RoomCreate opens the room of the battle id for its owner and
        /// RoomEntry puts a guest in it (one who comes before
        /// the owner is held until the owner's RoomCreate, which seats it and tells the owner), each answered with its resultCode; the owner is told the
        /// guest's profile, numbered as its connection's messages are, which its room reads once set up (GatheringEntry, a gathering tournament's player, does the one or the other:
        /// the first of the match's two opens its room, told of the second as an owner is); Reenter (back from the room's battle) seats the player's new connection
        /// in its room again. Release (the owner closes) and Leave (the guest goes) are passed on
        /// and take the player out (Kick, the owner's, takes the guest out; ForceRelease, a guest's
        /// whose owner is gone, closes the room; each told back to its sender too); DeckEntry (the decks of a rule of several) and DeckBan (the
        /// opponent's deck a player bans) are each held until the other player has sent its own,
        /// then each goes to the other; anything else goes to the
        /// other player of the room. SetupComplete and SetupCancel (a player ready or no longer) go
        /// back to the sender too; when both players of the room are ready, both are sent
        /// RoomReady. False for a message of no room.
        /// </summary>
        private bool HandleRoom(Player player, string uri, JsonObject message, List<KeyValuePair<NodeSession, JsonObject>> sends)
        {
            if (HandleWatch(player, uri, message, sends))
            {
                return true;
            }
            if (Text(message, "cat") != ROOM_CATEGORY)
            {
                return false;
            }
            if (HandleTournament(player.Session, uri, message))
            {
                return true;
            }
            string roomId = Text(message, "battleId");
            if (roomId.Length == 0)
            {
                roomId = player.BattleId;
            }
            List<Player> room = RoomOf(player);
            switch (uri)
            {
                case "RoomCreate":
                    _rooms[roomId] = new List<Player> { player };
                    Queue(player, new JsonObject { ["uri"] = uri, ["resultCode"] = ROOM_SUCCESS }, sends);
                    // a guest who entered before its owner came takes its seat, and the owner is told of it
                    KeyValuePair<Player, JsonObject> early;
                    if (_roomEarlyGuests.TryGetValue(roomId, out early))
                    {
                        _roomEarlyGuests.Remove(roomId);
                        _rooms[roomId].Add(early.Key);
                        TellOwner(player, Profile(early.Key, early.Value), sends);
                    }
                    break;
                case "RoomEntry":
                    List<Player> entered;
                    Matchmaking.Entry roomOwner = _matching.RoomOwner(roomId);
                    if (!_rooms.ContainsKey(roomId) && roomOwner != null && roomOwner.ViewerId != player.ViewerId
                        && (!_roomEarlyGuests.ContainsKey(roomId) || _roomEarlyGuests[roomId].Key.ViewerId == player.ViewerId))
                    {
                        // the room is made but its owner is not on the node yet: the guest waits in it for the owner's RoomCreate
                        _roomEarlyGuests[roomId] = new KeyValuePair<Player, JsonObject>(player, message);
                        Queue(player, new JsonObject { ["uri"] = uri, ["resultCode"] = ROOM_SUCCESS }, sends);
                        break;
                    }
                    if (!_rooms.TryGetValue(roomId, out entered) || entered.Count >= 2 && !entered.Contains(player))
                    {
                        Queue(player, new JsonObject { ["uri"] = uri, ["resultCode"] = ROOM_NOT_FOUND }, sends);
                        break;
                    }
                    if (!entered.Contains(player))
                    {
                        entered.Add(player);
                    }
                    Queue(player, new JsonObject { ["uri"] = uri, ["resultCode"] = ROOM_SUCCESS }, sends);
                    TellOwner(entered[0], Profile(player, message), sends);
                    break;
                case "GatheringEntry":
                    // a gathering tournament's player: its match's room opened by the first of the two, entered by the second (the first told of it)
                    List<Player> seated;
                    if (!_rooms.TryGetValue(roomId, out seated))
                    {
                        _rooms[roomId] = new List<Player> { player };
                        Queue(player, new JsonObject { ["uri"] = uri, ["resultCode"] = ROOM_SUCCESS }, sends);
                        break;
                    }
                    if (seated.Count >= 2 && !seated.Contains(player))
                    {
                        Queue(player, new JsonObject { ["uri"] = uri, ["resultCode"] = ROOM_NOT_FOUND }, sends);
                        break;
                    }
                    if (!seated.Contains(player))
                    {
                        seated.Add(player);
                    }
                    Queue(player, new JsonObject { ["uri"] = uri, ["resultCode"] = ROOM_SUCCESS }, sends);
                    if (seated[0] != player)
                    {
                        TellOwner(seated[0], Profile(player, message), sends);
                    }
                    break;
                case "Reenter":
                    // back from the room's battle on a connection of its own: it takes its place in the room again
                    List<Player> back;
                    int seat = _rooms.TryGetValue(roomId, out back) ? back.FindIndex(p => p.ViewerId == player.ViewerId) : -1;
                    if (seat >= 0)
                    {
                        _roomReady.Remove(back[seat]);
                        back[seat] = player;
                        // it is told the room's wins so far, the owner's and the guest's, before its Reenter is answered
                        if (player.Session != null)
                        {
                            player.Session.Emit("synchronize", NodeCodec.Pack(RoomWins(back)));
                        }
                    }
                    break;
                case "DeckEntry":
                case "DeckBan":
                    // neither sees the other's decks (or ban) before it has sent its own: both are passed on once both are in
                    Dictionary<Player, JsonObject> held = uri == "DeckEntry" ? _roomDeckEntries : _roomBans;
                    Player registered = room != null ? room.FirstOrDefault(p => p != player && held.ContainsKey(p)) : null;
                    if (registered == null)
                    {
                        held[player] = message;
                        break;
                    }
                    Queue(registered, Relayed(message, false), sends);
                    Queue(player, Relayed(held[registered], false), sends);
                    held.Remove(registered);
                    break;
                default:
                    if (uri == "Leave")
                    {
                        // a guest who goes before its owner came is no longer waited for
                        foreach (string id in _roomEarlyGuests.Where(g => g.Value.Key == player).Select(g => g.Key).ToList())
                        {
                            _roomEarlyGuests.Remove(id);
                        }
                    }
                    Player other = room != null ? room.FirstOrDefault(p => p != player) : null;
                    if (other != null)
                    {
                        Queue(other, Relayed(message, false), sends);
                    }
                    // the one who closes, leaves, gets ready or cancels it is told it is done
                    if (uri == "Release" || uri == "Leave" || uri == "SetupComplete" || uri == "SetupCancel" || uri == "Kick" || uri == "ForceRelease")
                    {
                        Queue(player, Relayed(message, true), sends);
                    }
                    if (uri == "SetupComplete" && room != null)
                    {
                        _roomReady.Add(player);
                        if (room.Count == 2 && room.All(p => _roomReady.Contains(p)))
                        {
                            foreach (Player ready in room)
                            {
                                _roomReady.Remove(ready);
                                _roomLoading.Add(ready.ViewerId);
                                Queue(ready, new JsonObject { ["uri"] = "RoomReady", ["cat"] = ROOM_CATEGORY, ["resultCode"] = ROOM_SUCCESS }, sends);
                            }
                        }
                    }
                    else if (uri == "SetupCancel" || uri == "Release" || uri == "Leave")
                    {
                        _roomReady.Remove(player);
                        _roomDeckEntries.Remove(player);
                        _roomBans.Remove(player);
                    }
                    // the owner's kick takes the guest out (it is gone, or told and goes); a force release (its owner gone) closes the room
                    Player leaving = uri == "Kick" ? other : player;
                    if (room != null && leaving != null && (uri == "Release" || uri == "Leave" || uri == "Kick" || uri == "ForceRelease"))
                    {
                        _roomReady.Remove(leaving);
                        _roomDeckEntries.Remove(leaving);
                        _roomBans.Remove(leaving);
                        room.Remove(leaving);
                        if (uri == "Release" || uri == "ForceRelease" || room.Count == 0)
                        {
                            foreach (string id in _rooms.Where(r => r.Value == room).Select(r => r.Key).ToList())
                            {
                                _rooms.Remove(id);
                            }
                        }
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// The battle a room's player joins (InitRoomBattle): the one the other player of the room
        /// opened, else a new one under an id of its own, so that each battle the room plays is one
        /// of its own; null when the battle id names no room.
        /// </summary>
        private Battle RoomBattle(string roomId)
        {
            if (!_rooms.ContainsKey(roomId))
            {
                return null;
            }
            Battle battle = _battles.Values.FirstOrDefault(b => b.RoomId == roomId && !b.Matched);
            if (battle == null)
            {
                battle = new Battle { Id = (_nextBattleId++).ToString(), RoomId = roomId };
                _battles[battle.Id] = battle;
            }
            return battle;
        }

        /// <summary>
        /// The owner told of its guest, the profile numbered (playSeq) after what its connection was
        /// sent: the owner's network agent keeps a numbered message until its room, once set up,
        /// reads it, so a guest who entered before (or just after) the owner's RoomCreate is not lost.
        /// </summary>
        private static void TellOwner(Player owner, JsonObject profile, List<KeyValuePair<NodeSession, JsonObject>> sends)
        {
            owner.Received.Add(profile);
            profile["playSeq"] = owner.Received.Count;
            Queue(owner, profile, sends);
        }

        /// <summary>A room's message as the other player (or, isSelf, the sender) is sent it, done (resultCode).</summary>
        private static JsonObject Relayed(JsonObject message, bool isSelf)
        {
            JsonObject relayed = (JsonObject)message.DeepClone();
            relayed.Remove("pubSeq");
            relayed.Remove("try");
            relayed["resultCode"] = ROOM_SUCCESS;
            relayed["isSelf"] = isSelf ? 1 : 0;
            return relayed;
        }

        /// <summary>The room's wins (Reenter's ownerWin and guestWin): the owner's battles against the guest the room keeps, won and lost.</summary>
        private JsonObject RoomWins(List<Player> room)
        {
            Matchmaking.Entry owner = _matching.Find(room[0].ViewerId);
            List<KeyValuePair<int, bool>> results = null;
            if (owner != null && room.Count > 1)
            {
                owner.RoomResults.TryGetValue(room[1].ViewerId, out results);
            }
            results = results ?? new List<KeyValuePair<int, bool>>();
            return new JsonObject { ["uri"] = "Reenter", ["cat"] = ROOM_CATEGORY, ["ownerWin"] = results.Count(r => r.Value), ["guestWin"] = results.Count(r => !r.Value) };
        }

        private List<Player> RoomOf(Player player)
        {
            return _rooms.Values.FirstOrDefault(r => r.Contains(player));
        }

        /// <summary>The guest who entered, as the owner's room shows it (its RoomEntry with userName).</summary>
        private JsonObject Profile(Player guest, JsonObject entry)
        {
            User user = _users.Find(guest.ViewerId);
            JsonObject profile = new JsonObject();
            profile["uri"] = "RoomEntry";
            profile["userName"] = user != null ? user.Name : "";
            profile["emblemId"] = user != null ? user.EmblemId : 0;
            profile["degreeId"] = user != null ? user.DegreeId : 0;
            profile["honourId"] = 0;
            profile["countryCode"] = "";
            profile["rank"] = 1;
            profile["maxRank"] = 1;
            // the guild's flags are true or false, as the guest sent them
            profile["isGuildMember"] = Text(entry, "isGuildMember") == "true";
            profile["isGuildJoined"] = Text(entry, "isGuildJoined") == "true";
            profile["oppoId"] = guest.ViewerId;
            profile["isOfficial"] = 0;
            profile["isFriend"] = Text(entry, "isFriend") == "1" ? 1 : 0;
            return profile;
        }
    }
}
