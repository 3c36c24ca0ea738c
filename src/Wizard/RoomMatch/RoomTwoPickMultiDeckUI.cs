/*
 * Runs the room screen for a two-pick multi-deck series, where each side picks a 30-card deck and
 * plays a Bo3 or Bo5 series. CreateDisplayPrefabInstance builds the own and opponent panels, using
 * watch variants for spectators, and wires the three buttons. RecoveryRoom and the setup-finish
 * hooks rebuild state after a reconnect or a battle, and UpdateUIBody redraws the panels and
 * buttons from the shared Player state. IsEnableDeckListButton ties these together: it is set once
 * a side has won the series, cleared on opponent entry or rematch, and while it is true the
 * deck-create button and own deck view stay hidden. _deckListDialog holds the open result dialog
 * so that rematch, reset and kick handlers can close it.
 */
using System.Collections;
using System.Collections.Generic;
using Cute;
using UnityEngine;

namespace Wizard.RoomMatch
{
    /// <summary>
    /// 2Pick Multi Deck 用の部屋画面 UI
    /// </summary>
    public class RoomTwoPickMultiDeckUI : RoomTwoPickUICommon
    {
        // Inspector
        [SerializeField] private GameObject _deckCreateButtonRoot = null;

        /// <summary>
        /// Reached through _deckCreateButtonRoot; UpdatePickStartbutton shows it greyed when there
        /// is no valid opponent and active only when no deck is selected and the series is
        /// undecided.
        /// </summary>
        [SerializeField] private GameObject _deckCreateButtonObj = null;

        [SerializeField] private GameObject _deckListButtonObj = null;

        /// <summary>
        /// Shown by UpdateCenterButton only after a side has won the series, and greyed while this
        /// side is waiting on the other's rematch answer.
        /// </summary>
        [SerializeField] private GameObject _rematchButtonObj = null;

        /// <summary>
        /// Panels used when this client holds a player's control; the _watch prefabs below replace
        /// them for spectators.
        /// </summary>
        [SerializeField] private GameObject _playerDisplayPrefab = null;

        [SerializeField] private GameObject _enemyDisplayPrefab = null;

        [SerializeField] private GameObject _watchPlayerDisplayPrefab = null;

        [SerializeField] private GameObject _watchEnemyDisplayPrefab = null;

        /// <summary>
        /// Instantiated as the body of the dialog built in OpenDeckListDialog; it must carry a
        /// RoomResultDeckListDialog component.
        /// </summary>
        [SerializeField] private GameObject _resultDeckListPrefab = null;

        /// <summary>
        /// Own chosen deck shown in the room centre; UpdateDeckViewButton shows it only when the
        /// opponent is valid, a deck is selected and the deck list button is off.
        /// </summary>
        [SerializeField] private RoomDeckDisplay _ownSelectDeck = null;

        // Series 対戦終了判定
        private static readonly Dictionary<RoomConnectController.BattleRule, int> FinishWinCount =
            new Dictionary<RoomConnectController.BattleRule, int>()
            {
                {RoomConnectController.BattleRule.Bo3, 2},
                {RoomConnectController.BattleRule.Bo5, 3},
            };

        // Player
        private RoomTwoPickMultiDeckPlayerDisplay _playerDisplay;

        // Enemy
        private RoomTwoPickMultiDeckPlayerDisplay _enemyDisplay;

        // ダイアログ
        private RoomResultDeckListDialog _deckListDialog = null;

        /// <summary>
        /// Read by UpdateDeckListButton, UpdatePickStartbutton and UpdateDeckViewButton; a true
        /// value hides deck creation and the own deck view in favour of the result list.
        /// </summary>
        public bool IsEnableDeckListButton { get; private set; }

        /// <summary>
        /// Viewer ID sent when a watching owner requests the deck list; a target ID of 0 falls back
        /// to the locally stored user ID.
        /// </summary>
        private int PlayerViewerId
        {
            get
            {
                int viewerId = RoomBase.ConnectController.OwnCtrl.Target.ViewerId;
                if (viewerId != 0)
                {
                    return viewerId;
                }

                return PlayerStaticData.UserViewerID;
            }
        }

