/*
 * Drives one Player through room-match actions and the network requests behind them. The base
 * action methods forward to Target, which updates its state and raises events on its
 * RoomEventHolder; most are virtual so subclasses can replace them. ConnectAPI runs a request as a
 * coroutine on the BattleCoroutine singleton. It keeps IsConnectingAPI true and blocks room dialog
 * creation while the request runs, and it routes server error codes to ServerError. ServerError
 * and the OnGatheringError methods close or leave the room, depending on ownership and tournament
 * mode, then show a dialog whose button leads to a chosen scene. Win counts and turn order from
 * room messages are applied here as well.
 */
using System;
using Cute;
using Wizard.ErrorDialog;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;

namespace Wizard.RoomMatch
{
    /// <summary>
    /// Both controllers of a room share one RoomConnectController, and ParseWinCount reaches both
    /// of them through it.
    /// </summary>
    public abstract class PlayerController
    {
        /// <summary>
        /// ルーム戦で使用する
        /// </summary>
        public enum ROOM_URI
        {
            /// <summary>再入室する</summary>
            Reenter,

            /// <summary>ルームを作成する</summary>
            RoomCreate,

            /// <summary>ルームに入室する</summary>
            RoomEntry,

            /// <summary>ギャザリングのルームに入室する</summary>
            GatheringEntry,

            /// <summary>準備完了する</summary>
            SetupComplete,

            /// <summary>準備取消する</summary>
            SetupCancel,

            /// <summary>ルーム内待機状態かどうか</summary>
            CheckGatheringRoom,

            /// <summary>キックする</summary>
            Kick,

            /// <summary>退席する</summary>
            Leave,

            /// <summary>ルーム解除する</summary>
            Release,

            /// <summary>強制ルーム解除する</summary>
            ForceRelease,

            /// <summary>デッキ選択中のデータを送信する</summary>
            DeckSelect,

            /// <summary>デッキ選択完了する</summary>
            DeckConfirm,

            /// <summary>2pickのデッキ構築を開始する</summary>
            BeginCreateDeck,

            /// <summary>2pickのクラスを確定する</summary>
            SelectClass,

            /// <summary>2pickのカードセットを確定する</summary>
            SelectCardSet,

            /// <summary>デッキを登録する</summary>
            DeckEntry,

            /// <summary>BAN指定する</summary>
            DeckBan,

            /// <summary>リマッチを申請する</summary>
            Rematch,

            /// <summary>先攻後攻を指定する</summary>
            TurnSelect,

            /// <summary>対戦相手のデッキ変更の受け取り</summary>
            DeckNotify,

            /// <summary>ルーム情報の変更を通知受け取り</summary>
            RoomNotify,

            /// <summary>スタンプ送受信</summary>
            ChatStamp,

            /// <summary>ルームにいることを相手に通知する</summary>
            RoomReady,

            /// <summary>リカバリー時にルーム情報を取得する</summary>
            RecoveryRoom
        }

        /// <summary>対戦後のルーム強制終了時に発生するエラーコード（マルチデッキ時）</summary>
        private const int ERROR_KICK_AND_DECK_ENTRY_SAME_TIME = 1761;

        /// <summary>対戦後のルームでデッキ選択時に発生するエラーコード（マルチデッキ時）</summary>
        private const int ERROR_DECK_RESET = 1757;

        /// <summary>対戦回数とデッキ数が一致しない</summary>
        private const int ERROR_BO3_DECK_COUNT = 4002;

        /// <summary>
        /// 通信操作対象のプレイヤー
        /// </summary>
        public Player Target { get; private set; }

        /// <summary>
        /// RoomConnectController
        /// </summary>
        protected RoomConnectController _roomConnectController;

        /// <summary>
        /// API接続中かどうか
        /// </summary>
        public bool IsConnectingAPI;

        /// <summary>
        /// API接続用コルーチン
        /// </summary>
        private UnityEngine.Coroutine _connectAPICoroutine;

        /// <summary>
        /// ルームバトル用サーバーに接続中かどうか
        /// </summary>
        protected bool _isWhileInitializeRoomBattleServer;

