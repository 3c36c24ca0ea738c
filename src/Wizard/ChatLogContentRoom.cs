/*
 * Renders a shared room-match entry: a notice that is always shown and, for open entries, a panel
 * with a rule heading, format, win condition, and join and watch buttons. The join and watch
 * buttons, wired in OnInit, pass the stored room ID to handlers on the chat settings. Two-pick
 * rooms show a battle-type text where other rooms show the deck format, and the watch button is
 * shown only when the room allows watching. After the content changes, both grids reposition to
 * fit what is now shown.
 */
using UnityEngine;
using System.Collections.Generic;
using Cute;
using static Cute.Toolbox;
using Wizard.RoomMatch;

namespace Wizard
{
    /// <summary>ルーム情報</summary>
    public class ChatLogContentRoom : ChatLogContentBase
    {
        //..............................................................
        // 定数.

        /// <summary>コンテンツの幅</summary>
        const int WIDTH_ROOM_CONTENT = 514;

        /// <summary>コンテンツの高さ</summary>
        const int HEIGHT_ROOM_CONTENT = 165;

        //..............................................................
        // SerializeField.

        /// <summary>ルーム情報に関するData</summary>
        [SerializeField] GameObject _rootRoomUI = null;

        /// <summary>ボタンの配置用</summary>
        [SerializeField] UIGrid _gridBtnRoot = null;

        /// <summary>入室ボタン</summary>
        [SerializeField] UIButton _btnJoinRoomVisitor = null;

        /// <summary>観戦ボタン</summary>
        [SerializeField] UIButton _btnJoinRoomWatcher = null;

        /// <summary>ルール表記の配置用</summary>
        [SerializeField] UIGrid _gridRuluInfo = null;

        /// <summary>ルール表記を出す場所</summary>
        [SerializeField] UILabel _labelBaseRule = null;

        /// <summary>
        /// Win-condition label; its parent object is switched on before its text is set.
        /// </summary>
        [SerializeField] UILabel _labelWinType = null;

        /// <summary>フォーマットテキスト</summary>
        [SerializeField] UILabel _labelBattleFormat = null;

        /// <summary>終了情報の表示パーツ</summary>
        [SerializeField] ChatLogPartsNotice _noticeUI = null;

        //..............................................................
        // メンバ.

        /// <summary>参照用ルーム情報</summary>
        ChatMessageInfo.RoomMatchData _roomData = null;

        //..............................................................
        // プロパティ.

        /// <inheritdoc />
        public override List<ChatMessageInfo.eMessageType> ListMessagetType { get; } =
            new List<ChatMessageInfo.eMessageType>() { ChatMessageInfo.eMessageType.ROOM_MATCH };

        //--------------------------------------------------------------
        // 外部からの呼び出し用メソッド.

        /// <inheritdoc />
        public override void SetData(ChatMessageInfo messageInfo)
        {
            // All display logic is in SetRoomDisplay.
            SetRoomDisplay(messageInfo);
        }

        /// <inheritdoc />
        public override Vector2 GetSize(ChatMessageInfo messageInfo)
        {
            // Closed entries measure the end notice text; open ones are a fixed 514 by 165.
            if (messageInfo.IsCloseContent)
            {
                // 情報共有終了の場合.

                return _noticeUI.GetSize(GetNoticeText(true), true);
            }

            return new Vector2(WIDTH_ROOM_CONTENT, HEIGHT_ROOM_CONTENT);
        }

        //--------------------------------------------------------------
        // アクセス用メソッド.

        /// <inheritdoc />
        protected override void OnInit()
        {
            // Each button gets a handler only if it exists on the prefab, and clearing first keeps
            // one handler per button.
            if (_btnJoinRoomVisitor != null)
            {
                _btnJoinRoomVisitor.onClick.Clear();
                _btnJoinRoomVisitor.onClick.Add(new EventDelegate(() => { OnClickBtnJoinRoomVisitor(); }));
            }

            if (_btnJoinRoomWatcher != null)
            {
                _btnJoinRoomWatcher.onClick.Clear();
                _btnJoinRoomWatcher.onClick.Add(new EventDelegate(() => { OnClickBtnJoinRoomWatcher(); }));
            }
        }