        //---------------------------------------------------------------
        // Protected Functions
        //---------------------------------------------------------------
        // Player と Enemy の表示インスタンスを生成する
        protected override void CreateDisplayPrefabInstance()
        {
            // Player 操作権、Enemy 操作権を持っている場合
            if (RoomBase.ConnectController.IsPlayer)
            {
                // A playing client uses the interactive panels for both sides.
                _playerDisplay = CreateDisplayPrefab(_playerDisplayPrefab)
                    .GetComponent<RoomTwoPickMultiDeckPlayerDisplay>();
                _enemyDisplay = CreateDisplayPrefab(_enemyDisplayPrefab)
                    .GetComponent<RoomTwoPickMultiDeckPlayerDisplay>();
            }
            // 観戦者の場合
            else
            {
                // Spectators get watch panels, and the own side's ready label and line are forced
                // on because spectators never ready up themselves.
                _playerDisplay = CreateDisplayPrefab(_watchPlayerDisplayPrefab)
                    .GetComponent<RoomTwoPickMultiDeckPlayerDisplay>();
                _enemyDisplay = CreateDisplayPrefab(_watchEnemyDisplayPrefab)
                    .GetComponent<RoomTwoPickMultiDeckPlayerDisplay>();

                // 常に準備完了を表示
                _playerDisplay.SetReadyLabelDisp(true);
                _playerDisplay.SetReadyLineDisp(true);
            }

            // Base クラスに設定
            _roomDisplayBasePlayer = _playerDisplay;
            // The base class keeps its own references so that its shared logic updates these same
            // two instances.
            _roomDisplayBaseEnemy = _enemyDisplay;

            Player player = null;
            Player enemy = null;

            player = RoomBase.ConnectController.OwnCtrl.Target;
            enemy = RoomBase.ConnectController.OppoCtrl.Target;

            // Each panel is bound to the Player it mirrors: the own controller's target and the
            // opponent controller's target.
            _playerDisplay.Initialize(this, player);
            _enemyDisplay.Initialize(this, enemy);

            // イベント設定.
            UIEventListener.Get(_deckCreateButtonObj).onClick += OnClickDeckCreateButton;
            UIEventListener.Get(_deckListButtonObj).onClick += OnClickDeckListButton;
            UIEventListener.Get(_rematchButtonObj).onClick += OnClickRematchButton;

            return;
        }

        // コネクション開始直後1回のみ設定
        protected override void SetupFirstOnly()
        {
            // 親の処理
            base.SetupFirstOnly();
        }

