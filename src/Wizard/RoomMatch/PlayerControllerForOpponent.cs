/*
 * Handles the room-match network messages that concern the opposing player and turns each received
 * dictionary into calls on the base PlayerController, on the own-side PlayerControllerForOwn and
 * on the RoomConnectController. Receiving happens in two phases. OnConnectSuccess subscribes
 * OnReceiveFast, which only acts on result-coded room create and entry replies to settle
 * ConnectRoomResultType. When the room raises OnConnectDone, OnReceived takes its place.
 * OnReceived drops everything until StartReceive clears _isNotPlayReceive, and
 * OnRoomInitializeStart sets that flag again. A "playSeq" value on a message lets SetSkipSeqNumber
 * suppress re-delivered messages of the kinds in SEQ_SKIP_LIST.
 */
using Cute;
using System;
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.Recovery;
using Wizard.RoomMatch;

namespace Wizard.RoomMatch
{
	public class PlayerControllerForOpponent : PlayerController
	{
		/// <summary>
		/// Holds what OnReceived has seen of the own player's echoed messages (isSelf) during deck
		/// creation: the last echoed scene, and how many own SelectCardSet echoes arrived.
		/// </summary>
		public class RecoveryReSendCheckData
		{
			public enum RECEIVE_SCENE
			{
				/// <summary>
				/// First member, so it is the value ReceiveScene starts with before any echo
				/// arrives.
				/// </summary>
				NOT_RECEIVE,
				RECEIVE_BEGIN_CREATE_DECK,
				RECEIVE_SELECT_CLASS
			}

			/// <summary>
			/// Set by OnReceived on a self BeginCreateDeck or self SelectClass message, and never
			/// reset inside this class.
			/// </summary>
			public PlayerControllerForOpponent.RecoveryReSendCheckData.RECEIVE_SCENE ReceiveScene;

			/// <summary>
			/// Incremented once per self SelectCardSet message.
			/// </summary>
			public int ReceiveSelectCardNum;
		}

		/// <summary>
		/// Starts true, so OnReceived ignores all traffic until StartReceive is called.
		/// </summary>
		private bool _isNotPlayReceive = true;

		/// <summary>
		/// Only messages whose URI is in this list can be dropped by CheckSeqSkip. Messages with
		/// any other URI always pass the sequence check.
		/// </summary>
		private static readonly PlayerController.ROOM_URI[] SEQ_SKIP_LIST = new PlayerController.ROOM_URI[]
		{
			PlayerController.ROOM_URI.RoomEntry,
			PlayerController.ROOM_URI.GatheringEntry,
			PlayerController.ROOM_URI.Kick,
			PlayerController.ROOM_URI.Leave,
			PlayerController.ROOM_URI.Rematch,
			PlayerController.ROOM_URI.DeckEntry,
			PlayerController.ROOM_URI.DeckBan,
			PlayerController.ROOM_URI.SetupComplete,
			PlayerController.ROOM_URI.RoomReady
		};

		/// <summary>
		/// Highest playSeq to drop for listed URIs, and it applies only while _enableSkipSeq is
		/// true.
		/// </summary>
		private int _skipSeqNo;

		private bool _enableSkipSeq;

		public PlayerControllerForOpponent.RecoveryReSendCheckData RecoveryReSendCheckDataInstance { get; private set; } = new PlayerControllerForOpponent.RecoveryReSendCheckData();

		/// <summary>
		/// Updated by CheckSeqSkip from any message carrying "playSeq", including messages whose
		/// URI is not in SEQ_SKIP_LIST.
		/// </summary>
		public int LastReceiveSeqNo { get; private set; }

		private RealTimeNetworkBattleAgent _networkAgent;

		/// <summary>
		/// True after a RecoveryRoom message lacks this player's viewer id while the room still
		/// reports an opponent. It becomes false again once the id is present.
		/// </summary>
		public bool IsRecoveryOpponentStatusOffLineForExitRoom { get; private set; }

