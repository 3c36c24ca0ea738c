/*
 * Holds the two-pick room logic that the room variants share. It starts the watch monitor for
 * watchers, keeps the ready button in step with opponent and deck state, and turns the picked
 * cards in Data.RoomTwoPickInfo into a DeckData that is selected, stored in DataMgr and sent to
 * the opponent. After a reconnect, the room owner compares what the opponent reports having
 * received with the saved recovery task, then re-emits the begin, class-select or card-select
 * message that did not arrive. The recreate flow resets the deck count, tells the opponent, closes
 * deck selection and returns to class select.
 */
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;
using Wizard.Scripts.Network.Data.TableData;

namespace Wizard.RoomMatch
{
	/// <summary>
	/// ツーピック関連共通処理
	/// </summary>
	public abstract class RoomTwoPickUICommon : RoomSingleDeckUIBase
	{
		/// <summary>
		/// Pick screen that hosts class and card selection and receives exit and alive-check
		/// notices.
		/// </summary>
		[SerializeField]
		protected RoomTwoPickDeckSelect _roomTwoPickUI = null;
		/// <summary>
		/// Watch-side display; its WatchState coroutine runs only for watchers, and it is told when
		/// room setup finishes.
		/// </summary>
		[SerializeField]
		protected TwoPickWatch _twoPickWatchUI = null;

		public RoomTwoPickDeckSelect RoomTwoPickDeckSelect => _roomTwoPickUI;

		public override void Initialize()
		{
			base.Initialize();

			// 見届け状態特有の処理
			// 見届け状態の監視処理を開始する
			if (RoomBase.ConnectController.IsWatch)
			{
				// Started only for watchers, so _twoPickWatchUI must be assigned in any room that
				// can be watched.
				StartCoroutine(_twoPickWatchUI.WatchState());
			}
		}

		#region ボタンイベント

		/// <summary>
		/// Shows the card list of a deck freshly built from the current pick data.
		/// </summary>
		void OnBtnViewDeck(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			DeckCardListView(this.GetDeckData());
		}

		#endregion

		#region

		/// <summary>
		/// Ready is allowed only while a valid opponent exists, the player is not already ready and
		/// a deck is selected; if any condition is missing, ready is disabled.
		/// </summary>
		void UpdateReadyButtonEnable()
		{
			bool enable = false;

			if (RoomBase.ConnectController.OppoCtrl.Target.IsValid && !this.IsReady && RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null)
			{
				enable = true;
			}

			this.ReadyButtonEnable = enable;
		}

		protected override void UpdateUIBody()
		{
			base.UpdateUIBody();

			Player ownPlayer = RoomBase.ConnectController.OwnCtrl.Target;
			Player enemyPlayer = RoomBase.ConnectController.OppoCtrl.Target;

			UpdateReadyButtonEnable();
		}
		#endregion

		/// <summary>
		/// Copies the battle type and two-pick format from the room rule into DataMgr. After a
		/// battle, non-watchers get a deck count of 30, so the finished deck counts as complete.
		/// </summary>
		protected override void OnSetupFinish(bool isBattleEnd)
		{
			base.OnSetupFinish(isBattleEnd);

			GameMgr.GetIns().GetDataMgr().m_BattleType = RoomConnectController.RoomRuleToBattleType(RoomBase.ConnectController.BattleParameterInstance);
			GameMgr.GetIns().GetDataMgr().TwoPickFormat = this.BattleParameterInstance.TwoPickFormat;

			// 戦闘終了時は見届け以外は30枚で見せる
			if (isBattleEnd && RoomBase.ConnectController.IsWatch == false)
			{
				this.SetDeckCreateNumber(30);
			}
		}

		protected override void CreateDisplayPrefabInstance() { }

		//自分のデッキを相手に伝える
		protected void SendDeckNotify(DeckData deck)
		{
			var ownCtrl = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
			ownCtrl.SendDeckInfoForWatch(deck);
		}

		protected override void OnPlayerEventOpponentEnterRoom()
		{
			base.OnPlayerEventOpponentEnterRoom();
		}

		/// <summary>
		/// Any arrival or departure of the opponent clears the own selected deck, so a deck must be
		/// selected again before Ready is enabled.
		/// </summary>
		protected override void OnChangeExistOpponent(bool exist, bool beforeValue)
		{
			base.OnChangeExistOpponent(exist, beforeValue);

			RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck = null;
		}

		/// <summary>
		/// Being kicked is passed to the pick screen the same way as the opponent leaving.
		/// </summary>
		protected override void OnPlayerEventOwnKick()
		{
			base.OnPlayerEventOwnKick();

			if (_roomTwoPickUI != null)
			{
				_roomTwoPickUI.OnEnemyExitRoom();
			}
		}

