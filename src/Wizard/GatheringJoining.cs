/*
 * Controls the menu shown after the player has joined a gathering, where a category selector
 * switches between chat, info, member list, invite, ranking and tournament panels. InitializeUI
 * creates the selector and the persistent info panel, and Initialize opens chat. OnReceiveSelfInfo
 * must supply the gathering info before CheckChangeStatus runs or before the ranking or tournament
 * category opens. Switching categories destroys every dynamically created panel and builds only
 * the chosen one, which is also how ReOpenCurrentCategory reloads a panel.
 */
using UnityEngine;

using Wizard;

namespace Wizard
{
	/// <summary>
	/// ギャザリング参加済みメニュー
	/// </summary>
	public class GatheringJoining : MonoBehaviour
	{
		[SerializeField]
		private GameObject _categorySelectPrefab = null;

		[SerializeField]
		private GameObject _chatPrefab = null;

		[SerializeField]
		private GameObject _infoPrefab = null;

		[SerializeField]
		private GameObject _memberListPrefab = null;

		[SerializeField]
		private GameObject _rankingPrefab = null;

		[SerializeField]
		private GameObject _invitePrefab = null;

		[SerializeField]
		private GameObject _tournamentPrefab = null;

		private GatheringChat _chat = null;
		private GatheringJoiningCategorySelect _categorySelect = null;
		private GatheringMemberList _memberList = null;
		private GatheringInvite _invite = null;
		private GatheringRanking _ranking = null;
		private GatheringTournament _tournament = null;
		private GatheringJoiningInfo _info = null;
		/// <summary>
		/// Remembered so ReOpenCurrentCategory can rebuild the same panel; starts as CHAT.
		/// </summary>
		private GatheringJoiningCategorySelect.Category _currentCategory = GatheringJoiningCategorySelect.Category.CHAT;
		/// <summary>
		/// Set by OnReceiveSelfInfo. CheckChangeStatus compares against it, and the ranking and
		/// tournament panels receive it.
		/// </summary>
		private GatheringInfo _gatheringInfo = null;

		public void InitializeUI()
		{
			_categorySelect = NGUITools.AddChild( gameObject, _categorySelectPrefab ).GetComponent< GatheringJoiningCategorySelect >();
			_categorySelect.OnSelect = OnSelectCategory;

			_info = NGUITools.AddChild( gameObject, _infoPrefab ).GetComponent< GatheringJoiningInfo >();
			_memberList = NGUITools.AddChild( gameObject, _memberListPrefab ).GetComponent< GatheringMemberList >();
		}

		public void Initialize()
		{
			OnSelectCategory( GatheringJoiningCategorySelect.Category.CHAT );
		}

		public void OnReceiveSelfInfo( GatheringInfo info )
		{
			_gatheringInfo = info;
			_categorySelect.OnReceiveSelfInfo( info );
		}

		/// <summary>
		/// ギャザリングのステート遷移があったか
		/// </summary>
		/// <param name="currentInfo"></param>
		/// <returns></returns>
		public bool CheckChangeStatus( GatheringInfo currentInfo )
		{
			// ステータス遷移をまたいでいる場合、ダイアログ表示
			if( _gatheringInfo.State == currentInfo.State )
			{
				return false;
			}

			// A changed state shows one of two messages, chosen by whether the new state is
			// ACTIVE_BATTLE, and the method returns true so the caller stops its own work.
			var data = Data.SystemText;
			DialogBase dialog = null;
			if( currentInfo.State == GatheringInfo.eState.ACTIVE_BATTLE )
			{
				dialog = UIManager.GetInstance().CreateConfirmationDialog( data.Get("Gathering_Chat_0009") );
			}
			else
			{
				dialog = UIManager.GetInstance().CreateConfirmationDialog( data.Get("Gathering_Chat_0010") );
			}

			dialog.OnClose = delegate()
			{
				UIManager.ChangeViewSceneParam changeViewSceneParams = new UIManager.ChangeViewSceneParam();
				// Opens MyPage on menu index 3 and, once the view change finishes, goes to the
				// gathering action menu.
				changeViewSceneParams.MyPageMenuIndex = 3;
				changeViewSceneParams.OnFinishChangeView = delegate()
				{
					MyPageMenu.Instance.GoToGatheringActionMenu();
				};
				UIManager.GetInstance().ChangeViewScene( UIManager.ViewScene.MyPage , changeViewSceneParams );
			};
			// A panel depth of 4000 keeps this dialog above the category panels and their dialogs,
			// which use depths such as 19 to 31.
			dialog.SetPanelDepth( 4000 );

			return true;
		}

		private void OnSelectCategory( GatheringJoiningCategorySelect.Category category )
		{
			_currentCategory = category;

			if( _chat != null )
			{
				// Chat gets ReadyCloseCategory and CloseCategory before it is destroyed; the other
				// panels are only destroyed.
				_chat.ReadyCloseCategory();
				_chat.CloseCategory();
				Destroy( _chat.gameObject );
			}

			if( _memberList != null )
			{
				Destroy( _memberList.gameObject );
			}

			if( _invite != null )
			{
				Destroy( _invite.gameObject );
			}

			if( _ranking != null )
			{
				Destroy( _ranking.gameObject );
			}

			if( _tournament != null )
			{
				Destroy( _tournament.gameObject );
			}

			// The info panel is created once in InitializeUI and only toggled here, unlike the
			// panels below, which are recreated on each selection.
			_info.gameObject.SetActive( category == GatheringJoiningCategorySelect.Category.INFO );

			switch( category )
			{
				case GatheringJoiningCategorySelect.Category.CHAT:

					_chat = NGUITools.AddChild( gameObject, _chatPrefab ).GetComponent< GatheringChat >();
					_chat.OpenCategory();
					break;
				case GatheringJoiningCategorySelect.Category.INFO:
					
					_info.Show( this );
					break;

				case GatheringJoiningCategorySelect.Category.MEMBER_LIST:
					
					_memberList = NGUITools.AddChild( gameObject, _memberListPrefab ).GetComponent< GatheringMemberList >();
					_memberList.Show( this );
					break;

				case GatheringJoiningCategorySelect.Category.INVITE:
					
					_invite = NGUITools.AddChild( gameObject, _invitePrefab ).GetComponent< GatheringInvite >();
					_invite.Show( this );
					break;

				case GatheringJoiningCategorySelect.Category.RANKING:
					
					_ranking = NGUITools.AddChild( gameObject, _rankingPrefab ).GetComponent< GatheringRanking >();
					_ranking.Show( _gatheringInfo, this );
					break;

				case GatheringJoiningCategorySelect.Category.TOURNAMENT:
					
					_tournament = NGUITools.AddChild( gameObject, _tournamentPrefab ).GetComponent< GatheringTournament >();
					_tournament.Show( _gatheringInfo, this );
					break;
			}
		}

		/// <summary>
		/// 現在のカテゴリを再度開く
		/// </summary>
		public void ReOpenCurrentCategory()
		{
			OnSelectCategory( _currentCategory );
		}
	}
}