		public PlayerControllerForOpponent(Player target, RoomConnectController room) : base(target, room)
		{
			// Swaps the fast connect-phase handler for OnReceived. The handler uses _networkAgent,
			// so OnConnectSuccess must already have run. Removing OnReceived before adding it
			// keeps a single subscription if OnConnectDone fires more than once.
			room.OnConnectDone += delegate ()
			{
				// Removing a handler that is not subscribed is a no-op in C#, so clearing
				// OnReceiveFast from both agent references cannot fail.
				room.NetworkAgent.OnReceivedEvent -= new Action<Dictionary<string, object>>(this.OnReceiveFast);
				this._networkAgent.SetCurrentMatchingStatus(RealTimeNetworkAgent.MatchingStatus.Room);
				this._networkAgent.OnReceivedEvent -= new Action<Dictionary<string, object>>(this.OnReceived);
				this._networkAgent.OnReceivedEvent += new Action<Dictionary<string, object>>(this.OnReceived);
				this._networkAgent.OnReceivedEvent -= new Action<Dictionary<string, object>>(this.OnReceiveFast);
			};
		}

		/// <summary>
		/// Re-arms the receive gate so that OnReceived drops messages again until StartReceive.
		/// </summary>
		public void OnRoomInitializeStart()
		{
			this._isNotPlayReceive = true;
		}

		/// <summary>
		/// Expects a RealTimeNetworkBattleAgent, because the result of the cast is used directly.
		/// The remove-then-add pair keeps exactly one OnReceiveFast subscription across repeated
		/// calls.
		/// </summary>
		public void OnConnectSuccess(RealTimeNetworkAgent network)
		{
			this._networkAgent = (network as RealTimeNetworkBattleAgent);
			this._networkAgent.OnReceivedEvent -= new Action<Dictionary<string, object>>(this.OnReceiveFast);
			this._networkAgent.OnReceivedEvent += new Action<Dictionary<string, object>>(this.OnReceiveFast);
		}

