// Stand-in for the game server's sleeve, leader skin, item and built deck shops and the exchanges: the products come from the
// shop data files; a purchase takes its price in crystals, rupies or a ticket from what the user
// holds, refuses what the user cannot pay or already owns, and gives the product's goods.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        public const int GOODS_SLEEVE = 7;
        public const int GOODS_SKIN = 10;

        // sales_type values (the client's ShopCommonUtility.SalesType).
        /// <summary>The index of the card pack point exchange's list of every class, neutral cards among them (the client's ClanType.ALL).</summary>
        public const int CLAN_ALL = 0;

        public const int SALES_FREE = 0;
        public const int SALES_CRYSTAL = 1;
        public const int SALES_RUPY = 2;
        public const int SALES_TICKET = 3;

        /// <summary>The sleeve every user has.</summary>
        public const long DEFAULT_SLEEVE_ID = 3000011;

        private void AddShopGoodsApis()
        {
            _sessionApis.Add("sleeve/info", SleeveInfo);
            _sessionApis.Add("sleeve/buy", SleeveBuy);
            _sessionApis.Add("sleeve/sleeve_list", SleeveList);
            _sessionApis.Add("leader_skin/products", SkinProducts);
            _sessionApis.Add("leader_skin/buy", SkinBuy);
            _sessionApis.Add("leader_skin/buy_set", SkinBuySet);
            _sessionApis.Add("leader_skin/ids", SkinIds);
            _sessionApis.Add("item_purchase/info", ItemPurchaseInfo);
            _sessionApis.Add("item_purchase/purchase", ItemPurchase);
            _sessionApis.Add("build_deck/info", BuildDeckInfo);
            _sessionApis.Add("build_deck/buy", BuildDeckBuy);
            _sessionApis.Add("build_deck/get_purchase_count", BuildDeckPurchaseCount);
            _sessionApis.Add("exchange_info", ExchangeInfo);
            _sessionApis.Add("exchange_buy", ExchangeBuy);
            _sessionApis.Add("pack/get_gacha_point_rewards", GachaPointRewards);
            _sessionApis.Add("pack/exchange_gacha_point", GachaPointExchange);
        }

        /// <summary>
        /// The exchanges open and their products, from the shop data; none exchanged yet, and the
        /// user's holding of each exchange's currency.
        /// </summary>
        private JsonObject ExchangeInfo(Request request, User user)
        {
            JsonObject list = new JsonObject();
            JsonObject products = new JsonObject();
            JsonObject currencies = new JsonObject();
            foreach (JsonObject exchange in ShopRows("exchange_products.json", "exchange_list"))
            {
                JsonObject row = (JsonObject)exchange.DeepClone();
                string id = ((int)row["exchange_id"]).ToString();
                products[id] = row["products"].DeepClone();
                row.Remove("products");
                list[id] = row;
                currencies[((int)row["currency_id"]).ToString()] = Holding(user, (int)row["currency_type"], (int)row["currency_id"]);
            }
            JsonObject data = new JsonObject();
            data["exchange_list"] = list;
            data["exchange_product_list"] = products;
            JsonObject bought = new JsonObject();
            foreach (KeyValuePair<int, int> product in user.ExchangePurchases)
            {
                bought[product.Key.ToString()] = product.Value;
            }
            data["user_product_count"] = bought;
            data["user_currency_count"] = currencies;
            return Result(OK, user, data);
        }

        /// <summary>The built decks on sale by series, as the data array; none bought yet.</summary>
        private JsonObject BuildDeckInfo(Request request, User user)
        {
            JsonArray list = new JsonArray();
            foreach (JsonObject series in ShopRows("build_deck_products.json", "build_deck_list"))
            {
                JsonObject row = (JsonObject)series.DeepClone();
                foreach (JsonObject product in ((JsonArray)row["products"]).OfType<JsonObject>())
                {
                    product["purchase_num_current"] = Bought(user.BuildDeckPurchases, (int)product["product_id"]);
                    product["is_first_price"] = false;
                }
                list.Add(row);
            }
            JsonObject answer = Result(OK, user, null);
            answer["data"] = list;
            return answer;
        }

        /// <summary>
        /// Buys a built deck the way sales_type says: refused when none is left to buy, else paid
        /// as Buy does; its cards (the build deck package master's rows of the product) are given.
        /// </summary>
        private JsonObject BuildDeckBuy(Request request, User user)
        {
            int productId = request.Int("product_id");
            JsonObject product = BuildDeckProduct(productId);
            if (product == null || Bought(user.BuildDeckPurchases, productId) >= (int)product["purchase_num_max"])
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            JsonArray rewards = (JsonArray)product["rewards"].DeepClone();
            foreach (string[] row in BuildDeckCards(productId))
            {
                rewards.Add(GoodsRow(GOODS_CARD, int.Parse(row[1]), int.Parse(row[2])));
            }
            JsonObject answer = Buy(user, product, request.Int("sales_type"), 0, rewards);
            if ((int)answer["data_headers"]["result_code"] == OK)
            {
                _server.Users.Update(user, u => u.BuildDeckPurchases[productId] = Bought(u.BuildDeckPurchases, productId) + 1);
                answer["data"]["series_reward_list"] = new JsonArray();
            }
            return answer;
        }

        private JsonObject BuildDeckPurchaseCount(Request request, User user)
        {
            int productId = request.Int("product_id");
            JsonObject product = BuildDeckProduct(productId);
            if (product == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            JsonObject data = new JsonObject();
            data["purchase_num_current"] = Bought(user.BuildDeckPurchases, productId);
            data["purchase_num_max"] = (int)product["purchase_num_max"];
            return Result(OK, user, data);
        }

        private JsonObject BuildDeckProduct(int productId)
        {
            return ShopRows("build_deck_products.json", "build_deck_list")
                .SelectMany(s => ((JsonArray)s["products"]).OfType<JsonObject>())
                .FirstOrDefault(p => (int)p["product_id"] == productId);
        }

        /// <summary>The rows (product id, card id, number, spot card) of the build deck package master for the product.</summary>
        private List<string[]> BuildDeckCards(int productId)
        {
            string path = Path.Combine(_server.DataDir, "patch", "AssetBundles", "master", "builddeck", "build_deck_package_master");
            if (!File.Exists(path))
            {
                return new List<string[]>();
            }
            return File.ReadAllLines(path).Select(l => l.Split(','))
                .Where(c => c.Length >= 3 && c[0].Trim() == productId.ToString()).ToList();
        }

        private static int Bought(Dictionary<int, int> purchases, int productId)
        {
            int bought;
            purchases.TryGetValue(productId, out bought);
            return bought;
        }

        /// <summary>
        /// Trades buy_count of an exchange product for its price each in the exchange's currency:
        /// refused when the product is unknown, the count is not positive or passes what is left of
        /// its purchase limit, or the user holds too little; else the rewards are given.
        /// </summary>
        private JsonObject ExchangeBuy(Request request, User user)
        {
            int productId = request.Int("product_id");
            int count = request.Int("buy_count");
            JsonObject exchange = null;
            JsonObject product = null;
            foreach (JsonObject row in ShopRows("exchange_products.json", "exchange_list"))
            {
                product = ((JsonArray)row["products"]).OfType<JsonObject>().FirstOrDefault(p => (int)p["product_id"] == productId);
                if (product != null)
                {
                    exchange = row;
                    break;
                }
            }
            if (product == null || count <= 0)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int limit = (int)product["purchase_limit"];
            int bought = Bought(user.ExchangePurchases, productId);
            if (limit > 0 && bought + count > limit)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int costType = (int)exchange["currency_type"];
            int costId = (int)exchange["currency_id"];
            int cost = (int)product["price"] * count;
            if (Holding(user, costType, costId) < cost)
            {
                return Result(NOT_ENOUGH_GOODS, user, null);
            }
            JsonArray rewards = (JsonArray)product["rewards"];
            _server.Users.Update(user, u =>
            {
                Pay(u, costType, costId, cost);
                foreach (JsonObject reward in rewards.OfType<JsonObject>())
                {
                    Grant(u, (int)reward["reward_type"], (long)reward["reward_detail_id"], (int)reward["reward_number"] * count);
                }
                u.ExchangePurchases[productId] = bought + count;
            });
            JsonArray received = new JsonArray();
            JsonArray totals = new JsonArray();
            totals.Add(ExchangeGoodsRow(costType, costId, Holding(user, costType, costId)));
            foreach (JsonObject reward in rewards.OfType<JsonObject>())
            {
                int type = (int)reward["reward_type"];
                long id = (long)reward["reward_detail_id"];
                JsonObject row = new JsonObject();
                row["reward_type"] = type;
                row["reward_detail_id"] = id;
                row["reward_count"] = (int)reward["reward_number"] * count;
                row["item_type"] = 0;
                row["is_usable"] = false;
                received.Add(row);
                totals.Add(ExchangeGoodsRow(type, id, GoodsTotal(user, type, id)));
            }
            JsonObject crystals = new JsonObject();
            crystals["total_crystal"] = user.Crystal;
            crystals["free_crystal"] = user.Crystal;
            crystals["crystal"] = 0;
            crystals["red_ether"] = user.RedEther;
            crystals["rupy"] = user.Rupy;
            JsonObject data = new JsonObject();
            data["total_receive_count_list"] = received;
            data["reward_list"] = totals;
            data["after_product_count"] = limit > 0 ? limit - bought - count : 0;
            data["after_currency_count"] = Holding(user, costType, costId);
            data["user_trigger_limit"] = (int)product["user_trigger_limit"];
            data["user_crystal_count"] = crystals;
            return Result(OK, user, data);
        }

        /// <summary>A pack's points as its config tells them (null for a pack without points).</summary>
        private static JsonObject GachaPointRow(User user, JsonObject pack)
        {
            JsonObject point = pack["gacha_point"] as JsonObject;
            if (point == null)
            {
                return null;
            }
            int held = Bought(user.GachaPoints, (int)pack["pack_id"]);
            JsonObject row = new JsonObject();
            row["gacha_point"] = held;
            // the points the exchange may spend: those held
            row["exchangeable_gacha_point"] = held;
            row["is_exchangeable_gacha_point"] = held >= (int)point["exchange_cost"];
            row["pack_id"] = (int)pack["pack_id"];
            row["increase_gacha_point"] = (int)point["increase"];
            return row;
        }

        /// <summary>
        /// The cards a pack's points are exchanged for, by class (the card master's clan), each
        /// with the goods given besides it and whether the user has exchanged it already.
        /// </summary>
        private JsonObject GachaPointRewards(Request request, User user)
        {
            JsonObject pack = PackRows().FirstOrDefault(p => (int)p["pack_id"] == request.Int("parent_gacha_id"));
            if (pack == null || pack["gacha_point"] == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            JsonArray byClass = new JsonArray();
            for (int clan = CLAN_ALL; clan <= CLASS_ID_MAX; clan++)
            {
                byClass.Add(new JsonObject());
            }
            foreach (int cardId in ((JsonArray)pack["gacha_point"]["cards"]).Select(c => (int)c))
            {
                JsonObject row = new JsonObject();
                // the goods given with the card besides it (a sleeve, an emblem, a skin): none in the pack data
                row["reward_list"] = new JsonArray();
                row["is_received"] = user.GachaPointCards.Contains(cardId);
                JsonObject card;
                int clan = CardRows().TryGetValue(cardId, out card) ? (int)card["clan"] : 0;
                ((JsonObject)byClass[CLAN_ALL])[cardId.ToString()] = row;
                if (clan != CLAN_ALL)
                {
                    ((JsonObject)byClass[clan])[cardId.ToString()] = row.DeepClone();
                }
            }
            JsonObject data = new JsonObject();
            data["gacha_point_rewards"] = byClass;
            return Result(OK, user, data);
        }

        /// <summary>
        /// A card of the pack's exchange for the pack's points: refused when it is not the pack's,
        /// was exchanged already, or the user holds too few points; else the points are taken and
        /// the card given.
        /// </summary>
        private JsonObject GachaPointExchange(Request request, User user)
        {
            int packId = request.Int("parent_gacha_id");
            int cardId = request.Int("card_id");
            JsonObject pack = PackRows().FirstOrDefault(p => (int)p["pack_id"] == packId);
            if (pack == null || pack["gacha_point"] == null || !((JsonArray)pack["gacha_point"]["cards"]).Any(c => (int)c == cardId)
                || user.GachaPointCards.Contains(cardId))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int cost = (int)pack["gacha_point"]["exchange_cost"];
            if (Bought(user.GachaPoints, packId) < cost)
            {
                return Result(NOT_ENOUGH_GOODS, user, null);
            }
            _server.Users.Update(user, u =>
            {
                u.GachaPoints[packId] -= cost;
                Grant(u, GOODS_CARD, cardId, 1);
                u.GachaPointCards.Add(cardId);
            });
            JsonObject data = new JsonObject();
            data["reward_list"] = new JsonArray(GoodsRow(GOODS_CARD, cardId, GoodsTotal(user, GOODS_CARD, cardId)));
            return Result(OK, user, data);
        }

        private static JsonObject ExchangeGoodsRow(int type, long id, int number)
        {
            JsonObject row = new JsonObject();
            row["reward_type"] = type;
            row["reward_id"] = id;
            row["reward_num"] = number;
            return row;
        }

        /// <summary>The sleeve series on sale; a product is purchased once its sleeves are all owned.</summary>
        private JsonObject SleeveInfo(Request request, User user)
        {
            JsonArray list = new JsonArray();
            foreach (JsonObject series in ShopRows("sleeve_products.json", "sleeve_list"))
            {
                JsonObject row = (JsonObject)series.DeepClone();
                foreach (JsonObject product in ((JsonArray)row["product_info"]).OfType<JsonObject>())
                {
                    product["is_purchased_product"] = IsOwned(user, (JsonArray)product["rewards"]);
                }
                list.Add(row);
            }
            JsonObject data = new JsonObject();
            data["sleeve_list"] = list;
            return Result(OK, user, data);
        }

        private JsonObject SleeveBuy(Request request, User user)
        {
            JsonObject series = ShopRows("sleeve_products.json", "sleeve_list").FirstOrDefault(s => (int)s["series_id"] == request.Int("series_id"));
            JsonObject product = series == null ? null
                : ((JsonArray)series["product_info"]).OfType<JsonObject>().FirstOrDefault(p => (int)p["product_id"] == request.Int("product_id"));
            return Buy(user, product, request.Int("sales_type"), 0, product == null ? null : (JsonArray)product["rewards"]);
        }

        /// <summary>The sleeves the user owns (the default one always), as the data array.</summary>
        private JsonObject SleeveList(Request request, User user)
        {
            JsonArray list = new JsonArray();
            foreach (long id in new[] { DEFAULT_SLEEVE_ID }.Concat(user.Sleeves).Distinct())
            {
                JsonObject row = new JsonObject();
                row["sleeve_id"] = id;
                list.Add(row);
            }
            JsonObject answer = Result(OK, user, null);
            answer["data"] = list;
            return answer;
        }

        /// <summary>The leader skin series on sale, with the skins of each sold one by one.</summary>
        private JsonObject SkinProducts(Request request, User user)
        {
            JsonArray list = new JsonArray();
            foreach (JsonObject series in ShopRows("skin_products.json", "leader_skin_list"))
            {
                JsonObject row = (JsonObject)series.DeepClone();
                bool allOwned = true;
                foreach (JsonObject product in ((JsonArray)row["product_info"]).OfType<JsonObject>())
                {
                    bool owned = IsOwned(user, (JsonArray)product["rewards"]);
                    product["is_purchased_product"] = owned;
                    allOwned &= owned;
                }
                row["is_purchased_series"] = allOwned;
                list.Add(row);
            }
            JsonObject data = new JsonObject();
            data["leader_skin_list"] = list;
            return Result(OK, user, data);
        }

        private JsonObject SkinBuy(Request request, User user)
        {
            JsonObject product = ShopRows("skin_products.json", "leader_skin_list")
                .SelectMany(s => ((JsonArray)s["product_info"]).OfType<JsonObject>())
                .FirstOrDefault(p => (int)p["product_id"] == request.Int("product_id"));
            return Buy(user, product, request.Int("sales_type"), request.Int("item_id"), product == null ? null : (JsonArray)product["rewards"]);
        }

        /// <summary>Buys a whole series at its own price: the goods of every skin of it.</summary>
        private JsonObject SkinBuySet(Request request, User user)
        {
            JsonObject series = ShopRows("skin_products.json", "leader_skin_list").FirstOrDefault(s => (int)s["series_id"] == request.Int("series_id"));
            JsonArray rewards = null;
            if (series != null)
            {
                rewards = new JsonArray();
                foreach (JsonObject product in ((JsonArray)series["product_info"]).OfType<JsonObject>())
                {
                    foreach (JsonNode reward in (JsonArray)product["rewards"])
                    {
                        rewards.Add(reward.DeepClone());
                    }
                }
            }
            return Buy(user, series, request.Int("sales_type"), request.Int("item_id"), rewards);
        }

        private JsonObject SkinIds(Request request, User user)
        {
            JsonObject data = new JsonObject();
            data["user_leader_skin_ids"] = new JsonArray(user.LeaderSkins.Select(id => (JsonNode)id).ToArray());
            return Result(OK, user, data);
        }

        /// <summary>The item shop: each product with how many more the user may buy, and the user's items.</summary>
        private JsonObject ItemPurchaseInfo(Request request, User user)
        {
            JsonArray list = new JsonArray();
            foreach (JsonObject product in ShopRows("item_products.json", "item_purchase_info"))
            {
                JsonObject row = (JsonObject)product.DeepClone();
                row["rest"] = ItemRest(user, product);
                row.Remove("limit");
                list.Add(row);
            }
            JsonArray items = new JsonArray();
            foreach (KeyValuePair<int, int> item in user.Items)
            {
                JsonObject row = new JsonObject();
                row["item_id"] = item.Key;
                row["number"] = item.Value;
                items.Add(row);
            }
            JsonObject data = new JsonObject();
            data["item_purchase_info"] = list;
            data["user_card_pack_ticket_list"] = items;
            return Result(OK, user, data);
        }

        /// <summary>
        /// Buys one of an item shop product: refused when none is left or rest is not what the
        /// server has (a stale view), or the user holds too little of what it costs.
        /// </summary>
        private JsonObject ItemPurchase(Request request, User user)
        {
            int purchaseId = request.Int("purchase_id");
            JsonObject product = ShopRows("item_products.json", "item_purchase_info").FirstOrDefault(p => (int)p["purchase_id"] == purchaseId);
            if (product == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int rest = ItemRest(user, product);
            if (rest <= 0 || rest != request.Int("rest"))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int costType = (int)product["require_item_type"];
            int costId = (int)product["require_item_id"];
            int cost = (int)product["require_item_num"];
            if (Holding(user, costType, costId) < cost)
            {
                return Result(NOT_ENOUGH_GOODS, user, null);
            }
            int type = (int)product["purchase_item_type"];
            long id = (long)product["purchase_item_id"];
            int num = (int)product["purchase_item_num"];
            _server.Users.Update(user, u =>
            {
                Pay(u, costType, costId, cost);
                Grant(u, type, id, num);
                u.ItemPurchases[purchaseId] = (u.ItemPurchases.TryGetValue(purchaseId, out int bought) ? bought : 0) + 1;
            });
            JsonObject data = new JsonObject();
            data["reward_list"] = new JsonArray(GoodsRow(costType, costId, Holding(user, costType, costId)), GoodsRow(type, id, GoodsTotal(user, type, id)));
            return Result(OK, user, data);
        }

        private static int ItemRest(User user, JsonObject product)
        {
            int bought;
            user.ItemPurchases.TryGetValue((int)product["purchase_id"], out bought);
            return (int)product["limit"] - bought;
        }

        /// <summary>
        /// A product paid the way sales_type says (a ticket of itemId, when itemId is given, must be
        /// the product's): refused when it is not sold that way, the goods are all owned already,
        /// or the user holds too little; else the price is taken and the goods given.
        /// </summary>
        private JsonObject Buy(User user, JsonObject product, int salesType, int itemId, JsonArray rewards)
        {
            if (product == null || rewards == null || rewards.Count == 0)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int goodsType;
            int costId;
            int cost;
            if (!Price(product, salesType, out goodsType, out costId, out cost) || (itemId != 0 && goodsType == GOODS_ITEM && itemId != costId))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            if (IsOwned(user, rewards))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            if (goodsType != 0 && Holding(user, goodsType, costId) < cost)
            {
                return Result(NOT_ENOUGH_GOODS, user, null);
            }
            _server.Users.Update(user, u =>
            {
                if (goodsType != 0)
                {
                    Pay(u, goodsType, costId, cost);
                }
                foreach (JsonObject reward in rewards.OfType<JsonObject>())
                {
                    Grant(u, (int)reward["reward_type"], (long)reward["reward_detail_id"], (int)reward["reward_number"]);
                }
            });
            JsonArray totals = new JsonArray();
            if (goodsType != 0)
            {
                totals.Add(GoodsRow(goodsType, costId, Holding(user, goodsType, costId)));
            }
            foreach (JsonObject reward in rewards.OfType<JsonObject>())
            {
                int type = (int)reward["reward_type"];
                long id = (long)reward["reward_detail_id"];
                totals.Add(GoodsRow(type, id, GoodsTotal(user, type, id)));
            }
            JsonObject data = new JsonObject();
            data["reward_list"] = totals;
            data["rewards"] = (JsonArray)rewards.DeepClone();
            return Result(OK, user, data);
        }

        /// <summary>
        /// The price of a product in the way asked: price_crystal, price_rupy, or price_ticket of
        /// ticket_item_id; free only when it has prices and every one is 0 (goodsType 0 then).
        /// </summary>
        private static bool Price(JsonObject product, int salesType, out int goodsType, out int costId, out int cost)
        {
            goodsType = 0;
            costId = 0;
            cost = 0;
            switch (salesType)
            {
                case SALES_CRYSTAL:
                    goodsType = GOODS_CRYSTAL;
                    return TryInt(product, "price_crystal", out cost);
                case SALES_RUPY:
                    goodsType = GOODS_RUPY;
                    return TryInt(product, "price_rupy", out cost);
                case SALES_TICKET:
                    goodsType = GOODS_ITEM;
                    return TryInt(product, "price_ticket", out cost) && TryInt(product, "ticket_item_id", out costId);
                case SALES_FREE:
                    int crystal;
                    int rupy;
                    bool hasCrystal = TryInt(product, "price_crystal", out crystal);
                    bool hasRupy = TryInt(product, "price_rupy", out rupy);
                    return (hasCrystal || hasRupy) && crystal <= 0 && rupy <= 0 && product["price_ticket"] == null;
            }
            return false;
        }

        private static bool TryInt(JsonObject row, string key, out int value)
        {
            value = 0;
            if (row[key] == null)
            {
                return false;
            }
            value = (int)row[key];
            return true;
        }

        /// <summary>True when every sleeve and skin of the goods is owned already.</summary>
        private static bool IsOwned(User user, JsonArray rewards)
        {
            bool hasUnique = false;
            foreach (JsonObject reward in rewards.OfType<JsonObject>())
            {
                int type = (int)reward["reward_type"];
                long id = (long)reward["reward_detail_id"];
                if (type == GOODS_SLEEVE || type == GOODS_SKIN)
                {
                    hasUnique = true;
                    if (GoodsTotal(user, type, id) == 0)
                    {
                        return false;
                    }
                }
            }
            return hasUnique;
        }

        private static void Grant(User user, int type, long id, int num)
        {
            switch (type)
            {
                case GOODS_CRYSTAL:
                    user.Crystal += num;
                    break;
                case GOODS_RUPY:
                    user.Rupy += num;
                    break;
                case GOODS_RED_ETHER:
                    user.RedEther += num;
                    break;
                case GOODS_ITEM:
                    user.Items[(int)id] = (user.Items.TryGetValue((int)id, out int items) ? items : 0) + num;
                    break;
                case GOODS_CARD:
                    user.Cards[(int)id] = (user.Cards.TryGetValue((int)id, out int cards) ? cards : 0) + num;
                    break;
                case GOODS_SLEEVE:
                    if (!user.Sleeves.Contains(id))
                    {
                        user.Sleeves.Add(id);
                    }
                    break;
                case GOODS_SKIN:
                    if (!user.LeaderSkins.Contains((int)id))
                    {
                        user.LeaderSkins.Add((int)id);
                    }
                    break;
            }
        }

        /// <summary>What the user holds of the goods: a number, or 1 and 0 for a sleeve or skin owned or not.</summary>
        private static int GoodsTotal(User user, int type, long id)
        {
            switch (type)
            {
                case GOODS_RED_ETHER:
                    return user.RedEther;
                case GOODS_CARD:
                    return user.Cards.TryGetValue((int)id, out int cards) ? cards : 0;
                case GOODS_SLEEVE:
                    return id == DEFAULT_SLEEVE_ID || user.Sleeves.Contains(id) ? 1 : 0;
                case GOODS_SKIN:
                    return user.LeaderSkins.Contains((int)id) ? 1 : 0;
            }
            return Holding(user, type, (int)id);
        }

        private List<JsonObject> ShopRows(string fileName, string key)
        {
            string path = Path.Combine(_server.DataDir, fileName);
            if (!File.Exists(path))
            {
                return new List<JsonObject>();
            }
            JsonArray rows = JsonNode.Parse(File.ReadAllText(path))[key] as JsonArray;
            return rows == null ? new List<JsonObject>() : rows.OfType<JsonObject>().ToList();
        }
    }
}
