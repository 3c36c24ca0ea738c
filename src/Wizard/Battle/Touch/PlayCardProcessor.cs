/*
 * Final step of playing a card: Update does no work and CheckIsEnd is always true, so End decides
 * at once between playing and cancelling. A cancel follows from a touch cancel or an off-turn
 * state, unless _ignoreStopFlag is set without a disconnect; even then the card is played whenever
 * the play queue holds at least one card and no targets were chosen. On play, End clears the
 * prediction, counts the touch, completes an after-play target with the last chosen card, and
 * calls OperateMgr.PlayCard when the card is still in hand or has targets. On cancel, End returns
 * the card to the hand after a short delay and refreshes which hand cards are playable.
 */
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;
using Wizard.Battle.UI;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Touch
{
    public class PlayCardProcessor : ITouchProcessor
    {
        private readonly BattleManagerBase _battleManager;
        private readonly Prediction _prediction;
        private readonly BattleCardBase _actCard;
        /// <summary>
        /// May be null; every read here goes through a null-aware check or IsNotNullOrEmpty.
        /// </summary>
        private List<BattleCardBase> _selectedCards;
        private bool _isEvol;
        private bool _isPlayAfterSkillTargetSelect; //プレイ後の対象指定であるか

        /// <summary>
        /// When true, a touch cancel or turn change is ignored unless the battle is disconnected.
        /// </summary>
        private bool _ignoreStopFlag;

        public PlayCardProcessor(
            BattleManagerBase battleMgr, BattleCardBase actCard, List<SkillBase> selectSkills,
            Prediction prediction, List<BattleCardBase> selectCards = null, bool ignoreStopFlag = false, bool isPlayAfterSkillTargetSelect = false)
        {
            _actCard = actCard;
            _prediction = prediction;
            _battleManager = battleMgr;
            _selectedCards = selectCards;

            _ignoreStopFlag = ignoreStopFlag;
            _isPlayAfterSkillTargetSelect = isPlayAfterSkillTargetSelect;
        }

        public VfxBase Start()
        {
            return NullVfx.GetInstance();
        }

        public VfxBase Update(float dt, Camera camera)
        {
            return NullVfx.GetInstance();
        }

        public VfxWith<ITouchProcessor> End()
        {
            // Appends a marker to the shared play action log before any decision is made.
            NetworkBattleSender.PlayActionLogMsg += "PlayCardProcessorEnd \n";

            bool isEnd = false;

            // Example: a touch cancel with _ignoreStopFlag false yields a cancel, while the same
            // cancel with the flag true and no disconnect still plays the card.
            if (!_ignoreStopFlag || _battleManager.TouchControl.IsDisconnect)
            {
                isEnd = IsCancel();
            }

            // Example: one queued card and a null target list make the card play even after a
            // touch cancel.
            if (_actCard.SelfBattlePlayer.BattleView.PlayQueueView.QueueCount() >= 1
                    && !_selectedCards.IsNotNullOrEmpty())
            {
                isEnd = false;
            }

            var vfx = SequentialVfxPlayer.Create();
            if (!isEnd) // 終了
            {
                var battleOperationMgr = _battleManager.OperateMgr;
                var battleUIContainer = _battleManager.BattleUIContainer;

                var playQueueCount = _battleManager.BattlePlayer.BattleView.PlayQueueView.QueueCount();

                // 少し時間差ができてしまうので、キューを下げてからメニューを出す…
                if (!battleUIContainer.IsEnableMenu() && playQueueCount == 0)
                {
                    battleUIContainer.EnableMenu();
                }

                // The play is committed, so the prediction is cleared before PlayCard runs.
                _prediction.Clear();

                _battleManager.BattlePlayer.PlayCardTouchCount++;

                // プレイ後対象指定であり...
                if (_isPlayAfterSkillTargetSelect
                    && _selectedCards != null
                    && _selectedCards.Any())
                {
                    // ... 対象がプレイ後対象指定である場合の選択処理呼び出し
                    var targetCard = _selectedCards.Last();
                    // The last entry counts as the chosen target; both the operation manager and
                    // the network peer are told of it.
                    battleOperationMgr.CompleteSelectCard(targetCard);
                    EmitHandUtility.SendSelectSkill(
                        NetworkBattleSender.SELECT_SKILL_OPERATION.CompleteSelect,
                        _battleManager,
                        targetCard);
                }
                // SetCardProcessor's InitSetCard has taken the card from the hand, and played it
                // when it had no target to choose: what is left is the play with the chosen targets.
                if (_actCard.IsInHand || _selectedCards.IsNotNullOrEmpty())
                {
                    if (_actCard.IsInHand)
                    {
                        // This throws before PlayCard if _actCard is in its owner's hand more than once.
                        CheckPlayCardInHand();
                    }
                    // Its vfx is returned; when the card has left the hand and has no targets,
                    // nothing is played and the vfx stays empty.
                    vfx.Register(battleOperationMgr.PlayCard(_actCard, true, _selectedCards, _isEvol));
                }
            }
            else // 中断
            {
                // Goes straight to VfxMgr rather than into the returned vfx: after 0.1 s the card
                // returns to hand and its hand info is shown again.
                var cancelVfx = SequentialVfxPlayer.Create();
                cancelVfx.Register(WaitVfx.Create(0.1f));
                cancelVfx.Register(InstantVfx.Create(delegate ()
                {
                    _actCard.SelfBattlePlayer.BattleView.CancelPlayCard(_actCard);
                }));
                cancelVfx.Register(_actCard.BattleCardView.ShowHandCardInfo(false));
                _battleManager.VfxMgr.RegisterImmediateVfx(cancelVfx);

                // The hand unfocus and playability refresh are the vfx handed back to the caller.
                vfx.Register(_actCard.SelfBattlePlayer.BattleView.HandUnfocus());
                vfx.Register(InstantVfx.Create(() =>
                {
                    _actCard.SelfBattlePlayer.UpdateHandCardsPlayability(false);
                }));

                _battleManager.BattleUIContainer.EnableMenu();
            }
            return new VfxWith<ITouchProcessor>(vfx);
        }

        public virtual bool CheckIsEnd()
        {
            return true;
        }

        public bool IsCancel()
        {
            // True on a touch cancel or whenever it is not the player's turn.
            return _battleManager.TouchControl.IsTouchCancel || !_battleManager.BattlePlayer.IsSelfTurn;
        }

        /// <summary>
        /// ありえない場合のエラー確認用メソッド
        /// </summary>
        public void CheckPlayCardInHand()
        {
            // A missing card gives null, which throws with the card id.
            var result = _actCard.SelfBattlePlayer.HandCardList.SingleOrDefault(c => c == _actCard);
            if (result == null)
            {
                throw new System.Exception("CheckPlayCardInHand[" + _actCard.CardId + "]");
            }
        }
    }
}
