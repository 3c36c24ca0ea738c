/*
 * Drives the mission tab of the friend-recruit screen. It lists missions from
 * Data.NtFriendRecruitActivityInfo and sends FriendRecruitMissionHandleTask requests, either for
 * one mission or, with parameters (0, 0), for all claimable ones at once. InitData must run first
 * to store the ResourceHandler and bind the bulk button. Each successful claim shows the reward
 * dialog, rebuilds the list from the shared info and asks the parent activity to refresh its red
 * point. Visibility follows the parent's EUIType through RefreshUIType.
 */
using System;
using static Cute.Toolbox;
using UnityEngine;
using Wizard;

public class NtFriendRecruitMissionContentUI : MonoBehaviour
{
	/// <summary>ミッションスクロールビュー</summary>
	[SerializeField]
	private UIScrollView	_scrollView;

	/// <summary>ミッション表示領域</summary>
	[SerializeField]
	private UITable			_wrapContent;

	/// <summary>ミッションアイテム</summary>
	[SerializeField]
	private NtFriendRecruitMissionItem	_missionItemOri;

	/// <summary>一括受け取りボタン</summary>
	[SerializeField]
	private GameObject	_oneKeyBt;

	/// <summary>報酬受け取り表示</summary>
	[SerializeField]
	private GameObject	_missionReceive;

	[SerializeField]
	private NtFriendRecruitActivity _parent;
	private ResourceHandler _resourceHandler;

	/// <summary>
	/// データ設定
	/// </summary>
	public void InitData(ResourceHandler resourceHandler)
	{
		NtFriendRecruitActivityInfo info = Data.NtFriendRecruitActivityInfo;

		_resourceHandler	= resourceHandler;

		// 一括受け取りボタン
		UIEventListener.Get( _oneKeyBt ).onClick	= onOneKeyClick;

		RefreshData();
	}

	/// <summary>
	/// 一括受け取り
	/// </summary>
	private void onOneKeyClick(GameObject go)
	{
		FriendRecruitMissionHandleTask task = new FriendRecruitMissionHandleTask();

		// Type 0 and level 0 mark the bulk claim, unlike OnRewardCallBack, which sends a single
		// mission's Type and Level.
		task.SetParameter( 0, 0 );
		StartCoroutine( NetworkManager.Connect( task
			, (resultCode) =>
			{
				// ReceiveReward is added to the parent object only if it is missing, so repeated
				// claims reuse one component. total_reward_list is read from the shared info after
				// the request has completed.
				NGUITools.AddMissingComponent<ReceiveReward>( transform.parent.gameObject ).ShowReadDialog(
					Data.NtFriendRecruitActivityInfo.total_reward_list,
					_missionReceive,
					gameObject,
					_resourceHandler,
					null
				);
				// The list is rebuilt after a claim so that changed statuses regrey the bulk
				// button and redraw each row.
				RefreshData();
				_parent.RefreshRedPoint();
			}
			, null
			, (resultCode) =>
			{
				// For error 99722 the dialog's action leaves for MyPage, and the return skips the
				// later code check. Any code other than 99722 and 99729 gets no handling here.
				if (resultCode == 99722)
				{
					UIManager.GetInstance().CreateConfirmationDialog(
					Data.SystemText.Get("Nt_FriendRecruit_0046"), "",
					() => {
					UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, null, null);
					},
					"");
					return;
				}

				if (resultCode == 99729)
				{
					// 再試行
					UIManager.GetInstance().CreateConfirmationDialog(
					Data.SystemText.Get("Nt_FriendRecruit_0049"), "",
					() => {
					// The retry dialog re-enters this method with a null object, which is not
					// read, so the same bulk request is sent again.
					onOneKeyClick(null);
					},
					Data.SystemText.Get("Nt_FriendRecruit_0050"));
				}
			}
			, true, false, true, true)
		);
	}

	/// <summary>
	/// ミッション報酬受け取り
	/// </summary>
	public void OnRewardCallBack(NtFriendRecruitActivityInfo.FRMissionInfo missionInfo, NtFriendRecruitMissionItem item)
	{
		FriendRecruitMissionHandleTask task = new FriendRecruitMissionHandleTask();

		// A single claim sends the mission's own Type and Level, so the request identifies exactly
		// one mission step.
		task.SetParameter( missionInfo.Type, missionInfo.Level );
		StartCoroutine( NetworkManager.Connect( task
			, (resultCode) =>
			{
				NGUITools.AddMissingComponent<ReceiveReward>( transform.parent.gameObject ).ShowReadDialog(
					Data.NtFriendRecruitActivityInfo.total_reward_list,
					_missionReceive,
					item.gameObject,
					_resourceHandler,
					null
				);
				RefreshData();
				_parent.RefreshRedPoint();
			}
			, null
			, (resultCode) =>
			{
				if (resultCode == 99722)
				{
					UIManager.GetInstance().CreateConfirmationDialog(
					Data.SystemText.Get("Nt_FriendRecruit_0046"), "",
					() => {
					UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage, null, null);
					},
					"");
					return;
				}

				if (resultCode == 99729)
				{
					// 再試行
					UIManager.GetInstance().CreateConfirmationDialog(
					Data.SystemText.Get("Nt_FriendRecruit_0049"), "",
					() => {
					// The retry reuses the missionInfo and item captured by the closure, so it
					// repeats the same single claim.
					OnRewardCallBack(missionInfo, item);
					},
					Data.SystemText.Get("Nt_FriendRecruit_0050"));
				}
			}
			, true, false, true, true)
		);
	}

	/// <summary>
	/// ミッション一覧を更新する
	/// </summary>
	public void RefreshData()
	{
		NtFriendRecruitActivityInfo info = Data.NtFriendRecruitActivityInfo;

		// 受け取り可能なミッションがなければグレー
		UIManager.SetObjectToGrey( _oneKeyBt, !info.MissionInfoList.Exists( missionData => missionData.Status == 1 ), true );

		// The table is sized to the mission count using _missionItemOri as the template, and the
		// lambda fills each row by index. Each row is given OnRewardCallBack, so its button routes
		// back to this panel.
		UIManager.RefreshTableItem<NtFriendRecruitMissionItem>(
			_wrapContent,
			info.MissionInfoList.Count,
			_missionItemOri,
			(missionItem, index) =>
			{
				missionItem.SetData( info.MissionInfoList[ index ], _resourceHandler, OnRewardCallBack );
			}
		);

		// The scroll position is reset after the rebuild so the view matches the new content size.
		_scrollView.ResetPosition();
	}

	/// <summary>
	/// 自身の表示・非表示を設定する
	/// </summary>
	/// <param name="uiType">引数</param>
	public void RefreshUIType(NtFriendRecruitActivity.EUIType uiType)
	{
		// The panel is shown for both old and new mission tabs and hidden for every other UI type.
		if (uiType == NtFriendRecruitActivity.EUIType.OldMission || uiType == NtFriendRecruitActivity.EUIType.NewMission)
		{
			this.gameObject.SetActive(true);
			return;
		}

		this.gameObject.SetActive(false);
	}
}
