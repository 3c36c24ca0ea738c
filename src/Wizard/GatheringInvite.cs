/*
 * Runs the invite category of the joined-gathering menu. It lists pending invites with a cancel
 * action, and lets the user invite friends from a list or any user by viewer ID. Show first
 * re-fetches the player's own gathering info and lets the parent GatheringJoining abort if the
 * gathering state has changed; only then is the invite list requested. Each completed cancel or
 * invite ends in ReOpenCurrentCategory on the parent, which destroys this object and builds a new
 * one, so the list is fetched again.
 */
using UnityEngine;
using System.Collections.Generic;

using Cute;
using static Cute.Toolbox;

namespace Wizard
{
	/// <summary>
	/// ギャザリング参加画面内の招待カテゴリ
	/// </summary>
	public class GatheringInvite : MonoBehaviour
	{
		[SerializeField]
		private UIButton _userIdSearchButton = null;

		[SerializeField]
		private UIButton _friendInviteButton = null;

		[SerializeField]
		private GameObject _idInputDialogPrefab = null;

		[SerializeField]
		private GameObject _userDataDialogPrefab= null;

		[SerializeField]
		private GameObject _friendListDialogPrefab = null;

		[SerializeField]
		private UserListView _friendViewOriginal = null;

		[SerializeField]
		private GameObject _inviteNoneRoot = null;

		private GatheringInviteUserListTask _inviteUserListTask = null;
		private GatheringJoining _parent = null;

		private const int ID_INPUT_PANEL_DEPTH = 19;			//ID入力パネル深度値
		private const int FRIEND_SELECT_PANEL_DEPTH = 30;		//フレンド選択中の深度値
		private const int FRIEND_INVITE_CONFIRM_PANEL_DEPTH = 30;		//フレンド招待確認パネル

		private void Start()
		{
			_userIdSearchButton.onClick.Add( new EventDelegate( delegate()
			{
				OnClickUserIdSearch();
			} ) );
			_friendInviteButton.onClick.Add( new EventDelegate( delegate()
			{
				OnClickFriendInviteButton();
			} ) );
		}

		public void Show( GatheringJoining parent )
		{
			// Stored for later callbacks, which reopen the category through the parent.
			_parent = parent;

			GatheringGetSelfInfoTask selfInfoTask = new GatheringGetSelfInfoTask( true );

			StartCoroutine(
				Toolbox.NetworkManager.Connect(
					selfInfoTask
					,delegate( NetworkTask.ResultCode selfInfoErrorCode )
					{
						// If the gathering has moved to another state since the parent last
						// received its info, the parent shows a dialog that leaves the scene when
						// closed, and the invite list is not requested.
						if( parent.CheckChangeStatus( selfInfoTask.Info ) )
						{
							return;
						}

						// Requested only inside the self-info callback, so the two requests run
						// one after the other, not in parallel.
						GatheringInviteUserListTask inviteListTask = new GatheringInviteUserListTask();

						StartCoroutine(
							Toolbox.NetworkManager.Connect(
								inviteListTask
								,delegate( NetworkTask.ResultCode code )
								{
									OnReceiveInviteList( inviteListTask );
								}
							)
						);
					}
				)
			);
		}

		/// <summary>
		/// 招待をしたプレイヤーが発生した場合
		/// </summary>
		/// <param name="task"></param>
		private void OnReceiveInviteList( GatheringInviteUserListTask task )
		{
			_inviteUserListTask = task;
			// The empty-state object is shown only when no invites are pending; the view is still
			// created, with the empty list and the unused-slot message.
			_inviteNoneRoot.SetActive( task.InviteUserInfoList.Count == 0 );

			//リストの表示
			string unUsedMessage = Data.SystemText.Get( "Guild_List_0014" );
			List< UserInfoBase > inviteUserList = new List<UserInfoBase>();
			foreach( GatheringInviteUserListTask.InviteUserInfo inviteUser in task.InviteUserInfoList )
			{
				inviteUserList.Add( inviteUser.userInfo );
			}
			// Each row's action is OnClickInviteCancel, which opens a confirmation before any
			// cancel request is sent.
			UserListView.CreateView( _friendViewOriginal.gameObject, gameObject, inviteUserList , OnClickInviteCancel , unUsedMessage );
		}

