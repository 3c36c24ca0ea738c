/*
 * Runs a best-of-one single-deck room in which a pick takes effect at once, with no separate send
 * step. Every pick goes through SetDeckData: it sets the battle deck, records the choice in
 * PlayerPrefs, stores it on the own player and reports it to the own controller. SetLastUseDeck
 * reads those same PlayerPrefs keys back when the room is set up again, so the last deck is
 * preselected. The display prefabs are chosen by mode: watching, convention or gathering, or a
 * normal room. UpdateUIBody refreshes both panels, the center button and the deck selector.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Wizard.RoomMatch
{
	public class RoomBo1UI : RoomSingleDeckUIBase
	{
		/// <summary>
		/// The deck button and the selector's change button open the same dialog. Watchers have the
		/// deck button hidden.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			base.AddOnClick(this._deckButton.gameObject, new UIEventListener.VoidDelegate(this.OnBtnSelectDeck));
			this._selectDeckDisplay.Initialize(this, 0);
			this._selectDeckDisplay.OnDeckChangeButton = delegate()
			{
				this.OnBtnSelectDeck(null);
			};
			if (RoomBase.ConnectController.IsWatch && this._deckButton != null)
			{
				this._deckButton.SetActive(false);
			}
		}

		/// <summary>
		/// The enemy panel is not updated while a friend invitation is pending.
		/// </summary>
		protected override void UpdateUIBody()
		{
			base.UpdateUIBody();
			Player target = RoomBase.ConnectController.OwnCtrl.Target;
			Player target2 = RoomBase.ConnectController.OppoCtrl.Target;
			this._roomSingleDeckDisplayPlayer.UpdateUI(target);
			if (!target2.IsFriendInviting)
			{
				this._roomSingleDeckDisplayEnemy.UpdateUI(target2);
			}
			this.UpdateCenterButton();
			this.UpdateDeckSelectButton();
		}

		/// <summary>
		/// The exit and ready buttons are hidden first. A finished tournament room shows only the
		/// exit button. Otherwise the ready button shows, enabled only when an opponent is present
		/// and a deck is chosen. For example, with an opponent present and no deck, the ready
		/// button is visible but disabled.
		/// </summary>
		private void UpdateCenterButton()
		{
			this._conventionExitButton.gameObject.SetActive(false);
			base.SetReadyButtonGameObjectActive(false);
			if (base.OwnRole == RoomConnectController.PositionMode.WATCHER)
			{
				return;
			}
			if (this.IsTournamentRoomEnd())
			{
				this._conventionExitButton.gameObject.SetActive(true);
				return;
			}
			base.SetReadyButtonGameObjectActive(true);
			base.ReadyButtonEnable = (RoomBase.ConnectController.OppoCtrl.Target.IsValid && RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null);
		}

		/// <summary>
		/// Watchers lose the selector entirely. Players see either their current deck or an empty
		/// slot.
		/// </summary>
		private void UpdateDeckSelectButton()
		{
			Player target = RoomBase.ConnectController.OwnCtrl.Target;
			if (RoomBase.ConnectController.IsWatch)
			{
				this._selectDeckDisplay.gameObject.SetActive(false);
				return;
			}
			if (target.SelectedDeck != null)
			{
				this._selectDeckDisplay.SetupWithoutLoad(target.SelectedDeck, true);
				return;
			}
			this._selectDeckDisplay.SetEmpty();
		}

		/// <summary>
		/// Only the own deck's textures are added.
		/// </summary>
		protected override List<string> GetResourcePathList()
		{
			List<string> resourcePathList = base.GetResourcePathList();
			if (RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null)
			{
				resourcePathList.AddRange(RoomDeckDisplay.GetDeckTexturePath(RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck, true));
			}
			return resourcePathList;
		}

		/// <summary>
		/// The last-used deck is restored before the base setup runs.
		/// </summary>
		protected override IEnumerator SetupOnlyReturnRoom(bool isBattleEnd)
		{
			this.SetLastUseDeck(isBattleEnd);
			yield return base.SetupOnlyReturnRoom(isBattleEnd);
			yield break;
		}

		/// <summary>
		/// Watchers get watch prefabs on both sides. Players get the normal own prefab, plus the
		/// convention enemy prefab for convention or gathering rooms and the normal enemy prefab
		/// otherwise. The base fields are set before either panel's Initialize runs.
		/// </summary>
		protected override void CreateDisplayPrefabInstance()
		{
			if (RoomBase.ConnectController.IsWatch)
			{
				this._roomSingleDeckDisplayPlayer = this.CreateDisplayPrefab(this._watchPlayerDisplayPrefab).GetComponent<RoomSingleDeckPlayerDisplay>();
				this._roomSingleDeckDisplayEnemy = this.CreateDisplayPrefab(this._watchEnemyDisplayPrefab).GetComponent<RoomSingleDeckPlayerDisplay>();
			}
			else
			{
				this._roomSingleDeckDisplayPlayer = this.CreateDisplayPrefab(this._playerDisplayPrefab).GetComponent<RoomSingleDeckPlayerDisplay>();
				if (RoomBase.ConnectController.IsConvention || RoomBase.ConnectController.IsGathering)
				{
					this._roomSingleDeckDisplayEnemy = this.CreateDisplayPrefab(this._conventionEnemyDisplayPrefab).GetComponent<RoomSingleDeckPlayerDisplay>();
				}
				else
				{
					this._roomSingleDeckDisplayEnemy = this.CreateDisplayPrefab(this._enemyDisplayPrefab).GetComponent<RoomSingleDeckPlayerDisplay>();
				}
			}
			this._roomDisplayBasePlayer = this._roomSingleDeckDisplayPlayer;
			this._roomDisplayBaseEnemy = this._roomSingleDeckDisplayEnemy;
			Player target = null;
			Player target2 = null;
			target = RoomBase.ConnectController.OwnCtrl.Target;
			target2 = RoomBase.ConnectController.OppoCtrl.Target;
			this._roomSingleDeckDisplayPlayer.Initialize(this, target);
			this._roomSingleDeckDisplayEnemy.Initialize(this, target2);
		}

		/// <summary>
		/// For a trial deck, its name is stored under LAST_BATTLE_NAME_TRIALDECK before the deck is
		/// applied.
		/// </summary>
		private void OnConfirmedDeck(DeckData deck, bool isBattleEnd)
		{
			if (deck.IsDeckAttributeMatch(DeckAttributeType.TrialDeck))
			{
				PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_NAME_TRIALDECK, deck.GetDeckName());
			}
			this.SetDeckData(deck);
		}

		/// <summary>
		/// In a gathering room with no custom decks, the empty-list handler runs and no dialog
		/// opens. If a HoF or Windfall list exists, a deck-list dialog opens with that format and
		/// title, and card details hide their voice, flavor and evolution buttons. HoF wins if both
		/// lists exist. Otherwise a single-format dialog opens with the convention list.
		/// </summary>
		private void OnBtnSelectDeck(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			if (this.IsGathering && this.DisplayDeckListParamData.IsDeckListByAttributeEmpty(DeckAttributeType.CustomDeck, Format.All))
			{
				this.OnGatheringDeckListIsEmpty();
				return;
			}
			if (this.HoFDeckList != null || this.WindFallDeckList != null)
			{
				Action<UICardList> cardListCustomize = delegate(UICardList uiCardList)
				{
					uiCardList.CardDetail.IsShowVoiceButton = false;
					uiCardList.CardDetail.IsShowFlavorTextButton = false;
					uiCardList.CardDetail.IsShowEvolutionButton = false;
				};
				Action<DialogBase, DeckData> onSelectDeck = delegate(DialogBase dialogDeckList, DeckData deck)
				{
					global::deckSelectEnd.OnSelectDeckWithConfirmAction(dialogDeckList, deck, new Action<DeckData, bool>(this.OnConfirmedDeck), null, null, cardListCustomize, null, null, false);
				};
				// These defaults are always overwritten, because this branch is entered only when
				// one of the two lists is non-null.
				string text = "";
				Format format = Format.Max;
				if (this.HoFDeckList != null)
				{
					text = "RoomBattle_0123";
					format = Format.Hof;
				}
				else if (this.WindFallDeckList != null)
				{
					text = "RoomBattle_0168";
					format = Format.Windfall;
				}
				string deckTitle = Data.SystemText.Get(text);
				this._deckDialog = DeckListDialog.CreateDeckDialogDeckList(deckTitle, this.DisplayDeckListParamData, format, false, onSelectDeck, true, null, null, true, true, null, false, null, null, EnableFirstViewLastUseDeck, false).Dialog;
			}
			else
			{
				this._deckDialog = DeckListDialog.CreateDeckDialogSingleFormat(this.DisplayDeckListParamData, null, false, null, delegate(DialogBase dialog, DeckData deck)
				{
					DialogBase dialog2 = dialog;
					DeckData deck2 = deck;
					Action<DeckData, bool> onConfirmedAction = new Action<DeckData, bool>(this.OnConfirmedDeck);
					ConventionDeckList convenctionDeckList = this.ConventionDeckList;
					bool canUseNonPossessionCard = RoomBase.ConnectController.CanUseNonPossessionCard;
					global::deckSelectEnd.OnSelectDeckWithConfirmAction(dialog2, deck2, onConfirmedAction, convenctionDeckList, null, null, null, null, canUseNonPossessionCard);
				}, null, RoomBase.ConnectController.ConventionInfo, Format.Max, null, false, false, RoomBase.ConnectController.CanUseNonPossessionCard, EnableFirstViewLastUseDeck).Dialog;
			}
			this._deckDialog.OnCloseStart = delegate()
			{
				RoomBase.ConnectController.OwnCtrl.SelectDeckClose();
			};
			RoomBase.ConnectController.OwnCtrl.SelectDeckOpen();
		}

		public DeckData GetDeckData()
		{
			return RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck;
		}

		/// <summary>
		/// The deck must be non-null. The PlayerPrefs values are read back from DataMgr after
		/// SetBattleDeckData and SetSelectTrialDeck. In a convention room, the deck id is also
		/// stored under the convention key, which SetLastUseDeck prefers there.
		/// </summary>
		public void SetDeckData(DeckData deck)
		{
			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
			base.SetBattleDeckData(deck);
			dataMgr.SetSelectTrialDeck(deck.IsDeckAttributeMatch(DeckAttributeType.TrialDeck));
			PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.LAST_BATTLE_IS_DEFDECK, dataMgr.GetSelectDefDeck());
			PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.LAST_BATTLE_IS_TRIALDECK, dataMgr.GetSelectTrialDeck());
			PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_ID, dataMgr.GetSelectDeckId());
			if (this.IsConvention)
			{
				PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.CONVENTION_LAST_SELECT_DECK_ID, dataMgr.GetSelectDeckId());
			}
			RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck = deck;
			RoomBase.ConnectController.OwnCtrl.SelectDeck(deck, deck.IsDefaultDeck());
		}

		/// <summary>
		/// The deck button is disabled while the player is ready.
		/// </summary>
		protected override void OnChangeReady(bool ready)
		{
			base.OnChangeReady(ready);
			this.SetButtonEnable(this._deckButton, !ready);
		}

		/// <summary>
		/// If the opponent recovers into the room not ready, this is handled as a ready cancel, and
		/// whether the first turn can be changed is rechecked.
		/// </summary>
		protected override void AttachPlayerEvent()
		{
			base.AttachPlayerEvent();
			RoomBase.ConnectController.OppoCtrl.Target.EventHolder.OnRoomRecovery = delegate(bool isReady)
			{
				if (!isReady)
				{
					this.OnPlayerEventOpponentReadyCancel();
					this.FirstTurnSelect.RefreshEnableFirstTurnChange();
				}
			};
		}

		/// <summary>
		/// Watchers are skipped. In a convention room, the default flag is forced false and the id
		/// comes from the convention key. For example, in a convention room where the trial flag is
		/// false, the deck comes from GetDeckByDeckId with the convention id. SelectedDeck is
		/// assigned even when the result is null, which clears any earlier pick. SetDeckData runs
		/// only when a deck was found.
		/// </summary>
		protected void SetLastUseDeck(bool isBattleEnd)
		{
			DeckData lastUseDeck = null;
			if (RoomBase.ConnectController.IsWatch)
			{
				return;
			}
			bool isDefaultDeck = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.LAST_BATTLE_IS_DEFDECK);
			bool isTrialDeck = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.LAST_BATTLE_IS_TRIALDECK);
			int lastDeckId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_ID);
			if (RoomBase.ConnectController.IsConvention)
			{
				isDefaultDeck = false;
				lastDeckId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.CONVENTION_LAST_SELECT_DECK_ID);
			}
			if (isTrialDeck)
			{
				lastUseDeck = this.DisplayDeckListParamData.GetDeckListByAttribute(DeckAttributeType.TrialDeck, Format.All).FirstOrDefault((DeckData deckData) => deckData.GetDeckID() == lastDeckId);
			}
			else if (isDefaultDeck)
			{
				lastUseDeck = this.DisplayDeckListParamData.GetDeckListByAttribute(DeckAttributeType.DefaultDeck, Format.All).FirstOrDefault((DeckData deckData) => deckData.GetDeckID() == lastDeckId);
			}
			else
			{
				lastUseDeck = this.GetDeckByDeckId(lastDeckId);
			}
			RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck = lastUseDeck;
			if (lastUseDeck != null)
			{
				this.SetDeckData(lastUseDeck);
			}
		}

		[SerializeField]
		protected GameObject _deckButton;

		[SerializeField]
		private GameObject _playerDisplayPrefab;

		[SerializeField]
		private GameObject _enemyDisplayPrefab;

		[SerializeField]
		private GameObject _conventionEnemyDisplayPrefab;

		[SerializeField]
		private GameObject _watchPlayerDisplayPrefab;

		[SerializeField]
		private GameObject _watchEnemyDisplayPrefab;

		[SerializeField]
		private RoomDeckDisplay _selectDeckDisplay;

		protected RoomSingleDeckPlayerDisplay _roomSingleDeckDisplayPlayer;

		protected RoomSingleDeckPlayerDisplay _roomSingleDeckDisplayEnemy;
	}
}
