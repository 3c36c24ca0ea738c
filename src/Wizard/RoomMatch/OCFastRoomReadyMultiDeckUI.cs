/*
 * Drives the ready-room screen for a multi-deck fast-competition room: it builds player and
 * opponent display panels, derives a single SelectState from both players' flags on each UI
 * refresh, and shows the matching center button. Deck lists flow from the selection dialog or an
 * automatic picker into the own player, are sent through the own controller, and are persisted
 * with RoomDeckListSerialize so they can be restored on return or recovery. Room close and
 * disconnect events, and the alive-check overlays, are forwarded to OCFastCompetitionManager as
 * disconnect, pause and resume timer events. Initialize must run before the setup and update
 * overrides, since they all read the display fields it fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cute;

namespace Wizard.RoomMatch
{
	public class OCFastRoomReadyMultiDeckUI : RoomUIBase
	{
		#region Inspector

		[SerializeField]
		GameObject _roomMultiDeckPlayeryPrefab;

		[SerializeField]
		GameObject _roomMultiDeckEnemyPrefab;

		[SerializeField]
		GameObject _roomMultiDeckWatchOwnerPrefab;

		[SerializeField]
		GameObject _roomMultiDeckWatchGuestPrefab;

		[SerializeField]
		UIButton _deckSetButton;

		[SerializeField]
		GameObject _rematchButton;

		[SerializeField]
		GameObject _conventionFinishBattleExitButton;

		[SerializeField]
		UIPanel _panel;

		#endregion

		#region DeckList

		/// <summary>
		/// Number of decks each side must register, read live from the connect controller so it
		/// follows the room rule.
		/// </summary>
		public int DeckCount { get { return RoomBase.ConnectController.SelectDeckCount; } }

		#endregion

		#region Static Utility Functions

		/// <summary>
		/// Builds a list of deckCount null slots for the multi-deck dialog to fill; a count of zero
		/// or less yields an empty list.
		/// </summary>
		public static List<DeckData> CreateEmptyDeckList(int deckCount)
		{
			List<DeckData> ret = new List<DeckData>();
			for(int i = 0;i < deckCount; ++i)
			{
				ret.Add(null);
			}
			return ret;
		}

		#endregion

		#region Core

		/// <summary>
		/// Creates the deck serializer and both display panels, then wires the buttons. Spectators
		/// get the watch owner/guest prefabs so both sides render as observed players.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			_deckSerialize = new RoomDeckListSerialize(IsDeckOpenRule);

			CommonEventHandler.OCFastInitializeComment();

			if (RoomBase.ConnectController.IsWatch)
			{
				_playerDisplay = NGUITools.AddChild(gameObject, _roomMultiDeckWatchOwnerPrefab).GetComponent<OCFastRoomMultiDeckPlayerDisplay>();
				_enemyDisplay = NGUITools.AddChild(gameObject, _roomMultiDeckWatchGuestPrefab).GetComponent<OCFastRoomMultiDeckPlayerDisplay>();
			}
			else
			{
				_playerDisplay = NGUITools.AddChild(gameObject, _roomMultiDeckPlayeryPrefab).GetComponent<OCFastRoomMultiDeckPlayerDisplay>();
				_enemyDisplay = NGUITools.AddChild(gameObject, _roomMultiDeckEnemyPrefab).GetComponent<OCFastRoomMultiDeckPlayerDisplay>();
			}

			// The base class works through these fields, so they must point at the same panels
			// created above.
			_roomDisplayBasePlayer = _playerDisplay;
			_roomDisplayBaseEnemy = _enemyDisplay;

			if(_conventionFinishBattleExitButton != null) 
			{
				_conventionFinishBattleExitButton.gameObject.SetActive(false);
			}
			UIEventListener.Get(_deckSetButton.gameObject).onClick += OnPushDeckSetButton;
			UIEventListener.Get(_rematchButton.gameObject).onClick += OnPushHistroyResetButton;

			Player own = RoomBase.ConnectController.OwnCtrl.Target;
			Player opp = RoomBase.ConnectController.OppoCtrl.Target;
			_playerDisplay.Initialize(this, own);
			_enemyDisplay.Initialize(this, opp);

			if(RoomBase.ConnectController.IsWatch)
			{
				_playerDisplay.SetReadyLabelEnableForWatch();
			}
		}

		protected override void SetupSoon()
		{
			base.SetupSoon();
			_panel.alpha = 0.0f;
		}

		protected override void SetupSecond()
		{
			
			// The room id is zero-padded to nine digits, so 1234 is shown as "000001234".
			m_labelRoomID.text = OCFastCompetitionManager.GetInstance().OCFastRoomId.ToString("000000000");

			Player own = RoomBase.ConnectController.OwnCtrl.Target;
			Player opp = RoomBase.ConnectController.OppoCtrl.Target;

			// Leaving the room reports a disconnect only for a visitor whose opponent or self
			// disconnect is flagged, or when the controller marks a self disconnect; a normal exit
			// sends nothing.
			own.EventHolder.OnExitRoom += delegate()
			{
				if((RoomBase.ConnectController.PositionModeValue == RoomConnectController.PositionMode.VISITOR && _roomConnectChecker.IsDispOpponentDisconnect)
					|| (RoomBase.ConnectController.PositionModeValue == RoomConnectController.PositionMode.VISITOR && _roomConnectChecker.IsSelfDisconnect)
					|| RoomBase.ConnectController.IsDisconnectSelf)
				{
					OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.JPROOM_DISCONNECT);
				}		
				
			};

			own.EventHolder.OnForceCloseRoom += delegate() 
			{
				OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.JPROOM_DISCONNECT);
			};
				
			opp.EventHolder.OnCloseRoom += delegate () 
			{
				OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.JPROOM_DISCONNECT);
			};

			opp.EventHolder.OnForceCloseRoom += delegate () 
			{
				OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.JPROOM_DISCONNECT);
			};
			
		}

		/// <summary>
		/// Screen phases, ordered roughly from empty room through deck registration, ready, and
		/// battle result.
		/// </summary>
		enum SelectState
		{
			NoGuest,
			DeckSelect,
			DeckSelectAfter,
			WaitReadyPush,
			WaitReadyCommand,
			FinishBattle,
			FinishBattleWaitRematch,
			ReturnTournament,
		}

		/// <summary>
		/// Checks run in priority order: tournament end, missing player, decided winner, opponent
		/// decks received, own decks sent. The first match wins, so a finished battle hides the
		/// ready phase even if decks are present.
		/// </summary>
		SelectState GetState()
		{
			Player own = RoomBase.ConnectController.OwnCtrl.Target;
			Player opp = RoomBase.ConnectController.OppoCtrl.Target;

			if (IsTournament && IsTournamentRoomEnd())
				return SelectState.ReturnTournament;
			if (!own.IsValid || !opp.IsValid)
				return SelectState.NoGuest;
			// Once either side has won, the owner can press rematch while the guest waits. After
			// the owner selects rematch the roles swap: the owner waits and the guest gets the
			// active button.
			if (own.IsMultiDeckWinner(RoomBase.ConnectController) || opp.IsMultiDeckWinner(RoomBase.ConnectController))
			{
				if (own.IsOwnerRematchSelected)
				{
					if(own.IsOwner)
					{
						return SelectState.FinishBattleWaitRematch;
					}
					else
					{
						return SelectState.FinishBattle;
					}
				}
				else
				{
					if(own.IsOwner)
					{
						return SelectState.FinishBattle;
					}
					else
					{
						return SelectState.FinishBattleWaitRematch;
					}
				}
			}
			// A non-null opponent deck list means both sides are past registration, so only the
			// ready step remains.
			if (opp.DeckList != null)
			{
				if (own.IsReadySend)
					return SelectState.WaitReadyCommand;
				else
					return SelectState.WaitReadyPush;
			}
			if (own.IsDeckListSendFinish)
			{
				return SelectState.DeckSelectAfter;
			}
			return SelectState.DeckSelect;
		}

		/// <summary>
		/// Re-evaluates the state on every refresh and pushes it to both panels. The ready button
		/// is offered only in the two ready states and never to a watcher.
		/// </summary>
		protected override void UpdateUIBody()
		{
			base.UpdateUIBody();
			Player own = RoomBase.ConnectController.OwnCtrl.Target;
			Player opp = RoomBase.ConnectController.OppoCtrl.Target;
			bool isWatch = RoomBase.ConnectController.PositionModeValue == RoomConnectController.PositionMode.WATCHER;
			SelectState state = GetState();

			bool isDispReadyButton = state == SelectState.WaitReadyCommand || state == SelectState.WaitReadyPush;

			_playerDisplay.UpdateUI(own, isDispReadyButton && !isWatch);
			// While a friend invite is pending the opponent panel is left untouched, so the invite
			// display is not overwritten.
			if(!opp.IsFriendInviting)
			{
				_enemyDisplay.UpdateUI(opp, false);
				_enemyDisplay.SetReadyLabel(SystemText.Get("RoomBattle_0023"));
			}
			UpdateCenterButton(state);
			UpdateDeckOpenButton(state);
		}

		/// <summary>
		/// Hides every center button, then shows only the one for the current state. Watchers see
		/// none.
		/// </summary>
		void UpdateCenterButton(SelectState state)
		{
			Player own = RoomBase.ConnectController.OwnCtrl.Target;
			HideAllCenterButton();
			if (OwnRole == RoomConnectController.PositionMode.WATCHER)
				return;

			bool isNeedReady = false;
			// isNeedReady is computed before the switch sets _isWaitReadyState. This makes it true
			// only on the first refresh that enters WaitReadyPush, so auto-ready fires once.
			if(!_isWaitReadyState && state == SelectState.WaitReadyPush)
			{
				isNeedReady = true;
			}

			switch (state)
			{
			case SelectState.NoGuest:
				_deckSetButton.gameObject.SetActive(true);
				UIManager.SetObjectToGrey(_deckSetButton.gameObject, true, true);
				break;
			case SelectState.DeckSelect:
				_deckSetButton.gameObject.SetActive(true);
				// The deck-set button is greyed until the own player has chosen a deck list.
				if (own.DeckList != null)
					UIManager.SetObjectToGrey(_deckSetButton.gameObject, false, true);
				else
					UIManager.SetObjectToGrey(_deckSetButton.gameObject, true, true);
				break;
			case SelectState.DeckSelectAfter:
				_deckSetButton.gameObject.SetActive(true);
				UIManager.SetObjectToGrey(_deckSetButton.gameObject, true, true);
				break;
			case SelectState.WaitReadyPush:
				SetReadyButtonGameObjectActive(true);
				_isWaitReadyState = true;
				break;
			case SelectState.WaitReadyCommand:
				SetReadyButtonGameObjectActive(true);
				_isWaitReadyState = true;
				break;
			case SelectState.ReturnTournament:
				ReturnTournamentButton.gameObject.SetActive(true);
				break;
			case SelectState.FinishBattle:
				_rematchButton.SetActive(true);
				UIManager.SetObjectToGrey(_rematchButton, false, true);
				break;
			case SelectState.FinishBattleWaitRematch:
				_rematchButton.SetActive(true);
				UIManager.SetObjectToGrey(_rematchButton, true, true);
				break;
			}

			// In auto mode, the ready button is pressed automatically on first arrival in
			// WaitReadyPush, provided the deck-set button is hidden.
			if (isNeedAuto&&isNeedReady&&!_deckSetButton.gameObject.activeSelf&&state!=SelectState.WaitReadyCommand)
			{
				OnBtnReady(null);
			}
		}

		#endregion

		#region PlayerEvent Handling

		protected override void CloseDialog()
		{
			if(_deckSelect != null)
			{
				_deckSelect.Close();
			}
		}

        /// <summary>
        /// Opens the multi-deck dialog with DeckCount empty slots and keeps a reference so
        /// CloseDialog can dismiss it.
        /// </summary>
        public void OnPushChangeDeckButton()
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			_deckSelect = RoomDeckMultiSelect.Create(DeckCount, CreateEmptyDeckList(DeckCount), this);
			_deckSelect.OnDecide = OnSelectMultiDeck;
			_deckSelect.OnClose = OnSelectMultiDeckFinish;
		}

		void OnSelectMultiDeckFinish()
		{
			_deckSelect = null;
		}

		/// <summary>
		/// Stores the chosen set on the own player without sending it; sending happens in
		/// OnPushDeckSetButton. Also called by the auto picker.
		/// </summary>
		void OnSelectMultiDeck(List<DeckData> deckSet)
		{
			_deckSelect = null;
			RoomBase.ConnectController.OwnCtrl.Target.DeckList = deckSet;
			UpdateUI();
		}

		/// <summary>
		/// Saves both sides' current lists so RestoreDeckList can bring them back after a battle.
		/// </summary>
		void SaveDeckList()
		{
			_deckSerialize.SavePlayerDeck(RoomBase.ConnectController.OwnCtrl.Target.DeckList, null);
			_deckSerialize.SaveEnemyDeckList(RoomBase.ConnectController.OppoCtrl.Target.DeckList);
		}

		/// <summary>
		/// Watchers have no deck of their own, so nothing is restored for them. After restoring,
		/// the deck-select button is disabled because the lists are already fixed.
		/// </summary>
		void RestoreDeckList()
		{
			if(OwnRole == RoomConnectController.PositionMode.WATCHER)
				return;
			RoomBase.ConnectController.OwnCtrl.Target.DeckList = _deckSerialize.LoadPlayerDeck(RoomBase.ConnectController.SelectDeckCount, this);
			RoomBase.ConnectController.OppoCtrl.Target.DeckList = _deckSerialize.LoadEnemyDeckList(RoomBase.ConnectController.SelectDeckCount);
			UpdateUI();
			_playerDisplay.SetDeckButtonOpenDeckSelectUIEnable(false);
		}

		/// <summary>
		/// Persists the opponent player's current deck list, then refreshes so GetState can move to
		/// the ready phase.
		/// </summary>
		void OnDeckReceive(List<DeckData> deckList)
		{
			_deckSerialize.SaveEnemyDeckList(RoomBase.ConnectController.OppoCtrl.Target.DeckList);
			UpdateUI();
		}

		public override void OnInviteCancel()
		{
			_enemyDisplay.OnInviteFriendCancel();
			UpdateUI();
		}

		/// <summary>
		/// Deck editing is allowed only before registration, in NoGuest and DeckSelect. Every later
		/// state locks it.
		/// </summary>
		void UpdateDeckOpenButton(SelectState state)
		{
			switch (state)
			{
			case SelectState.NoGuest:
			case SelectState.DeckSelect:
				_playerDisplay.SetDeckButtonOpenDeckSelectUIEnable(true);
				break;
			case SelectState.DeckSelectAfter:
			case SelectState.WaitReadyPush:
			case SelectState.WaitReadyCommand:
			case SelectState.FinishBattle:
			case SelectState.FinishBattleWaitRematch:
			case SelectState.ReturnTournament:
				_playerDisplay.SetDeckButtonOpenDeckSelectUIEnable(false);
				break;
			}
		}

		void HideAllCenterButton()
		{
			SetReadyButtonGameObjectActive(false);
			_deckSetButton.gameObject.SetActive(false);
			_rematchButton.gameObject.SetActive(false);
			if(ReturnTournamentButton != null)
			{
				ReturnTournamentButton.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Sends the deck list held by the player panel through the own controller, then saves the
		/// own player's list. Non-own controllers skip the send but still refresh and save.
		/// </summary>
		void OnPushDeckSetButton(GameObject obj)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			PlayerControllerForOwn ctrl = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
			if( ctrl != null)
			{
				ctrl.SendSetMultiDeck(_playerDisplay.GetDeckList());
			}
			UpdateUI();
			_deckSerialize.SavePlayerDeck(RoomBase.ConnectController.OwnCtrl.Target.DeckList, null);
		}

		/// <summary>
		/// Returning false blocks the ready action when no deck is picked. Otherwise Ready is sent
		/// only from the callback, after the deck selection call completes.
		/// </summary>
		protected override bool SendReady()
		{
			SaveDeckList();
			DeckData selectedDeck = _playerDisplay.GetSelectedDeck();
			if(selectedDeck == null)
				return false;	//「次へ」押下は出来ない。
			SetBattleDeckData(selectedDeck);
			(RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn).SelectDeckForMutliDeck(selectedDeck, selectedDeck.IsDefaultDeck(), SendDeckReadyFinish);
			return true;
		}

		void SendDeckReadyFinish()
		{
			RoomBase.ConnectController.OwnCtrl.Ready();
		}

		/// <summary>
		/// Requests a rematch through the own controller; the refresh then moves the rematch button
		/// into its waiting or active state.
		/// </summary>
		void OnPushHistroyResetButton(GameObject obj)
		{
			LocalLog.AccumulateLastTraceLog("6757080OnPushHistroyResetButton");
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			RoomConnectController.PositionMode positionMode = RoomBase.ConnectController.PositionModeValue;
			PlayerControllerForOwn ctrl = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
			if( ctrl != null)
			{
				ctrl.SendMultiDeckRematch();
			}
			UpdateUI();
		}


		#endregion

		#region Setup & Recovery

        /// <summary>
        /// On return from battle, the saved lists are restored and the previous battle deck is
        /// cleared, so a new pick is required before ready.
        /// </summary>
        protected override IEnumerator SetupOnlyReturnRoom(bool isBattleEnd)
		{
			RestoreDeckList();
			RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck = null;
			UpdateUI();
			yield return base.SetupOnlyReturnRoom(isBattleEnd);
		}


		/// <summary>
		/// The panel stays at alpha 0 from SetupSoon until this point, so half-built UI is not
		/// visible.
		/// </summary>
		protected override IEnumerator SetupFinish(bool isBattleEnd)
		{
			UpdateUI();
			_panel.alpha = 1.0f;
			yield return null;
		}

		/// <summary>
		/// Rebuilds player state from the recovery task after the base recovery. If no task exists,
		/// nothing is changed.
		/// </summary>
		protected override IEnumerator RecoveryRoom()
		{
			yield return base.RecoveryRoom();
			if(RecoveryTask == null)
				yield break;
			Player own = RoomBase.ConnectController.OwnCtrl.Target;
			Player opp = RoomBase.ConnectController.OppoCtrl.Target;
			own.DeckList = RecoveryTask.SelfDeckList;
			opp.DeckList = RecoveryTask.OpponentDeckList;
			if(RecoveryTask.OpponentDeckList != null)
			{
				_deckSerialize.SaveEnemyDeckList(RecoveryTask.OpponentDeckList);
			}
			// A restored own list counts as already sent, which puts GetState in DeckSelectAfter
			// or a later state.
			own.IsDeckListSendFinish = own.DeckList != null;
			own.IsOwnerRematchSelected = RecoveryTask.IsOwnerSelectRematch;
			UpdateUI();
		}

		#endregion

		#region PlayerEvent Attach


		/// <summary>
		/// Handlers are assigned with '=', so each one replaces any earlier handler on that event.
		/// The rematch-decide and watch events are hooked only for spectators.
		/// </summary>
		protected override void AttachPlayerEvent()
		{
			if(RoomBase.ConnectController.IsWatch)
			{
				Player own = RoomBase.ConnectController.OwnCtrl.Target;
                own.EventHolder.OnMultiDeckRematchDecide = delegate ()
				{
					_playerDisplay.SetReadyLabelEnableForWatch();
					UpdateUI();
				};
                own.EventHolder.OnMultiDeckWatch = delegate (List<DeckData> ownerdeck, List<DeckData> guestDeck)
				{
					UpdateUI();
				};

			}
            Player opp = RoomBase.ConnectController.OppoCtrl.Target;
            opp.EventHolder.OnMultiDeckRematch = delegate ()
			{
				if (!RoomBase.ConnectController.IsWatch)
					UpdateUI();
			};
            opp.EventHolder.OnMultiDeck = delegate (List<DeckData> deckList)
			{
				OnDeckReceive(deckList);
			};

		}

        /// <summary>
        /// The competition timer resumes only when an opponent is present and valid.
        /// </summary>
        protected override void OnChangeExistOpponent(bool exist, bool beforeValue)
        {
            base.OnChangeExistOpponent(exist, beforeValue);
            UpdateUI();

            if (exist && RoomBase.ConnectController != null && RoomBase.ConnectController.OppoCtrl != null
                && RoomBase.ConnectController.OppoCtrl.Target != null && RoomBase.ConnectController.OppoCtrl.Target.IsValid)
            {
                OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.RESUME_TIME_COUNT);
            }
        }

		protected override void OnPlayerEventOpponentSelectDeckOpen()
		{
			
		}


		/// <summary>
		/// Chooses the confirm text for leaving a gathering room. Text is returned only while in
		/// the ready phase or after a tournament room ends; null otherwise.
		/// </summary>
		protected override string GetAlternativeChangeSceneDialogText()
		{
			if (RoomBase.IsConnectControllerActive() && IsGathering && _isWaitReadyState)
			{
				if (IsTournament)
					return SystemText.Get("Gathering_Room_0002");
				switch (RoomBase.ConnectController.PositionModeValue)
				{
				case RoomConnectController.PositionMode.OWNER:
					return SystemText.Get("Gathering_Room_0001");
				case RoomConnectController.PositionMode.VISITOR:
					return SystemText.Get("Gathering_Room_0002");
				}
				return null;
			}
			if (IsTournamentRoomEnd())
			{
				return SystemText.Get("Gathering_Room_0004");
			}
			return null;
		}

		public void ExitRoomNt()
		{
			ExitOrRelease(null, UIManager.ViewScene.MyPage, null, null);
		}

		/// <summary>
		/// Sets the flag that UpdateCenterButton checks, then starts the automatic deck pick and
		/// submission.
		/// </summary>
		public void StartAutoReadyDeckSelect()
		{
			this.isNeedAuto = true;
			StartCoroutine(AutoReadyDeckSelect());
		}

		/// <summary>
		/// Runs only when the own list is missing or shorter than DeckCount. It closes any open
		/// dialog, fetches deck info for the room's format, then collects decks. The result code of
		/// the fetch is not inspected here.
		/// </summary>
		IEnumerator AutoReadyDeckSelect()
		{
			if (RoomBase.ConnectController.OwnCtrl.Target.DeckList == null || RoomBase.ConnectController.OwnCtrl.Target.DeckList.Count < DeckCount)
			{
				CloseDialog();


				DeckInfoTask deckTask = new DeckInfoTask();
				deckTask.SetParameter(OCFastCompetitionManager.GetInstance().OCFastRoomDeckFormat);
				yield return UIManager
							.GetInstance()
							.StartCoroutine(Cute.Toolbox.NetworkManager.Connect(deckTask, delegate(NetworkTask.ResultCode result) {},
								null, null, true, false, true, true));

				var dataMgr = GameMgr.GetIns().GetDataMgr();
				var selectDeckObject = new List<DeckData>();
				int selectedDeckCount = 0;
				Dictionary<int,bool> clsDict = new Dictionary<int, bool>();
				//セレクトデッキを探す
				var deckDatas = DisplayDeckListParamData.GetDeckListByFormat(OCFastCompetitionManager.GetInstance().OCFastRoomDeckFormat);
				if (deckDatas != null)
				{
					for (int i = 0; i < deckDatas.Count; i++)
					{
						// Takes usable, complete, non-empty decks with at most one per class, up
						// to DeckCount. Example with DeckCount 3 and decks of classes 1, 1, 2: it
						// picks the first class-1 deck and the class-2 deck.
						if (deckDatas[i].IsUsable(false) && deckDatas[i].GetDeckIsComplete() && !deckDatas[i].IsNoCard()&&! clsDict.ContainsKey(deckDatas[i].GetDeckClassID())) {
							clsDict.Add(deckDatas[i].GetDeckClassID(),true);
							selectDeckObject.Add(deckDatas[i]);
							selectedDeckCount++;
						}
						if (selectedDeckCount >= DeckCount) {
							break;
						}

					}
				}
				//足りなかったらデフォルトデッキを探す
				if (selectedDeckCount < DeckCount)
				{
					// Fills the remaining slots from default decks of unused classes. In the
					// example, the first default deck whose class is not 1 or 2 becomes the third.
					// If too few classes exist, the list stays shorter.
					var defaultDeckData = DisplayDeckListParamData.GetDeckListByAttribute(DeckAttributeType.DefaultDeck, Format.All);
					for (int i = 0; i < defaultDeckData.Count; i++)
					{
						if(!clsDict.ContainsKey(defaultDeckData[i].GetDeckClassID())){
							clsDict.Add(defaultDeckData[i].GetDeckClassID(),true);
							selectDeckObject.Add(defaultDeckData[i]);
							selectedDeckCount++;
						}
						if (selectedDeckCount >= DeckCount) {
							break;
						}
					}
				}

				OnSelectMultiDeck(selectDeckObject);

			}
			// The one-second wait gives the refresh time to settle. The deck-set button being
			// active means decks still need sending; otherwise ready is pressed if it is not
			// pressed yet.
			yield return new WaitForSeconds(1.0f);
			if(_deckSetButton.gameObject.activeSelf)
			{
				OnPushDeckSetButton(null);
			}else if(!IsReady)
			{
				OnBtnReady(null);
			}
		}

		/// <summary>
		/// Reports the disconnect to the competition manager before the base exit tears the room
		/// down.
		/// </summary>
		public override void DisconnectForceExitRoom()
		{
			if(RoomBase.ConnectController != null)
			{
				OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.JPROOM_DISCONNECT);
			}
			base.DisconnectForceExitRoom();
		}

		/// <summary>
		/// Seconds left on the opponent reconnect countdown; 0 stops the per-frame update.
		/// </summary>
		float timeLeftCount = 0;
		public void setLeftTime(int leftTime)
		{
			timeLeftCount = (float)leftTime;
			updateLeftTime();
		}

		float timePastTotal = 0;
		/// <summary>
		/// Adds up frame time and applies it to the countdown about once per second. Example:
		/// starting at 30 with frames summing 1.02s gives 28.98.
		/// </summary>
		protected override void OnMonoUpdateNt()
		{
			if(timeLeftCount > 0.0f)
			{
				timePastTotal += Time.deltaTime;

				if(timePastTotal >= 1.0f)
				{
					updateLeftTime();
					timePastTotal = 0;
				}
			}
		}

		/// <summary>
		/// Subtracts the time gathered since the last tick and clamps at zero. The caller resets
		/// the accumulator after this call.
		/// </summary>
		private void updateLeftTime()
		{
			timeLeftCount = timeLeftCount - timePastTotal;
			if(timeLeftCount < 0)
				timeLeftCount = 0;
			if(_enemyDisplay.AliveLableNt != null)
				_enemyDisplay.AliveLableNt.text = SystemText.Get("Nt_Offline_261");
		}

		/// <summary>
		/// True when either panel is showing its alive-check overlay.
		/// </summary>
		public bool getIsShowingAliveCheckNt()
		{
			bool result = false;
			if(_playerDisplay != null && _playerDisplay.GetAliveVisible())
				result = true;
			else if(_enemyDisplay != null && _enemyDisplay.GetAliveVisible())
				result = true;
			return result;
		}

		/// <summary>
		/// The own overlay takes precedence, so showing it hides the opponent's. The timer changes
		/// only when visibility actually flips: showing pauses it, and hiding resumes it only if no
		/// opponent overlay remains.
		/// </summary>
		public override void SetPlayerAliveCheckDisp(bool disp)
		{
			bool playerPastShowing = _playerDisplay.GetAliveVisible();

			_playerDisplay.SetAliveCheckDisp(disp);
			if(disp)
			{
				if(_playerDisplay.AliveLableNt != null)
					_playerDisplay.AliveLableNt.text = SystemText.Get("RoomBattle_0050");
				
				_enemyDisplay.SetAliveCheckDisp(false);
			}

			if (playerPastShowing != disp)
			{
				if(!disp)
				{
					// When the own overlay closes, the opponent overlay is shown again if the opponent is still disconnected.
					_enemyDisplay.SetAliveCheckDisp(OCFastCompetitionManager.GetInstance().isOpponentOnDisconnect);
				}

				// The pending opponent-disconnect flag is consumed here, after it has been used to
				// re-show the opponent overlay.
				if(!disp && OCFastCompetitionManager.GetInstance().isOpponentOnDisconnect)
				{
					OCFastCompetitionManager.GetInstance().isOpponentOnDisconnect = false;
				}

				if(disp)
				{
					OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.PAUSE_TIME_COUNT);
				}
				else if(!_enemyDisplay.GetAliveVisible())
				{
					OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.RESUME_TIME_COUNT);
				}
			}
		}

		/// <summary>
		/// Displays or hides the opponent overlay, but keeps it hidden while the own overlay is up.
		/// On a real visibility change, showing pauses the timer and starts the reconnect countdown
		/// with the opponent's remaining time. Hiding resets the countdown to 0. The timer resumes
		/// only if the opponent is still valid; if not, it pauses.
		/// </summary>
		public override void SetOpponentAliveCheckDisp(bool disp)
		{
			bool enemyPastShowing = _enemyDisplay.GetAliveVisible();

			_enemyDisplay.SetAliveCheckDisp(disp);
			if(disp && _playerDisplay.GetAliveVisible()){
				_enemyDisplay.SetAliveCheckDisp(false);
			}

			if(enemyPastShowing != disp)
			{
				if(disp)
				{
					OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.PAUSE_TIME_COUNT);
					if(_enemyDisplay.AliveLableNt != null)
						_enemyDisplay.AliveLableNt.text = SystemText.Get("RoomBattle_0050");
				} else if(!_playerDisplay.GetAliveVisible())
				{
					if(RoomBase.ConnectController != null && RoomBase.ConnectController.OppoCtrl != null 
						&& RoomBase.ConnectController.OppoCtrl.Target != null && RoomBase.ConnectController.OppoCtrl.Target.IsValid)
					{
						OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.RESUME_TIME_COUNT);
					}
					else if(RoomBase.ConnectController != null && RoomBase.ConnectController.OppoCtrl != null 
						&& RoomBase.ConnectController.OppoCtrl.Target != null && !RoomBase.ConnectController.OppoCtrl.Target.IsValid)
					{
						OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.PAUSE_TIME_COUNT);
					}
				}

				if(disp)
				{
					setLeftTime(OCFastCompetitionManager.GetInstance().GetCompetitorLeftConnectTime(RoomBase.ConnectController.OppoCtrl.Target.ViewerId));
				}
				else
				{
					setLeftTime(0);
				}
			}
		}
		#endregion
		#region Fields

		/// <summary>
		/// Per-screen state set up in Initialize. _isWaitReadyState is set true in
		/// UpdateCenterButton and read by the leave-dialog text and the auto-ready check.
		/// </summary>
		RoomDeckListSerialize _deckSerialize;
		RoomDeckMultiSelect _deckSelect;
		bool _isWaitReadyState;
		OCFastRoomMultiDeckPlayerDisplay _playerDisplay;
		OCFastRoomMultiDeckPlayerDisplay _enemyDisplay;
		#endregion

	}

}
