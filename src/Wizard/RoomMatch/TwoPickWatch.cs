/*
 * Drives a spectator's view of a two-pick deck build as a Unity coroutine state machine.
 * WatchState waits for the own watching controller's first playlist sequence number and for
 * OnRoomUISetupFinish. It then polls once per frame. Each pass it reacts to one-shot flags in
 * TwoPickData (begin, reset, retry) and advances Step. The Set* methods copy TwoPickData into the
 * shared Data.RoomTwoPickInfo and Data.TwoPickInfo before the matching RoomTwoPickDeckSelect
 * transition is called. CardSelect compares PickGetTurn with the last shown turn to move to the
 * next pick, and finishes once the deck holds 30 cards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard.Scripts.Network.Data;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick;

namespace Wizard.RoomMatch
{
    /// <summary>
    /// Bool members act as signals that WatchState or SetCardData clear after acting on them.
    /// </summary>
    public struct TwoPickWatchData
    {
        public bool IsSendCardPick { get; set; }
        public bool IsReset { get; set; }
        public bool IsRetryDeckCreate { get; set; }
        public bool IsBeginDeckStart { get; set; }
        public bool IsReceiveDeck { get; set; }
        public int[] CandidateClassIds { get; set; }
        public int SelectedClassId { get; set; }
        public int[] CandidateCharacterIds { get; set; }
        public int SelectedCharacterId { get; set; }
        /// <summary>
        /// Indexed by [pick round, side 0 or 1]. Each list's first two items form one card pair.
        /// SetCardData reads only the latest round whose side-0 list is set.
        /// </summary>
        public List<int>[,] CandidateCardIds { get; set; }
        public Deck Deck { get; set; }
        /// <summary>
        /// A change from the last shown turn (_pickPlayTurn) tells CardSelect that a new pick
        /// happened.
        /// </summary>
        public int PickGetTurn { get; set; }
        // chaos format用データ
        public int[] CandidateChaosIds { get; set; }
        public int[][] CandidateChaosSourceClassIds { get; set; }
        public int SelectedChaosId { get; set; }
    }

    public class TwoPickWatch : MonoBehaviour
    {
        /// <summary>
        /// Direct steps build the screen once from data already received, then hand over to the
        /// matching waiting step.
        /// </summary>
        public enum WatchStep
        {
            RoomDeckNone,
            ClassSelectDirect,
            ClassSelect,
            CardSelectDirect,
            CardSelect,
            RoomDeckCreatedInit,
            RoomDeckCreated,
        }
        [SerializeField]
        private RoomTwoPickDeckSelect _roomTwoPickUI;
        public WatchStep Step { get; set; }
        private PlayerControllerForWatching _watchPlayer;
        /// <summary>
        /// Set when a pick notice arrives with the deck at 30 cards; cleared by ResetDeck.
        /// </summary>
        protected bool _isDeckCompleted;
        /// <summary>
        /// Pick turn that the screen currently reflects.
        /// </summary>
        protected int _pickPlayTurn;
        private bool _roomSetupFinish;
        
        public void OnRoomUISetupFinish()
        {
            _roomSetupFinish = true;
        }
        
        public IEnumerator WatchState()
        {
            _watchPlayer = RoomBase.ConnectController.OwnCtrl as PlayerControllerForWatching;
            // RoomWatchEventDispatch copies each playlist entry's seq into SeqenceNo, so this loop
            // waits for the first entry.
            while(_watchPlayer.SeqenceNo == 0)
            {
                yield return null;
            }
            // Set by OnRoomUISetupFinish.
            while(!_roomSetupFinish)
            {
                yield return null;
            }
            _roomTwoPickUI.Set2PickWatchDeckButton(false);
            // Each run of the coroutine starts from a fresh room two-pick record.
            Data.RoomTwoPickInfo = new RoomTwoPickInfo();
            // a watcher who has not been to take two has no take-two info yet
            if (Data.TwoPickInfo == null)
            {
                Data.TwoPickInfo = new Wizard.Scripts.Network.Data.TaskData.Arena.TwoPickInfo();
            }
            // Picks the resume point from whatever data arrived before watching began.
            StepSet();
            while(true)
            {
                if(_watchPlayer.TwoPickData.IsBeginDeckStart)
                {
                    // A build-start signal re-evaluates the resume point, then clears the signal.
                    StepSet();
                    _watchPlayer.TwoPickData.IsBeginDeckStart = false;
                }
                if(_watchPlayer.TwoPickData.IsReset)
                {
                    // Reset is acted on only past ClassSelectDirect; earlier, it is simply
                    // cleared. Assigning a default struct wipes every flag and list, IsReset
                    // included.
                    if (Step > WatchStep.ClassSelectDirect)
                    {
                        _watchPlayer.TwoPickData = new TwoPickWatchData();
                        Data.RoomTwoPickInfo.candidateClassIds = null;
                        ResetDeck();

                        _roomTwoPickUI.OnEnemyExitRoom();
                        Step = WatchStep.RoomDeckNone;
                    }
                    else
                    {
                        _watchPlayer.TwoPickData.IsReset = false;
                    }
                }

                // A retry hides the deck button and clears pick tracking but leaves Step
                // unchanged.
                if (_watchPlayer.TwoPickData.IsRetryDeckCreate)
                {
                    _roomTwoPickUI.Set2PickWatchDeckButton(false);
                    ResetDeck();
                    _watchPlayer.TwoPickData.IsRetryDeckCreate = false;
                }

                switch (Step)
                {
                    case WatchStep.RoomDeckNone:
                        // 既に何かデータを受け取っていれば処理開始
                        if (_watchPlayer.TwoPickData.CandidateClassIds != null)
                        {
                            Step = WatchStep.ClassSelectDirect;
                        }
                        else if(_watchPlayer.TwoPickData.IsReceiveDeck)
                        {
                            Step = WatchStep.RoomDeckCreatedInit; 
                        }
                        break;
                    case WatchStep.ClassSelectDirect:
                        // Candidate data must be copied before the UI moves to class selection.
                        SetCandidateClassData();

                        _roomTwoPickUI.MoveFromRoomToClassSelect(null);
                        Step = WatchStep.ClassSelect;
                        break;
                    case WatchStep.ClassSelect:
                        // 特徴が選択されてから処理開始
                        if (_roomTwoPickUI.IsCreateObject && _watchPlayer.TwoPickData.SelectedClassId != 0)
                        {
                            Step = WatchStep.CardSelect;
                            SetClassData();
                            SetCardData();

                            _roomTwoPickUI.MoveFromClassToCardSelect();
                        }
                        break;
                    case WatchStep.CardSelectDirect:
                        // クラス選択画面を挟まず始まった場合
                        SetClassData();

                        SetCardData();

                        _roomTwoPickUI.MoveFromRoomToCardSelect(Data.TwoPickInfo.classInfo.selectedClassId);
                        // When joining mid-pick, cards already in the deck are shown without
                        // animation (false).
                        if (Data.RoomTwoPickInfo.deckData.cardIds.Length > 0)
                        {
                            List<int> cardIds = new List<int>();
                            cardIds.AddRange(Data.RoomTwoPickInfo.deckData.cardIds);
                            _roomTwoPickUI.CardLoad(cardIds, false);
                        }
                        Step = WatchStep.CardSelect;
                        // Baselines the turn, so CardSelect does not advance until a later pick
                        // arrives.
                        _pickPlayTurn = _watchPlayer.TwoPickData.PickGetTurn;
                        break;
                    case WatchStep.CardSelect:
                        if (_roomTwoPickUI.IsCreateObject)
                        {
                            CardSelect();
                        }
                        break;
                    case WatchStep.RoomDeckCreatedInit:
                        SetClassData();
                        SetCardData();

                        _roomTwoPickUI.Set2PickWatchDeckButton(true);
                        Step = WatchStep.RoomDeckCreated;
                        break;
                    case WatchStep.RoomDeckCreated:
                        break;
                }
                yield return null;
            }
        }
        /// <summary>
        /// Each check overrides the one before, so the furthest progress wins. For example, a
        /// 30-card deck gives RoomDeckCreatedInit even when candidate classes are also set.
        /// </summary>
        protected void StepSet()
        {
            // ダイレクト系は初期に決まる枝分かれ
            if (_watchPlayer.TwoPickData.CandidateClassIds != null)
            {
                Step = WatchStep.ClassSelectDirect;
                _watchPlayer.TwoPickData.IsReset = false;
            }
            if (_watchPlayer.TwoPickData.SelectedClassId != 0)
            {
                Step = WatchStep.CardSelectDirect;
                _watchPlayer.TwoPickData.IsReset = false;
            }
            // 30 is the full deck size used here and in SetCardData.
            if (_watchPlayer.TwoPickData.Deck != null && _watchPlayer.TwoPickData.Deck.cardIds.Length == 30)
            {
                Step = WatchStep.RoomDeckCreatedInit;
                _watchPlayer.TwoPickData.IsReset = false;
            }
        }
        protected void SetCandidateClassData()
        {
            // Reads exactly three character IDs. In chaos format it also reads three index-aligned
            // chaos IDs, class IDs and source class lists.
            Data.RoomTwoPickInfo.candidateClassIds = new int[_watchPlayer.TwoPickData.CandidateClassIds.Length];
            Data.TwoPickInfo.classInfo = new Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.CandidateClass();
            _watchPlayer.TwoPickData.CandidateClassIds.CopyTo(Data.RoomTwoPickInfo.candidateClassIds, 0);
            Data.TwoPickInfo.classInfo.charaId1 = _watchPlayer.TwoPickData.CandidateCharacterIds[0];
            Data.TwoPickInfo.classInfo.charaId2 = _watchPlayer.TwoPickData.CandidateCharacterIds[1];
            Data.TwoPickInfo.classInfo.charaId3 = _watchPlayer.TwoPickData.CandidateCharacterIds[2];

            // カオスフォーマット
            if (RoomBase.ConnectController.IsChaosFormat)
            {
                // 候補キャラ3体
                Data.RoomTwoPickInfo.CandidateChaos = new CandidateChaos
                {
                    CharaData = new CandidateChaos.ChaosCharaData[]
                    {
                        new CandidateChaos.ChaosCharaData()
                        {
                            ChaosId = _watchPlayer.TwoPickData.CandidateChaosIds[0],
                            ClassId = _watchPlayer.TwoPickData.CandidateClassIds[0],
                            CharaId = _watchPlayer.TwoPickData.CandidateCharacterIds[0],
                            SourceClassIds = _watchPlayer.TwoPickData.CandidateChaosSourceClassIds[0],
                        },
                        new CandidateChaos.ChaosCharaData()
                        {
                            ChaosId = _watchPlayer.TwoPickData.CandidateChaosIds[1],
                            ClassId = _watchPlayer.TwoPickData.CandidateClassIds[1],
                            CharaId = _watchPlayer.TwoPickData.CandidateCharacterIds[1],
                            SourceClassIds = _watchPlayer.TwoPickData.CandidateChaosSourceClassIds[1],
                        },
                        new CandidateChaos.ChaosCharaData()
                        {
                            ChaosId = _watchPlayer.TwoPickData.CandidateChaosIds[2],
                            ClassId = _watchPlayer.TwoPickData.CandidateClassIds[2],
                            CharaId = _watchPlayer.TwoPickData.CandidateCharacterIds[2],
                            SourceClassIds = _watchPlayer.TwoPickData.CandidateChaosSourceClassIds[2],
                        },
                    },
                };
            }
        }
        protected void SetClassData()
        {
            // Replaces classInfo on every call, so the charaId1 to charaId3 values set in
            // SetCandidateClassData do not survive.
            Data.TwoPickInfo.classInfo = new Wizard.Scripts.Network.Data.TableData.Arena.TwoPick.CandidateClass();
            Data.TwoPickInfo.classInfo.selectedClassId = _watchPlayer.TwoPickData.SelectedClassId;
            Data.TwoPickInfo.classInfo.selectedCharacterId = _watchPlayer.TwoPickData.SelectedCharacterId;

            // カオスフォーマット
            if (RoomBase.ConnectController.IsChaosFormat)
            {
                // CandidateChaos is normally created in SetCandidateClassData; a viewer who joins
                // after class selection gets an empty one here.
                if (Data.RoomTwoPickInfo.CandidateChaos == null)
                {
                    Data.RoomTwoPickInfo.CandidateChaos = new CandidateChaos();
                }
                Data.RoomTwoPickInfo.CandidateChaos.SelectedChaosId = _watchPlayer.TwoPickData.SelectedChaosId;
                Data.RoomTwoPickInfo.CandidateChaos.SelectedClassId = _watchPlayer.TwoPickData.SelectedClassId;
                Data.RoomTwoPickInfo.CandidateChaos.SelectedCharaId = _watchPlayer.TwoPickData.SelectedCharacterId;
            }
        }
        protected void SetCardData()
        {
            Data.RoomTwoPickInfo.candidateCardInfo = new CandidateCardInfo();
            Data.RoomTwoPickInfo.candidateCardInfo.candidateCards = new List<CandidateCard>();
            if (_watchPlayer.TwoPickData.CandidateCardIds != null)
            {
                // Scans rounds from last to first and uses the first one whose side-0 list is set.
                // For example, with rounds 0 to 4 filled and later ones null, round 4's left and
                // right pairs are added.
                for (int i = (_watchPlayer.TwoPickData.CandidateCardIds.GetLength(0) - 1); i >= 0 ; i--)
                {
                    if (_watchPlayer.TwoPickData.CandidateCardIds[i, 0] != null)
                    {
                        // card pair
                        CandidateCard cardL = new CandidateCard();
                        cardL.cardId1 = _watchPlayer.TwoPickData.CandidateCardIds[i, 0][0];
                        cardL.cardId2 = _watchPlayer.TwoPickData.CandidateCardIds[i, 0][1];
                        Data.RoomTwoPickInfo.candidateCardInfo.candidateCards.Add(cardL);

                        CandidateCard cardR = new CandidateCard();
                        cardR.cardId1 = _watchPlayer.TwoPickData.CandidateCardIds[i, 1][0];
                        cardR.cardId2 = _watchPlayer.TwoPickData.CandidateCardIds[i, 1][1];
                        Data.RoomTwoPickInfo.candidateCardInfo.candidateCards.Add(cardR);

                        // The deck is copied only when such a round is found.
                        if (_watchPlayer.TwoPickData.Deck != null)
                        {
                            Data.RoomTwoPickInfo.deckData = _watchPlayer.TwoPickData.Deck;
                        }
                        break;
                    }
                }
            }
            else
            {
                if (_watchPlayer.TwoPickData.Deck != null)
                {
                    Data.RoomTwoPickInfo.deckData = _watchPlayer.TwoPickData.Deck;
                }
            }
            
            // 既にデッキ枚数が最大枚数の場合、デッキ完成
            if (_watchPlayer.TwoPickData.IsSendCardPick
                && Data.RoomTwoPickInfo.deckData.cardIds.Length == 30)
            {
                _isDeckCompleted = true;
            }
            
            _watchPlayer.TwoPickData.IsSendCardPick = false;
        }

        protected void CardSelect()
        {
            // カードセット情報を受信
            if (_watchPlayer.TwoPickData.IsSendCardPick)
            {
                SetCardData();
            }

            // The UI must be showing its first card before the next pick is advanced.
            if (_roomTwoPickUI.IsFirstCardDisp())
            {
                if (_watchPlayer.TwoPickData.PickGetTurn != _pickPlayTurn || _isDeckCompleted)
                {
                    // The side passed is computed from the previous turn, before _pickPlayTurn
                    // moves to the new one.
                    _roomTwoPickUI.NextCardSelect(_watchPlayer.GetTwoPickSelectSide(_pickPlayTurn));
                    _pickPlayTurn = _watchPlayer.TwoPickData.PickGetTurn;

                    // デッキ枚数が最大枚数なのでデッキ作成を終わる
                    if (_isDeckCompleted)
                    {
                        _roomTwoPickUI.Set2PickWatchDeckButton(true);
                        Step = WatchStep.RoomDeckCreated;
                        _roomTwoPickUI.OnFinishDeckCreateForWatch();
                    }
                    else
                    {
                        List<int> cardIds = new List<int>();
                        cardIds.AddRange(Data.RoomTwoPickInfo.deckData.cardIds);
                        // Reloads the deck after each pick with true, whereas the mid-pick join
                        // path uses false.
                        _roomTwoPickUI.CardLoad(cardIds, true);
                    }
                }
            }
        }

        /// <summary>
        /// Clears only pick tracking; Step and the shared Data records stay as they are.
        /// </summary>
        protected void ResetDeck()
        {
            _isDeckCompleted = false;
            _pickPlayTurn = 0;
        }
    }
}
