// Stand-in for the game server's watching of an offline fast tournament's battles: a table's battle
// room told to all once made, its watch answered with the tournament's comment (danmaku) room, and
// the comments of the tournament's players and watchers told to all of them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>A room watched by its id (RoomWatchApis').</summary>
        private const string ROOM_WATCH = "open_room/watch_room";

        /// <summary>
        /// A room watched that is a tournament's table battle: its answer also names the
        /// tournament's comment room (watch_room_info: the tournament's id and node; skip true
        /// keeps the watcher's choice to catch up with the battle); a player of the tournament
        /// watching has what the round tells held until it is back on the draw.
        /// </summary>
        private void AddOcWatchApis()
        {
            Func<Request, User, JsonObject> watchRoom;
            if (!_sessionApis.TryGetValue(ROOM_WATCH, out watchRoom))
            {
                return;
            }
            _sessionApis[ROOM_WATCH] = (request, user) =>
            {
                JsonObject answer = watchRoom(request, user);
                JsonObject data = answer["data"] as JsonObject;
                int battleRoom;
                if (data == null || data["result_reason"]?.GetValue<int>() != 0 || !int.TryParse(request.Text("room_id"), out battleRoom))
                {
                    return answer;
                }
                Tournaments all = Tournaments.Of(_server.Users);
                lock (all.Lock)
                {
                    Tournament room = all.Rooms.Values.FirstOrDefault(r => r.State == 2 && r.BattleRooms.ContainsValue(battleRoom));
                    if (room != null)
                    {
                        // a player of it watching: what the round tells is held for it until it is back on the draw
                        if (room.Seats.ContainsKey(user.ViewerId))
                        {
                            room.Watching.Add(user.ViewerId);
                        }
                        data["watch_room_info"] = new JsonObject { ["id"] = room.Id, ["address"] = TournamentAddress(), ["skip"] = true };
                        data["deck_format"] = room.DeckFormat;
                    }
                }
                return answer;
            };
        }
    }

    public sealed partial class NodeBattles
    {
        /// <summary>
        /// A table's battle room made by its left player: kept for the table, and told (deckChange
        /// of the table) to those who may watch it: the players out or waiting (held for one still
        /// in its decided table's battle, or watching one, until it is back on the draw), not those
        /// of a table still to be played. Called under the tournaments' lock.
        /// </summary>
        private void TableBattleMade(Tournament room, int table, string battleId, List<KeyValuePair<NodeSession, JsonObject>> sends)
        {
            int id;
            if (table == 0 || !int.TryParse(battleId, out id))
            {
                return;
            }
            room.BattleRooms[table] = id;
            JsonObject players = new JsonObject();
            foreach (int viewerId in room.Seats.Keys)
            {
                players[viewerId.ToString()] = PlayerInfo(room, viewerId);
            }
            JsonObject tables = new JsonObject { [table.ToString()] = TableInfo(room, table) };
            foreach (KeyValuePair<int, NodeSession> other in room.Sessions)
            {
                int playing = Tournaments.TableOfPlayer(room, other.Key);
                int[] pair;
                bool ofTwo = playing != 0 && room.Pairs.TryGetValue(playing, out pair) && pair[0] != 0 && pair[1] != 0;
                JsonObject told = new JsonObject { ["uri"] = "deckChange", ["playerInfos"] = players.DeepClone(), ["deckInfos"] = tables.DeepClone() };
                if (ofTwo && !room.Winners.ContainsKey(playing))
                {
                    continue;
                }
                if (ofTwo && !room.Back.Contains(other.Key) || room.Watching.Contains(other.Key))
                {
                    List<JsonObject> held;
                    if (!room.Held.TryGetValue(other.Key, out held))
                    {
                        room.Held[other.Key] = held = new List<JsonObject>();
                    }
                    held.Add(told);
                    continue;
                }
                sends.Add(new KeyValuePair<NodeSession, JsonObject>(other.Value, told));
            }
        }

        /// <summary>
        /// A message of a watcher's comment connection (no token): enterRoom makes it one of the
        /// tournament's comment connections; comment is told to all (TournamentComment). Called
        /// under the tournaments' lock.
        /// </summary>
        private static void TournamentDanmaku(Tournament room, int viewerId, NodeSession session, string uri, JsonObject message, List<KeyValuePair<NodeSession, JsonObject>> sends)
        {
            switch (uri)
            {
                case "enterRoom":
                    room.Danmaku[viewerId] = session;
                    break;
                case "comment":
                    if (room.Danmaku.TryGetValue(viewerId, out NodeSession entered) && entered == session)
                    {
                        TournamentComment(room, viewerId, message, sends);
                    }
                    break;
            }
        }

        /// <summary>
        /// A comment (its msg and color) of a player or watcher, numbered from 1, told to all of the
        /// tournament (commentList): to each by its comment connection while it has one open, else
        /// by its tournament connection. Called under the tournaments' lock.
        /// </summary>
        private static void TournamentComment(Tournament room, int viewerId, JsonObject message, List<KeyValuePair<NodeSession, JsonObject>> sends)
        {
            string text = Text(message, "msg");
            int color;
            if (text.Length == 0 || !int.TryParse(Text(message, "color"), out color))
            {
                return;
            }
            room.Comments++;
            JsonObject comment = new JsonObject { ["id"] = room.Comments, ["viewerId"] = viewerId, ["msg"] = text, ["color"] = color };
            foreach (int gone in room.Danmaku.Where(d => d.Value.IsClosed).Select(d => d.Key).ToList())
            {
                room.Danmaku.Remove(gone);
            }
            foreach (KeyValuePair<int, NodeSession> to in room.Danmaku.Concat(room.Sessions.Where(s => !room.Danmaku.ContainsKey(s.Key))))
            {
                sends.Add(new KeyValuePair<NodeSession, JsonObject>(to.Value, new JsonObject { ["uri"] = "comment", ["commentList"] = new JsonArray(comment.DeepClone()) }));
            }
        }
    }
}