		/// <summary>
		/// Closing the room and a forced disconnect both tell the pick screen that the player left.
		/// </summary>
		protected override void OnCloseRoom()
		{
			base.OnCloseRoom();

			if (_roomTwoPickUI != null)
			{
				_roomTwoPickUI.OnMyExitRoom();
			}
		}

		/// <summary>
		/// Mirrors the opponent's alive-check state onto the pick screen's enemy marker as well as
		/// the room panel.
		/// </summary>
		public override void SetOpponentAliveCheckDisp(bool disp)
		{
			base.SetOpponentAliveCheckDisp(disp);

			if (_roomTwoPickUI != null)
			{
				_roomTwoPickUI.SetAliveCheck(RoomTwoPickDeckSelect.ePlayer.Enemy, disp);
			}
		}

		public override void DisconnectForceExitRoom()
		{
			base.DisconnectForceExitRoom();
			
			if (_roomTwoPickUI != null)
			{
				_roomTwoPickUI.OnMyExitRoom();
			}
		}

		public override void SetPlayerAliveCheckDisp(bool disp)
		{
			base.SetPlayerAliveCheckDisp(disp);

			if (_roomTwoPickUI != null)
			{
				_roomTwoPickUI.SetAliveCheck(RoomTwoPickDeckSelect.ePlayer.Mine, disp);
			}
		}

		/// <summary>
		/// RoomTwoPickUI treats a value above 0 as a built deck that should be sent after a battle.
		/// </summary>
		public void SetDeckCreateNumber(int inNumber)
		{
			RoomBase.ConnectController.OwnCtrl.Target.DeckCreateNumber = inNumber;
		}

		/// <summary>
		/// Only the owner resends, and only when a recovery task with class or chaos candidates
		/// exists. The receive scene tells how far the opponent got. If nothing was received and no
		/// class was picked, the three candidate classes are sent. If only the begin message was
		/// received and a class was picked, the class choice and candidate cards are sent.
		/// </summary>
		protected override void RecoveryEndToEmitData()
		{
			base.RecoveryEndToEmitData();

			if (this.RecoveryTask == null || (this.RecoveryTask.CandidateClass == null && this.RecoveryTask.CandidateChaos == null) ||
				RoomBase.ConnectController.OwnCtrl.Target.IsOwner == false)
			{
				return;
			}

			var riCtrlForRecv = RoomBase.ConnectController.OppoCtrl as PlayerControllerForOpponent;
			var riCtrlForSend = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;

			// オーナーは再送処理を行う
			// 蘇生時に自分だけクラス決定、またはクラス選択を送信した場合にデータがずれるので、合わせるための処理
			if (this.RecoveryTask.CandidateClass != null)
			{
				switch (riCtrlForRecv.RecoveryReSendCheckDataInstance.ReceiveScene)
				{
				case PlayerControllerForOpponent.RecoveryReSendCheckData.RECEIVE_SCENE.NOT_RECEIVE:
					if (this.RecoveryTask.CandidateClass.selectedClassId == 0)
					{
						// ただの候補情報を復帰させるだけでは何も送っていない状態になるので、候補情報を送る
						riCtrlForSend.Emit2PickBeginDeckCreate(new[]
						{
							this.RecoveryTask.CandidateClass.classId1, this.RecoveryTask.CandidateClass.classId2,
							this.RecoveryTask.CandidateClass.classId3
						});
					}
					break;
				case PlayerControllerForOpponent.RecoveryReSendCheckData.RECEIVE_SCENE.RECEIVE_BEGIN_CREATE_DECK:
					if (this.RecoveryTask.CandidateClass.selectedClassId != 0)
					{
						// クラス決定した情報を復帰させると1手しか送っていない状態になるので、選択情報を送る
						riCtrlForSend.Emit2PickSelectClass(
							this.RecoveryTask.CandidateClass.selectedClassId,
							this.RecoveryTask.CandidateCardInfo.candidateCards);
					}
					break;
				default:
					break;
				}
			}
			else if (this.RecoveryTask.CandidateChaos != null)
			{
				// Chaos candidates are copied back into the pick data too, so GetDeckData and the
				// deck hook can read the chosen chaos id and chara.
				Data.RoomTwoPickInfo.CandidateChaos = this.RecoveryTask.CandidateChaos;

				switch (riCtrlForRecv.RecoveryReSendCheckDataInstance.ReceiveScene)
				{
				case PlayerControllerForOpponent.RecoveryReSendCheckData.RECEIVE_SCENE.NOT_RECEIVE:
					// The first three CharaData entries supply the candidate class ids, so
					// CharaData must hold at least three.
					if (this.RecoveryTask.CandidateChaos.SelectedClassId == 0)
					{
						// ただの候補情報を復帰させるだけでは何も送っていない状態になるので、候補情報を送る
						riCtrlForSend.Emit2PickBeginDeckCreate(new[]
						{
							this.RecoveryTask.CandidateChaos.CharaData[0].ClassId, this.RecoveryTask.CandidateChaos.CharaData[1].ClassId,
							this.RecoveryTask.CandidateChaos.CharaData[2].ClassId
						});
					}
					break;
				case PlayerControllerForOpponent.RecoveryReSendCheckData.RECEIVE_SCENE.RECEIVE_BEGIN_CREATE_DECK:
					if (this.RecoveryTask.CandidateChaos.SelectedClassId != 0)
					{
						// クラス決定した情報を復帰させると1手しか送っていない状態になるので、選択情報を送る
						riCtrlForSend.Emit2PickSelectClass(this.RecoveryTask.CandidateChaos.SelectedClassId, this.RecoveryTask.CandidateCardInfo.candidateCards);
					}

					break;
				default:
					break;
				}
			}

			// リクエストデータ送信済みかつ、
			// ①クラス決定送信前は何もしない
			// ②カード2枚選択中に○枚目の情報を送る
			if (riCtrlForRecv.RecoveryReSendCheckDataInstance.ReceiveScene == PlayerControllerForOpponent.RecoveryReSendCheckData.RECEIVE_SCENE.RECEIVE_SELECT_CLASS)
			{
				// Each selection the opponent received covers two cards, and TwoPickSelectedDeck
				// must be set in this scene. Example: 8 card ids with 3 selections received gives
				// 8 - 6 = 2, so the latest candidate cards are sent again; 6 ids with 3 received
				// gives 0 and nothing is sent.
				int createdNum = this.RecoveryTask.TwoPickSelectedDeck.cardIds.Length - (riCtrlForRecv.RecoveryReSendCheckDataInstance.ReceiveSelectCardNum * 2);

				// 相手に届いていない選択がある場合は、カード選択の情報をもう一度送信する
				if (createdNum > 0)
				{
					riCtrlForSend.Emit2PickSelectCard(this.RecoveryTask.CandidateCardInfo.candidateCards);
				}
			}
		}

