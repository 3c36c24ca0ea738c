/*
 * Adds deck sharing to chat. Init wires the share button and builds a ChatSendDeckListUI whose
 * decision callback is OnDecideDeck. A click fetches the player's decks with DeckMyListTask and,
 * after that request completes, opens the deck list. Choosing a deck sends ChatAddDeckTask with
 * the API format code and deck id. On completion it calls the callback given to Init, which adds
 * the new chat log. Init must run before the button is used.
 */
using System;
using funapi.Management;
using UnityEngine;
using Cute;
using static Cute.Toolbox;
using MessagePack;
using MsgPackSerializer = Messaging.MsgPackSerializer;
using System.Linq;
using Cute.Json;

namespace Wizard
{
    public class ChatSendDeckUI : MonoBehaviour, IChatActionUI
    {
        [SerializeField]
        private UIButton _buttonDeckShare;
        [SerializeField]
        private DeckDecisionUI _prefabDeckDecisionUI;

        private ChatSendDeckListUI  _chatSendDeckListUI;
        private IChatApiSettings    _chatApiSettings;
        private ChatConnectController _chatConnectController;
        private Action              _eventOnSendDeckSuccess;

        public void Init(IChatSettings chatSettings, ChatConnectController chatConnectController, 
            ChatLogUI chatLogUI, Action actionAddNewChatLogAfterSendChat)
        {
            _chatApiSettings = chatSettings.ApiSettings;
            _chatConnectController = chatConnectController;
            _eventOnSendDeckSuccess = actionAddNewChatLogAfterSendChat;

            // A new list UI is created on each Init, so the latest callbacks are used.
            _chatSendDeckListUI = new ChatSendDeckListUI(_prefabDeckDecisionUI, OnDecideDeck);

            // Clearing first keeps a repeated Init from stacking duplicate click handlers.
            _buttonDeckShare.onClick.Clear();
            _buttonDeckShare.onClick.Add(new EventDelegate(() =>
            {
                OnClickDeckShareButton();
            }));
        }

        private void OnClickDeckShareButton()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

            DeckMyListTask DeckMyListTask = new DeckMyListTask();
            DeckMyListTask.SetParameter(Format.All);

            _chatConnectController.StartConnectCommon(DeckMyListTask, (result) =>
            {
                // The deck data is read from the task only inside the completion callback, after
                // the request has filled it.
                _chatSendDeckListUI.CreateDeckListDialog(DeckMyListTask.DisplayDeckListParamData);
            }, false);
        }

        private void OnDecideDeck(DeckData deckData)
        {
            ChatAddDeckTask chatAddDeckTask = new ChatAddDeckTask(_chatApiSettings.ApiChatAddDeck);
            // The deck's Format enum is converted to the integer the chat API expects.
            int formatType = Data.FormatConvertApi(deckData.Format);
            int deckId = deckData.GetDeckID();
            chatAddDeckTask.SetParameter(formatType, deckId);
            _chatConnectController.StartConnectCommon(chatAddDeckTask, (code) =>
            {
                // The result code is ignored, and the success callback runs whenever
                // StartConnectCommon invokes this completion.
                _eventOnSendDeckSuccess.Call();
            }, false);
        }
    }
}
