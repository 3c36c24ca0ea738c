// Stand-in for the game server's keeping of a gathering's members by its owner: a member removed
// (told so by the result code 5304 on its next gathering call; kept out for good when the owner
// asked so) and the gathering's description the owner writes; and a member's entry decks, kept by
// the gathering as entered and confirmed there.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The result code of a gathering call by a player removed from the gathering (the client's rooms read it so).</summary>
        public const int GATHERING_REMOVED = 5304;

        /// <summary>The players removed from a gathering and not yet told, by viewer id.</summary>
        private readonly HashSet<int> _gatheringRemovedUntold = new HashSet<int>();
        /// <summary>The players a gathering keeps out for good: its id and the player's viewer id.</summary>
        private readonly HashSet<(string, int)> _gatheringRestricted = new HashSet<(string, int)>();
        /// <summary>The decks a member entered a gathering with (rows as the deck lists read them), by the gathering's id and the member's viewer id.</summary>
        private readonly Dictionary<(string, int), List<JsonObject>> _gatheringEntryDecks = new Dictionary<(string, int), List<JsonObject>>();

        /// <summary>
        /// The APIs of a gathering's owner over its members and description; every gathering call
        /// (its own, its chat's and its rooms') of a removed player answered 5304 once.
        /// </summary>
        private void AddGatheringMemberApis()
        {
            _sessionApis["gathering/kick_member"] = KickGatheringMember;
            _sessionApis["gathering/update_description"] = UpdateGatheringDescription;
            _sessionApis["gathering/confirm_deck_list"] = ConfirmGatheringDecks;
            // the decks a gathering is made or entered with, kept once the user is in it
            foreach (string name in new[] { "gathering/create", "gathering/join" })
            {
                System.Func<Request, User, JsonObject> api = _sessionApis[name];
                _sessionApis[name] = (request, user) =>
                {
                    JsonObject answer = api(request, user);
                    KeepEntryDecks(request, user);
                    return answer;
                };
            }
            foreach (string name in _sessionApis.Keys.Where(n => n.StartsWith("gathering")).ToList())
            {
                System.Func<Request, User, JsonObject> api = _sessionApis[name];
                _sessionApis[name] = (request, user) => TellRemoved(user) ? Result(GATHERING_REMOVED, user, null) : api(request, user);
            }
        }

        /// <summary>Whether the user was removed from a gathering and is told so now (once).</summary>
        private bool TellRemoved(User user)
        {
            lock (_gatherings)
            {
                return _gatheringRemovedUntold.Remove(user.ViewerId);
            }
        }

        /// <summary>Whether the gathering keeps the user out for good (its owner removed it so).</summary>
        public bool IsGatheringRestricted(GatheringState gathering, User user)
        {
            lock (_gatherings)
            {
                return _gatheringRestricted.Contains((gathering.Id, user.ViewerId));
            }
        }

        /// <summary>
        /// gathering/kick_member: target_viewer_id, is_restrict; the owner removes a member (not
        /// itself) from its gathering, for good when is_restrict is 1.
        /// </summary>
        private JsonObject KickGatheringMember(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            int target = request.Int("target_viewer_id");
            lock (_gatherings)
            {
                if (gathering == null || gathering.MasterViewerId != user.ViewerId || target == user.ViewerId || !gathering.Members.Remove(target))
                {
                    return Result(INVALID_PARAMETER, user, null);
                }
                _gatheringRemovedUntold.Add(target);
                _gatheringEntryDecks.Remove((gathering.Id, target));
                if (request.Int("is_restrict") == 1)
                {
                    _gatheringRestricted.Add((gathering.Id, target));
                }
            }
            return Result(OK, user, null);
        }

        /// <summary>gathering/update_description: description, the owner's board of its gathering, kept as given.</summary>
        private JsonObject UpdateGatheringDescription(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            if (gathering == null || gathering.MasterViewerId != user.ViewerId)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            lock (_gatherings)
            {
                gathering.Description = request.Text("description");
            }
            return Result(OK, user, null);
        }
    
        /// <summary>The decks of deck_list (deck_no and deck_name) the user's gathering was made or entered with, copied from the user's decks under the names sent.</summary>
        private void KeepEntryDecks(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            if (gathering == null || !(request.Params["deck_list"] is JsonObject entered) || entered.Count == 0)
            {
                return;
            }
            List<JsonObject> decks = new List<JsonObject>();
            foreach (JsonNode entry in entered.Select(e => e.Value))
            {
                JsonObject row = DeckRows(user, 0).OfType<JsonObject>().FirstOrDefault(d => d["deck_no"].ToString() == entry["deck_no"]?.ToString());
                if (row != null)
                {
                    row["deck_name"] = entry["deck_name"]?.ToString() ?? "";
                    decks.Add(row);
                }
            }
            lock (_gatherings)
            {
                _gatheringEntryDecks[(gathering.Id, user.ViewerId)] = decks;
            }
        }

        /// <summary>The decks the user entered its gathering with (none when it entered with none).</summary>
        private List<JsonObject> EntryDecksOf(GatheringState gathering, User user)
        {
            List<JsonObject> decks;
            return _gatheringEntryDecks.TryGetValue((gathering.Id, user.ViewerId), out decks) ? decks : new List<JsonObject>();
        }

        /// <summary>
        /// gathering/confirm_deck_list: the gathering's deck format and the user's decks for it:
        /// those it entered with when the gathering takes entries by deck, else its own of the format.
        /// </summary>
        private JsonObject ConfirmGatheringDecks(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            if (gathering == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int format = (int)gathering.Rules["deck_format"];
            JsonArray decks;
            lock (_gatherings)
            {
                decks = gathering.IsDeckEntry ? new JsonArray(EntryDecksOf(gathering, user).Select(d => d.DeepClone()).ToArray()) : DeckRows(user, format);
            }
            return Result(OK, user, new JsonObject { ["deck_format"] = format, ["deck_list"] = decks });
        }
    }
}
