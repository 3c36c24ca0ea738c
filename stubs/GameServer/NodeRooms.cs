// Stand-in for the game's node (realtime) server, its rooms (private matches): the owner makes a
// room under its battle id, a guest enters it, and what one says in the room goes to the other (the one who closes or leaves is told it is done).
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

        /// <summary>
        /// A room's message (cat 3): RoomCreate opens the room of the battle id for its owner and
        /// RoomEntry puts a guest in it, each answered with its resultCode; the owner is told the
        /// guest's profile. Release (the owner closes) and Leave (the guest goes) are passed on
        /// and take the player out; anything else goes to the other player of the room. False for
        /// a message of no room.
        /// </summary>
        private bool HandleRoom(Player player, string uri, JsonObject message, List<KeyValuePair<NodeSession, JsonObject>> sends)
        {
            if (Text(message, "cat") != ROOM_CATEGORY)
            {
                return false;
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
                    break;
                case "RoomEntry":
                    List<Player> entered;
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
                    Queue(entered[0], Profile(player, message), sends);
                    break;
                default:
                    Player other = room != null ? room.FirstOrDefault(p => p != player) : null;
                    if (other != null)
                    {
                        Queue(other, Relayed(message, false), sends);
                    }
                    // the one who closes or leaves is told it is done
                    if (uri == "Release" || uri == "Leave")
                    {
                        Queue(player, Relayed(message, true), sends);
                    }
                    if (room != null && (uri == "Release" || uri == "Leave"))
                    {
                        room.Remove(player);
                        if (uri == "Release" || room.Count == 0)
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