        // リコネクト情報
        protected override IEnumerator RecoveryRoom()
        {
            // 親の処理
            yield return base.RecoveryRoom();

            // 敵の挑戦情報を消す
            if (RecoveryTask.IsEnableOpponentInfo && RecoveryTask.IsNeedClearOwnerWinClassHistory)
            {
                // Runs only when opponent info is present and recovery asks for it: the owner's
                // win-class history is reset on the server and any open deck list dialog is
                // closed.
                SendResetOwnerHistory();
                ResetDisplay();
            }

            // A decided series ends recovery here, so no class, card or deck state is restored;
            // the deck list button is enabled only when opponent info came back.
            if (IsFinishBattle())
            {
                //シリーズ終了の場合
                if (RecoveryTask.IsEnableOpponentInfo)
                {
                    // デッキリストボタンを表示
                    IsEnableDeckListButton = true;
                }

                yield break;
            }

            // With no candidate class there is no draft to resume.
            if (RecoveryTask.CandidateClass == null)
            {
                yield break;
            }

            // TwoPickInfo クラスを正常なデータにしておく
            Data.TwoPickInfo.classInfo = RecoveryTask.CandidateClass;

            // 正しいクラスを持っていない場合、クラス選択画面へ
            if (RecoveryTask.CandidateClass.selectedClassId == 0)
            {
                // A selectedClassId of 0 means no class was chosen, so the recovery task is handed
                // to class selection.
                _roomTwoPickUI.MoveFromRoomToClassSelect(RecoveryTask);
                yield break;
            }

            // デッキが保存されている場合
            if (RecoveryTask.TwoPickSelectedDeck != null)
            {
                // The saved deck picks the resume point: fewer than 30 cards goes back to card
                // selection, a full deck before two-pick ends is rebuilt and re-sent, and a full
                // deck after it ends sends nothing.
                Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.Deck deckInfo = RecoveryTask
                    .TwoPickSelectedDeck;

                Data.RoomTwoPickInfo.deckData = deckInfo;

                // 選択していたカードが30枚に達していない場合、カード選択画面へ
                if (deckInfo.cardIds.Length < 30)
                {
                    // カード選択情報を一時保存
                    Data.RoomTwoPickInfo.candidateCardInfo = RecoveryTask.CandidateCardInfo;

                    // Example: with 12 picked cards the screen moves to card selection for the
                    // deck's class, then those 12 IDs are reloaded; with 0 cards the reload is
                    // skipped.
                    _roomTwoPickUI.MoveFromRoomToCardSelect(deckInfo.classId);
                    if (deckInfo.cardIds.Length != 0)
                    {
                        List<int> cardIDList = new List<int>();
                        cardIDList.AddRange(deckInfo.cardIds);
                        _roomTwoPickUI.CardLoad(cardIDList, false);
                    }
                }
                else if (RecoveryTask.IsTwoPickFinishBattle == false)
                {
                    //Twopick終了していない場合は自分のデッキ情報を送る

                    List<int> cardIDList = new List<int>();
                    cardIDList.AddRange(deckInfo.cardIds);

                    // The full 30-card list is packed into a DeckData with Format.Max and an
                    // Invalid attribute type, stored locally through SetDeckData and then sent
                    // with SendDeckNotify.
                    DeckData twoPickDeckData = new DeckData(Format.Max, DeckAttributeType.Invalid);
                    twoPickDeckData.SetDeckClassID(deckInfo.classId);

                    twoPickDeckData.SetCardIdList(cardIDList);

                    SetDeckData(twoPickDeckData);

                    SendDeckNotify(twoPickDeckData);
                }
                //TwoPick終了している場合は敵デッキの再送はNG
            }

            // 相手のデッキ作成枚数を設定
            if (RecoveryTask.IsEnableOpponentInfo)
            {
                // Restores the opponent's pick count so that its panel shows progress, such as 17
                // out of 30.
                RoomBase.ConnectController.OppoCtrl.Target.DeckCreateNumber =
                    RecoveryTask.OpponentCardCount;
            }
        }

        // 生成し終えた状態まで (部屋入室後のみ通知を受けるなど)
        protected override void OnSetupFinish(bool isBattleEnd)
        {
            // 親の処理
            base.OnSetupFinish(isBattleEnd);

            // The own deck view is reinitialized on every setup finish, before any deck is shown
            // in it.
            _ownSelectDeck.Initialize(this, 0);

            // 対戦が終了して、デッキを使用したならば、デッキ選択データを初期化する
            if (isBattleEnd)
            {
                // After a battle that used the deck, the own selection, the watching controller's
                // two-pick data and the pick count are cleared, so a new draft is needed.
                if (Data.InitializeRoomBattle.IsUsedDeck)
                {
                    RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck = null;
                    if (RoomBase.ConnectController.OwnCtrl is PlayerControllerForWatching)
                    {
                        ((PlayerControllerForWatching) RoomBase.ConnectController.OwnCtrl).TwoPickData =
                            default(TwoPickWatchData);
                    }

                    RoomBase.ConnectController.OwnCtrl.Target.DeckCreateNumber = 0;
                }
            }

            Player ownPlayer = RoomBase.ConnectController.OwnCtrl.Target;
            Player enemy = RoomBase.ConnectController.OppoCtrl.Target;

            // If either side has reached the series win count, the result list becomes available.
            if (ownPlayer.IsMultiDeckWinner(RoomBase.ConnectController)
                || enemy.IsMultiDeckWinner(RoomBase.ConnectController))
            {
                IsEnableDeckListButton = true;
            }

            // The watch UI is told last so it sees the settled state.
            if (_twoPickWatchUI != null)
            {
                _twoPickWatchUI.OnRoomUISetupFinish();
            }
        }