		/// <summary>
		/// Builds a new DeckData from Data.RoomTwoPickInfo. In chaos format the name and skin come
		/// from the chaos selection; otherwise the name comes from the class and the skin from the
		/// saved deck. As a side effect it also rewrites DataMgr's battle type and format. The card
		/// ids are copied into a new list before being handed over.
		/// </summary>
		public DeckData GetDeckData()
		{
			DeckData deckData = new DeckData(Format.Max, DeckAttributeType.Invalid);
			int classID = Data.RoomTwoPickInfo.deckData.classId;
			string deckName = RoomBase.ConnectController.IsChaosFormat ? ChaosUtil.GetDeckName(Data.RoomTwoPickInfo.CandidateChaos.SelectedChaosId) : GameMgr.GetIns().GetDataMgr().GetClanNameByKey(classID);
			int skinId = RoomBase.ConnectController.IsChaosFormat ? Data.RoomTwoPickInfo.CandidateChaos.SelectedCharaId : Data.RoomTwoPickInfo.deckData.skinId;

			GameMgr.GetIns().GetDataMgr().m_BattleType = RoomConnectController.RoomRuleToBattleType(RoomBase.ConnectController.BattleParameterInstance);
			GameMgr.GetIns().GetDataMgr().TwoPickFormat = this.BattleParameterInstance.TwoPickFormat;

			deckData.SetSkinId(skinId);
			deckData.SetDeckID(Data.RoomTwoPickInfo.deckData.entryId);
			deckData.SetDeckClassID(classID);
			deckData.SetDeckSleeveID(this.SelfSleeveIdForTwoPick);
			deckData.SetDeckName(deckName);
			deckData.SetCardIdList(new List<int>(Data.RoomTwoPickInfo.deckData.cardIds), false);

			return deckData;
		}

		/// <summary>
		/// Makes the deck the current selection. Non-watchers also push it into DataMgr as the
		/// selected deck, chara, card list and sleeve. In Backdraft it is stored in
		/// _roomTwoPickDeckData even for watchers. Every call clears the opponent's recreate flag.
		/// </summary>
		public virtual void SetDeckData(DeckData deck)
		{
			DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
			PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.LAST_BATTLE_IS_TRIALDECK, false); // 2Pならトライアルデッキフラグ解除しておく
			if (RoomBase.ConnectController.IsWatch == false)
			{
				dataMgr.SetSelectDeckId(deck.GetDeckID());
				dataMgr.SetSelectDefDeck(false);
				dataMgr.SetPlayerCharaIdBySkinId(deck.GetSkinId(false));
				dataMgr.SetCurrentDeckData(deck.GetCardIdList());
				dataMgr.SetPlayerSleeveId(this.SelfSleeveIdForTwoPick);
				dataMgr._roomTwoPickDeckData = deck;
			}

