// Stand-in for the game server's tournament of a gathering (single or double elimination): once its
// battles begin its members are drawn into a bracket; each match whose two seats are filled gets a room,
// offered to its two players in the gathering's chat; the first result reported for the room decides
// the match, its winner moves on (a double elimination's loser to its losers' bracket), and the final's
// winner ends the tournament.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The client's GatheringRule.eType.TOURNAMENT and eTournamentType.SINGLE_ELIMINATION.</summary>
        public const int GATHERING_TYPE_TOURNAMENT = 2;
        public const int TOURNAMENT_SINGLE_ELIMINATION = 1;
        public const int TOURNAMENT_DOUBLE_ELIMINATION = 2;
        /// <summary>The client's ChatMessageInfo.eMessageType of a tournament's match room.</summary>
        public const int CHAT_MESSAGE_TOURNAMENT_ROOM = 18;
        /// <summary>A match's status: waiting for its seats, its two players to play, decided (the client reads 5 as decided).</summary>
        public const int MATCH_WAITING = 1;
        public const int MATCH_ACTIVE = 2;
        public const int MATCH_DECIDED = 5;

        /// <summary>A match of a tournament's bracket: its round (from 1), its place in the round, its seats and winner, and its room.</summary>
        public sealed class TournamentMatch
        {
            public int MatchId;
            /// <summary>Its bracket's side: the winners' (with a double elimination's grand final), the losers', or the grand final's reset.</summary>
            public int Side = SIDE_WINNERS;
            public int Round;
            public int Index;
            public int ParentMatchId;
            /// <summary>The seat of the parent match the winner takes (1 or 2).</summary>
            public int ParentSeat;
            /// <summary>The match (and its seat) a double elimination's loser of this match goes on to, 0 for none (the loser is out).</summary>
            public int LoserParentMatchId;
            public int LoserParentSeat;
            /// <summary>Whether its room waits for its first seat's player to leave the room of the match before.</summary>
            public bool RoomPending;
            public int ViewerId1;
            public int ViewerId2;
            public int WinnerViewerId;
            public int Status = MATCH_WAITING;
            public string RoomId = "";
            /// <summary>The chat's message offering the room; its room is taken away once the match is decided.</summary>
            public JsonObject Message;
        }

        private void AddGatheringTournamentApis()
        {
            _sessionApis["gathering/tournament_info"] = GatheringTournamentInfo;
            _sessionApis["gathering_room/enter_room_for_tournament"] = EnterTournamentRoom;
            _sessionApis["gathering_room/leave_room_for_tournament"] = LeaveTournamentRoom;
            _sessionApis["gathering_room/initialize_room_battle"] = InitializeGatheringRoomBattle;
        }

        /// <summary>Whether the gathering is a tournament.</summary>
        private static bool IsTournament(GatheringState gathering)
        {
            return (int)gathering.Rules["gathering_type"] == GATHERING_TYPE_TOURNAMENT;
        }

        /// <summary>
        /// The bracket drawn from the gathering's members (in the order they came): the first round
        /// seats them two by two in as many matches as half the next power of two; a seat left
        /// empty gives its match to the other at once. Each later round has half the matches, the
        /// winner of a match taking seat 1 or 2 of the next round's match it feeds.
        /// </summary>
        public static List<TournamentMatch> DrawBracket(IList<int> members)
        {
            int size = 2;
            while (size < members.Count)
            {
                size *= 2;
            }
            List<TournamentMatch> matches = new List<TournamentMatch>();
            int id = 1;
            for (int round = 1, count = size / 2; count >= 1; round++, count /= 2)
            {
                for (int i = 0; i < count; i++)
                {
                    matches.Add(new TournamentMatch { MatchId = id++, Round = round, Index = i });
                }
            }
            foreach (TournamentMatch match in matches)
            {
                TournamentMatch parent = matches.FirstOrDefault(m => m.Round == match.Round + 1 && m.Index == match.Index / 2);
                match.ParentMatchId = parent != null ? parent.MatchId : 0;
                match.ParentSeat = match.Index % 2 + 1;
                if (match.Round == 1)
                {
                    match.ViewerId1 = 2 * match.Index < members.Count ? members[2 * match.Index] : 0;
                    match.ViewerId2 = 2 * match.Index + 1 < members.Count ? members[2 * match.Index + 1] : 0;
                }
            }
            return matches;
        }

        /// <summary>
        /// The match decided for the winner (0 for none): its winner takes its seat in the parent
        /// match, its loser (in a double elimination) its seat in the losers' bracket; a match
        /// whose other seat can be filled no more is decided too. The matches whose two seats
        /// are filled are returned, to be played.
        /// </summary>
        public static List<TournamentMatch> DecideMatch(List<TournamentMatch> matches, TournamentMatch match, int winner)
        {
            List<TournamentMatch> ready = new List<TournamentMatch>();
            int loser = winner == match.ViewerId1 ? match.ViewerId2 : winner == match.ViewerId2 ? match.ViewerId1 : 0;
            match.WinnerViewerId = winner;
            match.Status = MATCH_DECIDED;
            TakeSeat(matches, match.ParentMatchId, match.ParentSeat, winner, ready);
            TakeSeat(matches, match.LoserParentMatchId, match.LoserParentSeat, loser, ready);
            return ready;
        }

        /// <summary>
        /// A player (0 for none) seated in a seat of the match of the id (none for 0); the match,
        /// once every match feeding it is decided, added to the ready ones when both its seats are
        /// filled, else decided for the one seated.
        /// </summary>
        private static void TakeSeat(List<TournamentMatch> matches, int matchId, int seat, int viewerId, List<TournamentMatch> ready)
        {
            TournamentMatch target = matches.FirstOrDefault(m => m.MatchId == matchId);
            if (target == null)
            {
                return;
            }
            if (seat == 1)
            {
                target.ViewerId1 = viewerId;
            }
            else
            {
                target.ViewerId2 = viewerId;
            }
            if (matches.Where(m => m.ParentMatchId == target.MatchId || m.LoserParentMatchId == target.MatchId).All(m => m.Status == MATCH_DECIDED))
            {
                if (target.ViewerId1 != 0 && target.ViewerId2 != 0)
                {
                    ready.Add(target);
                }
                else
                {
                    ready.AddRange(DecideMatch(matches, target, target.ViewerId1 != 0 ? target.ViewerId1 : target.ViewerId2));
                }
            }
        }

        /// <summary>
        /// The tournament's battles begin: the bracket drawn from its members, the first round's
        /// matches with an empty seat decided, and each match of two players given its room.
        /// </summary>
        private void BeginTournament(GatheringState gathering)
        {
            gathering.Matches = gathering.TournamentFormat == TOURNAMENT_DOUBLE_ELIMINATION ? DrawDoubleBracket(gathering.Members) : DrawBracket(gathering.Members);
            List<TournamentMatch> ready = new List<TournamentMatch>();
            foreach (TournamentMatch match in gathering.Matches.Where(m => m.Side == SIDE_WINNERS && m.Round == 1).ToList())
            {
                if (match.ViewerId1 != 0 && match.ViewerId2 != 0)
                {
                    ready.Add(match);
                }
                else
                {
                    ready.AddRange(DecideMatch(gathering.Matches, match, match.ViewerId1 != 0 ? match.ViewerId1 : match.ViewerId2));
                }
            }
            ready.ForEach(match => OpenTournamentRoom(gathering, match));
        }

        /// <summary>
        /// A match of two players played: its room made under its first seat's player (who owns
        /// it) with the gathering's rules, and offered in the chat to the two of them; while that
        /// player is still in a room (of the match before), the room waits until it left.
        /// </summary>
        private void OpenTournamentRoom(GatheringState gathering, TournamentMatch match)
        {
            User owner = _server.Users.Find(match.ViewerId1);
            if (owner == null)
            {
                return;
            }
            match.RoomPending = _server.Matching.Find(owner.ViewerId) != null;
            if (match.RoomPending)
            {
                return;
            }
            Matchmaking.Entry entry = _server.Matching.CreateRoom(owner, 0);
            entry.BattleType = BATTLE_TYPE_GATHERING;
            entry.DeckFormat = (int)gathering.Rules["deck_format"];
            entry.Rule = (int)gathering.Rules["rule"];
            entry.CanWatch = GatheringWatchEnabled(gathering);
            match.RoomId = entry.BattleId;
            match.Status = MATCH_ACTIVE;
            match.Message = new JsonObject
            {
                ["message_id"] = _nextChatMessageId++,
                ["viewer_id"] = match.ViewerId1,
                ["message_type"] = CHAT_MESSAGE_TOURNAMENT_ROOM,
                ["message"] = "",
                ["room"] = new JsonObject
                {
                    ["room_id"] = entry.BattleId,
                    ["battle_type"] = entry.BattleType,
                    ["deck_format"] = entry.DeckFormat,
                    ["rule"] = entry.Rule,
                    // told each member as it may watch (GatheringWatchButtons)
                    ["is_watch_enabled"] = 0,
                },
                ["viewer_id1"] = match.ViewerId1,
                ["viewer_id2"] = match.ViewerId2,
                ["create_time"] = Now(),
            };
            gathering.Messages.Add(match.Message);
        }

        /// <summary>The match the user is to play now in its gathering's tournament, or null.</summary>
        private static TournamentMatch ActiveMatchOf(GatheringState gathering, int viewerId)
        {
            return gathering.Matches == null ? null
                : gathering.Matches.FirstOrDefault(m => m.Status == MATCH_ACTIVE && (m.ViewerId1 == viewerId || m.ViewerId2 == viewerId));
        }

        /// <summary>Whether the tournament's final is decided.</summary>
        private static bool IsTournamentOver(GatheringState gathering)
        {
            return gathering.Matches != null && gathering.Matches.Last().Status == MATCH_DECIDED;
        }

        /// <summary>The chat's word of the user's tournament match: the room it is to play in ("0" for none).</summary>
        private static void AddMatchedRoom(JsonObject answer, GatheringState gathering, User user)
        {
            if (IsTournament(gathering) && answer["data"] is JsonObject data)
            {
                TournamentMatch match = ActiveMatchOf(gathering, user.ViewerId);
                data["matched_room_id"] = match != null ? match.RoomId : "0";
            }
        }

        /// <summary>
        /// gathering_room/enter_room_for_tournament: the room of the user's match. Its first seat
        /// owns it (is_owner 1; with the opponent's profile once the opponent is in); the second
        /// enters it as a room is entered (is_owner 0, the owner's profile).
        /// </summary>
        private JsonObject EnterTournamentRoom(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            TournamentMatch match;
            lock (_gatherings)
            {
                match = gathering != null && GatheringPhase(gathering) == GATHERING_ACTIVE_BATTLE ? ActiveMatchOf(gathering, user.ViewerId) : null;
            }
            if (match == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            JsonObject data;
            if (match.ViewerId1 == user.ViewerId)
            {
                Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
                if (entry == null || entry.BattleId != match.RoomId)
                {
                    return Result(INVALID_PARAMETER, user, null);
                }
                data = new JsonObject
                {
                    ["result_reason"] = 0,
                    ["is_owner"] = 1,
                    ["guild_id"] = 0,
                    ["oppo_guild_id"] = 0,
                    ["battle_id"] = match.RoomId,
                    ["node_server_url"] = "ws://" + _server.HostAndPort,
                };
                Matchmaking.Entry opponent = _server.Matching.Opponent(user.ViewerId);
                if (opponent != null)
                {
                    data["oppo_info"] = RoomOpponentInfo(_server.Users.Find(opponent.ViewerId), opponent.ViewerId);
                    data["is_friend"] = 0;
                    data["battle_type"] = entry.BattleType;
                    data["deck_format"] = entry.DeckFormat;
                    data["rule"] = entry.Rule;
                    data["two_pick_type"] = entry.TwoPickType;
                }
            }
            else
            {
                request.Params["room_id"] = match.RoomId;
                JsonObject answer = EnterRoom(request, user);
                data = (JsonObject)answer["data"];
                answer["data"] = null;
                data["is_owner"] = 0;
            }
            data["room_id"] = match.RoomId;
            data["display_room_id"] = match.RoomId;
            return Result(OK, user, data);
        }

        /// <summary>A room's opponent as the entering player's answer shows it (oppo_info).</summary>
        private static JsonObject RoomOpponentInfo(User opponent, int viewerId)
        {
            return new JsonObject
            {
                ["oppoId"] = viewerId,
                ["battlePoint"] = 0,
                ["degreeId"] = 0,
                ["emblemId"] = 0,
                ["honourId"] = 0,
                ["country_code"] = "",
                ["rank"] = 1,
                ["max_rank"] = 1,
                ["userName"] = opponent != null ? opponent.Name : "",
                ["isOfficial"] = 0,
            };
        }

        /// <summary>gathering_room/leave_room_for_tournament: the user leaves its match's room (owner or not); the room is gone for it.</summary>
        private JsonObject LeaveTournamentRoom(Request request, User user)
        {
            _server.Matching.Finish(user.ViewerId);
            GatheringState gathering = GatheringOf(user);
            if (gathering != null && gathering.Matches != null)
            {
                lock (_gatherings)
                {
                    gathering.Matches.Where(m => m.RoomPending && m.ViewerId1 == user.ViewerId).ToList().ForEach(match => OpenTournamentRoom(gathering, match));
                }
            }
            return Result(OK, user, new JsonObject());
        }

        /// <summary>
        /// gathering_room/initialize_room_battle: as a room's; in a tournament, is_settled 1 once
        /// the match of the room is decided (its room plays no more).
        /// </summary>
        private JsonObject InitializeGatheringRoomBattle(Request request, User user)
        {
            JsonObject answer = InitializeRoomBattle(request, user);
            GatheringState gathering = GatheringOf(user);
            if (gathering != null && IsTournament(gathering) && answer["data"] is JsonObject data)
            {
                string roomId = request.Text("room_id");
                lock (_gatherings)
                {
                    data["is_settled"] = gathering.Matches != null && gathering.Matches.Any(m => m.RoomId == roomId && m.Status == MATCH_DECIDED) ? 1 : 0;
                }
            }
            return answer;
        }

        /// <summary>
        /// A tournament's battle reported (battle_result 1 for the sender's win): the first report
        /// of the user's match (of the room the user is in) decides it, its room taken from the
        /// chat's offer; the winner moves on (and the loser to the losers' bracket), the next
        /// matches of two players get their rooms; a grand final won by the losers' side is
        /// played again when the tournament resets it.
        /// </summary>
        private void CountTournamentBattle(GatheringState gathering, User user, bool isWin)
        {
            TournamentMatch match = ActiveMatchOf(gathering, user.ViewerId);
            Matchmaking.Entry room = _server.Matching.Find(user.ViewerId);
            if (match == null || room == null || room.BattleId != match.RoomId)
            {
                return;
            }
            int opponent = match.ViewerId1 == user.ViewerId ? match.ViewerId2 : match.ViewerId1;
            if (match.Message != null)
            {
                match.Message["room"] = null;
            }
            List<TournamentMatch> next = DecideMatch(gathering.Matches, match, isWin ? user.ViewerId : opponent);
            TournamentMatch reset = ResetOf(gathering, match);
            if (reset != null)
            {
                next.Add(reset);
            }
            foreach (TournamentMatch ready in next)
            {
                OpenTournamentRoom(gathering, ready);
            }
        }

        /// <summary>
        /// gathering/tournament_info: the brackets of the user's gathering (key "1", the winners',
        /// with a double elimination's grand final and its reset; key "2", its losers'), their
        /// rounds by number, each a list of matches with their seats, winner, room, players and
        /// side (3 for the reset, which shows its one more win); nothing before the tournament's
        /// battles began.
        /// </summary>
        private JsonObject GatheringTournamentInfo(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            if (gathering == null || !IsTournament(gathering))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            JsonObject data = new JsonObject();
            lock (_gatherings)
            {
                GatheringPhase(gathering);
                if (gathering.Matches == null)
                {
                    return Result(OK, user, null);
                }
                foreach (IGrouping<bool, TournamentMatch> side in gathering.Matches.GroupBy(m => m.Side == SIDE_LOSERS))
                {
                    JsonObject rounds = new JsonObject();
                    foreach (IGrouping<int, TournamentMatch> round in side.GroupBy(m => m.Round).OrderBy(r => r.Key))
                    {
                        JsonArray list = new JsonArray();
                        foreach (TournamentMatch match in round)
                        {
                            list.Add(new JsonObject
                            {
                                ["matching_id"] = match.MatchId,
                                ["winner_parent_matching_id"] = match.ParentMatchId,
                                ["winner_parent_matching_viewer_id_suffix"] = match.ParentSeat,
                                ["status"] = match.Status,
                                ["viewer_id1"] = match.ViewerId1,
                                ["viewer_id2"] = match.ViewerId2,
                                ["winner_viewer_id"] = match.WinnerViewerId,
                                ["display_room_id"] = match.Status == MATCH_ACTIVE ? int.Parse(match.RoomId) : 0,
                                ["is_force_lose1"] = 0,
                                ["is_force_lose2"] = 0,
                                ["side_type"] = match.Side,
                                ["is_show_one_more_win"] = match.Side == SIDE_RESET ? 1 : 0,
                                ["user1"] = TournamentUser(match.ViewerId1),
                                ["user2"] = TournamentUser(match.ViewerId2),
                            });
                        }
                        rounds[round.Key.ToString()] = list;
                    }
                    data[side.Key ? "2" : "1"] = rounds;
                }
            }
            return Result(OK, user, data);
        }

        /// <summary>A seat's player as the bracket names it (null for an empty seat).</summary>
        private JsonObject TournamentUser(int viewerId)
        {
            User member = viewerId != 0 ? _server.Users.Find(viewerId) : null;
            return member == null ? null : new JsonObject { ["viewer_id"] = member.ViewerId, ["name"] = member.Name, ["emblem_id"] = member.EmblemId };
        }
    }
}
