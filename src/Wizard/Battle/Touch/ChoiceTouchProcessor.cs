/*
 * Runs the choice step of playing or evolving a card: the player picks a set number of option
 * cards shown on screen, and the finished pick is handed to a follow-up touch step. The
 * constructor builds the option token cards from the first skill in the passed list and turns off
 * the log and turn-end buttons. Start plays the reveal and tells the operate manager and the
 * network that choosing began. Update is polled each frame, toggling picks and setting either the
 * complete flag or the stop flag, and CheckIsEnd reports either one. End then commits or cancels
 * the choice, cleans up the option cards and returns a target-select, evolution or play processor,
 * or restores the buttons.
 */
using Cute;
using Sound;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle.UI;
using Wizard.Battle.View.Player;
using Wizard.Battle.View.Vfx;
using Object = UnityEngine.Object;

namespace Wizard.Battle.Touch
{
    public class ChoiceTouchProcessor : ITouchProcessor
    {
        protected readonly BattleCardBase _actCard;
        protected readonly InputMgr _inputMgr;
        protected readonly OperateMgr _operateMgr;
        protected readonly BattlePlayer _battlePlayer;

        protected bool _isSelectNow;
        /// <summary>
        /// During recovery, selection counts as active whatever _isSelectNow holds.
        /// </summary>
        protected bool IsSelectNow => BattleManagerBase.GetIns().IsRecovery || _isSelectNow;
        
        /// <summary>
        /// Number of option cards that must be picked before the choice completes, read from the
        /// choice skill in the constructor.
        /// </summary>
        private int _choiceNumber = 1;

        private readonly Prediction _prediction;

        private readonly BattleManagerBase _battleManager;
        /// <summary>
        /// Set when the choice is abandoned: battle end, turn change, menu or touch cancel, or a
        /// click on empty space. CheckIsEnd ends on it, and End then takes the cancel path.
        /// </summary>
        private bool _stopFlag;

        /// <summary>
        /// Card hit by the latest click, filled by reference in Update. End treats null together
        /// with _stopFlag as the case where Update may have left a blocking effect open.
        /// </summary>
        protected BattleCardBase _chosenCard;
        /// <summary>
        /// This is the caller's list itself, so removing the handled skill in End also changes it
        /// for the caller.
        /// </summary>
        private List<SkillBase> _choiceSkills;
        private SkillBase _choiceSkill;
        /// <summary>
        /// Option token cards on screen, in display order; new picks are sorted to match this
        /// order.
        /// </summary>
        private List<BattleCardBase> _choiceCards;
        private List<BattleCardBase> _chosenCards;
        /// <summary>
        /// Set once the pick count reaches _choiceNumber and never cleared here, so the processor
        /// ends on the next CheckIsEnd.
        /// </summary>
        private bool _choiceCompleteFlag;
        private bool _isEvolve;
        /// <summary>
        /// Card whose accelerate play started the choice, or null. When set, End selects it instead
        /// of _actCard and skips the 0.2 s wait.
        /// </summary>
        private BattleCardBase _accelerateCard;
        private BattleUIContainer _battleUIContainer;

        /// <summary>
        /// Upper bound for the choice detail panel size. Mathf.Min keeps the user's setting unless
        /// it is larger: a setting of 100 gives 90.5, and 80 stays 80.
        /// </summary>
        private const float DETAIL_PANEL_SIZE_PERCENT = 90.5f;

        /// <summary>
        /// Blocking effect registered in Update when a click on empty space stops the choice; End
        /// closes it.
        /// </summary>
        private CanNotTouchCardVfx _canNotTouchCardVfx;