        protected override void SetupFinishAfterNodeParse(bool isBattleEnd)
        {
            base.SetupFinishAfterNodeParse(isBattleEnd);

            // 対戦終了後、デッキ作成済みならデッキ情報を再送する
            if (isBattleEnd)
            {
                // The as-cast yields null for a watching controller, so only the own client that
                // has already picked cards re-sends its current deck after a battle.
                PlayerControllerForOwn playerCtrl = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
                if (playerCtrl != null && playerCtrl.Target != null && playerCtrl.Target.DeckCreateNumber > 0)
                {
                    SendDeckNotify(GetDeckData());
                }
            }
        }

        // 表示更新
        protected override void UpdateUIBody()
        {
            // 親の処理
            base.UpdateUIBody();

            base.UpdateUIBody();

            Player ownPlayer = RoomBase.ConnectController.OwnCtrl.Target;
            Player enemy = RoomBase.ConnectController.OppoCtrl.Target;

            _playerDisplay.UpdateUI(ownPlayer);

            // 招待中フレンドの情報を出す場合、招待側で敵側の情報を書き換える
            if (enemy.IsFriendInviting == false)
            {
                // While the opponent is a friend being invited, the enemy panel keeps the invite
                // details written elsewhere instead of being overwritten.
                _enemyDisplay.UpdateUI(enemy);
            }

            // These four updates all read the state refreshed above and each hides or shows its
            // own element independently.
            UpdateDeckViewButton();
            UpdatePickStartbutton();
            UpdateCenterButton();
            UpdateDeckListButton();
        }

        protected override List<string> GetResourcePathList()
        {
            // Adds the own selected deck's textures to the base list so that they are loaded with
            // the screen.
            List<string> pathList = base.GetResourcePathList();
            Player ownPlayer = RoomBase.ConnectController.OwnCtrl.Target;
            if (ownPlayer.SelectedDeck != null)
            {
                pathList.AddRange(RoomDeckDisplay.GetDeckTexturePath(ownPlayer.SelectedDeck, true));
            }

            return pathList;
        }

        //---------------------------------------------------------------
        // Private Functions
        //---------------------------------------------------------------
        // 中央ボタン更新
        private void UpdateCenterButton()
        {
            Player ownPlayer = RoomBase.ConnectController.OwnCtrl.Target;
            Player enemy = RoomBase.ConnectController.OppoCtrl.Target;

            // 多戦用ボタンを非表示に戻します
            _rematchButtonObj.SetActive(false);

            // Both centre buttons are hidden first and each branch re-shows only what applies, so
            // watchers end with neither.
            SetReadyButtonGameObjectActive(false);

            if (OwnRole == RoomConnectController.PositionMode.WATCHER)
            {
                return;
            }

            // 相手が無効ならば開始ボタンを使用不可
            if (!enemy.IsValid)
            {
                // No valid opponent: the ready button is visible but disabled.
                SetReadyButtonGameObjectActive(true);

                ReadyButtonEnable = false;

                return;
            }

            // 対戦が終了している場合
            if (ownPlayer.IsMultiDeckWinner(RoomBase.ConnectController) ||
                enemy.IsMultiDeckWinner(RoomBase.ConnectController))
            {
                // 多戦用ボタンを表示
                _rematchButtonObj.SetActive(true);

                // Example: with the owner's rematch flag set, the owner gets true and a grey
                // button, while the visitor gets !true = false and an active one; with the flag
                // clear the greying is reversed.
                bool isWaitForEnemyResponse = ownPlayer.IsOwnerRematchSelected;

                // 親でなければ反転する
                if (RoomBase.ConnectController.PositionModeValue != RoomConnectController.PositionMode.OWNER)
                {
                    isWaitForEnemyResponse = !isWaitForEnemyResponse;
                }

                UIManager.SetObjectToGrey(_rematchButtonObj, isWaitForEnemyResponse);

                return;
            }

            // 自分がデッキを選択していない場合
            if (ownPlayer.SelectedDeck == null)
            {
                // Without a deck the ready button is visible but disabled; once a deck is chosen
                // it is enabled.
                SetReadyButtonGameObjectActive(true);

                ReadyButtonEnable = false;

                return;
            }
            else
            {
                // 常時準備ボタン使用可能に
                SetReadyButtonGameObjectActive(true);

                ReadyButtonEnable = true;
            }
        }

