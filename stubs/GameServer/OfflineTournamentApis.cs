// Stand-in for the game server's offline fast tournament: its APIs (a tournament made, a player
// invited to a seat, the invitations a player has, a tournament entered) and its room node (the
// tournament's socket: the room's state, its players and seats, told to each who is in it).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>
    /// One tournament, under its owner's viewer id: its settings as made, its state (the client's
    /// RoomStateType) and the times it began and ends, the seats of the players in it and of those
    /// invited who have not yet come, and the node connection of each who is in it.
    /// </summary>
    public sealed class Tournament
    {
        public int Id;
        public string Name = "";
        public string Passwd = "";
        public string Token = "";
        public int RoomType;
        public int WatchType;
        public int MaxPlayers;
        public int DeckFormat;
        public bool CanComment;
        public int State;
        public long StateTime;
        public long StateEndTime;
        /// <summary>The seat (from 1; two a table, odd on the left) of each player in the room.</summary>
        public readonly Dictionary<int, int> Seats = new Dictionary<int, int>();
        /// <summary>The seat kept for each player invited who has not yet entered.</summary>
        public readonly Dictionary<int, int> Reserved = new Dictionary<int, int>();
        public readonly Dictionary<int, NodeSession> Sessions = new Dictionary<int, NodeSession>();
        /// <summary>The winner of each table of the round that is decided.</summary>
        public readonly Dictionary<int, int> Winners = new Dictionary<int, int>();
        /// <summary>Each player's report of its table's battle (won or not) while the other's is awaited.</summary>
        public readonly Dictionary<int, bool> Reports = new Dictionary<int, bool>();
        /// <summary>The players out of the tournament, in the order they lost.</summary>
        public readonly List<int> Losers = new List<int>();
        /// <summary>The round being played (from 1), and its tables once it began: each table's left and right player (0 for none).</summary>
        public int Round;
        public readonly Dictionary<int, int[]> Pairs = new Dictionary<int, int[]>();
        /// <summary>The rounds decided, each under its number of places (the client's RoundType: 4 for two tables, 2 for the final): its tables' players and winners.</summary>
        public readonly Dictionary<int, Dictionary<int, int[]>> Rounds = new Dictionary<int, Dictionary<int, int[]>>();
        /// <summary>The players of the round being played back on the draw from their table's battle.</summary>
        public readonly HashSet<int> Back = new HashSet<int>();
        /// <summary>What each player still in its table's battle is to be told of the round once it is back.</summary>
        public readonly Dictionary<int, List<JsonObject>> Held = new Dictionary<int, List<JsonObject>>();
        /// <summary>The round over, the next one to begin once all are told its end.</summary>
        public bool NextRoundDue;
        /// <summary>The battle room (its battle id) of each table of the round being played, once its left player made it.</summary>
        public readonly Dictionary<int, int> BattleRooms = new Dictionary<int, int>();
        /// <summary>The comment (danmaku) connection of each watcher of the tournament's battles.</summary>
        public readonly Dictionary<int, NodeSession> Danmaku = new Dictionary<int, NodeSession>();
        /// <summary>The number of the last comment told (a comment of 0 is the game's own).</summary>
        public int Comments;
        /// <summary>The players out watching a table's battle: what the round tells is held for each until it is back on the draw.</summary>
        public readonly HashSet<int> Watching = new HashSet<int>();
    }

    /// <summary>The tournaments of one server (of its user store), the API and the node sharing them.</summary>
    public sealed class Tournaments
    {
        /// <summary>The seconds a tournament waits for its players before it closes (the client's OCFastRoomStateSettingTime).</summary>
        public const int WAIT_SECONDS = 1800;
        /// <summary>The most seconds what a table's players are to be told waits for them back from its battle.</summary>
        public static int ResultToldAfter = 30;
        /// <summary>The seconds a round's battles have.</summary>
        public const int ROUND_SECONDS = 1800;
        /// <summary>The seconds between a round's end (its players told) and the next round's start.</summary>
        public static int RoundBreak = 10;

        private static readonly ConditionalWeakTable<UserStore, Tournaments> _byStore = new ConditionalWeakTable<UserStore, Tournaments>();

        public readonly object Lock = new object();
        public readonly Dictionary<int, Tournament> Rooms = new Dictionary<int, Tournament>();

        public static Tournaments Of(UserStore users)
        {
            return _byStore.GetValue(users, u => new Tournaments());
        }

        /// <summary>A table's number (deck_no) and side (1 left, 2 right) from a seat, and back.</summary>
        public static int TableOf(int seat)
        {
            return (seat + 1) / 2;
        }

        public static int SideOf(int seat)
        {
            return seat % 2 == 1 ? 1 : 2;
        }

        public static int SeatOf(int table, int side)
        {
            return table * 2 - (side == 1 ? 1 : 0);
        }

        /// <summary>The player's number in the bracket (the client's getRoundTypeNo of its table and side).</summary>
        public static int TreeNo(int seat)
        {
            int table = TableOf(seat);
            return SideOf(seat) == 1 ? 2 * table - 2 + table % 2 : 2 * table + table % 2;
        }

        /// <summary>The player of a table's side (1 left, 2 right) in the round being played: once it began, as paired; before, as seated (or invited).</summary>
        public static int PlayerAt(Tournament room, int table, int side)
        {
            int[] pair;
            if (room.Pairs.Count > 0)
            {
                return room.Pairs.TryGetValue(table, out pair) ? pair[side - 1] : 0;
            }
            int seat = SeatOf(table, side);
            foreach (KeyValuePair<int, int> held in room.Seats.Concat(room.Reserved))
            {
                if (held.Value == seat)
                {
                    return held.Key;
                }
            }
            return 0;
        }

        /// <summary>The tables of the round being played (or of the seats before it began).</summary>
        public static List<int> TablesOf(Tournament room)
        {
            if (room.Pairs.Count > 0)
            {
                return room.Pairs.Keys.OrderBy(t => t).ToList();
            }
            return room.Seats.Values.Concat(room.Reserved.Values).Select(TableOf).Distinct().OrderBy(t => t).ToList();
        }

        /// <summary>The player's table in the round being played, or 0.</summary>
        public static int TableOfPlayer(Tournament room, int viewerId)
        {
            foreach (int table in TablesOf(room))
            {
                if (PlayerAt(room, table, 1) == viewerId || PlayerAt(room, table, 2) == viewerId)
                {
                    return table;
                }
            }
            return 0;
        }

        /// <summary>The client's RoundType of a round of that many tables: the places of its bracket's column (2, 4, 8).</summary>
        public static int RoundPlaces(int tables)
        {
            int places = 2;
            while (places / 2 < tables)
            {
                places *= 2;
            }
            return places;
        }

        /// <summary>
        /// A round begins: its tables paired (the first from the seats; a later one from the last
        /// round's winners, as the client's bracket joins them: the final the winners of tables 1
        /// and 2, an earlier round table i the winners of the tables numbered as the players i-1
        /// and i-2 of the bracket), a table of one player won by it at once; the last round's
        /// reports cleared.
        /// </summary>
        public static void BeginRound(Tournament room)
        {
            Dictionary<int, int[]> next = new Dictionary<int, int[]>();
            if (room.Round == 0)
            {
                foreach (int table in TablesOf(room))
                {
                    next[table] = new[] { PlayerAt(room, table, 1), PlayerAt(room, table, 2) };
                }
            }
            else
            {
                int count = (room.Pairs.Count + 1) / 2;
                for (int table = 1; table <= count; table++)
                {
                    int left = count == 1 ? 1 : TreeNo(SeatOf(table, 1));
                    int right = count == 1 ? 2 : TreeNo(SeatOf(table, 2));
                    int winner;
                    next[table] = new[] { room.Winners.TryGetValue(left, out winner) ? winner : 0, room.Winners.TryGetValue(right, out winner) ? winner : 0 };
                }
            }
            room.Round++;
            room.Pairs.Clear();
            room.Winners.Clear();
            room.Reports.Clear();
            room.Back.Clear();
            room.Held.Clear();
            room.BattleRooms.Clear();
            room.NextRoundDue = false;
            foreach (KeyValuePair<int, int[]> table in next.Where(t => t.Value[0] != 0 || t.Value[1] != 0))
            {
                room.Pairs[table.Key] = table.Value;
                if (table.Value[0] == 0 || table.Value[1] == 0)
                {
                    room.Winners[table.Key] = table.Value[0] + table.Value[1];
                }
            }
        }

        /// <summary>
        /// The rounds decided as the client's bracket reads them (roundResult): under each round's
        /// places, each table under its players' bracket numbers ("left-right") with its winner.
        /// </summary>
        public static JsonObject RoundResults(Tournament room)
        {
            JsonObject rounds = new JsonObject();
            foreach (KeyValuePair<int, Dictionary<int, int[]>> round in room.Rounds)
            {
                JsonObject tables = new JsonObject();
                foreach (KeyValuePair<int, int[]> table in round.Value)
                {
                    tables[TreeNo(SeatOf(table.Key, 1)) + "-" + TreeNo(SeatOf(table.Key, 2))] = new JsonObject { ["winner"] = table.Value[2] };
                }
                rounds[round.Key.ToString()] = tables;
            }
            return rounds;
        }

        /// <summary>The players of the rounds decided by their bracket numbers (playerNOs): under each round's places, each number's player.</summary>
        public static JsonObject RoundPlayerNos(Tournament room)
        {
            JsonObject rounds = new JsonObject();
            foreach (KeyValuePair<int, Dictionary<int, int[]>> round in room.Rounds)
            {
                JsonObject numbers = new JsonObject();
                foreach (KeyValuePair<int, int[]> table in round.Value)
                {
                    numbers[TreeNo(SeatOf(table.Key, 1)).ToString()] = table.Value[0];
                    numbers[TreeNo(SeatOf(table.Key, 2)).ToString()] = table.Value[1];
                }
                rounds[round.Key.ToString()] = numbers;
            }
            return rounds;
        }

        /// <summary>The first seat no one holds or is invited to, or 0 when the room is full.</summary>
        public static int FreeSeat(Tournament room)
        {
            for (int seat = 1; seat <= room.MaxPlayers; seat++)
            {
                if (!room.Seats.ContainsValue(seat) && !room.Reserved.ContainsValue(seat))
                {
                    return seat;
                }
            }
            return 0;
        }
    }

    public sealed partial class Apis
    {
        /// <summary>The tournament's result codes: no such tournament to enter, its code wrong, or its seats all taken.</summary>
        private const int TOURNAMENT_NOT_FOUND = 301;
        private const int TOURNAMENT_WRONG_PASSWD = 302;
        private const int TOURNAMENT_FULL = 305;

        private void AddOfflineTournamentApis()
        {
            _sessionApis["oc_fast_competition_create_room"] = CreateTournament;
            _sessionApis["oc_fast_competition_invite"] = InviteToTournament;
            _sessionApis["oc_fast_competition_invite_list"] = TournamentInvites;
            _sessionApis["oc_fast_competition_enter_room"] = EnterTournament;
            _sessionApis["oc_fast_competition_room_list"] = TournamentList;
            _sessionApis["oc_fast_competition_room_info"] = TournamentDetail;
            // the draw asks the friend info as it opens: a player back from its table's battle
            Func<Request, User, JsonObject> friendInfo;
            if (_sessionApis.TryGetValue(FRIEND_INFO, out friendInfo))
            {
                _sessionApis[FRIEND_INFO] = (request, user) =>
                {
                    _server.Battles.TournamentPlayerBack(user.ViewerId);
                    return friendInfo(request, user);
                };
            }
            // a table's battle is a room's battle: its finish decides the table
            Func<Request, User, JsonObject> roomFinish;
            if (_sessionApis.TryGetValue(ROOM_BATTLE_FINISH, out roomFinish))
            {
                _sessionApis[ROOM_BATTLE_FINISH] = (request, user) =>
                {
                    JsonObject answer = roomFinish(request, user);
                    _server.Battles.TournamentBattleFinished(user.ViewerId, request.Int("battle_result") == 1 && request.Int("is_retire") == 0);
                    return answer;
                };
            }
        }

        /// <summary>The friend info (the draw's, as it opens).</summary>
        private const string FRIEND_INFO = "friend/info";

        /// <summary>The finish of a room's battle (BattleFinish's).</summary>
        private const string ROOM_BATTLE_FINISH = "open_room_battle/finish";

        /// <summary>The tournament's node: this server's socket.</summary>
        private string TournamentAddress()
        {
            return "http://" + _server.HostAndPort + NodeEndpoint.Path;
        }

        /// <summary>
        /// A tournament made by the user, under its viewer id, with the settings asked (room_type,
        /// watch_type, can_comment, max_player_num, name, passwd, deck_format), the user in its
        /// first seat; waiting for its players. Its id, node and token.
        /// </summary>
        private JsonObject CreateTournament(Request request, User user)
        {
            Tournaments all = Tournaments.Of(_server.Users);
            Tournament room = new Tournament();
            room.Id = user.ViewerId;
            room.Name = request.Text("name");
            room.Passwd = request.Text("passwd");
            room.RoomType = request.Int("room_type");
            room.WatchType = request.Int("watch_type");
            room.MaxPlayers = Math.Max(2, request.Int("max_player_num"));
            room.DeckFormat = request.Int("deck_format");
            room.CanComment = request.Text("can_comment").ToLowerInvariant() == "true" || request.Text("can_comment") == "1";
            room.Token = Guid.NewGuid().ToString("N");
            room.StateTime = Now();
            room.StateEndTime = room.StateTime + Tournaments.WAIT_SECONDS;
            room.Seats[user.ViewerId] = 1;
            lock (all.Lock)
            {
                all.Rooms[room.Id] = room;
            }
            JsonObject data = new JsonObject();
            data["room_id"] = room.Id;
            data["address"] = TournamentAddress();
            data["token"] = room.Token;
            return Result(OK, user, data);
        }

        /// <summary>
        /// The owner invites a player (invite_viewer_id) to a seat (deck_no, deck_side) of its
        /// tournament: the seat is kept for that player until it enters.
        /// </summary>
        private JsonObject InviteToTournament(Request request, User user)
        {
            Tournaments all = Tournaments.Of(_server.Users);
            int invited = request.Int("invite_viewer_id");
            int seat = Tournaments.SeatOf(request.Int("deck_no"), request.Int("deck_side"));
            lock (all.Lock)
            {
                Tournament room;
                if (!all.Rooms.TryGetValue(user.ViewerId, out room) || room.State != 0 || _server.Users.Find(invited) == null)
                {
                    return Result(TOURNAMENT_NOT_FOUND, user, null);
                }
                if (seat < 1 || seat > room.MaxPlayers || room.Seats.ContainsValue(seat) || room.Reserved.ContainsValue(seat))
                {
                    seat = Tournaments.FreeSeat(room);
                }
                if (seat == 0)
                {
                    return Result(TOURNAMENT_FULL, user, null);
                }
                if (!room.Seats.ContainsKey(invited))
                {
                    room.Reserved[invited] = seat;
                }
            }
            return Result(OK, user, null);
        }

        /// <summary>The tournaments waiting for their players that invited the user, under their ids: each one's name, deck format and owner.</summary>
        private JsonObject TournamentInvites(Request request, User user)
        {
            Tournaments all = Tournaments.Of(_server.Users);
            JsonObject list = new JsonObject();
            lock (all.Lock)
            {
                foreach (Tournament room in all.Rooms.Values.Where(r => r.State == 0 && r.Reserved.ContainsKey(user.ViewerId)))
                {
                    User owner = _server.Users.Find(room.Id);
                    JsonObject own = new JsonObject();
                    own["viewer_id"] = room.Id;
                    own["name"] = owner != null ? owner.Name : "";
                    own["emblem_id"] = owner != null ? owner.EmblemId : 1;
                    own["degree_id"] = owner != null ? owner.DegreeId : 1;
                    own["battle_point"] = 0;
                    own["rank"] = 1;
                    own["state"] = 0;
                    own["is_online"] = room.Sessions.ContainsKey(room.Id);
                    own["master_point"] = 0;
                    JsonObject invite = new JsonObject();
                    invite["room_name"] = room.Name;
                    invite["deck_format"] = room.DeckFormat;
                    invite["own_info"] = own;
                    list[room.Id.ToString()] = invite;
                }
            }
            return Result(OK, user, new JsonObject { ["invite_list"] = list });
        }

        /// <summary>
        /// The user enters a tournament waiting for its players (room_id): into the seat kept for it
        /// when invited, else (its code, passwd, right) into the first free one. Its id, node, token
        /// and state.
        /// </summary>
        private JsonObject EnterTournament(Request request, User user)
        {
            Tournaments all = Tournaments.Of(_server.Users);
            JsonObject data = new JsonObject();
            lock (all.Lock)
            {
                Tournament room;
                if (!all.Rooms.TryGetValue(request.Int("room_id"), out room) || room.State != 0 && !room.Seats.ContainsKey(user.ViewerId))
                {
                    return Result(TOURNAMENT_NOT_FOUND, user, null);
                }
                if (!room.Seats.ContainsKey(user.ViewerId) && !room.Reserved.ContainsKey(user.ViewerId))
                {
                    if (room.Passwd.Length > 0 && request.Text("passwd") != room.Passwd)
                    {
                        return Result(TOURNAMENT_WRONG_PASSWD, user, null);
                    }
                    int seat = Tournaments.FreeSeat(room);
                    if (seat == 0)
                    {
                        return Result(TOURNAMENT_FULL, user, null);
                    }
                    room.Reserved[user.ViewerId] = seat;
                }
                data["room_id"] = room.Id;
                data["address"] = TournamentAddress();
                data["token"] = room.Token;
                data["state"] = room.State;
            }
            return Result(OK, user, data);
        }
    }

    public sealed partial class Apis
    {
        /// <summary>
        /// The tournaments not yet over, waiting for their players or fighting (the public list the
        /// watch page shows), under their ids: each one's settings, state, players and the user's
        /// friends among them, and its owner; the page asked for (last_page) given back.
        /// </summary>
        private JsonObject TournamentList(Request request, User user)
        {
            Tournaments all = Tournaments.Of(_server.Users);
            JsonObject list = new JsonObject();
            lock (all.Lock)
            {
                foreach (Tournament room in all.Rooms.Values.Where(r => r.State != 4).OrderBy(r => r.StateTime))
                {
                    JsonObject item = TournamentSettings(room);
                    item["click_time"] = room.Seats.Count;
                    item["friend_num"] = room.Seats.Keys.Count(id => user.Friends.Contains(id));
                    item["is_offcial"] = false;
                    item["can_popular"] = false;
                    item["owner_info"] = TournamentPlayer(room, room.Id);
                    list[room.Id.ToString()] = item;
                }
            }
            JsonObject data = new JsonObject();
            data["room_list"] = list;
            data["page"] = request.Int("last_page");
            return Result(OK, user, data);
        }

        /// <summary>
        /// One tournament (room_id) as its detail reads it: its settings and state, its players and
        /// those invited, the round's tables and the rounds decided. A tournament no longer kept
        /// is not found.
        /// </summary>
        private JsonObject TournamentDetail(Request request, User user)
        {
            Tournaments all = Tournaments.Of(_server.Users);
            JsonObject info;
            lock (all.Lock)
            {
                Tournament room;
                if (!all.Rooms.TryGetValue(request.Int("room_id"), out room))
                {
                    return Result(TOURNAMENT_NOT_FOUND, user, null);
                }
                info = TournamentSettings(room);
                info["owner_id"] = room.Id;
                info["state_time"] = room.StateTime;
                info["state_end_time"] = room.StateEndTime;
                info["skin_id"] = 1;
                JsonObject players = new JsonObject();
                foreach (int id in room.Seats.Keys)
                {
                    players[id.ToString()] = TournamentPlayer(room, id);
                }
                info["players"] = players;
                JsonObject reserved = new JsonObject();
                foreach (int id in room.Reserved.Keys)
                {
                    reserved[id.ToString()] = TournamentPlayer(room, id);
                }
                info["reserve_players"] = reserved;
                JsonObject tables = new JsonObject();
                foreach (int table in Tournaments.TablesOf(room))
                {
                    int winner;
                    tables[table.ToString()] = new JsonObject
                    {
                        ["player1"] = Tournaments.PlayerAt(room, table, 1),
                        ["player2"] = Tournaments.PlayerAt(room, table, 2),
                        ["winner"] = room.Winners.TryGetValue(table, out winner) ? winner : 0,
                        ["battle_room_id"] = room.BattleRooms.TryGetValue(table, out int battleRoom) ? battleRoom : 0,
                    };
                }
                info["current_encounter"] = tables;
                info["round_result"] = Tournaments.RoundResults(room);
                info["player_nos"] = Tournaments.RoundPlayerNos(room);
            }
            return Result(OK, user, new JsonObject { ["room_info"] = info });
        }

        /// <summary>A tournament's settings and state as its list and detail read them.</summary>
        private static JsonObject TournamentSettings(Tournament room)
        {
            JsonObject info = new JsonObject();
            info["id"] = room.Id;
            info["name"] = room.Name;
            info["room_type"] = room.RoomType;
            info["watch_type"] = room.WatchType;
            info["deck_format"] = room.DeckFormat;
            info["can_comment"] = room.CanComment;
            info["max_player_num"] = room.MaxPlayers;
            info["state"] = room.State;
            info["has_passwd"] = room.Passwd.Length > 0 ? 1 : 0;
            return info;
        }

        /// <summary>A player of a tournament (seated or invited) as the list's owner and the detail's players read it.</summary>
        private JsonObject TournamentPlayer(Tournament room, int viewerId)
        {
            User player = _server.Users.Find(viewerId);
            int seat;
            if (!room.Seats.TryGetValue(viewerId, out seat))
            {
                room.Reserved.TryGetValue(viewerId, out seat);
            }
            JsonObject info = new JsonObject();
            info["viewer_id"] = viewerId;
            info["name"] = player != null ? player.Name : "";
            info["emblem_id"] = player != null ? player.EmblemId : 1;
            info["degree_id"] = player != null ? player.DegreeId : 1;
            info["battle_point"] = 0;
            info["rank"] = 1;
            // the owner's state as the list reads it (1 a player of the room), a player's as the detail's
            info["state"] = 1;
            info["is_online"] = room.Sessions.ContainsKey(viewerId) ? 1 : 0;
            info["ranking"] = 0;
            info["master_point"] = 0;
            info["skin_id"] = 1;
            info["no"] = seat > 0 ? Tournaments.TreeNo(seat) : 0;
            return info;
        }
    }

    public sealed partial class NodeBattles
    {
        /// <summary>The tournament socket's messages (the client's OCFastCompetitionManager NOTIFY_TO_URI).</summary>
        private static readonly HashSet<string> TournamentUris = new HashSet<string>
        {
            "createRoom", "enterRoom", "comeback", "retire", "kick", "setDeck", "reserve", "randomDeck", "startFight", "comment", "enterBattleRoom",
        };

        /// <summary>
        /// A message of a tournament's socket (its viewerID, roomID and token): createRoom and
        /// comeback are answered with the room (roomInfo); enterRoom seats the player in the seat
        /// kept for it, answers it the room and tells the others (playerEnter); reserve (a player
        /// invited) tells all (reserve); startFight begins the first round (stateChage, the
        /// tables: deckChange, and each table's left player told to make its battle:
        /// createBattleRoom); enterBattleRoom (that battle made) tells the table's other player to
        /// enter it; retire takes the player out (the owner's before the start closes the room:
        /// roomClose to the others; else playerLeave). False for a message of no
        /// tournament.
        /// </summary>
        private bool HandleTournament(NodeSession session, string uri, JsonObject message)
        {
            if (!TournamentUris.Contains(uri))
            {
                return false;
            }
            Tournaments all = Tournaments.Of(_users);
            int viewerId;
            int roomId;
            int.TryParse(Text(message, "viewerID"), out viewerId);
            int.TryParse(Text(message, "roomID"), out roomId);
            List<KeyValuePair<NodeSession, JsonObject>> sends = new List<KeyValuePair<NodeSession, JsonObject>>();
            lock (all.Lock)
            {
                Tournament room;
                // the comment (danmaku) connection of a watcher has no token
                bool danmaku = Text(message, "token").Length == 0 && session != null;
                if (!all.Rooms.TryGetValue(roomId, out room) || !danmaku && Text(message, "token") != room.Token)
                {
                    return true;
                }
                if (danmaku)
                {
                    TournamentDanmaku(room, viewerId, session, uri, message, sends);
                }
                switch (danmaku ? "" : uri)
                {
                    case "createRoom":
                    case "comeback":
                    case "enterRoom":
                        int reserved;
                        if (room.Reserved.TryGetValue(viewerId, out reserved))
                        {
                            room.Reserved.Remove(viewerId);
                            room.Seats[viewerId] = reserved;
                        }
                        if (!room.Seats.ContainsKey(viewerId) || session == null)
                        {
                            return true;
                        }
                        room.Sessions[viewerId] = session;
                        sends.Add(new KeyValuePair<NodeSession, JsonObject>(session, new JsonObject { ["uri"] = "roomInfo", ["roomInfo"] = RoomInfo(room) }));
                        if (uri == "enterRoom" && reserved > 0)
                        {
                            TellOthers(room, viewerId, new JsonObject { ["uri"] = "playerEnter", ["playerInfo"] = PlayerInfo(room, viewerId), ["deckInfo"] = TableInfo(room, Tournaments.TableOf(reserved)) }, sends);
                        }
                        break;
                    case "reserve":
                        int invited;
                        int.TryParse(Text(message, "reserveViewerID"), out invited);
                        int seat;
                        if (viewerId == room.Id && room.Reserved.TryGetValue(invited, out seat))
                        {
                            TellOthers(room, 0, new JsonObject { ["uri"] = "reserve", ["playerInfo"] = PlayerInfo(room, invited), ["deckInfo"] = TableInfo(room, Tournaments.TableOf(seat)) }, sends);
                        }
                        break;
                    case "startFight":
                        // the owner starts it: the first round's tables fight (each table of two its battle made by its left player)
                        if (viewerId != room.Id || room.State != 0)
                        {
                            break;
                        }
                        room.Reserved.Clear();
                        StartRound(room, sends);
                        break;
                    case "enterBattleRoom":
                        // the table's battle made (its room, as the room's maker has it) or entered: the other player of the table is told to enter it
                        int mySeat;
                        Matchmaking.Entry made = _matching.Find(viewerId);
                        if (room.State != 2 || !room.Seats.TryGetValue(viewerId, out mySeat) || made == null || !made.IsOwner || made.Queue != "room")
                        {
                            break;
                        }
                        int myTable = Tournaments.TableOfPlayer(room, viewerId);
                        int other = Tournaments.PlayerAt(room, myTable, 1) == viewerId ? Tournaments.PlayerAt(room, myTable, 2) : Tournaments.PlayerAt(room, myTable, 1);
                        NodeSession otherSession;
                        if (other != 0 && room.Sessions.TryGetValue(other, out otherSession))
                        {
                            TellToEnter(otherSession, made.BattleId, sends);
                        }
                        TableBattleMade(room, myTable, made.BattleId, sends);
                        break;
                    case "comment":
                        TournamentComment(room, viewerId, message, sends);
                        break;
                    case "retire":
                        int left;
                        if (!room.Seats.TryGetValue(viewerId, out left))
                        {
                            break;
                        }
                        if (viewerId == room.Id && room.State == 0)
                        {
                            TellOthers(room, viewerId, new JsonObject { ["uri"] = "roomClose", ["reason"] = 1 }, sends);
                            all.Rooms.Remove(room.Id);
                            break;
                        }
                        // before the start the seat is given up; after it, the player keeps its place, gone from the room
                        room.Sessions.Remove(viewerId);
                        JsonObject leaver = PlayerInfo(room, viewerId);
                        if (room.State == 0)
                        {
                            room.Seats.Remove(viewerId);
                        }
                        TellRound(room, new JsonObject { ["uri"] = "playerLeave", ["playerInfo"] = leaver, ["deckInfo"] = TableInfo(room, Tournaments.TableOf(left)) }, sends);
                        room.Held.Remove(viewerId);
                        NextRoundWhenTold(room);
                        if (room.State != 0 && room.Sessions.Count == 0)
                        {
                            all.Rooms.Remove(room.Id);
                        }
                        break;
                }
            }
            foreach (KeyValuePair<NodeSession, JsonObject> send in sends)
            {
                send.Key.Emit("msg", NodeCodec.Pack(send.Value));
            }
            return true;
        }

        /// <summary>
        /// The tournament's next round begins (the first at its start): its tables paired, all told
        /// (stateChage to fighting, the tables: deckChange), each table of two its battle made by
        /// its left player (createBattleRoom).
        /// </summary>
        private void StartRound(Tournament room, List<KeyValuePair<NodeSession, JsonObject>> sends)
        {
            Tournaments.BeginRound(room);
            room.State = 2;
            room.StateTime = Apis.Now();
            room.StateEndTime = room.StateTime + Tournaments.ROUND_SECONDS;
            TellOthers(room, 0, new JsonObject { ["uri"] = "stateChage", ["state"] = room.State, ["stateTime"] = room.StateTime, ["stateEndTime"] = room.StateEndTime }, sends);
            JsonObject players = new JsonObject();
            foreach (int id in room.Seats.Keys)
            {
                players[id.ToString()] = PlayerInfo(room, id);
            }
            JsonObject tables = new JsonObject();
            foreach (int table in Tournaments.TablesOf(room))
            {
                tables[table.ToString()] = TableInfo(room, table);
            }
            TellOthers(room, 0, new JsonObject { ["uri"] = "deckChange", ["playerInfos"] = players, ["deckInfos"] = tables }, sends);
            foreach (int table in Tournaments.TablesOf(room).Where(t => !room.Winners.ContainsKey(t)))
            {
                NodeSession maker;
                if (room.Sessions.TryGetValue(Tournaments.PlayerAt(room, table, 1), out maker))
                {
                    sends.Add(new KeyValuePair<NodeSession, JsonObject>(maker, new JsonObject { ["uri"] = "createBattleRoom" }));
                }
            }
        }

        /// <summary>The milliseconds between two looks whether a table's battle room is open yet, and the looks before it is told all the same.</summary>
        private const int ROOM_OPEN_LOOK_MS = 250;
        private const int ROOM_OPEN_LOOKS = 40;

        /// <summary>
        /// A table's other player told to enter its battle room (enterBattleRoom), once the room is
        /// open on this node: its maker's RoomCreate comes by the battle's socket, which may be
        /// later than its enterBattleRoom by the tournament's; called under the node's lock.
        /// </summary>
        private void TellToEnter(NodeSession other, string battleId, List<KeyValuePair<NodeSession, JsonObject>> sends, int looks = 0)
        {
            JsonObject enter = new JsonObject { ["uri"] = "enterBattleRoom", ["battleRoomID"] = int.Parse(battleId) };
            if (_rooms.ContainsKey(battleId) || looks >= ROOM_OPEN_LOOKS)
            {
                sends.Add(new KeyValuePair<NodeSession, JsonObject>(other, enter));
                return;
            }
            System.Threading.Tasks.Task.Delay(ROOM_OPEN_LOOK_MS).ContinueWith(_ =>
            {
                List<KeyValuePair<NodeSession, JsonObject>> later = new List<KeyValuePair<NodeSession, JsonObject>>();
                lock (_lock)
                {
                    TellToEnter(other, battleId, later, looks + 1);
                }
                foreach (KeyValuePair<NodeSession, JsonObject> send in later)
                {
                    send.Key.Emit("msg", NodeCodec.Pack(send.Value));
                }
            });
        }

        private static void TellOthers(Tournament room, int viewerId, JsonObject message, List<KeyValuePair<NodeSession, JsonObject>> sends)
        {
            foreach (KeyValuePair<int, NodeSession> other in room.Sessions.Where(s => s.Key != viewerId))
            {
                sends.Add(new KeyValuePair<NodeSession, JsonObject>(other.Value, message));
            }
        }

        /// <summary>
        /// A table's battle finished (reported by each of its players, won or not): once both
        /// reported, the last report decides its winner, told to all (deckChange). When the
        /// round's tables are all decided and one player is left, the tournament is over
        /// (stateChage to its end, and finish with the players' rankings); with more left, the
        /// round is over, the next one begins once all are told. A player still in its table's
        /// battle is told once it is back on the draw (TournamentPlayerBack), or at the latest
        /// ResultToldAfter seconds after its table is decided; a player out watching a battle,
        /// then (back on the draw by then, the watched battle over).
        /// </summary>
        public void TournamentBattleFinished(int viewerId, bool isWin)
        {
            Tournaments all = Tournaments.Of(_users);
            List<KeyValuePair<NodeSession, JsonObject>> sends = new List<KeyValuePair<NodeSession, JsonObject>>();
            lock (all.Lock)
            {
                Tournament room = all.Rooms.Values.FirstOrDefault(r => r.State == 2 && Tournaments.TableOfPlayer(r, viewerId) != 0);
                int table = room != null ? Tournaments.TableOfPlayer(room, viewerId) : 0;
                if (room == null || room.Winners.ContainsKey(table))
                {
                    return;
                }
                int other = Tournaments.PlayerAt(room, table, 1) == viewerId ? Tournaments.PlayerAt(room, table, 2) : Tournaments.PlayerAt(room, table, 1);
                // the table is decided once both its players reported (each still sees its battle's result until then)
                bool won;
                if (other != 0 && !room.Reports.TryGetValue(other, out won))
                {
                    room.Reports[viewerId] = isWin;
                    return;
                }
                int winner = isWin || other == 0 ? viewerId : other;
                room.Winners[table] = winner;
                room.Losers.Add(winner == viewerId ? other : viewerId);
                JsonObject players = new JsonObject();
                foreach (int id in room.Seats.Keys)
                {
                    players[id.ToString()] = PlayerInfo(room, id);
                }
                JsonObject tables = new JsonObject();
                tables[table.ToString()] = TableInfo(room, table);
                TellRound(room, new JsonObject { ["uri"] = "deckChange", ["playerInfos"] = players, ["deckInfos"] = tables }, sends);
                List<int> playing = Tournaments.TablesOf(room);
                if (playing.All(t => room.Winners.ContainsKey(t)))
                {
                    // the round kept under its places, its tables' players and winners
                    room.Rounds[Tournaments.RoundPlaces(playing.Count)] = playing.ToDictionary(t => t, t => new[] { Tournaments.PlayerAt(room, t, 1), Tournaments.PlayerAt(room, t, 2), room.Winners[t] });
                    room.State = room.Seats.Count - room.Losers.Count <= 1 ? 4 : 3;
                    room.StateTime = Apis.Now();
                    room.StateEndTime = room.State == 3 ? room.StateTime + Tournaments.RoundBreak : room.StateTime;
                    TellRound(room, new JsonObject { ["uri"] = "stateChage", ["state"] = room.State, ["stateTime"] = room.StateTime, ["stateEndTime"] = room.StateEndTime }, sends);
                    if (room.State == 4)
                    {
                        JsonObject ranked = new JsonObject();
                        foreach (int id in room.Seats.Keys)
                        {
                            ranked[id.ToString()] = PlayerInfo(room, id);
                        }
                        TellRound(room, new JsonObject { ["uri"] = "finish", ["playerInfos"] = ranked }, sends);
                    }
                    room.NextRoundDue = room.State == 3;
                }
                // the table's players told all the same once the wait for them is over
                Tournament decided = room;
                int round = room.Round;
                int[] pair = { viewerId, other };
                System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(Tournaments.ResultToldAfter)).ContinueWith(_ =>
                {
                    List<KeyValuePair<NodeSession, JsonObject>> late = new List<KeyValuePair<NodeSession, JsonObject>>();
                    lock (all.Lock)
                    {
                        if (decided.Round == round)
                        {
                            foreach (int id in pair.Where(p => p != 0).Concat(decided.Watching.ToList()))
                            {
                                decided.Watching.Remove(id);
                                PlayerBack(decided, id, late);
                            }
                        }
                    }
                    Emit(late);
                });
                foreach (int id in pair.Where(p => p != 0 && !room.Sessions.ContainsKey(p)))
                {
                    PlayerBack(room, id, sends);
                }
                NextRoundWhenTold(room);
            }
            Emit(sends);
        }

        /// <summary>
        /// A player who asked the friend info (as the draw does when it opens): once its table's
        /// battle is reported, it is back on the draw, told what was held for it.
        /// </summary>
        public void TournamentPlayerBack(int viewerId)
        {
            Tournaments all = Tournaments.Of(_users);
            List<KeyValuePair<NodeSession, JsonObject>> sends = new List<KeyValuePair<NodeSession, JsonObject>>();
            lock (all.Lock)
            {
                Tournament room = all.Rooms.Values.FirstOrDefault(r => r.State >= 2 && r.Seats.ContainsKey(viewerId) && Tournaments.TableOfPlayer(r, viewerId) != 0);
                int table = room != null ? Tournaments.TableOfPlayer(room, viewerId) : 0;
                if (room == null || !room.Reports.ContainsKey(viewerId) && !room.Winners.ContainsKey(table))
                {
                    return;
                }
                PlayerBack(room, viewerId, sends);
            }
            Emit(sends);
        }

        /// <summary>A player back on the draw: told what was held for it; the next round begun once all are told. Called under the tournaments' lock.</summary>
        private void PlayerBack(Tournament room, int viewerId, List<KeyValuePair<NodeSession, JsonObject>> sends)
        {
            room.Back.Add(viewerId);
            List<JsonObject> held;
            NodeSession session;
            if (room.Held.TryGetValue(viewerId, out held))
            {
                room.Held.Remove(viewerId);
                if (room.Sessions.TryGetValue(viewerId, out session))
                {
                    sends.AddRange(held.Select(m => new KeyValuePair<NodeSession, JsonObject>(session, m)));
                }
            }
            NextRoundWhenTold(room);
        }

        /// <summary>
        /// A message of the round to all in the room: held for each player still in its
        /// table's battle (of two players, not yet back on the draw, whose draw is hidden by the
        /// battle until then), and for each player out watching a table's battle.
        /// </summary>
        private static void TellRound(Tournament room, JsonObject message, List<KeyValuePair<NodeSession, JsonObject>> sends)
        {
            foreach (KeyValuePair<int, NodeSession> player in room.Sessions)
            {
                int table = Tournaments.TableOfPlayer(room, player.Key);
                int[] pair;
                if (table != 0 && room.Pairs.TryGetValue(table, out pair) && pair[0] != 0 && pair[1] != 0 && !room.Back.Contains(player.Key) || room.Watching.Contains(player.Key))
                {
                    List<JsonObject> held;
                    if (!room.Held.TryGetValue(player.Key, out held))
                    {
                        room.Held[player.Key] = held = new List<JsonObject>();
                    }
                    held.Add(message);
                    continue;
                }
                sends.Add(new KeyValuePair<NodeSession, JsonObject>(player.Value, message));
            }
        }

        /// <summary>The round over and all told its end: the next round once the break is over. Called under the tournaments' lock.</summary>
        private void NextRoundWhenTold(Tournament room)
        {
            if (!room.NextRoundDue || room.Held.Count > 0)
            {
                return;
            }
            room.NextRoundDue = false;
            Tournament next = room;
            System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(Tournaments.RoundBreak)).ContinueWith(_ => NextRound(next));
        }

        private static void Emit(List<KeyValuePair<NodeSession, JsonObject>> sends)
        {
            foreach (KeyValuePair<NodeSession, JsonObject> send in sends)
            {
                send.Key.Emit("msg", NodeCodec.Pack(send.Value));
            }
        }

        /// <summary>The next round of a tournament whose round is over (still kept, not yet begun again).</summary>
        private void NextRound(Tournament room)
        {
            Tournaments all = Tournaments.Of(_users);
            List<KeyValuePair<NodeSession, JsonObject>> sends = new List<KeyValuePair<NodeSession, JsonObject>>();
            lock (all.Lock)
            {
                if (room.State != 3 || !all.Rooms.ContainsKey(room.Id))
                {
                    return;
                }
                StartRound(room, sends);
            }
            foreach (KeyValuePair<NodeSession, JsonObject> send in sends)
            {
                send.Key.Emit("msg", NodeCodec.Pack(send.Value));
            }
        }

        /// <summary>The room as the client's setRoomInfo reads it, with its players, those invited and its tables.</summary>
        private JsonObject RoomInfo(Tournament room)
        {
            JsonObject info = new JsonObject();
            info["id"] = room.Id;
            info["name"] = room.Name;
            info["roomType"] = room.RoomType;
            info["watchType"] = room.WatchType;
            info["deckFormat"] = room.DeckFormat;
            info["canComment"] = room.CanComment;
            info["maxPlayerNum"] = room.MaxPlayers;
            info["passwd"] = room.Passwd;
            info["ownerID"] = room.Id;
            info["state"] = room.State;
            info["stateTime"] = room.StateTime;
            info["stateEndTime"] = room.StateEndTime;
            info["canWinnerWatch"] = false;
            JsonObject players = new JsonObject();
            foreach (int id in room.Seats.Keys)
            {
                players[id.ToString()] = PlayerInfo(room, id);
            }
            info["players"] = players;
            JsonObject reserved = new JsonObject();
            foreach (int id in room.Reserved.Keys)
            {
                reserved[id.ToString()] = PlayerInfo(room, id);
            }
            info["reservePlayers"] = reserved;
            JsonObject tables = new JsonObject();
            foreach (int table in Tournaments.TablesOf(room))
            {
                tables[table.ToString()] = TableInfo(room, table);
            }
            info["currentEncounter"] = tables;
            info["roundResult"] = Tournaments.RoundResults(room);
            info["playerNOs"] = Tournaments.RoundPlayerNos(room);
            return info;
        }

        /// <summary>A player of the room (seated or invited) as the client's setPlayerInfo reads it.</summary>
        private JsonObject PlayerInfo(Tournament room, int viewerId)
        {
            User user = _users.Find(viewerId);
            int seat;
            if (!room.Seats.TryGetValue(viewerId, out seat))
            {
                room.Reserved.TryGetValue(viewerId, out seat);
            }
            JsonObject info = new JsonObject();
            info["viewerId"] = viewerId;
            info["name"] = user != null ? user.Name : "";
            info["emblemID"] = user != null ? user.EmblemId : 1;
            info["degreeID"] = user != null ? user.DegreeId : 1;
            info["battlePoint"] = 0;
            info["rank"] = 1;
            info["state"] = 0;
            info["isOnline"] = room.Sessions.ContainsKey(viewerId);
            // the ranking once the tournament is over: the winner first, then the last out before the first out
            info["ranking"] = room.State == 4 ? (room.Losers.Contains(viewerId) ? room.Seats.Count - room.Losers.IndexOf(viewerId) : 1) : 0;
            info["masterPoint"] = 0;
            info["NO"] = seat > 0 ? Tournaments.TreeNo(seat) : 0;
            info["totalDisconnectSec"] = 0;
            return info;
        }

        /// <summary>A table (the client's deckInfo): its number, the players of its left and right seats (seated or invited, 0 for none), its winner and its battle's room.</summary>
        private static JsonObject TableInfo(Tournament room, int table)
        {
            JsonObject info = new JsonObject();
            info["NO"] = table;
            info["player1"] = Tournaments.PlayerAt(room, table, 1);
            info["player2"] = Tournaments.PlayerAt(room, table, 2);
            int winner;
            info["winner"] = room.Winners.TryGetValue(table, out winner) ? winner : 0;
            int battleRoomId;
            info["battleRoomID"] = room.BattleRooms.TryGetValue(table, out battleRoomId) ? battleRoomId : 0;
            return info;
        }
    }
}
