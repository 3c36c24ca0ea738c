/*
 * Renders a shared replay entry: a notice label that is always shown, plus a replay info view for
 * open entries. The view is instantiated from a prefab on first use and given the poster's user
 * info, the replay info and a play callback. Pressing play first sends a replay detail request
 * with the message ID, and the replay starts from that request's callback, returning afterwards to
 * the scene set in the chat settings. GetSize returns the notice's measured size for closed
 * entries and a fixed 514x156 otherwise.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>リプレイ情報</summary>
    public class ChatLogContentReplay : ChatLogContentBase
    {
        //..............................................................
        // 定数.

        /// <summary>各コンテンツのサイズ</summary>
        static readonly Vector2 SIZE_REPLAY_CONTENT = new Vector2(514, 156);

        //..............................................................
        // SerializeField.

        /// <summary>リプレイ情報のプレハブ</summary>
        [SerializeField] ChatReplayInfoView _prefabReplayInfoUI = null;

        /// <summary>リプレイ情報の表示場所</summary>
        [SerializeField] GameObject _rootReplayInfoUI = null;

        /// <summary>終了情報の表示パーツ</summary>
        [SerializeField] ChatLogPartsNotice _noticeUI = null;

        /// <summary>リプレイ情報のUI</summary>
        ChatReplayInfoView _replayInfoView = null;

        /// <summary>
        /// Kept from SetData because the play callback reads its MessageId and ReplayInfo later.
        /// </summary>
        ChatMessageInfo _messageInfo = null;

        //..............................................................
        // プロパティ.

        /// <inheritdoc />
        public override List<ChatMessageInfo.eMessageType> ListMessagetType { get; } =
            new List<ChatMessageInfo.eMessageType>() { ChatMessageInfo.eMessageType.REPLAY };

        //--------------------------------------------------------------
        // 外部からの呼び出し用メソッド.

        /// <inheritdoc />
        public override void SetData(ChatMessageInfo messageInfo)
        {
            // Stored before display because SetReplayInfoView reads this field, not the parameter.
            _messageInfo = messageInfo;

            SetReplayDisplay(messageInfo);
        }

        /// <inheritdoc />
        public override Vector2 GetSize(ChatMessageInfo messageInfo)
        {
            // Measures the end text, the same one SetReplayDisplay shows for closed entries.
            if (messageInfo.IsCloseContent)
            {
                // 情報共有終了の場合.

                return _noticeUI.GetSize(GetNoticeText(true), true);
            }
            return SIZE_REPLAY_CONTENT;
        }

        //--------------------------------------------------------------
        // メソッド.

        /// <summary>リプレイ情報コンテンツの表示</summary>
        void SetReplayDisplay(ChatMessageInfo messageInfo)
        {
            // Closed entries show only the notice with the end text; open ones show the replay
            // view and the sharing notice.
            bool isEnd = messageInfo.IsCloseContent;

            _rootReplayInfoUI.SetActive(!isEnd);
            _noticeUI.gameObject.SetActive(true);
            _noticeUI.SetText(GetNoticeText(isEnd), isEnd);

            if (isEnd)
            {
                // レプレイ情報共有終了の場合.
                return;
            }

            SetReplayInfoView();
        }

        /// <summary>テキスト取得</summary>
        string GetNoticeText(bool isEnd){
            // isEnd picks the end key or the sharing key; GetSize calls this with true.
            string text = isEnd
                ? Data.SystemText.Get("Guild_Chat_0015")
                : Data.SystemText.Get("Guild_Chat_0027");
            return text;
        }

        /// <summary>レプレイ情報Viewの表示</summary>
        void SetReplayInfoView()
        {
            // Created once under _rootReplayInfoUI; later messages refresh the same view.
            if (_replayInfoView == null)
            {
                _replayInfoView = NGUITools.AddChild(_rootReplayInfoUI, _prefabReplayInfoUI.gameObject).GetComponent<ChatReplayInfoView>();
            }

            var userInfo = _messageInfo.UserInfo;
            // OnClickBtnPlayReplay is handed over as the view's play callback.
            _replayInfoView.SetData(userInfo, _messageInfo.ReplayInfo, OnClickBtnPlayReplay);
        }

        /// <summary>リプレイ情報コンテンツの「レプレイを見る」ボタンを押した.</summary>
        void OnClickBtnPlayReplay()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);

            // The detail endpoint is taken from _chatSettings.ApiSettings.
            ChatReplayDetailTask task = new ChatReplayDetailTask(_chatSettings.ApiSettings.ApiChatReplayDetail);
            task.SetParameter(_messageInfo.MessageId);

            // The replay starts inside the callback given to StartConnectCommon; rc is not read,
            // and the replay uses the ReplayInfo already in the message.
            _chatConnectCtr.StartConnectCommon(task, rc =>
            {
                Wizard.Replay.ReplayController.StartPlayReplay(
                    _messageInfo.ReplayInfo,
                    _chatSettings.ReplayBackScene,
                    _chatSettings.ReplayBackSceneParam);
            });
        }
    }
}