		/// <summary>
		/// 一覧で招待をキャンセルを押した時
		/// </summary>
		/// <param name="userInfo">選択されたユーザー情報</param>
		private void OnClickInviteCancel( UserInfoBase userInfo )
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );
			
			var data = Data.SystemText;
			UserDataDialog dialog = UserDataDialog.Create( _userDataDialogPrefab, userInfo, data.Get( "Gathering_Invite_0002" ) );
			
			DialogBase baseDialog = dialog.Dialog;
			dialog.SetDiscriptionLabel( data.Get( "Guild_List_0015" ) );
			baseDialog.SetButtonText( data.Get( "Guild_List_0016" ) );
			baseDialog.SetPanelDepth( FRIEND_INVITE_CONFIRM_PANEL_DEPTH );

			baseDialog.onPushButton1 = delegate()
			{
				// The row data comes from InviteUserInfo.userInfo; InviteCancel uses the cast
				// result only for its ViewerId.
				InviteCancel( userInfo as GatheringUserInfo );
			};
		}

		/// <summary>
		/// 招待キャンセルリクエストを送る
		/// </summary>
		/// <param name="userInfo"></param>
		private void InviteCancel( GatheringUserInfo userInfo )
		{
			var inviteCancelTask = new GatheringInviteCancelTask();
			// The cancel request takes an invite ID, so the viewer ID is looked up in the list
			// task kept by OnReceiveInviteList. The list must therefore have been received first.
			inviteCancelTask.SetParameter( _inviteUserListTask.GetInviteIdFromViewerId( userInfo.ViewerId ) );
					
			StartCoroutine(
				Toolbox.NetworkManager.Connect(
					inviteCancelTask
					,delegate( NetworkTask.ResultCode code )
					{
						//成功したら招待一覧を再取得しにいく
						_parent.ReOpenCurrentCategory();
					}
				)
			);
		}

		/// <summary>
		/// フレンド招待ボタンを押した時
		/// </summary>
		private void OnClickFriendInviteButton()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );

			GatheringFriendListTask task = new GatheringFriendListTask();
			
			StartCoroutine(
				Toolbox.NetworkManager.Connect(
					task
					,delegate( NetworkTask.ResultCode code )
					{
						OnReceiveFriendList( task );
					}
				)
			);
		}

		private void OnReceiveFriendList( GatheringFriendListTask task )
		{
			// An empty friend list shows a message dialog instead of an empty picker.
			if( task.InviteFriendList.Count <= 0 )
			{
				//フレンドが存在しない時

				ShowNoFriendDialog();
				return;
			}
			else
			{
				//フレンドが存在する時

				List< UserInfoBase > inviteFriendList = new List<UserInfoBase>();
				// Each InviteFriendData is added as a UserInfoBase; FriendListePlateCustomize
				// casts it back to configure its plate.
				foreach( GatheringFriendListTask.InviteFriendData inviteFriend in task.InviteFriendList )
				{
					inviteFriendList.Add( inviteFriend );
				}

				//フレンド選択ダイアログ表示
				string unUsedMessage = Data.SystemText.Get( "Guild_List_0007" );

				UserListView friendList = UserListView.CreateDialog( _friendListDialogPrefab, inviteFriendList, OnSelectInviteFriend , unUsedMessage );
				friendList.Dialog.SetPanelDepth( FRIEND_SELECT_PANEL_DEPTH );
				friendList.Dialog.SetTitleLabel( Data.SystemText.Get( "Guild_List_0006" ) );	// ダイアログのタイトルを変更
				// Set one above the dialog's panel depth (30 + 1 = 31) so the list's own panel
				// draws on top of the dialog.
				friendList.PanelDepth = FRIEND_SELECT_PANEL_DEPTH + 1;

                                friendList.PlateCustomize = FriendListePlateCustomize;

				// Selecting a friend plays the decide sound, opens the invite confirmation, and
				// then closes the picker.
				friendList.OnSelect = delegate( UserInfoBase userInfo )
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );
					OnSelectInviteFriend( userInfo );
					friendList.Dialog.Close();
				};
			}
		}

		/// <summary>
		/// プレートのカスタマイズを行う。
		/// </summary>
		/// <param name="friendListPlate"></param>
		private void FriendListePlateCustomize( UserListViewPlate friendListPlate , UserInfoBase userInfoBase )
		{
			GatheringFriendListTask.InviteFriendData inviteFriendData = userInfoBase as GatheringFriendListTask.InviteFriendData;
			// The plate prefab must carry a GatheringFriendInviteListPlate component. That
			// component hides the invite button for members and for friends who are already
			// invited.
			friendListPlate.gameObject.GetComponent< GatheringFriendInviteListPlate >().Initialize( inviteFriendData );
		}

		private void OnSelectInviteFriend( UserInfoBase userInfo )
		{	
			var data = Data.SystemText;
			UserDataDialog dialog = UserDataDialog.Create( _userDataDialogPrefab, userInfo, data.Get( "Gathering_Invite_0002" ) );

			DialogBase baseDialog = dialog.Dialog;
			dialog.SetDiscriptionLabel( data.Get( "Gathering_Invite_0003" ) );
			baseDialog.SetButtonText( Data.SystemText.Get( "Guild_List_0011" ) );
			baseDialog.SetPanelDepth( FRIEND_INVITE_CONFIRM_PANEL_DEPTH );

			baseDialog.onPushButton1 = delegate()
			{
				Invite( userInfo as GatheringUserInfo );
			};
		}

		private void ShowNoFriendDialog()
		{
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose( false );
			dialog.SetText( Data.SystemText.Get("Gathering_Invite_0005") );
			dialog.SetButtonLayout( DialogBase.ButtonLayout.OkBtn);
			dialog.SetSize( DialogBase.Size.S );
		}

		private void OnClickUserIdSearch()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );
			
			GuildInputViewerIdDialog inputDialog = 
				Instantiate( _idInputDialogPrefab ).GetComponent< GuildInputViewerIdDialog >();
			
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose( false );
			dialog.SetTitleLabel( Data.SystemText.Get( "Guild_List_0002" ) );			// タイトルを追加
			dialog.SetSize( DialogBase.Size.S );
			dialog.SetObj( inputDialog.gameObject );				
			dialog.SetPanelDepth( ID_INPUT_PANEL_DEPTH );
			inputDialog.InitializeDialog( dialog );
			dialog.SetButtonLayout( DialogBase.ButtonLayout.BlueBtn_CancelBtn );
			dialog.SetButtonText( Data.SystemText.Get( "Guild_List_0005" ) );		// ボタンのラベルを追加
			dialog.onPushButton1 = delegate()
			{
				// The viewer ID typed into the input dialog is read only when the main button is
				// pressed.
				FindViewerIdUser( inputDialog.InputValue );
			};
		}

		private void FindViewerIdUser( int search_viewer_id )
		{
			var task = new FriendUserSearchTask();
			task.SetParameter( search_viewer_id );
			StartCoroutine(
				Toolbox.NetworkManager.Connect(
					task
					,delegate( NetworkTask.ResultCode code )
					{
						// The found user is read from Data.SearchUserInfo rather than from the
						// task object, and is wrapped as a GatheringUserInfo for the dialog and
						// the invite.
						GatheringUserInfo findUserInfo = new GatheringUserInfo( Data.SearchUserInfo.data.user );

						var data = Data.SystemText;
						UserDataDialog dialog = UserDataDialog.Create( _userDataDialogPrefab,findUserInfo, data.Get( "Gathering_Invite_0002" ) );
			
						DialogBase baseDialog = dialog.Dialog;
						dialog.SetDiscriptionLabel( data.Get( "Gathering_Invite_0003" ) );
						baseDialog.SetButtonText( Data.SystemText.Get( "Guild_List_0011" ) );

						baseDialog.onPushButton1 =  delegate()
						{
							Invite( findUserInfo );
						};
					}
				)
			);
		}

		private void Invite( GatheringUserInfo user )
		{
			var task = new GatheringInviteTask();
			// The invite request takes the viewer ID as a string.
			task.SetParameter( user.ViewerId.ToString() );

			StartCoroutine(
				Toolbox.NetworkManager.Connect(
					task
					,delegate( NetworkTask.ResultCode code )
					{
						OnSuccessInvite();
					}
				)
			);
		}

		private void OnSuccessInvite()
		{
			var dialog = UIManager.GetInstance().CreateConfirmationDialog( Data.SystemText.Get( "Gathering_Invite_0004" ) , "" );
			// The category is rebuilt only after this confirmation closes, so the refreshed list
			// appears once the message is dismissed.
			dialog.OnClose = delegate()
			{
				_parent.ReOpenCurrentCategory();
			};
		}
	}
}
