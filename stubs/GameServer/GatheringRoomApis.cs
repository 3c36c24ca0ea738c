// Stand-in for the game server's rooms of a gathering: in its battle phase a member makes a room
// (offered in the gathering's chat) with the gathering's rules, another enters it, and their battle's
// result counts in the gathering's ranking. The rooms are served as the open rooms are.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        private void AddGatheringRoomApis()
        {
            _sessionApis["gathering_room/create_room"] = CreateGatheringRoom;
            _sessionApis["gathering_room/enter_room"] = EnterGatheringRoom;
            _sessionApis["gathering_room/leave_room"] = LeaveRoom;
            _sessionApis["gathering_room/close_room"] = CloseRoom;
            _sessionApis["gathering_room/initialize_room_battle"] = InitializeRoomBattle;
            _sessionApis["gathering_room/initialize_room_battle_history"] = ResetRoomHistory;
            _sessionApis["gathering_room/deck_entry"] = GatheringRoomDeckEntry;
            _sessionApis["gathering_room_battle/set_deck"] = SetRoomDeck;
            _sessionApis["gathering_room_battle/do_matching"] = (request, user) => DoMatching(request, user, "open_room_battle");
            _sessionApis["gathering_room_battle/finish"] = FinishGatheringBattle;
            _sessionApis["gathering/ranking"] = GatheringRanking;
            _sessionApis["gathering/deck_list"] = GatheringDeckList;
        }

        /// <summary>gathering/deck_list: the decks the user may play in its gathering's rooms: its own of the gathering's format, and the default decks.</summary>
        private JsonObject GatheringDeckList(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            if (gathering == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int format = (int)gathering.Rules["deck_format"];
            JsonObject data = new JsonObject
            {
                ["deck_format"] = format,
                ["deck_list"] = DeckRows(user, format),
                ["trial_deck_list"] = new JsonArray(),
                ["default_deck_list"] = DefaultDecks(),
            };
            return Result(OK, user, data);
        }

        /// <summary>
        /// gathering_room/create_room: in the battle phase of the user's gathering, a room with the
        /// gathering's rules, offered in its chat (a room match message of its id and rules).
        /// </summary>
        private JsonObject CreateGatheringRoom(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            if (gathering == null || GatheringPhase(gathering) != GATHERING_ACTIVE_BATTLE)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            Matchmaking.Entry entry = _server.Matching.CreateRoom(user, 0);
            JsonObject room;
            lock (_gatherings)
            {
                entry.BattleType = BATTLE_TYPE_GATHERING;
                entry.DeckFormat = (int)gathering.Rules["deck_format"];
                entry.Rule = (int)gathering.Rules["rule"];
                entry.CanWatch = GatheringWatchEnabled(gathering);
                room = new JsonObject
                {
                    ["room_id"] = entry.BattleId,
                    ["battle_type"] = entry.BattleType,
                    ["deck_format"] = entry.DeckFormat,
                    ["rule"] = entry.Rule,
                    ["is_watch_enabled"] = entry.CanWatch ? 1 : 0,
                };
                gathering.Messages.Add(new JsonObject
                {
                    ["message_id"] = _nextChatMessageId++,
                    ["viewer_id"] = user.ViewerId,
                    ["message_type"] = CHAT_MESSAGE_ROOM_MATCH,
                    ["message"] = "",
                    ["room"] = room,
                    ["create_time"] = Now(),
                });
            }
            JsonObject data = new JsonObject();
            data["battle_id"] = entry.BattleId;
            data["room_id"] = entry.BattleId;
            data["display_room_id"] = entry.BattleId;
            data["is_invitation_user"] = 0;
            data["node_server_url"] = "ws://" + _server.HostAndPort;
            return Result(OK, user, data);
        }

        /// <summary>gathering_room/enter_room: room_id, a room of the user's gathering entered as an open room is; its ids.</summary>
        private JsonObject EnterGatheringRoom(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            if (gathering == null || GatheringPhase(gathering) != GATHERING_ACTIVE_BATTLE)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            JsonObject answer = EnterRoom(request, user);
            JsonObject data = (JsonObject)answer["data"];
            data["room_id"] = request.Text("room_id");
            data["display_room_id"] = request.Text("room_id");
            return answer;
        }

        /// <summary>gathering_room/deck_entry: deck_no_list, the decks registered in the room the user is in.</summary>
        private JsonObject GatheringRoomDeckEntry(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            request.Params["room_id"] = entry != null ? entry.BattleId : "";
            return RoomDeckEntry(request, user);
        }

        /// <summary>gathering_room_battle/finish: the battle finished as a room's is; a win counts for the user in its gathering's ranking.</summary>
        private JsonObject FinishGatheringBattle(Request request, User user)
        {
            JsonObject answer = Finishes.Finish(request, user, 0);
            GatheringState gathering = GatheringOf(user);
            if (gathering != null)
            {
                lock (_gatherings)
                {
                    int wins;
                    gathering.Wins.TryGetValue(user.ViewerId, out wins);
                    gathering.Wins[user.ViewerId] = wins + (request.Int("battle_result") == 1 && request.Int("is_retire") == 0 ? 1 : 0);
                    if (IsTournament(gathering))
                    {
                        CountTournamentBattle(gathering, user, request.Int("battle_result") == 1 && request.Int("is_retire") == 0);
                    }
                }
            }
            return answer;
        }

        /// <summary>
        /// gathering/ranking: the members who played in the user's gathering, by their wins (most
        /// first; equal wins share a rank), each with its user row, rank and wins (score).
        /// </summary>
        private JsonObject GatheringRanking(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            if (gathering == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            List<KeyValuePair<int, int>> wins;
            lock (_gatherings)
            {
                wins = gathering.Wins.OrderByDescending(w => w.Value).ToList();
            }
            JsonArray ranking = new JsonArray();
            foreach (KeyValuePair<int, int> player in wins)
            {
                User member = _server.Users.Find(player.Key);
                if (member != null)
                {
                    ranking.Add(new JsonObject
                    {
                        ["user"] = GuildUserRow(member, user),
                        ["rank"] = 1 + wins.Count(w => w.Value > player.Value),
                        ["score"] = player.Value,
                    });
                }
            }
            return Result(OK, user, new JsonObject { ["ranking"] = ranking });
        }
    }
}
