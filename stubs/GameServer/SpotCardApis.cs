// Stand-in for the game server's spot card exchange: the cards of the packs leaving the rotation
// (spot_cards.json) listed by class and traded, each once, for the user's spot card points.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        public const int GOODS_SPOT_CARD_POINT = 14;
        /// <summary>The spot card points a new user holds.</summary>
        public const int SPOT_CARD_POINT_START = 100;

        // exchange_status values (the client's SpotCardExchangeInfo.ExchangeStatus).
        public const int SPOT_ENABLE_EXCHANGE = 0;
        public const int SPOT_ALREADY_EXCHANGE = 1;

        private void AddSpotCardApis()
        {
            _sessionApis.Add("spot_card_exchange/top", SpotCardTop);
            _sessionApis.Add("spot_card_exchange/exchange", SpotCardExchange);
        }

        /// <summary>
        /// The user's spot card points and the exchange's cards: by class index (every card under
        /// ALL, each card under its clan too), then by the pack the card comes from.
        /// </summary>
        private JsonObject SpotCardTop(Request request, User user)
        {
            JsonArray byClass = new JsonArray();
            for (int clan = CLAN_ALL; clan <= CLASS_ID_MAX; clan++)
            {
                byClass.Add(new JsonObject());
            }
            Dictionary<int, JsonObject> cards = CardRows();
            foreach (KeyValuePair<int, JsonObject> spot in SpotCards())
            {
                JsonObject card;
                int clan = cards.TryGetValue((int)spot.Value["card_id"], out card) ? (int)card["clan"] : CLAN_ALL;
                JsonObject row = new JsonObject();
                row["card_id"] = (int)spot.Value["card_id"];
                row["class"] = clan;
                row["exchange_status"] = user.SpotCardsExchanged.Contains((int)spot.Value["card_id"]) ? SPOT_ALREADY_EXCHANGE : SPOT_ENABLE_EXCHANGE;
                row["exchange_point"] = (int)spot.Value["exchange_point"];
                row["is_pre_release"] = false;
                foreach (int index in clan == CLAN_ALL ? new[] { CLAN_ALL } : new[] { CLAN_ALL, clan })
                {
                    JsonObject packs = (JsonObject)byClass[index];
                    string pack = spot.Key.ToString();
                    if (packs[pack] == null)
                    {
                        packs[pack] = new JsonArray();
                    }
                    ((JsonArray)packs[pack]).Add(row.DeepClone());
                }
            }
            JsonObject prerelease = new JsonObject();
            prerelease["is_pre_release"] = false;
            prerelease["pre_release_spot_card_exchange_limit"] = 0;
            prerelease["pre_release_spot_card_exchange_count"] = 0;
            JsonObject data = new JsonObject();
            data["spot_point"] = user.SpotCardPoints;
            data["exchangeable_card_list"] = byClass;
            data["soon_cycle_out_card_set_id"] = SpotCardData()["soon_cycle_out_card_set_id"]?.DeepClone();
            data["pre_relase_info"] = prerelease;
            return Result(OK, user, data);
        }

        /// <summary>
        /// A card of the exchange for its spot card points: refused when it is not the exchange's,
        /// was exchanged already or the points asked are not its price, or when the user holds too
        /// few points; else the points are taken and the card given.
        /// </summary>
        private JsonObject SpotCardExchange(Request request, User user)
        {
            int cardId = request.Int("card_id");
            JsonObject spot = SpotCards().Select(s => s.Value).FirstOrDefault(s => (int)s["card_id"] == cardId);
            if (spot == null || user.SpotCardsExchanged.Contains(cardId) || (int)spot["exchange_point"] != request.Int("exchange_point"))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int cost = (int)spot["exchange_point"];
            if (user.SpotCardPoints < cost)
            {
                return Result(NOT_ENOUGH_GOODS, user, null);
            }
            _server.Users.Update(user, u =>
            {
                u.SpotCardPoints -= cost;
                Grant(u, GOODS_CARD, cardId, 1);
                u.SpotCardsExchanged.Add(cardId);
            });
            JsonObject data = new JsonObject();
            data["reward_list"] = new JsonArray(GoodsRow(GOODS_SPOT_CARD_POINT, 0, user.SpotCardPoints), GoodsRow(GOODS_CARD, cardId, GoodsTotal(user, GOODS_CARD, cardId)));
            return Result(OK, user, data);
        }

        /// <summary>The exchange's cards, each with the pack it comes from.</summary>
        private List<KeyValuePair<int, JsonObject>> SpotCards()
        {
            List<KeyValuePair<int, JsonObject>> cards = new List<KeyValuePair<int, JsonObject>>();
            JsonArray packs = SpotCardData()["exchange_list"] as JsonArray;
            foreach (JsonObject pack in packs == null ? Enumerable.Empty<JsonObject>() : packs.OfType<JsonObject>())
            {
                foreach (JsonObject card in ((JsonArray)pack["cards"]).OfType<JsonObject>())
                {
                    cards.Add(new KeyValuePair<int, JsonObject>((int)pack["pack_id"], card));
                }
            }
            return cards;
        }

        private JsonObject SpotCardData()
        {
            string path = Path.Combine(_server.DataDir, "spot_cards.json");
            return File.Exists(path) ? (JsonObject)JsonNode.Parse(File.ReadAllText(path)) : new JsonObject();
        }
    }
}
