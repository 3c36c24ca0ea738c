/*
 * Lets the player pick a fixed number of decks, in order, for a multi-deck room rule. Create
 * builds a new GameObject, copies the current picks and opens a DeckListDialog. The dialog gets
 * each deck's frame from DeckSelectHandler and sends taps to OnSelectDeck. Tapping a picked deck
 * removes it and closes the gap; tapping another deck appends it, and filling the last slot asks
 * for confirmation. Confirming hands the list to OnDecide and destroys the object; cancelling
 * empties every slot.
 */
using System;
using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard.RoomMatch
{
    public class RoomDeckMultiSelect : MonoBehaviour
    {
        /// <summary>
        /// Fixed-length slot list in which picks fill the front slots and null marks the empty
        /// slots after them.
        /// </summary>
        private List<DeckData> _multiDeckRuleDeck;
        private DeckListDialog _deckSelectDialog;
        public Action<List<DeckData>> OnDecide { get; set; }
        public Action OnClose;

        private int _deckCount;
        /// <summary>
        /// Count of filled slots, which is also the index where the next pick goes.
        /// </summary>
        private int _deckIndex;

        public static RoomDeckMultiSelect Create(int deckCount, List<DeckData> currentSelect, RoomBase room)
        {
            GameObject obj = new GameObject();
            var selectClass = obj.AddComponent<RoomDeckMultiSelect>();
            selectClass.Initialize(deckCount, currentSelect, room);
            return selectClass;
        }

        public void Close()
        {
            if (_deckSelectDialog != null)
            {
                _deckSelectDialog.Close();
            }
        }

        private void Initialize(int deckCount, List<DeckData> currentSelect, RoomBase room)
        {
            // A gathering room with no CustomDeck in its list leaves the room and opens no dialog,
            // which leaves _multiDeckRuleDeck null.
            if (room.IsGathering && room.DisplayDeckListParamData.IsDeckListByAttributeEmpty(DeckAttributeType.CustomDeck))
                // 配信ルールデッキが1つもない場合、
            {
                // ルームを抜ける
                room.OnGatheringDeckListIsEmpty();
                return;
            }
            _deckCount = deckCount;
            _multiDeckRuleDeck = new List<DeckData>();
            // currentSelect needs at least deckCount entries, and only its non-null entries count
            // toward _deckIndex.
            for (int i = 0; i < deckCount; i++)
            {
                _multiDeckRuleDeck.Add(currentSelect[i]);
                if (currentSelect[i] != null)
                {
                    _deckIndex++;
                }
            }

            var convention = RoomBase.ConnectController.ConventionInfo;
            bool isUsePossessionCard = RoomBase.ConnectController.CanUseNonPossessionCard;
            _deckSelectDialog = DeckListDialog.CreateDeckDialogSingleFormat(
                room.DisplayDeckListParamData,
                null, false, null, OnSelectDeck,
                DeckSelectHandler, convention, Format.Max, null, false, false, isUsePossessionCard, room.EnableFirstViewLastUseDeck);
        }

        private void OnSelectDeck(DialogBase dialogBase, DeckData deck)
        {
            int deckIndex = SearchDeckIndex(deck);
            if (deckIndex >= 0)
            {
                // Removal shifts later picks left: [A, B, C] minus A gives [B, C, null], and
                // _deckIndex drops from 3 to 2.
                _multiDeckRuleDeck[deckIndex] = null;
                for (int i = deckIndex + 1; i < _multiDeckRuleDeck.Count; i++)
                {
                    _multiDeckRuleDeck[i - 1] = _multiDeckRuleDeck[i];
                    _multiDeckRuleDeck[i] = null;
                }
                _deckIndex--;
            }
            else
            {
                _multiDeckRuleDeck[_deckIndex] = deck;
                _deckIndex++;
                // Reaching deckCount shows the confirm step, with decide and cancel callbacks.
                if (_deckIndex >= _deckCount)
                {
                    deckSelectEnd.OnSelectDeckInMultiDeckRoom(
                        dialogBase,
                        OnDecideDeckList, OnCancelDeckList);
                }
            }
        }

        private void OnDecideDeckList()
        {
            OnDecide(_multiDeckRuleDeck);
            Destroy(gameObject);
            Cute.EventExtension.Call(OnClose);
        }

        private void OnCancelDeckList()
        {
            for (int i = 0; i < _multiDeckRuleDeck.Count; i++)
            {
                _multiDeckRuleDeck[i] = null;
            }
            _deckIndex = 0;
            _deckSelectDialog.DeckDialogCustomHandlerRefresh();
        }

        /// <summary>
        /// Two decks match only if both their default-deck flag and their ID agree, so a default
        /// deck and another deck sharing an ID stay distinct.
        /// </summary>
        private static bool IsSameDeck(DeckData deck1, DeckData deck2)
        {
            if (deck1.IsDefaultDeck() != deck2.IsDefaultDeck())
            {
                return false;
            }

            return deck1.GetDeckID() == deck2.GetDeckID();
        }

        private int SearchDeckIndex(DeckData deck)
        {
            return _multiDeckRuleDeck.FindIndex(tempDeck => tempDeck != null ? IsSameDeck(tempDeck, deck) : false);
        }

        /// <summary>
        /// Checks run in order. A deck already picked shows its slot number, so index 0 shows as 1,
        /// and stays tappable while grey so it can be removed. A deck whose class a different pick
        /// already uses shows RoomBattle_0085 and cannot be chosen. Once every slot is full, all
        /// other decks are unselectable.
        /// </summary>
        public DeckListMenuUI.DeckFrameCustomise DeckSelectHandler(DeckData deck)
        {
            var defaultSetting = new DeckListMenuUI.DeckFrameCustomise();

            int deckIndex = SearchDeckIndex(deck);
            if (deckIndex >= 0)
            {
                // すでにリストにあったら、グレイアウトだけする
                defaultSetting.SetText(Data.SystemText.Get("RoomBattle_0084", (deckIndex + 1).ToString()), LabelDefine.TEXT_COLOR_NORMAL);
                defaultSetting._graySelectable = true;
                return defaultSetting;
            }
            if (!AddableCheck(deck))
            {
                // デッキ追加不可で文字だけ追加
                defaultSetting.SetText(Data.SystemText.Get("RoomBattle_0085"), LabelDefine.TEXT_COLOR_NORMAL);
                defaultSetting._notSelect = true;
                return defaultSetting;
            }
            else if (_deckIndex >= _deckCount)
            {
                defaultSetting._notSelect = true;
                return defaultSetting;
            }

            return defaultSetting;
        }

        /// <summary>
        /// Returns false when any other picked deck has the same class ID, so each class appears at
        /// most once; the deck itself is excluded so it never blocks itself.
        /// </summary>
        private bool AddableCheck(DeckData deck)
        {
            int searchDeckClass = _multiDeckRuleDeck.FindIndex(
                tempDeck => tempDeck != null ? !IsSameDeck(tempDeck, deck) && tempDeck.GetDeckClassID() == deck.GetDeckClassID() : false
                );
            if (searchDeckClass >= 0)
            {
                return false;
            }
            return true;
        }
    }
}