        /// <summary>
        /// ルーム作成・入室リクエスト中かどうか
        /// </summary>
        protected bool _isWhileCreateOrEnterRoomServer;

        /// <summary>
        /// Target has a private setter, so after construction only SetNewTarget can replace it.
        /// </summary>
        public PlayerController(Player target, RoomConnectController room)
        {
            Target = target;
            _roomConnectController = room;
        }

        /// <summary>
        /// The new player takes over the old one's EventHolder instance and OnStartBattle delegate
        /// before becoming Target, so handlers already registered keep firing after the swap. Any
        /// holder the new player had is discarded.
        /// </summary>
        public void SetNewTarget(Player newTarget)
        {
            newTarget.EventHolder = Target.EventHolder;
            newTarget.OnStartBattle = Target.OnStartBattle;
            Target = newTarget;
        }

        public abstract void Init(bool isRecovery);

        public abstract void CreateRoomServer(RoomConnectController room);

        public abstract void InitilizeRoomBattleServer(string roomId);

        /// <summary>
        /// The base forwarding methods below make no checks or network calls; each hands the action
        /// straight to Target.
        /// </summary>
        public virtual void ReadyRoom()
        {
            Target.ReadyRoom();
        }

        /// <summary>
        /// Battle開始時の処理
        /// </summary>
        public virtual void StartBattle()
        {
            Target.StartBattle();
        }

        /// <summary>
        /// Ready送信
        /// </summary>
        public virtual void Ready()
        {
            Target.Ready();
        }

        /// <summary>
        /// Ready受信（自分のレディ開示）
        /// </summary>
        public void ReceiveSelfSetupComplete()
        {
            // Raises the received-setup event only; unlike Ready, it leaves IsReady unchanged.
            Target.ReceiveSelfSetupComplete();
        }

        /// <summary>
        /// レディ解除送信
        /// </summary>
        public virtual void CancelReady()
        {
            Target.CancelReady();
        }

        /// <summary>
        /// 対戦相手がルーム内に居るか確認する
        /// </summary>
        public virtual void CheckGatheringRoom()
        {

        }

        /// <summary>
        /// レディキャンセル受信（自分のレディキャンセル開示）
        /// </summary>
        public void ReceiveSelfSetupCancel()
        {
            Target.ReceiveSelfSetupCancel();
        }

        public virtual void SelectDeck(DeckData deck, bool isDefaultDeck)
        {
            Target.SelectDeck(deck);
        }

        public virtual void SelectDeckOpen()
        {
            Target.SelectDeckOpen();
        }

        public virtual void SelectDeckClose()
        {
            Target.SelectDeckClose();
        }

        public virtual void CreateRoomBattleServer(RoomConnectController room)
        {
            Target.CreateRoom();
        }

        /// <summary>
        /// In this base class, entering through the room server and through the battle server both
        /// end in Player.EnterRoom, which clears readiness.
        /// </summary>
        public virtual void EnterRoomServer(string roomId)
        {
            Target.EnterRoom();
        }

        public virtual void EnterRoomBattleServer()
        {
            Target.EnterRoom();
        }

        /// <summary>
        /// Player.ExitRoom clears readiness, the win count and ViewerId before raising OnExitRoom.
        /// </summary>
        public virtual void ExitRoom(string roomId)
        {
            Target.ExitRoom();
        }

        public virtual void KickRoom()
        {
            Target.KickRoom();
        }

        /// <summary>
        /// In the base class a forced kick raises the same OnKickRoom event as a normal kick.
        /// </summary>
        public virtual void ForceKickRoom()
        {
            Target.KickRoom();
        }

        public virtual void CloseRoom()
        {
            Target.CloseRoom();
        }

        public virtual void ForceCloseRoom()
        {
            Target.ForceCloseRoom();
        }

        public virtual void Emote(int id)
        {
            Target.Emote(id);
        }