        // デッキリストボタン更新
        private void UpdateDeckListButton()
        {
            _deckListButtonObj.SetActive(IsEnableDeckListButton);
        }

        // デッキ作成ボタン更新
        private void UpdatePickStartbutton()
        {
            Player ownPlayer = RoomBase.ConnectController.OwnCtrl.Target;
            Player enemy = RoomBase.ConnectController.OppoCtrl.Target;

            // Checks run in order: watcher hidden, deck list mode hidden, invalid opponent shown
            // grey, deck already chosen or series over hidden, otherwise shown active.
            if (OwnRole == RoomConnectController.PositionMode.WATCHER)
            {
                _deckCreateButtonRoot.SetActive(false);
                return;
            }

            // デッキリストボタン使用中
            if (IsEnableDeckListButton)
            {
                _deckCreateButtonRoot.SetActive(false);

                return;
            }

            // 相手のステータスが無効の場合
            if (!enemy.IsValid)
            {
                // Shown but greyed so that the button is visible and cannot be used until an
                // opponent is valid.
                _deckCreateButtonRoot.SetActive(true);
                _deckCreateButtonObj.SetActive(true);

                UIManager.SetObjectToGrey(_deckCreateButtonObj, true);

                return;
            }

            // デッキ作成ボタンは一旦非表示に
            _deckCreateButtonRoot.SetActive(false);


            // 自分がデッキを選択している場合
            if (ownPlayer.SelectedDeck != null)
            {
                return;
            }

            // 対戦が終了している場合
            if (ownPlayer.IsMultiDeckWinner(RoomBase.ConnectController) ||
                enemy.IsMultiDeckWinner(RoomBase.ConnectController))
            {
                return;
            }

            // The grey is cleared here because the invalid-opponent branch may have applied it on
            // an earlier update.
            UIManager.SetObjectToGrey(_deckCreateButtonObj, false);

            _deckCreateButtonRoot.SetActive(true);
            _deckCreateButtonObj.SetActive(true);
        }

        // デッキ表示更新
        private void UpdateDeckViewButton()
        {
            Player ownPlayer = RoomBase.ConnectController.OwnCtrl.Target;
            Player enemy = RoomBase.ConnectController.OppoCtrl.Target;

            // デッキ表示更新 (一旦非表示に)
            _ownSelectDeck.gameObject.SetActive(false);

            // 相手のステータスが無効の場合
            if (!enemy.IsValid)
            {
                // Every early return leaves the deck view hidden from the step above.
                return;
            }

            // 自分がデッキを選択していない場合
            if (ownPlayer.SelectedDeck == null)
            {
                return;
            }

            // デッキリストボタン使用中
            if (IsEnableDeckListButton)
            {
                return;
            }

            _ownSelectDeck.gameObject.SetActive(true);
            _ownSelectDeck.SetupWithoutLoad(ownPlayer.SelectedDeck, true);
        }

        // 対戦回数が0回かどうか
        private bool IsBeforeFirstBattle()
        {
            // 対戦成績数0の場合
            return GetEnemyResultCount() == 0;
        }

