/*
 * Saves the decks used in the last multi-deck room battle through PlayerPrefsWrapper and restores
 * them, with up to four slots per side. Player decks are stored only as deck IDs and turned back
 * into decks through RoomBase.GetDeckByDeckId, so a load returns whatever deck that room maps the
 * ID to. Enemy decks are stored through one DeckDataSerialize per slot, built from the same index
 * in five parallel key tables plus, when the constructor flag is set, a card-ID key. Saves and
 * loads pair up by slot index, so a list saved in order is read back in that order.
 */
using System.Collections.Generic;

namespace Wizard
{
    namespace RoomMatch
    {
        public class RoomDeckListSerialize
        {
            /// <summary>
            /// These are slot-indexed key tables: entry i of each enemy table belongs to room slot
            /// i. Every table has four entries, so an index of 4 or more throws
            /// IndexOutOfRangeException in CreateEnemyDeckSerialize or in the player methods.
            /// </summary>
            private static readonly KeyValuePair<string, int>[] ENEMY_DECK_ID_PREFS_KEY = new KeyValuePair<string, int>[4]
            {
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_DECK_ID_MULTI_DECK_ROOM1,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_DECK_ID_MULTI_DECK_ROOM2,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_DECK_ID_MULTI_DECK_ROOM3,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_DECK_ID_MULTI_DECK_ROOM4
            };
            private static readonly KeyValuePair<string, int>[] ENEMY_DECK_CLASS_LIST_PREFS_KEY = new KeyValuePair<string, int>[4]
            {
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CLASS_ID_MULTI_DECK_ROOM1,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CLASS_ID_MULTI_DECK_ROOM2,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CLASS_ID_MULTI_DECK_ROOM3,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CLASS_ID_MULTI_DECK_ROOM4
            };

            private static readonly KeyValuePair<string, string>[] ENEMY_DECK_SLEEVE_LIST_PREFS_KEY = new KeyValuePair<string, string>[4]
            {
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_SLEEVE_ID_MULTI_DECK_ROOM1,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_SLEEVE_ID_MULTI_DECK_ROOM2,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_SLEEVE_ID_MULTI_DECK_ROOM3,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_SLEEVE_ID_MULTI_DECK_ROOM4
            };

            private static readonly KeyValuePair<string, int>[] ENEMY_DECK_SKIN_LIST_PREFS_KEY = new KeyValuePair<string, int>[4]
            {
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_SKIN_ID_MULTI_DECK_ROOM1,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_SKIN_ID_MULTI_DECK_ROOM2,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_SKIN_ID_MULTI_DECK_ROOM3,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_SKIN_ID_MULTI_DECK_ROOM4
            };

            /// <summary>
            /// These keys are used only when the constructor flag is true. Otherwise enemy
            /// serializers get no card-ID key.
            /// </summary>
            private static readonly KeyValuePair<string, string>[] ENEMY_DECK_CARD_ID_KEY = new KeyValuePair<string, string>[4]
            {
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CARD_ID_ROOM1,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CARD_ID_ROOM2,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CARD_ID_ROOM3,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CARD_ID_ROOM4
            };

            private static readonly KeyValuePair<string, int>[] ENEMY_DECK_FORMAT = new KeyValuePair<string, int>[4]
             {
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CARD_ID_FORMAT1,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CARD_ID_FORMAT2,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CARD_ID_FORMAT3,
                PlayerPrefsWrapper.LAST_BATTLE_ENEMY_CARD_ID_FORMAT4,               
             };

        /// <summary>
        /// The flag stays fixed for the object's lifetime. It decides whether every enemy
        /// serializer this instance builds also carries the card-ID list key.
        /// </summary>
        public RoomDeckListSerialize(bool enableCardIdList){
                _isEnabeCardIdList = enableCardIdList;
            }

            private bool _isEnabeCardIdList;
            /// <summary>
            /// This is the player-side match for the enemy ID table. Slot 0 is shared by the
            /// single-deck and list methods, so SavePlayerDeck(DeckData) overwrites the first entry
            /// of a saved list.
            /// </summary>
            readonly KeyValuePair<string, int>[] PLAYER_DECK_ID_PREFS_KEY = new KeyValuePair<string, int>[4]
            {
                PlayerPrefsWrapper.LAST_BATTLE_DECK_ID_MULTI_DECK_ROOM1,
                PlayerPrefsWrapper.LAST_BATTLE_DECK_ID_MULTI_DECK_ROOM2,
                PlayerPrefsWrapper.LAST_BATTLE_DECK_ID_MULTI_DECK_ROOM3,
                PlayerPrefsWrapper.LAST_BATTLE_DECK_ID_MULTI_DECK_ROOM4
            };

            public void SavePlayerDeck(DeckData deck)
            {
                PlayerPrefsWrapper.SetValue(PLAYER_DECK_ID_PREFS_KEY[0], deck.GetDeckID());
            }

            /// <summary>
            /// Reads slot 0, which is the key written by SavePlayerDeck(DeckData).
            /// </summary>
            public DeckData LoadPlayerDeckSingle(RoomBase room)
            {
                return room.GetDeckByDeckId(PlayerPrefsWrapper.GetValue(PLAYER_DECK_ID_PREFS_KEY[0]));
            }

