/*
 * Drives the two-pick deck-building screen inside a room match. It fades out the room panel and,
 * for a player controlling their own seat, asks the server to reset and begin a deck. It then
 * creates a class-select control and a card-select control from prefabs and wires them to the
 * shared room UI. Control runs MoveFromRoomToClassSelect → InitCoroutine → CreateGameObject, then
 * ClassDecide (called back by the class selector) → CardSelectInit. DeckSelectComplete and the
 * exit handlers return through BackRoomScene, which destroys the controls and restores the room ID
 * widgets, while DeckCreateFlag and _initCoroutine let an exit interrupt the flow.
 */
using System;
using System.Collections;
using UnityEngine;
using Wizard.Scripts.Network.Data;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;

namespace Wizard.RoomMatch {
	public class RoomTwoPickDeckSelect : MonoBehaviour {
		/// <summary>
		/// Selects which alive-check marker SetAliveCheck toggles.
		/// </summary>
		public enum ePlayer {
			Mine,
			Enemy,
		}

		/// <summary>
		/// True from the moment either Move method starts deck building until BackRoomScene; the
		/// exit handlers use it to decide whether to abort and return to the room.
		/// </summary>
		[HideInInspector]
		public bool DeckCreateFlag = false;

		/// <summary>
		/// Local position of the room ID block after it is reparented under _topAnchorObject; these
		/// offsets and ROOM_ID_FRAME_HEIGHT apply only on the deck screen, and BackRoomScene
		/// restores the room UI's own stored defaults.
		/// </summary>
		protected static readonly Vector3 ROOM_ID_POSITION = new Vector3(447f, -256f, 0f);
		protected static readonly Vector3 ROOM_ID_FRAME_POSITION = new Vector3(0f, 205.2f, 0f);
		protected static readonly Vector3 ROOM_ID_LABEL_POSITION = new Vector3(0f, -21.1f, 0f);
		protected static readonly Vector3 ROOM_ID_TITLE_LABEL_POSITION = new Vector3(0f, 12.2f, 0f);

		[SerializeField]
		protected RoomTwoPickUICommon		_roomUIClass = null;

		[SerializeField]
		protected GameObject				_classSelectPrefab = null;

		[SerializeField]
		protected GameObject				_cardSelectPrefab = null;

		[SerializeField]
		protected GameObject				_RootObject = null;

		[SerializeField]
		protected GameObject				_mineAliveCheck = null;

		[SerializeField]
		protected GameObject				_enemyAliveCheck = null;

		/// <summary>
		/// Created for each deck-building session by CreateGameObject and destroyed by
		/// DestroyTwoPickObject; null before the first session.
		/// </summary>
		protected RoomClassSelect			_classSelectClass = null;

		protected RoomCardSelect			_cardSelectClass = null;

		[SerializeField]
		protected GameObject				_topAnchorObject = null;

		/// <summary>
		/// Reset to 0 by InitCoroutine and filled by ClassDecide before card selection starts.
		/// </summary>
		[HideInInspector]
		public int SelectClassId {
			get;
			set;
		} = 0;

		[HideInInspector]
		public int SelectSkinId {
			get;
			set;
		} = 0;

		/// <summary>
		/// True between CreateGameObject and the next DestroyTwoPickObject.
		/// </summary>
		public bool IsCreateObject { get; private set; } = false;

		/// <summary>
		/// True when the own controller is not a PlayerControllerForOwn, so this client only
		/// watches; decided anew in each CreateGameObject.
		/// </summary>
		protected bool _isWatch = false;

		/// <summary>
		/// Handle kept so StopInit can cancel setup if a player leaves part way; cleared by
		/// StopInit and BackRoomScene.
		/// </summary>
		private Coroutine _initCoroutine = null;

		protected const float IN_FADE_TIME = 0.5f;
		/// <summary>
		/// A lone marker sits at DEFAULT_Y; when both are shown, the one set last moves up to UP_Y,
		/// 67 units higher, so both stay visible.
		/// </summary>
		protected const float ALIVE_CHECK_OBJECT_DEFAULT_Y = -280f;
		protected const float ALIVE_CHECK_OBJECT_UP_Y = -213f;
		protected const int ROOM_ID_FRAME_HEIGHT = 94;




		//-----------------------------------------------------------