        /// <summary>
        /// Stores the number on Target before raising the event, so handlers can read it from the
        /// player as well as from the argument.
        /// </summary>
        public void SetNotifyDeckCreateNumber(int num)
        {
            Target.DeckCreateNumber = num;
            Target.EventHolder.OnSetNotifyDeckCreateNumber.Call(num);
        }

        public virtual void ChangeFirstTurnSetting(int setting)
        {
            // Every setting, random included, overwrites the room's turn order, and listeners get
            // the room's current value.
            var turn = (RoomConnectController.FirstTurn)setting;
            if (turn != RoomConnectController.FirstTurn.RANDOM)
            {
                _roomConnectController.FirstTurnType = turn;
            }
            else
            {
                _roomConnectController.FirstTurnType = RoomConnectController.FirstTurn.RANDOM;
            }
            Target.FirstTurnSetting(_roomConnectController.FirstTurnType);
        }

        #region NetworkConnect

        /// <summary>
        /// Marks a request as in flight and stops room dialogs from being created until it
        /// finishes. The built-in result-code popups are suppressed so that ServerError decides
        /// what is shown.
        /// </summary>
        public void ConnectAPI(BaseTask task, System.Action callback)
        {
            this.IsConnectingAPI = true;
            var callBack = new System.Action<NetworkTask.ResultCode>(code =>
            {
                callback.Call();
            });
            RoomConnectController.RoomDialog.PermissionDialogCreate = false;

            task.SkipAllCuteResultCodeCheckErrorPopup();

            // The handle is kept so Release can stop the coroutine; a second call before the first
            // ends overwrites it, so only the latest request can be stopped.
            _connectAPICoroutine = BattleCoroutine.GetInstance().StartCoroutine(
            Cute.Toolbox.NetworkManager.Connect(task, code =>
            {
                // On completion the flag is cleared before the caller's callback runs, and dialogs
                // are allowed again only after the callback returns.
                this.IsConnectingAPI = false;
                callBack(code);
                RoomConnectController.RoomDialog.PermissionDialogCreate = true;
            }, (NetworkTask.ResultCode error) => { NetWorkConnectError(error); }, (in_ErrorNo) => { ServerError(in_ErrorNo); },
            retryAllErrorFor1Min: true, isFrashErrorWindow: false));
        }

        /// <summary>
        /// Same flow as ConnectAPI, except that a network-level failure also runs failedCallBack
        /// after clearing IsConnectingAPI; server error codes still go to ServerError.
        /// </summary>
        public void ConnectAPIWithFailedCallBack(BaseTask task, System.Action callback, System.Action failedCallBack)
        {
            this.IsConnectingAPI = true;
            var callBack = new System.Action<NetworkTask.ResultCode>(code =>
            {
                callback.Call();
            });
            var failedCallBackConnectErrorCheck = new System.Action<NetworkTask.ResultCode>(code =>
            {
                NetWorkConnectError(code);
                failedCallBack.Call();
            });
            RoomConnectController.RoomDialog.PermissionDialogCreate = false;

            task.SkipAllCuteResultCodeCheckErrorPopup();

            _connectAPICoroutine = BattleCoroutine.GetInstance().StartCoroutine(
            Cute.Toolbox.NetworkManager.Connect(task, code =>
            {
                this.IsConnectingAPI = false;
                callBack(code);
                RoomConnectController.RoomDialog.PermissionDialogCreate = true;
            }, failedCallBackConnectErrorCheck, (in_ErrorNo) => { ServerError(in_ErrorNo); },
            retryAllErrorFor1Min: true, isFrashErrorWindow: false));
        }

        /// <summary>
        /// Stops a pending request coroutine, if there is one, and forgets its handle so that a
        /// repeated call does nothing.
        /// </summary>
        public virtual void Release()
        {
            if (_connectAPICoroutine != null)
            {
                BattleCoroutine.GetInstance().StopCoroutine(_connectAPICoroutine);
                _connectAPICoroutine = null;
            }
        }

