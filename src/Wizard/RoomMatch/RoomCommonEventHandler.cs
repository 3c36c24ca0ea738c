/*
 * Handles the buttons of a room screen on behalf of a RoomBase. Each handler plays the decide
 * sound, builds a dialog through the parent's CreateDialog and passes the choice on to the player
 * controllers, which it reaches through the static RoomBase.ConnectController. The six emote texts
 * live in a static array shared by every instance. The constructor fills it, and
 * OCFastInitializeComment can refill it with different keys for the last two slots.
 * OnBtnShowComments reads the array when it is clicked, so whichever initializer ran last decides
 * the labels.
 */
using UnityEngine;

namespace Wizard.RoomMatch
{
    public class RoomCommonEventHandler
    {
        private RoomBase                            _parent;                    //!< RoomBaseのインスタンス

        /// <summary>
        /// Shared by all instances, and the index of each entry is also the emote id that is sent.
        /// Its length sets how many buttons OnBtnShowComments wires.
        /// </summary>
        public  static string[]                     COMMENT                 = new string[6];
        private const int                           COMMENT_NUM             = 6;

        /// <summary>
        /// Set by OnBtnStageSelect to the dialog it opened last, and replaced on every click.
        /// </summary>
        [HideInInspector]
        public DialogBase StageSelectDialog { get; set; }



        /// <summary>
        /// Reads the static controller, so every handler instance reaches the same controller
        /// whatever its _parent is.
        /// </summary>
        private RoomConnectController ConnectController
        {
            get
            {
                return RoomBase.ConnectController;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parent"></param>
        #region Constructor
        public RoomCommonEventHandler( RoomBase parent )
        {
            _parent = parent;

            // The array is static, so building a new handler resets any texts that
            // OCFastInitializeComment wrote.
            InitializeComment();
        }
        #endregion

        #region イベント・コールバック
        #region OnClick

        /// <summary>
        /// コメント文の初期化
        /// </summary>
        private void InitializeComment()
        {
            COMMENT[0] = Wizard.Data.SystemText.Get( "RoomBattle_0027" );
            COMMENT[1] = Wizard.Data.SystemText.Get( "RoomBattle_0028" );
            COMMENT[2] = Wizard.Data.SystemText.Get( "RoomBattle_0029" );
            COMMENT[3] = Wizard.Data.SystemText.Get( "RoomBattle_0030" );
            COMMENT[4] = Wizard.Data.SystemText.Get( "RoomBattle_0104" );
            COMMENT[5] = Wizard.Data.SystemText.Get( "RoomBattle_0103" );
        }

        /// <summary>
        /// Uses the same first four keys as InitializeComment and different keys for slots 4 and 5.
        /// The result lasts until another handler is constructed.
        /// </summary>
        public void OCFastInitializeComment()
        {
            COMMENT[0] = Wizard.Data.SystemText.Get("RoomBattle_0027");
            COMMENT[1] = Wizard.Data.SystemText.Get("RoomBattle_0028");
            COMMENT[2] = Wizard.Data.SystemText.Get("RoomBattle_0029");
            COMMENT[3] = Wizard.Data.SystemText.Get("RoomBattle_0030");
            COMMENT[4] = Wizard.Data.SystemText.Get("Nt_Offline_214");
            COMMENT[5] = Wizard.Data.SystemText.Get("Nt_Offline_215");
        }

        /// <summary>
        /// コメント表示
        /// </summary>
        public void OnBtnShowComments(GameObject g)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // A fresh copy of the comment prefab is made for each click and handed to the dialog
            // as its content.
            GameObject        comment    = (GameObject)GameObject.Instantiate( _parent.m_commentDialog );
            DialogBase        dialog     = _parent.CreateDialog( Wizard.Data.SystemText.Get( "RoomBattle_0016" ), null, comment );
            dialog.SetButtonLayout( DialogBase.ButtonLayout.CloseBtn );
            dialog.SetSize( DialogBase.Size.M );

            // The prefab must have children named Button0 through Button5, each with a Label
            // child. If one is missing, Find returns null and the chained GetComponent call fails.
            for( int i = 0; COMMENT.Length > i; i++ )
            {
                // The lambda captures this per-iteration copy rather than i, so each button sends
                // its own index. For example, the third button calls Emote(2).
                int                commentId   = i;
                GameObject         target      = comment.transform.Find( "Button" + commentId ).GetComponent<UIButton>().gameObject;
                UILabel            label       = target.transform.Find( "Label" ).GetComponent<UILabel>();

                UIEventListener.Get( target ).onClick +=
                (obj) =>
                {
                    // The dialog is closed first, then the emote is sent through the local
                    // player's controller.
                    dialog.Close();
                        
                    ConnectController.OwnCtrl.Emote( commentId );
                };

                label.text  = COMMENT[i];
            }
        }

        /// <summary>
        /// ステージ選択ボタン押下
        /// </summary>
        public void OnBtnStageSelect(GameObject g)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            GameObject stageSelectModel = GameObject.Instantiate(_parent._stageSelectPrefab) as GameObject;
            SystemText st = Wizard.Data.SystemText;

            // The stage-select prefab copy becomes the body of a dialog that has only an OK
            // button.
            DialogBase dialog = _parent.CreateDialog(st.Get("Common_0021"), null, stageSelectModel);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            StageSelectDialog = dialog;
        }

        /// <summary>
        /// キックボタン押下
        /// </summary>
        public void KickButtonCallBack()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // Opens a confirmation with a title and a body. The kick is only sent if button 1 is
            // pushed.
            DialogBase  dialog  = _parent.CreateDialog( Wizard.Data.SystemText.Get( "RoomBattle_0043" ), Wizard.Data.SystemText.Get( "RoomBattle_0044" ), null );
            dialog.onPushButton1    = ( ) =>
            {
                ConnectController.OwnCtrl.KickRoom();
            };
        }



        public void OnPushInviteFriend()
        {
            _parent.RoomInviteFriendClass.OnInviteFriendButton();
        }

        public void FriendInviteCancel()
        {
            _parent.RoomInviteFriendClass.OnClickInviteCancel();
        }

        public void FriendApplyButtonCallBack()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // Copies the opponent's profile fields from OppoCtrl.Target into the shape the friend
            // task expects.
            Wizard.UIFriend.Friend.PlayerData playerData = new Wizard.UIFriend.Friend.PlayerData();

            playerData.ViewerId = ConnectController.OppoCtrl.Target.ViewerId;
            playerData.EmblemId = ConnectController.OppoCtrl.Target.Emblem;
            playerData.DegreeId = ConnectController.OppoCtrl.Target.Degree;
            playerData.Country  = ConnectController.OppoCtrl.Target.Country;
            playerData.Rank     = ConnectController.OppoCtrl.Target.HighFormatRank;
            playerData.Name     = ConnectController.OppoCtrl.Target.Name;

            // The friend request itself is carried out by the parent's FriendTaskClass, which also
            // gets the room's resource path list.
            _parent.FriendTaskClass.Init(playerData, _parent.RoomResourcePathList);
        }
        #endregion
        #endregion
    }
}
