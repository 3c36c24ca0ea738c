/*
 * Runs the shared lifecycle of a room-match lobby screen, from setup and connection through ready
 * handling, deck viewing and exit, and leaves mode-specific behaviour to abstract and virtual
 * hooks in subclasses. Initialize records the instance as the static main, copies settings from
 * the static ConnectController and starts the Setup coroutine. Setup loads the background, deck
 * lists and card-detail UI, branches on whether the room is being reopened after a battle, and
 * replays recovery data before it attaches network event callbacks. After that, Update drives a
 * per-frame loop that coalesces UI refresh requests, starts matching once the room is ready and
 * enforces the idle timeout. Static fields (ConnectController, _matchingInstance,
 * _isReturnFromBattle, saveOpponentData) outlive each room instance, so DestroyMyRoomInfo and
 * OnSoftwareReset must be used to clear them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Cute;

namespace Wizard
{
	namespace RoomMatch
	{

		/// <summary>
		/// Abstract base MonoBehaviour for a room lobby; subclasses supply the resource list, the
		/// player-event reactions, the post-battle setup steps and the alive-check display, while
		/// this class sequences them.
		/// </summary>
		public abstract class RoomBase : MonoBehaviour
		{
			protected RoomBase() { }

			#region 静的プロパティ

			/// <summary>
			/// Most recently initialized room, set in Initialize and returned by GetInstance; the
			/// static dialog-loading helpers use it and do nothing while it is null.
			/// </summary>
			private static RoomBase main;
			/// <summary>
			/// Shared across room instances and across the battle scene, so a room reopened after a
			/// battle reuses the same controller rather than creating its own.
			/// </summary>
			public static RoomConnectController ConnectController; // ローカルに持たないようにKeep対応したく残しています
			/// <summary>
			/// Static so it survives the room being destroyed for a battle; Setup reads it to
			/// choose between the first-time path and the return-from-battle path.
			/// </summary>
			protected static bool _isReturnFromBattle; // 対戦結果から戻ったときにtrue
			/// <summary>
			/// Filled by SettingOpponentDispData and copied back onto the opponent target in
			/// SetupReturnFromBattle; a non-null value also makes Setup treat the entry as a battle
			/// end.
			/// </summary>
			protected static Player saveOpponentData; // 対戦結果から戻ったときに退出してしまっていた場合、戻るデータを復元する
            /// <summary>
            /// Extra factor applied to the background once the effect is created; SetBgSpriteScale
            /// and AdjustBg multiply by it.
            /// </summary>
            private const float BG_SCALE = 1.25f;
            private const int BG_ORIGINAL_WIDTH = 2048;	// BG_Mausoleum_1_1Sprite.Rect
            private const int BG_ORIGINAL_HEIGHT = 1024; // BG_Mausoleum_1_1Sprite.Rect
            /// <summary>
            /// SetBgSpriteScale uses this and BG_HEIGHT_SCALE as per-axis multipliers to turn the
            /// reference texture size into a transform scale.
            /// </summary>
            private const float BG_WIDTH_SCALE = 56f;
            private const float BG_HEIGHT_SCALE = 68f;

            /// <summary>
            /// This default holds only until Initialize, through CopyConnectControllerSetting,
            /// overwrites it with the controller's value while the connection is active.
            /// </summary>
            public long SelfSleeveIdForTwoPick { get; private set; } = 3000011;		// 自分が二枚選択の場合に使用する自身のスリーブ。

			public static RoomBase GetInstance()
			{
				return main;
			}

			public static bool IsConnectControllerActive()
			{
				return ConnectController != null && ConnectController.IsConnect;
			}

			public static bool getIsReturnFromBattleNt()
			{
				return _isReturnFromBattle;
			}

			/// <summary>
			/// Clears every static piece of room state so that a restarted game does not take the
			/// return-from-battle path or reuse a stale matching object; the network is torn down
			/// only when the controller is connected.
			/// </summary>
			public static void OnSoftwareReset()
			{
				saveOpponentData = null;
				_isReturnFromBattle = false;
				_matchingInstance = null;
				if (IsConnectControllerActive())
				{
					ConnectController.DestroyRealTimeNetwork();
					ConnectController = null;
				}
			}
			#endregion

			#region インスタンス

			// 新しいメンバの宣言は禁止 要相談
			// 修正してはいけないファイル相当になってしまった このファイルはstaticを減らす方向で考え直した方が良いかもしれない

			private bool _isRoomReady;
			/// <summary>
			/// Set by OnRoomReady and never cleared here; once true, UpdateUI ignores requests and
			/// the cancel-ready button does nothing.
			/// </summary>
			private bool _isMatchingStart;
			/// <summary>
			/// Set by the own OnReceiveSetupComplete event and cleared by every SetReady call;
			/// WaitCancelReadyCoroutine keeps the cancel button grey until it becomes true.
			/// </summary>
			private bool _isReceiveSetupComplete;
			/// <summary>
			/// True between a cancel-ready request and the OnReceiveSetupCancel reply, so a second
			/// tap cannot send another cancel.
			/// </summary>
			private bool _isWaitSetupCancel;

			#endregion

			#region 生成タイミングが不定なインスタンスとスレッドのインスタンス(新しいメンバの宣言は禁止 要相談)

			/// <summary>
			/// Card asset paths for the deck currently being viewed; whichever of DeckViewClose or
			/// CardLoadCoroutine finishes last unloads them.
			/// </summary>
			private List<string> _loadCardAssetList;
			private bool _finishLoadCardAsset = false;

			// インスペクタからアタッチする
			[SerializeField]
			private GameObject _CardDetailPrefab;
			[SerializeField]
			private GameObject _DeckViewPrefab;

			/// <summary>
			/// Layer index for the "Detail" layer, looked up in InitializeDeckConfirm and passed to
			/// the card detail and deck view.
			/// </summary>
			private static int DetailLayer;

            [SerializeField]
            public Wizard.UIFriend.RoomFriendTask FriendTaskClass = null;//フレンド機能で使う

			[SerializeField]
			public RoomInviteFriend RoomInviteFriendClass = null;//フレンド機能で使う

			[SerializeField]
			public GameObject m_commentDialog = null;

			[SerializeField]
			public GameObject _stageSelectPrefab = null;

			[SerializeField]
			SpriteRenderer _BgSprite;
			[SerializeField]
			GameObject _BgEffect;

			/// <summary>
			/// Built at runtime by SetupReadyButton to group the ready and cancel-ready buttons, so
			/// that both can be hidden together.
			/// </summary>
			GameObject _readyButtonRoot;

			[SerializeField]
			UISprite m_btnReady;
			[SerializeField]
			UILabel _labelReady;
			[SerializeField]
			UISprite m_btnCancelReady;
			[SerializeField]
			GameObject _firstTurnSelectRoot;
			[SerializeField]
			public UIButton _firstTurnChangeButton;
			[SerializeField]
			public UIButton _firstTurnChangeButtonBG;
			[SerializeField]
			public UILabel _firstTurnLabel;

			[SerializeField]
			public UIButton ReturnTournamentButton;

			/// <summary>
			/// Minimum number of seconds the cancel-ready button stays grey after readying; the
			/// setup-complete reply must also arrive before it is re-enabled.
			/// </summary>
			private const float WAIT_CANCEL_READY_TIME = 1.0f;

			/// <summary>
			/// Set by DeckViewClose and read by CardLoadCoroutine, which abandons a load that is
			/// still running when the view is closed.
			/// </summary>
			private bool _deckViewCloseRequest = false;

			/// <summary>
			/// Handle to the cancel-grey coroutine, which runs on the UIManager and not on this
			/// object, so it has to be stopped there.
			/// </summary>
			private Coroutine WaitCancelReady;

			#endregion

			#region RoomTwoPickで使用するメンバー（変更時にプレハブを差し替える必要のあるメンバ）

			[SerializeField] public UILabel m_labelRoomID;

			[SerializeField] GameObject _roomIdRoot;

			[SerializeField] public GameObject RoomIDBaseObject;


			#endregion

			/// <summary>
			/// Guards AttachEvent so callbacks are bound once; Setup resets it to false except on
			/// the return-from-battle path.
			/// </summary>
			private bool _isEventSetting;
			protected RoomConnectChecker _roomConnectChecker;
			public RoomConnectChecker RoomConnectChecker
			{
				get { return _roomConnectChecker; }
			}
			private RoomDeckList _roomDeckList = new RoomDeckList();


			private bool _isConventionRoom;
			private ConventionInfo _conventionInfo;

			private GatheringGetSelfInfoTask _gatheringGetSelfInfoTask;

            private GameObject _backEffectObject;
			private const string _BgImageName = "bg_mausoleum_1_1";
			private const string _BgMaterialName = "scn_bg_mausoleum_1";

			/// <summary>
			/// Counts real-time seconds of idleness toward TIMEOUT_TIME while _timeoutFlg is true;
			/// Setup resets it to zero.
			/// </summary>
			private float _timer;
			private bool _timeoutFlg;
			/// <summary>
			/// In seconds, accumulated with RealTime.deltaTime, so the room closes itself after
			/// 1800 s, which is 30 minutes.
			/// </summary>
			private const float TIMEOUT_TIME = 1800;

			/// <summary>
			/// Number of resource loads started by RunUpdateUIRequest that have not yet finished;
			/// UpdateUIBody runs only when it drops back to zero.
			/// </summary>
			private int _resourceLoadingCounter;
			/// <summary>
			/// Set by UpdateUI and consumed in Update, so several requests in one frame lead to a
			/// single refresh.
			/// </summary>
			private bool _isUpdateUIRequest;
			/// <summary>
			/// Becomes true when UIManager reports the view scene ready; CheckMatching waits for it
			/// before starting matching.
			/// </summary>
			private bool _isFinishReadyViewScene;

			private RoomRoot _roomRoot;
			private Coroutine _setupCorutine;
			private bool _isExistOppo;
			private bool _isReady;

			/// <summary>
			/// Interval in seconds between room-info requests in UpdateWatchData.
			/// </summary>
			private float watchUpdateTime = 5.0f;

            #region プロパティ

            #region 形式上ほとんど利用していないプロパティ

            /// <summary>
            /// True once the opponent has signalled room ready or matching has begun; ready actions
            /// are ignored from then on.
            /// </summary>
            public bool IsRoomReadyComplete
			{
				get { return _isRoomReady || _isMatchingStart; }
			}
			public TopBar TopBar { get; private set; }
			protected DialogBase _deckDialog { get; set; }
			public static DialogBase DeckConfirmDialog { get; set; }

			/// <summary>
			/// Paths loaded on demand by LoadResource; it is separate from RoomResourcePathList so
			/// each list can be released independently, and it is created in SetupBase.
			/// </summary>
			private List<string> RoomResourcePathListForUpdateUI { get; set; }
			public List<string> RoomResourcePathList { get; set; }
			public UICardList UiCardList { get; set; }
			protected bool IsExistLoadCoroutine
			{
				get;
				private set;
			}

            #endregion

            #region ローカルスレッド用プロパティ(RoomBaseで装備。updateから)

            public DisplayDeckListParamData DisplayDeckListParamData
			{
				get { return _roomDeckList.DisplayDeckListParamData; }
			}

			protected ConventionDeckList ConventionDeckList
			{
				get { return _roomDeckList.ConventionDeckList; }
			}

			public bool EnableFirstViewLastUseDeck
			{
				get { return _roomDeckList.EnableFirstViewLastUseDeck; }
			}

			public List<DeckData> HoFDeckList
			{
				get { return _roomDeckList.HoFDeckList; }
			}

            public List<DeckData> WindFallDeckList
            {
                get { return _roomDeckList.WindFallDeckList; }
            }

			public CardDetailUI CardDetail
			{
				get;
				set;
			}

			public bool ReturnTournamentButtonVisible
			{
				set
				{
					if (ReturnTournamentButton != null)
					{
						ReturnTournamentButton.gameObject.SetActive(value);
					}
				}
			}

			public bool isRecoveryRoom
			{
				protected get;
				set;
			}

			public bool IsConvention
			{
				get { return _isConventionRoom; }
			}
			public bool IsGathering
			{
				get;
				private set;
			}

			/// <summary>
			/// Tournament only when the gathering self-info task has loaded a rule of type
			/// TOURNAMENT; before SetupDeckList runs, or outside gatherings, this is false.
			/// </summary>
			public bool IsTournament
			{
				get
				{
					return _gatheringGetSelfInfoTask != null &&
						   _gatheringGetSelfInfoTask.Info != null &&
						   _gatheringGetSelfInfoTask.Info.Rule != null &&
						   _gatheringGetSelfInfoTask.Info.Rule.Type == GatheringRule.eType.TOURNAMENT;
				}
			}

			/// <summary>
			/// A tournament whose gathering info reports that the gathering has finished.
			/// </summary>
			public bool IsConclusionTournament
			{
				get
				{
					return
						IsTournament &&
						_gatheringGetSelfInfoTask.Info.IsGatheringFinish;
				}
			}

			public bool IsTimeoutRelease
			{
				get;
				private set;
			}
			protected bool IsDialogLoading
			{
				get;
				private set;
			}

			public static bool IsMatchingFinish { get; set; }

			public UIBase UIBase
			{
				get { return _roomRoot; }
			}

			public bool IsReceiveExitRoom
			{
				get;
				private set;
			}
			public bool IsExistOppo
			{
				get { return _isExistOppo; }
			}
			public bool IsReady
			{
				get { return _isReady; }
			}

			public RoomCommonEventHandler CommonEventHandler
			{
				get;
				private set;
			}

			public RoomFirstTurnSelect FirstTurnSelect
			{
				get;
				private set;
			}

			public RoomRoot RoomRoot
			{
				get { return _roomRoot; }
			}

			public RoomConnectController.PositionMode OwnRole
			{
				get;
				private set;
			}

			public bool IsDeckOpenRule
			{
				get;
				private set;
			}

			public BattleParameter BattleParameterInstance
			{
				get;
				private set;
			}

			public OpenRoomBattleGetRecoveryParamTask RecoveryTask
			{
				get;
				private set;
			}

			public bool IsInitializeDone
			{
				get;
				private set;
			}

			/// <summary>
			/// Connected and with a room result that is neither ERROR nor CONNECT_ERROR; Setup runs
			/// the subclass SetupFinish only in that case.
			/// </summary>
			public bool IsConnectSuccess
			{
				get
				{
					return IsConnectControllerActive() &&
						(
							(ConnectController.ConnectRoomResultType != RoomConnectController.ConnectRoomResult.ERROR) &&
							(ConnectController.ConnectRoomResultType != RoomConnectController.ConnectRoomResult.CONNECT_ERROR)
						);
				}
			}

			public GameObject GuildInvitePrefab
			{
				get { return _ntGuildInvitePrefab; }
			}

			public GameObject GuildAndFriendInvitePrefab
			{
				get { return _ntGuildAndFriendInvitePrefab; }
			}


			#endregion

			#endregion

			#region プロパティ（こちらでは　RoomRootクラスでキーとなる　を操作用　RoomRootに移行を推奨　プロパティの名前は　Room_充てております）

			/// <summary>
			/// Write-only; it changes the ready button's label colour and enabled state, not its
			/// visibility.
			/// </summary>
			protected bool ReadyButtonEnable
			{
				set
				{
					SetButtonEnable(m_btnReady.gameObject, value);
				}
			}

			#endregion

			#region 継承先に処理の追加を行う為用意。一部外部クラスも該当

			#region 順序が決定している処理

			/// <summary>
			/// Default refresh only toggles the ready buttons; overrides that extend it run after
			/// LoadResource has finished, through RunUpdateUIRequest.
			/// </summary>
			protected virtual void UpdateUIBody()
			{
				UpdateReadyButton();
			}

			/// <summary>
			/// Loads only the paths not yet in RoomResourcePathListForUpdateUI and then records
			/// them, so repeated refreshes do not reload assets. For example, a request for [a, b]
			/// when a is already loaded loads only b; when nothing is new, onFinish runs at once
			/// and synchronously.
			/// </summary>
			protected void LoadResource(List<string> pathList, Action onFinish)
			{
				var newLoadList = pathList.Except(RoomResourcePathListForUpdateUI).ToList();
				if (newLoadList.Count == 0)
				{
					onFinish.Call();
					return;
				}

				UIManager.GetInstance().StartCoroutine(
					Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(newLoadList, () =>
					{
						RoomResourcePathListForUpdateUI.AddRange(newLoadList);
						onFinish.Call();
					}));
			}

			/// <summary>
			/// Several refreshes can overlap. Two requests raise the counter to 2, the first
			/// completion brings it to 1 without a refresh, and the second brings it to 0 and calls
			/// UpdateUIBody once.
			/// </summary>
			private void RunUpdateUIRequest()
			{
				_resourceLoadingCounter++;
				LoadResource(GetResourcePathList(), () =>
				{
					_resourceLoadingCounter--;
					if (_resourceLoadingCounter <= 0)
					{
						UpdateUIBody();
					}
				});
			}


			/// <summary>
			/// Lets a subclass say whether incoming node data should be held back; other classes
			/// query it.
			/// </summary>
			public abstract bool IsNeedStopNodeReceive();

			/// <summary>
			/// Subclass list of asset paths the UI needs before each refresh; LoadResource removes
			/// those already loaded.
			/// </summary>
			protected abstract List<string> GetResourcePathList();

			#endregion

			/// <summary>
			/// Only raises a flag that Update consumes; after matching has started, requests are
			/// dropped because the room is being torn down.
			/// </summary>
			protected void UpdateUI()
			{
				if (_isMatchingStart)
				{
					return;
				}
				_isUpdateUIRequest = true;
			}

			/// <summary>
			/// Watchers and ended tournaments hide both buttons. Otherwise the ready button shows,
			/// except when an opponent is present and this player is ready, in which case the
			/// cancel button shows instead. Being ready alone with no opponent still shows the
			/// ready button.
			/// </summary>
			private void UpdateReadyButton()
			{
				if (IsTournamentRoomEnd() ||
					(OwnRole == RoomConnectController.PositionMode.WATCHER))
				{
					_readyButtonRoot.SetActive(false);
					return;
				}

				var isReadyButton = true;
				if (IsExistOppo && _isReady)
				{
					isReadyButton = false;
				}
				
				m_btnReady.gameObject.SetActive(isReadyButton);
				m_btnCancelReady.gameObject.SetActive(!isReadyButton);
			}

			protected virtual void OnChangeReady(bool ready)
			{
				UpdateUI();
			}

			protected virtual void OnChangeExistOwner(bool exist)
			{
				UpdateUI();
			}

			#endregion

			#region 強制退出

			/// <summary> 明示的な退出処理シーンへ強制移動と退出処理を行います </summary>
			public virtual void DisconnectForceExitRoom()
			{
				var text = Data.SystemText;
				string dialogText;
				if ((OwnRole == RoomConnectController.PositionMode.VISITOR)
					&& !IsTournament)
				{
					dialogText = text.Get("RoomBattle_0026");
				}
				else
				{
					dialogText = text.Get("RoomBattle_0049");
				}
				var dialog = ReleaseNetworkAndCreateExitDialog(Data.SystemText.Get("Common_0021"), dialogText);
				if (IsTournament)
				{
					dialog.OnClose = () =>
					{
						DestroyMyRoomInfo();
						UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);
					};
				}
				else
				{
					SettingDialogCloseToGoBackScene(dialog);
				}
			}

			#endregion

			#region ルーム起床の前半と後半の処理の合間に対戦相手の要素を受け取ってから再開する処理を挟む。この為にRetryを行います。各クラスにRetryメソッドが存在しますがこれらはクラス固有の処理です。

			/// <summary>
			/// Subclass steps that run only when the room is reopened after a battle, after the
			/// reconnect and before the saved opponent data is applied.
			/// </summary>
			protected abstract IEnumerator SetupOnlyReturnRoom(bool isBattleEnd);
			/// <summary>
			/// Runs only when IsConnectSuccess holds, after the deck list and the first-time or
			/// return setup.
			/// </summary>
			protected abstract IEnumerator SetupFinish(bool isBattleEnd);

			#endregion

			#region イベント

			/// <summary>
			/// Hooks called from the own and opponent event callbacks bound in AttachEvent; each
			/// abstract one must be implemented.
			/// </summary>
			protected abstract void OnPlayerEventOwnReady();
			protected abstract void OnPlayerEventOwnReadyCancel();
			protected abstract void OnPlayerEventOwnKick();

			protected abstract void OnPlayerEventOpponentEnterRoom();
			protected abstract void OnPlayerEventOpponentExit();
			protected abstract void OnPlayerEventOpponentReady();
			protected abstract void OnPlayerEventOpponentReadyCancel();
			// 基本ダイアログの表示を行う
			protected abstract void OnPlayerEventOpponentSelectDeckOpen();
			protected abstract void OnCloseRoom();

			protected abstract void AttachPlayerEvent();

			#endregion

			#region ルーム起床時の前半

			protected virtual void CloseDialog() { }
			protected virtual void OnMatchingStart() { }
			// 始動時のみ実行
			protected virtual void SetupFirstOnly()
			{
				if ((ConnectController.RecoveryTask != null) && !_roomDeckList._isRecoveryGatheringDeckListGetError)
				{
					ConnectController.RecoveryTask.ParseDeckList(DisplayDeckListParamData);
				}
				if (!ConnectController.OwnCtrl.Target.IsValid)
				{
					OnChangeExistOwner(false);
				}
				SetExistOpponent(ConnectController.OppoCtrl.Target.IsValid, false);
				_isReturnFromBattle = true;

				PlayerPrefsWrapper.SetValue(
					PlayerPrefsWrapper.ROOM_MATCH_EMOTE_MINE,
					-1);
				PlayerPrefsWrapper.SetValue(
					PlayerPrefsWrapper.ROOM_MATCH_EMOTE_ENEMY,
					-1);
			}

			/// <summary>
			/// Inserts a new ReadyButtonRoot between the original parent and both ready buttons, so
			/// SetReadyButtonGameObjectActive and UpdateReadyButton can toggle them as one group.
			/// </summary>
			private void SetupReadyButton()
			{
				var oldRoot = m_btnReady.transform.parent.gameObject;
				_readyButtonRoot = new GameObject();
				_readyButtonRoot.name = "ReadyButtonRoot";
				SetParent(oldRoot, _readyButtonRoot);
				SetParent(_readyButtonRoot, m_btnReady.gameObject);
				SetParent(_readyButtonRoot, m_btnCancelReady.gameObject);
			}
			/// <summary>
			/// Assigning transform.parent keeps world placement, so the previous local position and
			/// scale are written back afterwards to keep the child's layout relative to its new
			/// parent; rotation is reset to identity.
			/// </summary>
			private void SetParent(GameObject parent, GameObject child)
			{
				var localPos = child.transform.localPosition;
				var localScale = child.transform.localScale;
				child.transform.parent = parent.transform;
				child.transform.localPosition = localPos;
				child.transform.localRotation = Quaternion.identity;
				child.transform.localScale = localScale;
			}

			protected virtual void SetupSoon() { }
			protected virtual void SetupRecovery() { }

			#endregion

			#region ルーム起床の後半(スレッド)

			/// <summary>
			/// The order matters: background and resources first, then events, deck list and card
			/// UI, then the first-time or return path. Recovery replay comes next, and only then is
			/// the opponent controller allowed to receive. If the connection drops while a watcher
			/// is waiting, the coroutine stops early and never marks initialization done.
			/// </summary>
			private IEnumerator Setup()
			{
				bool isBattleEnd = false;
				// Either flag means a battle just ended; saved opponent data alone is enough, even
				// when the return flag was cleared.
				if (_isReturnFromBattle || saveOpponentData != null)
				{
					isBattleEnd = true;
				}

				SetupReadyButton();

				SetupSoon();

				// Null when the opponent controller is not of this type, for example with watcher
				// controllers; each use below checks for that.
				var opponentController = ConnectController.OppoCtrl as PlayerControllerForOpponent;

				FirstTurnSelect.UpdateFirstTurnSetting(ConnectController.FirstTurnType);

				if (_firstTurnSelectRoot != null)
				{
					_firstTurnSelectRoot.gameObject.SetActive(ConnectController.IsEnableTurnSelect);
				}

				if (opponentController != null)
					opponentController.OnRoomInitializeStart();

				// SetupBase must finish first because it creates RoomResourcePathList, which
				// SetupBG and later cleanup depend on.
				yield return SetupBase();
				if (!_isReturnFromBattle)
				{
					_isEventSetting = false;
				}
				// Events are attached before the deck list is fetched, so callbacks can arrive
				// while the rest of setup is still pending.
				AttachEvent();
				SetupSecond();

				SetPlayerAliveCheckDisp(false);
				SetOpponentAliveCheckDisp(false);
				// Starts the idle timeout from zero; CheckMatching counts it only while
				// _timeoutFlg stays true.
				_timer = 0f;
				_timeoutFlg = true;
				IsTimeoutRelease = false;
				PlayerPrefsWrapper.SetValue(
					PlayerPrefsWrapper.ROOM_MATCH_DISPLAY_ID,
					ConnectController.DisplayRoomID);
				PlayerPrefsWrapper.SetValue(
					PlayerPrefsWrapper.ROOM_MATCH_RULE,
					(int)BattleParameterInstance.Rule);

				// Must complete before InitializeDeckConfirm, which needs the convention deck list
				// for its format behaviour.
				yield return SetupDeckList();

				InitializeDeckConfirm();

				if (!_isReturnFromBattle)
				{
					// A spectator with an active connection waits here until both controllers
					// have received the initial watch data.
					if (IsConnectControllerActive() && (ConnectController.PositionModeValue == RoomConnectController.PositionMode.WATCHER))
					{
						while (IsNeedWaitInitWatch())
						{
							yield return null;
						}
					}
					if (!IsConnectControllerActive())
					{
						yield break;
					}
					SetupFirstOnly();
				}
				else
				{
					yield return StartCoroutine(SetupReturnFromBattle(isBattleEnd));
				}

				// Runs after both branches, so it applies to fresh entries and returns from battle
				// alike.
				UpdateLastGungnirSuccessTime();
				VideoHostingUtil.SetHUDScene(VideoHostingUtil.HUDScene.RoomMatchRobby);
				if (IsConnectSuccess)
				{
					yield return StartCoroutine(SetupFinish(isBattleEnd));
				}
				SetupCommentRestore(isBattleEnd);

				// Saved opponent data has been applied by this point, so it is cleared to stop a
				// later entry treating itself as a battle end.
				saveOpponentData = null;

                if (this.RecoveryTask != null && IsConnectControllerActive() )
                {
					yield return StartCoroutine(this.RecoveryRoom());      
                }

                // Receiving starts only after recovery data has been applied, so replayed nodes
                // are parsed against restored state.
                if (opponentController != null)
                {
                    opponentController.StartReceive();
                }

                SetupFinishAfterNodeParse(isBattleEnd);

                RoomConnectController.IsAlreadyStartBattle = false;

                // Replays missed data: waits until the opponent has received up to the recovery
                // skip sequence number and the network agent holds no stocked messages. A
                // 10-second timer covers the whole wait; if it fires first, the network is
                // destroyed, this Setup coroutine is stopped and a back-to-title error dialog is
                // shown.
                if (this.RecoveryTask != null && IsConnectControllerActive() && opponentController != null)
                {
                    var timeoutCoroutine = StartCoroutine(StartTimeOutCorutine(10, () =>
                    {
                            UIManager.GetInstance().OnReadyViewScene(true, () =>
                            {
                                _isFinishReadyViewScene = true;
                            });
                            ConnectController.DestroyRealTimeNetwork();
                            StopCoroutine(_setupCorutine);

                            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(true);
                            dialog.SetSize(DialogBase.Size.S);
                            dialog.SetTitleLabel(Data.SystemText.Get("ErrorHeader_0006"));
                            dialog.SetText(Data.SystemText.Get("Error_0006"), false);
                            dialog.AddButton(DialogBase.ButtonType.BackToTitle, true, null);
                            dialog.SetPanelDepth(5000);
                            dialog.SetFadeButtonEnabled(false);
                    }));
                    

                    while (true)
                    {
                            // Losing the connection also ends the wait, so the loop cannot spin
                            // forever after a disconnect.
                            if (!IsConnectControllerActive() || opponentController.LastReceiveSeqNo >= this.RecoveryTask.SkipSeqNumber)
                            {
                                break;
                            }

                            yield return null;
                    }
                    opponentController.DisableSkipSeqNumber();
                    // Buffered messages must drain before the history reset below runs.
                    while (ToolboxGame.RealTimeNetworkAgent.StockReceiveCount >= 1)
                    {
                        yield return null;
                    }
                    StopCoroutine(timeoutCoroutine);
                    yield return StartCoroutine(RecoveryRoomAfterNodeReceive());
                }

                ConnectController.ClearRoomRecoveryInfo();

                // Recovery follow-up: emit data for subclasses, leave the room if the recovered
                // opponent is offline, and show the invite panel again when no opponent is present
                // but an invite was pending.
                if (this.RecoveryTask != null)
                {
					RecoveryEndToEmitData();

					if (opponentController.IsRecoveryOpponentStatusOffLineForExitRoom)
					{
						opponentController.ExitRoom(ConnectController.RoomID);
					}

					if (!IsExistOppo && this.RecoveryTask.InviteData != null)
					{
						var friend = new RoomVisitor();
						var task = this.RecoveryTask;
						var invite = task.InviteData;

						friend.ViewerId = invite.ViewerId;
						friend.Name = invite.Name;
						friend.Emblem = invite.EmblemId;
						friend.Degree = invite.DegreeId;
						friend.Country = invite.CountryCode;
						friend.Rank = invite.Rank;
						friend.IsFriend = invite.IsFriend;
						friend.IsSameGuildMember = invite.IsSameGuild;

						yield return StartCoroutine(DisplayInviteFriendInfo(friend));
					}

				}
				UpdateUI();
				// The view scene is reported ready only now, and CheckMatching will not start
				// matching until this callback sets _isFinishReadyViewScene.
				UIManager.GetInstance().OnReadyViewScene(true, () =>
				{
					_isFinishReadyViewScene = true;
				});
				// Recovery is consumed once; clearing it keeps a later setup from replaying it.
				this.RecoveryTask = null;
				IsInitializeDone = true;
			}

            #region 対戦相手情報受け取り

			/// <summary> 対戦相手から情報を受け取った後に呼び出す </summary>
            /// <param name="isBattleEnd"> 戦闘後か？ </param>
            protected virtual void SetupFinishAfterNodeParse(bool isBattleEnd) { }

			#endregion

			#region ルーム起床の後半の前半
			protected virtual void SetupSecond()
			{
			}

			#endregion

			#region ルーム起床の後半の後半

			/// <summary>
			/// For gatherings, fetches the player's gathering info and waits until it succeeds
			/// before building deck lists, because IsTournament and the deck lists depend on it;
			/// the room ID display is hidden in that case.
			/// </summary>
			private IEnumerator SetupDeckList()
			{
				if (ConnectController.IsGathering)
				{
					_gatheringGetSelfInfoTask = new GatheringGetSelfInfoTask(false);
					yield return UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(_gatheringGetSelfInfoTask, null, null, null, true, false, true));
					while (!_gatheringGetSelfInfoTask.IsResultSuccess)
					{
						yield return null;
					}

					if (_roomIdRoot != null)
					{
						_roomIdRoot.SetActive(false);
					}
				}
				yield return _roomDeckList.SetupDeckList(this, _gatheringGetSelfInfoTask);
			}
			
			/// <summary>
			/// Polls each frame until timer seconds have passed since the start tick, then invokes
			/// onTimeOut. Stopping the coroutine first, as Setup does, cancels the callback.
			/// </summary>
			IEnumerator StartTimeOutCorutine(int timer,System.Action onTimeOut = null)
			{
                long start_tick = Cute.TimeUtil.GetAbsoluteTime().Ticks;
                while (timer - NetworkUtility.GetTimeSpanSecond(start_tick) > 0)
                {
                    yield return null;
                }

				if (onTimeOut != null)
				{
					onTimeOut();
				}
			}

            /// <summary>
            /// False when disconnected, so waiting loops end. Otherwise true until both the own and
            /// the opponent watching controllers have received their initial watch data; both
            /// controllers are assumed to be watching controllers.
            /// </summary>
            private bool IsNeedWaitInitWatch()
            {
                if (!IsConnectControllerActive())
                {
                    return false;
                }
                var ownController = ConnectController.OwnCtrl as PlayerControllerForWatching;
                var opponentController = ConnectController.OppoCtrl as PlayerControllerForWatching;

                if (!ownController.IsReceivedInitWatch || !opponentController.IsReceivedInitWatch)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Reconnects after a battle with the current matching object and stops early unless
            /// the result is SUCCESS. Outside the fast competition the opponent is assumed present;
            /// inside it, presence follows the opponent target. A watcher waits for initial watch
            /// data before the subclass return steps run.
            /// </summary>
            private IEnumerator SetupReturnFromBattle(bool isBattleEnd)
            {
                ReleaseRealTimeNetwork();
                yield return StartCoroutine(ConnectController.ReSetConnectCoroutine(_matchingInstance));

                if ( ConnectController.ConnectRoomResultType != RoomConnectController.ConnectRoomResult.SUCCESS )
                {
                    yield break;
                }

                if (OCFastCompetitionManager.GetInstance() != null &&
                    OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
                {
                    SetExistOpponent(ConnectController.OppoCtrl.Target.IsValid, false);
                }
                else
                {
                    SetExistOpponent(true, false);
                }

                if (ConnectController.PositionModeValue == RoomConnectController.PositionMode.WATCHER)
                {
                    while (
                        IsNeedWaitInitWatch())
                    {
                        yield return null;
                    }
                }

                // SetupRecovery runs before the subclass return steps when the opponent had left
                // during the battle, and the saved display data is applied after them.
                if (saveOpponentData != null)
                {
                    SetupRecovery();
                }
                yield return SetupOnlyReturnRoom(isBattleEnd);
                if (saveOpponentData != null)
                {
                    ConnectController.OppoCtrl.Target.Name = saveOpponentData.Name;
                    ConnectController.OppoCtrl.Target.Emblem = saveOpponentData.Emblem;
                    ConnectController.OppoCtrl.Target.Degree = saveOpponentData.Degree;
                    ConnectController.OppoCtrl.Target.Country = saveOpponentData.Country;
                    ConnectController.OppoCtrl.Target.Rank = saveOpponentData.Rank;
                    ConnectController.OppoCtrl.Target.IsOfficialUser = saveOpponentData.IsOfficialUser;
                    ConnectController.OppoCtrl.Target.HighFormatRank = saveOpponentData.HighFormatRank;
                    ConnectController.OppoCtrl.Target.NtHonour = saveOpponentData.NtHonour;
                    // Relationship flags and first-turn choice come from PlayerPrefs written by
                    // the opponent enter and first-turn callbacks, not from the saved opponent
                    // object.
                    ConnectController.OppoCtrl.Target.IsFriend =
                        PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.ROOM_MATCH_ENEMY_IS_FRIEND);
                    ConnectController.OppoCtrl.Target.IsSameGuildMember =
                        PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.ROOM_MATCH_ENEMY_IS_SAME_GUILD);
                    ConnectController.OppoCtrl.Target.IsJoinGuild =
                        PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.ROOM_MATCH_ENEMY_IS_JOIN_GUILD);
                    ConnectController.FirstTurnType =
                        (RoomConnectController.FirstTurn) PlayerPrefsWrapper.GetValue(
                            PlayerPrefsWrapper.ROOM_MATCH_OWNER_IS_FIRST_TURN);

                    FirstTurnSelect.UpdateFirstTurnSetting(ConnectController.FirstTurnType);
                }
                else
                {
                    FirstTurnSelect.UpdateFirstTurnSetting(ConnectController.FirstTurnType);
                }

                // The opponent's previous emote is cleared so it is not shown again after the
                // battle.
                ConnectController.OppoCtrl.Target.LastEmoteId = -1;

		}

            /// <summary>
            /// Skipped for watchers and when the controller has no network agent.
            /// </summary>
            private void UpdateLastGungnirSuccessTime()
			{
                if (!ConnectController.IsWatch)
                {
					if (ConnectController.NetworkAgent != null)
					{
						ConnectController.NetworkAgent.UpdateLastGungnirSuccessTime();
					}
                }
            }

            /// <summary>
            /// Copies the recovered first-turn choice and both players' multi-deck win lists and
            /// histories onto the targets; it yields once so overrides can extend it as a
            /// coroutine.
            /// </summary>
            protected virtual IEnumerator RecoveryRoom()
            {
                ConnectController.FirstTurnType = ConnectController.RecoveryTask.FirstTurnType;
				FirstTurnSelect.UpdateFirstTurnSetting(ConnectController.FirstTurnType);

                var ownTarget = ConnectController.OwnCtrl.Target;
                var oppoTarget = ConnectController.OppoCtrl.Target;

                ownTarget.MultiDeckWinClassList = this.RecoveryTask.SelfWinClassIdList;
                oppoTarget.MultiDeckWinClassList = this.RecoveryTask.OpponentWinClassIdList;
                ownTarget.MultiDeckBattleHistory = this.RecoveryTask.SelfWinClassListRawData;
                oppoTarget.MultiDeckBattleHistory = this.RecoveryTask.OpponentWinClassListRawData;

                yield return null;
            }

            /// <summary>
            /// Only a visitor whose opponent target asks for a history clear sends the reset task.
            /// Local deck lists and wins are cleared at once, without waiting for the reply, and
            /// the wait ends early on disconnect.
            /// </summary>
            protected IEnumerator RecoveryRoomAfterNodeReceive()
            {
                if (!IsConnectControllerActive() || !ConnectController.OppoCtrl.Target.NeedRoomRecoverHistoryClear)
                {
                    yield break;
                }

                if (OwnRole != RoomConnectController.PositionMode.VISITOR)
                {
                    yield break;
                }

                var task = new OpenRoomBattleResetHistoryTask(ConnectController);
                task.SetParameter(false);

                bool finishTask = false;
                ConnectController.OwnCtrl.ConnectAPI(task, () => { finishTask = true; });

                ConnectController.OwnCtrl.Target.ClearDeckListAndWin();
                ConnectController.OppoCtrl.Target.ClearDeckListAndWin();

                while (!finishTask)
                {
                    if (!IsConnectControllerActive())
                    {
                        yield break;
                    }
                    yield return null;
                }

            }

			protected virtual void RecoveryEndToEmitData()
			{ }
            /// <summary>
            /// Restores both emote ids from PlayerPrefs, where the sentinel -1 means none. After a
            /// battle a non-watching player re-sends their own last emote so the opponent sees it
            /// again. Watchers and disconnected rooms skip all of this.
            /// </summary>
            private void SetupCommentRestore(bool isBattleEnd)
			{
				if (!IsConnectControllerActive() || (OwnRole == RoomConnectController.PositionMode.WATCHER))
					return;

				ConnectController.OwnCtrl.Target.LastEmoteId = PlayerPrefsWrapper.GetValue(
					PlayerPrefsWrapper.ROOM_MATCH_EMOTE_MINE);

				ConnectController.OppoCtrl.Target.LastEmoteId = PlayerPrefsWrapper.GetValue(
					PlayerPrefsWrapper.ROOM_MATCH_EMOTE_ENEMY);

				if (isBattleEnd &&
					!ConnectController.IsWatch &&
					(ConnectController.OwnCtrl.Target.LastEmoteId !=
					-1)
				)
				{
					ConnectController.OwnCtrl.Emote(ConnectController.OwnCtrl.Target.LastEmoteId);
				}
			}

			/// <summary>
			/// Prepares the room shell. It hides the invite icon when no competition invites are
			/// pending and defaults a None rule to Bo1. It then creates both resource lists, loads
			/// the background image and material, and builds the background. Finally it sets the
			/// room ID label and shows or removes the danmaku UI depending on the competition watch
			/// state.
			/// </summary>
			IEnumerator SetupBase()
			{
				if (OCFastCompetitionManager.GetInstance().oc_inivite_data_count <= 0)
				{
					UIManager.GetInstance()._Footer.InviteIconDisp(false);
				}

				if (ConnectController.BattleParameterInstance.Rule == RoomConnectController.BattleRule.None)
				{
					ConnectController.BattleParameterInstance.Rule = RoomConnectController.BattleRule.Bo1;
				}

				RoomResourcePathList = new List<string>();
				RoomResourcePathListForUpdateUI = new List<string>();
				// BG
				RoomResourcePathList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(_BgImageName, Cute.ResourcesManager.AssetLoadPathType.StoryBackground));
				RoomResourcePathList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(_BgMaterialName, Cute.ResourcesManager.AssetLoadPathType.Effect2D));
				
				yield return StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(RoomResourcePathList,null));

                SetupBG();

                if (IsConnectControllerActive())
                {
					ConnectController.RoomUIClass = this;
					ConnectController.MatchingClass = _matchingInstance;
					// The {0:00000} format pads to five digits, so a display ID of 42 is shown as
					// 00042; the fast-competition watch ID is padded to nine.
					m_labelRoomID.text = string.Format("{0:00000}", ConnectController.DisplayRoomID);
                }
                
                if (OCFastCompetitionManager.GetInstance().IsWatchBattle)
                {
                    m_labelRoomID.text = OCFastCompetitionManager.GetInstance().OCFastRoomId.ToString("000000000");
                }
                else
                {
                    m_labelRoomID.text = string.Format("{0:00000}", ConnectController.DisplayRoomID);
                }

                if (OCFastCompetitionManager.GetInstance().CanTalkOnScreen
                    && OCFastCompetitionManager.GetInstance().IsWatchBattle)
                {
                    OCFastCompetitionDanmakuUI.LoadUI();
                }
                else
                {
                    OCFastCompetitionDanmakuUI.RemoveUI();
                }
            }


			/// <summary>
			/// Builds a sprite from the loaded texture with its pivot at the bottom-left corner,
			/// then scales it for the base size. The effect is created only once, and its shader
			/// asset paths are added to RoomResourcePathList so that ReleaseResource frees them.
			/// The extra BG_SCALE enlargement is applied only in the same pass that creates the
			/// effect.
			/// </summary>
			private void SetupBG()
			{
				var resourceManager = Cute.Toolbox.ResourcesManager;
				var bgTexture = resourceManager.LoadObject<Texture2D>(resourceManager.GetAssetTypePath(_BgImageName, Cute.ResourcesManager.AssetLoadPathType.StoryBackground, true), true, false);
                var bgTexturePath = Sprite.Create(bgTexture, new Rect(0, 0, bgTexture.width, bgTexture.height), Vector2.zero);
                bgTexturePath.name = bgTexture.name;
				_BgSprite.sprite = bgTexturePath;
                SetBgSpriteScale(_BgSprite, 1.0f);


                // 背景エフェクト
                if (_backEffectObject == null)
				{
					// エフェクトのロード
					var asset = resourceManager.LoadObject(resourceManager.GetAssetTypePath(_BgMaterialName, Cute.ResourcesManager.AssetLoadPathType.Effect2D, true), true, false) as GameObject;

					// Instantiated under _BgEffect; its scale is then multiplied by AdjustBg,
					// giving 320 × 1.25 on each axis when the parent starts at unit scale.
					_backEffectObject = Instantiate(asset) as GameObject;
					_backEffectObject.transform.SetParent(_BgEffect.transform);
					_backEffectObject.transform.localScale = Vector3.one * 320; // エフェクト特殊倍率

					RoomResourcePathList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(_backEffectObject, null));

					_backEffectObject.SetActive(true);

                    AdjustBg(_BgSprite.transform, _BgEffect.transform, BG_SCALE);
                    SetBgSpriteScale(_BgSprite, BG_SCALE);
				}
			}

            /// <summary>
            /// Scale is chosen so the sprite's size matches the reference dimensions regardless of
            /// the texture's pixel size. For a 2048×1024 texture, bgScale 1.0 gives (56, 68, 1) and
            /// 1.25 gives (70, 85, 1); a 1024-wide texture doubles the x value.
            /// </summary>
            public static void SetBgSpriteScale(SpriteRenderer spriteRenderer, float bgScale)
            {
                var rect = spriteRenderer.sprite.rect;
                spriteRenderer.transform.localScale = new Vector3((BG_ORIGINAL_WIDTH * bgScale * BG_WIDTH_SCALE) / rect.width, (BG_ORIGINAL_HEIGHT * bgScale * BG_HEIGHT_SCALE) / rect.height, 1);
            }

            /// <summary>
            /// Multiplies the current world x and y of the sprite and the current local x and y
            /// scale of the effect root, so each call compounds on the last; z position is forced
            /// to 0 and z scale to 1.
            /// </summary>
            public static void AdjustBg(Transform bgSpriteRoot, Transform bgEffectRoot, float bgScale)
            {
                var pos = bgSpriteRoot.position;
                bgSpriteRoot.position = new Vector3(bgScale * pos.x, bgScale * pos.y, 0);
                var scale = bgEffectRoot.localScale;
                bgEffectRoot.localScale = new Vector3(bgScale* scale.x, bgScale* scale.y, 1);
            }

			#endregion

			#endregion

			#region シーン系

			/// <summary>
			/// Must be called before Initialize, because the top bar is created there only when a
			/// root is set.
			/// </summary>
			public void InitializeRoot(RoomRoot root)
			{
				_roomRoot = root;
			}

			/// <summary>
			/// Requires a non-null ConnectController, which it reads even when that controller is
			/// not connected. Reopening after a battle builds a fresh matching object: a watch
			/// matching for watchers or a room matching from the controller's parameters. A fresh
			/// entry takes the controller's existing matching class. Setup is started last, once
			/// every dependency is in place.
			/// </summary>
			public virtual void Initialize()
			{
				main = this;
				IsInitializeDone = false;

				CommonEventHandler = new RoomCommonEventHandler(this);
				FirstTurnSelect = new RoomFirstTurnSelect(this);

				if (IsConnectControllerActive())
				{
					CopyConnectControllerSetting();
				}

				_isConventionRoom = ConnectController.IsConvention;
				_conventionInfo = ConnectController.ConventionInfo;
				IsGathering = ConnectController.IsGathering;

				UIEventListener.Get(m_btnReady.gameObject).onClick += OnBtnReady;
				UIEventListener.Get(m_btnCancelReady.gameObject).onClick += OnBtnCancelReady;
				if (ReturnTournamentButton != null)
				{
					UIEventListener.Get(ReturnTournamentButton.gameObject).onClick += OnClickTournamentExitButton;
				}
				FirstTurnSelect.Initialize();

				if (_roomRoot != null)
				{
					InitializeTopBarAndSceneChange();
				}

				if ((ConnectController.IsConvention) || (ConnectController.IsGathering))
				{
					// The room's footer tab is shifted by one for convention and gathering rooms.
					UIManager.GetInstance()._Footer.UpdateCurrentIndex(3);   // チーム戦or入場後は1つずれる
				}
				else
				{
					UIManager.GetInstance()._Footer.UpdateCurrentIndex(2);
				}

				UIManager.GetInstance().CloseInSceneLoadingBattle();

				_isRoomReady = false;
				_isMatchingStart = false;
				_isWaitSetupCancel = false;
				if (_isReturnFromBattle)
				{
					if (ConnectController.IsWatch)
					{
						_matchingInstance = new Matching_RoomWatch();
					}
					else
					{
						_matchingInstance = ConnectController.CreateMatchingRoom(ConnectController.IsConvention, ConnectController.IsGathering, ConnectController.BattleParameterInstance);
					}
				}
				else
				{
					_matchingInstance = ConnectController.MatchingClass;
				}

				_roomConnectChecker = new RoomConnectChecker(this, ConnectController);
				// Keeps the device awake while the lobby waits for players.
				Screen.sleepTimeout = SleepTimeout.NeverSleep;

				if (RoomIDBaseObject != null)
				{
					RoomIDBaseObject.gameObject.SetActive(!IsGathering);
				}

				_setupCorutine = StartCoroutine(Setup());
			}

			public bool IsTournamentRoomEnd()
			{
				if (!IsTournament)
				{
					return false;
				}
				return ConnectController.IsTournamentSettled;
			}

			/// <summary>
			/// Snapshot taken only while connected; without it, OwnRole, BattleParameterInstance
			/// and RecoveryTask keep their defaults.
			/// </summary>
			private void CopyConnectControllerSetting()
			{
				OwnRole = ConnectController.PositionModeValue;
				IsDeckOpenRule = ConnectController.BattleParameterInstance.IsOpenDeckRoom;
				BattleParameterInstance = ConnectController.BattleParameterInstance;
				RecoveryTask = ConnectController.RecoveryTask;
				SelfSleeveIdForTwoPick = ConnectController.SelfSleeveIdForTwoPick;
			}

			/// <summary>
			/// Creates the card detail and deck list views as hidden children. Convention rooms
			/// pass a format behaviour built from the convention deck list. Two Pick and Windfall
			/// raise the deck view's card maximum to 30.
			/// </summary>
			private void InitializeDeckConfirm()
			{
				DetailLayer = LayerMask.NameToLayer("Detail");
				IFormatBehavior formatBehavior = null;

				if (IsConvention)
				{
					formatBehavior = FormatBehaviorManager.Create(BattleParameterInstance.DeckFormat, _roomDeckList.ConventionDeckList);
				}

				CardDetail = Instantiate(_CardDetailPrefab).GetComponent<CardDetailUI>();
				CardDetail.transform.parent = this.transform;
				CardDetail.transform.localPosition = Vector3.zero;
				CardDetail.transform.localScale = Vector3.one;
				CardDetail.Initialize(DetailLayer, FormatBehaviorManager.GetDefaultBehaviour(ConnectController.BattleParameterInstance.DeckFormat).CardMasterId, formatBehavior);

				if ( EnableFlavorVoice(true) ) {
					CardDetail.IsShowFlavorTextButton = true;
					CardDetail.IsShowVoiceButton = true;
					CardDetail.IsShowEvolutionButton = true;
				}

				CardDetail.gameObject.SetActive(false);
				UiCardList = Instantiate(_DeckViewPrefab).GetComponent<UICardList>();
				UiCardList.Init(this.gameObject, CardDetail, null, DeckViewClose, LayerMask.LayerToName(DetailLayer), true);
				UiCardList.SetActive(false);
				if (ConnectController.IsTwoPick)
				{
					// 二枚選択ではデッキの枚数変わるため、最大値を変更しています。
					UiCardList.SetMaxCardNum(30);
				}
				else if (ConnectController.BattleParameterInstance.DeckFormat == Format.Windfall)
				{
					UiCardList.SetMaxCardNum(30);
				}
			}

			/// <summary>
			/// Decides whether flavour text, voice and evolution buttons appear. With no controller
			/// it returns true. It returns false for Two Pick, Hof and Windfall, for the opponent's
			/// deck in Bo3Ban or Bo5Ban, and for the opponent's deck in Bo1, Bo3 or Bo5 in a
			/// convention room. For example, a non-convention Bo3 opponent deck returns true.
			/// </summary>
			public bool EnableFlavorVoice(bool isLocalPlayersDeck)
			{
				if( ConnectController == null ) {
					return true;
				}

				if (ConnectController.IsTwoPick ||
					(ConnectController.BattleParameterInstance.DeckFormat == Format.Hof) ||
					(ConnectController.BattleParameterInstance.DeckFormat == Format.Windfall)
				) {
					return false;
				}

				if( !isLocalPlayersDeck && (
						(ConnectController.BattleParameterInstance.Rule == RoomConnectController.BattleRule.Bo3Ban) ||
						(ConnectController.BattleParameterInstance.Rule == RoomConnectController.BattleRule.Bo5Ban)
					) 
				) {
					return false;
				}

				if (!isLocalPlayersDeck &&
					(
	                    (ConnectController.BattleParameterInstance.Rule == RoomConnectController.BattleRule.Bo1) ||
		                (ConnectController.BattleParameterInstance.Rule == RoomConnectController.BattleRule.Bo3) ||
		                (ConnectController.BattleParameterInstance.Rule == RoomConnectController.BattleRule.Bo5))
				) {
					if (this.IsConvention) {
						return false;
					}
				}

				return true;
			}

			/// <summary>
			/// Room info is destroyed at once, not on close. A fast-competition watcher returns to
			/// that scene when the dialog closes. A player who is otherwise in the competition
			/// keeps the dialog's existing close action, and everyone else goes back by
			/// GetBackSceneAndParam.
			/// </summary>
			protected void SettingDialogCloseToGoBackScene(DialogBase dialog)
			{
				DestroyMyRoomInfo();
				if (OCFastCompetitionManager.GetInstance().IsWatchBattle)
				{
					dialog.OnClose = delegate ()
					{
						OCFastCompetitionManager.GetInstance().returnToOCFastScene();
					};
				}
				else if (!OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
				{
					dialog.OnClose = () =>
					{
						UIManager.ViewScene scene;
						UIManager.ChangeViewSceneParam param;
						GetBackSceneAndParam(out scene, out param);
						UIManager.GetInstance().ChangeViewScene(scene, param);
					};
				}
			}

			/// <summary>
			/// Gathering rooms return to the Gathering scene with no parameters. Others go to
			/// MyPage menu 2, or 3 for convention rooms, with card motion cut. After the change,
			/// convention players other than watchers open the convention action menu and
			/// non-convention players open room match.
			/// </summary>
			protected void GetBackSceneAndParam(out UIManager.ViewScene scene, out UIManager.ChangeViewSceneParam param)
			{
				if (IsGathering)
				{
					scene = UIManager.ViewScene.Gathering;
					param = null;
					return;
				}

				scene = UIManager.ViewScene.MyPage;
				param = new UIManager.ChangeViewSceneParam();
				param.MyPageMenuIndex = 2;
				if (_isConventionRoom)
				{
					param.MyPageMenuIndex = 3;
				}
				param.IsCutCardMotion = true;
				param.OnFinishChangeView = () =>
				{
					// チーム戦の対戦アクションに戻る
					if (_isConventionRoom)
					{
						if (OwnRole != RoomConnectController.PositionMode.WATCHER)
						{
							MyPageMenu.Instance.GoToConventionActionMenu(_conventionInfo);
						}
					}
					else
					{
                        MyPageMenu.Instance.GoToRoomMatch();
					}
				};
			}

			/// <summary>
			/// Watching a fast-competition battle builds a title from the format and rule and adds
			/// a back button that asks for confirmation before releasing the room. The normal bar
			/// uses the back scene from GetBackSceneAndParam, so it matches the exit dialogs.
			/// </summary>
			private void InitializeTopBarAndSceneChange()
			{
				var manager = OCFastCompetitionManager.GetInstance();
				// 観戦TopBar
				if (manager.IsWatchBattle)
				{
					var text = Data.SystemText;
					var title = string.Format("{0} {1} {2}",
						text.Get("Nt_Offline_055"),
						FormatBehaviorManager.GetFormatName(manager.OCFastRoomDeckFormat),
						manager.GetCompetitionRuleString());
					UIManager.GetInstance().RemoveNowSceneBackButtonParameter();
					TopBar = UIManager.GetInstance().CreateTopBar(_roomRoot.gameObject, title);
					EventDelegate.Set(TopBar.BackButton.onClick, () =>
					{
						GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
						var dialog = CreateDialog(text.Get("RoomBattle_0035"), text.Get("RoomBattle_0036"));
						dialog.SetButtonText(text.Get("RoomBattle_0037"));
						dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
						dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_CANCEL_TRANS;
						dialog.onPushButton1 = () =>
						{
							manager.releaseJpRoom();
							manager.returnToOCFastScene();
						};
					});
				}
				// 通常TopBar
				else
				{
					UIManager.ViewScene backScene;
					UIManager.ChangeViewSceneParam backParam;
					GetBackSceneAndParam(out backScene, out backParam);

					var title = RoomRuleSetting.GetTopBarString(
						BattleParameterInstance,
						(ConnectController.IsConvention || ConnectController.IsGathering)
					);

					UIManager.GetInstance().RemoveNowSceneBackButtonParameter();
					TopBar = UIManager.GetInstance().CreateTopBar(_roomRoot.gameObject, title, backScene, false, backParam);
				}
			}
			
			/// <summary>
			/// Teardown when the room view closes: it frees resources and re-enables the footer,
			/// and it destroys the deck list while only hiding the card detail. The alive check is
			/// stopped, and fresh event holders are installed on both targets so old callbacks no
			/// longer reach this destroyed instance.
			/// </summary>
			public virtual void onClose()
			{
				ReleaseResource();
				SetFooterBackBtnEnable(true);

				if (UiCardList != null)
				{
					Destroy(UiCardList.gameObject);
				}

				if (CardDetail != null)
				{
					CardDetail.gameObject.SetActive(false);
				}

				if (_roomConnectChecker != null)
				{
					_roomConnectChecker.StopAlive();
					_roomConnectChecker = null;
				}

				if (IsConnectControllerActive())
				{
					ConnectController.OwnCtrl.Target.EventHolder = new RoomEventHolder();
					ConnectController.OppoCtrl.Target.EventHolder = new RoomEventHolder();
				}
				if (WaitCancelReady != null)
				{
					UIManager.GetInstance().StopCoroutine(WaitCancelReady);
				}
				VideoHostingUtil.SetHUDScene(VideoHostingUtil.HUDScene.Home);
			}

			/// <summary>
			/// The invite-friend degree and emblem groups are freed only when RoomResourcePathList
			/// exists, which means SetupBase has run.
			/// </summary>
			private void ReleaseResource()
			{
				if (RoomResourcePathList != null)
				{
					Cute.Toolbox.ResourcesManager.RemoveAssetGroup(RoomResourcePathList);
					RoomResourcePathList.Clear();
					Data.Master.DegreeMgr.UnloadDegreeResources();
					Data.Master.EmblemMgr.UnloadEmblemResources();
					Data.Master.NtHonourMgr.UnloadResources();
					Cute.Toolbox.ResourcesManager.RemoveAssetGroup(RoomInviteFriendClass.degree_tmp_list);
					RoomInviteFriendClass.degree_id_list.Clear();
					Cute.Toolbox.ResourcesManager.RemoveAssetGroup(RoomInviteFriendClass.emblem_tmp_list);
					RoomInviteFriendClass.emblem_id_list.Clear();
				}
				if (RoomResourcePathListForUpdateUI != null)
				{
					Cute.Toolbox.ResourcesManager.RemoveAssetGroup(RoomResourcePathListForUpdateUI);
					RoomResourcePathListForUpdateUI.Clear();
				}
			}

			/// <summary>
			/// The dialog is created first because CreateDialog closes every other dialog. Then the
			/// alive check and the realtime network are stopped, and if matching had begun, the
			/// room matching is told to quit without changing scene.
			/// </summary>
			protected DialogBase ReleaseNetworkAndCreateExitDialog(string title, string msg)
			{
				DialogBase dialog = CreateDialog(title, msg);

				if (_roomConnectChecker != null)
				{
					_roomConnectChecker.StopAlive();
					_roomConnectChecker = null;
				}

				ReleaseRealTimeNetwork();
				if (_isMatchingStart)
				{
					var matchingInstance = _matchingInstance as Matching_Room;
					if (matchingInstance != null)
					{
						matchingInstance.IsStopChangeScene = true;
						matchingInstance.isOffViewAllEnable = false;
						matchingInstance.QuitMatching(true);
						matchingInstance = null;
					}
				}
				return dialog;
			}

			private void ReleaseRealTimeNetwork()
			{
				if (IsConnectControllerActive())
				{
					ConnectController.DestroyRealTimeNetwork();
				}
			}

			public delegate void ChangeScene(UIManager.ViewScene in_NextScene,
				UIManager.ChangeViewSceneParam in_Param,
				object sceneParam);

			/// <summary>
			/// Disables the idle timeout and blocks touch until the server confirms. A room owner
			/// outside a tournament closes the room, while everyone else only exits it. The
			/// matching close or exit event then destroys room info, restores touch, changes scene
			/// when in_Change is given and runs onDestroyEnd.
			/// </summary>
			protected void ExitOrRelease(ChangeScene in_Change, UIManager.ViewScene in_NextScene, UIManager.ChangeViewSceneParam in_Param, Action onDestroyEnd = null)
			{
				_timeoutFlg = false;
				UIManager.GetInstance().OpenNotTouch();
				Action onExitEnd = () =>
				{
					DestroyMyRoomInfo();
					UIManager.GetInstance().offNotTouch();
					if (in_Change != null)
					{
						in_Change(in_NextScene, in_Param, null);
					}
					onDestroyEnd.Call();
				};

				if (ConnectController.OwnCtrl.Target.IsOwner && !IsTournament)
				{
					ConnectController.OwnCtrl.Target.EventHolder.OnCloseRoom = onExitEnd;
					ConnectController.OwnCtrl.CloseRoom();
				}
				else
				{
					ConnectController.OwnCtrl.Target.EventHolder.OnExitRoom = onExitEnd;
					ConnectController.OwnCtrl.ExitRoom(ConnectController.RoomID);
				}
			}

			/// <summary>
			/// Static so battle and reset code can call it without a room instance. It clears the
			/// return flag, releases both controllers and the network when connected, and
			/// disconnects and drops the matching object. It also resets Two Pick multi-deck info
			/// and saved opponent data.
			/// </summary>
			public static void DestroyMyRoomInfo()
			{
				_isReturnFromBattle = false;
				if (IsConnectControllerActive())
				{
                    if (ConnectController.OwnCtrl != null)
                    {
					    ConnectController.OwnCtrl.Release();
                    }
                    if (ConnectController.OppoCtrl != null)
                    {
					    ConnectController.OppoCtrl.Release();
                    }
					ConnectController.DestroyRealTimeNetwork();
				}
				if (_matchingInstance != null)
				{
					_matchingInstance.DisConnect(null);
					_matchingInstance = null;
				}
				Data.RoomTwoPickMultiDeckInfo.Reset();

				ResetOpponentData();
			}

			/// <summary>
			/// Closes friend, invite, deck, card-detail, deck-confirm and subclass dialogs plus the
			/// shared room dialog; CreateDialog calls it so only one room dialog is open at a time.
			/// </summary>
			public void CloseAllDialog()
			{
				FriendTaskClass.DialogDestroy();
				RoomInviteFriendClass.DialogAllClose();

				if (_deckDialog != null)
				{
					_deckDialog.Close();
				}

				if (CardDetail != null)
				{
					CardDetail.Hide();
				}

				if (DeckConfirmDialog != null)
				{
					DeckConfirmDialog.Close();
				}
				CloseDialog();
				RoomConnectController.RoomDialog.CloseDialog();
			}

            protected void ForceCloseRoom()
			{
				DestroyMyRoomInfo();
				if (!OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
				{
					UIManager.ViewScene scene;
					UIManager.ChangeViewSceneParam param;
					GetBackSceneAndParam(out scene, out param);
					UIManager.GetInstance().ChangeViewScene(scene, param);
				}
			}

			#endregion

			#region ルーム状態

			/// <summary>
			/// While disconnected, presence is forced false and neither the alive check nor any
			/// event runs. The alive check runs only for a non-watching player with an opponent
			/// present. Losing the opponent cancels this player's ready state. beforeValue is
			/// captured first so OnChangeExistOpponent can compare the old and new presence.
			/// </summary>
			private void SetExistOpponent(bool exist, bool enableEventCall)
			{
				bool beforeValue = _isExistOppo;

				if (!IsConnectControllerActive())
				{
					_isExistOppo = false;
					return;
				}

				if ((!ConnectController.IsWatch) && exist)
				{
					if (_roomConnectChecker != null)
					{
						_roomConnectChecker.StartAlive();
					}
				}
				else
				{
					if (_roomConnectChecker != null)
					{
						_roomConnectChecker.StopAlive();
					}
					SetPlayerAliveCheckDisp(false);
				}

				if (exist)
				{
					RoomInviteFriendClass.DialogAllClose();
				}

				if (!exist)
				{
					SetReady(false);
				}
				_isExistOppo = exist;

				if (enableEventCall)
				{
					OnChangeExistOpponent(exist, beforeValue);
				}
			}

			protected abstract void OnChangeExistOpponent(bool exist, bool beforeValue);

			public abstract void SetPlayerAliveCheckDisp(bool disp);

			public abstract void SetOpponentAliveCheckDisp(bool disp);

			public abstract void OnInviteCancel();

			public abstract IEnumerator DisplayInviteFriendInfo(RoomVisitor friend);

			/// <summary>
			/// Every call resets the setup-complete flag, toggles footer and back buttons opposite
			/// to ready, and stops any running grey timer. Readying greys the cancel button and
			/// starts a new timer so it cannot be pressed until the server has confirmed.
			/// </summary>
			protected void SetReady(bool ready)
			{
				_isReady = ready;
				_isReceiveSetupComplete = false;

				SetFooterBackBtnEnable(!_isReady);

				if (WaitCancelReady != null)
				{
					UIManager.GetInstance().StopCoroutine(WaitCancelReady);
					WaitCancelReady = null;
				}

				if (ready)
				{
					UIManager.SetObjectToGrey(m_btnCancelReady.gameObject, true);
					WaitCancelReady = UIManager.GetInstance().StartCoroutine(WaitCancelReadyCoroutine());
				}

				FirstTurnSelect.OnSetReady();

				OnChangeReady(ready);
			}

			/// <summary>
			/// Back key is blocked while the own target is ready on a connected controller and
			/// allowed in every other case.
			/// </summary>
			public void UpdateBackKeyEnable()
			{
				bool backKeyEnable = true;
				if (IsConnectControllerActive() && ConnectController.OwnCtrl.Target.IsReady)
				{
					backKeyEnable = false;
				}
				GameMgr.GetIns().GetInputMgr().isBackKeyEnable = backKeyEnable;
			}

			protected void SetReadyButtonLabel(string text)
			{
				_labelReady.text = text;
			}

			/// <summary>
			/// Expects a UILabel in the children and a UIButton with a UISprite on the object
			/// itself; the sprite is reset to the normal sprite so a disabled button does not keep
			/// a pressed look.
			/// </summary>
			protected void SetButtonEnable(GameObject inButtonObject, bool inIsEnable)
			{
				inButtonObject.GetComponentInChildren<UILabel>().color = inIsEnable ? LabelDefine.TEXT_COLOR_BUTTON_ENABLE : LabelDefine.TEXT_COLOR_BUTTON_DISABLE;
				var button = inButtonObject.GetComponent<UIButton>();
				button.isEnabled = inIsEnable;
				button.GetComponent<UISprite>().spriteName = button.normalSprite;
			}

			protected void SetReadyButtonGameObjectActive(bool enable)
			{
				if (_readyButtonRoot != null)
				{
					_readyButtonRoot.SetActive(enable);
				}
			}


			#endregion

			#region カード詳細画面

			/// <summary>
			/// Assets are unloaded here only if loading has finished. While loading is still
			/// running, the flag below makes CardLoadCoroutine unload them itself.
			/// </summary>
			public void DeckViewClose()
			{
				UiCardList.SetActive(false);
				if (_loadCardAssetList != null && _finishLoadCardAsset)
				{
					Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadCardAssetList);
					_loadCardAssetList = null;
				}
				_deckViewCloseRequest = true;
			}

			public void DeckCardListView(DeckData deck)
			{
				_deckViewCloseRequest = false;
				UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
				StartCoroutine(CardLoadCoroutine(deck));
			}

			/// <summary>
			/// Rebuilds the deck view and loads its card assets asynchronously. The close request
			/// is checked after the load and again a frame after filling, so a view closed mid-load
			/// never appears and leaves no loaded assets. A null deck or a dropped connection ends
			/// the load without showing the view.
			/// </summary>
			private IEnumerator CardLoadCoroutine(DeckData deck)
			{
				_finishLoadCardAsset = false;
				IsExistLoadCoroutine = true;
				if (deck == null)
				{
					IsExistLoadCoroutine = false;
					yield break;
				}
				var deckList = deck.GetCardIdList();

				// リストをつくりなおす
				string deckName = deck.GetDeckName();
				UiCardList.RemoveData();
				if (ConnectController.IsTwoPick)
				{
					UiCardList.SetDeckName("");
				}
				else
				{
					UiCardList.SetDeckName(deckName);
				}
				// カード詳細を開いた時にバックキーを制御
				bool oldBackKeyEnable = GameMgr.GetIns().GetInputMgr().isBackKeyEnable;
				UiCardList.OnCardDetailOpen = () =>
				{
					GameMgr.GetIns().GetInputMgr().isBackKeyEnable = true;
				};
				UiCardList.OnCardDetailClose = () =>
				{
					GameMgr.GetIns().GetInputMgr().isBackKeyEnable = oldBackKeyEnable;
				};

				if (ConnectController.IsTwoPick)
				{
					if (ConnectController.BattleParameterInstance.IsDisplayTwoPickIcon)
					{
						UiCardList.SetFormatIcon("icon_2pick");
					}

					// 二枚選択カード一覧の名前表記は不要
					UiCardList.SetLabelPositionToNoDeckName();
				}
				else
				{
					UiCardList.SetFormat(deck.Format, _roomDeckList.ConventionDeckList);
				}
				UiCardList.SetClan((CardBasePrm.ClanType)deck.GetDeckClassID());
				if (ConnectController.IsChaosFormat)
				{
					UiCardList.SetClassName(ChaosUtil.GetDeckName(Data.RoomTwoPickInfo.CandidateChaos.SelectedChaosId));
				}

				// The list is loaded before any card is added, because adding scroll items needs
				// their assets.
				_loadCardAssetList = UiCardList.GetLoadFileList(deckList as List<int>);
				yield return StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(_loadCardAssetList));
				_finishLoadCardAsset = true;

				if (_deckViewCloseRequest)
				{
					UIManager.GetInstance().closeInSceneCenterLoading(true);
					Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadCardAssetList);
					_loadCardAssetList = null;
					IsExistLoadCoroutine = false;
					yield break;
				}

				if (!IsConnectControllerActive())
				{
					IsExistLoadCoroutine = false;
					yield break;
				}

				if (ConnectController.IsTwoPick)
				{
					// Two Pick cards are re-sorted with the default card master before display;
					// other decks keep their stored order.
					deckList = UIManager.GetInstance().getUIBase_CardManager().SortIDList(deckList, CardMaster.CardMasterId.Default);
				}
				
				foreach (int id in deckList)
				{
					UiCardList.addScrollItem(id);
				}

				yield return null;

				if (_deckViewCloseRequest)
				{
					UIManager.GetInstance().closeInSceneCenterLoading(true);
					IsExistLoadCoroutine = false;
					yield break;
				}
				UiCardList.SetActive(true);
				UIManager.GetInstance().closeInSceneCenterLoading(true);
				IsExistLoadCoroutine = false;
			}

			#endregion

			/// <summary>
			/// Enables or disables every footer button and the top bar back button together;
			/// SetReady uses it to stop navigation while ready.
			/// </summary>
			protected void SetFooterBackBtnEnable(bool in_Enable)
			{
				var footer = UIManager.GetInstance()._Footer;
				for (int i = 0; i < footer._underButtons.Length; i++)
				{
					footer.SetButtonEnableColorChange(i, in_Enable);
				}

				if (TopBar != null)
				{
					TopBar.SetBackButtonEnable(in_Enable);
				}
			}


			public DialogBase CreateDialog(string title, string msg, GameObject setObject = null)
			{
				CloseAllDialog();
				DialogBase dialog = RoomConnectController.RoomDialog.CreateDialog(title, msg, setObject);
				return dialog;
			}

			/// <summary>
			/// Visitors outside tournaments see leave-room texts, and everyone else sees release
			/// texts. A subclass message from GetAlternativeChangeSceneDialogText replaces the
			/// default body in both cases. Confirming runs ExitOrRelease and then the optional
			/// callback.
			/// </summary>
			public void CreateChangeSceneDialog(UIManager.ViewScene in_NextScene, UIManager.ChangeViewSceneParam in_Param = null, Action in_MoveCallBack = null)
			{
				var text = Data.SystemText;
				CloseAllDialog();

				var message = GetAlternativeChangeSceneDialogText();
				
				if ((ConnectController.PositionModeValue == RoomConnectController.PositionMode.VISITOR) &&
					!IsTournament)
				{
					var leaveMessage = message ?? text.Get("RoomBattle_0034");
					DialogBase dialog = this.CreateDialog(text.Get("RoomBattle_0025"), leaveMessage);
					dialog.SetButtonText(text.Get("RoomBattle_0038"));
					dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
					dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_CANCEL_TRANS;
					dialog.onPushButton1 = () =>
					{
						ExitOrRelease(UIManager.GetInstance().ChangeViewScene, in_NextScene, in_Param);
						if (in_MoveCallBack != null)
						{
							in_MoveCallBack();
						}
					};
				}
				else
				{
					var leaveMessage = message ?? text.Get("RoomBattle_0036");
					DialogBase dialog = this.CreateDialog(text.Get("RoomBattle_0035"), leaveMessage);
					dialog.SetButtonText(text.Get("RoomBattle_0037"));
					dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
					dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_CANCEL_TRANS;
					dialog.onPushButton1 = () =>
					{
						ExitOrRelease(UIManager.GetInstance().ChangeViewScene, in_NextScene, in_Param);
						if (in_MoveCallBack != null)
						{
							in_MoveCallBack();
						}
					};
				}
			}

			/// <summary>
			/// Ended tournaments get their own leave message; null tells the caller to use its
			/// default.
			/// </summary>
			protected virtual string GetAlternativeChangeSceneDialogText()
			{
				if (IsTournamentRoomEnd())
				{
					return Data.SystemText.Get("Gathering_Room_0004");
				}
				return null;
			}

			#region 決定ボタン

			/// <summary>
			/// The base version always reports success and sends Ready when a controller exists; an
			/// override returning false makes OnBtnReady show the gathering error dialog instead of
			/// marking ready.
			/// </summary>
			protected virtual bool SendReady()
			{
				if (IsRoomReadyComplete)
				{
					return true;
				}
				if (ConnectController != null)
				{
					ConnectController.OwnCtrl.Ready();
				}
				return true;
			}

			/// <summary>
			/// The sound plays even when sending fails, and SetReady(true) runs only after a
			/// successful send.
			/// </summary>
			public void OnBtnReady(GameObject g)
			{
				if (IsRoomReadyComplete)
				{
					return;
				}

				bool sended = SendReady();
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
				if (!sended)
				{
					if (IsGathering)
					{
						ConnectController.OwnCtrl.OnGatheringErrorCloseOrExitWithDialog(
							Data.SystemText.Get("ErrorHeader_5304"),
							Data.SystemText.Get("Error_5304"),
							UIManager.ViewScene.MyPage);
					}
					return;
				}
				SetReady(true);
			}

			private void OnClickTournamentExitButton(GameObject obj)
			{
				var text = Data.SystemText;
				DialogBase dialog = this.CreateDialog(text.Get("RoomBattle_0035"), text.Get("Gathering_Room_0004"));
				dialog.SetButtonText(text.Get("RoomBattle_0037"));
				dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
				dialog.ClickSe_Btn1 = Se.TYPE.SYS_BTN_CANCEL_TRANS;
				dialog.onPushButton1 = () =>
				{
					UIManager.ViewScene scene;
					UIManager.ChangeViewSceneParam param;
					GetBackSceneAndParam(out scene, out param);

					ExitOrRelease(UIManager.GetInstance().ChangeViewScene, scene, param);
				};
			}

			/// <summary>
			/// Ignored once the room is ready or matching, while a cancel is already pending, or in
			/// auto mode. The ready state is dropped only when the server replies through
			/// SuccessCancelReady; until then the button stays grey.
			/// </summary>
			private void OnBtnCancelReady(GameObject g)
			{
				if (_isRoomReady || _isMatchingStart || _isWaitSetupCancel)
				{
					return;
				}
                if (isNeedAuto)
                {
                    return;
                }
                if (IsExistOppo)
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
				}
				ConnectController.OwnCtrl.CancelReady();
				_isWaitSetupCancel = true;
				UIManager.SetObjectToGrey(m_btnCancelReady.gameObject, true);
			}

			/// <summary>
			/// Acts only while a cancel is pending, so an unrelated setup-cancel event does not
			/// reset readiness.
			/// </summary>
			private void SuccessCancelReady()
			{
				if (_isWaitSetupCancel)
				{
					SetReady(false);
					_isWaitSetupCancel = false;
					UIManager.SetObjectToGrey(m_btnCancelReady.gameObject, false);
				}
			}

			/// <summary>
			/// The loop continues while either condition holds, so the button stays grey for at
			/// least WAIT_CANCEL_READY_TIME and until setup complete is received. If the reply
			/// arrives after 0.3 s, it still waits until 1.0 s; if it arrives at 2.5 s, the grey
			/// lasts 2.5 s.
			/// </summary>
			private IEnumerator WaitCancelReadyCoroutine()
			{
				float timer = 0.0f;
				UIManager.SetObjectToGrey(m_btnCancelReady.gameObject, true);
				while (timer <= WAIT_CANCEL_READY_TIME || !_isReceiveSetupComplete)
				{
					timer += Time.deltaTime;
					yield return null;
				}
				if (m_btnCancelReady != null && m_btnCancelReady.gameObject != null)
				{
					UIManager.SetObjectToGrey(m_btnCancelReady.gameObject, false);
				}
			}

			/// <summary>
			/// Reports false only when a BoxCollider exists and is disabled; a missing collider
			/// counts as enabled.
			/// </summary>
			private bool NtIsCancelBtnEnble()
			{
				var isEnableCancel = true;
				BoxCollider boxCollider = m_btnCancelReady.gameObject.GetComponent<BoxCollider>();
				if (boxCollider != null && !boxCollider.enabled)
				{
					isEnableCancel = boxCollider.enabled;
				}
				return isEnableCancel;
			}

			#endregion

			#region ワールドメソッド

			/// <summary>
			/// Per-frame order: offline matching update, at most one UI refresh request, the
			/// matching and timeout check, then the room dialog queue.
			/// </summary>
			protected virtual void Update()
			{
				if (_matchingInstance != null)
				{
					_matchingInstance.UpdateOffLineMatching();
				}
				if (_isUpdateUIRequest)
				{
					_isUpdateUIRequest = false;
					RunUpdateUIRequest();
				}
				
				CheckMatching();
				RoomConnectController.RoomDialog.DispDialog();
			}

			/// <summary>
			/// Starts matching only when room ready, view scene finished and no card load is
			/// running. Otherwise, while connected, it re-sends Ready in fast competitions and
			/// counts the idle timeout. The early return for exempt roles also skips OnMonoUpdateNt
			/// and the watch-update start for that frame.
			/// </summary>
			private void CheckMatching()
			{
				if (!_isMatchingStart)
				{
					if (_isRoomReady)
					{
						if (_isFinishReadyViewScene && !IsExistLoadCoroutine)
						{
							OnRoomReady();
						}
					}
					else if (IsConnectControllerActive())
					{
                        if (OCFastCompetitionManager.GetInstance() != null && OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
						{
							if (m_btnCancelReady != null && m_btnCancelReady.gameObject.activeSelf)
							{
								if (!NtIsCancelBtnEnble())
								{
									// The timer grows only while the cancel button is visible and
									// its collider is disabled, so Ready is re-sent after 30 s
									// without a setup-complete unlock and the timer then restarts.
									_ntReSendSetupTimer += RealTime.deltaTime;
									if (_ntReSendSetupTimer >= NT_SETUPCOMPLETE_TIMEOUT_TIME
										&& ConnectController.OwnCtrl != null)
									{
										(ConnectController.OwnCtrl as PlayerControllerForOwn).Ready();
										_ntReSendSetupTimer = 0.0f;
                                        BrivoRix.NtDRPF.SendOCFastReSendSetupcompleteLog("SendOCFastReSendSetupcompleteLog 01");
									}
								}
								else
								{
									_ntReSendSetupTimer = 0.0f;
								}
							}
							else
							{
								_ntReSendSetupTimer = 0.0f;
							}
						}

						if (_timeoutFlg)
						{
							// Visitors outside tournaments, and tournaments that do not request
							// the check, are exempt from the idle timeout.
							if ((!IsTournament && (ConnectController.PositionModeValue == RoomConnectController.PositionMode.VISITOR)) ||
								(IsTournament && !ConnectController.IsTournamentTimeOutCheack))
 							{
								return;
							}

							_timer += RealTime.deltaTime;
							if (_timer >= TIMEOUT_TIME)
							{
								_timeoutFlg = false;
								IsTimeoutRelease = true;
								// Timeout exits without an immediate scene change; once the exit
								// completes, a dialog explains it and closing that dialog
								// navigates back.
								ExitOrRelease(null, UIManager.ViewScene.MyPage, null, () =>
								{
									CreateDialog(Data.SystemText.Get("Common_0021"), Data.SystemText.Get("RoomBattle_0026")).OnClose = () =>
									{
										UIManager.ViewScene scene;
										UIManager.ChangeViewSceneParam param;
										GetBackSceneAndParam(out scene, out param);
										UIManager.GetInstance().ChangeViewScene(scene, param);
									};
								});
							}
						}
					}
				}

				//NT
				OnMonoUpdateNt();

				// The watch-data poller starts once, when watching outside an active competition;
				// the stored handle stops it from being started again.
				if (OCFastCompetitionManager.GetInstance().IsWatchBattle 
						&& !OCFastCompetitionManager.GetInstance().IsInOCFastCompetition()
						&& updateWatchCor == null)
				{
					updateWatchCor = StartCoroutine(UpdateWatchData());
				}
			}
			
			/// <summary>
			/// 观战模式，5秒更新一次卡组
			/// </summary>
			IEnumerator UpdateWatchData()
			{
				while (true)
				{
					if (ConnectController != null)
					{
                        int ownerID = ConnectController.OwnCtrl.Target.ViewerId;
                        int oppoID = ConnectController.OppoCtrl.Target.ViewerId;

						if (ownerID > 0 || oppoID > 0)
						{
							var manager = OCFastCompetitionManager.GetInstance();

							var infoTask = new OCFastCompetitionRoomInfoTask();
							infoTask.SetParameter(manager.OCFastRoomId, 0);
							infoTask.SkipAllCuteResultCodeCheckErrorPopup();
							infoTask.SkipCuteTimeOutPopup();
							infoTask.SkipCuteHttpStatusErrorPopup();


							StartCoroutine(Cute.Toolbox.NetworkManager.Connect(infoTask,
								(CuteInfo) =>
								{
									manager.UpdateWatchRoomInfo(false);
									manager.callProtocolListener(OCFastCompetitionManager.EventType.ROOM_INFO, null);
									if (ownerID > 0)
									{
										if (manager.IsPlayerInTableAndRoundFinish(ownerID))
										{
											manager.returnToOCFastScene();
										}
									}
									else
									{
										if (manager.IsPlayerInTableAndRoundFinish(oppoID))
										{
											manager.returnToOCFastScene();
										}
									}

								}, null, null, true, false, false));
						}
					}

					yield return new WaitForSeconds(watchUpdateTime);
				}
			}

			#endregion


			/// <summary>
			/// Hands the room over to matching: it stops timeouts, dialogs and the alive check and
			/// switches loading screens. For watched Two Pick rooms it records the battle type and
			/// format. It then feeds matching the selected class and deck and flips the flags so
			/// this runs only once.
			/// </summary>
			private void OnRoomReady()
			{
				_timeoutFlg = false;
				CloseAllDialog();
				NetworkUI.GetInstance().CloseErrorDialog();

				if (ConnectController.OwnCtrl != null && ConnectController.OwnCtrl is PlayerControllerForOwn)
				{
					((PlayerControllerForOwn)ConnectController.OwnCtrl).StopEscapeRoomReceiveCorutineAndCloseDialog();
				}
				FriendTaskClass.DialogStop();
				if ((BattleParameterInstance.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick) && ConnectController.IsWatch)
				{
					GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomTwoPick;
					GameMgr.GetIns().GetDataMgr().TwoPickFormat = BattleParameterInstance.TwoPickFormat;
				}

				_roomConnectChecker.StopAlive();
				
				UIManager.GetInstance().createInSceneLoadingMatching(true);
				UIManager.GetInstance().closeInSceneLoading(true);

				UIManager.GetInstance().LoadingViewManager.isShowMatchingHead(false);

				// ルームの一部が破棄された後でもマッチングは処理できるように破棄の前に値を保存する
				Int32 classId = GameMgr.GetIns().GetDataMgr().GetPlayerClassId();
				Int32 deckId = GameMgr.GetIns().GetDataMgr().GetSelectDeckId();
				Boolean isDefDeck = GameMgr.GetIns().GetDataMgr().GetSelectDefDeck();

				_matchingInstance.FirstSetting(classId, deckId, isDefDeck);

				if (ConnectController.NetworkAgent != null)
				{
					// Acknowledgement callbacks into this room are cut off once matching owns the
					// connection.
					ConnectController.NetworkAgent.OnAck = null;
				}
				_isRoomReady = false;
				_isMatchingStart = true;
				if (IsConnectControllerActive())
				{
					ConnectController.FormatEventHandler.OnMatchingStart();
				}
				OnMatchingStart();
			}

			#region イベント設定処理

			/// <summary>
			/// Marks the next room entry as a return from battle.
			/// </summary>
			public static void OnAlreadySetup()
			{
				_isReturnFromBattle = true;
			}

			/// <summary>
			/// Stores a snapshot of the opponent's display data so it can be restored if they left
			/// during the battle; isOwner chooses whether the snapshot is a RoomOwner or a
			/// RoomVisitor.
			/// </summary>
			public static void SettingOpponentDispData(bool isOwner,
				string name,
				long Emblem,
				int degree,
				string contry,
				int rank,
				bool isOfficialUser,
				int highFormatRank,
                int ntHonourId
				)
			{
				if (isOwner)
				{
					saveOpponentData = new RoomOwner();
				}
				else
				{
					saveOpponentData = new RoomVisitor();
				}
				saveOpponentData.Name = name;
				saveOpponentData.Emblem = Emblem;
				saveOpponentData.Degree = degree;
				saveOpponentData.Country = contry;
				saveOpponentData.Rank = rank;
				saveOpponentData.IsOfficialUser = isOfficialUser;
				saveOpponentData.HighFormatRank = highFormatRank;
                saveOpponentData.NtHonour = ntHonourId;
            }

            public static void ResetOpponentData()
            {
                saveOpponentData = null;
            }

			/// <summary>
			/// Binds own and opponent callbacks once per instance. Own OnExitRoom is set only when
			/// empty, so a handler already installed, such as ExitOrRelease's, is kept. Subclass
			/// events are attached last through AttachPlayerEvent.
			/// </summary>
			private void AttachEvent()
			{
				if (_isEventSetting)
				{
					return;
				}
				_isEventSetting = true;

				var target = ConnectController.OwnCtrl.Target;

				if (ConnectController.IsWatch)
				{
					// Watchers have no ready step, so the own target's battle start moves straight
					// into the battle through the matching object.
					target.OnStartBattle = () =>
					{
						if (ConnectController.IsWatch)
						{
							LocalLog.SendLastTraceLog();
						}
						_matchingInstance.GotoBattle();
					};
				}

				target.EventHolder.OnReady = () =>
				{
					OnPlayerEventOwnReady();
				};

				target.EventHolder.OnReceiveSetupComplete = () =>
				{
					_isReceiveSetupComplete = true;
				};

				target.EventHolder.OnCancelReady = () =>
				{
					OnPlayerEventOwnReadyCancel();
				};

				target.EventHolder.OnReceiveSetupCancel = () =>
				{
					SuccessCancelReady();
				};

				target.EventHolder.OnSelectDeck = () =>
				{
					UpdateUI();
				};

				// Handles this player leaving the room: it stops the escape dialog and, while
				// connected, clears opponent presence and any pending cancel. It then shows a
				// timeout or leave message and refreshes the first-turn controls.
				target.EventHolder.OnKickRoom = () =>
				{
					((PlayerControllerForOwn)ConnectController.OwnCtrl).StopEscapeRoomReceiveCorutineAndCloseDialog();

					if (IsConnectControllerActive())
					{
						SetExistOpponent(false, true);

						GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_ROOM_OUT);

						if (IsGathering)
						{
							ConnectController.OwnCtrl.CheckGatheringRoom();
						}

						SuccessCancelReady();
						CloseAllDialog();
						string msg;
						if (_roomConnectChecker != null && _roomConnectChecker.IsOpponentTimeout)
						{
							msg = Data.SystemText.Get("RoomBattle_0048");
						}
						else
						{
							//退室したときは切断
							msg = Data.SystemText.Get("RoomBattle_0045");
						}
						CreateDialog(Data.SystemText.Get("Common_0021"), msg);
						OnPlayerEventOwnKick();
						FirstTurnSelect.RefreshEnableFirstTurnChange();
					}
				};

				if (target.EventHolder.OnExitRoom == null)
				{
					target.EventHolder.OnExitRoom = () =>
					{
						if (_roomConnectChecker == null)
						{
							return;
						}

						// A watcher sees a notice when the owner leaves unless the disconnect was
						// their own. A visitor with a detected disconnect, or any self-disconnect,
						// tears down the network and goes back. Nothing happens once the connect
						// checker is gone.
						if (ConnectController.PositionModeValue == RoomConnectController.PositionMode.WATCHER && !ConnectController.IsDisconnectSelf)
						{
							GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_ROOM_OUT);

							CreateDialog(Data.SystemText.Get("Common_0021"), Data.SystemText.Get("RoomBattle_0048"));

							OnChangeExistOwner(false);
						}
						else if ((ConnectController.PositionModeValue == RoomConnectController.PositionMode.VISITOR && _roomConnectChecker.IsDispOpponentDisconnect)
								 || (ConnectController.PositionModeValue == RoomConnectController.PositionMode.VISITOR && _roomConnectChecker.IsSelfDisconnect)
								 || ConnectController.IsDisconnectSelf)
						{
							UIManager.GetInstance().closeInSceneLoading(true);
							DialogBase dialog = ReleaseNetworkAndCreateExitDialog(Data.SystemText.Get("Common_0021"), Data.SystemText.Get("RoomBattle_0049"));
							SettingDialogCloseToGoBackScene(dialog);
						}
					};
				}

				target.EventHolder.OnForceCloseRoom = () =>
				{
					DialogBase dialog = ReleaseNetworkAndCreateExitDialog(Data.SystemText.Get("Common_0021"), Data.SystemText.Get("RoomBattle_0026"));
					dialog.OnClose = () =>
					{
						ForceCloseRoom();
					};
				};

				target.EventHolder.OnEmote = (int id) =>
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
					UpdateUI();
					PlayerPrefsWrapper.SetValue(
						PlayerPrefsWrapper.ROOM_MATCH_EMOTE_MINE, id);
				};

				// First-turn changes are saved so SetupReturnFromBattle can restore them after a
				// battle.
				target.EventHolder.OnFirstTurn = (RoomConnectController.FirstTurn turn) =>
				{
					FirstTurnSelect.UpdateFirstTurnSetting(turn);
					PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.ROOM_MATCH_OWNER_IS_FIRST_TURN, (int)turn);
				};

				target.EventHolder.OnEnterRoom = () =>
				{
					if (ConnectController.IsReceivedInitWatch)
					{
						GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_ROOM_IN);
					}
					OnChangeExistOwner(true);
				};

				var oppoTarget = ConnectController.OppoCtrl.Target;

				oppoTarget.EventHolder.OnReady = () =>
				{
					OnPlayerEventOpponentReady();
					FirstTurnSelect.RefreshEnableFirstTurnChange();
				};

				oppoTarget.EventHolder.OnCancelReady = () =>
				{
					OnPlayerEventOpponentReadyCancel();
					FirstTurnSelect.RefreshEnableFirstTurnChange();
				};


				oppoTarget.EventHolder.OnSelectDeckOpen = () =>
				{
					OnPlayerEventOpponentSelectDeckOpen();
				};

				// Visitors outside tournaments skip presence and emote handling here. For others,
				// the opponent's emote is reset, a ready player is un-readied and their last emote
				// is re-sent. Friend and guild flags are saved whenever the own controller is
				// PlayerControllerForOwn.
				oppoTarget.EventHolder.OnEnterRoom = () =>
				{
					if (ConnectController.PositionModeValue != RoomConnectController.PositionMode.VISITOR || IsTournament)
					{
						SetExistOpponent(true, true);
						PlayerPrefsWrapper.SetValue(
							PlayerPrefsWrapper.ROOM_MATCH_EMOTE_ENEMY,
							-1);
						if (IsReady)
						{
							ConnectController.OwnCtrl.CancelReady();
						}
						GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_ROOM_IN);

						if (ConnectController.OwnCtrl.Target.LastEmoteId !=
							-1)
						{
							ConnectController.OwnCtrl.Emote(ConnectController.OwnCtrl.Target.LastEmoteId);
						}
						OnPlayerEventOpponentEnterRoom();
					}

					if (ConnectController.OwnCtrl is PlayerControllerForOwn)
					{
						PlayerPrefsWrapper.SetValue(
							PlayerPrefsWrapper.ROOM_MATCH_ENEMY_IS_FRIEND,
							ConnectController.OppoCtrl.Target.IsFriend ? 1 : 0);
						PlayerPrefsWrapper.SetValue(
							PlayerPrefsWrapper.ROOM_MATCH_ENEMY_IS_SAME_GUILD,
							ConnectController.OppoCtrl.Target.IsSameGuildMember ? 1 : 0);
						PlayerPrefsWrapper.SetValue(
							PlayerPrefsWrapper.ROOM_MATCH_ENEMY_IS_JOIN_GUILD,
							ConnectController.OppoCtrl.Target.IsJoinGuild ? 1 : 0);
					}
				};

				// When the opponent leaves, presence is cleared with events, a pending cancel
				// completes and the exit notice is shown.
				oppoTarget.EventHolder.OnExitRoom = () =>
				{
					SetExistOpponent(false, true);

					if (IsGathering)
					{
						ConnectController.OwnCtrl.CheckGatheringRoom();
					}

					SuccessCancelReady();
					CreateDialog(Data.SystemText.Get("Common_0021"), Data.SystemText.Get("RoomBattle_0048"));
					OnPlayerEventOpponentExit();
					FirstTurnSelect.RefreshEnableFirstTurnChange();
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_ROOM_OUT);
				};

				// Being kicked sets IsReceiveExitRoom, shows an exit dialog that returns to the
				// previous scene and destroys the card detail object.
				oppoTarget.EventHolder.OnKickRoom = () =>
				{
					CloseLoadingScene();

					IsReceiveExitRoom = true;
					CloseAllDialog();
					DialogBase dialog = ReleaseNetworkAndCreateExitDialog(Data.SystemText.Get("Common_0021"), Data.SystemText.Get("RoomBattle_0046"));
					SettingDialogCloseToGoBackScene(dialog);
                    Destroy(CardDetail.gameObject);
				};

				oppoTarget.EventHolder.OnCloseRoom = () =>
				{
					CreateReleaseRoomDialog();
				};

				oppoTarget.EventHolder.OnForceCloseRoom = () =>
				{
					CloseLoadingScene();

					DialogBase dialog = ReleaseNetworkAndCreateExitDialog(Data.SystemText.Get("Common_0021"), Data.SystemText.Get("RoomBattle_0026"));
					dialog.OnClose = () =>
					{
						ForceCloseRoom();
					};
				};

				oppoTarget.EventHolder.OnEmote = (int id) =>
				{
					PlayerPrefsWrapper.SetValue(
						PlayerPrefsWrapper.ROOM_MATCH_EMOTE_ENEMY, id);
					UpdateUI();
				};

				oppoTarget.EventHolder.OnFirstTurn = (RoomConnectController.FirstTurn turn) =>
				{
					FirstTurnSelect.UpdateFirstTurnSetting(turn);
					PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.ROOM_MATCH_OWNER_IS_FIRST_TURN, (int)turn);
				};

				// Only flags readiness; CheckMatching starts matching on a later frame once the
				// view scene and card loads are done. Stocked data is cleared so pre-battle
				// messages do not reach the battle.
				oppoTarget.EventHolder.OnRoomReady = () =>
				{
					_isRoomReady = true;

					// 対戦開始設定なので受信データのクリアを行う
					ConnectController.NetworkAgent.ClearStockEmitData();
				};

				AttachPlayerEvent();

			}

			private void CloseLoadingScene()
			{
				UIManager.GetInstance().closeInSceneCenterLoading(true);
				UIManager.GetInstance().closeInSceneLoading(true);
			}


			/// <summary>
			/// Used when the owner closes the room: clears presence, shows the release dialog with
			/// back-scene navigation and then calls the subclass OnCloseRoom hook.
			/// </summary>
			public void CreateReleaseRoomDialog()
			{
				SetExistOpponent(false, true);

				IsReceiveExitRoom = true;
				CloseLoadingScene();
				CloseAllDialog();
				DialogBase dialog = ReleaseNetworkAndCreateExitDialog(Data.SystemText.Get("Common_0021"), Data.SystemText.Get("RoomBattle_0026"));
				SettingDialogCloseToGoBackScene(dialog);
				OnCloseRoom();
			}

			#endregion

			/// <summary>
			/// Static helpers that set the current instance's IsDialogLoading flag and do nothing
			/// when no room is initialized.
			/// </summary>
			public static void StartDialogLoading()
			{
				if (GetInstance() != null)
				{
					GetInstance().IsDialogLoading = true;
				}
			}

			public static void FinishDiloagLoading()
			{

				if (GetInstance() != null)
				{
					GetInstance().IsDialogLoading = false;
				}
			}

			/// <summary>
			/// Uses error code 5304 and MyPage as the destination, matching the gathering error in
			/// OnBtnReady.
			/// </summary>
			public void OnGatheringDeckListIsEmpty()
			{
				ConnectController.OwnCtrl.OnGatheringErrorCloseOrExitWithErrorDialog(
					5304, UIManager.ViewScene.MyPage);
			}

			public DeckData GetDeckByDeckId(int deckId)
			{
				return _roomDeckList.GetDeckByDeckId(this, deckId);
			}

			/// <summary>
			/// 選択中のデッキデータを適用可能なデータで受け取り、切り分けて適用します
			/// </summary>
			/// <param name="deck">受け取る選択中のデッキ</param>
			public void SetBattleDeckData(DeckData deck)
			{
				DataMgr data = GameMgr.GetIns().GetDataMgr();
				data.SetSelectDefDeck(deck.IsDefaultDeck());
				data.SetSelectDeckId(deck.GetDeckID());
				data.SetPlayerCharaIdBySkinId(deck.GetSkinId());
				data.SetCurrentDeckData(deck.GetCardIdList());
				data.SetPlayerSleeveId(deck.GetDeckSleeveID());
				Format format = (BattleParameterInstance.DeckFormat == Format.PreRotation) ? Format.PreRotation : deck.Format;
				data.SetSelectDeckFormat(format);
				data.SetIsPreBuildDeck(deck.IsDeckAttributeMatch(DeckAttributeType.BuildDeck));
			}

            /// <summary>
            /// Static dialog with back-to-title as its only button, shown at a raised panel depth
            /// and with the fade button disabled, so the player cannot stay in the room.
            /// </summary>
            public static void ExitFailuredErrorDialog()
            {
                DialogBase dialog = UIManager.GetInstance().CreateDialogClose(true);
                dialog.SetSize(DialogBase.Size.M);
                dialog.SetTitleLabel(Data.SystemText.Get("ErrorHeader_0014"));
	            dialog.SetText(Data.SystemText.Get("Error_0014"), false);
                dialog.AddButton(DialogBase.ButtonType.BackToTitle, true, null);
                dialog.SetPanelDepth(5000);
                dialog.SetFadeButtonEnabled(false);
            }

            /// <summary>
            /// When set, OnBtnCancelReady ignores taps.
            /// </summary>
            public void setIsNeedAutoNt(bool value)
            {
				isNeedAuto = value;
            }

            /// <summary>
            /// Waits while an own API call is in flight so it is not cut off, then destroys room
            /// info. Touch is restored and the return flag cleared even when there is no
            /// controller.
            /// </summary>
            public static IEnumerator DestoryMyRoomInfoCoroutineNt()
            {
                if (ConnectController != null)
                {
                    yield return new WaitWhile(() => {
                        return IsConnectControllerActive() && ConnectController.OwnCtrl.IsConnectingAPI;
                    });

                    DestroyMyRoomInfo();
                }
                _isReturnFromBattle = false;
                UIManager.GetInstance().offNotTouch();
            }


            #region|■□■_NTフレンド機能_■□■|
            /// <summary>
            /// Per-frame hook called from CheckMatching, after the timeout logic.
            /// </summary>
            protected virtual void OnMonoUpdateNt() { }

			[SerializeField]
			private GameObject _ntGuildInvitePrefab;
			[SerializeField]
			private GameObject _ntGuildAndFriendInvitePrefab;

			/// <summary>
			/// Static so it survives a battle. Initialize assigns it, OnRoomReady uses it, and
			/// DestroyMyRoomInfo and OnSoftwareReset clear it.
			/// </summary>
			protected static Matching _matchingInstance;
			/// <summary>
			/// Seconds the cancel button may stay locked in a fast competition before Ready is sent
			/// again.
			/// </summary>
			private const float NT_SETUPCOMPLETE_TIMEOUT_TIME = 30f;
			private float _ntReSendSetupTimer;
			private Coroutine updateWatchCor;
			protected bool isNeedAuto;


            public RoomInviteFriend GetRoomInviteFriendClass()
            {
                return RoomInviteFriendClass;
            }
			#endregion
		}
	}
}