        /// <summary>
        /// Handles an error code from the server: it hides the loading screens, then ignores the
        /// error, opens a dialog, or closes or leaves the room before showing one.
        /// </summary>
        private void ServerError(int in_ErrorNo)
        {
            // 共通ロード画面を消す
            UIManager.GetInstance().closeInSceneCenterLoading();
            UIManager.GetInstance().closeInSceneLoading();

            // マルチデッキ訪問者の場合は、対戦後のルームでデッキ情報の送信をした際に発生するエラーを握りつぶす
            if (_roomConnectController.PositionModeValue == RoomConnectController.PositionMode.VISITOR)  // マルチデッキ訪問者側クライアント
            {
                // For a visitor these two codes end here: the request is marked finished and
                // dialogs are allowed again, but ConnectRoomResultType is not set to ERROR and no
                // dialog is shown.
                if (in_ErrorNo == ERROR_KICK_AND_DECK_ENTRY_SAME_TIME || in_ErrorNo == ERROR_DECK_RESET)  // 対戦後のルームで発生するサーバーエラー
                {
                    IsConnectingAPI = false;
                    RoomConnectController.RoomDialog.PermissionDialogCreate = true;

                    return;
                }
            }

            // The deck-count error is flagged on the room and then still falls through to the
            // normal handling below.
            if (in_ErrorNo == ERROR_BO3_DECK_COUNT)
            {
                _roomConnectController.IsEnterErrorDeckCount = true;
            }

            IsConnectingAPI = false;
            _roomConnectController.ConnectRoomResultType = RoomConnectController.ConnectRoomResult.ERROR;

            // Stays null in the branches that build and push their own dialog, so the push at the
            // end is skipped for them.
            DialogBase errorDialog = null;

            // Worked case: code 1751 while on Guild makes this false, and since the code is
            // neither 5304 nor 5311 it gets a plain error dialog with no scene change.
            if (NeedGoToHomeRoomNotFoundError(in_ErrorNo))
            {
                // ROOM_NOT_FOUNDエラーはOKボタンでホームへ戻る
                errorDialog = ErrorDialog.Dialog.Create(in_ErrorNo);
                // The single OK button destroys the stored room info and returns to MyPage.
                errorDialog.SetButtonText(Data.SystemText.Get("System_0010"), null, null);
                errorDialog.onPushButton1 = () =>
                {
                    RoomBase.DestroyMyRoomInfo();
                    UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.MyPage);
                };
            }
            else if (in_ErrorNo == 5304)
            {
                // Code 5304 closes or leaves the room and then shows the error with MyPage as the
                // destination; 5311 does the same with Gathering.
                this.OnGatheringErrorCloseOrExitWithErrorDialog(in_ErrorNo, UIManager.ViewScene.MyPage);
            }
            else if (in_ErrorNo == 5311)
            {
                this.OnGatheringErrorCloseOrExitWithErrorDialog(in_ErrorNo, UIManager.ViewScene.Gathering);
            }
            else
            {
                errorDialog = ErrorDialog.Dialog.Create(in_ErrorNo);
            }

            if (errorDialog != null)
            {
                RoomConnectController.RoomDialog.PushDialogStack(errorDialog);
                RoomConnectController.RoomDialog.PermissionDialogCreate = true;
            }
        }

        /// <summary>
        /// 指定したエラーの場合にホーム画面への遷移を行うかの判断を行う
        /// ギルド、ギャザリング、マイページ、フレンドの場合はここでは画面遷移せずそれぞれの画面でエラーを受け取り表示
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        protected bool NeedGoToHomeRoomNotFoundError(int errorCode)
        {
            //ROOM_NOT_FOUNDエラーの場合、他画面に遷移していたらHomeへ戻らせない(true->Homeへ遷移　false->画面遷移なし)
            if (errorCode == 1751)
            {
                // Scenes listed here handle the error themselves, so only other scenes send the
                // user home.
                switch (UIManager.GetInstance().GetCurrentScene())
                {
                    case UIManager.ViewScene.Guild:
                    case UIManager.ViewScene.Gathering:
                    case UIManager.ViewScene.MyPage:
                    case UIManager.ViewScene.Friend:
                        return false;
                }

                return true;
            }

            // No code other than 1751 is treated as a home-return error.
            return false;
        }

