/*
 * Adds replay sharing to chat. Init wires the share button and builds a ChatSendReplayListUI. A
 * click runs ReplayInfoTask and opens the replay list only after it completes. Choosing a replay
 * sends ChatAddReplayTask with its battle id, then calls the callback given to Init.
 */
using System;
using UnityEngine;
using Cute;
using Messaging;

namespace Wizard
{
    public class ChatSendReplayUI : MonoBehaviour, IChatActionUI
    {
        [SerializeField]
        private UIButton            _buttonReplayShare;
        [SerializeField]
        private ChatReplayListDialog  _prefabReplayShareDialog;
        [SerializeField]
        private ChatReplaySendConfirmDialog    _prefabReplaySendConfirmDialog;

        private ChatSendReplayListUI    _chatSendReplayListUI;
        private IChatApiSettings        _chatApiSettings;
        private ChatConnectController   _chatConnectController;
        private Action                  _eventOnSendRepleySuccess;
        
        public void Init(IChatSettings chatSettings, ChatConnectController chatConnectController, 
            ChatLogUI chatLogUI, Action actionAddNewChatLogAfterSendChat)
        {
            _chatApiSettings = chatSettings.ApiSettings;
            _chatConnectController = chatConnectController;
            _eventOnSendRepleySuccess = actionAddNewChatLogAfterSendChat;

            // The list UI reports the chosen replay back to OnDecideReplay.
            _chatSendReplayListUI = new ChatSendReplayListUI(_prefabReplayShareDialog, _prefabReplaySendConfirmDialog, OnDecideReplay);

            // Clearing first keeps a repeated Init from stacking click handlers.
            _buttonReplayShare.onClick.Clear();
            _buttonReplayShare.onClick.Add(new EventDelegate(() =>
            {
                OnClickReplayShareButton();
            }));
        }

        private void OnClickReplayShareButton()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            ReplayInfoTask replayInfoTask = new ReplayInfoTask();
            // The list dialog is built only after the task completes. At that point it reads
            // Data.ReplayInfo.Items.
            _chatConnectController.StartConnectCommon(replayInfoTask, (r) =>
            {
                _chatSendReplayListUI.CreateReplayListDialog();
            }, false);
        }

        private void OnDecideReplay(ReplayInfoItem infoItem)
        {
            ChatAddReplayTask task = new ChatAddReplayTask(_chatApiSettings.ApiChatAddReplay);
            // Only the replay's battle_id is sent.
            task.SetParameter(infoItem.battle_id);

            _chatConnectController.StartConnectCommon(task, (code) =>
            {
                // The result code is ignored, and the success callback runs whenever this
                // completion is invoked.
                _eventOnSendRepleySuccess.Call();
            }, false);
        }
    }
}
