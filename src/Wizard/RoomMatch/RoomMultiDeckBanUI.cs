/*
 * Runs the multi-deck room screen: each player submits a set of decks, bans one of the opponent's,
 * then readies with one of their own remaining decks, with a rematch step after a battle.
 * Initialize builds the own and opponent displays (watch variants for watchers) and wires the
 * center buttons. Network events on the opponent's EventHolder, and for watchers on the own
 * player's, call UpdateUI. UpdateUIBody asks GetState for a single State built from deck lists,
 * ban status and rematch flags, and that State alone decides the center button and which deck
 * buttons respond. Deck lists and ban decks are stored through RoomDeckListSerialize, so
 * SetupOnlyReturnRoom and RecoveryRoom can put them back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.RoomMatch
{
    /// <summary>
    /// マルチデッキルーム・禁止デッキ指定画面
    /// </summary>
    public class RoomMultiDeckBanUI : RoomUIBase
    {
        /// <summary>
        /// The prefabs without Watch are used for players; the Watch variants replace them when the
        /// own role is WATCHER.
        /// </summary>
        [SerializeField]
        private GameObject _roomMultiDeckPlayerPrefab;
        [SerializeField]
        private GameObject _roomMultiDeckPlayerWatchPrefab;
        [SerializeField]
        private GameObject _roomMultiDeckEnemyPrefab;
        [SerializeField]
        private GameObject _roomMultiDeckEnemyWatchPrefab;

        [SerializeField]
        private UIButton _deckSetButton;

        [SerializeField]
        private UIButton _reMatchButton;

        [SerializeField]
        private UIButton _banButton;

        [SerializeField]
        private GameObject _confirmDialogPrefab;

        /// <summary>
        /// Built in Initialize and also handed to the base class display fields, so base logic and
        /// this class work on the same instances.
        /// </summary>
        private RoomMultiDeckBanPlayerDisplay _playerDisplay;
        private RoomMultiDeckBanPlayerDisplay _enemyDisplay;

        public int SelectDeckCount { get { return RoomBase.ConnectController.SelectDeckCount; } }

        /// <summary>
        /// Non-null only while the deck selection dialog is open; it is cleared on decide or close,
        /// so CloseDialog only closes a dialog that is still open.
        /// </summary>
        private RoomDeckMultiSelect _deckSelect;

        /// <summary>
        /// Holds own and enemy deck lists and ban decks, which SetupOnlyReturnRoom later loads back
        /// into the players.
        /// </summary>
        private RoomDeckListSerialize _deckSerialize = new RoomDeckListSerialize(true);
        public override void Initialize()
        {
            base.Initialize();

            GameObject prefabPlayer = this.OwnRole == RoomConnectController.PositionMode.WATCHER ? _roomMultiDeckPlayerWatchPrefab : _roomMultiDeckPlayerPrefab;
            GameObject prefabEnemy = this.OwnRole == RoomConnectController.PositionMode.WATCHER ? _roomMultiDeckEnemyWatchPrefab : _roomMultiDeckEnemyPrefab;
            _playerDisplay = NGUITools.AddChild(this.gameObject, prefabPlayer).GetComponent<RoomMultiDeckBanPlayerDisplay>();
            _enemyDisplay = NGUITools.AddChild(this.gameObject, prefabEnemy).GetComponent<RoomMultiDeckBanPlayerDisplay>();
            this._roomDisplayBasePlayer = _playerDisplay;
            this._roomDisplayBaseEnemy = _enemyDisplay;
            Player own = RoomBase.ConnectController.OwnCtrl.Target;
            Player opponent = RoomBase.ConnectController.OppoCtrl.Target;
            _playerDisplay.Initialize(this, own);
            _enemyDisplay.Initialize(this, opponent);
            // Clicking an empty deck slot on the own side opens the selection dialog.
            _playerDisplay.OnClickEmptyDeck = this.OnClickDeckSelect;
            // Assigned with = rather than +=, so any earlier click listeners on these buttons are
            // replaced.
            UIEventListener.Get(this._deckSetButton.gameObject).onClick = g => this.OnClickDeckSelectFinishButton();
            UIEventListener.Get(this._banButton.gameObject).onClick = g => this.OnClickBanDeckDecideButton();
            UIEventListener.Get(this._reMatchButton.gameObject).onClick = g => this.OnClickRematchButton();


            _playerDisplay.SetReadyLabel(Data.SystemText.Get("RoomBattle_0023"));
        }

        private void OnClickDeckSelect()
        {
            // The dialog always starts from SelectDeckCount empty slots, not from the decks
            // already chosen.
            _deckSelect = RoomDeckMultiSelect.Create(this.SelectDeckCount, RoomMultiDeckUI.CreateEmptyDeckList(this.SelectDeckCount), this);
            _deckSelect.OnDecide = this.OnSelectMultiDeck;
            _deckSelect.OnClose = this.OnSelectMultiDeckFinish;
        }
        private void OnSelectMultiDeck(List<DeckData> deckSet)
        {
            // Only stores the list locally and redraws; nothing is sent until the deck-set button
            // is pressed.
            RoomBase.ConnectController.OwnCtrl.Target.DeckList = deckSet;

            this.UpdateUI();
            _deckSelect = null;

        }

        private void OnSelectMultiDeckFinish()
        {
            _deckSelect = null;
        }


        private void OnClickDeckSelectFinishButton()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            PlayerControllerForOwn own = null;
            own = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
            if (own != null)
            {
                // Sends the list currently shown on the own display; the redraw runs even when no
                // own controller is found.
                own.SendSetMultiDeck(this._playerDisplay.GetDeckList());
            }
            this.UpdateUI();

        }

        private void OnClickBanDeckDecideButton()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            DeckData deck = _enemyDisplay.GetSelectedDeck();

            // The dialog calls OnDecideBanDeck with the chosen deck once the player confirms.
            RoomMultiDeckBanConfirmDialog.Create(_confirmDialogPrefab, OnDecideBanDeck, deck, this);
        }

        private void OnClickRematchButton()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            PlayerControllerForOwn own = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
            if (own != null)
            {
                own.SendMultiDeckRematch();
            }
            this.UpdateUI();
        }

        private void OnDecideBanDeck(DeckData deck)
        {
            // Stores the banned deck's ID in player prefs before sending the ban.
            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_ENEMY_BAN_DECK_ID, deck.GetDeckID());
            PlayerControllerForOwn own = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
            own.SendBanDeck(deck);
            this.UpdateUI();
        }


        private void OnReceiveBanDeck(DeckData banDeck)
        {
            this.UpdateUI();
            // Stores the own deck list together with the ban deck from the opponent's event.
            _deckSerialize.SavePlayerDeck(RoomBase.ConnectController.OwnCtrl.Target.DeckList, banDeck);

        }

        #region RoomUIBase override
        protected override IEnumerator RecoveryRoom()
        {
            // Order matters: base recovery first, then recovered deck data is copied into the
            // players, then saved and redrawn, and only then does the coroutine wait until node
            // receiving may resume.
            yield return base.RecoveryRoom();
            this.RecoveryPlayerData();
            Player own = RoomBase.ConnectController.OwnCtrl.Target;
            Player opponent = RoomBase.ConnectController.OppoCtrl.Target;
            if (opponent.DeckList != null)
            {
                _deckSerialize.SaveEnemyDeckList(opponent.DeckList);
            }

            if (own.BanDeck != null)
            {
                _deckSerialize.SavePlayerDeck(own.DeckList, own.BanDeck);
            }

            this.UpdateUI();

            while (IsNeedStopNodeReceive())
            {
                yield return null;
            }
        }

        /// <summary>
        /// UI表示更新
        /// </summary>
        protected override void UpdateUIBody()
        {
            base.UpdateUIBody();
            Player own = RoomBase.ConnectController.OwnCtrl.Target;
            Player opponent = RoomBase.ConnectController.OppoCtrl.Target;
            // Watchers see both displays, but the deck-selection flags passed below are forced to
            // false for them.
            bool isUseThisCtrl = RoomBase.ConnectController.PositionModeValue == RoomConnectController.PositionMode.WATCHER;
            State st = this.GetState();
            _playerDisplay.UpdateUI(own, (st == State.WaitReadyPush) && !isUseThisCtrl);
            // While a friend invite is pending in the opponent slot, the enemy display is not
            // redrawn.
            if (!opponent.IsFriendInviting)
            {
                _enemyDisplay.UpdateUI(opponent, st == State.SelectBanDeck && !isUseThisCtrl);
                _enemyDisplay.SetReadyLabel(Data.SystemText.Get("RoomBattle_0023"));//対戦候補
            }

            this.UpdateCenterButton(st);
            this.UpdatePlayerSelectedDeckButton(st);
            this.UpdateEnemySelectedDeckButton(st);
        }


        /// <summary>
        /// The checks run in priority order: settled tournament, missing opponent, opponent ban
        /// status, then deck lists. Ban progress for both sides is read from the opponent's Player
        /// object.
        /// </summary>
        private State GetState()
        {
            Player own = RoomBase.ConnectController.OwnCtrl.Target;
            Player opponent = RoomBase.ConnectController.OppoCtrl.Target;
            if (RoomBase.ConnectController.IsTournamentSettled)
            {
                return State.ReturnTournament;
            }
            if (!opponent.IsValid)
            {
                return State.NoGuest;
            }

            // DecideBoth means both bans are settled. If either player is the multi-deck winner, a
            // non-watcher reaches the rematch states; otherwise play continues with choosing a
            // deck and pressing ready.
            if (opponent.BanDeckStatus == Player.eBanDeckStatus.DecideBoth)
            {
                if ((own.IsMultiDeckWinner(RoomBase.ConnectController) || opponent.IsMultiDeckWinner(RoomBase.ConnectController))
                     && RoomBase.ConnectController.PositionModeValue != RoomConnectController.PositionMode.WATCHER)//観戦者はリマッチできない
                {
                    bool isOwnRematchSelect = own.IsOwnerRematchSelected;
                    if (RoomBase.ConnectController.PositionModeValue != RoomConnectController.PositionMode.HOST)
                    {
                        // The flag is kept from the host's side, so a non-host flips it. Example:
                        // the host has chosen rematch, so the flag is true; the host gets
                        // FinishBattleWaitRematch, while the visitor reads false and gets
                        // FinishBattle with an active rematch button.
                        isOwnRematchSelect = !isOwnRematchSelect;
                    }
                    if (isOwnRematchSelect)
                    {
                        return State.FinishBattleWaitRematch;
                    }
                    else
                    {
                        return State.FinishBattle;
                    }
                }
                else
                {
                    return State.WaitReadyPush;
                }
            }
            // Select on the opponent means a ban has been chosen but not both; an opponent deck
            // list with no ban status yet means this side still has to ban.
            if (opponent.BanDeckStatus == Player.eBanDeckStatus.Select)
            {
                return State.SelectBanDeckAfter;
            }
            if (opponent.DeckList != null)
            {
                return State.SelectBanDeck;
            }
            if (own.DeckList != null)
            {
                // A list that has been chosen but not yet sent stays DeckSelect, which lets
                // UpdateCenterButton enable the set button.
                if (own.IsDeckListSendFinish)
                {
                    return State.DeckSelectAfter;
                }
                else
                {
                    return State.DeckSelect;
                }

            }
            return State.DeckSelect;
        }

        private void RecoveryPlayerData()
        {
            if (this.RecoveryTask.SelfDeckList != null)
            {
                RoomBase.ConnectController.OwnCtrl.Target.DeckList = this.RecoveryTask.SelfDeckList;
            }
            if (this.RecoveryTask.OpponentDeckList != null)
            {
                RoomBase.ConnectController.OppoCtrl.Target.DeckList = this.RecoveryTask.OpponentDeckList;
                _deckSerialize.SaveEnemyDeckList(this.RecoveryTask.OpponentDeckList);
            }
            // The own-ban check runs after the opponent-ban check, so a known own ban overwrites
            // Select with DecideBoth.
            if (this.RecoveryTask.OpponentBanDeck != null)
            {
                RoomBase.ConnectController.OppoCtrl.Target.BanDeck = this.RecoveryTask.OpponentBanDeck;
                RoomBase.ConnectController.OppoCtrl.Target.BanDeckStatus = Player.eBanDeckStatus.Select;
            }
            if (this.RecoveryTask.SelfBanDeck != null)
            {
                RoomBase.ConnectController.OwnCtrl.Target.BanDeck = this.RecoveryTask.SelfBanDeck;
                RoomBase.ConnectController.OppoCtrl.Target.BanDeckStatus = Player.eBanDeckStatus.DecideBoth;

            }
            // After recovery, the own list counts as sent whenever one exists.
            RoomBase.ConnectController.OwnCtrl.Target.IsDeckListSendFinish = RoomBase.ConnectController.OwnCtrl.Target.DeckList != null;
            RoomBase.ConnectController.OwnCtrl.Target.IsOwnerRematchSelected = this.RecoveryTask.IsOwnerSelectRematch;
        }

        /// <summary>
        /// プレイヤーイベント設定
        /// </summary>
        protected override void AttachPlayerEvent()
        {
            Player opponent = RoomBase.ConnectController.OppoCtrl.Target;
            // Each opponent event stores its data where needed and redraws, except rematch, which
            // watchers ignore here.
            opponent.EventHolder.OnMultiDeck = (deckList) => this.OnEnemyDeckReceive(deckList);
            opponent.EventHolder.OnBanDeckDecide = (banDeck) => this.OnReceiveBanDeck(banDeck);
            opponent.EventHolder.OnMultiDeckRematch = () =>
            {
                if (!RoomBase.ConnectController.IsWatch)
                {
                    //観戦者はUpdateUIをF5側からのみ受け取る
                    this.UpdateUI();
                }
            };

            // Watchers also listen on the own player's watch events, which carry data for both
            // sides; these handlers ignore their arguments and only redraw.
            if (this.OwnRole == RoomConnectController.PositionMode.WATCHER)
            {
                Player own = RoomBase.ConnectController.OwnCtrl.Target;
                own.EventHolder.OnMultiDeckWatch = (f5deck, guestDeck) =>
                {
                    this.UpdateUI();
                };
                own.EventHolder.OnBanDeckDecideWatch = (f5BanDeck, guestBanDeck) =>
                {
                    this.UpdateUI();
                };
                own.EventHolder.OnMultiDeckRematchDecide = () =>
                {
                    this.UpdateUI();
                };
            }
        }

        /// <summary>
        /// 相手のデッキ受け取り
        /// </summary>
        /// <param name="deckList"></param>
        private void OnEnemyDeckReceive(List<DeckData> deckList)
        {
            _deckSerialize.SaveEnemyDeckList(deckList);
            this.UpdateUI();
        }


        private enum State
        {
            NoGuest,
            DeckSelect,
            DeckSelectAfter,
            SelectBanDeck,
            SelectBanDeckAfter,
            WaitReadyPush,
            FinishBattle,
            FinishBattleWaitRematch,
            ReturnTournament,
        }

        /// <summary>
        /// プレイヤー側選択中デッキUIボタンを更新
        /// </summary>
        private void UpdatePlayerSelectedDeckButton(State state)
        {
            // Both fields are reset first, so each state starts with nothing clickable;
            // DeckSelectAfter and ReturnTournament have no case and leave selection off.
            this._playerDisplay.OnClickSelectedDeck = null;
            this._playerDisplay.IsDeckSelectEnable = false;
            switch (state)
            {
                case State.NoGuest:
                case State.DeckSelect:
                    this._playerDisplay.OnClickSelectedDeck = (deckData) => this.OnClickDeckSelect();
                    this._playerDisplay.IsDeckSelectEnable = true;
                    break;
                case State.SelectBanDeck:
                case State.SelectBanDeckAfter:
                case State.FinishBattle:
                case State.FinishBattleWaitRematch:
                    this._playerDisplay.SetAllButtonColliderEnable(false);
                    break;
                case State.WaitReadyPush:

                    // In WaitReadyPush a click picks the battle deck unless this side is already
                    // ready, and redraws either way.
                    this._playerDisplay.OnClickSelectedDeck = (deckData) =>
                    {
                        if (!IsReady)
                        {
                            RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck = deckData;
                        }


                        this.UpdateUI();

                    };
                    this._playerDisplay.IsDeckSelectEnable = true;
                    break;
            }
        }

        /// <summary>
        /// 敵側選択中デッキUIボタンを更新
        /// </summary>
        private void UpdateEnemySelectedDeckButton(State state)
        {
            // Reset first, so opponent decks can only be clicked in SelectBanDeck.
            this._enemyDisplay.IsDeckSelectEnable = false;
            this._enemyDisplay.OnClickSelectedDeck = null;
            switch (state)
            {
                case State.SelectBanDeck:
                    this._enemyDisplay.IsDeckSelectEnable = true;
                    // Marks the clicked opponent deck, which is what the ban button later reads
                    // through GetSelectedDeck.
                    this._enemyDisplay.OnClickSelectedDeck = (deckData) => this._enemyDisplay.SetSelectDeck(deckData);
                    break;
                case State.WaitReadyPush:
                case State.SelectBanDeckAfter:
                    this._enemyDisplay.HideSelectFrame();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 中央ボタンの表示を更新
        /// </summary>
        /// <param name="state"></param>
        private void UpdateCenterButton(State state)
        {
            // Everything is hidden first, so at most one center control shows per state, and
            // watchers see none.
            this._deckSetButton.gameObject.SetActive(false);
            this._reMatchButton.gameObject.SetActive(false);
            this._banButton.gameObject.SetActive(false);
            this.ReturnTournamentButtonVisible = false;
            this.SetReadyButtonGameObjectActive(false);
            if (this.OwnRole == RoomConnectController.PositionMode.WATCHER)
            {
                return;
            }

            Player own = RoomBase.ConnectController.OwnCtrl.Target;
            switch (state)
            {
                case State.NoGuest:
                    this._deckSetButton.gameObject.SetActive(true);
                    // With no guest the set button is shown but greyed.
                    UIManager.SetObjectToGrey(this._deckSetButton.gameObject, true, true);



                    break;
                case State.DeckSelect:
                    this._deckSetButton.gameObject.SetActive(true);
                    // The set button is active only when an opponent is present, an own list
                    // exists and it has not been sent yet.
                    if (!own.IsDeckListSendFinish && IsExistOppo && own.DeckList != null)
                    {
                        //まだ選択していない
                        UIManager.SetObjectToGrey(this._deckSetButton.gameObject, false, true);
                    }
                    else
                    {
                        UIManager.SetObjectToGrey(this._deckSetButton.gameObject, true, true);
                    }

                    break;
                case State.DeckSelectAfter:

                    this._deckSetButton.gameObject.SetActive(true);
                    UIManager.SetObjectToGrey(this._deckSetButton.gameObject, true, true);

                    break;
                case State.SelectBanDeck:

                    this._banButton.gameObject.SetActive(true);
                    UIManager.SetObjectToGrey(this._banButton.gameObject, false, true);

                    break;
                case State.SelectBanDeckAfter:

                    this._banButton.gameObject.SetActive(true);
                    UIManager.SetObjectToGrey(this._banButton.gameObject, true, true);
                    break;
                case State.WaitReadyPush:
                    this.SetReadyButtonGameObjectActive(true);
                    break;
                case State.FinishBattle:
                    this._reMatchButton.gameObject.SetActive(true);
                    UIManager.SetObjectToGrey(this._reMatchButton.gameObject, false, true);
                    break;
                case State.FinishBattleWaitRematch:
                    this._reMatchButton.gameObject.SetActive(true);
                    // After choosing rematch the button stays visible but greyed while the other
                    // side decides.
                    UIManager.SetObjectToGrey(this._reMatchButton.gameObject, true, true);
                    break;
                case State.ReturnTournament:
                    this.ReturnTournamentButtonVisible = true;
                    break;
            }

        }




        protected override IEnumerator SetupOnlyReturnRoom(bool isBattleEnd)
        {
            // Players reload their own and enemy decks and bans from the serializer and mark
            // DecideBoth, so GetState goes straight to the post-ban states; watchers load nothing.
            if (this.OwnRole != RoomConnectController.PositionMode.WATCHER)
            {
                //戦う側はデバッグスキップしたときはデッキを復元
                List<DeckData> playerDeck = _deckSerialize.LoadPlayerDeck(this.SelectDeckCount, this);
                RoomBase.ConnectController.OwnCtrl.Target.DeckList = playerDeck;
                DeckData playerBanDeck = _deckSerialize.LoadPlayerBanDeck(this);
                RoomBase.ConnectController.OwnCtrl.Target.BanDeck = playerBanDeck;
                List<DeckData> enemyDeck;
                DeckData enemyBanDeck;
                _deckSerialize.LoadEnemyDeckListAndBanDeck(this.SelectDeckCount, out enemyDeck, out enemyBanDeck);
                RoomBase.ConnectController.OppoCtrl.Target.DeckList = enemyDeck;
                RoomBase.ConnectController.OppoCtrl.Target.BanDeck = enemyBanDeck;
                RoomBase.ConnectController.OppoCtrl.Target.BanDeckStatus = Player.eBanDeckStatus.DecideBoth;
            }

            yield break;
        }


        protected override IEnumerator SetupFinish(bool isBattleEnd)
        {
            // Redraws, then waits until node receiving no longer needs to stop, as RecoveryRoom
            // does.
            this.UpdateUI();

            while (IsNeedStopNodeReceive())
            {
                yield return null;
            }
        }

        protected override void CloseDialog()
        {
            base.CloseDialog();
            // Closes the deck selection dialog as well if it is still open.
            if (_deckSelect != null)
            {
                this._deckSelect.Close();
            }
        }


        public override void OnInviteCancel()
        {
            this._enemyDisplay.OnInviteFriendCancel();
            this.UpdateUI();
        }


        protected override bool SendReady()
        {
            // The deck selected on the own display is stored as the battle deck and sent; Ready is
            // called only from the SendDeckReadyFinish callback, so the ready signal follows the
            // deck, while this method returns true at once.
            DeckData banDeck = this._playerDisplay.GetSelectedDeck();
            this.SetBattleDeckData(banDeck);
            (RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn).SelectDeckForMutliDeck(banDeck, banDeck.IsDefaultDeck(), SendDeckReadyFinish);

            return true;
        }

        private void SendDeckReadyFinish()
        {
            RoomBase.ConnectController.OwnCtrl.Ready();
        }

        protected override string GetAlternativeChangeSceneDialogText()
        {
            // Outside gathering rooms null is returned at once. Inside one, players in the ban or
            // ready phases get a text chosen by tournament, host or visitor; otherwise the
            // tournament-end text or null.
            if (!this.IsGathering)
            {
                return null;
            }
            State state = GetState();

            if (state == State.WaitReadyPush
                || state == State.SelectBanDeckAfter
                || state == State.SelectBanDeck)
            {

                if (RoomBase.ConnectController.PositionModeValue == RoomConnectController.PositionMode.HOST
                    || RoomBase.ConnectController.PositionModeValue == RoomConnectController.PositionMode.VISITOR)
                {
                    if (this.IsTournament)//トーナメント
                    {
                        return Data.SystemText.Get("Gathering_Room_0002");
                    }
                    else if (RoomBase.ConnectController.PositionModeValue == RoomConnectController.PositionMode.HOST)
                    {
                        return Data.SystemText.Get("Gathering_Room_0001");
                    }
                    else if (RoomBase.ConnectController.PositionModeValue == RoomConnectController.PositionMode.VISITOR)
                    {
                        return Data.SystemText.Get("Gathering_Room_0002");
                    }
                }




            }
            if (this.IsTournamentRoomEnd())
            {
                return Data.SystemText.Get("Gathering_Room_0004");
            }

            return null;
        }

        protected override void OnChangeExistOpponent(bool exist, bool beforeValue)
        {
            base.OnChangeExistOpponent(exist, beforeValue);
            // Resets the enemy ready label and redraws whenever the opponent's presence changes.
            this._enemyDisplay.SetReadyLabel(Data.SystemText.Get("RoomBattle_0023"));
            UpdateUI();
        }

        #endregion
    }
}
