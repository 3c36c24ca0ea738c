/*
 * Runs the deck-ready screen of a single-deck room in the OpenChat fast mode. It builds the own
 * and opponent displays, refreshes the ready button and the centre deck panel from the two Player
 * targets of RoomBase.ConnectController, opens deck-list dialogs, and saves the chosen deck so
 * SetLastUseDeck can restore it. It can also pick a deck and ready up automatically. It toggles
 * the alive-check marks and sends pause, resume and disconnect events to OCFastCompetitionManager.
 * The own target's SelectedDeck is the shared state most methods read. CreateDisplayPrefabInstance
 * must run before UpdateUIBody and the alive-check methods, because those dereference the display
 * fields it fills.
 */
using Cute.UI;
using UnityEngine;
using Cute;
using System.Linq;
using System.Collections.Generic;
using static Wizard.UIFriend.Friend;
using System;

namespace Wizard.RoomMatch
{
    // OpenChat Fast Room Page
    public class OCFastRoomReadyDeckUI : RoomSingleDeckUIBase
    {
        /// <summary>デッキ選択ボタン</summary>
        [SerializeField]
        protected GameObject _deckButton;

        /// <summary>自分表示用プレファブ.</summary>
        [SerializeField]
        private GameObject _playerDisplayPrefab;

        /// <summary>相手表示用プレファブ.</summary>
        [SerializeField]
        private GameObject _enemyDisplayPrefab;

        /// <summary>大会時の相手表示用プレファブ.</summary>
        [SerializeField]
        private GameObject _conventionEnemyDisplayPrefab;

        /// <summary>自分表示用プレファブ（観戦）.</summary>
		[SerializeField]
        private GameObject _watchPlayerDisplayPrefab;

        /// <summary>相手表示用プレファブ（観戦）.</summary>
		[SerializeField]
        private GameObject _watchEnemyDisplayPrefab;

        /// <summary> 中央に表示出来る選択されたデッキ情報.</summary>
        [SerializeField]
        private RoomDeckDisplay _selectDeckDisplay;

        /// <summary>ルーム内での自分の表示.</summary>
        protected RoomSingleDeckPlayerDisplay _roomSingleDeckDisplayPlayer;

        /// <summary>ルーム内での相手の表示.</summary>
        protected RoomSingleDeckPlayerDisplay _roomSingleDeckDisplayEnemy;

        //ルーム残り時間
        private float timeLeftCount;
        /// <summary>
        /// Seconds counted since the last decrement of timeLeftCount. OnMonoUpdateNt adds frame
        /// times here, and updateLeftTime subtracts the total from timeLeftCount. For example, 30
        /// left and 1.02 counted gives 28.98, and the counter then starts again from 0.
        /// </summary>
        private float timePastTotal;


        //-----------------------------------------------
        // 初期化
        //-----------------------------------------------
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public override void Initialize()
        {
            // The base setup runs first, so the controls set up below exist on top of whatever the
            // base class prepared.
            base.Initialize();

            CommonEventHandler.OCFastInitializeComment();

            UIManager.GetInstance().AttachAtlas(gameObject, true);

            // Both the deck button and the change button inside the centre display lead to
            // OnBtnSelectDeck. The handler ignores its GameObject argument, which is why the
            // lambda below can pass null.
            AddOnClick(_deckButton.gameObject, new UIEventListener.VoidDelegate(OnBtnSelectDeck));
            _selectDeckDisplay.Initialize(this);
            _selectDeckDisplay.OnDeckChangeButton = () => OnBtnSelectDeck(null);

            // A spectator cannot choose a deck, so the button is hidden. UpdateDeckSelectButton
            // also hides the centre deck panel for spectators.
            if (RoomBase.ConnectController.IsWatch && _deckButton != null)
            {
                _deckButton.SetActive(false);
            }
        }

