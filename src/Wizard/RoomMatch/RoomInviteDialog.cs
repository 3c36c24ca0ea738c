/*
 * Shows a scrollable list of friends for a room invite and sends the invite for the friend picked.
 * Init binds the player list to a wrap-content list whose real indices run from 0 down to
 * -(Count-1). _OnInitializeItem turns each negative index back into a list position, fills the row
 * and wires its button to InviteFriendDialog. That method opens a confirm dialog tracked in the
 * owning RoomInviteFriend's DialogList, and confirming calls InviteConnect, which sends the
 * request through the static InviteConnectByViewerId. On success, InviteSuccessDialog records the
 * friend as InviteFriend and closes every tracked dialog once its own dialog closes, with
 * _choicePlayerIndex carrying the selection between these steps.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.RoomMatch
{
    public class RoomInviteDialog : MonoBehaviour
    {
        /// <summary>対戦時のルール：通常戦</summary>
        public const int SERVER_ROOM_RULE_NORMAL = 1;
        /// <summary>対戦時のルール：TWOPICK</summary>
        public const int SERVER_ROOM_RULE_TWOPICK = 2;

        // many columns scroll view	
        [SerializeField]
        protected UIWrapContent WrapContents = null;
        [SerializeField]
        protected WrapContentsScrollBarSize WrapScrollbarSize = null;
        [SerializeField]
        protected UnityEngine.GameObject ScrollViewObject = null;
        [SerializeField]
        protected UnityEngine.GameObject ScrollBarObject = null;
        [SerializeField]
        protected UnityEngine.GameObject ScrollAreaObject = null;

        // 投げてくるPrefab
        [SerializeField]
        protected UnityEngine.GameObject _inviteCheckDialogPrefab = null;

        protected List<Wizard.UIFriend.Friend.PlayerData> _playerList = null ;
        /// <summary>
        /// Asset paths already loaded by RoomInviteFriend, handed on to each row and to the friend
        /// detail dialog.
        /// </summary>
        protected List<string> _loadedList;

        protected RoomInviteFriend _roomInviteClass;
        protected RoomBase _roomUI;
        
        /// <summary> 選択したプレイヤーのインデックス </summary>
        protected int _choicePlayerIndex;

        /// <summary>初期化</summary>
        public void Init( List<Wizard.UIFriend.Friend.PlayerData> inPlayerList, List<string> inLoadedList, RoomBase inRoomUIClass, RoomInviteFriend inRoomInviteClass )
        {
            _playerList = inPlayerList;
            _loadedList = inLoadedList;
            _roomUI = inRoomUIClass;
            _roomInviteClass = inRoomInviteClass;

            // The item callback is set before the index range and sort, so the rows filled by
            // SortBasedOnScrollMovement use it.
            this.WrapContents.onInitializeItem = _OnInitializeItem;


            // With maxIndex 0 and minIndex -(Count-1), real indices count downward; for example, 5
            // players give -4..0. RoomInviteFriend calls Init only when the list is not empty.
            this.WrapContents.maxIndex = 0 ; //重要
            this.ScrollBarObject.GetComponent<UIScrollBarWrapContent>().m_WrapContents = this.WrapContents;
            this.WrapContents.minIndex = -(this._playerList.Count -1);

            this.WrapScrollbarSize.ContentUpdate();
            this.WrapContents.SortBasedOnScrollMovement();


            UIPanel scrollPanelComp = ScrollViewObject.GetComponent<UIPanel>();
            int now_displayNum = _playerList.Count;
            // When the panel is taller than all rows together, the scroll bar and area are hidden
            // and the view is reset. For example, height 500 with 4 rows of itemSize 100 hides
            // them (500 > 400), while exactly equal heights keep them.
            if (scrollPanelComp.height > now_displayNum*this.WrapContents.itemSize)
            {
                ScrollBarObject.SetActive(false);
                ScrollAreaObject.SetActive(false);

                ScrollViewObject.GetComponent<UIScrollView>().ResetPosition();
            }
            else
            {
                ScrollBarObject.SetActive(true);
                ScrollAreaObject.SetActive(true);
            }
            ScrollBarObject.GetComponent<UIScrollBar>().value = 0.0f; //最上部にもっていく

        }


        /// <summary>
        /// realIndex is negated to get the list position; for example, realIndex -3 fills row "3"
        /// with player 3.
        /// </summary>
        protected void _OnInitializeItem(UnityEngine.GameObject go, int wrapIndex, int realIndex)
        {
            //ここからプレイヤーリストを取ってくる
            int index = realIndex * -1 ;
            go.name = index.ToString();

            //データが正しくなければ見えなくする
            Transform[] visibleTargets = go.GetComponentsInChildren<Transform>(true);
            // GetComponentsInChildren includes the row's own transform, so an out-of-range row is
            // switched off entirely. The loop below switches it back on when the row is reused for
            // a valid index.
            if (index >= _playerList.Count || index < 0)
            {
                foreach (Transform i in visibleTargets)
                {
                    i.gameObject.SetActive(false);
                }

                return;//以後はリストが存在する場合のデータになる
            }

            //見える
            foreach (Transform i in visibleTargets)
            {
                i.gameObject.SetActive(true);
            }


            RoomInviteFriendColum roomFriendColum = go.transform.GetComponent<RoomInviteFriendColum>();

            roomFriendColum.SetPlayerData(this._playerList[index], _loadedList);


            EventDelegate eventDlg;
            // The delegate is bound by method name, so renaming InviteFriendDialog breaks it. Its
            // first parameter carries the list index.
            eventDlg = new EventDelegate(this, "InviteFriendDialog");
            eventDlg.parameters[0].value = index;

            global::RoomInviteFriendColum roomInviteColum = go.GetComponent<RoomInviteFriendColum>();
            // Rows are recycled while scrolling, so old handlers are cleared first. Otherwise one
            // tap would also invite for the earlier indices the row showed.
            roomInviteColum.ButtonObject.onClick.Clear();
            roomInviteColum.ButtonObject.onClick.Add(eventDlg);


            // The last player's row has no underline.
            if (index +1 == _playerList.Count)
            {
                roomFriendColum.UnderLineObject.SetActive(false);
            }
            else
            {
                roomFriendColum.UnderLineObject.SetActive(true);
            }
        }


        /// <summary>ダイアログのタッチを無効化する</summary>
        private bool _enableTouch = true;

        /// <summary>
        /// Called when the outer dialog starts closing, so row taps made after that open nothing.
        /// </summary>
        public void DisableTouch()
        {
            this._enableTouch = false;
        }


        /// <summary>
        /// ボタンを押したら誘うかのメッセージを出す
        /// </summary>
        protected void InviteFriendDialog(int inPlayerListIndex)
        {
            if (this._enableTouch == false)
            {
                return;
            }

            SystemText text = Data.SystemText;

            GameObject dialogContent = GameObject.Instantiate<GameObject>(this._inviteCheckDialogPrefab);
            // Stored for InviteConnect and InviteSuccessDialog; a later tap replaces it.
            _choicePlayerIndex = inPlayerListIndex;
            dialogContent.GetComponent<Wizard.UIFriend.FriendDataDialog>().SetPlayerData(_loadedList, this._playerList[inPlayerListIndex], "RoomBattle_0060");

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(isBlur: false);
            dialog.SetTitleLabel(text.Get("Common_0021"));
            dialog.SetObj(dialogContent);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_GrayBtn);
            dialog.SetButtonText(
                                 text.Get("RoomBattle_0058"),
                                 text.Get("Common_0005"),
                                 null, null);
            // Depth is the number of tracked dialogs times 100, so each new dialog stacks above
            // the ones open; for example, one open dialog gives 100. The dialog is added to the
            // list only afterwards, so it does not count itself.
            dialog.SetPanelDepth(_roomInviteClass.DialogList.Count * 100);
            // The confirm button only starts the request and does not close this dialog. It stays
            // open until the success dialog closes everything.
            dialog.onPushButton1 = InviteConnect;
            dialog.onPushButton2 = () =>
            {
                //キャンセルを押したときは閉じるだけ
                dialog.Close();
            };

            //クローズしたら自分のリストから消す
            dialog.OnClose = () =>
            {
                _roomInviteClass.DialogList.Remove(dialog);
            };
            _roomInviteClass.DialogList.Add(dialog);
        }



        protected void InviteConnect()
        {
            InviteConnectByViewerId(this._playerList[_choicePlayerIndex].ViewerId, this, InviteSuccessDialog);
        }

        /// <summary>
        /// Static so other callers can invite by viewer id; the request coroutine runs on the
        /// MonoBehaviour passed in.
        /// </summary>
        public static void InviteConnectByViewerId(int friendViewerId, MonoBehaviour mono, System.Action<Cute.NetworkTask.ResultCode> successCallBack)
        {
            InviteFriendTask task = new InviteFriendTask();
            int battleType = (int)RoomBase.ConnectController.BattleParameterInstance.BattleType;
            // Any battle type other than RoomTwoPick is sent with the normal rule value (1), and
            // RoomTwoPick with the two-pick value (2).
            if (battleType != (int)NetworkDefine.ServerBattleType.RoomTwoPick)
            {
                battleType = RoomInviteFriend.SERVER_ROOM_RULE_NORMAL;
            }
            else
            {
                battleType = RoomInviteFriend.SERVER_ROOM_RULE_TWOPICK;
            }
            task.SetParameter(friendViewerId, battleType, RoomBase.ConnectController.RoomID);

            // Only a success callback is given; no failure callback is passed.
            mono.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, successCallBack, null, null, true, false, true, true));
        }

        protected void InviteSuccessDialog(Cute.NetworkTask.ResultCode inResult)
        {

            SystemText text = Data.SystemText;

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(isBlur: false);
            dialog.SetTitleLabel(text.Get("Common_0021"));
            dialog.SetText(text.Get("RoomBattle_0061"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetPanelDepth(_roomInviteClass.DialogList.Count * 100);

            // Closing this dialog sets InviteFriend and closes every tracked dialog, which also
            // empties DialogList.
            dialog.OnClose = () =>
            {
                _roomInviteClass.InviteFriend = _playerList[_choicePlayerIndex];

                //全てのダイアログを閉じる
                _roomInviteClass.DialogAllClose();
            };

            // When the room has no opponent yet, the invited friend is shown right away, grayed,
            // in the opponent info.
            if (!_roomUI.IsExistOppo)
            {
                _roomInviteClass.InviteFriend = _playerList[_choicePlayerIndex];
                //グレー表示にする
                _roomInviteClass.SetGrayEnemyInfo(_playerList[_choicePlayerIndex], true);
            }
            _roomInviteClass.DialogList.Add(dialog);


        }
    }
}