        //--------------------------------------------------------------
        // メソッド.

        /// <summary>ルーム情報の表示</summary>
        void SetRoomDisplay(ChatMessageInfo messageInfo)
        {
            // The notice is set before the null check, so a variant without a room panel still
            // shows its text.
            bool isEnd = messageInfo.IsCloseContent;

            _noticeUI.gameObject.SetActive(true);
            _noticeUI.SetText(GetNoticeText(isEnd), isEnd);

            // Without a room panel only the notice is shown and _roomData is not updated.
            if (_rootRoomUI == null)
            {
                return;
            }

            // Closed entries hide the panel; _roomData is replaced only for open ones.
            _rootRoomUI.SetActive(!isEnd);

            if (!isEnd)
            {
                // 通常の場合.
                _roomData = messageInfo.RoomData;
                // Must come after the assignment, because SetRoomInfoView and both click handlers
                // read _roomData.
                SetRoomInfoView();
            }
        }

        /// <summary>テキスト取得</summary>
        string GetNoticeText(bool isEnd)
        {
            // isEnd picks the end key or the sharing key; GetSize calls this with true.
            string text = isEnd
                ? Data.SystemText.Get("Guild_Chat_0017")
                : Data.SystemText.Get("Guild_Chat_0030");
            return text;
        }

        /// <summary>部屋情報を表示</summary>
        void SetRoomInfoView()
        {
            // Two-pick rooms change both labels: the heading uses a different key, and the format
            // label shows the battle-type string built from the full parameters instead of a deck
            // format name.
            if (_roomData.BattleParameterInstance.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick)
            {
                _labelBaseRule.text = Data.SystemText.Get("RoomBattle_0057");
                _labelBattleFormat.text = Wizard.RoomMatch.RoomRuleSetting.GetBattleTypeString(_roomData.BattleParameterInstance);
            }
            else
            {
                _labelBaseRule.text = Data.SystemText.Get("RoomBattle_0056");
                _labelBattleFormat.text = FormatBehaviorManager.GetFormatName(_roomData.BattleParameterInstance.DeckFormat);
            }

            _labelWinType.transform.parent.gameObject.SetActive(true);
            _labelWinType.text = Wizard.RoomMatch.RoomRuleSetting.GetWinTypeString(_roomData.BattleParameterInstance.Rule);

            // 閲覧ボタンの表示.
            _btnJoinRoomWatcher.gameObject.SetActive(_roomData.IsWatchEnabled);

            // The join button is handed to the settings' OnSetChatLogRoomInfoViewJoinButton before
            // the grids reposition, so any change made there is part of the layout.
            _chatSettings.OnSetChatLogRoomInfoViewJoinButton.Call(_btnJoinRoomVisitor.gameObject);

            // 表示したものに合わせてボタン等の配置を整える.
            _gridBtnRoot.Reposition();
            // Both grids lay out again after visibility changes, e.g. with the watch button hidden
            // only the join button is placed.
            _gridRuluInfo.Reposition();
        }

        /// <summary>入室ボタンを押した</summary>
        void OnClickBtnJoinRoomVisitor()
        {
            // The room ID comes from the last open entry shown; the chat settings carry out the
            // join.
            _chatSettings.OnClickBtnJoinRoomVisitor(_roomData.RoomId);
        }

        /// <summary>観戦ボタンを押した</summary>
        void OnClickBtnJoinRoomWatcher()
        {
            // Same as joining, but through the settings' watcher handler.
            _chatSettings.OnClickBtnJoinRoomWatcher(_roomData.RoomId);
        }
    }
}
