/*
 * Runs the draft-format room 2Pick screen. It builds the owner and guest panels, using the watch
 * prefabs when spectating, and binds player events so that deck changes redraw both panels. It
 * also restores the drafting state after someone re-enters the room. A refresh requested while
 * either panel is inactive is skipped and marked in a flag, and Update replays it once both panels
 * are active. On recovery the screen goes to class or chaos select, to card select with the cards
 * already picked, or to a finished deck. The opponent's chosen deck is rebuilt from server data.
 * The player's selected card IDs are saved as JSON in PlayerPrefs at matching start and read back
 * in SetupRecovery.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard.Scripts.Network;
using Wizard.RoomMatch;

namespace Wizard.RoomMatch
{
    /// <summary>
    /// ルームマッチ2pickのドラフト方式時の処理全般
    /// </summary>
    public class RoomTwoPickDraftUI : RoomTwoPickUICommon
    {
        /// <summary>
        /// Greyed by SetTwoPickDeckReCreateButtonToGrey when the ready state changes, but only in
        /// RoomTwoPick battles or in Cube format.
        /// </summary>
        [SerializeField] private GameObject _twoPickDeckReCreate;
        /// <summary>
        /// Owner and guest prefab pair for players; the Watch pair below is used instead when
        /// ConnectController.IsWatch is true.
        /// </summary>
        [SerializeField] private GameObject _twoPickDraftOwnerPrefab;
        [SerializeField] private GameObject _twoPickDraftGuestPrefab;
        [SerializeField] private GameObject _twoPickDraftOwnerWatchPrefab;
        [SerializeField] private GameObject _twoPickDraftGuestWatchPrefab;

        private RoomTwoPickDraftPlayerDisplay _playerDisplay;
        private RoomTwoPickDraftPlayerDisplay _enemyDisplay;
        /// <summary>
        /// Set when UpdateUIBody ran while a panel was inactive. Update clears it and calls
        /// UpdateUI again once both panels are active, so the skipped refresh is not lost.
        /// </summary>
        private bool _updateCalledInHide;

        protected override void CreateDisplayPrefabInstance()
        {
            if(!RoomBase.ConnectController.IsWatch)
            {
                _playerDisplay = CreateDisplayPrefab(this._twoPickDraftOwnerPrefab).GetComponent<RoomTwoPickDraftPlayerDisplay>();
                _enemyDisplay = CreateDisplayPrefab(this._twoPickDraftGuestPrefab).GetComponent<RoomTwoPickDraftPlayerDisplay>();
            }
            else
            {
                _playerDisplay = CreateDisplayPrefab(this._twoPickDraftOwnerWatchPrefab).GetComponent<RoomTwoPickDraftPlayerDisplay>();
                _enemyDisplay = CreateDisplayPrefab(this._twoPickDraftGuestWatchPrefab).GetComponent<RoomTwoPickDraftPlayerDisplay>();
            }

            // Hands the created panels to the base-class display fields before each panel is
            // initialised with this screen.
            this._roomDisplayBasePlayer = this._playerDisplay;
            this._roomDisplayBaseEnemy = this._enemyDisplay;
            this._playerDisplay.Initialize(this);
            this._enemyDisplay.Initialize(this);

            // Only spectators also redraw when the own-side player's draft deck changes; every
            // client redraws on the opponent's deck events bound below.
            if (RoomBase.ConnectController.IsWatch)
            {
                RoomBase.ConnectController.OwnCtrl.Target.EventHolder.DraftDeck = (deck) =>
                {
                    UpdateUI();
                };
            }

            //詳細表示などのためのイベントをバインド
            Player target = RoomBase.ConnectController.OppoCtrl.Target;
            target.EventHolder.OnTwoPickDeckReset = () =>
            {
                UpdateUI();

                // The cast gives null unless the own controller is a PlayerControllerForOwn, so
                // only that side forwards the opponent's reset to watchers.
                var ownerCtrl = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
                if (ownerCtrl != null)
                {
                    ownerCtrl.SendOpponentResetForWatch();
                }
            };
            target.EventHolder.DraftDeck = (deck) =>
            {
                UpdateUI();
            };
        }

        /// <summary>
        /// UIの更新ができない状態かどうか
        /// </summary>
        /// <returns>更新不可ならtrueが返る</returns>
        private bool CanNotUpdateUI()
        {
            // activeInHierarchy is false if the panel or any parent is inactive, so hiding either
            // panel by any route blocks the refresh.
            if (!_playerDisplay.gameObject.activeInHierarchy ||
                !_enemyDisplay.gameObject.activeInHierarchy)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        protected override void Update()
        {
            base.Update();

            if (_updateCalledInHide &&  !CanNotUpdateUI())
            {
                _updateCalledInHide = false;
                UpdateUI();
            }
        }

        protected override void UpdateUIBody()
        {
            base.UpdateUIBody();

            // The refresh is deferred rather than dropped; the flag makes Update retry it.
            if (CanNotUpdateUI())
            {
                _updateCalledInHide = true;
                return;
            }

            //プレイヤー表示をアップデート
            Player owner = RoomBase.ConnectController.OwnCtrl.Target;
            Player guest = RoomBase.ConnectController.OppoCtrl.Target;
            // Each panel takes its own player first and the other player second, so the enemy
            // panel below gets (guest, owner).
            _playerDisplay.UpdateUI(owner, guest);

            //エネミー招待中判定
            if (!guest.IsFriendInviting)
            {
                _enemyDisplay.UpdateUI(guest, owner);
            }
        }

        /// <summary>
        /// 入退場でのルーム画面復帰に必要な処理
        /// </summary>
        /// <returns>コルーチン</returns>
        protected override IEnumerator RecoveryRoom()
        {
            // The base recovery runs first and supplies RecoveryTask.
            yield return base.RecoveryRoom();
            //ルームが不正な状態なら何もしない
            if (this.RecoveryTask.CandidateClass == null && this.RecoveryTask.CandidateChaos == null)
            {
                yield break;
            }

            // classInfo is assigned even when it is null and only chaos candidates exist.
            Data.TwoPickInfo.classInfo = RecoveryTask.CandidateClass;
            if (RecoveryTask.CandidateChaos != null)
            {
                Data.RoomTwoPickInfo.CandidateChaos = RecoveryTask.CandidateChaos;
            }
            // In chaos format SelectedChaosId is checked, otherwise selectedClassId; a value of 0
            // means nothing is chosen yet, so the flow returns to class select and recovery ends
            // there.
            if (RoomBase.ConnectController.IsChaosFormat)
            {
                // カオス選択時、未選択の場合
                if (this.RecoveryTask.CandidateChaos.SelectedChaosId == 0)
                {
                    this._roomTwoPickUI.MoveFromRoomToClassSelect(RecoveryTask);
                    yield break;
                }
            }
            else
            {
                // クラス選択時、未選択の場合
                if (this.RecoveryTask.CandidateClass.selectedClassId == 0)
                {
                    this._roomTwoPickUI.MoveFromRoomToClassSelect(RecoveryTask);
                    yield break;
                }
            }
            if (this.RecoveryTask.TwoPickSelectedDeck != null)
            {
                Data.RoomTwoPickInfo.deckData = RecoveryTask.TwoPickSelectedDeck;
                // Fewer than 30 cards means drafting is unfinished. For example, with 12 picked,
                // card select opens for the deck's class and those 12 IDs are reloaded; with 0
                // picked the reload is skipped. At 30 or more the deck is treated as complete.
                if (this.RecoveryTask.TwoPickSelectedDeck.cardIds.Length < 30)
                {
                    Data.RoomTwoPickInfo.candidateCardInfo = RecoveryTask.CandidateCardInfo;
                    this._roomTwoPickUI.MoveFromRoomToCardSelect(RecoveryTask.TwoPickSelectedDeck.classId);
                    if (RecoveryTask.TwoPickSelectedDeck.cardIds.Length > 0)
                    {
                        List<int> list = new List<int>();
                        list.AddRange(RecoveryTask.TwoPickSelectedDeck.cardIds);
                        this._roomTwoPickUI.CardLoad(list, false);
                    }
                }
                else
                {
                    Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.Deck arenaDeck = RecoveryTask.TwoPickSelectedDeck;
                    // The finished server deck is converted into a DeckData, which becomes the
                    // current deck.
                    DeckData targetDeck = new DeckData(Format.Max, DeckAttributeType.Invalid);
                    List<int> cardIDList = new List<int>();
                    cardIDList.AddRange(arenaDeck.cardIds);

                    targetDeck.SetDeckClassID(arenaDeck.classId);
                    targetDeck.SetCardIdList(cardIDList, false);
                    SetDeckData(targetDeck);

                    // After a finished battle, the opponent's deck creation is enabled again.
                    if (RecoveryTask.IsTwoPickFinishBattle)
                    {
                        RoomBase.ConnectController.OppoCtrl.Target.IsTwoPickDeckCreateEnable = true;
                    }

                    //ルーム対戦時、作成完了通知を相手に送信する
                    if (RoomBase.ConnectController.BattleParameterInstance.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick)
                    {
                        SendDeckNotify(targetDeck);
                    }
                    //ドラフト方式時
                    else if (RoomBase.ConnectController.BattleParameterInstance.
                        TwoPickFormat == TwoPickFormat.Backdraft)
                    {
                        this.RestoreLastBattleDeck(targetDeck, RecoveryTask.IsTwoPickFinishBattle,
                            RecoveryTask.TwoPickDraftEnemyChoiceDeck);
                        SetDeckData(targetDeck);
                    }
                }
            }
            // The opponent's pick count is restored only when the server marks the opponent info
            // as available.
            if (RecoveryTask.IsEnableOpponentInfo)
            {
                RoomBase.ConnectController.OppoCtrl.Target.DeckCreateNumber = RecoveryTask.OpponentCardCount;
            }

            //ドラフトで保持しているデッキをセット
            if (RecoveryTask.TwoPickDraftEnemyChoiceDeck != null)
            {
                DeckData enemyDeckData = new DeckData(Format.Max, DeckAttributeType.Invalid);
                Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.Deck deck = RecoveryTask.TwoPickDraftEnemyChoiceDeck;
                enemyDeckData.SetDeckClassID(deck.classId);
                enemyDeckData.SetCardIdList(new List<int>(deck.cardIds), false);
                enemyDeckData.SetSkinId(GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(deck.classId, true).skin_id);
                enemyDeckData.SetDeckSleeveID(SelfSleeveIdForTwoPick);
                RoomConnectController cnt = RoomBase.ConnectController;
                if (cnt != null)
                {
                    cnt.OppoCtrl.Target.SelectedDeck = enemyDeckData;
                }
            }
        }

        /// <summary>
        /// Does nothing unless beforeBattleStarted is true. It builds a two-slot array of [own
        /// deck, opponent deck] and sends it to watchers through the owner controller. Either slot
        /// stays null when its source is missing. The opponent slot is filled only when the server
        /// deck's class ID is a key of the class parameter dictionary, and filling it also shows
        /// the stage setting button.
        /// </summary>
        public void RestoreLastBattleDeck(DeckData mySelectDeck, bool beforeBattleStarted, Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.Deck deck)
        {
            if (beforeBattleStarted)
            {
                // A null deck yields class 0, and the deck != null check below keeps that case
                // out.
                int classid = deck != null ? deck.classId : 0;
                DeckData[] deckDataArray = new DeckData[2];
                var ownerCtrl = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
                var opponentCtrl = RoomBase.ConnectController.OppoCtrl as PlayerControllerForOpponent;
                if (mySelectDeck != null)
                {
                    deckDataArray[0] = mySelectDeck;
                }
                if (deck != null && GameMgr.GetIns().GetDataMgr().GetClassPrmDictionary().ContainsKey(classid))
                {
                    DeckData deckData = new DeckData(Format.Max, DeckAttributeType.Invalid);
                    deckData.SetDeckClassID(classid);
                    deckData.SetCardIdList(new List<int>(deck.cardIds), false);
                    deckData.SetSkinId(GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(classid, true).skin_id);
                    deckData.SetDeckSleeveID(SelfSleeveIdForTwoPick);
                    if (opponentCtrl != null)
                    {
                        opponentCtrl.Target.SelectedDeck = deckData;
                    }
                    _playerDisplay.SetStageSettingButtonVisible(true);
                    deckDataArray[1] = deckData;
                }

                //ウォッチャーが存在するなら、開始前に決めたデッキが配信できていないので、配信する
                if (ownerCtrl != null)
                {
                    ownerCtrl.SendDraftChoiceDeckForWatch(deckDataArray);
                }
            }
        }

        /// <summary>
        /// When the opponent leaves, the 2Pick UI is told and the recreate button is hidden; this
        /// class's override of that call has an empty body.
        /// </summary>
        protected override void OnPlayerEventOpponentExit()
        {
            base.OnPlayerEventOpponentExit();
            if (_roomTwoPickUI != null)
            {
                _roomTwoPickUI.OnEnemyExitRoom();
            }
            this.SetTwoPickDeckReCreateButtonVisible(false);
        }

        protected override void OnSetupFinish(bool isBattleEnd)
        {
            base.OnSetupFinish(isBattleEnd);
            if (BattleParameterInstance.IsDisplayTwoPickIcon)
            {
                this.UiCardList.SetFormatIcon("icon_2pick");
            }
            this.UiCardList.SetLabelPositionToNoDeckName();
            if (RoomBase.saveOpponentData != null)
            {
                // The last used deck is restored here only when saved opponent data exists.
                this.SetLastUseDeck(isBattleEnd);
            }

            if (isBattleEnd || isRecoveryRoom)
            {
                //マッチングが終了しているルームに入った時の処理
                if (RoomBase.IsMatchingFinish || isRecoveryRoom)
                {
                    RoomBase.ConnectController.OppoCtrl.Target.IsTwoPickDeckCreateEnable = true;
                }
            }
            if (this._twoPickWatchUI != null)
            {
                this._twoPickWatchUI.OnRoomUISetupFinish();
            }
        }

        protected override IEnumerator SetupOnlyReturnRoom(bool isBattleEnd)
        {
            // The last deck is set before the base setup coroutine runs.
            this.SetLastUseDeck(isBattleEnd);
            yield return base.SetupOnlyReturnRoom(isBattleEnd);
        }

        protected override void SetupFinishAfterNodeParse(bool isBattleEnd)
        {
            base.SetupFinishAfterNodeParse(isBattleEnd);

            //対戦復帰時、作成完了していなかったら作成完了をセンドする
            //ウォッチャーは作成しない
            if (isBattleEnd)
            {
                var ownerCtrl = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
                if (ownerCtrl != null &&
                    RoomBase.ConnectController.BattleParameterInstance.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick &&
                    ownerCtrl.Target != null &&
                    ownerCtrl.Target.DeckCreateNumber > 0)
                {
                    //ルームバトル復帰
                    SendDeckNotify(this.GetDeckData());
                }
            }
        }

        protected override void SetLastUseDeck(bool isBattleEnd)
        {
            base.SetLastUseDeck(isBattleEnd);

            DeckData roomDeck = GameMgr.GetIns().GetDataMgr()._roomTwoPickDeckData;

            //バトル中に戻ってきた場合は、 RoomTwoPickDraftUI で作ったタマをセットする
            var connectController = RoomConnectController.IsAlreadyStartBattle;
            RestoreLastBattleDeck(roomDeck, connectController,
                Data.RoomTwoPickBeforeBattleInfo.receiveDeck);

            SetDeckData(roomDeck);
        }

        protected override void OnPlayerEventOpponentSelectDeckOpen()
        {
            base.OnPlayerEventOpponentSelectDeckOpen();
            //デッキが全て出揃ったら、デッキ詳細を閉じ、カード詳細を閉じ、表示を更新する
            DeckViewClose();
            CardDetail.Hide();
            UpdateUI();
        }

        protected override void OnChangeReady(bool ready)
        {
            base.OnChangeReady(ready);
            // Being ready greys the recreate button, and un-readying restores it.
            SetTwoPickDeckReCreateButtonToGrey(ready);
        }

        public override void OnInviteCancel()
        {
            base.OnInviteCancel();
            // With no opponent present, the enemy panel's friend-invite display is reset as well.
            if (!IsExistOppo)
            {
                OnInviteFriendCancel();
            }
        }

        public void OnInviteFriendCancel()
        {
            _enemyDisplay.OnInviteFriendCancel();
        }

        protected override void SetupRecovery()
        {
            base.SetupRecovery();
            //保持していたデッキを復帰させておく
            List<int> deck = LitJson.JsonMapper.ToObject<List<int>>(PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.ROOM_MATCH_2PICK_DRAFT_MY_SELECT_DECK));
            GameMgr.GetIns().GetDataMgr()._roomTwoPickDeckData.SetCardIdList(deck, false);
            Data.RoomTwoPickInfo.deckData.cardIds = deck.ToArray();
        }

        /// <summary>
        /// The body is empty, so the base visibility toggle is replaced with no action here.
        /// </summary>
        protected override void SetTwoPickDeckReCreateButtonVisible(bool visible)
        {
        }

        protected override void OnMatchingStart()
        {
            base.OnMatchingStart();

            //選んだデッキを保存しておく
            PlayerControllerForOwn ctrl = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;
            // Only a PlayerControllerForOwn saves the deck, so a spectator writes nothing.
            if (ctrl != null)
            {
                //保持していたデッキを保存しておく
                string deck = LitJson.JsonMapper.ToJson(ctrl.Target.SelectedDeck.GetCardIdList());
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.ROOM_MATCH_2PICK_DRAFT_MY_SELECT_DECK, deck);
            }
        }

        private void SetTwoPickDeckReCreateButtonToGrey(bool isGrey)
        {
            // In any other battle type or format the button's grey state is left unchanged.
            if (RoomBase.ConnectController.BattleParameterInstance.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick
                || RoomBase.ConnectController.BattleParameterInstance.TwoPickFormat == TwoPickFormat.Cube)
            {
                UIManager.SetObjectToGrey(_twoPickDeckReCreate.gameObject, isGrey, true);
            }
        }
    }
}
