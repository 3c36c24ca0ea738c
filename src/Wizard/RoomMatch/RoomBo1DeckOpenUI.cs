/*
 * Runs a best-of-one room in which each player picks a deck and the opponent's chosen deck is sent
 * over and shown. Initialize builds one panel per side from prefabs and routes the deck buttons. A
 * pick from the deck dialog is only stored locally. The select-end button then saves and sends it,
 * and the opponent's deck arrives through OnMultiDeck and is stored the same way. GetState turns
 * both players' state into one of four steps, and UpdateUIBody uses that step to choose which
 * buttons show. Room recovery and the return after a battle restore both decks and resend the own
 * deck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Wizard.RoomMatch
{
	public class RoomBo1DeckOpenUI : RoomUIBase
	{
		/// <summary>
		/// The panels must exist before the delegates are attached, because
		/// CreateDisplayPrefabInstance is what sets _playerDisplay. The panel's change button and
		/// _deckSelectButton both open the same deck dialog.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			this.CreateDisplayPrefabInstance();
			this._playerDisplay.OnDeckChangeButton = delegate()
			{
				this.OnDeckSelectButton();
			};
			UIEventListener.Get(this._deckSelectButton.gameObject).onClick += delegate(GameObject g)
			{
				this.OnDeckSelectButton();
			};
			UIEventListener.Get(this._deckSelectEndButton.gameObject).onClick += delegate(GameObject g)
			{
				this.OnClickDeckSelectEndButton();
			};
		}

		/// <summary>
		/// Each prefab is instantiated under the base panel. The own panel is bound to
		/// OwnCtrl.Target and the other to OppoCtrl.Target. Copying both into the base fields lets
		/// the base class reach them.
		/// </summary>
		private void CreateDisplayPrefabInstance()
		{
			this._playerDisplay = NGUITools.AddChild(this._basePanel.gameObject, this._playerDisplayPrefab).GetComponent<RoomBo1DeckOpenPlayerDisplay>();
			this._enemyDisplay = NGUITools.AddChild(this._basePanel.gameObject, this._enemyDisplayPrefab).GetComponent<RoomBo1DeckOpenPlayerDisplay>();
			this._playerDisplay.Initialize(this, RoomBase.ConnectController.OwnCtrl.Target);
			this._enemyDisplay.Initialize(this, RoomBase.ConnectController.OppoCtrl.Target);
			this._roomDisplayBasePlayer = this._playerDisplay;
			this._roomDisplayBaseEnemy = this._enemyDisplay;
		}

		/// <summary>
		/// Picks pass through deckSelectEnd's confirmation, which then calls OnConfirmedDeck. The
		/// close handler checks ConnectController for null, since the dialog can close after the
		/// connection is gone. SelectDeckOpen is reported only after the dialog has been created.
		/// </summary>
		private void OnDeckSelectButton()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			this._deckDialog = DeckListDialog.CreateDeckDialogSingleFormat(this.DisplayDeckListParamData, null, false, null, delegate(DialogBase dialog, DeckData deck)
			{
				DialogBase dialog2 = dialog;
				DeckData deck2 = deck;
				Action<DeckData, bool> onConfirmedAction = new Action<DeckData, bool>(this.OnConfirmedDeck);
				ConventionDeckList convenctionDeckList = this.ConventionDeckList;
				bool canUseNonPossessionCard = RoomBase.ConnectController.CanUseNonPossessionCard;
				global::deckSelectEnd.OnSelectDeckWithConfirmAction(dialog2, deck2, onConfirmedAction, convenctionDeckList, null, null, null, null, canUseNonPossessionCard);
			}, null, RoomBase.ConnectController.ConventionInfo, Format.Max, null, false, false, RoomBase.ConnectController.CanUseNonPossessionCard, EnableFirstViewLastUseDeck).Dialog;
			this._deckDialog.OnCloseStart = delegate()
			{
				if (RoomBase.ConnectController != null)
				{
					RoomBase.ConnectController.OwnCtrl.SelectDeckClose();
				}
			};
			RoomBase.ConnectController.OwnCtrl.SelectDeckOpen();
		}

		/// <summary>
		/// Stores the deck and refreshes the screen; nothing is sent yet. The deck is sent only
		/// from the select-end button, and isBattleEnd is not used.
		/// </summary>
		private void OnConfirmedDeck(DeckData deck, bool isBattleEnd)
		{
			RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck = deck;
			base.UpdateUI();
		}

		/// <summary>
		/// The deck is saved before it is sent. SetupFinish later reads the own deck back through
		/// LoadPlayerDeckSingle of the same serializer.
		/// </summary>
		private void OnClickDeckSelectEndButton()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			this._deckSerialize.SavePlayerDeck(RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck);
			(RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn).SendSetDeckForDeckOpenBo1(RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck);
			base.UpdateUI();
		}

		/// <summary>
		/// After the base recovery, each side takes element 0 of its recovered list. The own side
		/// is also marked as sent, and a non-null deck is resent to the opponent.
		/// </summary>
		protected override IEnumerator RecoveryRoom()
		{
			yield return base.RecoveryRoom();
			if (RoomBase.ConnectController != null)
			{
				if (base.RecoveryTask.SelfDeckList != null)
				{
					RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck = base.RecoveryTask.SelfDeckList[0];
					// Setting this flag moves GetState past DeckSelect.
					RoomBase.ConnectController.OwnCtrl.Target.IsDeckListSendFinish = true;
					if (RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null)
					{
						PlayerControllerForOwn playerControllerForOwn = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
						if (playerControllerForOwn != null)
						{
							playerControllerForOwn.SendSetDeckForDeckOpenBo1(RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck);
						}
					}
				}
				if (base.RecoveryTask.OpponentDeckList != null)
				{
					RoomBase.ConnectController.OppoCtrl.Target.SelectedDeck = base.RecoveryTask.OpponentDeckList[0];
				}
			}
			yield break;
		}

		/// <summary>
		/// Watchers skip this method. After a battle, both decks come back from the serializer and
		/// the own deck is marked as sent. In every non-watch case a non-null own deck is resent,
		/// but only when OwnCtrl really is a PlayerControllerForOwn.
		/// </summary>
		protected override IEnumerator SetupFinish(bool isBattleEnd)
		{
			if (RoomBase.ConnectController != null && !RoomBase.ConnectController.IsWatch)
			{
				if (isBattleEnd)
				{
					RoomBase.ConnectController.OwnCtrl.Target.IsDeckListSendFinish = true;
					RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck = this._deckSerialize.LoadPlayerDeckSingle(this);
					RoomBase.ConnectController.OppoCtrl.Target.SelectedDeck = this._deckSerialize.LoadEnemyDeckSingle();
				}
				if (RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null)
				{
					PlayerControllerForOwn playerControllerForOwn = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
					if (playerControllerForOwn != null)
					{
						playerControllerForOwn.SendSetDeckForDeckOpenBo1(RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck);
					}
				}
			}
			yield break;
		}

		/// <summary>
		/// The own deck becomes the battle deck only when the player turns ready and a deck exists.
		/// Cancelling ready leaves it unchanged.
		/// </summary>
		protected override void OnChangeReady(bool ready)
		{
			base.OnChangeReady(ready);
			if (ready && RoomBase.ConnectController != null && RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null)
			{
				base.SetBattleDeckData(RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck);
			}
		}

		/// <summary>
		/// Opening or closing the own deck dialog refreshes the screen. The opponent's deck list
		/// arrives through OnMultiDeck.
		/// </summary>
		protected override void AttachPlayerEvent()
		{
			base.AttachPlayerEvent();
			Player target = RoomBase.ConnectController.OwnCtrl.Target;
			target.EventHolder.OnSelectDeckOpen = delegate()
			{
				this.UpdateUI();
			};
			target.EventHolder.OnSelectDeckClose = delegate()
			{
				this.UpdateUI();
			};
			RoomBase.ConnectController.OppoCtrl.Target.EventHolder.OnMultiDeck = delegate(List<DeckData> deckList)
			{
				this.OnDeckReceive(deckList);
			};
		}

		/// <summary>
		/// The checks run in order and the first match wins. For example, with the opponent
		/// present, the own deck sent and no opponent deck yet, the result is DeckSelectEnd. Once
		/// OnDeckReceive stores the opponent's deck, it becomes WaitReady.
		/// </summary>
		private RoomBo1DeckOpenUI.State GetState()
		{
			Player target = RoomBase.ConnectController.OwnCtrl.Target;
			Player target2 = RoomBase.ConnectController.OppoCtrl.Target;
			if (!target2.IsValid)
			{
				return RoomBo1DeckOpenUI.State.NoGuest;
			}
			if (!target.IsDeckListSendFinish)
			{
				return RoomBo1DeckOpenUI.State.DeckSelect;
			}
			if (target2.SelectedDeck == null)
			{
				return RoomBo1DeckOpenUI.State.DeckSelectEnd;
			}
			return RoomBo1DeckOpenUI.State.WaitReady;
		}

		/// <summary>
		/// The state is computed once and passed to both button updaters. The enemy panel is left
		/// untouched while a friend invitation is pending.
		/// </summary>
		protected override void UpdateUIBody()
		{
			base.UpdateUIBody();
			Player target = RoomBase.ConnectController.OwnCtrl.Target;
			Player target2 = RoomBase.ConnectController.OppoCtrl.Target;
			RoomBo1DeckOpenUI.State state = this.GetState();
			this.UpdateCenterButton(state);
			this.UpdateDeckSelectButton(state);
			this._playerDisplay.UpdateUI(target);
			if (!target2.IsFriendInviting)
			{
				this._enemyDisplay.UpdateUI(target2);
			}
		}

		/// <summary>
		/// Texture paths for both selected decks are added, each with the flag set to true.
		/// </summary>
		protected override List<string> GetResourcePathList()
		{
			List<string> resourcePathList = base.GetResourcePathList();
			if (RoomBase.ConnectController != null && RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null)
			{
				resourcePathList.AddRange(RoomDeckDisplay.GetDeckTexturePath(RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck, true));
			}
			if (RoomBase.ConnectController != null && RoomBase.ConnectController.OppoCtrl.Target.SelectedDeck != null)
			{
				resourcePathList.AddRange(RoomDeckDisplay.GetDeckTexturePath(RoomBase.ConnectController.OppoCtrl.Target.SelectedDeck, true));
			}
			return resourcePathList;
		}

		/// <summary>
		/// Watchers never see this button. For the players, it is visible only in NoGuest and
		/// DeckSelect.
		/// </summary>
		private void UpdateDeckSelectButton(RoomBo1DeckOpenUI.State state)
		{
			if (base.OwnRole == RoomConnectController.PositionMode.WATCHER)
			{
				this._deckSelectButton.gameObject.SetActive(false);
				return;
			}
			switch (state)
			{
			case RoomBo1DeckOpenUI.State.NoGuest:
			case RoomBo1DeckOpenUI.State.DeckSelect:
				this._deckSelectButton.gameObject.SetActive(true);
				return;
			}
			this._deckSelectButton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Both buttons are hidden first, and then at most one is shown. In NoGuest and
		/// DeckSelectEnd, the end button is shown greyed. In DeckSelect, it is greyed only while no
		/// deck is chosen. In WaitReady, the ready button replaces it.
		/// </summary>
		private void UpdateCenterButton(RoomBo1DeckOpenUI.State state)
		{
			Player target = RoomBase.ConnectController.OwnCtrl.Target;
			base.SetReadyButtonGameObjectActive(false);
			this._deckSelectEndButton.gameObject.SetActive(false);
			if (base.OwnRole == RoomConnectController.PositionMode.WATCHER)
			{
				return;
			}
			switch (state)
			{
			case RoomBo1DeckOpenUI.State.NoGuest:
			case RoomBo1DeckOpenUI.State.DeckSelectEnd:
				UIManager.SetObjectToGrey(this._deckSelectEndButton.gameObject, true, true);
				this._deckSelectEndButton.gameObject.SetActive(true);
				return;
			case RoomBo1DeckOpenUI.State.DeckSelect:
				UIManager.SetObjectToGrey(this._deckSelectEndButton.gameObject, target.SelectedDeck == null, true);
				this._deckSelectEndButton.gameObject.SetActive(true);
				return;
			case RoomBo1DeckOpenUI.State.WaitReady:
				base.SetReadyButtonGameObjectActive(true);
				return;
			default:
				return;
			}
		}

		public override void OnInviteCancel()
		{
			this._enemyDisplay.OnInviteFriendCancel();
			this.UpdateUI();
		}

		/// <summary>
		/// Only element 0 is used. It is saved for reloading after a battle and stored as the
		/// opponent's deck, which moves GetState to WaitReady once the own deck has been sent.
		/// </summary>
		private void OnDeckReceive(List<DeckData> deckList)
		{
			this._deckSerialize.SaveEnemyDeck(deckList[0]);
			RoomBase.ConnectController.OppoCtrl.Target.SelectedDeck = deckList[0];
			this.UpdateUI();
		}

		[SerializeField]
		private GameObject _playerDisplayPrefab;

		[SerializeField]
		private GameObject _enemyDisplayPrefab;

		[SerializeField]
		private UIButton _deckSelectEndButton;

		[SerializeField]
		private UIPanel _basePanel;

		[SerializeField]
		private UIButton _deckSelectButton;

		private RoomBo1DeckOpenPlayerDisplay _playerDisplay;

		private RoomBo1DeckOpenPlayerDisplay _enemyDisplay;

		/// <summary>
		/// This single serializer saves the own deck at select end and the enemy deck on receipt,
		/// and loads both in SetupFinish.
		/// </summary>
		private RoomDeckListSerialize _deckSerialize = new RoomDeckListSerialize(true);

		/// <summary>
		/// The order of these values matches the order of the checks in GetState.
		/// </summary>
		private enum State
		{
			NoGuest,
			DeckSelect,
			DeckSelectEnd,
			WaitReady
		}
	}
}
