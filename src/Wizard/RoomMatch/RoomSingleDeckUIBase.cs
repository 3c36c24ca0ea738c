/*
 * Base for the single-deck room screens. Initialize records the RoomID object's starting position
 * and wires the convention exit button, which starts hidden. It then sets the title text and lets
 * the subclass create its displays, which CreateDisplayPrefab parents under RoomBasePanel.
 * SetupSoon hides the room panels, and SetupFinish shows them again only when the connect
 * controller is active and the connection succeeded. Player events track whether the own player
 * has deck selection open. If an opponent then enters, deck selection is reopened and the player's
 * ready state is reset. Backdraft two-pick rooms skip the invite-cancel and alive-check display
 * updates.
 */
using System.Collections;
using UnityEngine;
using Wizard.UIFriend;

namespace Wizard.RoomMatch
{
	//=====================================
	//! シングルデッキルームのUI基底クラス
	//=====================================
	public abstract class RoomSingleDeckUIBase : RoomUIBase
	{
		[SerializeField]
		protected UIButton _conventionExitButton;

		[SerializeField]
		public UIPanel RoomBasePanel;

		[SerializeField]
		public UIPanel TwoPickBasePanel;

		// 画面最上部ルーム名（準備画面の位置づらし用に保持しておく）
		[SerializeField]
		private UILabel _roomTitleLabel;

		/// <summary>
		/// Set to true by the OnSelectDeckOpen handler and to false by the OnSelectDeckClose
		/// handler, both wired in AttachPlayerEvent.
		/// </summary>
		private bool _isDeckSelecting = false;

		// 開幕カフェで開かれているか
		public bool IsOCFastRoom = false;

		protected abstract void CreateDisplayPrefabInstance();
		// RoomIDのデフォルトポジション
		public Vector3 RoomIDBaseObjectDefaultPosition {get; private set;}

		/// <summary>
		/// A null object is ignored. Each call adds the handler again with +=, so calling twice
		/// makes one click fire it twice.
		/// </summary>
		protected void AddOnClick(GameObject obj, UIEventListener.VoidDelegate handler)
		{
			if (obj == null)
			{
				return;
			}

			UIEventListener.Get(obj).onClick += handler;
		}

		public override void Initialize()
		{
			base.Initialize();
			RoomIDBaseObjectDefaultPosition = RoomIDBaseObject.transform.localPosition;
			UIEventListener.Get(_conventionExitButton.gameObject).onClick += OnClickConventionExitButton;
			_conventionExitButton.gameObject.SetActive(false);
			_roomTitleLabel.text = Data.SystemText.Get("RoomBattle_0009");

			// Subclass displays are created last, after the panels, the title label and the exit
			// button are set up.
			CreateDisplayPrefabInstance();
		}

		protected GameObject CreateDisplayPrefab(GameObject prefab)
		{
			return NGUITools.AddChild(RoomBasePanel.gameObject, prefab);
		}

		protected override void SetupSoon()
		{
			// Setting alpha to 0 hides the panels until SetupFinish. TwoPickBasePanel is optional
			// and may be unassigned.
			RoomBasePanel.alpha = 0.0f;
			if (TwoPickBasePanel != null) {
				TwoPickBasePanel.alpha = 0.0f;
			}
		}

		protected virtual void OnSetupFinish(bool isBattleEnd) {

		}

		protected override IEnumerator SetupFinish(bool isBattleEnd)
		{
			// Leaving here keeps the panels hidden and leaves isRecoveryRoom and IsMatchingFinish
			// unchanged.
			if (!RoomBase.IsConnectControllerActive())
			{
				yield break;
			}

			// The subclass hook runs before the recovery and matching-finish flags are reset.
			OnSetupFinish(isBattleEnd);
			isRecoveryRoom = false;
			RoomBase.IsMatchingFinish = false;
			if(RoomBase.ConnectController != null && IsConnectSuccess)
			{
				RoomBasePanel.alpha = 1.0f;
				if (TwoPickBasePanel != null) {
					TwoPickBasePanel.alpha = 1.0f;
				}
			}
		}

		protected override void OnChangeExistOwner(bool exist)
		{
			UpdateUI();
		}

		protected override void OnChangeExistOpponent(bool exist, bool beforeValue)
		{
			base.OnChangeExistOpponent(exist, beforeValue);

			// Passing an empty PlayerData with false clears the gray display of the enemy slot
			// once a real opponent is present.
			if (exist)
			{
				// 灰色表示フラグをリセット
				RoomInviteFriendClass.SetGrayEnemyInfo(new Friend.PlayerData(), false);
			}
			UpdateUI();
		}

		protected override void UpdateUIBody()
		{
			// 基底処理を継承
			base.UpdateUIBody();
		}

		protected override void AttachPlayerEvent()
		{
			base.AttachPlayerEvent();
			Player player = RoomBase.ConnectController.OwnCtrl.Target;
			// These delegates are assigned with = rather than +=, so they replace any handlers set
			// earlier on this player's EventHolder.
			player.EventHolder.OnSelectDeckOpen = delegate
			{
				_isDeckSelecting = true;
				UpdateUI();
			};
			player.EventHolder.OnSelectDeckClose = delegate
			{
				_isDeckSelecting = false;
				UpdateUI();
			};
		}

		// 週準備中に敵が入ってきたとき
		protected override void OnPlayerEventOpponentEnterRoom()
		{
			base.OnPlayerEventOpponentEnterRoom();
			// If the own player had deck selection open when the opponent arrived, it is opened
			// again.
			if (_isDeckSelecting)
			{
				RoomBase.ConnectController.OwnCtrl.SelectDeckOpen();
			}
			// The ready state is reset whenever an opponent enters, so both sides confirm again.
			SetReady(false);
		}

		public override void OnInviteCancel()
		{
			// Only an empty opponent slot outside a Backdraft room clears its invite display.
			if(!IsExistOppo && RoomBase.ConnectController.BattleParameterInstance.TwoPickFormat != TwoPickFormat.Backdraft)
			{
				_roomDisplayBaseEnemy.OnInviteFriendCancel();
			}
		}

		public override IEnumerator DisplayInviteFriendInfo(RoomVisitor friend)
		{
			yield return base.DisplayInviteFriendInfo(friend);

			if(RoomBase.ConnectController.BattleParameterInstance.TwoPickFormat != TwoPickFormat.Backdraft)
			{
				SetOpponentAliveCheckDisp(false);
			}
		}

		private void OnClickConventionExitButton(GameObject obj)
		{
			UIManager.ViewScene scene;
			UIManager.ChangeViewSceneParam param;
			// The target scene and its parameters come from GetBackSceneAndParam, and the change
			// goes through a dialog rather than happening at once.
			GetBackSceneAndParam(out scene, out param);
			CreateChangeSceneDialog(scene, param, null);
		}
	}
}