        /// <summary>
        /// ゲーム内ルーム中にエラーが発生した場合のルーム終了処理
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="scene"></param>
        public void OnGatheringErrorCloseOrExitWithDialog(string title, string message, UIManager.ViewScene scene)
        {
            // Touch input stays blocked from here until the close or exit event fires.
            UIManager.GetInstance().OpenNotTouch();
            this.OnGatheringErrorCloseOrExit(() =>
            {
                UIManager.GetInstance().offNotTouch();
                // Clears the room's tournament timeout check before the message dialog appears.
                _roomConnectController.IsTournamentTimeOutCheack = false;

                var dialog = _roomConnectController.RoomUIClass.CreateDialog(title, message);
                dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                dialog.SetSize(DialogBase.Size.S);
                dialog.SetFadeButtonEnabled(false);
                // Leaving the screen waits until the dialog closes: room info is then destroyed
                // and the given scene is opened.
                dialog.OnClose = () =>
                {
                    RoomBase.DestroyMyRoomInfo();
                    UIManager.GetInstance().ChangeViewScene(scene);
                };
                RoomConnectController.RoomDialog.PushDialogStack(dialog);
                RoomConnectController.RoomDialog.PermissionDialogCreate = true;
            });
        }

        /// <summary>
        /// ゲーム内ルーム中にサーバーエラーが発生した時のルーム終了処理
        /// </summary>
        public void OnGatheringErrorCloseOrExitWithErrorDialog(int resultCode, UIManager.ViewScene scene)
        {
            //ルーム作成・入室リクエスト中はExit/Close送れないので、ゲーム内ルームにいなくてもエラーダイアログを表示
            if (_isWhileCreateOrEnterRoomServer)
            {
                // While a create or enter request is in progress, this only creates the error
                // dialog and returns, without closing or leaving the room and without a scene
                // change.
                ErrorDialog.Dialog.Create(resultCode);
                return;
            }

            System.Action createDialog = () =>
              {
                  var errorDialog = ErrorDialog.Dialog.Create(resultCode);
                  errorDialog.SetPanelDepth(5400);
                  errorDialog.onPushButton1 = () =>
                  {
                      RoomBase.DestroyMyRoomInfo();
                      UIManager.GetInstance().ChangeViewScene(scene);
                  };
                  RoomConnectController.RoomDialog.PushDialogStack(errorDialog);
                  RoomConnectController.RoomDialog.PermissionDialogCreate = true;
              };

            // While the battle server is still being initialised, the subclass hook closes or
            // leaves the room and the dialog is shown at once, without waiting for a room event.
            if (_isWhileInitializeRoomBattleServer)
            {
                this.CloseOrExitRoomBeforeInitializeRoomBattleServer();
                createDialog();
                return;
            }

            // In the remaining case the dialog waits for the close or exit event, with touch
            // blocked meanwhile.
            UIManager.GetInstance().OpenNotTouch();
            this.OnGatheringErrorCloseOrExit(() =>
            {
                UIManager.GetInstance().offNotTouch();
                createDialog();
            });
        }

        /// <summary>
        /// ゲーム内ルームを終了する
        /// </summary>
        /// <param name="onCloseOrExit">ルームを終了後コールされるコールバック</param>
        private void OnGatheringErrorCloseOrExit(System.Action onCloseOrExit)
        {
            //トーナメント中かどうか
            var isTournament = false;

            // ①リカバリー中のルーム終了
            var recoveryTask = _roomConnectController.RecoveryTask;
            // During recovery the tournament flag comes from the recovered gathering rules;
            // otherwise it comes from the room UI.
            if (recoveryTask != null && recoveryTask.GatheringInfo != null)
            {
                isTournament = recoveryTask.GatheringInfo.Rule.IsTournament;
            }
            // ②自分が主催のルーム，③相手が主催のルーム
            else
            {
                isTournament = _roomConnectController.RoomUIClass.IsTournament;
            }

            //オーナーかつトーナメントでなければCloseコール、それ以外はExitコール
            if (this.Target.IsOwner && !isTournament)
            {
                // Assigning replaces any OnCloseRoom handler on the shared EventHolder, so this
                // callback runs when the close event is next raised.
                this.Target.EventHolder.OnCloseRoom = onCloseOrExit;
                this.CloseRoom();
            }
            else
            {
                // Guests and tournament owners both take this path: an owner in a tournament exits
                // just like a guest.
                this.Target.EventHolder.OnExitRoom = onCloseOrExit;
                this.ExitRoom(_roomConnectController.RoomID);
            }
        }