        // 敵の成績数取得
        private int GetEnemyResultCount()
        {
            // Counts the opponent's multi-deck history entries recorded against the own viewer ID.
            return RoomBase.ConnectController.OppoCtrl.Target.GetMultiDeckHistoryCount(RoomBase.ConnectController.OwnCtrl.Target.ViewerId);
        }

        // 自分の結果を取得
        private List<int> GetPlayerResultMap()
        {
            return RoomBase.ConnectController.OwnCtrl.Target.MultiDeckWinClassList;
        }

        // 敵の結果を取得
        private List<int> GetEnemyResultMap()
        {
            return RoomBase.ConnectController.OppoCtrl.Target.MultiDeckWinClassList;
        }

        // 対戦が終了したか
        private bool IsFinishBattle()
        {
            return GetFinishType() != FinishType.None;
        }

        // 対戦結果取得
        private FinishType GetFinishType()
        {
            int finishWinCount;

            // Only Bo3 (2 wins) and Bo5 (3 wins) are listed; any other rule returns None. The own
            // win is checked before the opponent's.
            if (!FinishWinCount.TryGetValue(RoomBase.ConnectController.BattleParameterInstance.Rule, out finishWinCount))
            {
                return FinishType.None;
            }

            if (RoomBase.ConnectController.OwnCtrl.Target.IsMultiDeckWinner(RoomBase.ConnectController))
            {
                return FinishType.PlayerWin;
            }

            if (RoomBase.ConnectController.OppoCtrl.Target.IsMultiDeckWinner(RoomBase.ConnectController))
            {
                return FinishType.EnemyWin;
            }

            return FinishType.None;
        }


        // 敵の部屋への入室情報変化
        protected override void OnChangeExistOpponent(bool exist, bool beforeValue)
        {
            // 親の処理;
            base.OnChangeExistOpponent(exist, beforeValue);

            // When an opponent is present the result list is turned off, and the deck-create
            // button's enabled state follows presence either way.
            if (exist)
            {
                IsEnableDeckListButton = false;
            }

            // デッキ作成ボタンの有効状態変更
            if (_deckCreateButtonObj != null)
            {
                SetButtonEnable(_deckCreateButtonObj, exist);
            }

            return;
        }

        // (プレイヤーイベント)対戦相手の入室
        protected override void OnPlayerEventOpponentEnterRoom()
        {
            // 親の処理
            base.OnPlayerEventOpponentEnterRoom();

            // A new opponent closes any old result dialog; only a client with player control
            // resets the room's history on the server.
            ResetDisplay();

            // 自分が操作権を持っている場合に自室の多戦ログを初期化する
            if (RoomBase.ConnectController.IsPlayer)
            {
                SendResetOwnerHistory();
            }

            return;
        }

        // (プレイヤーイベント)対戦相手の部屋からの退出

        protected override void OnPlayerEventOpponentExit()
        {
            // 親の処理
            base.OnPlayerEventOpponentExit();

            // 画面更新
            if (_roomTwoPickUI != null)
            {
                // The two-pick UI may be absent, so the exit is forwarded only when it is set.
                _roomTwoPickUI.OnEnemyExitRoom();
            }
        }

        // (プレイヤーイベント)対戦相手のデッキ選択情報表示切替
        protected override void OnPlayerEventOpponentSelectDeckOpen()
        {
            // 親の処理
            base.OnPlayerEventOpponentSelectDeckOpen();

            // 画面更新
            UpdateUI();
        }