		/// <summary>デッキ開始処理のコルーチン処理</summary>
		/// <returns>コルーチン処理のIEnumerator</returns>
		private IEnumerator InitCoroutine(OpenRoomBattleGetRecoveryParamTask recoveryRoom = null) {
			
			// The centered loading overlay is closed at the end of this coroutine, or by StopInit
			// if the flow is cancelled.
			UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);

			RoomBase.StartDialogLoading();
			UIManager.GetInstance().ShowFooterMenu(false);

			
			// Set from the server callbacks; the while loops below poll it once per frame so the
			// reset completes before the begin-deck request is sent.
			bool			 taskSuccesFlag = false;
			//2Pickの時最初に鯖側で空のデッキを作ってもらう
			PlayerControllerForOwn	playerOwn = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
			// Only a player who controls their own seat starts a fresh deck, and only on a new
			// session; a recovery keeps the server's deck and spectators skip both requests.
			if (playerOwn != null && recoveryRoom == null) {
				// A failed request only ends the dialog loading indicator; it leaves
				// taskSuccesFlag unchanged.
				System.Action onFailed = () => {
					RoomBase.FinishDiloagLoading();
				};
				playerOwn.SendDeckReset(() => {
					//終わるの待つ
					taskSuccesFlag = true;
				},onFailed);
				//2Pickデータをブロック外で作りたい
				Data.RoomTwoPickInfo = new RoomTwoPickInfo();

				//データの応答待つ
				while (!taskSuccesFlag)
					yield return null;

				//デッキ開始APIを呼ぶ
				taskSuccesFlag = false;
				// The same flag, cleared just above, is reused for this second request, which is
				// sent only after the reset has completed.
				playerOwn.Send2PickBeginDeckCreateAPIAfterEmit(() => {
					//終わるの待つ
					taskSuccesFlag = true;
				},onFailed);
				
				//データの応答待つ
				while (!taskSuccesFlag)
					yield return null;
			}
			UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);

			// Cleared so a previous session's class and skin are not carried over before
			// ClassDecide sets them.
			SelectClassId = 0;
			SelectSkinId = 0;
			if (RoomBase.IsConnectControllerActive()) {
				RoomBase.ConnectController.OwnCtrl.SelectDeckOpen();
			}
			// Builds the selectors while the loading overlay is still up; on recovery the saved
			// candidate classes are applied inside.
			CreateGameObject(recoveryRoom);

			RoomBase.FinishDiloagLoading();

			// Waits one fade length so the room panel, faded out by the caller over IN_FADE_TIME,
			// is fully transparent before it is deactivated.
			yield return new WaitForSeconds(IN_FADE_TIME);

			_roomUIClass.RoomBasePanel.gameObject.SetActive(false);