		/// <summary>
		/// Connect-phase handler. Retry requests are re-emitted first, even when recovery has
		/// failed. Win count and turn select are parsed from every other message. Only messages
		/// carrying a result code can settle the connect result. After a qualifying reply is
		/// handled, the handler unsubscribes itself, so later replies are ignored.
		/// </summary>
		private void OnReceiveFast(Dictionary<string, object> received)
		{
			string uri = received["uri"].ToString();
			if (received.ContainsKey("retry"))
			{
				PlayerControllerForOwn playerControllerForOwn = this._roomConnectController.OwnCtrl as PlayerControllerForOwn;
				UIManager.GetInstance().StartCoroutine(playerControllerForOwn.EmitRetry(uri));
				return;
			}
			if (RecoveryManagerBase.failedRecoveryFlag)
			{
				return;
			}
			this.ParseWinCount(received);
			this.ParseTurnSelect(received);
			if (!received.Keys.Contains(NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.resultCode]))
			{
				return;
			}
			PlayerController.ROOM_URI room_URI = (PlayerController.ROOM_URI)Enum.Parse(typeof(PlayerController.ROOM_URI), received["uri"].ToString());
			PlayerControllerForOwn ownController = this._roomConnectController.OwnCtrl as PlayerControllerForOwn;
			NetworkBattleDefine.ReceiveNodeResultCode receiveNodeResultCode = (NetworkBattleDefine.ReceiveNodeResultCode)Enum.Parse(typeof(NetworkBattleDefine.ReceiveNodeResultCode), received[NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.resultCode]].ToString());
			// True only for a gathering auto-join entry into a tournament. It routes
			// GatheringEntry to the entry branch below instead of the create branch.
			bool flag = false;
			if (ownController.GatheringAutoJoinTaskInfo != null)
			{
				flag = (ownController.GatheringAutoJoinTaskInfo.IsEntryRoom && ownController.GatheringAutoJoinTaskInfo.GatheringInfo.Rule.Type == GatheringRule.eType.TOURNAMENT);
			}
			// Owner-side create path: RoomCreate, or GatheringEntry outside a tournament. A guest
			// falls through and this reply is ignored here.
			if (room_URI == PlayerController.ROOM_URI.RoomCreate || (room_URI == PlayerController.ROOM_URI.GatheringEntry && !flag))
			{
				if (ownController.Target.IsOwner)
				{
					if (receiveNodeResultCode == NetworkBattleDefine.ReceiveNodeResultCode.Success)
					{
						this._roomConnectController.ConnectRoomResultType = RoomConnectController.ConnectRoomResult.SUCCESS;
						base.CreateRoomBattleServer(this._roomConnectController);
					}
					else
					{
						this._roomConnectController.ConnectRoomResultType = RoomConnectController.ConnectRoomResult.CONNECT_ERROR;
					}
					this._networkAgent.OnReceivedEvent -= new Action<Dictionary<string, object>>(this.OnReceiveFast);
				}
			}
			// Entry path. A tournament GatheringEntry is accepted even for the owner. For example,
			// an owner with flag true and result Success skips the create branch and reaches
			// EnterRoomBattleServer here.
			if (room_URI == PlayerController.ROOM_URI.RoomEntry || (room_URI == PlayerController.ROOM_URI.GatheringEntry && flag))
			{
				if (!ownController.Target.IsOwner || flag)
				{
					if (receiveNodeResultCode == NetworkBattleDefine.ReceiveNodeResultCode.Success)
					{
						this._roomConnectController.ConnectRoomResultType = RoomConnectController.ConnectRoomResult.SUCCESS;
						base.EnterRoomBattleServer();
					}
					else if (receiveNodeResultCode == NetworkBattleDefine.ReceiveNodeResultCode.FoundRemovedUserErrorOppo)
					{
						this.ForceCloseWithDialogByRoomEntryError();
						this._roomConnectController.ConnectRoomResultType = RoomConnectController.ConnectRoomResult.ERROR;
					}
					else
					{
						this._roomConnectController.ConnectRoomResultType = RoomConnectController.ConnectRoomResult.CONNECT_ERROR;
					}
					this._networkAgent.OnReceivedEvent -= new Action<Dictionary<string, object>>(this.OnReceiveFast);
				}
			}
		}

		/// <summary>
		/// Calls the force-close room API. Its callback shows an OK-only close dialog, refreshes
		/// the player's gathering info when the room is a gathering, and then tears down the
		/// real-time network.
		/// </summary>
		private void ForceCloseWithDialogByRoomEntryError()
		{
			OpenRoomBattleForceCloseRoomTask openRoomBattleForceCloseRoomTask = new OpenRoomBattleForceCloseRoomTask(this._roomConnectController);
			base.ConnectAPI(openRoomBattleForceCloseRoomTask, delegate
			{
				DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
				dialog.SetTitleLabel(Data.SystemText.Get("Common_0021"));
				dialog.SetText(Data.SystemText.Get("RoomBattle_0026"), false);
				dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
				dialog.SetSize(DialogBase.Size.S);
				dialog.SetFadeButtonEnabled(false);
				if (this._roomConnectController.IsGathering)
				{
					base.ConnectAPI(new GatheringGetSelfInfoTask(true), null);
				}
				this._roomConnectController.DestroyRealTimeNetwork();
			});
		}

		/// <summary>
		/// Applies a recovery snapshot. userState is keyed by the viewer id as a string, and a
		/// value of 201 is what the code treats as ready. Ready or CancelReady is called only when
		/// the snapshot differs from the current IsReady, so a repeated snapshot does not toggle it
		/// again. OnRoomRecovery is raised with the snapshot's ready state in every case where the
		/// id is found.
		/// </summary>
		private void ReceiveRecoveryRoom(Dictionary<string, object> received)
		{
			Dictionary<string, object> userState = received["userState"] as Dictionary<string, object>;
			if (!userState.ContainsKey(base.Target.ViewerId.ToString()))
			{
				if (RoomBase.GetInstance() != null && this._roomConnectController.OppoCtrl != null && RoomBase.GetInstance().IsExistOppo)
				{
					this.IsRecoveryOpponentStatusOffLineForExitRoom = true;
				}
				return;
			}
			this.IsRecoveryOpponentStatusOffLineForExitRoom = false;
			bool isReady = ConvertValue.ToInt(userState[base.Target.ViewerId.ToString()]) == 201;
			if (received.ContainsKey("isMultiInitialize"))
			{
				base.Target.NeedRoomRecoverHistoryClear = ConvertValue.ToBool(received["isMultiInitialize"]);
			}
			if (isReady != base.Target.IsReady)
			{
				if (base.Target.IsReady)
				{
					base.CancelReady();
				}
				else
				{
					base.Ready();
				}
			}
			if (base.Target.EventHolder.OnRoomRecovery != null)
			{
				base.Target.EventHolder.OnRoomRecovery(isReady);
			}
		}

		/// <summary>
		/// Example: after SetSkipSeqNumber(10), a Kick with playSeq 10 is dropped, a Kick with
		/// playSeq 11 is processed, and a ChatStamp with playSeq 5 is processed because ChatStamp
		/// is not in SEQ_SKIP_LIST.
		/// </summary>
		public void SetSkipSeqNumber(int seq)
		{
			this._skipSeqNo = seq;
			this._enableSkipSeq = true;
		}

		public void DisableSkipSeqNumber()
		{
			this._enableSkipSeq = false;
		}

		/// <summary>
		/// Returns true only when the message has a playSeq, its URI is listed, skipping is enabled
		/// and playSeq is at or below _skipSeqNo. A message without playSeq returns false and
		/// leaves LastReceiveSeqNo unchanged.
		/// </summary>
		private bool CheckSeqSkip(Dictionary<string, object> received)
		{
			if (received.ContainsKey("playSeq"))
			{
				this.LastReceiveSeqNo = ConvertValue.ToInt(received["playSeq"]);
			}
			else
			{
				return false;
			}
			PlayerController.ROOM_URI room_URI = (PlayerController.ROOM_URI)Enum.Parse(typeof(PlayerController.ROOM_URI), received["uri"].ToString());
			for (int i = 0; i < PlayerControllerForOpponent.SEQ_SKIP_LIST.Length; i++)
			{
				if (room_URI == PlayerControllerForOpponent.SEQ_SKIP_LIST[i])
				{
					if (this._enableSkipSeq && this.LastReceiveSeqNo <= this._skipSeqNo)
					{
						return true;
					}
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Builds one DeckData per entry in list order and numbers the decks 1-based by position.
		/// Each entry must carry sleeveId, classId and charaId. cardIdList is optional, and a deck
		/// without it gets no card list set here.
		/// </summary>
		public static List<DeckData> ParseDeckList(List<object> param, RoomConnectController controller)
		{
			List<DeckData> deckList = new List<DeckData>();
			for (int i = 0; i < param.Count; i++)
			{
				Dictionary<string, object> deckEntry = param[i] as Dictionary<string, object>;
				DeckData deckData = new DeckData(controller.BattleParameterInstance.DeckFormat, DeckAttributeType.Invalid);
				deckData.SetDeckSleeveID(ConvertValue.ToLong(deckEntry["sleeveId"]));
				deckData.SetDeckClassID(ConvertValue.ToInt(deckEntry["classId"]));
				deckData.SetSkinId(ConvertValue.ToInt(deckEntry["charaId"]));
				deckData.SetDeckID(i + 1);
				if (deckEntry.ContainsKey("cardIdList"))
				{
					List<object> cardIds = deckEntry["cardIdList"] as List<object>;
					List<int> cardIdList = new List<int>();
					foreach (object cardId in cardIds)
					{
						cardIdList.Add(ConvertValue.ToInt(cardId));
					}
					deckData.SetCardIdList(cardIdList, false);
				}
				deckList.Add(deckData);
			}
			return deckList;
		}

		/// <summary>
		/// Order matters: the own player is told the enemy left before the opponent player object
		/// is reinitialized, and the format handler is notified last.
		/// </summary>
		private void OnExitGuest()
		{
			this._roomConnectController.OwnCtrl.Target.OnLeaveEnemy();
			this._roomConnectController.InitializeOpponentPlayer();
			this._roomConnectController.FormatEventHandler.OnLeaveOpponent();
		}

		/// <summary>
		/// Room-phase dispatcher. A message is dropped, in order, when receiving is gated off, when
		/// the room is ready (except ChatStamp), when the Battle scene is showing, or when the room
		/// asks to stop node receive. Later checks drop unknown URIs, sequence-skipped messages
		/// and, during a timeout release, everything except Leave (tournament) or Release
		/// (otherwise).
		/// </summary>
		private void OnReceived(Dictionary<string, object> received)
		{
			if (this._isNotPlayReceive)
			{
				return;
			}
			string uri = received["uri"].ToString();
			if (RoomBase.GetInstance() != null && RoomBase.GetInstance().IsInitializeDone && RoomBase.GetInstance().IsRoomReadyComplete && uri != RoomParamKey.UriNames[PlayerController.ROOM_URI.ChatStamp])
			{
				LocalLog.AccumulateLastTraceLog("PlayerControllerForOpponent OnReceived IsRoomReadyComplete");
				return;
			}
			if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Battle)
			{
				return;
			}
			if (RoomBase.GetInstance() != null && RoomBase.GetInstance().IsNeedStopNodeReceive())
			{
				LocalLog.AccumulateLastTraceLog("PlayerControllerForOpponent OnReceived IsDialogLoading");
				return;
			}
			// Runs before the URI and skip checks, so the agent's receive sequence advances even
			// for messages that are then dropped.
			this._networkAgent.UpdateReciveSeqNumber(received);
			if (!Enum.IsDefined(typeof(PlayerController.ROOM_URI), uri) || this.CheckSeqSkip(received))
			{
				return;
			}
			PlayerController.ROOM_URI room_URI = (PlayerController.ROOM_URI)Enum.Parse(typeof(PlayerController.ROOM_URI), uri);
			if (RoomBase.GetInstance() != null && RoomBase.GetInstance().IsTimeoutRelease)
			{
				if (RoomBase.GetInstance().IsTournament)
				{
					if (room_URI != PlayerController.ROOM_URI.Leave)
					{
						return;
					}
				}
				else if (room_URI != PlayerController.ROOM_URI.Release)
				{
					return;
				}
			}
			PlayerControllerForOwn playerControllerForOwn = this._roomConnectController.OwnCtrl as PlayerControllerForOwn;
			// Retry requests are re-emitted by the own controller and are not dispatched any
			// further.
			if (received.ContainsKey("retry"))
			{
				UIManager.GetInstance().StartCoroutine(playerControllerForOwn.EmitRetry(uri));
				return;
			}
			// Stays None when the message has no result code, so branches that require Success
			// treat such messages as failures.
			NetworkBattleDefine.ReceiveNodeResultCode receiveNodeResultCode = NetworkBattleDefine.ReceiveNodeResultCode.None;
			if (received.Keys.Contains(NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.resultCode]))
			{
				receiveNodeResultCode = (NetworkBattleDefine.ReceiveNodeResultCode)Enum.Parse(typeof(NetworkBattleDefine.ReceiveNodeResultCode), received[NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.resultCode]].ToString());
			}
			bool isSelf = false;
			if (received.Keys.Contains(NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.isSelf]))
			{
				isSelf = (ConvertValue.ToInt(received[NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.isSelf]]) == 1);
			}
			// Any exception raised while dispatching is caught and discarded, so a malformed
			// message ends only its own handling.
			try
			{
				this.ParseWinCount(received);
				this.ParseTurnSelect(received);
				switch (room_URI)
				{
				case PlayerController.ROOM_URI.RecoveryRoom:
					this.ReceiveRecoveryRoom(received);
					return;
				case PlayerController.ROOM_URI.RoomEntry:
				case PlayerController.ROOM_URI.GatheringEntry:
					// The timeout callback is re-enabled even for entry messages without a
					// userName, which are otherwise ignored.
					this._roomConnectController.NetworkAgent.SetEnableTimeOutCallBack(true);
					if (!received.ContainsKey("userName"))
					{
						return;
					}
					// The opponent is rebuilt from scratch, with DeckCreateNumber reset to zero,
					// before the entry data is applied.
					this._roomConnectController.InitializeOpponentPlayer();
					base.Target.DeckCreateNumber = 0;
					base.Target.OnEnter(received);
					if (received.ContainsKey("battleNum"))
					{
						this._roomConnectController.TotalBattleNum = ConvertValue.ToInt(received["battleNum"]);
						int ownerWin = ConvertValue.ToInt(received["ownerWin"]);
						int guestWin = ConvertValue.ToInt(received["guestWin"]);
						// Both controllers receive the same owner and guest win counts, so the two
						// sides agree on the score.
						this._roomConnectController.OwnCtrl.ReceiveWinCount(ownerWin, guestWin);
						this._roomConnectController.OppoCtrl.ReceiveWinCount(ownerWin, guestWin);
					}
					this.ParseWinCount(received);
					this._roomConnectController.FormatEventHandler.OnEnterOpponent();
					base.EnterRoomServer("");
					return;
				case PlayerController.ROOM_URI.DeckSelect:
					if (!isSelf)
					{
						base.SelectDeckOpen();
						return;
					}
					return;
				case PlayerController.ROOM_URI.BeginCreateDeck:
					if (!isSelf)
					{
						// In Backdraft two-pick, the opponent's previously selected deck is
						// cleared before deck selection reopens.
						if (this._roomConnectController.BattleParameterInstance.IsTwoPick && this._roomConnectController.BattleParameterInstance.TwoPickFormat == TwoPickFormat.Backdraft)
						{
							base.Target.SelectedDeck = null;
						}
						base.SelectDeckOpen();
						return;
					}
					// The own player's echoed BeginCreateDeck is only recorded, and no UI reacts
					// to it.
					this.RecoveryReSendCheckDataInstance.ReceiveScene = PlayerControllerForOpponent.RecoveryReSendCheckData.RECEIVE_SCENE.RECEIVE_BEGIN_CREATE_DECK;
					return;
				case PlayerController.ROOM_URI.DeckConfirm:
					base.SelectDeckClose();
					return;
				case PlayerController.ROOM_URI.SetupComplete:
					if (isSelf)
					{
						playerControllerForOwn.ReceiveSelfSetupComplete();
						return;
					}
					base.Ready();
					return;
				case PlayerController.ROOM_URI.SetupCancel:
					if (isSelf)
					{
						playerControllerForOwn.ReceiveSelfSetupCancel();
						return;
					}
					base.CancelReady();
					return;
				case PlayerController.ROOM_URI.CheckGatheringRoom:
					if (receiveNodeResultCode == NetworkBattleDefine.ReceiveNodeResultCode.Success)
					{
						base.CheckGatheringRoom();
						return;
					}
					return;
				case PlayerController.ROOM_URI.RoomReady:
					base.ReadyRoom();
					return;
				// Does nothing when the room reports no opponent, or in a tournament without
				// Success. The owner, or a tournament player whose own kick was echoed, calls the
				// kick API on Success, using the force variant when "isForce" is true, and on
				// failure sees an error dialog. Any other receiver is the one being kicked and
				// runs KickRoom.
				case PlayerController.ROOM_URI.Kick:
					playerControllerForOwn.StopEscapeRoomReceiveCorutineAndCloseDialog();
					if (RoomBase.GetInstance().IsExistOppo)
					{
						if (!this._roomConnectController.RoomUIClass.IsTournament || receiveNodeResultCode == NetworkBattleDefine.ReceiveNodeResultCode.Success)
						{
							if (playerControllerForOwn.Target.IsOwner || (this._roomConnectController.RoomUIClass.IsTournament && isSelf))
							{
								if (receiveNodeResultCode == NetworkBattleDefine.ReceiveNodeResultCode.Success)
								{
									string key = "isForce";
									if (received.ContainsKey(key) && received[key] != null && ConvertValue.ToBool(received[key]))
									{
										base.ConnectAPI(new OpenRoomBattleForceKickRoomTask(this._roomConnectController), delegate
										{
											this.OnExitGuest();
											playerControllerForOwn.PlayKick();
										});
										return;
									}
									base.ConnectAPI(new OpenRoomBattleKickRoomTask(this._roomConnectController), delegate
									{
										this.OnExitGuest();
										playerControllerForOwn.PlayKick();
									});
									return;
								}
								else
								{
									RoomBase.ExitFailuredErrorDialog();
								}
							}
							else
							{
								base.KickRoom();
							}
						}
					}
					return;
				// Tournament: the own echo stops receiving, and otherwise the opponent has left.
				// Non-tournament: the owner drops the guest. In a multi-deck rule that is not
				// two-pick, the owner also resets history with false. A guest who emitted the
				// leave stops receiving.
				case PlayerController.ROOM_URI.Leave:
					if (this._roomConnectController.RoomUIClass.IsTournament)
					{
						if (isSelf)
						{
							this.StopReceive(playerControllerForOwn, receiveNodeResultCode);
							return;
						}
						this.OnExitGuest();
						base.ExitRoom("");
						return;
					}
					else
					{
						if (playerControllerForOwn.Target.IsOwner)
						{
							this.OnExitGuest();
							base.ExitRoom("");
						}
						if (this._roomConnectController.IsMultiDeckRule && !this._roomConnectController.IsTwoPick && playerControllerForOwn != null && playerControllerForOwn.Target.IsOwner)
						{
							OpenRoomBattleResetHistoryTask openRoomBattleResetHistoryTask = new OpenRoomBattleResetHistoryTask(this._roomConnectController);
							openRoomBattleResetHistoryTask.SetParameter(false);
							base.ConnectAPI(openRoomBattleResetHistoryTask, delegate
							{
							});
						}
						if (!playerControllerForOwn.Target.IsOwner && playerControllerForOwn.IsEmitLeave)
						{
							this.StopReceive(playerControllerForOwn, receiveNodeResultCode);
							return;
						}
						return;
					}
				// The network is destroyed before the role checks. On Success, the owner confirms
				// through the close-room API and then releases the room. A guest closes the room
				// directly.
				case PlayerController.ROOM_URI.Release:
					this._roomConnectController.DestroyRealTimeNetwork();
					if (OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
					{
						OCFastCompetitionManager.GetInstance().isClosingRoom = false;
					}
					if (playerControllerForOwn.Target.IsOwner)
					{
						playerControllerForOwn.StopEscapeRoomReceiveCorutineAndCloseDialog();
						if (receiveNodeResultCode == NetworkBattleDefine.ReceiveNodeResultCode.Success)
						{
							OpenRoomBattleCloseRoomTask openRoomBattleCloseRoomTask = new OpenRoomBattleCloseRoomTask(this._roomConnectController);
							base.ConnectAPI(openRoomBattleCloseRoomTask, delegate
							{
								playerControllerForOwn.ReleaseRoom();
							});
							return;
						}
						RoomBase.ExitFailuredErrorDialog();
						return;
					}
					else
					{
						base.CloseRoom();
						return;
					}
				// The roles are the reverse of Release: here the guest checks the result code and
				// starts the force close, while the owner closes without checking.
				case PlayerController.ROOM_URI.ForceRelease:
					this._roomConnectController.DestroyRealTimeNetwork();
					if (OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
					{
						OCFastCompetitionManager.GetInstance().isClosingRoom = false;
					}
					if (!playerControllerForOwn.Target.IsOwner)
					{
						if (receiveNodeResultCode == NetworkBattleDefine.ReceiveNodeResultCode.Success)
						{
							playerControllerForOwn.StartForceCloseRoom();
							return;
						}
						RoomBase.ExitFailuredErrorDialog();
						return;
					}
					else
					{
						playerControllerForOwn.OwnerForcecloseRoom();
						return;
					}
				case PlayerController.ROOM_URI.ChatStamp:
				{
					// Expects a nested "chatStamp" dictionary with a "stamp" entry. The id is
					// stored as LastEmoteId before the emote plays.
					int emoteId = ConvertValue.ToInt((received["chatStamp"] as Dictionary<string, object>)["stamp"]);
					base.Target.LastEmoteId = emoteId;
					base.Emote(emoteId);
					return;
				}
				case PlayerController.ROOM_URI.SelectClass:
					if (isSelf)
					{
						this.RecoveryReSendCheckDataInstance.ReceiveScene = PlayerControllerForOpponent.RecoveryReSendCheckData.RECEIVE_SCENE.RECEIVE_SELECT_CLASS;
						return;
					}
					return;
				// For the opponent, "deckNumber" updates the progress count and "isFinish" closes
				// deck selection. Each own echo only increments the resend counter.
				case PlayerController.ROOM_URI.SelectCardSet:
					if (!isSelf)
					{
						if (received.ContainsKey("deckNumber"))
						{
							base.Target.DeckCreateNumber = ConvertValue.ToInt(received["deckNumber"]);
							this.SetNotifyDeckCreateNumber(base.Target.DeckCreateNumber);
						}
						if (received.ContainsKey("isFinish"))
						{
							base.SelectDeckClose();
						}
					}
					else
					{
						this.RecoveryReSendCheckDataInstance.ReceiveSelectCardNum++;
					}
					return;
				// A "retry_deck_create" notice resets the opponent's deck-creation count to zero
				// and raises the two-pick reset event.
				case PlayerController.ROOM_URI.RoomNotify:
					if ((received["notify"] as Dictionary<string, object>).ContainsKey("retry_deck_create"))
					{
						base.Target.DeckCreateNumber = 0;
						if (base.Target.EventHolder.OnTwoPickDeckReset != null)
						{
							base.Target.EventHolder.OnTwoPickDeckReset();
						}
						return;
					}
					return;
				case PlayerController.ROOM_URI.DeckEntry:
				{
					// The opponent's whole deck list is replaced, and OnMultiDeck receives the
					// parsed list.
					List<DeckData> deckList = PlayerControllerForOpponent.ParseDeckList(received["deckList"] as List<object>, this._roomConnectController);
					base.Target.DeckList = deckList;
					base.Target.EventHolder.OnMultiDeck.Call(deckList);
					return;
				}
				case PlayerController.ROOM_URI.DeckBan:
				{
					// The first entry of banDeckIdxList is a 1-based index into the own player's
					// deck list. For example, [2] gives idx 1, so the own second deck becomes
					// BanDeck. Only the first entry is used.
					int idx = ConvertValue.ToInt((received["banDeckIdxList"] as List<object>)[0]) - 1;
					playerControllerForOwn.Target.BanDeck = playerControllerForOwn.Target.DeckList[idx];
					base.Target.BanDeckStatus = Player.eBanDeckStatus.DecideBoth;
					base.Target.EventHolder.OnBanDeckDecide(playerControllerForOwn.Target.BanDeck);
					return;
				}
				// The owner clears its own and the guest's rematch state, while a guest only
				// records that the owner chose a rematch. Unless history is due to be cleared
				// soon, a multi-deck two-pick room reinitializes owner room relations, and any
				// other room resets history with true.
				case PlayerController.ROOM_URI.Rematch:
					if (this._roomConnectController.OwnCtrl.Target.IsOwner)
					{
						this._roomConnectController.OwnCtrl.Target.ClearRematchOwner();
						this._roomConnectController.OppoCtrl.Target.ClearRematchGuest();
					}
					else
					{
						this._roomConnectController.OwnCtrl.Target.IsOwnerRematchSelected = true;
					}
					playerControllerForOwn.ReceiveRematch();
					base.Target.EventHolder.OnMultiDeckRematch();
					if (!this._roomConnectController.IsMultiDeckHistoryClearSoon)
					{
						if (this._roomConnectController.IsMultiDeckRule && this._roomConnectController.IsTwoPick)
						{
							OpenRoomInitializeOwnerRoomRelationsTask openRoomInitializeOwnerRoomRelationsTask = new OpenRoomInitializeOwnerRoomRelationsTask();
							base.ConnectAPI(openRoomInitializeOwnerRoomRelationsTask, null);
							return;
						}
						OpenRoomBattleResetHistoryTask resetHistoryTask = new OpenRoomBattleResetHistoryTask(this._roomConnectController);
						resetHistoryTask.SetParameter(true);
						base.ConnectAPI(resetHistoryTask, null);
						return;
					}
					return;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Tears down the real-time network and the escape dialog before choosing the exit: on
		/// Success the own player plays the exit-room flow, and on any other result the
		/// exit-failure dialog is shown.
		/// </summary>
		private void StopReceive(PlayerControllerForOwn own, NetworkBattleDefine.ReceiveNodeResultCode resultCode)
		{
			this._roomConnectController.DestroyRealTimeNetwork();
			own.StopEscapeRoomReceiveCorutineAndCloseDialog();
			if (resultCode == NetworkBattleDefine.ReceiveNodeResultCode.Success)
			{
				own.PlayExitRoom();
				return;
			}
			RoomBase.ExitFailuredErrorDialog();
		}

		/// <summary>
		/// Opens the gate that OnReceived checks first.
		/// </summary>
		public void StartReceive()
		{
			this._isNotPlayReceive = false;
		}

		/// <summary>
		/// These overrides are empty, so initialization and room-server creation are driven by the
		/// own-side controller and not by this one.
		/// </summary>
		public override void Init(bool isRecovery)
		{
		}

		public override void InitilizeRoomBattleServer(string roomId)
		{
		}

		public override void CreateRoomServer(RoomConnectController room)
		{
		}
	}
}