        // (プレイヤーイベント) イベント設定
        protected override void AttachPlayerEvent()
        {
            // 親の処理
            base.AttachPlayerEvent();

            // 観戦者のみ

            // 再戦が確定したことで、観戦者の成績を初期化
            if (RoomBase.ConnectController.IsWatch)
            {
                // Spectators only: when a rematch is decided, the deck list flag is cleared, the
                // dialog closed and the screen redrawn.
                RoomBase.ConnectController.OwnCtrl.Target.EventHolder.OnMultiDeckRematchDecide = () =>
                {
                    IsEnableDeckListButton = false;

                    ResetDisplay();

                    UpdateUI();
                };
            }

            // Player と Enemy 両方

            Player opponent = RoomBase.ConnectController.OppoCtrl.Target;

            // 再戦が送られてきた
            opponent.EventHolder.OnMultiDeckRematch = () =>
            {
                // Playerの場合のみ。
                if (RoomBase.ConnectController.IsPlayer)
                {
                    // The opponent's rematch request is acted on only by a client with player
                    // control; spectators rely on OnMultiDeckRematchDecide instead.
                    OnRematch();

                    // 画面更新
                    UpdateUI();
                }
            };

            //プレイヤーが居なくなったら詳細リストを閉じる
            opponent.EventHolder.OnKickRoom += () =>
            {
                // If the opponent is kicked, an open result dialog is torn down.
                if (_deckListDialog != null)
                {
                    _deckListDialog.DestoryCardList();
                    _deckListDialog.Close();
                }
            };

            return;
        }

        private void OnRematch()
        {
            // 親なら
            if (OwnRole == RoomConnectController.PositionMode.OWNER)
            {
                // Only the owner clears the deck list flag here; the visitor clears its own in
                // OnClickRematchButton.
                IsEnableDeckListButton = false;
            }

            if (RoomBase.ConnectController.PositionModeValue != RoomConnectController.PositionMode.VISITOR)
            {
                ResetDisplay();
            }
        }

        private void ResetDisplay()
        {
            // The card list is destroyed before the dialog is closed; a null reference means no
            // dialog is open.
            if (_deckListDialog != null)
            {
                _deckListDialog.DestoryCardList();
                _deckListDialog.Close();
            }
        }

        // 多戦ログ初期化送信
        private void SendResetOwnerHistory()
        {
            StartCoroutine(SendResetHistoryCoroutine());
        }

        // 多戦ログ初期化送信 (コルーチン)
        // フレンド管理クラスと通信タイミングが被ると、エラーが発生するので、こういう逐一のコードが必要
        private IEnumerator SendResetHistoryCoroutine()
        {
            // Polls once per frame until the friend-invite request is idle, then starts the reset
            // request without waiting for it to finish.
            while (RoomInviteFriendClass.IsWaitingAPI)
            {
                yield return null;
            }

            OpenRoomInitializeOwnerRoomRelationsTask task = new OpenRoomInitializeOwnerRoomRelationsTask();

            // The reset is sent with no result callbacks, so its outcome is not observed here.
            StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (System.Action<NetworkTask.ResultCode>) null,
                (System.Action<NetworkTask.ResultCode>) null, (System.Action<int>) null, true, false, true, true));

