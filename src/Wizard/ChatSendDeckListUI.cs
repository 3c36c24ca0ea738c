/*
 * Drives deck selection for sharing to chat. CreateDeckListDialog opens a deck list covering all
 * formats, and tapping a deck opens a confirmation dialog showing that deck. Confirming passes the
 * deck to the onDecideDeck callback and closes the list. The list dialog is stored in
 * _dialogDeckList, so CreateDeckListDialog must run before any confirmation.
 */
using System;
using UnityEngine;
using Cute;
using static Cute.Toolbox;
using System.Linq;
using Cute.Json;

namespace Wizard
{
    public class ChatSendDeckListUI
    {
        /// <summary>
        /// Panel depth given to the confirmation dialog through SetPanelDepth.
        /// </summary>
        private const int DEPTH_DECK_SHARE_CONFIRM_DIALOG = 15;

        private DeckDecisionUI  _prefabDeckDecisionUI;
        private DeckListDialog  _dialogDeckList;
        private Action<DeckData> _onDecideDeck;
        
        public ChatSendDeckListUI(DeckDecisionUI prefabDeckDecisionUI, Action<DeckData> onDecideDeck)
        {
            _prefabDeckDecisionUI = prefabDeckDecisionUI;
            _onDecideDeck = onDecideDeck;
        }

        public void CreateDeckListDialog(DisplayDeckListParamData deckListParamData)
        {
            // Tells the dialog whether the data holds any deck under Format.All. It is passed as
            // one of the creation flags.
            bool existUnlimitedDeck = deckListParamData.IsExistDeckListByFormat(Format.All);
            _dialogDeckList = DeckListDialog.CreateDeckDialogDeckList(Data.SystemText.Get("Guild_Chat_0011"), deckListParamData, Format.All,
                false,
                (dialogDeckList, deckData) => CreateDeckSelectConfirmDialog(deckData),
                true,
                null,
                null,
                true, 
                existUnlimitedDeck,
                null,
                true,
                (deckList, dialog) =>
                {
                    // Page selection in the list wraps around from the last page to the first.
                    deckList.IsEnablePageSelectLoop = true;
                }
                );
        }

        private void CreateDeckSelectConfirmDialog(DeckData deckData)
        {
            SystemText SystemText = Data.SystemText;
            // Button 1 confirms the selection. Button 2 opens the deck's card list and leaves this
            // dialog open, because isNotCloseWindowButton2 is set.
            DialogBase confrimDialog = UIManager.GetInstance().CreateDialogClose(false);
            confrimDialog.SetButtonText(SystemText.Get("Common_0004"), SystemText.Get("Card_0083"));
            confrimDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
            confrimDialog.SetPanelDepth(DEPTH_DECK_SHARE_CONFIRM_DIALOG);
            
            // A fresh DeckDecisionUI is instantiated from the prefab for each confirmation and
            // becomes the dialog's content.
            DeckDecisionUI deckUI = UnityEngine.Object.Instantiate(_prefabDeckDecisionUI);
            deckUI.SetText(SystemText.Get("Guild_Chat_0012", new string[1] { deckData.GetDeckName() }));
            deckUI.Initialize(deckData, null);
            confrimDialog.SetObj(deckUI.gameObject);
			confrimDialog.onPushButton2 = deckUI.OnClickCreateCardList;
            confrimDialog.ClickSe_Btn2 = Se.TYPE.SYS_BTN_DECIDE;
            confrimDialog.isNotCloseWindowButton2 = true;
            deckUI.DeckName = deckData.GetDeckName();
            // Confirming reports the deck and closes the whole list dialog.
            confrimDialog.onPushButton1 = () =>
            {
                _onDecideDeck.Call(deckData);
                _dialogDeckList.Close();
            };
        }
    }
}