        /// <summary>
        /// ルーム関連のUI更新処理.
        /// </summary>
        protected override void UpdateUIBody()
        {
            base.UpdateUIBody();
            // Both targets are read fresh on every update, so the displays always reflect the
            // controller's current Player objects.
            var own = RoomBase.ConnectController.OwnCtrl.Target;
            var opponent = RoomBase.ConnectController.OppoCtrl.Target;

            // プレイヤーの情報更新
            _roomSingleDeckDisplayPlayer.UpdateUI(own);
            // While the opponent slot is still a pending friend invite, the enemy display is not
            // refreshed and keeps what it last showed.
            if (!opponent.IsFriendInviting)
            {
                _roomSingleDeckDisplayEnemy.UpdateUI(opponent);
            }

            // The centre button is refreshed before the deck panel. Both read the own target's
            // SelectedDeck, so a deck set by SetDeckData shows up on the next update.
            UpdateCenterButton();
            UpdateDeckSelectButton();
        }

        /// <summary>
        /// 中央ボタンの更新.
        /// </summary>
        private void UpdateCenterButton()
        {
            // Both buttons are hidden first, and at most one is shown again below. The ready
            // button is enabled only when the opponent is valid and the own deck is non-null, the
            // same rule OnChangeExistOpponent applies.
            _conventionExitButton.gameObject.SetActive(false);
            this.SetReadyButtonGameObjectActive(false);

            if (OwnRole == RoomConnectController.PositionMode.WATCHER)
            {
                // 観戦なら何もしない.
                return;
            }

            // In an ended tournament room, only the exit button is shown, and the ready button
            // stays hidden.
            if (IsTournamentRoomEnd())
            {
                _conventionExitButton.gameObject.SetActive(true);
                return;
            }
            // レディボタン表示
            this.SetReadyButtonGameObjectActive(true);
            // レディボタン操作可能のセット.
            ReadyButtonEnable =
                RoomBase.ConnectController.OppoCtrl.Target.IsValid &&
                RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null;
        }

        /// <summary>
        /// デッキ選択ボタンの更新
        /// </summary>
        private void UpdateDeckSelectButton()
        {
            Player own = RoomBase.ConnectController.OwnCtrl.Target;

            // There are three cases. A spectator gets no panel. A selected deck is shown without
            // loading. No deck gives the empty state.
            if (RoomBase.ConnectController.IsWatch)
            {
                _selectDeckDisplay.gameObject.SetActive(false);
            }
            else if (own.SelectedDeck != null)
            {
                // When a deck is already selected, GetResourcePathList adds this deck's texture
                // paths to the preload list.
                _selectDeckDisplay.SetupWithoutLoad(own.SelectedDeck, true);
            }
            else
            {
                _selectDeckDisplay.SetEmpty();
            }
        }

        /// <summary>
        /// ロードリソースパスのリストを取得する.
        /// </summary>
        /// <returns></returns>
        protected override List<string> GetResourcePathList()
        {
            var texturePathList = base.GetResourcePathList();

            // Texture paths are added only when a deck is selected; with no deck, the base list is
            // returned as it came.
            if (RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null)
            {
                texturePathList.AddRange(RoomDeckDisplay.GetDeckTexturePath(RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck));
            }

            return texturePathList;
        }

        /// <summary>
        /// バトル復帰か否かを示します. 復帰した場合はデータだけ更新します. UI側は更新しません.
        /// </summary>
        /// <param name="isBattleEnd">バトル終了したかどうか</param>
        protected override System.Collections.IEnumerator SetupOnlyReturnRoom(bool isBattleEnd)
        {
            // The last-used deck is restored before the base coroutine runs, so the base setup
            // already sees the own target's SelectedDeck.
            SetLastUseDeck(isBattleEnd);
            yield return base.SetupOnlyReturnRoom(isBattleEnd);
        }