			// バックドラフトだけは通常デッキコマンドに最後のデッキを使用した記録を残したくないので
			// _roomTwoPickDeckDataで管理する。
			if (RoomBase.ConnectController.BattleParameterInstance.TwoPickFormat == TwoPickFormat.Backdraft)
			{
				dataMgr._roomTwoPickDeckData = deck;
			}

			RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck = deck;
			RoomBase.ConnectController.OppoCtrl.Target.IsTwoPickDeckCreateEnable = false;
		}

		//  最後に使用したデッキを再利用
		protected virtual void SetLastUseDeck(bool isBattleEnd)
		{
			// Backdraft never reuses the stored deck; other formats reselect whatever
			// _roomTwoPickDeckData holds.
			if (RoomBase.ConnectController.BattleParameterInstance.TwoPickFormat == TwoPickFormat.Backdraft) return;
			SetDeckData(GameMgr.GetIns().GetDataMgr()._roomTwoPickDeckData);
		}

		//見届け側の必要情報
		public virtual void Set2PickWatchDeckButton(bool isVisible)
		{
			if (RoomBase.ConnectController.IsWatch)
			{
				if (isVisible)
				{
					RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck = GetDeckData();
				}

				this.UpdateUI();
			}
		}

		public void On2PickDeckSelectComplete()
		{
			// アイコンはOnSetupFinishで表示
			this.UpdateUI();
		}

		/// <summary>
		/// Empty here; RoomTwoPickUI overrides it to show or hide its recreate button.
		/// </summary>
		protected virtual void SetTwoPickDeckReCreateButtonVisible(bool visible) { }

		/// <summary>
		/// Builds a confirm-and-cancel dialog in which only the first button acts. Confirming
		/// resets the deck count to 0, notifies the opponent of the retry, closes deck selection,
		/// returns the pick screen to class select without recovery data, and hides the recreate
		/// button.
		/// </summary>
		public void DeckCreateCheckDialog()
		{
			// バックドラフトだけ文言を別にする
			string reCreateMsg = Data.SystemText.Get("RoomBattle_0055");
			if (RoomBase.ConnectController.BattleParameterInstance.TwoPickFormat == TwoPickFormat.Backdraft)
				reCreateMsg = Data.SystemText.Get("RoomBattle_0092");

			DialogBase db = CreateDialog(Data.SystemText.Get("RoomBattle_0052"), reCreateMsg, null);
			db.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			db.SetButtonText(Data.SystemText.Get("RoomBattle_0097"), null, null, null);
			db.onPushButton1 = () =>
			{
				var ownCtrl = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;

				// デッキ作成回数リセット
				ownCtrl.Target.DeckCreateNumber = 0;

				// デッキ作り直し通知
				ownCtrl.EmitRetry2PickDeckCreate();

				RoomBase.ConnectController.OwnCtrl.SelectDeckClose();

				if (RoomTwoPickDeckSelect != null)
				{
					RoomTwoPickDeckSelect.MoveFromRoomToClassSelect(null);
				}
				SetTwoPickDeckReCreateButtonVisible(false);
			};
		}

		/// <summary>
		/// Installs a hook on the own player that overwrites a deck's skin, id, sleeve and name
		/// from the current pick data. It uses the same rules as GetDeckData but keeps the deck's
		/// own class and cards.
		/// </summary>
		protected override void AttachPlayerEvent()
		{
			base.AttachPlayerEvent();

			// カスタマイズで情報を書き換える
			// オーナー情報のセット
			RoomBase.ConnectController.OwnCtrl.Target.SelectedDeckCustomize = deck =>
			{
				int classID = Data.RoomTwoPickInfo.deckData.classId;
				string deckName = RoomBase.ConnectController.IsChaosFormat ? ChaosUtil.GetDeckName(Data.RoomTwoPickInfo.CandidateChaos.SelectedChaosId) : GameMgr.GetIns().GetDataMgr().GetClanNameByKey(classID);
				int skinId = RoomBase.ConnectController.IsChaosFormat ? Data.RoomTwoPickInfo.CandidateChaos.SelectedCharaId : Data.RoomTwoPickInfo.deckData.skinId;

				deck.SetSkinId(skinId);
				deck.SetDeckID(Data.RoomTwoPickInfo.deckData.entryId);
				deck.SetDeckSleeveID(this.SelfSleeveIdForTwoPick);
				deck.SetDeckName(deckName);

				return deck;
			};
		}
	}
}