            yield break;
        }

        // 再戦ボタン
        private void OnClickRematchButton(GameObject obj)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // True for any position but VISITOR, which includes the owner and a watcher.
            bool isPlayer = RoomBase.ConnectController.PositionModeValue !=
                            RoomConnectController.PositionMode.VISITOR;

            // ビジター側ならば、デッキリストボタンを使用不可に
            if (!isPlayer)
            {
                IsEnableDeckListButton = false;
            }

            // Only an own controller sends the rematch; for a watching controller the cast yields
            // null.
            PlayerControllerForOwn controller = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
            if (controller != null)
            {
                controller.SendMultiDeckRematch();
            }

            // ビジター側ならば、UIの表示などをリセット
            if (!isPlayer)
            {
                ResetDisplay();
            }

            UpdateUI();

            return;
        }
		
        // フレンドの情報を表示
        public override IEnumerator DisplayInviteFriendInfo(RoomVisitor friend)
        {
            yield return base.DisplayInviteFriendInfo(friend);

            // Hides the opponent alive-check display after the base has shown the invited friend's
            // info.
            SetOpponentAliveCheckDisp(false);
        }

        // デッキ作成ボタン
        private void OnClickDeckCreateButton(GameObject obj)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // Clicks are ignored while the connect controller is inactive.
            if (!IsConnectControllerActive())
            {
                return;
            }

            _roomTwoPickUI.MoveFromRoomToClassSelect(null);
        }

        // デッキリストボタン
        private void OnClickDeckListButton(GameObject obj)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            if (!IsConnectControllerActive())
            {
                return;
            }

            // Players fetch the list through an API task, spectators through the watching
            // controller.
            StartCoroutine(RoomBase.ConnectController.IsPlayer ? OpenDeckListCoroutine() : OpenDeckListCoroutineForWatch());

            return;
        }

        // デッキリスト表示用のダイアログを開くコルーチン
        private IEnumerator OpenDeckListCoroutine()
        {
            // デッキリスト情報がない場合
            if (Data.RoomTwoPickMultiDeckInfo.DeckList == null)
            {
                // When DeckList is missing, a room deck-list task is sent and the coroutine yields
                // each frame until its success callback sets the flag; OpenDeckListDialog does
                // nothing if the list is still empty.
                bool isTaskSuccess = false;

                OpenRoom2PickMultiBattleDeckListTask task = new OpenRoom2PickMultiBattleDeckListTask();
                task.SetParameter(RoomBase.ConnectController.RoomID);

                RoomBase.ConnectController.OwnCtrl.ConnectAPI(task, () => { isTaskSuccess = true; });

                while (!isTaskSuccess)
                {
                    yield return null;
                }
            }

            // ダイアログを開く
            OpenDeckListDialog();

            yield break;
        }

        // デッキリスト表示用のダイアログを開くコルーチン(watch)
        private IEnumerator OpenDeckListCoroutineForWatch()
        {
            // デッキリストの情報がない場合
            if (Data.RoomTwoPickMultiDeckInfo.DeckList == null)
            {
                // Only a watching controller whose target is the owner emits the request, with
                // PlayerViewerId; others just wait frame by frame for DeckList to be filled.
                PlayerControllerForWatching playerCtrl = RoomBase.ConnectController.OwnCtrl as PlayerControllerForWatching;

                // 観戦者 操作権を持つ場合
                if (playerCtrl != null && playerCtrl.Target.IsOwner)
                {
                    playerCtrl.EmitGetDeck(PlayerViewerId);
                }

                // リストが取得できるまで待つ
                while (Data.RoomTwoPickMultiDeckInfo.DeckList == null)
                {
                    yield return null;
                }
            }

            // ダイアログを開く
            OpenDeckListDialog();

            yield break;
        }

        // デッキリスト表示用のダイアログを開く
        private void OpenDeckListDialog()
        {
            // A null or empty list opens no dialog.
            if (Data.RoomTwoPickMultiDeckInfo.DeckList == null ||
                Data.RoomTwoPickMultiDeckInfo.DeckList.Length == 0)
            {
                return;
            }

            // Builds a medium close-only dialog, titled from system text, and places the result
            // list prefab inside it.
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel(Data.SystemText.Get("RoomBattle_0129"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetPanelDepth(-1);

            GameObject deckListObj = GameObject.Instantiate(_resultDeckListPrefab) as GameObject;
            dialog.SetObj(deckListObj);

            RoomResultDeckListDialog deckList = deckListObj.GetComponent<RoomResultDeckListDialog>();

            // リストをセッティング
            deckList.Initialize(Data.RoomTwoPickMultiDeckInfo.DeckList, dialog);

            // Closing clears the held reference, so ResetDisplay and the kick handler skip a
            // dialog that is already gone.
            dialog.OnClose = () => { _deckListDialog = null; };

            // インスタンス保持
            _deckListDialog = deckList;
        }

        // 対戦計数の終了情報
        private enum FinishType
        {
            /// <summary>
            /// None covers a battle rule with no win count and a series with no winner yet.
            /// </summary>
            None,

            // プレイヤー勝利
            PlayerWin,

            // 敵勝利
            EnemyWin,
        }
    }
}