        /// <summary>
        /// ルーム内で扱う自分と相手の表示スクリプトを生成します.
        /// </summary>
        protected override void CreateDisplayPrefabInstance()
        {
            // Spectators get the watch prefabs for both sides. Players get the normal own prefab,
            // paired with the convention enemy prefab in convention or gathering rooms and the
            // ordinary enemy prefab otherwise.
            if (RoomBase.ConnectController.IsWatch)
            {
                _roomSingleDeckDisplayPlayer = CreateDisplayPrefab(_watchPlayerDisplayPrefab).GetComponent<RoomSingleDeckPlayerDisplay>();
                _roomSingleDeckDisplayEnemy = CreateDisplayPrefab(_watchEnemyDisplayPrefab).GetComponent<RoomSingleDeckPlayerDisplay>();
            }
            else
            {
                _roomSingleDeckDisplayPlayer = CreateDisplayPrefab(_playerDisplayPrefab).GetComponent<RoomSingleDeckPlayerDisplay>();
                if (RoomBase.ConnectController.IsConvention || RoomBase.ConnectController.IsGathering)
                {
                    _roomSingleDeckDisplayEnemy = CreateDisplayPrefab(_conventionEnemyDisplayPrefab).GetComponent<RoomSingleDeckPlayerDisplay>();
                }
                else
                {
                    _roomSingleDeckDisplayEnemy = CreateDisplayPrefab(_enemyDisplayPrefab).GetComponent<RoomSingleDeckPlayerDisplay>();
                }
            }
            // The same instances are also stored in the base-typed fields. The alive-check, exist
            // and visibility methods below work through those fields.
            _roomDisplayBasePlayer = _roomSingleDeckDisplayPlayer;
            _roomDisplayBaseEnemy = _roomSingleDeckDisplayEnemy;

            Wizard.RoomMatch.Player player = null;
            Wizard.RoomMatch.Player enemy = null;
            player = RoomBase.ConnectController.OwnCtrl.Target;
            enemy = RoomBase.ConnectController.OppoCtrl.Target;

            // Each display is bound to this UI and to its Player target, which UpdateUI later
            // refreshes.
            _roomSingleDeckDisplayPlayer.Initialize(this, player);
            _roomSingleDeckDisplayEnemy.Initialize(this, enemy);

        }

        /// <summary>
        /// デッキが確定されたときに行われる処理.
        /// </summary>
        /// <param name="deck">選択されたデッキ.</param>
        /// <param name="isBattleEnd">バトル終了処理か.</param>
        private void OnConfirmedDeck(DeckData deck, bool isBattleEnd)
        {
            // デフォルトのデッキだけ文字情報が違うので、ワンクッション入れて
            if (deck.IsDeckAttributeMatch(DeckAttributeType.TrialDeck))
            {
                // For a trial deck, its name is saved under a separate key in addition to the id
                // that SetDeckData stores.
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_NAME_TRIALDECK, deck.GetDeckName());
            }
            SetDeckData(deck);
        }

