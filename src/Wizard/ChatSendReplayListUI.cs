/*
 * Builds the dialogs for picking a replay to share. CreateReplayListDialog opens an XL dialog
 * holding a ChatReplayListDialog filled from Data.ReplayInfo.Items. Choosing a row opens a
 * confirmation dialog for that replay. Confirming passes the replay to the decision callback and
 * closes the stored list dialog, so the list must be created before any confirmation.
 */
using System;
using Cute;
using UnityEngine;
using static Cute.Toolbox;
using Cute.Json;

namespace Wizard
{
    public class ChatSendReplayListUI
    {
        /// <summary>
        /// Panel depth given to the confirmation dialog through SetPanelDepth.
        /// </summary>
        private const int DEPTH_REPLAY_SHARE_CONFIRM_DIALOG = 15;

        private ChatReplayListDialog    _prefabReplayShareDialog;
        private ChatReplaySendConfirmDialog _prefabReplaySendConfirmDialog;

        private Action<ReplayInfoItem> _onDecideReplay;

        /// <summary>
        /// The list dialog is kept so the confirm handler can close it after a replay is chosen.
        /// </summary>
        private DialogBase              _dialogReplayList;
        
        public ChatSendReplayListUI(ChatReplayListDialog prefabReplayShareDialog, 
            ChatReplaySendConfirmDialog prefabReplaySendConfirmDialog, 
            Action<ReplayInfoItem> onDecideDeck)
        {
            _prefabReplayShareDialog = prefabReplayShareDialog;
            _prefabReplaySendConfirmDialog = prefabReplaySendConfirmDialog;
            _onDecideReplay = onDecideDeck;
        }


        /// <summary>
        /// リプレイリストダイアログを生成する.
        /// </summary>
        public void CreateReplayListDialog()
        {
            _dialogReplayList = UIManager.GetInstance().CreateDialogClose(false);
            _dialogReplayList.SetSize(DialogBase.Size.XL);
            _dialogReplayList.SetTitleLabel(Data.SystemText.Get("OtherTop_0033"));
            _dialogReplayList.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
            
            ChatReplayListDialog replayShareList = UnityEngine.Object.Instantiate(_prefabReplayShareDialog);
            _dialogReplayList.SetObj(replayShareList.gameObject);
            // Rows come from Data.ReplayInfo.Items as they are when this runs, and tapping a row
            // opens the confirmation dialog.
            replayShareList.Init(Data.ReplayInfo.Items, CreateReplaySelectConfirmDialog);
        }

        private void CreateReplaySelectConfirmDialog(ReplayInfoItem infoItem)
        {
            // The blue button confirms. The cancel button has no handler set here.
            DialogBase confrimDialog = UIManager.GetInstance().CreateDialogClose(false);
            confrimDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            confrimDialog.SetTitleLabel(Data.SystemText.Get("Guild_Chat_0003"));
            confrimDialog.SetButtonText(Data.SystemText.Get("Guild_Chat_0026"));
            confrimDialog.SetPanelDepth(DEPTH_REPLAY_SHARE_CONFIRM_DIALOG);

            ChatReplaySendConfirmDialog confirmUI =
                UnityEngine.Object.Instantiate(_prefabReplaySendConfirmDialog);
            confrimDialog.SetObj(confirmUI.gameObject);

            // The player's own name and emblem id are passed along with the chosen replay.
            string ownName = PlayerStaticData.UserName;
            long ownEmblemID = PlayerStaticData.UserEmblemID;
            confirmUI.SetData(ownName, ownEmblemID, infoItem);
            // Confirming reports the replay and closes the list dialog behind this confirmation.
            confrimDialog.onPushButton1 = () =>
            {
                _onDecideReplay.Call(infoItem);
                _dialogReplayList.Close();
            };
        }
    }
}
