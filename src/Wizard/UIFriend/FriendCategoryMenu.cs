/*
 * Runs the category menu of the friend screen: it keeps the chosen category in
 * FriendScript.ChoiceCategory, puts a cursor on that category's button, greys the other buttons'
 * labels and shows a badge with the number of waiting friend requests. Each button handler sets
 * ChoiceCategory first and then calls ClickCommon, which reads it. Then, if that category's data
 * is already held, the handler shows it; if not, it starts a network coroutine whose callback
 * fills the list. FriendCategoryMenuInit picks the starting category: a pending search id first,
 * then received requests if any are waiting, else the friend list.
 */
using UnityEngine;
using System;

namespace Wizard.UIFriend
{
	public class FriendCategoryMenu : MonoBehaviour
	{
		// スクリプトオブジェクト
		[SerializeField]
		private Friend FriendScript;					// スクリプトの変数
		[SerializeField]
		protected GameObject MenuCursor;				//	メニューカーソル
		[SerializeField]
		protected GameObject InitButton;				//	初期化用ボタン
		[SerializeField]
		protected GameObject[] ButtonObject = new GameObject[Enum.GetValues(typeof(Friend.CATEGORY)).Length ];
		[SerializeField]
		private UISprite		PopSprite;				// ポップスプライト
		[SerializeField]
		private UILabel			PopLabel;				// ポップラベル

		// 定数
		private const int		POP_SPRITE_WIDTH		=	29;			//	ポップアップに表示する画像の幅
		private const int		POP_SPRITE_WIDTH_OFFSET	=	20;			//	ポップアップに表示する画像の幅オフセット
		/// <summary>
		/// Counts above this show as "99+" in the badge.
		/// </summary>
		private const int		WAIT_POP_MAX			=	99;			//	最大ポップアップ値

