/*
 * Drives the choice of fusion ingredients for a card being played from hand. Start asks the fusion
 * skill which cards can be picked and how many. If there are none, it marks selection complete at
 * once; otherwise it queues the select view and a fusion UI whose decide button sets the complete
 * flag. Update toggles tapped cards in and out of _selectedCards within the skill's count, and
 * stops selection on an opponent turn, an open menu or cancel, or a tap that hits neither a card
 * nor the decide button. Once either flag is up, End either fuses with the chosen cards or cancels
 * and restores the UI, reporting each step over the network through EmitHandUtility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle.UI;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Touch
{
    public class FusionTargetSelectTouchProcessor : ITouchProcessor
    {
        protected readonly BattleCardBase _actCard;
        protected readonly InputMgr _inputMgr;
        protected readonly BattlePlayer _battlePlayer;

        /// <summary>
        /// タッチ可能か（相手のCPU思考中にtrueに変更され相手側からモーションを選択される）
        /// <para>※固定値で実装されているためフュージョン対象選択中は必ずtrue</para>
        /// </summary>
        protected bool _isSelectNow = false;

        private readonly BattleManagerBase _battleManager;
        private IEnumerable<BattleCardBase> _targetCards;
        private IEnumerable<GameObject> _targetCardObjects;
        /// <summary>
        /// Set whenever selection has to be abandoned; CheckIsEnd ends on it and End takes its
        /// cancel branch while it is true.
        /// </summary>
        private bool _stopSelectFlag = false;
        private SkillBase _fusionSkill = null;
        /// <summary>
        /// Ingredients in the order they were tapped; End hands this list to
        /// RemoveFusionSelectedCardFromHand and FusionCard.
        /// </summary>
        private List<BattleCardBase> _selectedCards;
        /// <summary>
        /// Raised by the fusion UI's decide button or by Start when nothing is selectable; End
        /// lowers it again when nothing was chosen or the touch was cancelled.
        /// </summary>
        private bool _selectCompleteFlag = false;
        private BattleUIContainer _battleUIContainer;
        /// <summary>
        /// Tilt given to the played card's view in Start, -10 degrees about the X axis.
        /// </summary>
        public static readonly Vector3 INIT_LOCAL_EULAR_ANGLE = new Vector3(-10, 0, 0);

        /// <summary>
        /// <para>キャンセルが可能になるまでの秒数</para>
        /// EventDelegate.Executeの呼び出し直後に実行するとキャンセルが効かないバグが稀に発生する問題へのワークアラウンド
        /// </summary>
        private const float CANCEL_TOUCHABLE_WAIT_TIME = 0.25f;
        /// <summary>
        /// Lower bound for enabling the decide button in Update; at 1, a single chosen card is
        /// enough.
        /// </summary>
        private int _needSelectCount = 1;
        /// <summary>
        /// Default upper bound, replaced in Start by the fusion skill's GetSkillSelectCount.
        /// </summary>
        private int _maxSelectCount = 8;
        /// <summary>
        /// Touch blocker registered by Update when a tap misses every card; SetTouchable ends and
        /// releases it.
        /// </summary>
        private CanNotTouchCardVfx _canNotTouchCardVfx;

        /// <summary>
        /// ネットワーク対戦を加味したIsSelectNowプロパティ
        /// ネットワーク対戦で相手側端末が押しても、_isSelectNowはfalseのままになるので、
        /// それを問題なく動作させるためのワークアラウンド
        /// </summary>
        protected bool IsSelectNow { get => BattleManagerBase.GetIns().IsRecovery || _isSelectNow; }

        /// <summary>
        /// 互換性がある手札のカードリスト
        /// </summary>
        private List<BattleCardBase> _selectableCards = new List<BattleCardBase>();

        /// <summary>
        /// Resets both players' last-target lists so earlier targets don't linger, registers the
        /// card as the one being played, and disables the battle log button and menu; End
        /// re-enables both on either of its branches.
        /// </summary>
        public FusionTargetSelectTouchProcessor(BattleManagerBase battleMgr, BattleCardBase actCard, SkillBase fusionSkill)
        {
            _battleManager = battleMgr;
            _battlePlayer = battleMgr.BattlePlayer;
            _actCard = actCard;
            _inputMgr = GameMgr.GetIns().GetInputMgr();
            _fusionSkill = fusionSkill;

            _actCard.SelfBattlePlayer.LastTargetCardsList.Clear();
            _actCard.OpponentBattlePlayer.LastTargetCardsList.Clear();

            _selectedCards = new List<BattleCardBase>(); // なにも選択しない場合例外が発生するため、必ず宣言しておく

            _battlePlayer.PlayerBattleView.RegisterPlayCard(_actCard);
            BattleLogManager.GetInstance().DisableButton();

            _battleUIContainer = _battleManager.BattleUIContainer;
            _battleUIContainer.DisableMenu();
        }
        public static FusionTargetSelectTouchProcessor Create(BattleManagerBase battleMgr, BattleCardBase actCard, SkillBase fusionSkill)
        {
            return new FusionTargetSelectTouchProcessor(battleMgr, actCard, fusionSkill);
        }

        /// <summary>
        /// Its vfx shows the select view before _isSelectNow turns true, so Update ignores taps
        /// until that view has finished, unless the battle is in recovery.
        /// </summary>
        public VfxBase Start()
        {
            var isSelfTurn = _battlePlayer.IsSelfTurn;
            // Off-turn the stop flag makes CheckIsEnd end this step, though the candidate list and
            // UI below are still built.
            if (!isSelfTurn)
            {
                _stopSelectFlag = true;
            }
            var battlePlayerPair = _battleManager.GetBattlePlayerPair(isSelfTurn);
            SkillConditionCheckerOption option = new SkillConditionCheckerOption();
            // Materialised as a list because Update needs FindIndex to map a tapped card to its
            // position in the fusion UI.
            _selectableCards = _fusionSkill.GetSelectableCards(
                battlePlayerPair,
                option,
                false,
                null
                ).ToList();
            _maxSelectCount = _fusionSkill.GetSkillSelectCount();

            // With no candidate the step completes at once; End then finds zero selected cards and
            // takes the cancel branch, which also force-stops the select view.
            if (!_selectableCards.Any())
            {
                _selectableCards = null;
                _selectCompleteFlag = true;
                _battlePlayer.BattleView.ClearSelectCardList();
                return NullVfx.GetInstance();
            }

            var vfx = SequentialVfxPlayer.Create();

            _actCard.BattleCardView.HideHandCardInfo();
            _actCard.BattleCardView.GameObject.transform.localEulerAngles = INIT_LOCAL_EULAR_ANGLE;

            _battlePlayer.BattleView.PlayQueueView.AddCardToViewVfx(_actCard.BattleCardView, true, true, false);
            // Runs before the InstantVfx below, so the fusion UI and _isSelectNow wait until the
            // select view has played.
            vfx.Register(_battlePlayer.BattleView.StartShowSelect(_actCard, _fusionSkill, _selectableCards, false));

            vfx.Register(InstantVfx.Create(() =>
            {
                _isSelectNow = true;

                _battlePlayer.BattleView.StartShowFusionUI(
                    _actCard, _fusionSkill, _selectableCards,
                    new EventDelegate(() =>
                    {
                        _selectCompleteFlag = true;
                        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CMN_CARD_SELECT_3);
                    })
                );
                _battlePlayer.ClassInformationUIController.SetIsSelect(true);

            }));

            // The operation manager and the network peer both learn that fusion selection has
            // started before any tap is handled.
            _battleManager.OperateMgr.StartFusionSelect(_actCard);
            EmitHandUtility.SendSelectSkill(
                NetworkBattleSender.SELECT_SKILL_OPERATION.StartFusionSelect, _battleManager, _actCard);
            EmitHandUtility.SendSelectObject(_battleManager, null);

            return vfx;
        }

        /// <summary>
        /// Every path returns a vfx with nothing registered; all effects here come from direct
        /// calls on the view, sound and network.
        /// </summary>
        public VfxBase Update(float dt, Camera camera)
        {
            var vfx = SequentialVfxPlayer.Create();

            var isChangeMenuOpen = _battlePlayer.PlayerBattleView.IsMenuOpen;
            var isTouchCancel = _battleManager.TouchControl.IsTouchCancel;

            // Example: with one card in the play queue, opening the menu stops selection; with two
            // queued, the menu alone does not.
            if (!_battlePlayer.IsSelfTurn
                || ((isChangeMenuOpen || isTouchCancel) && _actCard.SelfBattlePlayer.BattleView.PlayQueueView.QueueCount() <= 1)
                )
            {
                _stopSelectFlag = true;
                return NullVfx.GetInstance();
            }

            if (!IsSelectNow)
            {
                return NullVfx.GetInstance();
            }

            GetTargetCards();
            // A release this frame, or a click when the custom mouse is in use.
            if (IsSelect())
            {

                var selectedCard = GetCardAtMousePosition(camera);
                if (selectedCard == null)
                {
                    // A second ray from DetailMgr's camera checks the tags: a tap on the decide
                    // button or a NotCancelCollider leaves selection running, while a tap
                    // elsewhere stops it and blocks touch.
                    var ray = DetailMgr.GetCamera().ScreenPointToRay(Input.mousePosition);
                    if (Physics.RaycastAll(ray.origin, ray.direction, float.PositiveInfinity)
                            .Any(entry => entry.collider.CompareTag("FusionDecisionButton") || entry.collider.CompareTag("NotCancelCollider")) == false)
                    {
                        _stopSelectFlag = true;
                        _canNotTouchCardVfx = new CanNotTouchCardVfx(true);
                        BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx(_canNotTouchCardVfx);
                    }
                    return vfx;
                }

                // Position of the card in _selectableCards, the same list given to
                // StartShowFusionUI, so the view highlights the matching slot.
                var id = _selectableCards.FindIndex(c => c == selectedCard);
                // Sent for every tap on a card, including one ignored below because the maximum is
                // reached.
                EmitHandUtility.SendSelectSkill(
                    NetworkBattleSender.SELECT_SKILL_OPERATION.SelectFusionIngredient,
                    _battleManager,
                    selectedCard);

                // Example: with a maximum of 2 and two cards chosen, a third unchosen card is
                // ignored, while tapping a chosen one removes it and frees a slot.
                if (!_selectedCards.Contains(selectedCard))
                {
                    if (_selectedCards.Count < _maxSelectCount)
                    {
                        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                        _selectedCards.Add(selectedCard);
                        _battlePlayer.BattleView.SelectedFusionIngredientCard(id, true);
                    }
                }
                else
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                    _selectedCards.Remove(selectedCard);
                    _battlePlayer.BattleView.SelectedFusionIngredientCard(id, false);
                }

                var count = _selectedCards.Count();
                // The decide button is enabled when the count lies in [_needSelectCount,
                // _maxSelectCount]; with need 1 and max 3, counts 1 to 3 enable it and 0 disables
                // it.
                _battlePlayer.BattleView.UpdateFusionUi(count >= _needSelectCount && !(count > _maxSelectCount));
            }
            return vfx;
        }

        /// <summary>
        /// Hit-tests the "Collider" children of the selectable cards and maps the hit back to the
        /// card whose view transform is the collider's parent; returns null when nothing is hit.
        /// </summary>
        private BattleCardBase GetCardAtMousePosition(Camera camera)
        {
            var targetCardObjects = GetTargetCards();
            if (targetCardObjects == null)
            {
                return null;
            }
            var clickedObject = TouchControl.FindTouchPositionObject(targetCardObjects, camera);
            if (clickedObject == null)
            {
                return null;
            }
            return _selectableCards.SingleOrDefault(c => c.BattleCardView.Transform == clickedObject.transform.parent);
        }

        private bool IsSelect()
        {
            if (
                     (BattleManagerBase.UseCustomMouse)
                         ? _inputMgr.IsClick()
                         : _inputMgr.IsUp()
               )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds an instant vfx that plays the CMN_CARD_SELECT_3 effect at the card's position
        /// together with its sound.
        /// </summary>
        private VfxBase MakeTouchEffect(BattleCardBase targetCard)
        {
            return InstantVfx.Create(() =>
            {
                var effectMgr = GameMgr.GetIns().GetEffectMgr();
                effectMgr.Start(
                  EffectMgr.EffectType.CMN_CARD_SELECT_3,
                  targetCard.BattleCardView.GameObject.transform.position);
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CMN_CARD_SELECT_3);
            });
        }

        public virtual VfxWith<ITouchProcessor> End()
        {
            // An empty selection or a touch cancel sends End down the cancel branch even after the
            // decide button was pressed.
            if (_selectedCards.Count == 0 || _battleManager.TouchControl.IsTouchCancel)
            {
                _stopSelectFlag = true;
                _selectCompleteFlag = false;
            }

            var operateManager = _battleManager.OperateMgr;
            var vfx = SequentialVfxPlayer.Create();
            // Commit branch: the peer is told first, then ingredients leave the hand, the select
            // view closes and the fusion runs in parallel.
            if (!_stopSelectFlag)
            {
                EmitHandUtility.SendSelectSkill(
                    NetworkBattleSender.SELECT_SKILL_OPERATION.CompleteFusionSelect,
                    _battleManager, _actCard);

                // Blocks touch until the parallel fusion vfx has finished; the InstantVfx after it
                // lifts the block.
                var canNotTouchCardVfx = new CanNotTouchCardVfx(true);
                _battleManager.VfxMgr.RegisterImmediateVfx(canNotTouchCardVfx);
                // 選択されたカードは手札からは消える
                vfx.Register(ParallelVfxPlayer.Create(
                     _actCard.SelfBattlePlayer.BattleView.RemoveFusionSelectedCardFromHand(_selectedCards),
                     _actCard.SelfBattlePlayer.BattleView.CreateStopShowSelectVfx(_actCard),

                     // fusionSkillをバトルプレイヤーに登録するためには、
                     // カードがキャラクターエリアに来てから考える必要があるので、
                     // 不自然にカードが移動してもこのままとする
                    operateManager.FusionCard(_actCard, true, _selectedCards)
                ));
                vfx.Register(InstantVfx.Create(() =>
                {
                    canNotTouchCardVfx.End(false);
                }));

                EnableTurnEndButton(false);
                BattleLogManager.GetInstance().EnableButton();
                _battleUIContainer.EnableMenu();
                _battlePlayer.BattleView.StopFusionUI();
            }
            else
            {
                // SelectCancel waits inside the returned vfx, while CancelFusion and the network
                // cancel run immediately.
                var vfx2 = InstantVfx.Create(() =>
                {
                    operateManager.SelectCancel(_actCard);
                });
                vfx.Register(vfx2);
                _battleManager.OperateMgr.CancelFusion();

                EmitHandUtility.SendSelectSkill(
                    NetworkBattleSender.SELECT_SKILL_OPERATION.CancelSelect,
                    _battleManager);

                vfx.Register(InstantVfx.Create(() =>
                {
                    BattleLogManager.GetInstance().EnableButton();
                    EnableTurnEndButton(_battlePlayer.PlayerBattleView.CanPlayerEndTurnImmediately);
                    _battleUIContainer.EnableMenu();
                    _battlePlayer.BattleView.StopFusionUI();
                }));
                // The select view is force-stopped when the touch was cancelled or the decide
                // button never completed the step, as after a tap on empty space or an off-turn
                // stop.
                if (_battleManager.TouchControl.IsTouchCancel || !_selectCompleteFlag)
                {
                    vfx.Register(InstantVfx.Create(() =>
                    {
                        _battleManager.BattlePlayer.PlayerBattleView.ForceStopShowSelect();
                    }));
                }
                // Touch is restored only after CANCEL_TOUCHABLE_WAIT_TIME (0.25 s) has passed
                // after the cancel vfx.
                vfx.Register(WaitVfx.Create(CANCEL_TOUCHABLE_WAIT_TIME));
                vfx.Register(InstantVfx.Create(() =>
                {
                    SetTouchable(true);
                }));
            }
            // No follow-up processor is given on either branch.
            return new VfxWith<ITouchProcessor>(vfx);
        }

        /// <summary>
        /// With enable true and no blocker held, stores a new CanNotTouchCardVfx and returns;
        /// otherwise any held blocker is ended and released, so false with no blocker does nothing.
        /// </summary>
        protected virtual void SetTouchable(bool enable)
        {
            if (enable && _canNotTouchCardVfx == null)
            {
                _canNotTouchCardVfx = new CanNotTouchCardVfx(true);
                return;
            }
            if (_canNotTouchCardVfx != null)
            {
                _canNotTouchCardVfx.End(false);
                _canNotTouchCardVfx = null;
            }
        }

        /// <summary>
        /// クリックされたら選択完了
        /// </summary>
        /// <returns></returns>
        public virtual bool CheckIsEnd()
        {
            // True once the decide button or the empty-candidate case completed the step, or once
            // anything stopped it.
            return _selectCompleteFlag || _stopSelectFlag;
        }

        private IEnumerable<GameObject> GetTargetCards()
        {
            // Lazily evaluated, so each enumeration reads the current _selectableCards and finds
            // each card's child named "Collider".
            return _selectableCards.Select(c => c.BattleCardView.Transform.Find("Collider").gameObject);
        }

        /// <summary>
        /// ターン終了ボタン表示
        /// </summary>
        protected void EnableTurnEndButton(bool showEffect)
        {
            _battlePlayer.PlayerBattleView.ShowTurnEndButton(showEffect);
        }
    }
}