        /// <summary>
        /// ゲーム内ルーム中にルーム強制終了を行う
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="scene"></param>
        public void OnGatheringErrorForceCloseWithDialog(string title, string message, UIManager.ViewScene scene)
        {
            UIManager.GetInstance().OpenNotTouch();
            // The handler is installed before ForceCloseRoom runs, because in the base class
            // ForceCloseRoom raises the event synchronously through Target.
            this.Target.EventHolder.OnForceCloseRoom = () =>
            {
                UIManager.GetInstance().offNotTouch();

                var dialog = _roomConnectController.RoomUIClass.CreateDialog(title, message);
                dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                dialog.SetSize(DialogBase.Size.S);
                dialog.SetFadeButtonEnabled(false);
                dialog.OnClose = () =>
                {
                    RoomBase.DestroyMyRoomInfo();
                    UIManager.GetInstance().ChangeViewScene(scene);
                };

                RoomConnectController.RoomDialog.PushDialogStack(dialog);
                RoomConnectController.RoomDialog.PermissionDialogCreate = true;
            };
            this.ForceCloseRoom();
        }

        /// <summary>
        /// ルームバトルサーバーリクエスト前にルームを解除または終了する
        /// </summary>
        protected virtual void CloseOrExitRoomBeforeInitializeRoomBattleServer()
        {

        }

        /// <summary>
        /// A network-level failure only ends the in-flight state; no dialog is shown from here.
        /// </summary>
        private void NetWorkConnectError(NetworkTask.ResultCode error)
        {
            this.IsConnectingAPI = false;
        }

        #endregion

        /// <summary>
        /// Room re-creation and a kick both reset only readiness on Target.
        /// </summary>
        public void OnRoomReCreate()
        {
            Target.Clear();
        }

        public void OnKick()
        {
            Target.Clear();
        }

        /// <summary>
        /// Acts only when the message has ownerWin; it then also reads guestWin and passes both
        /// numbers to both controllers.
        /// </summary>
        protected void ParseWinCount(System.Collections.Generic.Dictionary<string, object> received)
        {
            if (received.ContainsKey("ownerWin"))
            {
                int ownerWin = ConvertValue.ToInt(received["ownerWin"]);
                int guestWin = ConvertValue.ToInt(received["guestWin"]);
                if (_roomConnectController != null && _roomConnectController.OwnCtrl != null)
                {
                    _roomConnectController.OwnCtrl.ReceiveWinCount(ownerWin, guestWin);
                    _roomConnectController.OppoCtrl.ReceiveWinCount(ownerWin, guestWin);
                }
            }
        }

        public void ReceiveWinCount(int ownerWin, int guestWin)
        {
            // Picks this player's count by role: with ownerWin 2 and guestWin 1, the owner's
            // player gets 2 and the guest's player gets 1.
            Target.WinCount = Target.IsOwner ? ownerWin : guestWin;
        }

        /// <summary>
        /// The turnSelect integer is cast to FirstTurn and applied through ChangeFirstTurnSetting,
        /// which subclasses may override.
        /// </summary>
        protected void ParseTurnSelect(System.Collections.Generic.Dictionary<string, object> received)
        {
            if (received.ContainsKey("turnSelect"))
            {
                int turnSelect = ConvertValue.ToInt(received["turnSelect"]);
                ChangeFirstTurnSetting(turnSelect);
            }
        }
    }
}