		// 初期化
		public void FriendCategoryMenuInit()
		{
			// フレンド申請通知更新
			WaitApplyNumberUpdate();
			
			// A nonzero static SearchViewerId means the screen was opened to look up that player.
			// It is reset to 0 after the search starts, so a later init falls through to the other
			// branches.
			if( Friend.SearchViewerId != 0 )
			{
				// フレンド画面に飛んできた場合
				FriendScript.ChoiceCategory = Friend.CATEGORY.SEARCH;
				
				// 検索対象を更新
				FriendScript.SearchObjectUpdate();
				
				// 検索を開始
				FriendScript.SearchPlayerViewerId( Friend.SearchViewerId );

				// リセット
				Friend.SearchViewerId = 0;
			}
			// フレンド申請表示
			else if( FriendScript.WaitApplyNumber != 0 )
			{
				// This branch is chosen whenever requests are waiting. WaitApplyNumberUpdate has
				// already run at the top of init.
				FriendScript.ChoiceCategory = Friend.CATEGORY.APPLY_RECEIVED;
					
				// フレンド申請情報を受信ずみかチェック
				if( FriendScript.isGetServerData( Friend.CATEGORY.APPLY_RECEIVED ))
				{
					// 保持しているデータを表示
					FriendScript.SetApplyRecivedPlayerList();
				}
				else
				{
					// サーバーからデータを貰う
					ReceiveFriendApplyInfoTask	task = new ReceiveFriendApplyInfoTask();
					task.SetParameter();
					// The lambda does not use the result code; it stores the task's mission
					// schedule and then fills the received-request list.
					StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, code => {
						FriendScript.SetMissionPeriod( task.MissionSchedule );
						FriendScript.SetApplyRecivedPlayerList();
					}));
				}
			}
			// フレンド表示
			else 
			{
				FriendScript.ChoiceCategory = Friend.CATEGORY.FRIEND;
			
				// フレンドリスト情報を受信ずみかチェック
				if( FriendScript.isGetServerData( Friend.CATEGORY.FRIEND ))
				{
					// 保持しているデータを表示
					FriendScript.SetFriendPlayerList( Cute.NetworkTask.ResultCode.Success );
				}
				else
				{
					// サーバーからデータを貰う
					FriendInfoTask	task	=	new FriendInfoTask();
					task.SetParameter();
					// SetFriendPlayerList is the callback itself and gets the result code; the
					// cached path calls it with Success, so both paths end in the same method.
					StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, FriendScript.SetFriendPlayerList));
				}
			}

			// ボタンが押されたらカーソルを表示させる
			MenuCursor.transform.parent = ButtonObject[(int)FriendScript.ChoiceCategory].transform;
			// The cursor is placed directly on the chosen category's button because init does not
			// go through ClickCommon, so no decide sound plays here.
			MenuCursor.transform.localPosition = Vector3.zero;
			
			// 選択中のボタンのカラーを白に変更
			SetButtonColor();
		}

		// フレンドボタンを押した時の処理
		public void FriendButtonCallBack()
		{	
			// 状態を切り替える
			FriendScript.ChoiceCategory =  Friend.CATEGORY.FRIEND;
			
			// 各ボタンが押された時の処理をまとめたもの
			ClickCommon();

			// フレンドリスト情報を受信ずみかチェック
			if ( FriendScript.isGetServerData(Friend.CATEGORY.FRIEND))
			{
				// 保持しているデータを表示
				FriendScript.SetFriendPlayerList( Cute.NetworkTask.ResultCode.Success );
			}
			else
			{
				// サーバーからデータを貰う
				FriendInfoTask	task	=	new FriendInfoTask();
				task.SetParameter();
				StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, FriendScript.SetFriendPlayerList));
			}
		}
		

		/// <summary>
		/// フレンド申請ボタンが押された時の処理
		/// </summary>
		public void ApplyButtonCallBack()
		{
			// ボタンが押された時の処理
			FriendScript.ChoiceCategory = Friend.CATEGORY.APPLY_OUT;
			// ChoiceCategory must already be set before ClickCommon runs, since ClickCommon places
			// the cursor and colours the labels from it.
			ClickCommon();
			
			// フレンド申請情報を受信ずみかチェック
			if ( FriendScript.isGetServerData(Friend.CATEGORY.APPLY_OUT))
			{
				// 保持しているデータを表示
				FriendScript.SetApplyPlayerList();
			}
			else
			{
				// サーバーからデータを貰う
				SendFriendApplyInfoTask	task	=	new SendFriendApplyInfoTask();
				task.SetParameter();
				// The mission schedule from the finished task is applied before the sent-request
				// list is filled.
				StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, code => {
					FriendScript.SetMissionPeriod( task.MissionSchedule );
					FriendScript.SetApplyPlayerList();
				}));
			}
		}


		/// <summary>
		/// 受信したフレンド申請ボタンが押された時の処理
		/// </summary>
		public void ApplyReceivedButtonCallBack()
		{
			// 状態を切り替える
			FriendScript.ChoiceCategory = Friend.CATEGORY.APPLY_RECEIVED;
			ClickCommon();

			// フレンド申請情報を受信ずみかチェック
			if( FriendScript.isGetServerData( Friend.CATEGORY.APPLY_RECEIVED ))
			{
				// 保持しているデータを表示
				FriendScript.SetApplyRecivedPlayerList();
			}
			else
			{
				// サーバーからデータを貰う
				ReceiveFriendApplyInfoTask	task = new ReceiveFriendApplyInfoTask();
				task.SetParameter();
				StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, code => {
					FriendScript.SetMissionPeriod( task.MissionSchedule );
					FriendScript.SetApplyRecivedPlayerList();
				}));
			}
		}


		/// <summary>
		/// 一緒に戦ったメンバーボタンが押された時の処理
		/// </summary>
		public void BattleButtonCallBack()
		{
			// 状態を切り替える
			FriendScript.ChoiceCategory =  Friend.CATEGORY.BATTLE_PLAYER;
			
			// 各ボタンが押された時の処理をまとめたもの
			ClickCommon();
			
			// 一緒に戦ったメンバー情報を受信ずみかチェック
			if ( FriendScript.isGetServerData(Friend.CATEGORY.BATTLE_PLAYER))
			{
				// 保持しているデータを表示
				FriendScript.SetBattlePlayerList( Cute.NetworkTask.ResultCode.Success );
			}
			else
			{
				// サーバーからデータを貰う
				PlayedTogetherInfoTask	task	=	new PlayedTogetherInfoTask();
				task.SetParameter();
				// Same pattern as the friend list: the cached path passes Success to the callback
				// that the network path would call.
				StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, FriendScript.SetBattlePlayerList));
			}
		}


		/// <summary>
		/// 検索ボタンが押された時の処理
		/// </summary>
		public void SearchButtonCallBack()
		{
			// 状態を切り替える
			FriendScript.ChoiceCategory =  Friend.CATEGORY.SEARCH;

			// 検索対象を更新
			FriendScript.SearchObjectUpdate();

			// 各ボタンが押された時の処理をまとめたもの
			ClickCommon();
		}



		/// <summary>
		/// 各ボタンが押された時の処理をまとめたもの
		/// </summary>
		protected void ClickCommon()
		{
			// 決定音
			GameMgr.GetIns().GetSoundMgr().PlaySe( Se.TYPE.SYS_BTN_DECIDE );
			// ボタンが押されたらカーソルを表示させる
			if( UIButton.current != null )
			{
				// UIButton.current is the NGUI button whose event is firing, and the cursor moves
				// onto it. When the handler is called from code it is null, and the else branch
				// uses the button at index (int)ChoiceCategory.
				MenuCursor.transform.parent = UIButton.current.transform;
				MenuCursor.transform.localPosition = Vector3.zero;
			}
			else
			{
				MenuCursor.transform.parent = ButtonObject[(int)FriendScript.ChoiceCategory].transform;
				MenuCursor.transform.localPosition = Vector3.zero;
			}
			
			// 選択中のボタンのカラーを白に変更
			SetButtonColor();
		}


		/// <summary>
		/// ボタン色設定
		/// </summary>
		public void SetButtonColor()
		{
			// Every label under the button at the selected index gets the normal colour, and
			// labels under all other buttons turn grey. For example, if ChoiceCategory has value
			// 2, only button 2's labels stay normal.
			for( int i = 0; i < ButtonObject.Length; i++ )
			{
				UILabel[] childLabelList = ButtonObject[i].GetComponentsInChildren< UILabel >();
				if( i == (int)FriendScript.ChoiceCategory )
				{
					foreach( UILabel childLabel in childLabelList )
					{
						childLabel.color = LabelDefine.TEXT_COLOR_NORMAL;
					}
				}
				else
				{
					foreach( UILabel childLabel in childLabelList )
					{
						// PopLabel is set back to normal after this loop, so the badge stays
						// normal even if it sits under a greyed button.
						childLabel.color = LabelDefine.TEXT_COLOR_B0B0B0;
					}
				}
			}

			// ポップテキストの色
			PopLabel.color = LabelDefine.TEXT_COLOR_NORMAL;
		}


		/// <summary>
		/// 決められている待機人数と、スプライトの更新
		/// </summary>
		public void WaitApplyNumberUpdate()
		{
			// 人数がない場合は非表示
			if( FriendScript.WaitApplyNumber == 0 )
			{
				// A count of zero hides the badge and returns early, leaving its old text in place
				// while it is hidden.
				PopLabel.gameObject.SetActive( false );
				return;
			}
			else
			{
				PopLabel.gameObject.SetActive( true );
			}
			

			int applyCount = FriendScript.WaitApplyNumber;

			// 数値更新 && 最大値を超えていたら +
			string _text;
			// 150 gives "99+", 99 gives "99" and 5 gives "5".
			if( applyCount > WAIT_POP_MAX )
			{
				_text = WAIT_POP_MAX.ToString() + "+";
			}
			else
			{
				_text = applyCount.ToString();
			}
			PopLabel.text = _text;
		}
	}
}
