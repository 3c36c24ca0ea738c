// Stand-in for the game server's answer to the game guide's deck introduction.
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The one series of decks the introduction offers: the default decks.</summary>
        public const int GUIDE_SERIES_ID = 1;

        private void AddGuideApis()
        {
            _sessionApis["introduce_deck/info"] = DeckIntroduction;
        }

        /// <summary>
        /// introduce_deck/info: the decks introduced in the series asked for (the latest when none
        /// is), shown in rotation first: each class's default deck, with its first card as its
        /// picture, and the list of series to choose from.
        /// </summary>
        private JsonObject DeckIntroduction(Request request, User user)
        {
            JsonArray decks = new JsonArray();
            foreach (JsonNode deck in DefaultDecks())
            {
                JsonObject row = deck.DeepClone().AsObject();
                JsonArray cards = row["card_id_array"].AsArray();
                row["deck_name"] = "Default deck";
                row["player_name"] = user.Name;
                row["introduction"] = "The class's default deck, to start from.";
                row["thumbnail_card_id"] = cards.Count > 0 ? (int)cards[0] : 0;
                decks.Add(row);
            }
            JsonObject series = new JsonObject();
            series["series_id"] = GUIDE_SERIES_ID;
            series["series_name"] = "Default decks";
            JsonObject data = new JsonObject();
            data["series_id"] = GUIDE_SERIES_ID;
            data["display_format"] = FORMAT_ROTATION;
            data["display_deck_list"] = decks;
            data["series_list"] = new JsonArray(series);
            return Result(OK, user, data);
        }
    }
}