        public ChoiceTouchProcessor(
            BattleManagerBase battleMgr,
            BattleCardBase actCard,
            Prediction prediction,
            List<SkillBase> choiceSkills,
            bool isEvolve = false,
            BattleCardBase accelerateCard = null)
        {
            _battleManager = battleMgr;
            _battlePlayer = battleMgr.BattlePlayer;
            _operateMgr = battleMgr.OperateMgr;
            _actCard = actCard;
            _inputMgr = GameMgr.GetIns().GetInputMgr();
            _prediction = prediction;
            _isEvolve = isEvolve;
            _accelerateCard = accelerateCard;

            // Both players' previous targets are cleared so no earlier target carries into this
            // choice.
            _actCard.SelfBattlePlayer.LastTargetCardsList.Clear();
            _actCard.OpponentBattlePlayer.LastTargetCardsList.Clear();

            _choiceSkills = choiceSkills;
            // Only the first skill drives this choice, so choiceSkills must be non-empty or
            // indexing throws.
            _choiceSkill = choiceSkills[0];
            _chosenCards = new List<BattleCardBase>();
            _choiceCards = ChoiceUtility.CreateChoiceTokenCards(_actCard, _battlePlayer.PlayerBattleView, _choiceSkill, _battleManager);

            var logMgr = Wizard.Battle.UI.BattleLogManager.GetInstance();
            // The log and turn-end buttons stay off until EnableButtons runs from End or
            // CreateAfterSelectTouchProcessor.
            logMgr.DisableButton();
            _battlePlayer.PlayerBattleView.HideTurnEndButton();

            _battleUIContainer = _battleManager.BattleUIContainer;
            _choiceNumber = ChoiceUtility.GetNumberOfCardsToSelect(_choiceSkill);
        }

        public VfxBase Start()
        {

            var vfxPlayer = SequentialVfxPlayer.Create();
            vfxPlayer.Register(_battlePlayer.BattleView.StartShowChoice(_actCard, _choiceSkill, _choiceCards, _isEvolve, _accelerateCard));
            
            _battleManager.OperateMgr.StartChoiceCard(_actCard, _isEvolve);
            EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.StartChoiceSelect, _battleManager, _actCard, _isEvolve);
            // Touch is blocked at once, and the instant step appended after the reveal lifts the
            // block, so no click lands while the options are still animating in.
            CanNotTouchCardVfx canNotTouchVfx = new CanNotTouchCardVfx(true);
            BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx(canNotTouchVfx);
            vfxPlayer.Register(InstantVfx.Create(() =>
            {
                canNotTouchVfx.End(false);
            }));
            return vfxPlayer;
        }