			UIManager.GetInstance().closeInSceneCenterLoading(true, false);
		}



		// オブジェクト生成
		//---------------------------------------
		private void CreateGameObject(OpenRoomBattleGetRecoveryParamTask recoveryRoom = null) {
			// Clears controls left from an earlier session so repeated calls do not stack
			// selectors.
			DestroyTwoPickObject();

			IsCreateObject = true;


			// Any controller other than the own-player type means spectating.
			if (!(RoomBase.ConnectController.OwnCtrl is PlayerControllerForOwn)) {
				_isWatch = true;
			}
			else {
				_isWatch = false;
			}


			// ルームIDをコピーしやすいように、デッキ編成画面に配置する処理
			_roomUIClass.RoomIDBaseObject.transform.SetParent(this._topAnchorObject.transform, true);
			// Deactivating and reactivating reruns the object's OnDisable and OnEnable after the
			// move.
			_roomUIClass.RoomIDBaseObject.transform.localPosition = ROOM_ID_POSITION;
			_roomUIClass.RoomIDBaseObject.SetActive(false);
			_roomUIClass.RoomIDBaseObject.SetActive(true);

			// デフォルト値を代入
			_roomUIClass._roomIdFrame.transform.localPosition = ROOM_ID_FRAME_POSITION;
			_roomUIClass._roomIdFrame.height = ROOM_ID_FRAME_HEIGHT;
			_roomUIClass.m_labelRoomID.transform.localPosition = ROOM_ID_LABEL_POSITION;
			_roomUIClass._roomIdTitleLabel.transform.localPosition = ROOM_ID_TITLE_LABEL_POSITION;

			// IDコピーボタンを非表示にする
			_roomUIClass.RoomIdCopyButtonVisible = false;


			// クラスを選ぶコントロールのセットアップ
			//---------------------------------------
			GameObject classSelectObject = Instantiate(_classSelectPrefab);
			// The selector component is added at runtime to the prefab instance, then parented
			// under this object with zero local position and unit scale.
			_classSelectClass = classSelectObject.AddComponent<RoomClassSelect>();
			_classSelectClass.transform.parent = this.transform;
			_classSelectClass.transform.localPosition = Vector3.zero;
			_classSelectClass.transform.localScale = Vector3.one;
			
			_classSelectClass.ParentObject				= _roomUIClass.gameObject;
			_classSelectClass.LoadAssetList				= _roomUIClass.RoomResourcePathList;
			// The selector calls ClassDecide when a class is picked, which switches to card
			// selection.
			_classSelectClass.DecideAction				= ClassDecide;
			_classSelectClass.isWatch					= _isWatch;
			_classSelectClass.UIBase					= _roomUIClass.UIBase;
			_classSelectClass.Init(_roomUIClass.TopBar);

			// The shared card list is emptied first so no cards from an earlier deck remain.
			_roomUIClass.UiCardList.RemoveData();
			// Candidates already in the shared two-pick data are shown: chaos characters in chaos
			// format, otherwise the class ID list.
			if (Data.RoomTwoPickInfo.candidateClassIds != null) {
				if (RoomBase.ConnectController.IsChaosFormat) {
					_classSelectClass.SetChaosChara(Data.RoomTwoPickInfo.CandidateChaos.CharaData);
				}
				else {
					_classSelectClass.setClass(Data.RoomTwoPickInfo.candidateClassIds);
				}
			}


			// 復帰
			if (recoveryRoom != null) {
				// On recovery the saved candidates replace those above: the three class IDs from
				// CandidateClass, or the chaos characters when no class candidates were saved.
				if (recoveryRoom.CandidateClass != null) {
					int[]			classIdList	= { recoveryRoom.CandidateClass.classId1, recoveryRoom.CandidateClass.classId2, recoveryRoom.CandidateClass.classId3 };
					_classSelectClass.setClass(classIdList);
				}else if (recoveryRoom.CandidateChaos != null) {
					_classSelectClass.SetChaosChara(recoveryRoom.CandidateChaos.CharaData);
				}
			}
			// A two-pick deck holds 30 cards; the draft player display greys its counter at the
			// same 30.
			_roomUIClass.UiCardList.SetMaxCardNum(30);



			// カードを選ぶコントロールのセット
			//---------------------------------------
			GameObject cardSelectObject = Instantiate(_cardSelectPrefab);
			// The card selector starts inactive; CardSelectInit activates it after a class is
			// decided.
			_cardSelectClass = cardSelectObject.AddComponent<RoomCardSelect>();
			_cardSelectClass.transform.parent = this.transform;
			_cardSelectClass.transform.localPosition = Vector3.zero;
			_cardSelectClass.transform.localScale = Vector3.one;
			
			_cardSelectClass.UiCardList	= _roomUIClass.UiCardList;
			_cardSelectClass.UiCardDetail = _roomUIClass.CardDetail;
			_cardSelectClass.gameObject.SetActive(false);
			_cardSelectClass.RoomTwoPickUIClass = this;

			// Spectators get both selectors with buttons disabled, and the card list, card detail
			// and titles hidden.
			if (_isWatch) {
				_roomUIClass.UiCardList.SetActive(false);
				_roomUIClass.CardDetail.gameObject.SetActive(false);

				_classSelectClass.IsButtonEnable = false;
				_classSelectClass.TitleObjectEnable(false);

				_cardSelectClass.isWatch = true;
				_cardSelectClass.IsButtonEnable = false;
				_cardSelectClass.IsTitleEnable = false;
			}
			// Fades the deck screen in over the same IN_FADE_TIME that InitCoroutine waits.
			TweenAlpha.Begin(_RootObject, IN_FADE_TIME, 1.0f);
			// Any stage-select dialog still open is closed on entering deck building.
			if (_roomUIClass.CommonEventHandler.StageSelectDialog != null) {
				_roomUIClass.CommonEventHandler.StageSelectDialog.Close();
			}
		}

		/// <summary>2Pickデッキボタン押下時の処理</summary>
		[SerializeField]
		protected void OnClickTwoPickDeckButton() {

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			MoveFromRoomToClassSelect();

		}

		// 2Pickデッキ選択画面への移動
		//---------------------------------------
		/// <summary>
		/// RoomTopからクラス選択画面へ移動します
		/// </summary>
		//---------------------------------------
		public void MoveFromRoomToClassSelect(OpenRoomBattleGetRecoveryParamTask recoveryRoom = null) {
			
			// Starts the room panel fade-out that InitCoroutine waits for before deactivating the
			// panel.
			TweenAlpha.Begin(_roomUIClass.RoomBasePanel.gameObject, IN_FADE_TIME, 0f);
			
			// Set before the coroutine starts so an exit during the server requests is still
			// caught by the exit handlers.
			DeckCreateFlag = true;
			_initCoroutine = StartCoroutine(InitCoroutine(recoveryRoom));

		}

		/// <summary>
		/// RoomTopからカード選択画面へ移動します
		/// </summary>
		public void MoveFromRoomToCardSelect(int inClassId) {
			// Bypasses the class selector and the server requests: builds the controls and
			// immediately decides the given class.
			UIManager.GetInstance().ShowFooterMenu(false);
			TweenAlpha.Begin(_roomUIClass.RoomBasePanel.gameObject, IN_FADE_TIME, 0f);
			
			DeckCreateFlag = true;

			CreateGameObject(null);
			// Reads SelectedChaosId even outside chaos format, so Data.RoomTwoPickInfo and its
			// CandidateChaos must exist; 0 means no chaos pick in ClassDecide.
			ClassDecide(inClassId, Data.RoomTwoPickInfo.CandidateChaos.SelectedChaosId);
		}

		/// <summary>
		/// クラス選択画面からカード選択画面へ移動します
		/// </summary>
		public void MoveFromClassToCardSelect() {
			_classSelectClass.GotoCardSelect();
		}

		/// <summary>
		///	カードを選択してデッキをアップデートします
		/// </summary>
		/// <param name="inPickSide">アップデートカードのポジションをラフト画面外に入れるか入れないか</param>
		public void NextCardSelect(TwoPickCardSelectBase.PICK_SIDE inPickSide) {
			// Forwards to the card selector, which exists only after CreateGameObject.
			_cardSelectClass.NextCardSelect(inPickSide);
		}

		/// <summary>
		///	ラフトカードが初めて表示されたかチェックします
		/// </summary>
		public bool IsFirstCardDisp() {
			return _cardSelectClass.IsFirstCardDisp;
		}

		/// <summary>
		///	2Pickウインドウが閉じて通常のルーム画面をオープンします
		/// </summary>
		public void DeckSelectComplete() {
			// Reapplies the room UI's current deck data, notifies completion, then returns to the
			// room.
			_roomUIClass.SetDeckData(_roomUIClass.GetDeckData());
			_roomUIClass.On2PickDeckSelectComplete();
			BackRoomScene();
		}

		/// <summary>相手がルームから離脱した時の処理</summary>
		public void OnEnemyExitRoom() {
            if (!RoomBase.IsConnectControllerActive()) {
                return;
            }

            // Only two-pick rooms react; during deck building the setup is cancelled, open dialogs
            // close, a notice is shown and the room is restored.
            if (RoomBase.ConnectController.IsTwoPick) {
				if (DeckCreateFlag) {
					// Stops the setup coroutine first so it cannot build controls after
					// BackRoomScene has torn them down.
					StopInit();
					
					//デッキを作ってる時は処理を割り込ませて相手がいないのでデッキ作成を中断する
					_roomUIClass.CloseAllDialog();
					_roomUIClass.CreateDialog(Data.SystemText.Get("Common_0021"), Data.SystemText.Get("RoomBattle_0048"), null);
					
					BackRoomScene();
				}

				// Runs whether or not a deck was being built, so any shown card detail or deck
				// view is closed.
				_roomUIClass.CardDetail.Hide();
				
				//相手が消えたら既にデッキを表示しているのならデッキ表示を閉じる
				_roomUIClass.DeckViewClose();
			}
			
		}

		/// <summary>自分がルームから離脱した時の処理</summary>
		public void OnMyExitRoom() {
			//デッキを作っている時なら、作成を中断して戻る
			if (DeckCreateFlag) {
				// Unlike the opponent case no dialog is shown; the card list and detail are hidden
				// before returning.
				StopInit();
				if (_cardSelectClass != null) {
					_cardSelectClass.UiCardList.SetActive(false);
					if (_cardSelectClass.UiCardDetail != null) {
						_cardSelectClass.UiCardDetail.gameObject.SetActive(false);
					}
				}
				BackRoomScene();
			}
		}

		//イベントロード中にルームから抜けた初期化もここを通る
		/// <summary>ルーム画面へ戻る処理</summary>
		private void BackRoomScene() {
			// Tears down the controls, then reverses CreateGameObject by moving the room ID block
			// back under the room UI with its stored default layout.
			DestroyTwoPickObject();

			// ルームIDをルーム画面の元の位置に戻す処理
			_roomUIClass.RoomIDBaseObject.transform.SetParent(_roomUIClass.transform, true);
			_roomUIClass.RoomIDBaseObject.transform.localPosition = _roomUIClass.RoomIDBaseObjectDefaultPosition;

			// デフォルト値を代入
			_roomUIClass._roomIdFrame.transform.localPosition = _roomUIClass.RoomIdFrameDefaultPosition;
			_roomUIClass._roomIdFrame.height = _roomUIClass.RoomIdFrameDefaultHeight;
			_roomUIClass._roomIdTitleLabel.transform.localPosition = _roomUIClass.RoomIdTitleLabelDefaultPosition;
			_roomUIClass.m_labelRoomID.transform.localPosition = _roomUIClass.RoomIdLabelDefaultPosition;

			// IDコピーボタンを表示する
			if (!_roomUIClass.IsGathering)
				_roomUIClass.RoomIdCopyButtonVisible = true;

			_roomUIClass.RoomIDBaseObject.SetActive(false);
			_roomUIClass.RoomIDBaseObject.SetActive(true);

			// InitCoroutine deactivated the panel, so it is reactivated before it fades back in
			// while the deck screen root fades out.
			_roomUIClass.RoomBasePanel.gameObject.SetActive(true);
			TweenAlpha.Begin(_roomUIClass.RoomBasePanel.gameObject, IN_FADE_TIME, 1f);
			TweenAlpha.Begin(_RootObject, IN_FADE_TIME, 0f);
			UIManager.GetInstance().ShowFooterMenu(true);
			// Ends the session, so the exit handlers do nothing more until the next Move call.
			DeckCreateFlag = false;
			_initCoroutine = null;
		}

		/// <summary>2Pickオブジェクト破棄処理</summary>
		private void DestroyTwoPickObject() {
			// With no controls created this only clears IsCreateObject.
			IsCreateObject = false;

			if (_classSelectClass != null) {
				_roomUIClass.UiCardList.SetActive(false);
				if (_roomUIClass.CardDetail != null) {
					_roomUIClass.CardDetail.Hide();
				}
				// The class selector is destroyed directly, while the card selector is told to
				// tear itself down through StartDestory.
				Destroy(_classSelectClass.gameObject);
			}

			if (_cardSelectClass != null) {
				_cardSelectClass.StartDestory();
			}
		}

		/// <summary>クラスを決めた時の処理</summary>
		/// <param name="classId">クラスID</param>
		protected void ClassDecide(int classId, int chaosId) {
			// The skin source depends on the mode: spectators use the character in the shared
			// two-pick class info, a non-zero chaosId uses the chaos candidate's selected
			// character, and otherwise the character looked up by class ID.
			SelectClassId = classId;

			if (_isWatch) {
				int			selectSkinCharaId = Data.TwoPickInfo.classInfo.selectedCharacterId;
				SelectSkinId = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(selectSkinCharaId).skin_id;
			}
			else if (chaosId != 0) {
				Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.CandidateChaos	candidateChaos = Data.RoomTwoPickInfo.CandidateChaos;
				SelectSkinId = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(candidateChaos.SelectedCharaId).skin_id;
			}
			else {
				SelectSkinId	= GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(SelectClassId, true).skin_id;
			}

			CardSelectInit();
		}

		/// <summary>カード選択オブジェクト生成後初期化処理</summary>
		public void CardSelectInit() {
			// The class selector is hidden and the card selector activated before its Init runs.
			_classSelectClass.gameObject.SetActive(false);
			_cardSelectClass.gameObject.SetActive(true);
			_cardSelectClass.Init();

			// In chaos format with a chosen chaos ID, that ID's deck name is shown on both the
			// card selector and the card list.
			if (RoomBase.ConnectController.IsChaosFormat) {
				int				chaoseId = Data.RoomTwoPickInfo.CandidateChaos.SelectedChaosId;

				if (chaoseId != 0) {
					string		deckName = ChaosUtil.GetDeckName(chaoseId);
					_cardSelectClass.SetDeckTypeName(deckName);
					_roomUIClass.UiCardList.SetClassName(deckName);
				}
			}
		}

		/// <summary>
		/// デッキ作成中のプレイヤー表示をするかどうか
		/// </summary>
		/// <param name="inPlayer">表示するPlayerの設定</param>
		/// <param name="inDisp">trueで表示　falseで非表示</param>
		//---------------------------------------
		public void SetAliveCheck(ePlayer inPlayer, bool inDisp) {
			// Does nothing unless both markers are assigned.
			if (_mineAliveCheck == null || _enemyAliveCheck == null)
				return;

			// If the other marker is visible, this one goes to UP_Y and, when this one is being
			// hidden, the other drops to DEFAULT_Y; e.g. enemy shown, then Mine shown, puts Mine
			// at -213 above the enemy at -280.
			if (inPlayer == ePlayer.Mine) {
				_mineAliveCheck.SetActive(inDisp);
				if (!_enemyAliveCheck.activeSelf) {
					_mineAliveCheck.transform.localPosition = new Vector3(0f, ALIVE_CHECK_OBJECT_DEFAULT_Y, 0f);
				}
				else {
					if (!inDisp) {
						_enemyAliveCheck.transform.localPosition = new Vector3(0f, ALIVE_CHECK_OBJECT_DEFAULT_Y, 0f);
					}
					_mineAliveCheck.transform.localPosition = new Vector3(0f, ALIVE_CHECK_OBJECT_UP_Y, 0f);
				}
			}
			else {
				_enemyAliveCheck.SetActive(inDisp);
				if (!_mineAliveCheck.activeSelf) {
					_enemyAliveCheck.transform.localPosition = new Vector3(0f, ALIVE_CHECK_OBJECT_DEFAULT_Y, 0f);
				}
				else {
					if (!inDisp) {
						_mineAliveCheck.transform.localPosition = new Vector3(0f, ALIVE_CHECK_OBJECT_DEFAULT_Y, 0f);
					}
					_enemyAliveCheck.transform.localPosition = new Vector3(0f, ALIVE_CHECK_OBJECT_UP_Y, 0f);
				}
			}
		}

		/// <summary>
		/// Acts only while setup is running, stopping it and closing its loading overlay.
		/// </summary>
		private void StopInit() {
			if (_initCoroutine != null) {
				StopCoroutine(_initCoroutine);
				_initCoroutine = null;
				UIManager.GetInstance().closeInSceneCenterLoading(true, false);
			}
		}

		/// <summary>
		///	2Pick対戦観戦デッキ情報表示ボタン表示切替(非アクティベ時にデッキビューも閉じます)
		/// </summary>
		/// <param name="inDisp">trueでボタン表示　falseボタン非表示</param>
		public void Set2PickWatchDeckButton(bool inDisp) {
			// Hiding the button also hides the card list and card detail.
			_roomUIClass.Set2PickWatchDeckButton(inDisp);

			if (!inDisp) {
				_roomUIClass.UiCardList.SetActive(false);
				_roomUIClass.CardDetail.gameObject.SetActive(false);
			}
		}

		/// <summary>
		///	対戦観戦カードロード完了処理
		/// </summary>
		/// <param name="inCardList">ロード完了したカードリスト</param>
		public void CardLoad(System.Collections.Generic.List<int> inCardList, bool isUiCardSet) {
			// The load coroutine runs on this object, so it stops if this object is destroyed or
			// deactivated.
			StartCoroutine(_cardSelectClass.CardLoad(inCardList, isUiCardSet));
		}


		/// <summary>
		/// 対戦観戦デッキ作成待機コルーチン終了処理
		/// </summary>
		public void OnFinishDeckCreateForWatch() {
			// Sets a flag on the card selector that marks the spectator deck-creation wait as
			// finished.
			_cardSelectClass.FinishDeckCreateForWatch = true;
		}
	}
}
