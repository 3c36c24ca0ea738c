/*
 * Renders a chat entry for a gathering tournament room. SetData fills the info text and time, then
 * either hides the room panel for a closed entry or shows two player plates, the deck format and
 * the win condition. The player plates come from one prefab, are instantiated into two roots the
 * first time they are needed, and are reused after that. The join button, wired in OnInit, asks
 * the gathering chat settings to enter through their auto-join room UI. GetSize depends only on
 * IsCloseContent: 800x320 when open, 800x38 when closed.
 */
using UnityEngine;
using System.Collections.Generic;
using static Cute.Toolbox;
using Wizard.RoomMatch;

namespace Wizard
{
    /// <summary>
    /// 集会大会のルームコンテンツ
    /// </summary>
    public class ChatLogContentInfoGatheringTournamentRoom : ChatLogContentBase
    {
        //..............................................................
        // 定数.

        /// <summary>コンテンツの通常時のサイズ</summary>
        static readonly Vector2 SIZE_CONTENT_OPEN = new Vector2(800, 320);

        /// <summary>コンテンツの終了時のサイズ</summary>
        static readonly Vector2 SIZE_CONTENT_CLOSE = new Vector2(800, 38);

        //..............................................................
        // SerializeField.

        /// <summary>案内テキスト</summary>
        [SerializeField] UILabel _labelInfoText = null;

        /// <summary>時間</summary>
        [SerializeField] UILabel _labelTime = null;

        /// <summary>部屋情報</summary>
        [SerializeField] GameObject _rootRoomUI = null;

        /// <summary>入室ボタン</summary>
        [SerializeField] UIButton _btnJoinRoomVisitor = null;

        /// <summary>勝利条件テキスト</summary>
        [SerializeField] UILabel _labelWinType = null;

        /// <summary>フォーマットテキスト</summary>
        [SerializeField] UILabel _labelBattleFormat = null;

        /// <summary>ユーザービュー用プレハブ</summary>
        [SerializeField] UserSimplePlate _prefabUserSimpleView = null;

        /// <summary>ユーザー情報1のルート</summary>
        [SerializeField] GameObject _viewUserRoot1 = null;

        /// <summary>ユーザー情報2のルート</summary>
        [SerializeField] GameObject _viewUserRoot2 = null;

        //..............................................................
        // メンバ.
        UserSimplePlate _viewUser1 = null;
        /// <summary>
        /// Created lazily by SetUserView from _prefabUserSimpleView and stays null until the first
        /// open entry is shown.
        /// </summary>
        UserSimplePlate _viewUser2 = null;

        //..............................................................
        // 保持用.

        /// <summary>参照用ルーム情報</summary>
        ChatMessageInfo.GatheringTournamentRoomData _tournamentRoom = null;

        //..............................................................
        //-------------------------------------------------------------
        // プロパティ.

        /// <inheritdoc />
        public override List<ChatMessageInfo.eMessageType> ListMessagetType { get; } =
            new List<ChatMessageInfo.eMessageType>() { ChatMessageInfo.eMessageType.GATHERING_TOURNAMENT_ROOM };

        /// <inheritdoc />
        public override void SetData(ChatMessageInfo messageInfo)
        {

            // Info text and time are set for both open and closed entries; only the room panel
            // depends on the closed flag.
            _labelInfoText.text = GetInfoText(messageInfo);
            _labelTime.text = messageInfo.GetCreateTimeText();

            SetRoomDisplay(messageInfo);
        }

        //-------------------------------------------------------------
        /// <inheritdoc />
        public override Vector2 GetSize(ChatMessageInfo messageInfo)
        {
            // The content itself is never measured, so a closed entry collapses to a 38-pixel row
            // whatever text it shows.
            Vector2 size;

            if (messageInfo.IsCloseContent)
            {
                // 終了の場合.

                size = SIZE_CONTENT_CLOSE;
            }
            else
            {
                // 通常の場合.

                size = SIZE_CONTENT_OPEN;
            }

            return size;
        }

        //-------------------------------------------------------------
        // アクセス用メソッド.

        /// <inheritdoc />
        protected override void OnInit()
        {
            // Clearing before adding keeps a single click handler if OnInit runs more than once.
            _btnJoinRoomVisitor.onClick.Clear();
            _btnJoinRoomVisitor.onClick.Add(new EventDelegate(() => { OnClickBtnJoinRoomVisitor(); }));
        }

