// Stand-in for the game server's sealed arena: an entry paid in crystals, rupies or a ticket, a
// class chosen, packs of that class's and neutral cards opened with a few phantom cards lent, a
// deck built of them, its battles matched against another run's player and their wins and losses
// counted, and at the end one card chosen of the offered ones.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        // How the entry is paid (the client's ArenaData.eARENA_PAY).
        public const int SEALED_PAY_CRYSTAL = 1;
        public const int SEALED_PAY_RUPY = 2;
        public const int SEALED_CRYSTAL_COST = 200;
        public const int SEALED_RUPY_COST = 150;
        /// <summary>The entry's tickets, of the arena ticket take two takes too (the entry dialog counts that one).</summary>
        public const int SEALED_TICKET_COST = 1;

        public const int SEALED_PACK_NUM = 6;
        public const int SEALED_PACK_CARD_NUM = 8;
        public const int SEALED_PHANTOM_CARD_NUM = 2;
        public const int SEALED_BATTLE_NUM = 5;
        public const int SEALED_REWARD_CANDIDATE_NUM = 3;
        public const int SEALED_BASE_REWARD_RUPY = 50;
        public const int SEALED_WIN_REWARD_RUPY = 50;

        private void AddSealedApis()
        {
            _sessionApis.Add("arena_sealed/top", SealedTop);
            _sessionApis.Add("arena_sealed/entry", SealedEntry);
            _sessionApis.Add("arena_sealed/select_class", SealedSelectClass);
            _sessionApis.Add("arena_sealed/get_card_list", SealedCardList);
            _sessionApis.Add("arena_sealed/update_deck", SealedUpdateDeck);
            _sessionApis.Add("arena_sealed/get_card_maintenance_list", SealedMaintenanceCardList);
            _sessionApis.Add("arena_sealed/retire", SealedRetire);
            _sessionApis.Add("arena_sealed/finish", SealedFinish);
            _sessionApis.Add("arena_sealed/select_phantom_card", SealedSelectPhantomCard);
            _sessionApis.Add("arena_sealed/pack_info", PackInfo);
            _sessionApis["arena_sealed_battle/do_matching"] = SealedBattleDoMatching;
            _sessionApis["arena_sealed_battle/finish"] = SealedBattleFinish;
        }

        /// <summary>The run's battle matched against another player of a sealed run, with the run's deck; a run without a whole deck is refused.</summary>
        private JsonObject SealedBattleDoMatching(Request request, User user)
        {
            if (!user.Sealed.IsJoin || user.Sealed.IsRetire || user.Sealed.DeckCardIds.Count != DECK_CARD_NUM
                || user.Sealed.WinCount + user.Sealed.LoseCount >= SEALED_BATTLE_NUM)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            Deck deck = new Deck { ClassId = user.Sealed.ClassId, CardIds = user.Sealed.DeckCardIds.Select(id => Math.Abs(id) - SealedRun.SEALED_CARD_ID_OFFSET).ToList() };
            return DoMatching(request, user, "arena_sealed_battle", deck);
        }

        /// <summary>
        /// The result of the run's battle the server paired: its win or loss added to the run; a
        /// battle not paired (or already reported) and a run with all its battles played are refused.
        /// </summary>
        private JsonObject SealedBattleFinish(Request request, User user)
        {
            Matchmaking.Entry battle = _server.Matching.Find(user.ViewerId);
            if (!user.Sealed.IsJoin || user.Sealed.IsRetire || battle == null || battle.Queue != "arena_sealed_battle" || battle.BattleId == null
                || user.Sealed.WinCount + user.Sealed.LoseCount >= SEALED_BATTLE_NUM)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            JsonObject answer = Finishes.Finish(request, user, 0);
            bool isWin = (int)answer["data"]["battle_result"] == BattleFinish.RESULT_WIN;
            _server.Users.Update(user, u =>
            {
                if (isWin)
                {
                    u.Sealed.WinCount++;
                }
                else
                {
                    u.Sealed.LoseCount++;
                }
            });
            return answer;
        }

        /// <summary>
        /// The card sets of a run's packs (the sealed arena's card_pack_id_list): the sets of the
        /// packs on sale in turn, a pack each.
        /// </summary>
        public List<int> SealedCardPackIds()
        {
            List<int> sets = PackRows().Select(pack => (int)pack["card_set_id"]).Distinct().ToList();
            List<int> ids = new List<int>();
            for (int i = 0; i < SEALED_PACK_NUM && sets.Count > 0; i++)
            {
                ids.Add(sets[i % sets.Count]);
            }
            return ids;
        }

        /// <summary>The card sets of a run's packs as the home page names them.</summary>
        public JsonArray SealedCardPackIdList()
        {
            return new JsonArray(SealedCardPackIds().Select(id => (JsonNode)id.ToString()).ToArray());
        }

        /// <summary>The whole run: entry, class, cards, deck and results.</summary>
        private JsonObject SealedTop(Request request, User user)
        {
            JsonObject data = SealedEntryData(user);
            AddSealedCards(data, user.Sealed);
            data["win_count"] = user.Sealed.WinCount;
            data["lose_count"] = user.Sealed.LoseCount;
            return Result(OK, user, data);
        }

        /// <summary>consume_item_type: the entry is paid and a new run starts; one run at a time.</summary>
        private JsonObject SealedEntry(Request request, User user)
        {
            int pay = request.Int("consume_item_type");
            if (user.Sealed.IsJoin)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            int goodsType;
            int total;
            if (pay == SEALED_PAY_CRYSTAL && user.Crystal >= SEALED_CRYSTAL_COST)
            {
                _server.Users.Update(user, u => u.Crystal -= SEALED_CRYSTAL_COST);
                goodsType = PresentBox.GOODS_CRYSTAL;
                total = user.Crystal;
            }
            else if (pay == SEALED_PAY_RUPY && user.Rupy >= SEALED_RUPY_COST)
            {
                _server.Users.Update(user, u => u.Rupy -= SEALED_RUPY_COST);
                goodsType = PresentBox.GOODS_RUPY;
                total = user.Rupy;
            }
            else if (pay == ARENA_PAY_TICKET && user.Items.TryGetValue(TWO_PICK_TICKET_ITEM_ID, out int tickets) && tickets >= SEALED_TICKET_COST)
            {
                _server.Users.Update(user, u => u.Items[TWO_PICK_TICKET_ITEM_ID] = tickets - SEALED_TICKET_COST);
                goodsType = PresentBox.GOODS_ITEM;
                total = tickets - SEALED_TICKET_COST;
            }
            else
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u => u.Sealed = new SealedRun { IsJoin = true });

            // The entry's own list names the goods by reward_id and reward_num; the totals are read
            // by their usual names too.
            int goodsId = goodsType == PresentBox.GOODS_ITEM ? TWO_PICK_TICKET_ITEM_ID : 0;
            JsonObject paid = GoodsRow(goodsType, goodsId, total);
            paid["reward_id"] = goodsId;
            paid["reward_num"] = total;
            JsonObject data = SealedEntryData(user);
            data["reward_list"] = new JsonArray(paid);
            return Result(OK, user, data);
        }

        /// <summary>
        /// class_id: the packs are opened, of cards of the class and neutral ones, and the class's
        /// rarest card is lent as phantom cards.
        /// </summary>
        private JsonObject SealedSelectClass(Request request, User user)
        {
            int classId = request.Int("class_id");
            if (!user.Sealed.IsJoin || user.Sealed.ClassId != 0 || classId < CLASS_ID_MIN || classId > CLASS_ID_MAX)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            List<JsonObject> pool = CardRows().Values
                .Where(card => (int)card["clan"] == 0 || (int)card["clan"] == classId)
                .OrderBy(card => (int)card["card_id"])
                .ToList();
            if (pool.Count == 0)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            // each pack of its card set's cards (all of the pool's when the set has none of them)
            List<int> packSets = SealedCardPackIds();
            List<JsonObject> drawn = new List<JsonObject>();
            lock (s_Random)
            {
                for (int i = 0; i < SEALED_PACK_NUM * SEALED_PACK_CARD_NUM; i++)
                {
                    int cardSetId = packSets.Count > 0 ? packSets[i / SEALED_PACK_CARD_NUM] : 0;
                    List<JsonObject> packPool = pool.Where(card => card["card_set_id"] != null && (int)card["card_set_id"] == cardSetId).ToList();
                    if (packPool.Count == 0)
                    {
                        packPool = pool;
                    }
                    drawn.Add(packPool[s_Random.Next(packPool.Count)]);
                }
            }
            JsonObject phantom = pool.Where(card => (int)card["clan"] == classId)
                .OrderByDescending(card => (int)card["rarity"]).ThenBy(card => (int)card["card_id"]).FirstOrDefault();

            _server.Users.Update(user, u =>
            {
                u.Sealed.ClassId = classId;
                foreach (JsonObject card in drawn)
                {
                    AddSealedCard(u.Sealed, (int)card["card_id"], false, 1);
                }
                if (phantom != null)
                {
                    AddSealedCard(u.Sealed, (int)phantom["card_id"], true, SEALED_PHANTOM_CARD_NUM);
                }
            });

            JsonArray gacha = new JsonArray();
            foreach (JsonObject card in drawn)
            {
                JsonObject row = new JsonObject();
                row["card_id"] = (int)card["card_id"];
                row["base_card_id"] = BaseCardId(card);
                row["rarity"] = (int)card["rarity"];
                gacha.Add(row);
            }
            JsonObject data = new JsonObject();
            data["class_id"] = classId;
            data["gacha_card_list"] = gacha;
            // no supplies are given with the packs here, so no supply_list
            AddSealedCards(data, user.Sealed);
            return Result(OK, user, data);
        }

        private JsonObject SealedCardList(Request request, User user)
        {
            JsonObject data = new JsonObject();
            AddSealedCards(data, user.Sealed);
            return Result(OK, user, data);
        }

        /// <summary>
        /// card_id_array: the cards drawn, then the phantom cards, by card id; each no more often
        /// than the run has it, and no more than a deck's cards.
        /// </summary>
        private JsonObject SealedUpdateDeck(Request request, User user)
        {
            JsonArray arrays = request.Params["card_id_array"] as JsonArray;
            if (!user.Sealed.IsJoin || user.Sealed.ClassId == 0 || arrays == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            List<int> deck = new List<int>();
            for (int i = 0; i < arrays.Count && i < 2; i++)
            {
                JsonArray ids = arrays[i] as JsonArray;
                if (ids == null)
                {
                    continue;
                }
                foreach (JsonNode id in ids)
                {
                    deck.Add(SealedCardId((int)id, i == 1));
                }
            }
            bool owned = deck.GroupBy(id => id).All(group =>
            {
                SealedCard card = user.Sealed.Cards.FirstOrDefault(c => SealedCardId(c.CardId, c.IsPhantom) == group.Key);
                return card != null && card.Number >= group.Count();
            });
            if (!owned || deck.Count > DECK_CARD_NUM)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u => u.Sealed.DeckCardIds = deck);
            JsonObject data = new JsonObject();
            AddSealedCards(data, user.Sealed);
            return Result(OK, user, data);
        }

        /// <summary>No card is under maintenance here.</summary>
        private JsonObject SealedMaintenanceCardList(Request request, User user)
        {
            JsonObject data = new JsonObject();
            data["maintenance_card_list"] = new JsonArray();
            return Result(OK, user, data);
        }

        /// <summary>The run ends early; its rewards are given and the cards to choose from offered.</summary>
        private JsonObject SealedRetire(Request request, User user)
        {
            if (!user.Sealed.IsJoin || user.Sealed.IsRetire)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            return Result(OK, user, EndSealedRun(user));
        }

        /// <summary>The run ends once all its battles are played; a run ended already answers its result again.</summary>
        private JsonObject SealedFinish(Request request, User user)
        {
            if (!user.Sealed.IsJoin || !user.Sealed.IsRetire && user.Sealed.WinCount + user.Sealed.LoseCount < SEALED_BATTLE_NUM)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            if (user.Sealed.IsRetire)
            {
                // a run already ended (retired) answers its result again: the cards it offers, its rewards given
                JsonObject data = new JsonObject();
                data["reward_card_candidate_list"] = new JsonArray(user.Sealed.RewardCardCandidates.Select(id => (JsonNode)id).ToArray());
                data["rewards"] = new JsonArray();
                data["reward_list"] = new JsonArray();
                return Result(OK, user, data);
            }
            return Result(OK, user, EndSealedRun(user));
        }

        /// <summary>select_card_id: one of the offered cards is given and the run is over.</summary>
        private JsonObject SealedSelectPhantomCard(Request request, User user)
        {
            int cardId = request.Int("select_card_id");
            if (!user.Sealed.IsRetire || !user.Sealed.RewardCardCandidates.Contains(cardId))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u =>
            {
                u.Cards[cardId] = (u.Cards.TryGetValue(cardId, out int number) ? number : 0) + 1;
                u.Sealed = new SealedRun();
            });
            JsonObject data = new JsonObject();
            data["rewards"] = new JsonArray(RewardRow(PresentBox.GOODS_CARD, cardId, 1));
            data["reward_list"] = new JsonArray(GoodsRow(PresentBox.GOODS_CARD, cardId, user.Cards[cardId]));
            return Result(OK, user, data);
        }

        /// <summary>Rupies for the run and each win, and the cards of the class to choose one of.</summary>
        private JsonObject EndSealedRun(User user)
        {
            int rupy = SEALED_BASE_REWARD_RUPY + SEALED_WIN_REWARD_RUPY * user.Sealed.WinCount;
            List<int> pool = CardRows().Values
                .Where(card => (int)card["clan"] == 0 || (int)card["clan"] == user.Sealed.ClassId)
                .Select(card => (int)card["card_id"])
                .ToList();
            List<int> candidates = new List<int>();
            lock (s_Random)
            {
                while (candidates.Count < SEALED_REWARD_CANDIDATE_NUM && candidates.Count < pool.Count)
                {
                    int id = pool[s_Random.Next(pool.Count)];
                    if (!candidates.Contains(id))
                    {
                        candidates.Add(id);
                    }
                }
            }
            _server.Users.Update(user, u =>
            {
                u.Rupy += rupy;
                u.Sealed.IsRetire = true;
                u.Sealed.RewardCardCandidates = candidates;
            });
            JsonObject data = new JsonObject();
            data["reward_card_candidate_list"] = new JsonArray(candidates.Select(id => (JsonNode)id).ToArray());
            data["rewards"] = new JsonArray(RewardRow(PresentBox.GOODS_RUPY, 0, rupy));
            data["reward_list"] = new JsonArray(GoodsRow(PresentBox.GOODS_RUPY, 0, user.Rupy));
            return data;
        }

        private static JsonObject SealedEntryData(User user)
        {
            JsonObject data = new JsonObject();
            data["is_join"] = user.Sealed.IsJoin;
            data["is_retire"] = user.Sealed.IsRetire;
            data["deck_card_num_max"] = DECK_CARD_NUM;
            data["class_id"] = user.Sealed.ClassId;
            return data;
        }

        /// <summary>The run's cards, its deck in sealed card ids, and whether the deck is whole.</summary>
        private static void AddSealedCards(JsonObject data, SealedRun run)
        {
            JsonArray cards = new JsonArray();
            foreach (SealedCard card in run.Cards)
            {
                JsonObject row = new JsonObject();
                row["card_id"] = card.CardId;
                row["is_phantom"] = card.IsPhantom;
                row["number"] = card.Number;
                cards.Add(row);
            }
            data["sealed_card_list"] = cards;
            data["deck_card_list"] = new JsonArray(run.DeckCardIds.Select(id => (JsonNode)id).ToArray());
            data["is_deck_completed"] = run.DeckCardIds.Count == DECK_CARD_NUM;
        }

        private static void AddSealedCard(SealedRun run, int cardId, bool isPhantom, int number)
        {
            SealedCard card = run.Cards.FirstOrDefault(c => c.CardId == cardId && c.IsPhantom == isPhantom);
            if (card == null)
            {
                card = new SealedCard { CardId = cardId, IsPhantom = isPhantom };
                run.Cards.Add(card);
            }
            card.Number += number;
        }

        /// <summary>The client's sealed card id: the card's over SEALED_CARD_ID_OFFSET, negative for a phantom card.</summary>
        private static int SealedCardId(int cardId, bool isPhantom)
        {
            int id = SealedRun.SEALED_CARD_ID_OFFSET + cardId;
            return isPhantom ? -id : id;
        }

        private static JsonObject RewardRow(int type, long id, int count)
        {
            JsonObject row = new JsonObject();
            row["reward_type"] = type;
            row["reward_detail_id"] = id;
            row["reward_count"] = count;
            return row;
        }
    }
}
