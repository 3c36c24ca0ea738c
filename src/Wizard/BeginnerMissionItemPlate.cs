/*
 * Fills one recycled row of the mission list. On the first SetData it clones an achievement window
 * under itself and reuses it afterwards; each call writes the mission into it, hides the period
 * label and guide button, shows the progress gauge only for missions without friend data, and sets
 * the clear label. The friend button and name label depend on the tab and the friend's state: the
 * beginner tab offers apply or cancel, the friend tab only shows a name once the user is a friend.
 * Init must run before SetData, since the callbacks and resource handler come from it.
 */
using System;
using UnityEngine;
using Wizard;

namespace Wizard
{
	public class BeginnerMissionItemPlate : UIBase
	{
		/// <summary>
		/// Template cloned once per plate into _missionObj.
		/// </summary>
		[SerializeField] private AchievementWindowBase _missionObjOriginal;

		private AchievementWindowBase _missionObj;
		
		[SerializeField]
		private UIButton			  _btnFriendAction;
		[SerializeField]
		private UILabel				  _labelFriendAction;
		[SerializeField]
		private UILabel				  _labelFriendName;
		[SerializeField]
		private UILabel				  _labelClear;
		private Action<BeginnerMissionData.FriendData> _onClickFriendCancel;

		private ResourceHandler _resourceHandler;

		private Action _onClickFriendApply;

		/// <summary>
		/// Called once per plate by BeginnerMission when the plates are created.
		/// </summary>
		public void Init(ResourceHandler resourceHandler, Action onClickFriendApply, Action<BeginnerMissionData.FriendData> onClickFriendCancel)
		{
			_resourceHandler = resourceHandler;
			_onClickFriendApply = onClickFriendApply;
			_onClickFriendCancel = onClickFriendCancel;
		}

		/// <summary>
		/// ミッションデータからデータをセットする
		/// </summary>
		public void SetData(BeginnerMission.MissionType missionType, BeginnerMissionData.MissionData mission)
		{
			// Created lazily so a plate reused by the scroll list keeps a single window.
			if (_missionObj == null)
			{
				var obj = NGUITools.AddChild(this.gameObject, _missionObjOriginal.gameObject);
				obj.SetActive(true);
				_missionObj = obj.GetComponent<AchievementWindowBase>();
			}

			_missionObj.SetMission(mission.UserMission, _resourceHandler, false, false, false);

			// 達成期間ラベル非表示
			_missionObj._labelMissionPeriod.gameObject.SetActive(false);

			// 進捗ゲージ表示設定
			_missionObj.SetActiveGaugeUI(mission.FriendData == null);

			// フレンドの情報を設定
			this.SetFriendDataUI(missionType,mission.FriendData);

			// クリアフラグ
			_labelClear.gameObject.SetActive(mission.IsClear);

			// ツルギアイコン非表示
			_missionObj.SetGuideBtnVisible(false);
		}

		/// <summary>
		/// フレンド情報を設定
		/// </summary>
		private void SetFriendDataUI(BeginnerMission.MissionType missionType ,BeginnerMissionData.FriendData friendData)
		{
			// With no friend data both friend controls are hidden, so a reused plate drops what
			// the previous mission showed.
			if (friendData == null)
			{
				// 申請ボタン非表示
				_btnFriendAction.gameObject.SetActive(false);
				// フレンドラベル非表示
				_labelFriendName.gameObject.SetActive(false);
				return;
			}

			switch (missionType)
			{
				case BeginnerMission.MissionType.BeginnerMission:
					SetFriendUIBeginnerMission(friendData);
					break;
				case BeginnerMission.MissionType.FriendMission:
					SetFriendUIFriendMission(friendData);
					break;
				default:
					// 申請ボタン非表示
					_btnFriendAction.gameObject.SetActive(false);
					// フレンドラベル非表示
					_labelFriendName.gameObject.SetActive(false);
					break;
			}
		}

		private void SetFriendUIBeginnerMission(BeginnerMissionData.FriendData friendData)
		{
			// Listeners are cleared on every call because the plate is reused; the button holds at
			// most one handler, for the current entry.
			_btnFriendAction.onClick.Clear();
			switch (friendData.FriendState)
			{
				case BeginnerMissionData.FriendData.State.NotFriend:// 申請前
					_btnFriendAction.gameObject.SetActive(true);
					_btnFriendAction.onClick.Add(new EventDelegate(() =>
					{
						this._onClickFriendApply.Invoke();
					}));
					_labelFriendAction.text = Data.SystemText.Get("OtherFriend_0032");
					// フレンドラベル非表示
					_labelFriendName.gameObject.SetActive(false);
					break;
				case BeginnerMissionData.FriendData.State.ApplyeFriend:// 申請中
					_btnFriendAction.gameObject.SetActive(true);
					// The handler captures this row's friend data so the cancel dialog targets the
					// right application.
					_btnFriendAction.onClick.Add(new EventDelegate(() =>
					{
						this._onClickFriendCancel(friendData);
					}));
					_labelFriendAction.text = Data.SystemText.Get("OtherFriend_0038");
					// フレンドラベル表示
					_labelFriendName.gameObject.SetActive(true);
					_labelFriendName.text = Data.SystemText.Get("OtherFriend_0065", new string[] {ShopCommonUtility.FilterUserName(friendData.UserFriendData.name)});
					break;
				case BeginnerMissionData.FriendData.State.Friend:// 承認処理後
					// 申請ボタン非表示
					_btnFriendAction.gameObject.SetActive(false);
					// フレンドラベル表示
					_labelFriendName.gameObject.SetActive(true);
					_labelFriendName.text = Data.SystemText.Get("OtherFriend_0066", new string[] { ShopCommonUtility.FilterUserName(friendData.UserFriendData.name)});
					break;
				default:
					// 申請ボタン非表示
					_btnFriendAction.gameObject.SetActive(false);
					// フレンドラベル非表示
					_labelFriendName.gameObject.SetActive(false);
					break;
			}
		}

		private void SetFriendUIFriendMission(BeginnerMissionData.FriendData friendData)
		{
			// 申請ボタン非表示
			_btnFriendAction.gameObject.SetActive(false);
			if (friendData.FriendState == BeginnerMissionData.FriendData.State.Friend)
			{
				// フレンドラベル表示
				_labelFriendName.gameObject.SetActive(true);
				_labelFriendName.text = Data.SystemText.Get("OtherFriend_0066", new string[] { ShopCommonUtility.FilterUserName(friendData.UserFriendData.name) });
			}
			else
			{
				// フレンドラベル非表示
				_labelFriendName.gameObject.SetActive(false);
			}
		}
	}
}