        //--------------------------------------------------------------
        // メソッド.

        /// <summary>ルーム情報の表示</summary>
        void SetRoomDisplay(ChatMessageInfo messageInfo)
        {
            // Closed entries hide the room panel and leave _tournamentRoom untouched, since it is
            // read only along the open path.
            bool isEnd = messageInfo.IsCloseContent;
            _rootRoomUI.SetActive(!isEnd);

            if (!isEnd)
            {
                // 通常の場合.
                _tournamentRoom = messageInfo.GatheringTournamentRoom;
                // Must come after the assignment above, because SetRoomInfoView and SetUserView
                // read _tournamentRoom.
                SetRoomInfoView();
            }
        }

        /// <summary>案内テキスト</summary>
        string GetInfoText(ChatMessageInfo messageInfo)
        {
            // Closed and open entries use different text keys; the closed one goes with the
            // 38-pixel size.
            if (messageInfo.IsCloseContent)
            {
                return Data.SystemText.Get("Gathering_Chat_0025");
            }

            return Data.SystemText.Get("Gathering_Chat_0024");
        }

        /// <summary>部屋情報を表示</summary>
        void SetRoomInfoView()
        {
            // The player plates are filled first; the rule labels below read the same
            // _tournamentRoom.
            SetUserView();

            // Format and win-condition texts both come from the room's BattleParameterInstance.
            ChatMessageInfo.RoomMatchData roomData = _tournamentRoom.RoomData;

            // テキストで表示.
            _labelBattleFormat.text = FormatBehaviorManager.GetFormatName(roomData.BattleParameterInstance.DeckFormat);
            // The win-type label's parent object is activated each time before its text is set.
            _labelWinType.transform.parent.gameObject.SetActive(true);
            _labelWinType.text = Wizard.RoomMatch.RoomRuleSetting.GetWinTypeString(roomData.BattleParameterInstance.Rule);
        }

        /// <summary>ユーザー情報の表示</summary>
        void SetUserView()
        {
            // Each plate is created once under its own root; later calls only refresh its data.
            if (_viewUser1 == null)
            {
                _viewUser1 = NGUITools.AddChild(_viewUserRoot1, _prefabUserSimpleView.gameObject)
                    .GetComponent<UserSimplePlate>();
            }

            if (_viewUser2 == null)
            {
                _viewUser2 = NGUITools.AddChild(_viewUserRoot2, _prefabUserSimpleView.gameObject)
                    .GetComponent<UserSimplePlate>();
            }

            // Both User1 and User2 must be present; each plate gets a name, an emblem texture and
            // a degree texture.
            ChatUserInfo user;

            user = _tournamentRoom.User1;
            _viewUser1.SetData(user.Name, GetEmblem(user.EmblemId), GetDegree(user.DegreeId));

            user = _tournamentRoom.User2;
            _viewUser2.SetData(user.Name, GetEmblem(user.EmblemId), GetDegree(user.DegreeId));
        }

        /// <summary>エンブレムのデータを取得</summary>
        Texture GetEmblem(long emblemId)
        {
            // The ID becomes an asset key by its decimal text, e.g. emblem ID 1001 gives "1001",
            // resolved with the Emblem_M path type.
            string path = ResourcesManager.GetAssetTypePath(
                emblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M);
            return ResourcesManager.LoadObject<Texture>(path);
        }

        /// <summary>階級データを取得</summary>
        Texture GetDegree(long degreeId)
        {
            // Same lookup as GetEmblem, but resolved with the Degree_S path type.
            string path = ResourcesManager.GetAssetTypePath(
                degreeId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_S);
            return ResourcesManager.LoadObject<Texture>(path);
        }

        /// <summary>入室</summary>
        void OnClickBtnJoinRoomVisitor()
        {
            // Only a gathering chat can join; in any other chat the button does nothing and plays
            // no sound.
            var chatSettings = _chatSettings as GatheringChatSettings;
            if (chatSettings == null)
            {
                return;
            }

            // The sound plays only after the settings check passes.
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

            // No room data from this entry is passed; entry goes through the settings'
            // AutoJoinRoomMatchUI.
            chatSettings.AutoJoinRoomMatchUI.EnterAutoJoinRoomMatch();
        }
    }
}
