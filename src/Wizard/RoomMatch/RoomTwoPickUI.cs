/*
 * Drives the two-pick room screen for the local player and the opponent. It builds the two player
 * panels from prefabs, restores an interrupted pick session after a reconnect, and shows, greys or
 * hides the deck-create and deck-recreate buttons. Most overrides call the RoomTwoPickUICommon
 * version first and then add two-pick steps, so shared state such as the selected deck and the
 * opponent's deck-create flag is already set when this class reads it. Recovery sends the user
 * back to class select or card select, depending on how far the saved task got, or rebuilds and
 * sends a finished deck.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cute;
using Wizard.Scripts.Network.Data.TableData;

namespace Wizard.RoomMatch
{
    public class RoomTwoPickUI : RoomTwoPickUICommon
    {
        #region DisplayObject

        /// <summary>
        /// Button that starts picking; UpdatePickStartButton decides whether it is shown or greyed,
        /// and it is enabled or disabled as the opponent appears or leaves.
        /// </summary>
        [SerializeField] private GameObject _twoPickDeckCreate = null;
        /// <summary>
        /// Button that discards the built deck and restarts picking; clicking it opens the
        /// confirmation dialog from the common base.
        /// </summary>
        [SerializeField] private GameObject _twoPickDeckReCreate = null;
        [SerializeField] private GameObject _twoPickPlayerPrefab = null;
        [SerializeField] private GameObject _twoPickEnemyPrefab = null;

        private RoomTwoPickPlayerDisplay _playerDisplay = null;
        private RoomTwoPickPlayerDisplay _enemyDisplay = null;

        /// <summary>
        /// Creates both player panels and registers them as the base's player and enemy displays,
        /// binds each to its connection target, then hooks the recreate button. The base fields
        /// must be set here because RoomUIBase reads them for resource paths, invites and
        /// alive-check display.
        /// </summary>
        protected override void CreateDisplayPrefabInstance()
        {
            _playerDisplay = CreateDisplayPrefab(_twoPickPlayerPrefab).GetComponent<RoomTwoPickPlayerDisplay>();
            _enemyDisplay = CreateDisplayPrefab(_twoPickEnemyPrefab).GetComponent<RoomTwoPickPlayerDisplay>();

            _roomDisplayBasePlayer = _playerDisplay;
            _roomDisplayBaseEnemy = _enemyDisplay;

            var ownPlayer = RoomBase.ConnectController.OwnCtrl.Target;
            var enemyPlayer = RoomBase.ConnectController.OppoCtrl.Target;

            _playerDisplay.Initialize(this, ownPlayer);
            _enemyDisplay.Initialize(this, enemyPlayer);

            UIEventListener.Get(_twoPickDeckReCreate).onClick += OnClickDeckReCreateButton;
        }

        /// <summary>
        /// Runs the base recovery first, then restores the pick session. An unpicked class or chaos
        /// sends the user to class select. A saved deck under 30 cards resumes card select with the
        /// picked cards reloaded. A deck of 30 or more is rebuilt as a DeckData and selected, and
        /// in RoomTwoPick battles it is also sent to the opponent.
        /// </summary>
        protected override IEnumerator RecoveryRoom()
        {
            yield return base.RecoveryRoom();

            // With neither candidate saved there is no pick session to restore, so only the base
            // room state comes back.
            if (this.RecoveryTask.CandidateClass == null && this.RecoveryTask.CandidateChaos == null)
            {
                yield break;
            }

            // ランダムで決定した結果も復帰
            Data.TwoPickInfo.classInfo = RecoveryTask.CandidateClass;
            if (RecoveryTask.CandidateChaos != null)
            {
                Data.RoomTwoPickInfo.CandidateChaos = RecoveryTask.CandidateChaos;
            }

            // クラス選択画面が途中のときはクラス選択画面に遷移
            if (RoomBase.ConnectController.IsChaosFormat)
            {
                // A selected id of 0 means no choice was made yet.
                if (RecoveryTask.CandidateChaos.SelectedChaosId == 0)
                {
                    _roomTwoPickUI.MoveFromRoomToClassSelect(this.RecoveryTask);
                    yield break;
                }
            }
            else if (this.RecoveryTask.CandidateClass.selectedClassId == 0)
            {
                _roomTwoPickUI.MoveFromRoomToClassSelect(this.RecoveryTask);
                yield break;
            }

            // カード選択画面が途中のとき：そのデッキ情報を引き継いでカード選択画面に遷移
            if (this.RecoveryTask.TwoPickSelectedDeck != null)
            {
                Data.RoomTwoPickInfo.deckData = RecoveryTask.TwoPickSelectedDeck;

                // Example: a saved deck of 12 card ids is below 30, so card select resumes with
                // those 12 cards. A saved deck of 30 ids goes to the finished-deck branch instead.
                if (this.RecoveryTask.TwoPickSelectedDeck.cardIds.Length < 30)
                {
                    Data.RoomTwoPickInfo.candidateCardInfo = RecoveryTask.CandidateCardInfo;

                    _roomTwoPickUI.MoveFromRoomToCardSelect(RecoveryTask.TwoPickSelectedDeck.classId);

                    // カード一覧を復帰
                    if (this.RecoveryTask.TwoPickSelectedDeck.cardIds.Length > 0)
                    {
                        // Reached only when at least one card was already picked; an empty saved
                        // deck starts card select with nothing loaded.
                        var cardIds = new List<int>();
                        cardIds.AddRange(this.RecoveryTask.TwoPickSelectedDeck.cardIds);
                        _roomTwoPickUI.CardLoad(cardIds, false);
                    }
                }
                else
                {
                    // デッキ作成済みのとき
                    var record = RecoveryTask.TwoPickSelectedDeck;
                    // Only the class and card list come from the saved record; GetDeckData builds
                    // its decks with the same format and attribute.
                    var deck = new DeckData(Format.Max, DeckAttributeType.Invalid);
                    var cardIds = new List<int>();
                    cardIds.AddRange(record.cardIds);

                    deck.SetDeckClassID(record.classId);
                    deck.SetCardIdList(cardIds, false);

                    SetDeckData(deck);

                    // デッキ作り直しボタンの有効化
                    if (RecoveryTask.IsTwoPickFinishBattle)
                    {
                        // Recreate is offered only when the saved task says a battle already
                        // finished with this deck.
                        SetTwoPickDeckReCreateButtonVisible(true);
                        RoomBase.ConnectController.OppoCtrl.Target.IsTwoPickDeckCreateEnable = true;
                    }

                    if (RoomBase.ConnectController.BattleParameterInstance.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick)
                    {
                        SendDeckNotify(deck);
                    }
                }
            }

            // 相手が送信済みのときその情報を反映する
            if (this.RecoveryTask.IsEnableOpponentInfo)
            {
                // Restores the opponent's reported card count so its counter shows correctly after
                // reconnecting.
                RoomBase.ConnectController.OppoCtrl.Target.DeckCreateNumber = this.RecoveryTask.OpponentCardCount;
            }
        }

        /// <summary>
        /// Outside two-pick the button changes are skipped, but the base call still clears the own
        /// selected deck.
        /// </summary>
        protected override void OnChangeExistOpponent(bool exist, bool beforeValue)
        {
            base.OnChangeExistOpponent(exist, beforeValue);

            if (RoomBase.ConnectController.IsTwoPick == false)
            {
                return;
            }

            if (_twoPickDeckCreate != null)
            {
                SetButtonEnable(_twoPickDeckCreate, exist);
            }

            if (exist == false)
            {
                // The recreate button is hidden when the opponent leaves; nothing here shows it
                // again when a new opponent arrives.
                _twoPickDeckReCreate.gameObject.SetActive(false);
            }
        }

        protected override void OnPlayerEventOpponentExit()
        {
            base.OnPlayerEventOpponentExit();

            if (_roomTwoPickUI != null)
            {
                _roomTwoPickUI.OnEnemyExitRoom();
            }

            SetTwoPickDeckReCreateButtonVisible(false);
        }

        /// <summary>
        /// After the shared setup, sets the two-pick icon and label layout, reapplies the last deck
        /// when opponent data was saved, and turns on the enemy's deck-create counter. The recreate
        /// button and the opponent's deck-create flag are enabled after a battle once matching has
        /// finished, and they are always enabled on recovery.
        /// </summary>
        protected override void OnSetupFinish(bool isBattleEnd)
        {
            base.OnSetupFinish(isBattleEnd);

            if (this.BattleParameterInstance.IsDisplayTwoPickIcon)
            {
                UiCardList.SetFormatIcon("icon_2pick");
            }
            UiCardList.SetLabelPositionToNoDeckName();
            if (RoomBase.saveOpponentData != null)
            {
                SetLastUseDeck(isBattleEnd);
            }
            _enemyDisplay.SetDeckCreateNumberDisp(true);

            // 戦闘終了時、マッチング終了済みなら「もう一度」ボタンを活性化する
            // ただし復帰時はここで活性化
            if (isBattleEnd || isRecoveryRoom)
            {
                if (RoomBase.IsMatchingFinish || isRecoveryRoom)
                {
                    SetTwoPickDeckReCreateButtonVisible(true);
                    RoomBase.ConnectController.OppoCtrl.Target.IsTwoPickDeckCreateEnable = true;
                }
            }

            if (_twoPickWatchUI != null)
            {
                _twoPickWatchUI.OnRoomUISetupFinish();
            }
        }

        public void SetDeckCreateNumberDisp(bool isDisp)
        {
            _enemyDisplay.SetDeckCreateNumberDisp(isDisp);
        }

        /// <summary>
        /// After a RoomTwoPick battle, resends the current deck only when the own DeckCreateNumber
        /// is above 0, so a count reset to 0 sends nothing.
        /// </summary>
        protected override void SetupFinishAfterNodeParse(bool isBattleEnd)
        {
            base.SetupFinishAfterNodeParse(isBattleEnd);

            // 戦闘終了したら新しいデッキを生成して送る
            if (isBattleEnd)
            {
                var ctrl = RoomBase.ConnectController.OwnCtrl as PlayerControllerForOwn;

                if (ctrl != null && RoomBase.ConnectController.BattleParameterInstance.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick
                    && ctrl.Target != null)
                {
                    if (ctrl.Target.DeckCreateNumber > 0)
                    {
                        SendDeckNotify(this.GetDeckData());
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes both panels. The enemy panel is skipped while a friend invite is shown there,
        /// because DisplayInviteFriendInfo draws the invited friend in that panel.
        /// </summary>
        protected override void UpdateUIBody()
        {
            base.UpdateUIBody();

            Player ownPlayer = RoomBase.ConnectController.OwnCtrl.Target;
            Player enemyPlayer = RoomBase.ConnectController.OppoCtrl.Target;

            _playerDisplay.UpdateUI(ownPlayer);

            if (enemyPlayer.IsFriendInviting == false)
            {
                _enemyDisplay.UpdateUI(enemyPlayer);
            }

            UpdatePickStartButton();
        }

        /// <summary>
        /// Watchers never see the start button. For others it is first hidden and un-greyed. It is
        /// then shown greyed while no valid opponent exists, or shown active only when no deck is
        /// selected and recreate is not enabled. Example: a valid opponent plus a selected deck
        /// leaves the button hidden.
        /// </summary>
        void UpdatePickStartButton()
        {
            if (this.OwnRole == RoomConnectController.PositionMode.WATCHER)
            {
                _twoPickDeckCreate.SetActive(false);
                return;
            }

            _twoPickDeckCreate.SetActive(false);
            UIManager.SetObjectToGrey(_twoPickDeckCreate, false, true);

            var own = RoomBase.ConnectController.OwnCtrl.Target;
            var oppo = RoomBase.ConnectController.OppoCtrl.Target;

            if (oppo.IsValid == false)
            {
                _twoPickDeckCreate.SetActive(true);
                UIManager.SetObjectToGrey(_twoPickDeckCreate, true, true);
                return;
            }

            if (own.SelectedDeck == null && own.IsTwoPickDeckCreateEnable == false)
            {
                _twoPickDeckCreate.SetActive(true);
            }
        }

        /// <summary>
        /// Reapplies the last deck before handing off to the base setup.
        /// </summary>
        protected override IEnumerator SetupOnlyReturnRoom(bool isBattleEnd)
        {
            SetLastUseDeck(isBattleEnd);

            yield return base.SetupOnlyReturnRoom(isBattleEnd);
        }

        protected override void SetLastUseDeck(bool isBattleEnd)
        {
            base.SetLastUseDeck(isBattleEnd);
        }

        /// <summary>
        /// Refreshes so the buttons reflect the opponent reopening deck selection.
        /// </summary>
        protected override void OnPlayerEventOpponentSelectDeckOpen()
        {
            base.OnPlayerEventOpponentSelectDeckOpen();

            this.UpdateUI();
        }

        /// <summary>
        /// Greys the recreate button while ready and restores it when ready is cancelled.
        /// </summary>
        protected override void OnChangeReady(bool ready)
        {
            base.OnChangeReady(ready);

            SetTwoPickDeckReCreateButtonToGrey(ready);
        }

        protected override void SetTwoPickDeckReCreateButtonVisible(bool visible)
        {
            _twoPickDeckReCreate.gameObject.SetActive(visible);
        }

        /// <summary>
        /// Greying happens only in RoomTwoPick battles or the Cube format; otherwise the ready
        /// state leaves the button's look unchanged.
        /// </summary>
        void SetTwoPickDeckReCreateButtonToGrey(bool isGrey)
        {
            if (RoomBase.ConnectController.BattleParameterInstance.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick
                || RoomBase.ConnectController.BattleParameterInstance.TwoPickFormat == TwoPickFormat.Cube)
            {
                UIManager.SetObjectToGrey(_twoPickDeckReCreate.gameObject, isGrey, true);
            }
        }

        /// <summary>
        /// Plays the decide sound and asks for confirmation; the reset itself runs in the dialog's
        /// first button.
        /// </summary>
        void OnClickDeckReCreateButton(GameObject obj)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            DeckCreateCheckDialog();
        }

        #endregion
    }
}