        /// <summary>
        ///使用デッキボタンを押したときの処理
        /// </summary>
        /// <param name="g">ボタンのGameObject</param>
        private void OnBtnSelectDeck(GameObject g)
        {
            #region チェック

            // The decide sound plays before any check, so it also plays when the gathering deck
            // list turns out to be empty.
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            #region 各オーブンチャット/ギャザリングバトルロイヤル専用デッキがない場合
            //OpenChat
            if (IsGathering)
            {
                //デッキが空の用の前策
                if (this.DisplayDeckListParamData.IsDeckListByAttributeEmpty(DeckAttributeType.CustomDeck, Format.All) == true)
                {
                    // In a gathering with no custom decks, the empty handler runs and the method
                    // returns before any dialog opens, so SelectDeckOpen is not called.
                    OnGatheringDeckListIsEmpty();
                    return;
                }
            }
            #endregion
            #endregion
            #region HOF & Windfall
            // If either the HoF or the Windfall list is present, a format-specific deck list
            // dialog opens; if both are present, HoF wins. Otherwise the single-format dialog
            // below is used.
            if (HoFDeckList != null || WindFallDeckList != null) //HoF & Windfall 
            {
                // Hides the voice, flavor text and evolution buttons in the card detail shown
                // while a deck is inspected from this dialog.
                Action<UICardList> cardListCustomize = (uiCardList) =>
                {
                    uiCardList.CardDetail.IsShowVoiceButton = false;
                    uiCardList.CardDetail.IsShowFlavorTextButton = false;
                    uiCardList.CardDetail.IsShowEvolutionButton = false;
                };

                Action<DialogBase, DeckData> action = (dialogDeckList, deck) =>
                {
                    // 相手のデッキを閲覧
                    var deckSelectEnd = GameMgr.GetIns().GetDataMgr().GetDeckSelectData();

                    // After the user confirms, OnConfirmedDeck receives the deck, which ends in
                    // SetDeckData.
                    deckSelectEnd.OnSelectDeckWithConfirmAction(
                        dialogDeckList, deck,
                        OnConfirmedDeck, null, null, cardListCustomize);
                };

                // The outer condition ensures that one of the two branches below assigns both
                // values, so Format.Max never reaches the dialog.
                string tag = "";
                Format deckListFormat = Format.Max;
                if (HoFDeckList != null)
                {
                    // A SystemText key used for the dialog title.
                    tag = "RoomBattle_0123";
                    deckListFormat = Format.Hof;
                        }
                else if(WindFallDeckList != null)
                {
                    tag = "RoomBattle_0168";
                    deckListFormat = Format.Windfall;
                }
                // The dialog hides "create new", disables empty pages, and may open on the
                // last-used deck depending on EnableFirstViewLastUseDeck.
                _deckDialog = DeckListDialog.CreateDeckDialogDeckList(
                    Data.SystemText.Get(tag),
                    this.DisplayDeckListParamData,
                    deckListFormat,
                    isVisibleCreateNew: false,
                    OnSelectDeck: action,
                    disableAllEmptyPage: true,
                    enableFirstViewLastUseDeck: EnableFirstViewLastUseDeck
                    ).Dialog;
            }
            #endregion
            #region その他
            else //その他
            {
                //デッキ選択ダイアログ
                _deckDialog = DeckListDialog.CreateDeckDialogSingleFormat(
                        this.DisplayDeckListParamData,
                        isVisibleCreateNew: false,
                        OnSelectDeck: (dialog, deck) =>
                        {
                            // 選択デッキが確定されたとき.
                            var deckSelectEnd = GameMgr.GetIns().GetDataMgr().GetDeckSelectData();

                            // Unlike the HoF/Windfall path, this confirmation also checks against
                            // the convention deck list and the room's non-possessed-card
                            // permission.
                            deckSelectEnd.OnSelectDeckWithConfirmAction(
                                dialog, deck,
                                OnConfirmedDeck, this.ConventionDeckList, null, null, null, null,
                                RoomBase.ConnectController.CanUseNonPossessionCard);

                        },
                        conventionInfo: RoomBase.ConnectController.ConventionInfo,
                        canUseNonPossessionCard: RoomBase.ConnectController.CanUseNonPossessionCard,
                        enableFirstViewLastUseDeck: EnableFirstViewLastUseDeck
                        ).Dialog;
            }

            // The close callback is attached before the controller is told the selection is open,
            // so every opening from here pairs with a SelectDeckClose when the dialog starts
            // closing.
            _deckDialog.OnCloseStart = () => RoomBase.ConnectController.OwnCtrl.SelectDeckClose();
            RoomBase.ConnectController.OwnCtrl.SelectDeckOpen();

            #endregion
        }

        #region デッキ情報
        public DeckData GetDeckData()
        {
            // Returns null while no deck has been chosen or restored.
            return RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck;
        }

