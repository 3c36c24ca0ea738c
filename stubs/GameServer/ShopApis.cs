// Stand-in for the game server's deck, card, card pack and shop APIs: decks are kept as sent once
// they pass the deck rules, crafting and destructing trade red ether for cards at the card master's
// rates, packs take their price and draw cards of their card set, and payments grant nothing unless
// the billing stand-in has the order paid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        public const int NOT_ENOUGH_GOODS = 2001;
        public const int DECK_INVALID = 2002;
        public const int PAYMENT_NOT_PAID = 3001;

        /// <summary>Copies of one card a deck may hold.</summary>
        public const int SAME_CARD_MAX = 3;
        /// <summary>Decks a user may keep in one format.</summary>
        public const int DECK_NUM_MAX = 40;
        /// <summary>Class id of the cards every class may use.</summary>
        public const int NEUTRAL_CLASS_ID = 0;

        // reward_type values (the client's UserGoods.Type).
        public const int GOODS_CRYSTAL = 1;
        public const int GOODS_RUPY = 3;
        public const int GOODS_RED_ETHER = 4;
        public const int GOODS_ITEM = 5;
        public const int GOODS_CARD = 6;

        // type_detail values of a pack's ways to buy it (the client's GachaUI.CardPackType).
        public const int PACK_CRYSTAL = 1;
        public const int PACK_CRYSTAL_MULTI = 2;
        public const int PACK_TICKET = 4;
        public const int PACK_TICKET_MULTI = 5;
        public const int PACK_RUPY = 6;
        public const int PACK_RUPY_MULTI = 7;
        public const int PACK_CRYSTAL_SELECT_SKIN = 9;

        private const string DECK_CODE_CHARS = "abcdefghijkmnpqrstuvwxyz23456789";
        private const int DECK_CODE_LENGTH = 4;

        private static readonly Random s_Random = new Random();

        private void AddShopApis()
        {
            _sessionApis.Add("deck/update", DeckUpdate);
            _sessionApis.Add("deck/get_empty_deck_number", EmptyDeckNumber);
            _sessionApis.Add("card/create", CardCreate);
            _sessionApis.Add("card/destruct", CardDestruct);
            _sessionApis.Add("pack/info", PackInfo);
            _sessionApis.Add("pack/info_tutorial_end", PackInfo);
            _sessionApis.Add("card/comment_num", CardCommentNum);
            _sessionApis.Add("pack/open", PackOpen);
            _sessionApis.Add("pack/get_leader_skin_owned_status", LeaderSkinOwnedStatus);
            _sessionApis.Add("deck_code", GenerateDeckCode);
            _sessionApis.Add("deck", DeckFromCode);
            _sessionApis.Add("config/update_foil_preferred", UpdateFoilPreferred);
            _sessionApis.Add("payment_start", PaymentStart);
            _sessionApis.Add("payment_finish", PaymentFinish);
            AddShopGoodsApis();
        }

        /// <summary>
        /// Saves a deck (deck_no of deck_format) or deletes it (is_delete 1). A deck holds no more
        /// than DECK_CARD_NUM cards, SAME_CARD_MAX of one card, only cards of its class or neutral
        /// ones. It may hold cards the user does not own (a deck made from a deck code): the client
        /// does not take such a deck into a battle that asks for owned cards.
        /// </summary>
        private JsonObject DeckUpdate(Request request, User user)
        {
            int deckNo = request.Int("deck_no");
            int format = request.Int("deck_format");
            int classId = request.Int("class_id");
            if (deckNo <= 0 || classId < CLASS_ID_MIN || classId > CLASS_ID_MAX)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            if (request.Int("is_delete") == 1)
            {
                _server.Users.Update(user, u => u.Decks.RemoveAll(d => d.DeckNo == deckNo && d.Format == format));
                return Result(OK, user, DeckUpdateData());
            }
            List<int> cardIds = IntList(request.Params["card_id_array"]);
            if (!IsValidDeck(classId, cardIds))
            {
                return Result(DECK_INVALID, user, null);
            }
            _server.Users.Update(user, u =>
            {
                Deck deck = u.Decks.FirstOrDefault(d => d.DeckNo == deckNo && d.Format == format);
                if (deck == null)
                {
                    deck = new Deck();
                    deck.DeckNo = deckNo;
                    deck.Format = format;
                    u.Decks.Add(deck);
                }
                deck.ClassId = classId;
                deck.Name = request.Text("deck_name");
                deck.SleeveId = long.TryParse(request.Text("sleeve_id"), out long sleeveId) ? sleeveId : 0;
                deck.LeaderSkinId = request.Int("leader_skin_id");
                deck.CardIds = cardIds;
            });
            return Result(OK, user, DeckUpdateData());
        }

        /// <summary>The number of comments on each card: the stand-in keeps no comments, so none has any.</summary>
        private JsonObject CardCommentNum(Request request, User user)
        {
            JsonObject data = new JsonObject();
            data["comment_num_list"] = new JsonObject();
            return Result(OK, user, data);
        }

        /// <summary>The smallest deck number of the format with no deck, or 0 when all DECK_NUM_MAX are used.</summary>
        private JsonObject EmptyDeckNumber(Request request, User user)
        {
            int format = request.Int("deck_format");
            int empty = 0;
            for (int deckNo = 1; deckNo <= DECK_NUM_MAX; deckNo++)
            {
                if (!user.Decks.Any(d => d.DeckNo == deckNo && d.Format == format))
                {
                    empty = deckNo;
                    break;
                }
            }
            JsonObject data = new JsonObject();
            data["empty_deck_num"] = empty;
            return Result(OK, user, data);
        }

        private static JsonObject DeckUpdateData()
        {
            JsonObject data = new JsonObject();
            data["achieved_info"] = new JsonObject();
            data["reward_list"] = new JsonArray();
            return data;
        }

        private bool IsValidDeck(int classId, List<int> cardIds)
        {
            if (cardIds.Count > DECK_CARD_NUM)
            {
                return false;
            }
            Dictionary<int, JsonObject> master = CardRows();
            foreach (IGrouping<int, int> same in cardIds.GroupBy(id => id))
            {
                JsonObject card;
                if (!master.TryGetValue(same.Key, out card))
                {
                    return false;
                }
                int clan = (int)card["clan"];
                if (clan != NEUTRAL_CLASS_ID && clan != classId)
                {
                    return false;
                }
            }
            // Copies count by base card, so a card and its alternate art share the limit.
            return cardIds.GroupBy(id => BaseCardId(master[id])).All(g => g.Count() <= SAME_CARD_MAX);
        }

        /// <summary>
        /// Crafts cards (card_id_number_array: card id to number, as JSON text), each for its
        /// use_red_ether; refused whole when one card cannot be crafted or the red ether is short.
        /// </summary>
        private JsonObject CardCreate(Request request, User user)
        {
            Dictionary<int, int> numbers = CardNumbers(request);
            Dictionary<int, JsonObject> master = CardRows();
            if (numbers == null || !numbers.Keys.All(id => master.ContainsKey(id) && IsCraftable(master[id])))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int cost = numbers.Sum(n => (int)master[n.Key]["use_red_ether"] * n.Value);
            if (cost > user.RedEther)
            {
                return Result(NOT_ENOUGH_GOODS, user, null);
            }
            _server.Users.Update(user, u =>
            {
                u.RedEther -= cost;
                foreach (KeyValuePair<int, int> n in numbers)
                {
                    u.Cards[n.Key] = (u.Cards.TryGetValue(n.Key, out int owned) ? owned : 0) + n.Value;
                }
            });
            return Result(OK, user, CardGoodsData(user, numbers.Keys));
        }

        /// <summary>
        /// Destructs owned cards (card_id_number_array as for crafting), each for its
        /// get_red_ether; refused whole when the user lacks one of them.
        /// </summary>
        private JsonObject CardDestruct(Request request, User user)
        {
            Dictionary<int, int> numbers = CardNumbers(request);
            Dictionary<int, JsonObject> master = CardRows();
            if (numbers == null || !numbers.Keys.All(id => master.ContainsKey(id) && IsCraftable(master[id])))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            if (numbers.Any(n => !user.Cards.TryGetValue(n.Key, out int owned) || owned < n.Value))
            {
                return Result(NOT_ENOUGH_GOODS, user, null);
            }
            int gain = numbers.Sum(n => (int)master[n.Key]["get_red_ether"] * n.Value);
            _server.Users.Update(user, u =>
            {
                u.RedEther += gain;
                foreach (KeyValuePair<int, int> n in numbers)
                {
                    u.Cards[n.Key] -= n.Value;
                    if (u.Cards[n.Key] == 0)
                    {
                        u.Cards.Remove(n.Key);
                    }
                }
            });
            return Result(OK, user, CardGoodsData(user, numbers.Keys));
        }

        private static bool IsCraftable(JsonObject card)
        {
            JsonNode flag = card["is_not_craft_destruct"];
            return flag == null || !(bool)flag;
        }

        /// <summary>card_id_number_array: a JSON object of card id to a positive number; null if not.</summary>
        private static Dictionary<int, int> CardNumbers(Request request)
        {
            JsonObject given;
            try
            {
                given = JsonNode.Parse(request.Text("card_id_number_array")) as JsonObject;
            }
            catch (Exception)
            {
                return null;
            }
            if (given == null || given.Count == 0)
            {
                return null;
            }
            Dictionary<int, int> numbers = new Dictionary<int, int>();
            foreach (KeyValuePair<string, JsonNode> pair in given)
            {
                if (!int.TryParse(pair.Key, out int id) || pair.Value == null || !int.TryParse(pair.Value.ToString(), out int num) || num <= 0)
                {
                    return null;
                }
                numbers[id] = num;
            }
            return numbers;
        }

        /// <summary>The user's red ether and numbers of the cards, as new totals.</summary>
        private static JsonObject CardGoodsData(User user, IEnumerable<int> cardIds)
        {
            JsonArray rewards = new JsonArray();
            rewards.Add(GoodsRow(GOODS_RED_ETHER, 0, user.RedEther));
            foreach (int id in cardIds)
            {
                rewards.Add(GoodsRow(GOODS_CARD, id, user.Cards.TryGetValue(id, out int owned) ? owned : 0));
            }
            JsonObject data = new JsonObject();
            data["reward_list"] = rewards;
            return data;
        }

        private static JsonObject GoodsRow(int type, long id, int number)
        {
            JsonObject row = new JsonObject();
            row["reward_type"] = type;
            row["reward_detail_id"] = id;
            row["reward_number"] = number;
            return row;
        }

        /// <summary>The packs on sale and their ways to buy them, from the pack data.</summary>
        private JsonObject PackInfo(Request request, User user)
        {
            JsonArray configs = new JsonArray();
            foreach (JsonObject pack in PackRows())
            {
                JsonObject config = new JsonObject();
                config["parent_gacha_id"] = (int)pack["pack_id"];
                config["base_pack_id"] = (int)pack["base_pack_id"];
                config["gacha_type"] = (int)pack["gacha_type"];
                config["pack_category"] = (int)pack["pack_category"];
                config["complete_date"] = DateTimeOffset.UtcNow.AddYears(1).ToString("yyyy-MM-dd HH:mm:ss");
                config["is_hide"] = false;
                config["open_count"] = 0;
                config["open_count_limit"] = pack["open_count_limit"] == null ? 0 : (int)pack["open_count_limit"];
                config["cardpack_banner_list"] = new JsonArray();
                config["is_new"] = false;
                config["is_pre_release"] = false;
                // Keys the client reads whatever their value; null when the pack has none (a
                // special pack has its text and takes the effects of another pack).
                config["gacha_detail"] = pack["gacha_detail"]?.DeepClone();
                config["override_draw_effect_pack_id"] = pack["override_draw_effect_pack_id"]?.DeepClone();
                config["override_ui_effect_pack_id"] = pack["override_ui_effect_pack_id"]?.DeepClone();
                config["gacha_point"] = GachaPointRow(user, pack);
                JsonArray children = new JsonArray();
                foreach (JsonNode child in (JsonArray)pack["child_gacha_info"])
                {
                    children.Add(child.DeepClone());
                }
                config["child_gacha_info"] = children;
                configs.Add(config);
            }
            JsonObject data = new JsonObject();
            data["pack_config_list"] = configs;
            return Result(OK, user, data);
        }

        /// <summary>
        /// Opens pack_num packs of pack_id bought the way gacha_id says: its cost times the number
        /// is taken from the crystals, rupies or tickets, then each pack draws cards_per_pack cards
        /// of its card set, each slot's rarity by the pack's weights and the last slot at least
        /// last_card_min_rarity; cards of exclude_card_ids are never drawn.
        /// </summary>
        private JsonObject PackOpen(Request request, User user)
        {
            int packId = request.Int("pack_id");
            int gachaId = request.Int("gacha_id");
            int packNum = request.Int("pack_num");
            JsonObject pack = PackRows().FirstOrDefault(p => (int)p["pack_id"] == packId);
            JsonObject gacha = pack == null ? null
                : ((JsonArray)pack["child_gacha_info"]).OfType<JsonObject>().FirstOrDefault(g => (int)g["gacha_id"] == gachaId);
            if (gacha == null || packNum <= 0)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int typeDetail = (int)gacha["type_detail"];
            int cost = (int)gacha["cost"] * packNum;
            int itemId = gacha["item_id"] == null ? 0 : (int)gacha["item_id"];
            int goodsType = PackGoodsType(typeDetail);
            if (goodsType == 0)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            if (Holding(user, goodsType, itemId) < cost)
            {
                return Result(NOT_ENOUGH_GOODS, user, null);
            }

            HashSet<int> excluded = new HashSet<int>(IntList(request.Params["exclude_card_ids"]));
            int cardSetId = (int)pack["card_set_id"];
            List<JsonObject> pool = CardRows().Values
                .Where(c => (int)c["card_set_id"] == cardSetId && !excluded.Contains((int)c["card_id"]))
                .ToList();
            if (pool.Count == 0)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            List<JsonObject> drawn = new List<JsonObject>();
            int perPack = (int)pack["cards_per_pack"];
            for (int p = 0; p < packNum; p++)
            {
                for (int slot = 0; slot < perPack; slot++)
                {
                    int minRarity = slot == perPack - 1 ? (int)pack["last_card_min_rarity"] : 0;
                    drawn.Add(DrawCard(pool, (JsonObject)pack["rarity_weights"], minRarity));
                }
            }

            _server.Users.Update(user, u =>
            {
                Pay(u, goodsType, itemId, cost);
                if (pack["gacha_point"] != null)
                {
                    u.GachaPoints[packId] = Bought(u.GachaPoints, packId) + (int)pack["gacha_point"]["increase"] * packNum;
                }
                foreach (JsonObject card in drawn)
                {
                    int id = (int)card["card_id"];
                    u.Cards[id] = (u.Cards.TryGetValue(id, out int owned) ? owned : 0) + 1;
                }
            });

            JsonArray packList = new JsonArray();
            foreach (JsonObject card in drawn)
            {
                JsonObject row = new JsonObject();
                row["card_id"] = (int)card["card_id"];
                row["base_card_id"] = BaseCardId(card);
                row["rarity"] = (int)card["rarity"];
                packList.Add(row);
            }
            JsonArray rewards = new JsonArray();
            rewards.Add(GoodsRow(goodsType, itemId, Holding(user, goodsType, itemId)));
            foreach (int id in drawn.Select(c => (int)c["card_id"]).Distinct())
            {
                rewards.Add(GoodsRow(GOODS_CARD, id, user.Cards[id]));
            }
            JsonObject data = new JsonObject();
            data["pack_list"] = packList;
            data["reward_list"] = rewards;
            return Result(OK, user, data);
        }

        /// <summary>
        /// The cards with a leader skin of the select-skin pack parent_gacha_id, by class (keys
        /// "1" to "8"; an empty object for a class with none), each keyed by its card id with its
        /// skin and whether the user owns that skin.
        /// </summary>
        private JsonObject LeaderSkinOwnedStatus(Request request, User user)
        {
            int packId = request.Int("parent_gacha_id");
            JsonObject pack = PackRows().FirstOrDefault(p => (int)p["pack_id"] == packId);
            JsonArray skinCards = pack == null ? null : pack["skin_cards"] as JsonArray;
            if (skinCards == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            Dictionary<int, JsonObject> cards = CardRows();
            JsonObject data = new JsonObject();
            for (int classId = CLASS_ID_MIN; classId <= CLASS_ID_MAX; classId++)
            {
                data[classId.ToString()] = new JsonObject();
            }
            foreach (JsonObject skinCard in skinCards.OfType<JsonObject>())
            {
                int cardId = (int)skinCard["card_id"];
                int skinId = (int)skinCard["leader_skin_id"];
                if (!cards.TryGetValue(cardId, out JsonObject card) || !(data[((int)card["clan"]).ToString()] is JsonObject inClass))
                {
                    return Result(INVALID_PARAMETER, user, null);
                }
                JsonObject row = new JsonObject();
                row["card_id"] = cardId;
                row["leader_skin_id"] = skinId;
                row["has_leader_skin"] = user.LeaderSkins.Contains(skinId);
                inClass[cardId.ToString()] = row;
            }
            return Result(OK, user, data);
        }

        private static int PackGoodsType(int typeDetail)
        {
            switch (typeDetail)
            {
                case PACK_CRYSTAL:
                case PACK_CRYSTAL_MULTI:
                case PACK_CRYSTAL_SELECT_SKIN:
                    return GOODS_CRYSTAL;
                case PACK_RUPY:
                case PACK_RUPY_MULTI:
                    return GOODS_RUPY;
                case PACK_TICKET:
                case PACK_TICKET_MULTI:
                    return GOODS_ITEM;
            }
            return 0;
        }

        private static int Holding(User user, int goodsType, int itemId)
        {
            switch (goodsType)
            {
                case GOODS_CRYSTAL:
                    return user.Crystal;
                case GOODS_RUPY:
                    return user.Rupy;
                case GOODS_ITEM:
                    return user.Items.TryGetValue(itemId, out int num) ? num : 0;
            }
            return 0;
        }

        private static void Pay(User user, int goodsType, int itemId, int cost)
        {
            switch (goodsType)
            {
                case GOODS_CRYSTAL:
                    user.Crystal -= cost;
                    break;
                case GOODS_RUPY:
                    user.Rupy -= cost;
                    break;
                case GOODS_ITEM:
                    user.Items[itemId] -= cost;
                    break;
            }
        }

        /// <summary>
        /// A card of the pool: a rarity of at least minRarity by the weights, then a card of that
        /// rarity; the nearest lower rarity the pool has when it has none of it.
        /// </summary>
        private static JsonObject DrawCard(List<JsonObject> pool, JsonObject weights, int minRarity)
        {
            List<KeyValuePair<int, int>> rarities = weights
                .Select(w => new KeyValuePair<int, int>(int.Parse(w.Key), (int)w.Value))
                .Where(w => w.Key >= minRarity && w.Value > 0)
                .OrderBy(w => w.Key)
                .ToList();
            int rarity = rarities.Count == 0 ? minRarity : rarities[rarities.Count - 1].Key;
            int total = rarities.Sum(w => w.Value);
            int roll;
            lock (s_Random)
            {
                roll = total > 0 ? s_Random.Next(total) : 0;
            }
            foreach (KeyValuePair<int, int> w in rarities)
            {
                if (roll < w.Value)
                {
                    rarity = w.Key;
                    break;
                }
                roll -= w.Value;
            }
            List<JsonObject> candidates = new List<JsonObject>();
            for (int r = rarity; r >= 0 && candidates.Count == 0; r--)
            {
                candidates = pool.Where(c => (int)c["rarity"] == r).ToList();
            }
            if (candidates.Count == 0)
            {
                candidates = pool;
            }
            lock (s_Random)
            {
                return candidates[s_Random.Next(candidates.Count)];
            }
        }

        /// <summary>A code for a deck (clan, cardID), kept so the deck can be looked up by it.</summary>
        private JsonObject GenerateDeckCode(Request request, User user)
        {
            int clan = request.Int("clan");
            List<int> cardIds = IntList(request.Params["cardID"]);
            Dictionary<int, JsonObject> master = CardRows();
            if (clan < CLASS_ID_MIN || clan > CLASS_ID_MAX || cardIds.Count == 0 || !cardIds.All(master.ContainsKey))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            string code;
            lock (_deckCodes)
            {
                do
                {
                    char[] chars = new char[DECK_CODE_LENGTH];
                    lock (s_Random)
                    {
                        for (int i = 0; i < chars.Length; i++)
                        {
                            chars[i] = DECK_CODE_CHARS[s_Random.Next(DECK_CODE_CHARS.Length)];
                        }
                    }
                    code = new string(chars);
                }
                while (_deckCodes.ContainsKey(code));
                JsonObject deck = new JsonObject();
                deck["clan"] = clan;
                deck["deck_format"] = request.Int("deck_format");
                deck["cardID"] = new JsonArray(cardIds.Select(id => (JsonNode)id).ToArray());
                _deckCodes[code] = deck;
            }
            JsonObject data = new JsonObject();
            data["deck_code"] = code;
            return Result(OK, user, data);
        }

        /// <summary>Whether the user's decks take foil copies first.</summary>
        private JsonObject UpdateFoilPreferred(Request request, User user)
        {
            _server.Users.Update(user, u => u.IsFoilPreferred = request.Int("is_foil_preferred") == 1);
            return Result(OK, user, new JsonObject());
        }

        private readonly Dictionary<string, JsonObject> _deckCodes = new Dictionary<string, JsonObject>();

        /// <summary>The deck a code was made for.</summary>
        private JsonObject DeckFromCode(Request request, User user)
        {
            JsonObject deck;
            lock (_deckCodes)
            {
                if (!_deckCodes.TryGetValue(request.Text("deck_code").Trim().ToLowerInvariant(), out deck))
                {
                    return Result(INVALID_PARAMETER, user, null);
                }
                deck = (JsonObject)deck.DeepClone();
            }
            JsonObject data = new JsonObject();
            data["deck"] = deck;
            return Result(OK, user, data);
        }

        /// <summary>Starts a purchase of a product: an order the billing service is to be paid for.</summary>
        private JsonObject PaymentStart(Request request, User user)
        {
            string productId = request.Text("product_id");
            if (productId == "")
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            string orderId = _server.Billing.StartOrder(user.ViewerId, productId);
            JsonObject data = new JsonObject();
            data["order_id"] = orderId;
            data["product_id"] = productId;
            return Result(OK, user, data);
        }

        /// <summary>
        /// Ends a purchase: the crystals of its product are given only for an order of this user
        /// that the billing service has paid, and only once.
        /// </summary>
        private JsonObject PaymentFinish(Request request, User user)
        {
            string orderId = request.Text("order_id");
            Billing.Order order = _server.Billing.TakePaidOrder(user.ViewerId, orderId);
            if (order == null)
            {
                return Result(PAYMENT_NOT_PAID, user, null);
            }
            int crystals = _server.Billing.CrystalsOf(order.ProductId);
            _server.Users.Update(user, u => u.Crystal += crystals);
            JsonObject data = new JsonObject();
            data["reward_list"] = new JsonArray(GoodsRow(GOODS_CRYSTAL, 0, user.Crystal));
            return Result(OK, user, data);
        }

        private static List<int> IntList(JsonNode node)
        {
            List<int> list = new List<int>();
            JsonArray array = node as JsonArray;
            if (array == null && node != null)
            {
                try
                {
                    array = JsonNode.Parse(node.ToString()) as JsonArray;
                }
                catch (Exception)
                {
                    array = null;
                }
            }
            if (array == null)
            {
                return list;
            }
            foreach (JsonNode item in array)
            {
                if (item != null && int.TryParse(item.ToString(), out int value))
                {
                    list.Add(value);
                }
            }
            return list;
        }

        private Dictionary<int, JsonObject> CardRows()
        {
            Dictionary<int, JsonObject> rows = new Dictionary<int, JsonObject>();
            JsonArray cards = ReadCardMaster()["card_list"] as JsonArray;
            if (cards != null)
            {
                foreach (JsonObject card in cards.OfType<JsonObject>())
                {
                    rows[(int)card["card_id"]] = card;
                }
            }
            return rows;
        }

        private static int BaseCardId(JsonObject card)
        {
            return card["base_card_id"] == null ? (int)card["card_id"] : (int)card["base_card_id"];
        }

        private List<JsonObject> PackRows()
        {
            string path = Path.Combine(_server.DataDir, "packs.json");
            if (!File.Exists(path))
            {
                return new List<JsonObject>();
            }
            JsonArray packs = JsonNode.Parse(File.ReadAllText(path))["pack_list"] as JsonArray;
            return packs == null ? new List<JsonObject>() : packs.OfType<JsonObject>().ToList();
        }
    }
}
