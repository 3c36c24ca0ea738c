/*
 * Provides the room-screen behaviour shared by the room UIs. This covers the room-id copy buttons
 * and the default layout values read from their widgets, the resource list for both player panels,
 * and a refresh of the whole UI whenever a ready, enter, exit or deck-selection event arrives.
 * Subclasses must assign _roomDisplayBasePlayer and _roomDisplayBaseEnemy, because the
 * alive-check, invite and resource methods read them. Several event hooks do nothing here and are
 * filled in by subclasses.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;
using Wizard.Scripts.Network.Data.TableData;

namespace Wizard.RoomMatch
{
	public abstract class RoomUIBase : RoomBase
	{
		protected RoomPlayerDisplayBase _roomDisplayBasePlayer;

		protected RoomPlayerDisplayBase _roomDisplayBaseEnemy;

		private Coroutine _onChangeExistCoroutine = null;

		/// <summary>
		/// Holds the last value set through RoomIdCopyButtonVisible; while it is false a copy click
		/// does nothing, even if a button object is still active.
		/// </summary>
		private bool _isRoomIdCopyButtonVisible = true;

		[SerializeField]
		private UIButton _roomIdCopyButton;
		[SerializeField]
		private UIButton _roomIdCopyButton2;
		[SerializeField]
		private GameObject _roomIdCopyButtonRoot;
		[SerializeField]
		public UILabel _roomIdTitleLabel;
		[SerializeField]
		public UISprite _roomIdFrame;

		protected RoomPlayerDisplayBase DisplayObjectOwner => _roomDisplayBasePlayer;

		protected RoomPlayerDisplayBase DisplayObjectGuest => _roomDisplayBaseEnemy;

		/// <summary>
		/// The flag is stored even when no button root exists, so hiding still blocks copying.
		/// </summary>
		public bool RoomIdCopyButtonVisible
		{
			set
			{
				_isRoomIdCopyButtonVisible = value;
				if (_roomIdCopyButtonRoot == null)
				{
					return;
				}
				_roomIdCopyButtonRoot.SetActive(value);
			}
		}

		public Vector3 RoomIdTitleLabelDefaultPosition { get; private set; }

		public Vector3 RoomIdFrameDefaultPosition { get; private set; }
		public Vector3 RoomIdLabelDefaultPosition { get; private set; }
		public int RoomIdFrameDefaultHeight { get; private set; }

		/// <summary>
		/// Wires both copy buttons, the second only outside gathering rooms. It records the default
		/// positions and frame height of the room-id widgets, and in gathering rooms it turns
		/// copying off entirely.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			if (_roomIdCopyButton != null)
			{
				UIEventListener.Get(_roomIdCopyButton.gameObject).onClick = delegate
				{
					OnClickRoomIdCopy();
				};
			}
			if (_roomIdCopyButton2 != null && !IsGathering)
			{
				UIEventListener.Get(_roomIdCopyButton2.gameObject).onClick = delegate
				{
					OnClickRoomIdCopy();
				};
			}
			if (m_labelRoomID != null)
			{
				RoomIdLabelDefaultPosition = m_labelRoomID.transform.localPosition;
			}
			if (_roomIdTitleLabel != null)
			{
				RoomIdTitleLabelDefaultPosition = _roomIdTitleLabel.transform.localPosition;
			}
			if (_roomIdFrame != null)
			{
				RoomIdFrameDefaultPosition = _roomIdFrame.transform.localPosition;
				RoomIdFrameDefaultHeight = _roomIdFrame.height;
			}
			if (IsGathering)
			{
				RoomIdCopyButtonVisible = false;
			}
		}

		/// <summary>
		/// ノード受信を止める必要があるか
		/// </summary>
		/// <returns></returns>
		public override bool IsNeedStopNodeReceive()
		{
			// ダイアログ表示中か、何らかのコルーチン実行中の場合

			if (IsDialogLoading || IsExistLoadCoroutine)
			{
				return true;
			}

			return false;
		}
		/// <summary>
		/// Collects the resource paths of both panels for their current targets and drops
		/// duplicates; a missing panel adds nothing.
		/// </summary>
		protected override List<string> GetResourcePathList()
		{
			List<string> pathList = new List<string>();

			if (_roomDisplayBasePlayer != null)
			{
				pathList.AddRange(_roomDisplayBasePlayer.GetResourcePathList(RoomBase.ConnectController.OwnCtrl.Target));
			}

			if (_roomDisplayBaseEnemy != null)
			{
				pathList.AddRange(_roomDisplayBaseEnemy.GetResourcePathList(RoomBase.ConnectController.OppoCtrl.Target));
			}

			return pathList.Distinct().ToList();
		}

		protected override void OnPlayerEventOwnReady()
		{
			this.UpdateUI();
		}

		protected override void OnPlayerEventOwnReadyCancel()
		{
			this.UpdateUI();
		}

		protected override void OnPlayerEventOpponentReady()
		{
			this.UpdateUI();
		}

		protected override void OnPlayerEventOpponentReadyCancel()
		{
			this.UpdateUI();
		}

		/// <summary>
		/// Marks the opponent slot as showing an invite and loads the friend's resources. It then
		/// waits frame by frame until the callback has drawn the invite and hidden the kick button,
		/// and waits one more frame.
		/// </summary>
		public override IEnumerator DisplayInviteFriendInfo(RoomVisitor friend)
		{
			RoomBase.ConnectController.OppoCtrl.Target.IsFriendInviting = true;

			bool isFinish = false;
			this.LoadResource(_roomDisplayBaseEnemy.GetResourcePathList(friend), () =>
			{
				_roomDisplayBaseEnemy.SetInviteDisplay(friend);
				_roomDisplayBaseEnemy.HideKickButton();

				isFinish = true;
			});

			while (isFinish == false)
			{
				yield return null;
			}

			yield return null;
		}

		/// <summary>
		/// Stops any pending presence coroutine, clears the opponent alive-check when the opponent
		/// is gone, then refreshes.
		/// </summary>
		protected override void OnChangeExistOpponent(bool exist, bool beforeValue)
		{
			if (_onChangeExistCoroutine != null)
			{
				StopCoroutine(this._onChangeExistCoroutine);
			}

			if (exist == false)
			{
				SetOpponentAliveCheckDisp(disp: false);
			}

			this.UpdateUI();
		}

		protected override void OnPlayerEventOpponentEnterRoom()
		{
			this.UpdateUI();
		}

		public override void SetPlayerAliveCheckDisp(bool disp)
		{
			_roomDisplayBasePlayer.SetAliveCheckDisp(disp);
		}

		public override void SetOpponentAliveCheckDisp(bool disp)
		{
			_roomDisplayBaseEnemy.SetAliveCheckDisp(disp);
		}

		protected override void OnPlayerEventOwnKick()
		{
			return;
		}

		protected override void OnPlayerEventOpponentExit()
		{
			return;
		}

		protected override void OnPlayerEventOpponentSelectDeckOpen()
		{
			return;
		}

		protected override void OnCloseRoom()
		{
			return;
		}

		protected override IEnumerator SetupOnlyReturnRoom(bool isBattleEnd)
		{
			yield break;
		}

		/// <summary>
		/// Each opponent deck-count and deck-selection event only refreshes the UI; assigning with
		/// = replaces any earlier handler on that event.
		/// </summary>
		protected override void AttachPlayerEvent()
		{
			var oppoCtrl = RoomBase.ConnectController.OppoCtrl;

			oppoCtrl.Target.EventHolder.OnSetNotifyDeckCreateNumber = (num) =>
			{
				this.UpdateUI();
			};

			oppoCtrl.Target.EventHolder.OnSelectDeck = () =>
			{
				this.UpdateUI();
			};

			oppoCtrl.Target.EventHolder.OnSelectDeckClose = () =>
			{
				this.UpdateUI();
			};

			oppoCtrl.Target.EventHolder.OnSelectDeckOpen = () =>
			{
				this.UpdateUI();
			};
		}

		/// <summary>
		/// Ignores the click while copying is hidden or no connection exists; otherwise copies the
		/// display room id to the clipboard and shows a confirmation dialog.
		/// </summary>
		private void OnClickRoomIdCopy()
		{

			if (_isRoomIdCopyButtonVisible == false)
			{
				return;
			}

			var connectCtrl = RoomBase.ConnectController;
			if (connectCtrl == null)
			{
				return;
			}

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			// 表示用のルームIDをクリップボードにコピー
			Cute.NativePluginWrapper.SetStringToClipboard(RoomBase.ConnectController.DisplayRoomID);

			// ポップアップ表示（ルームIDをコピーしました）
			CreateDialog(Data.SystemText.Get("RoomBattle_0170"),
				Data.SystemText.Get("RoomBattle_0171"), null);
		}
	}
}