        public void SetDeckData(DeckData deck)
        {
            // The deck must be non-null, since it is dereferenced throughout. It is first stored
            // for battle, then its flags and id are saved, and finally the room controller is told
            // about the choice.
            DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();

            // バトルで使うデータに格納
            SetBattleDeckData(deck);
            dataMgr.SetSelectTrialDeck(deck.IsDeckAttributeMatch(DeckAttributeType.TrialDeck));

            // These three keys are read back by SetLastUseDeck to restore the choice on a later
            // return to the room.
            PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.LAST_BATTLE_IS_DEFDECK, dataMgr.GetSelectDefDeck());
            PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.LAST_BATTLE_IS_TRIALDECK, dataMgr.GetSelectTrialDeck());
            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_ID, dataMgr.GetSelectDeckId());
            if (IsConvention)
            {
                // Convention rooms keep their own last-deck id, which SetLastUseDeck reads instead
                // of the general one when the room is a convention.
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.CONVENTION_LAST_SELECT_DECK_ID, dataMgr.GetSelectDeckId());
            }

            // Setting SelectedDeck is what enables the ready button on the next update, provided
            // the opponent is valid.
            RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck = deck;
            RoomBase.ConnectController.OwnCtrl.SelectDeck(deck, deck.IsDefaultDeck());
        }
        #endregion

        /// <summary>
        /// 準備完了時のUI更新処理.
        /// </summary>
        protected override void OnChangeReady(bool ready)
        {
            base.OnChangeReady(ready);

            // The deck button is locked while ready and unlocked again when ready is cancelled.
            SetButtonEnable(_deckButton, !ready);
        }

        /// <summary>
        /// プレイヤーイベントの追加
        /// </summary>
        protected override void AttachPlayerEvent()
        {
            base.AttachPlayerEvent();

            // Assignment with = replaces any earlier recovery handler. When the opponent recovers
            // in a not-ready state, this is treated as an opponent ready-cancel, and the
            // first-turn choice is refreshed.
            RoomBase.ConnectController.OppoCtrl.Target.EventHolder.OnRoomRecovery =
                (isReady) =>
                {
                    if (!isReady)
                    {
                        this.OnPlayerEventOpponentReadyCancel();
                        FirstTurnSelect.RefreshEnableFirstTurnChange();
                    }
                };
        }

        /// <summary>
        /// 最後に使ったデッキをセットします.
        /// </summary>
        /// <param name="isBattleEnd">バトル終了したかどうか</param>
        protected void SetLastUseDeck(bool isBattleEnd)
        {
            // Stays null unless one of the lookups below finds the saved id.
            DeckData deckData = null;

            // 観戦の時は何もしない
            if (RoomBase.ConnectController.IsWatch)
            {
                // Spectators return early, and SelectedDeck is left as it was.
                return;
            }

            // 最後に選択したデッキ一覧
            bool isDefdeck = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.LAST_BATTLE_IS_DEFDECK);
            // The defaults from PlayerPrefsWrapper apply when nothing was saved yet; how they
            // resolve depends on that wrapper.
            bool isTrialdeck = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.LAST_BATTLE_IS_TRIALDECK);
            int lastBattleDeckId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_ID);

            // 大会の場合は、専用デッキは使用出来ないのでfalseに
            if (RoomBase.ConnectController.IsConvention)
            {
                // In conventions, the default-deck flag is dropped and the convention-specific id
                // replaces the general one. The trial flag is still honoured.
                isDefdeck = false;
                lastBattleDeckId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.CONVENTION_LAST_SELECT_DECK_ID);
            }

            // Trial decks take priority, then default decks, then regular decks by id. For
            // example, with the trial flag set and id 5, only the trial list is searched for id 5;
            // if it is absent, the result is null.
            if (isTrialdeck)
            {
                // お試しデッキ
                deckData = this.DisplayDeckListParamData.GetDeckListByAttribute(DeckAttributeType.TrialDeck).FirstOrDefault(deckData2 => deckData2.GetDeckID() == lastBattleDeckId);
            }
            else if (isDefdeck)
            {
                // デフォルト
                deckData = this.DisplayDeckListParamData.GetDeckListByAttribute(DeckAttributeType.DefaultDeck).FirstOrDefault(deckData2 => deckData2.GetDeckID() == lastBattleDeckId);
            }
            else
            {
                deckData = GetDeckByDeckId(lastBattleDeckId);
            }

            // SelectedDeck is overwritten even with null, so a saved deck that no longer exists
            // clears the selection. SetDeckData, and with it the saves and the controller call,
            // runs only for a found deck.
            RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck = deckData;
            if (deckData != null)
            {
                SetDeckData(deckData);
            }
        }

        /// <summary>
        /// プレイヤー生存チェックの表示切替.
        /// </summary>
        /// <param name="disp">表示/非表示</param>
        public override void SetPlayerAliveCheckDisp(bool disp)
        {
            if (_roomDisplayBasePlayer != null)
		    {
                // The previous visibility is captured so that the timer events below fire only
                // when the state actually changes.
                bool getAlive = _roomDisplayBasePlayer.GetAliveVisible();

                _roomDisplayBasePlayer.SetAliveCheckDisp(disp);
                if (disp)
                {
                    // The own check takes precedence: while it is shown, the enemy check is
                    // hidden.
                    _roomDisplayBaseEnemy.SetAliveCheckDisp(false);
                }
                
                // Repeated calls with the same value change only the display and send no timer
                // event.
                if (getAlive != disp)
                {
                    if (!disp && OCFastCompetitionManager.GetInstance().isOpponentOnDisconnect)
                    {
                        // When the player's own check goes away while the opponent is still
                        // disconnected, the opponent's check is shown again before deciding
                        // whether the timer may resume.
                        _roomDisplayBaseEnemy.SetAliveCheckDisp(true);
                    }

                    //自身が再接続して、相手はまだ再接続してない場合
                    if (!disp && OCFastCompetitionManager.GetInstance().isOpponentOnDisconnect)
                    {
                        //相手はもう再接続した
                        OCFastCompetitionManager.GetInstance().isOpponentOnDisconnect = false;
                    }

                    // Showing the own check pauses the countdown. Hiding it resumes the countdown
                    // only when the enemy check is not visible, so in the case above where the
                    // enemy check was shown again, the timer stays paused, while
                    // isOpponentOnDisconnect has already been cleared.
                    if (disp)
                    {
                        OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.PAUSE_TIME_COUNT, null);
                    }
                    else
                    {
                        //相手生存中じゃない場合
                        if (_roomDisplayBaseEnemy.GetAliveVisible() == false)
                        {
                            OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.RESUME_TIME_COUNT, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 相手の生存チェック表示
        /// </summary>
        /// <param name="disp"></param>
        public override void SetOpponentAliveCheckDisp(bool disp)
        {
            // The previous visibility is read before the change, so the events below react only to
            // a real transition.
            bool getAlive = _roomDisplayBaseEnemy.GetAliveVisible();
            if (_roomDisplayBaseEnemy != null)
            {
                _roomDisplayBaseEnemy.SetAliveCheckDisp(disp);
            }
            // When the own check is visible, the enemy check is hidden again at once, which
            // matches the priority used in SetPlayerAliveCheckDisp.
            if (disp && _roomDisplayBasePlayer.GetAliveVisible())
            {
                _roomDisplayBaseEnemy.SetAliveCheckDisp(false);
            }

            // On a change, showing pauses the timer. Hiding, while the own check is off, resumes
            // it when the opponent is in the room and pauses it when the opponent slot is invalid.
            // Either way, the displayed countdown is then set or cleared.
            if (getAlive != disp)
            {
                if (disp)
                {
                    OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.PAUSE_TIME_COUNT, null);
                }
                else
                {
                    //自身生存中じゃない場合
                    if (!_roomDisplayBasePlayer.GetAliveVisible())
                    {
                        //相手が入室している場合
                        if (RoomBase.ConnectController != null && RoomBase.ConnectController.OppoCtrl != null && RoomBase.ConnectController.OppoCtrl.Target != null && RoomBase.ConnectController.OppoCtrl.Target.IsValid)
                        {
                            OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.RESUME_TIME_COUNT, null);
                        }
                        else if(RoomBase.ConnectController != null && RoomBase.ConnectController.OppoCtrl != null && RoomBase.ConnectController.OppoCtrl.Target != null && RoomBase.ConnectController.OppoCtrl.Target.IsValid == false)
                        {
                            //相手が入室していない場合
                            OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.PAUSE_TIME_COUNT, null);
                        }
                    }
                }
                //AliveCheck表示する時、相手の残り接続時間をセットする
                if (disp)
                {
                    // The countdown starts from the manager's remaining connect time for the
                    // opponent's viewer id.
                    this.setLeftTime(OCFastCompetitionManager.GetInstance().GetCompetitorLeftConnectTime(RoomBase.ConnectController.OppoCtrl.Target.ViewerId));
                }
                else
                {
                    // Zero stops the countdown, because OnMonoUpdateNt counts only while the value
                    // is above 0.
                    this.setLeftTime(0);
                }
            }
        }

        /// <summary> ルームからの切断と強制退室の両方編に利用される.</summary>
        public override void DisconnectForceExitRoom()
        {
            // The manager is told about the disconnect before the base class performs the exit,
            // but only when a connect controller exists.
            if (RoomBase.ConnectController != null)
            {
                OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.JPROOM_DISCONNECT, null);
            }
            base.DisconnectForceExitRoom();
        }

        /// <summary>
        /// 相手の入退室時
        /// </summary>
        /// <param name="exist">相手が入室したか</param>
        protected override void OnChangeExistOpponent(bool exist, bool beforeValue)
        {
            if (_roomDisplayBaseEnemy != null)
            {
                // The enemy display follows the opponent's presence on every change, including
                // departures.
                _roomDisplayBaseEnemy.SetExist(exist);
            }
            if (exist)
            {
                // When an opponent arrives, the invite placeholder is reset with a fresh
                // PlayerData.
                RoomInviteFriendClass.SetGrayEnemyInfo(new PlayerData(), false);
            }

            // レディボタンを操作可能にします。
            ReadyButtonEnable =
                RoomBase.ConnectController.OppoCtrl.Target.IsValid &&
                RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck != null;

            // The countdown resumes only on arrival with a valid opponent; a departure sends
            // nothing from here.
            if (exist && RoomBase.ConnectController != null && RoomBase.ConnectController.OppoCtrl != null && RoomBase.ConnectController.OppoCtrl.Target != null && RoomBase.ConnectController.OppoCtrl.Target.IsValid)
            {
                OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.RESUME_TIME_COUNT, null);
            }
        }

        /// <summary>
        /// OpenChat Fastに必要な情報の初期化
        /// </summary>
        protected void SetupSecond()
        {
            // The manager's room id is shown zero-padded to nine digits, so 1234 becomes
            // "000001234".
            this.m_labelRoomID.text = OCFastCompetitionManager.GetInstance().OCFastRoomId.ToString("000000000");

            Wizard.RoomMatch.Player own = RoomBase.ConnectController.OwnCtrl.Target;
            Wizard.RoomMatch.Player opponent = RoomBase.ConnectController.OppoCtrl.Target;

            // Handlers are added with +=, so each call to SetupSecond adds one more of each.
            own.EventHolder.OnExitRoom += () =>
            {
                // Leaving the room reports a disconnect only for a visitor whose checker shows an
                // opponent or self disconnect, or when the controller marks a self disconnect. An
                // ordinary exit sends no event.
                if ((RoomBase.ConnectController.PositionModeValue == RoomConnectController.PositionMode.VISITOR && _roomConnectChecker.IsDispOpponentDisconnect) ||
                    (RoomBase.ConnectController.PositionModeValue == RoomConnectController.PositionMode.VISITOR && _roomConnectChecker.IsSelfDisconnect) ||
                    RoomBase.ConnectController.IsDisconnectSelf)
                {
                    OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.JPROOM_DISCONNECT, null);
                }
            };
            // A forced close on the own side always reports a disconnect to the manager.
            own.EventHolder.OnForceCloseRoom += () =>
            {
                OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.JPROOM_DISCONNECT, null);
            };

            // Any close or forced close on the opponent's side is reported in the same way.
            opponent.EventHolder.OnCloseRoom += () =>
            {
                OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.JPROOM_DISCONNECT, null);
            };
            opponent.EventHolder.OnForceCloseRoom += () =>
            {
                OCFastCompetitionManager.GetInstance().callProtocolListener(OCFastCompetitionManager.EventType.JPROOM_DISCONNECT, null);
            };
        }

        /// <summary>
        /// ルームから退室する部分
        /// </summary>
        public void ExitRoomNt()
        {
            // Leaves the room and goes to MyPage; the remaining arguments of ExitOrRelease are
            // passed as null.
            this.ExitOrRelease(null, UIManager.ViewScene.MyPage, null, null);
        }

        /// <summary>
        /// デッキ選択画面を呼び出す最初の部分
        /// </summary>
        public void StartAutoReadyDeckSelect()
        {
            // isNeedAuto is set before the coroutine starts, so it is already true when the
            // automatic selection begins.
            isNeedAuto = true;
            StartCoroutine(AutoReadyDeckSelect());
        }

        /// <summary>
        /// 自分用デッキを選択して、相手がログインしてる後に自動でレディする部分
        /// </summary>
        /// <returns></returns>
        System.Collections.IEnumerator AutoReadyDeckSelect()
        {
            // Deck data is fetched only when no deck is selected; otherwise the coroutine goes
            // straight to the ready step.
            if (RoomBase.ConnectController.OwnCtrl.Target.SelectedDeck == null)
            {
                //デッキ情報を取りに行く
                var task = new DeckInfoTask();
                // The request uses the room's deck format. Its callback ignores the result, and
                // the decks are read from DisplayDeckListParamData afterwards.
                task.SetParameter(OCFastCompetitionManager.GetInstance().OCFastRoomDeckFormat);

                // The request runs on UIManager's coroutine runner, and this coroutine waits for
                // it to finish.
                yield return UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (_) => { }));

                //デッキ取得
                var dataMgr = GameMgr.GetIns().GetDataMgr();

                //デッキがとして取りに行く
                DeckData deckData = null;
                // The first deck of the room format that is usable, complete, normal and not empty
                // is taken. For example, in [incomplete A, complete normal B], B is chosen.
                List<DeckData> deckList = this.DisplayDeckListParamData.GetDeckListByFormat(OCFastCompetitionManager.GetInstance().OCFastRoomDeckFormat);
                if (deckList != null)
                {
                    for (int i = 0; i < deckList.Count; i++)
                    {
                        //デッキの条件を満たした場合
                        if (deckList[i].IsUsable() && deckList[i].GetDeckIsComplete() && deckList[i].IsNormalDeck() && !deckList[i].IsNoCard())
                        {
                            deckData = deckList[i];
                            break;
                        }
                    }
                }

                //取得できない場合デフォルトで補充
                if (deckData == null)
                {
                    // If no deck qualifies, the first default deck is taken.
                    foreach (var deck in this.DisplayDeckListParamData.GetDeckListByAttribute(DeckAttributeType.DefaultDeck))
                    {
                        deckData = deck;
                        break;
                    }
                }

                //デッキセット処理
                SetDeckData(deckData);

                // A deck dialog that is still open is closed once the automatic choice has been
                // applied.
                if (_deckDialog != null && _deckDialog.IsOpen() == true)
                {
                    _deckDialog.Close();
                }

                // Waits one second after choosing before attempting to ready up.
                yield return new WaitForSeconds(1);
            }

            //相手が揃ったらレディ
            if (IsReady == false && RoomBase.ConnectController != null)
            {
                // Readies only when not already ready and a connect controller exists. This step
                // also runs when a deck was already selected.
                OnBtnReady(null);
            }
        }

        #region 相手のチェックタイムカウント用

        /// <summary>
        /// Setting a new value also subtracts any partial second counted so far. For example, 10
        /// with 0.4 counted gives 9.6, and timePastTotal is not reset here.
        /// </summary>
        public void setLeftTime(int leftTime)
        {
            timeLeftCount = leftTime;
            updateLeftTime();
        }

        /// <summary>
        /// Runs every frame but counts only while time remains, so a value of 0 or less freezes the
        /// countdown.
        /// </summary>
        protected override void OnMonoUpdateNt()
        {
            //时间限时
            if (timeLeftCount > 0)
            {
                timePastTotal += UnityEngine.Time.deltaTime;
                if (timePastTotal >= 1.0f)
                {
                    //１秒ごとに時間減らす
                    updateLeftTime();
                    timePastTotal = 0;
                }
            }
        }

        private void updateLeftTime()
        {
            timeLeftCount -= timePastTotal;
            // Clamping at 0 also stops further counting in OnMonoUpdateNt.
            if (timeLeftCount < 0)
            {
                timeLeftCount = 0;
            }
        }

        #endregion 相手のチェックタイムカウント用

        /// <summary>
        /// 現在Alive check　UI表示中か
        /// </summary>
        /// <returns></returns>
        public bool getIsShowingAliveCheckNt()
        {
            // The result is true when either display exists and shows its alive check; a missing
            // display counts as not showing.
            bool result = false;
            if ((_roomDisplayBasePlayer != null && _roomDisplayBasePlayer.GetAliveVisible()) || (_roomDisplayBaseEnemy != null && _roomDisplayBaseEnemy.GetAliveVisible()))
            {
                result = true;
            }
            return result;
        }
    }
}
