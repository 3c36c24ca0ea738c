// Stand-in for the game server's answers to the game guide's deck introduction: its series of
// introduced decks and the beginner's picks.
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The series of decks the introduction offers: each class's default deck, in rotation (the latest) or in unlimited.</summary>
        public const int GUIDE_SERIES_ID = 1;
        public const int GUIDE_SERIES_UNLIMITED_ID = 2;

        /// <summary>Copies of one card a beginner's pick holds at most.</summary>
        private const int GUIDE_CARD_COPIES = 3;

        private void AddGuideApis()
        {
            _sessionApis["introduce_deck/info"] = DeckIntroduction;
            _sessionApis["introduce_deck/basic"] = BeginnerDecks;
        }

        /// <summary>
        /// introduce_deck/info: the decks introduced in the series asked for (the latest when none
        /// is): each class's default deck, with its first card as its picture, in the series'
        /// format; and the list of series to choose from. A series not in the list is refused.
        /// </summary>
        private JsonObject DeckIntroduction(Request request, User user)
        {
            int seriesId = request.Params["series_id"] == null ? GUIDE_SERIES_ID : request.Int("series_id");
            if (seriesId != GUIDE_SERIES_ID && seriesId != GUIDE_SERIES_UNLIMITED_ID)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int format = seriesId == GUIDE_SERIES_ID ? FORMAT_ROTATION : FORMAT_UNLIMITED;
            JsonArray decks = new JsonArray();
            foreach (JsonNode deck in DefaultDecks())
            {
                JsonObject row = deck.DeepClone().AsObject();
                row["deck_format"] = format;
                decks.Add(IntroducedDeck(row, format == FORMAT_ROTATION ? "Default deck" : "Default deck (unlimited)", user.Name,
                    "The class's default deck, to start from."));
            }
            JsonArray series = new JsonArray();
            series.Add(Series(GUIDE_SERIES_ID, "Default decks"));
            series.Add(Series(GUIDE_SERIES_UNLIMITED_ID, "Default decks (unlimited)"));
            JsonObject data = new JsonObject();
            data["series_id"] = seriesId;
            data["display_format"] = format;
            data["display_deck_list"] = decks;
            data["series_list"] = series;
            return Result(OK, user, data);
        }

        /// <summary>
        /// introduce_deck/basic: the beginner's picks, one deck a class made of the cards the user
        /// holds (the class's cards, then neutral ones, up to three copies each and a deck's
        /// number of cards), in rotation; classes of which the user holds no card are left out.
        /// </summary>
        private JsonObject BeginnerDecks(Request request, User user)
        {
            JsonArray cards = ReadCardMaster()["card_list"] as JsonArray ?? new JsonArray();
            JsonArray decks = new JsonArray();
            for (int classId = CLASS_ID_MIN; classId <= CLASS_ID_MAX; classId++)
            {
                JsonArray ids = new JsonArray();
                bool hasClassCard = false;
                foreach (int clan in new[] { classId, 0 })
                {
                    foreach (JsonNode card in cards)
                    {
                        int cardId = (int)card["card_id"];
                        int held;
                        if ((card["clan"] == null ? 0 : (int)card["clan"]) != clan || !user.Cards.TryGetValue(cardId, out held))
                        {
                            continue;
                        }
                        hasClassCard |= clan == classId;
                        for (int copy = 0; copy < GUIDE_CARD_COPIES && copy < held && ids.Count < DECK_CARD_NUM; copy++)
                        {
                            ids.Add(cardId);
                        }
                    }
                }
                if (!hasClassCard)
                {
                    continue;
                }
                JsonObject row = new JsonObject();
                row["deck_no"] = DEFAULT_DECK_NO_OFFSET + classId;
                row["deck_format"] = FORMAT_ROTATION;
                row["class_id"] = classId;
                row["sleeve_id"] = 0;
                row["leader_skin_id"] = 0;
                row["card_id_array"] = ids;
                row["is_complete_deck"] = ids.Count == DECK_CARD_NUM;
                decks.Add(IntroducedDeck(row, "Deck of your cards", user.Name, "A deck of the cards you hold, to begin with."));
            }
            JsonObject data = new JsonObject();
            data["display_format"] = FORMAT_ROTATION;
            data["display_deck_list"] = decks;
            return Result(OK, user, data);
        }

        /// <summary>A deck row as the introduction reads it: its name, its player, its text and its first card as its picture.</summary>
        private static JsonObject IntroducedDeck(JsonObject row, string name, string player, string introduction)
        {
            JsonArray cards = row["card_id_array"].AsArray();
            row["deck_name"] = name;
            row["player_name"] = player;
            row["introduction"] = introduction;
            row["thumbnail_card_id"] = cards.Count > 0 ? (int)cards[0] : 0;
            return row;
        }

        private static JsonObject Series(int id, string name)
        {
            JsonObject series = new JsonObject();
            series["series_id"] = id;
            series["series_name"] = name;
            return series;
        }
    }
}
