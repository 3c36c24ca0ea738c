/*
 * Drives the room screen for a two-pick room match by layering two-pick controls on top of the
 * single-deck room base. When the battle's two-pick format is Backdraft, it instantiates a draft
 * panel and a pair of player panels. It picks owner/guest or spectator variants of those panels
 * and installs the pair as the base class's player and enemy displays. Room events arrive through
 * the overridden handlers, and after the base handling each is passed on to whichever of the draft
 * panel, the deck-select panel or the scene's recreate-deck button exists. The draft panel stays
 * null for every other format, so each forwarding step checks it first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard.RoomMatch
{
    public class OCFastRoomTwoPickUI : RoomSingleDeckUIBase
    {
        #region UIコンポーネント
        /// <summary>
        /// Deck-select panel placed in the scene. Handlers check it for null because some events
        /// can arrive before it is set up.
        /// </summary>
        [SerializeField] protected OCFastRoomTwoPickDeckSelect _roomTwoPickUI;
        [SerializeField] private TwoPickWatch _twoPickWatchUI;

        [SerializeField] GameObject _twoPickDeckBase;
        [SerializeField] GameObject _twoPickDeckCreate;
        /// <summary>
        /// Scene-level recreate-deck button. It is used directly when no draft panel exists, and it
        /// is greyed separately depending on the battle type and format.
        /// </summary>
        [SerializeField] GameObject _twoPickDeckReCreate;
        #endregion

        #region Prefab
        [SerializeField] private GameObject _twoPickDraftPrefab;
        [SerializeField] private GameObject _twoPickPlayerPrefab;
        [SerializeField] private GameObject _twoPickEnemyPrefab;
        [SerializeField] private GameObject _twoPickWatchPlayerPrefab;
        [SerializeField] private GameObject _twoPickWatchEnemyPrefab;
        [SerializeField] private GameObject _twoPickDraftOwnerPrefab;
        [SerializeField] private GameObject _twoPickDraftGuestPrefab;
        [SerializeField] private GameObject _twoPickDraftOwnerWatchPrefab;
        [SerializeField] private GameObject _twoPickDraftGuestWatchPrefab;
        #endregion

        #region プロパティ
        /// <summary>
        /// Set only by CreateDisplayPrefabInstance for the Backdraft format and null otherwise,
        /// which routes button state to the scene objects instead.
        /// </summary>
        private OCFastRoomTwoPickDraftUI _twoPickDraft;
        private OCFastRoomTwoPickDraftPlayerDisplay _twoPickDraftPlayer;
        private OCFastRoomTwoPickDraftPlayerDisplay _twoPickDraftEnemy;
        public OCFastRoomTwoPickDraftUI TwoPickDraftUI { get { return _twoPickDraft; } }
        public OCFastRoomTwoPickDeckSelect RoomTwoPickDeckSelect { get { return _roomTwoPickUI; } }
        #endregion

        public override void Initialize()
        {
            base.Initialize();

            // In spectator mode the watch panel's state coroutine is started once here, after the
            // base initialization has run.
            if (RoomBase.ConnectController.IsWatch) //観覧モードの場合、ウォッチ用のUIの初期化
            {
                StartCoroutine(_twoPickWatchUI.WatchState());
            }
        }
        protected override void CreateDisplayPrefabInstance()
        {
            // For every other format nothing is created here, so the base player and enemy
            // displays keep whatever they already held.
            if (RoomBase.ConnectController.BattleParameterInstance.TwoPickFormat == TwoPickFormat.Backdraft)
            {
                _twoPickDraft = CreateDisplayPrefab(_twoPickDraftPrefab).GetComponent<OCFastRoomTwoPickDraftUI>();
                if(!RoomBase.ConnectController.IsWatch)
                {
                    _twoPickDraftPlayer = CreateDisplayPrefab(_twoPickDraftOwnerPrefab).GetComponent<OCFastRoomTwoPickDraftPlayerDisplay>();
                    _twoPickDraftEnemy = CreateDisplayPrefab(_twoPickDraftGuestPrefab).GetComponent<OCFastRoomTwoPickDraftPlayerDisplay>();
                }
                else
                {
                    _twoPickDraftPlayer = CreateDisplayPrefab(_twoPickDraftOwnerWatchPrefab).GetComponent<OCFastRoomTwoPickDraftPlayerDisplay>();
                    _twoPickDraftEnemy = CreateDisplayPrefab(_twoPickDraftGuestWatchPrefab).GetComponent<OCFastRoomTwoPickDraftPlayerDisplay>();
                }

                // Handing the two draft panels to the base fields lets the inherited room logic
                // update them like ordinary player displays. The draft panel is initialized last,
                // once both panels exist.
                _roomDisplayBasePlayer = _twoPickDraftPlayer;
                _roomDisplayBaseEnemy = _twoPickDraftEnemy;
                _twoPickDraft.Initialize(this, _twoPickDraftPlayer, _twoPickDraftEnemy);
            }
        }

#region イベンドハンドラ
protected override void OnChangeExistOpponent(bool exist, bool beforeValue)
        {
            base.OnChangeExistOpponent(exist, beforeValue);
            if (RoomBase.ConnectController.IsTwoPick)
            {
                // The create button is clickable only while an opponent is present. For example,
                // the opponent leaving passes exist=false, which disables it and hides the
                // recreate button below.
                if (_twoPickDeckCreate != null) SetButtonEnable(_twoPickDeckCreate, exist);
                if (_twoPickDraft != null) _twoPickDraft.SetExistOpponent(exist);
                if (exist == false)
                {
                    // This hides the scene object directly, even when a draft panel exists.
                    _twoPickDeckReCreate.gameObject.SetActive(false);
                }
            }  

        }

        protected override void OnPlayerEventOpponentExit()
        {
            base.OnPlayerEventOpponentExit();
            if (_roomTwoPickUI != null) _roomTwoPickUI.OnEnemyExitRoom();
            // Routed through the helper, so the draft panel's own recreate button is hidden when
            // one exists and the scene's button otherwise.
            this.SetTwoPickDeckReCreateButtonVisible(false);
        }

        protected override void OnPlayerEventOwnKick()
        {
            base.OnPlayerEventOwnKick();
            if (_roomTwoPickUI != null) _roomTwoPickUI.OnEnemyExitRoom();
        }
        protected override void OnCloseRoom()
        {
            base.OnCloseRoom();
            if (_roomTwoPickUI != null) _roomTwoPickUI.OnMyExitRoom();
        }
        #endregion

        #region 生存確認ダイアログ表示制御
        public override void SetOpponentAliveCheckDisp(bool disp)
        {
            base.SetOpponentAliveCheckDisp(disp);
            if (_roomTwoPickUI != null) //NULLチェック。※Setupよりも前に一部のイベントハンドラが動く場合がある。
            {
                // The opponent's liveness indicator maps to the Enemy slot, and the player's own
                // indicator maps to Mine below.
                _roomTwoPickUI.SetAliveCheck(OCFastRoomTwoPickDeckSelect.ePlayer.Enemy, disp);
            }
        }
        public override void SetPlayerAliveCheckDisp(bool disp)
        {
            base.SetPlayerAliveCheckDisp(disp);
            if (_roomTwoPickUI != null) //NULLチェック。※Setupよりも前に一部のイベントハンドラが動く場合がある。
            {
                _roomTwoPickUI.SetAliveCheck(OCFastRoomTwoPickDeckSelect.ePlayer.Mine, disp);
            }
        }
        #endregion

        #region dealyed method
        protected override void OnSetupFinish(bool isBattleEnd)
        {
            base.OnSetupFinish(isBattleEnd);
            // Runs after the base setup so the draft panel is populated before the saved deck is
            // restored onto it.
            SetLastUseDeck(isBattleEnd);
        }
        protected override void AttachPlayerEvent()
        {
            base.AttachPlayerEvent();

            var opponent = RoomBase.ConnectController.OppoCtrl.Target;
            
        }

        protected void SetLastUseDeck(bool isBattleEnd)
        {
            if (RoomBase.ConnectController == null) 
                return;

            if (_twoPickDraft != null)
            {
                // Reads the last two-pick room deck from the global data manager and lets the
                // draft panel decide, from isBattleEnd, how to restore it.
                var lastDeckData = GameMgr.GetIns().GetDataMgr()._roomTwoPickDeckData;
                _twoPickDraft.RestoreLastBattleDeck(lastDeckData, isBattleEnd);
            }
        }

        protected override void OnPlayerEventOpponentSelectDeckOpen()
        {
            base.OnPlayerEventOpponentSelectDeckOpen();
            // The guest panel's ready label is replaced with a fixed system text, and the draft
            // panel is told that the opponent's deck was reset.
            DisplayObjectGuest.SetReadyLabel(Data.SystemText.Get("RoomBattle_0053"));
            if(_twoPickDraft != null)
            {
                _twoPickDraft.OnOpponentDeckReset();
            }

        }
        #endregion

        protected override void OnChangeReady(bool ready)
        {
            base.OnChangeReady(ready);
            // Becoming ready greys out the recreate-deck button, and un-readying restores it.
            SetTwoPickDeckReCreateButtonToGrey(ready);
        }
        public override void OnInviteCancel()
        {
            base.OnInviteCancel();
            // Forwarded only when nobody has joined. If an opponent is already present, the draft
            // panel is left as it is.
            if (IsExistOppo == false && TwoPickDraftUI != null) TwoPickDraftUI.OnInviteFriendCancel();
        }
        public override IEnumerator DisplayInviteFriendInfo(RoomVisitor friend)
        {
            // Waits for the base coroutine to finish before the draft panel shows the invited
            // friend.
            yield return base.DisplayInviteFriendInfo(friend);
            if (TwoPickDraftUI != null) TwoPickDraftUI.OnInviteFriend(friend);
        }
        protected override void SetupRecovery()
        {
            base.SetupRecovery();
            if (_twoPickDraft != null) _twoPickDraft.SetupRecovery();
        }
        protected override void OnMatchingStart()
        {
            base.OnMatchingStart();
            if (_twoPickDraft != null) _twoPickDraft.OnMatchingStart();
        }

        /// <summary>
        /// Chooses between the draft panel's own recreate button and the scene button, and never
        /// changes both.
        /// </summary>
        private void SetTwoPickDeckReCreateButtonVisible(bool visible)
        {
            if (_twoPickDraft != null)
            {
                _twoPickDraft.SetTwoPickDeckReCreateButtonVisible(visible);
            }
            else
            {
                _twoPickDeckReCreate.gameObject.SetActive(visible);
            }
        }
        private void SetTwoPickDeckReCreateButtonToGrey(bool isGrey)
        {
            if (_twoPickDraft != null)
            {
                _twoPickDraft.SetTwoPickDeckReCreateButtonToGrey(isGrey);
            }
            // Unlike the visibility helper, this can grey both buttons. The draft panel's button
            // is greyed when it exists, and the scene button whenever the battle type is
            // RoomTwoPick or the format is Cube.
            if (RoomBase.ConnectController.BattleParameterInstance.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick
                || RoomBase.ConnectController.BattleParameterInstance.TwoPickFormat == TwoPickFormat.Cube)
            {
                UIManager.SetObjectToGrey(_twoPickDeckReCreate.gameObject, isGrey, true);
            }
        }
    }
}