            /// <summary>
            /// Writes deck i to slot i for each list entry, and a list longer than four throws on
            /// the fifth entry. A null banDeck leaves the previously stored ban ID in place rather
            /// than clearing it.
            /// </summary>
            public void SavePlayerDeck(List<DeckData> deck, DeckData banDeck)
            {
                for (int i = 0; i < deck.Count; i++)
                {
                    PlayerPrefsWrapper.SetValue(PLAYER_DECK_ID_PREFS_KEY[i], deck[i].GetDeckID());
                }

                if (banDeck != null)
                {
                    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_PLAYER_BAN_DECK_ID, banDeck.GetDeckID());
                }
            }

            /// <summary>
            /// Reads slots 0 to selectDeckCount-1 no matter how many were last saved. For example,
            /// with three decks saved and selectDeckCount 4, the last entry comes from whatever ID
            /// slot 4 held before.
            /// </summary>
            public List<DeckData> LoadPlayerDeck(int selectDeckCount, RoomBase room)
            {
                List<DeckData> resultDeck = new List<DeckData>();
                for (int i = 0; i < selectDeckCount; i++)
                {
                    var loadedDeck = room.GetDeckByDeckId(PlayerPrefsWrapper.GetValue(PLAYER_DECK_ID_PREFS_KEY[i]));
                    resultDeck.Add(loadedDeck);
                }

                return resultDeck;
            }

            /// <summary>
            /// Resolves the stored player ban ID through the room. SavePlayerDeck skips a null ban
            /// deck, so this can return a deck from an earlier save.
            /// </summary>
            public DeckData LoadPlayerBanDeck(RoomBase room)
            {
                DeckData resultBanDeck = null;
                resultBanDeck = room.GetDeckByDeckId(PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_BATTLE_PLAYER_BAN_DECK_ID));

                return resultBanDeck;
            }

            /// <summary>
            /// Builds the serializer for one enemy slot by taking entry index from every enemy key
            /// table, so all stored fields of a deck share the same slot number.
            /// </summary>
            private DeckDataSerialize CreateEnemyDeckSerialize(int index)
            {
                var deckId = ENEMY_DECK_ID_PREFS_KEY[index];
                var deckClassList = ENEMY_DECK_CLASS_LIST_PREFS_KEY[index];
                var deckSleeveList = ENEMY_DECK_SLEEVE_LIST_PREFS_KEY[index];
                var deckSkinList = ENEMY_DECK_SKIN_LIST_PREFS_KEY[index];
                var formatKey = ENEMY_DECK_FORMAT[index];


                var result = new DeckDataSerialize(deckId, deckClassList, deckSleeveList, deckSkinList, formatKey);

                if (_isEnabeCardIdList)
                {
                    // With the flag false, CardIdListKey keeps whatever value the
                    // DeckDataSerialize constructor gave it.
                    result.CardIdListKey = ENEMY_DECK_CARD_ID_KEY[index];
                }

                return result;
            }

            /// <summary>
            /// Wraps the deck in a one-element list so it goes to slot 0, the slot
            /// LoadEnemyDeckSingle reads.
            /// </summary>
            public void SaveEnemyDeck(DeckData deck)
            {
                List<DeckData> list = new List<DeckData>();
                list.Add(deck);

                SaveEnemyDeckList(list);
            }

            public DeckData LoadEnemyDeckSingle()
            {
                // Loads exactly one slot and returns the only element of that list.
                return LoadEnemyDeckList(1)[0];
            }

            // デッキリストと禁止デッキ(処理用)
            // 保存→デッキのみ
            public void SaveEnemyDeckList(List<DeckData> deckList)
            {
                // Each deck gets a new serializer for its own slot. Nothing here clears the slots
                // beyond deckList.Count, so they keep older data.
                for (int i = 0; i < deckList.Count; i++)
                {
                    var serializer = CreateEnemyDeckSerialize(i);
                    serializer.Save(deckList[i]);
                }
            }

            public List<DeckData> LoadEnemyDeckList(int selectDeckCount)
            {
                List<DeckData> resultDeck = new List<DeckData>();
                for (int i = 0; i < selectDeckCount; i++)
                {
                    var serializer = CreateEnemyDeckSerialize(i);
                    var deck = serializer.Load();
                    resultDeck.Add(deck);


                }

                return resultDeck;
            }

            /// <summary>
            /// Loads the decks like LoadEnemyDeckList and also picks the ban deck by matching each
            /// loaded deck's ID against the stored enemy ban ID. If no slot matches, resultBanDeck
            /// is null. If several match, the last one in slot order wins. For example, a stored
            /// ban ID of 12 with slots holding 5, 12 and 30 returns the second deck.
            /// </summary>
            public void LoadEnemyDeckListAndBanDeck(int selectDeckCount, out List<DeckData> resultDeckList, out DeckData resultBanDeck)
            {
                List<DeckData> loadedDeckList = new List<DeckData>();
                DeckData loadedBanDeck = null;
                int savedBanDeckId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_BATTLE_ENEMY_BAN_DECK_ID);

                for (int i = 0; i < selectDeckCount; i++)
                {
                    var serializer = CreateEnemyDeckSerialize(i);
                    var deck = serializer.Load();
                    loadedDeckList.Add(deck);

                    if (savedBanDeckId == deck.GetDeckID())
                    {
                        loadedBanDeck = deck;
                    }
                }

                resultDeckList = loadedDeckList;
                resultBanDeck = loadedBanDeck;
            }

        }

    } //namespace RoomMatch
}     //namespace Wizard