        /// <summary>
        /// Returns NullVfx in every case and works only through side effects on the flags and
        /// views.
        /// </summary>
        public VfxBase Update(float dt, Camera camera)
        {
            // The menu is switched off on every frame while the choice is open.
            if (_battleUIContainer.IsEnableMenu())
            {
                _battleUIContainer.DisableMenu();
            }

            if (_battleManager.IsBattleEnd)
            {
                _stopFlag = true;
                _chosenCard = null;
                return NullVfx.GetInstance();
            }

            if (_battlePlayer.PlayerBattleView.IsTouchable() == false)
            {
                return NullVfx.GetInstance();
            }

            // Menu open or touch cancel stops the choice only when the play queue holds at most
            // one entry; with more queued, the request is ignored. Leaving the player's turn
            // always stops it.
            bool isQueueNotEmpty = _battlePlayer.PlayerBattleView.IsMenuOpen
                                   || _battleManager.TouchControl.IsTouchCancel;

            if (_battlePlayer.IsSelfTurn == false
                || (isQueueNotEmpty == true
                    && _actCard.SelfBattlePlayer.BattleView.PlayQueueView.QueueCount() <= 1))
            {
                _stopFlag = true;
                _chosenCard = null;
                return NullVfx.GetInstance();
            }

            // Hover detail applies only with the custom mouse, either always (Auto) or when the
            // configured shortcut fires this frame.
            var showDetailPanel = BattleManagerBase.UseCustomMouse && (OptionSettingWindow.ShortcutDetailPanel == OptionSettingWindow.ShortcutDetail.Auto
                                                                       || UseDetailShortcut());

            // With the custom mouse a full click counts; otherwise a touch release does.
            if (BattleManagerBase.UseCustomMouse ? _inputMgr.IsClick() : _inputMgr.IsUp())
            {
                UIButton choiceButton = null;
                GameObject selectButtonObj = null;
                _battlePlayer.PlayerBattleView
                    .GetCardSelectedWithButton(DetailMgr.GetCamera(), ref choiceButton, ref _chosenCard, ref selectButtonObj);

                if (_chosenCard == null)
                {
                    // Cleared so the hover block below does not open the panel a second time in
                    // the same frame.
                    showDetailPanel = false;
                    var cardAtMousePosition = GetCardAtMousePosition(camera);
                    if (cardAtMousePosition != null)
                    {
                        _battlePlayer.PlayerBattleView.ShowDetailPanelList(_battleManager, _battleManager.OperateMgr, new List<BattleCardBase> {cardAtMousePosition}, DetailPanelControl.ShowRequest.CHOICE);
                        float size = Mathf.Min(DETAIL_PANEL_SIZE_PERCENT, OptionSettingWindow.GetBattleDetailPanelSizePercent());
                        _battleManager.DetailMgr.DetailPanelControl.SetSize(size);
                    }
                    else
                    {
                        // Clicks on the detail panel, a choice button or a NotCancelCollider are
                        // ignored. Any other empty click first closes an open detail panel, and
                        // only a later one stops the choice.
                        var ray = DetailMgr.GetCamera().ScreenPointToRay(Input.mousePosition);
                        var raycastHits = Physics.RaycastAll(ray.origin, ray.direction, Mathf.Infinity);
                        if (raycastHits.Any(entry =>
                            entry.collider.CompareTag("DetailPanel")
                            || entry.collider.CompareTag("ChoiceSelectButton")
                            || entry.collider.CompareTag("NotCancelCollider")) == false)
                        {
                            if (_battlePlayer.PlayerBattleView.IsDetailOn())
                            {
                                _battlePlayer.PlayerBattleView.HideDetailPanel();
                            }
                            else
                            {
                                _stopFlag = true;
                                _canNotTouchCardVfx = new CanNotTouchCardVfx(true);
                                BattleManagerBase.GetIns().VfxMgr
                                    .RegisterImmediateVfx(_canNotTouchCardVfx);
                            }
                        }
                    }
                }
                else
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

                    // Clicking a picked card again unpicks it. A new pick is sorted back into
                    // option order, so the sent list does not depend on click order.
                    if (_chosenCards.Any(c => c == _chosenCard))
                    {
                        _chosenCards.Remove(_chosenCard);
                        ChoiceUtility.ToggleChoiceButtonSprite(choiceButton, selectButtonObj, false, _choiceNumber, false);
                    }
                    else
                    {
                        _chosenCards.Add(_chosenCard);
                        _chosenCards = ChoiceUtility.SortSelectedChoiceCards(_choiceCards, _chosenCards);
                        ChoiceUtility.ToggleChoiceButtonSprite(choiceButton, selectButtonObj, true, _choiceNumber, false, _chosenCards.Count == _choiceNumber);

                        // With _choiceNumber 2, the first pick leaves the count at 1 and shows the
                        // alert for 1 of 2. The second pick makes the count 2 and completes the
                        // choice.
                        if (_chosenCards.Count == _choiceNumber)
                        {
                            _choiceCompleteFlag = true;
                        }
                    }

                    // Completion is reported to the operate manager and the network right away;
                    // moving the cards and choosing the follow-up wait for End.
                    if (_choiceCompleteFlag)
                    {
                        _battleManager.OperateMgr.CompleteChoiceCard(_chosenCard, _isEvolve, _chosenCards);
                        EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.CompleteChoiceSelect, _battleManager, _chosenCard, _isEvolve, _chosenCards);
                    }
                    else
                    {
                        _battlePlayer.PlayerBattleView.ShowChoiceAlert(_actCard, _isEvolve, _chosenCards.Count, _choiceNumber);
                        EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.SelectChoiceCard, _battleManager, _chosenCard, _isEvolve);
                    }
                }
            }

            if (showDetailPanel)
            {
                var cardAtMousePosition = GetCardAtMousePosition(camera);
                if (cardAtMousePosition != null)
                {
                    var currentDetailCard = _battlePlayer.PlayerBattleView.GetDetailCard();
                    // The panel is rebuilt only when the hovered card changes, not on every frame.
                    if (currentDetailCard == null || currentDetailCard != cardAtMousePosition)
                    {
                        _battlePlayer.PlayerBattleView.ShowDetailPanelList(_battleManager, _battleManager.OperateMgr, new List<BattleCardBase> {cardAtMousePosition}, DetailPanelControl.ShowRequest.CHOICE);
                        float size = Mathf.Min(DETAIL_PANEL_SIZE_PERCENT, OptionSettingWindow.GetBattleDetailPanelSizePercent());
                        _battleManager.DetailMgr.DetailPanelControl.SetSize(size);
                    }
                }
            }

            return NullVfx.GetInstance();
        }

        /// <summary>
        /// Builds the closing effect sequence and the next processor. A completed choice commits
        /// the picks, and any other ending cancels the choice and restores the buttons.
        /// </summary>
        public virtual VfxWith<ITouchProcessor> End()
        {
            var ret = SequentialVfxPlayer.Create();

            BattleCardBase skillInstallCard = null;

            bool isAccelerateChoice = _accelerateCard != null;
            VfxBase select = NullVfx.GetInstance();
            if (_choiceCompleteFlag && !_stopFlag)
            {
                ChoiceUtility.StopChoiceEffects(_choiceCards);
                // The accelerate card, when present, is the one selected with the picked options.
                select = _operateMgr.BattleCardSelect(isAccelerateChoice ? _accelerateCard : _actCard, _chosenCards, true, false, isAccelerateChoice);

                bool hasToReturn = ChoiceUtility.DoesDuplicateCardNotExistInHand(_actCard);
                bool haveChoiceTransformSkill = (isAccelerateChoice ? _accelerateCard : _actCard).Skills.HaveChoiceTransformSkill();

                // With a transform skill, a chosen option that lacks the selected skill only marks
                // where the acting card's view goes. The option that carries the skill is kept as
                // skillInstallCard instead of being hidden; if several do, the last one is kept.
                foreach (var choiceCard in _choiceCards)
                {
                    var message = _chosenCards.Contains(choiceCard);
                    var isTargetTransformCard = message && ChoiceUtility.DoesChoiceCardHaveSelectSkill(choiceCard, _choiceSkill);
                    if (message)
                    {
                        if (haveChoiceTransformSkill)
                        {
                            if (!isTargetTransformCard)
                            {
                                _actCard.BattleCardView.Transform.position = choiceCard.BattleCardView.Transform.position;
                            }
                        }
                        else if (_actCard.IsInHand)
                        {
                            // Without a transform skill, an acting card still in hand moves to the
                            // chosen option's slot, is shown again and is set onto the field with
                            // its fanfare off.
                            _actCard.BattleCardView.Transform.position = choiceCard.BattleCardView.Transform.parent.position;
                            _actCard.BattleCardView.GameObject.SetActive(true);
                            ret.Register(_operateMgr.InitSetCard(_actCard, _battlePlayer.IsSelfTurn, true, triggerFanfare: false));
                        }
                    }

                    if (haveChoiceTransformSkill && isTargetTransformCard)
                    {
                        skillInstallCard = choiceCard;
                    }
                    else
                    {
                        // Options that are not kept are hidden. Their resources are unloaded only
                        // when ChoiceUtility reports no duplicate of the acting card in hand.
                        if (hasToReturn)
                        {
                            choiceCard.UnloadResource();
                        }

                        choiceCard.BattleCardView.GameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // On the player's own turn the cancel runs as queued effects. When focus is lost
                // or the battle has ended, a 0.1 s wait follows and then the choice UI closes too.
                // Off-turn, the cancel runs at once, outside any effect.
                if (_battlePlayer.IsSelfTurn)
                {
                    if (_battleManager.HasFocus == false || _battleManager.IsBattleEnd)
                    {
                        select = SequentialVfxPlayer.Create(
                            InstantVfx.Create(() =>
                            {
                                ChoiceUtility.StopChoiceEffects(_choiceCards);
                                _operateMgr.SelectCancel(_actCard, false, _actCard.IsPlayer, false, false);
                                if (_isEvolve)
                                {
                                    ChoiceUtility.PlayCancelEvolveChoiceAnimation(_choiceCards, _battleManager);
                                }
                            }), WaitVfx.Create(0.1f),
                            InstantVfx.Create(() => _battlePlayer.PlayerBattleView.StopChoiceSelectUI()));
                    }
                    else
                    {
                        select = InstantVfx.Create(() =>
                        {
                            ChoiceUtility.StopChoiceEffects(_choiceCards);
                            _operateMgr.SelectCancel(_actCard, false, _actCard.IsPlayer, false, false);
                            if (_isEvolve)
                            {
                                ChoiceUtility.PlayCancelEvolveChoiceAnimation(_choiceCards, _battleManager);
                            }
                        });
                    }
                }
                else
                {
                    ChoiceUtility.StopChoiceEffects(_choiceCards);
                    _operateMgr.SelectCancel(_actCard, false, _actCard.IsPlayer, false, false);
                    if (_isEvolve)
                    {
                        ChoiceUtility.PlayCancelEvolveChoiceAnimation(_choiceCards, _battleManager);
                    }
                }

                _battleManager.OperateMgr.CancelChoice(_isEvolve);
                EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.CancelChoiceSelect, _battleManager, null, _isEvolve);
            }

            ret.Register(select);
            // Accelerate choices clear the leader's select state at once; other choices wait 0.2 s
            // first.
            ret.Register(DisableClassInformationIsSelectVfx(!isAccelerateChoice));

            ITouchProcessor nextProcessor = null;
            if (_choiceCompleteFlag)
            {
                // The handled skill leaves the shared list, so only the remaining skills go on to
                // target selection.
                _choiceSkills.Remove(_choiceSkill);

                if (skillInstallCard != null)
                {
                    ChoiceUtility.SetupChoiceCardForSkillTargetSelect(skillInstallCard, _battlePlayer);
                    ret.Register(_operateMgr.InitSetCard(skillInstallCard, _battlePlayer.IsSelfTurn, true, triggerFanfare: false, playSoundConfirmation: false));
                }

                nextProcessor = CreateAfterSelectTouchProcessor();
            }
            else
            {
                // Cancelling resets the evolution-select flag on the view and turns the buttons
                // back on.
                _battlePlayer.PlayerBattleView._isEvolutionSkillSelect = false;
                EnableButtons();
            }

            // A stop from an empty click left a blocking effect open. It is closed after the
            // cancel effects; the null check covers stops that never opened one.
            if (_chosenCard == null && _stopFlag)
            {
                ret.Register(InstantVfx.Create(() =>
                {
                    if (_canNotTouchCardVfx != null)
                    {
                        _canNotTouchCardVfx.End(false);
                        _canNotTouchCardVfx = null;
                    }
                }));
            }

            _battlePlayer.PlayerBattleView.HideDetailPanel();
            return new VfxWith<ITouchProcessor>(ret, nextProcessor);
        }

        /// <summary>
        /// Chooses the follow-up. For a card with a transform skill, target selection uses the
        /// first picked card's select-type skills. Otherwise it uses the skills left in
        /// _choiceSkills. If neither applies, the buttons return and the card goes on to evolution
        /// or play with the picks.
        /// </summary>
        protected ITouchProcessor CreateAfterSelectTouchProcessor()
        {
            if ((_accelerateCard ?? _actCard).Skills.Any(s => s is Skill_transform))
            {
                // _chosenCards is non-empty here, because the complete flag is only set right
                // after an Add.
                var skillUserCard = _chosenCards.First();
                var newTargetSelectSkills = skillUserCard.GetSelectTypeSkill().ToList();
                if (newTargetSelectSkills.IsNotNullOrEmpty())
                {
                    return SkillTargetSelectTouchProcessor.Create(
                        _battleManager, _actCard,
                        newTargetSelectSkills, _prediction, _chosenCards, _isEvolve, skillUserCard);
                }
            }
            else if (_choiceSkills.IsNotNullOrEmpty())
            {
                return SkillTargetSelectTouchProcessor.Create(_battleManager, _actCard, _choiceSkills, _prediction, _chosenCards, _isEvolve);
            }

            EnableButtons();
            if (_isEvolve)
            {
                return new EvolutionCardProcessor(_battleManager, _actCard, _inputMgr, null, _chosenCards, null, false);
            }
            return new PlayCardProcessor(_battleManager, _actCard, null, _prediction, _chosenCards, true);
        }

        private void EnableButtons()
        {
            EnableTurnEndButton();
            var logMgr = Wizard.Battle.UI.BattleLogManager.GetInstance();
            logMgr.EnableButton();
            _battleUIContainer.EnableMenu();
        }

        /// <summary>
        /// Maps a hit on an option card's Collider child back to the card whose view transform is
        /// that child's parent. Returns null when nothing is hit.
        /// </summary>
        private BattleCardBase GetCardAtMousePosition(Camera camera)
        {
            var targetCardCollider = GetTargetCards();
            if (targetCardCollider == null)
            {
                return null;
            }

            var clickedObject = TouchControl.FindTouchPositionObject(targetCardCollider, camera);
            if (clickedObject == null)
            {
                return null;
            }

            return _choiceCards.SingleOrDefault(c => c.BattleCardView.Transform == clickedObject.transform.parent);

        }

        private IEnumerable<GameObject> GetTargetCards()
        {
            if (_choiceCards == null)
            {
                return null;
            }

            return _choiceCards.Select(c => c.BattleCardView.Transform.Find("Collider").gameObject);
        }

        public virtual bool CheckIsEnd()
        {
            return _choiceCompleteFlag || _stopFlag;
        }

        protected void EnableTurnEndButton()
        {
            _battlePlayer.PlayerBattleView.ShowTurnEndButton(false);
        }

        /// <summary>
        /// A 0.2 s wait first when isWait is true; then the leader's select state is cleared.
        /// </summary>
        protected VfxBase DisableClassInformationIsSelectVfx(bool isWait)
        {
            var player = SequentialVfxPlayer.Create();
            if (isWait)
            {
                player.Register(WaitVfx.Create(0.2f));
            }

            player.Register(InstantVfx.Create(() => { _battlePlayer.ClassInformationUIController.SetIsSelect(false); }));
            return player;
        }
        
        /// <summary>
        /// In Unity, mouse button 1 is the right button and 2 the middle one. Auto and any unlisted
        /// setting return false here; Update handles Auto itself.
        /// </summary>
        private bool UseDetailShortcut()
        {
            var value = OptionSettingWindow.ShortcutDetailPanel;

            if (value == OptionSettingWindow.ShortcutDetail.RBM)
            {
                return Input.GetMouseButtonDown(1);
            }

            if (value == OptionSettingWindow.ShortcutDetail.MiddleClick)
            {
                return Input.GetMouseButtonDown(2);
            }
            
            if (value == OptionSettingWindow.ShortcutDetail.DoubleClick)
            {
                return _inputMgr.IsDoubleClick();
            }
                       
            if (value == OptionSettingWindow.ShortcutDetail.LongPress)
            {
                return _inputMgr.IsLongPress();
            }
            
            return false;
        }
    }
}
