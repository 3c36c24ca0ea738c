/*
 * Runs target selection for one skill of a card being played or evolved. The constructor takes the
 * next skill from the pending list and hides UI. Start finds the selectable cards and shows them.
 * Update tracks focus and taps each frame. End either commits the picked card or cancels. After a
 * completed pick with skills still pending, End returns a new instance that shares the
 * pending-skill and selected-card lists, so one instance per skill chains until the list empties;
 * control then passes to the play or evolution processor. The complete and stop flags set in Start
 * and Update choose End's branch and CheckIsEnd's answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle.Tutorial;
using Wizard.Battle.UI;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;
using Cute;
using System.Collections;

namespace Wizard.Battle.Touch
{
    public class SkillTargetSelectTouchProcessor : ITouchProcessor
    {
        /// <summary>
        /// True during battle recovery as well, so Update handles input then even before Start's
        /// vfx has set _isSelectNow.
        /// </summary>
        protected bool IsSelectNow { get { return BattleManagerBase.GetIns().IsRecovery || _isSelectNow; } }

        /// <summary>
        /// selectSkillsDuplication is the list of skills still waiting for a target; this instance
        /// removes from it (SetSelectSkill) and may add to it (Start), then hands the same list to
        /// the next chained instance.
        /// </summary>
        public SkillTargetSelectTouchProcessor(BattleManagerBase battleMgr, BattleCardBase actCard, List<SkillBase> selectSkills, List<SkillBase> selectSkillsDuplication, Prediction prediction, List<BattleCardBase> selectCards, bool isEvolve, BattleCardBase transformCard = null, List<BattleCardBase> selectCardsOnSameSkill = null)
        {
			_battleManager = battleMgr;
			_battlePlayer = battleMgr.BattlePlayer;
			_actCard = actCard;
			_inputMgr = GameMgr.GetIns().GetInputMgr();
			_prediction = prediction;
            _isEvolve = isEvolve;
            _transformCard = transformCard;
            _playCard = (_transformCard == null) ? _actCard : _transformCard;
            // A null selectCards marks the first instance of a chain, so both players' last-target
            // lists are reset; chained instances receive the shared list and keep earlier picks.
            if (selectCards == null)
            {
                _actCard.SelfBattlePlayer.LastTargetCardsList.Clear();
                _actCard.OpponentBattlePlayer.LastTargetCardsList.Clear();
                _selectedCards = new List<BattleCardBase>();
            }
            else
            {
                _selectedCards = selectCards;
            }
            if(selectCardsOnSameSkill == null)
            {
                _selectedCardOnSameSkill = new List<BattleCardBase>();
            }
            else
            {
                _selectedCardOnSameSkill = selectCardsOnSameSkill;
            }
            
            _selectSkills = selectSkills;
            _selectSkillsDuplication = selectSkillsDuplication;
            
            // Must run before Start, which dereferences _selectSkill; if the pending list is empty
            // here, _selectSkill stays null.
            ExtractionSelectSkill();
            
            // The log button and menu disabled here are re-enabled in End when selection finishes
            // or cancels, but not when End chains another instance.
            _battlePlayer.PlayerBattleView.RegisterPlayCard(_playCard);
            BattleLogManager.GetInstance().DisableButton();
            _battleUIContainer = _battleManager.BattleUIContainer;
            _battleUIContainer.DisableMenu();
		}
        
        /// <summary>
        /// Builds the first instance of a chain, deriving the pending list from the card's own
        /// de-duplication of selectSkills.
        /// </summary>
        public static SkillTargetSelectTouchProcessor Create(BattleManagerBase battleMgr, BattleCardBase actCard, List<SkillBase> selectSkills, Prediction prediction, List<BattleCardBase> selectCards, bool isEvolve, BattleCardBase transformCard = null)
        {
            var selectSkillsNoDuplication = actCard.GetSelectSkillsNoDuplication(selectSkills);
            return new SkillTargetSelectTouchProcessor(battleMgr, actCard, selectSkills, selectSkillsNoDuplication, prediction, selectCards, isEvolve, transformCard);
        }
        
        public VfxBase Start()
        {
            bool isSelfTurn = _battlePlayer.IsSelfTurn;
            // Outside the player's own turn, the stop flag makes CheckIsEnd true and End take the
            // cancel path.
            if (!isSelfTurn)
            {
                _stopSelectFlag = true;
                _selectedCard = null;
            }

            _focusedCard = null;

            bool isEvolutionSkillSelect = _battlePlayer.PlayerBattleView._isEvolutionSkillSelect;
            BattleCardBase playCard = (_transformCard != null) ? _transformCard : _actCard;
            // Counts burial rite skills in whichever skill set matches the current mode; this caps
            // how many picks use the burial rite target query.
            int numberOfBurialRites = (isEvolutionSkillSelect ? playCard.EvolutionSkills : playCard.Skills).Count(s => s.IsBurialRite);
            BattlePlayerPair battlePlayerPair = _battleManager.GetBattlePlayerPair(isSelfTurn);

            List<BattleCardBase> selectableCards = new List<BattleCardBase>();

            // With two burial rite skills and one card already picked, the second pick still takes
            // this branch and excludes the card already picked. A user-select burial rite skill
            // puts itself back in the pending list so End chains another instance for it.
            if (!_selectSkillsDuplication.Contains(_selectSkill) && _selectSkill.IsBurialRite && _selectedCards.Count < numberOfBurialRites)
            {
                if (_selectSkill.IsUserSelectType)
                {
                    _selectSkillsDuplication.Add(_selectSkill);
                }
                selectableCards = SkillPreprocessBurialRite.GetBurialRiteTarget(playCard.SelfBattlePlayer, playCard)
                        .Where(c => !_selectedCards.Any(cc => cc == c)).ToList();
            }
            else
            {
                // Earlier picks are passed in the option so the skill's selectable-card query can
                // take them into account.
                SkillConditionCheckerOption option = new SkillConditionCheckerOption();
                for(int i = 0; i < _selectedCards.Count; ++i)
                {
                    option.SelectedCards.Add(new SkillConditionCheckerOption.SkillAndSelectTarget(_selectedCards[i], null));
                }
                selectableCards = _selectSkill.GetSelectableCards(battlePlayerPair, option, false, _selectedCardOnSameSkill).ToList();
                // When the query with false as its third argument yields no card, it is repeated
                // with true.
                if (selectableCards.Count == 0)
                {
                    selectableCards = _selectSkill.GetSelectableCards(battlePlayerPair, option, true, _selectedCardOnSameSkill).ToList();
                }
            }

            // On the first burial rite pick, any candidate outside the player's hand or not
            // belonging to the player stops the selection.
            if(_selectSkill.IsBurialRite && _selectedCards.Count == 0)
            {
                if (selectableCards.Any(card => !card.IsInHand || !card.IsPlayer))
                {
                    _stopSelectFlag = true;
                }
            }
            
            // Lets Update keep the selection open when a tap hits an object tagged
            // NotCancelCollider while hand cards are targets.
            _isHandSelect = selectableCards.Any(card => card.IsInHand);

            // With no target the selection counts as complete without a pick, so End takes the
            // cancel branch for the card but still chains or hands off as completed.
            if (!selectableCards.Any())
            {
                selectableCards = null;
                _selectCompleteFlag = true;
                _battlePlayer.BattleView.ClearSelectCardList();
                return NullVfx.GetInstance();
            }
            
            // The transform card is never its own target; the acting card is removed unless the
            // skill's OnWhenEvolveStart is nonzero.
            if (_transformCard != null && selectableCards.Any(c => c == _transformCard))
            {
                selectableCards.Remove(_transformCard);
            }

            if (selectableCards.Any(c => c == _actCard) && _selectSkill.OnWhenEvolveStart == 0)
            {
                selectableCards.Remove(_actCard);
            }
            
            // Sizes the alert in ShowSelectMessage: more than 4 targets picks the _5 alert type.
            _selectCardCount = selectableCards.Count();
            
            var player = SequentialVfxPlayer.Create();

            // _isSelectNow is set only when this vfx plays, so Update ignores input until the
            // selection is shown.
            player.Register(InstantVfx.Create(() =>
            {
                _isSelectNow = true;
                ShowSelectMessage();
                _battlePlayer.ClassInformationUIController.SetIsSelect(true);
            }));
            player.Register(_battlePlayer.BattleView.StartShowSelect(_playCard, _selectSkill, selectableCards, isEvolutionSkillSelect));

            // The start-select operation and its network message are sent only for the first pick
            // of a chain.
            if (!_selectedCards.Any())
            {
                _battleManager.OperateMgr.StartSelectCard(_actCard, _isEvolve);
                EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.StartSelect, _battleManager, _actCard, this._isEvolve);
            }
            
            if (IsChoiceTransformSkill())
            {
                _battlePlayer.PlayerBattleView.SetCancelSkillChoiceTransformCards(_actCard, _transformCard);
            }
                
            return player;
		}

		public VfxBase Update(float dt, Camera camera)
		{
            bool isMenu = _battlePlayer.PlayerBattleView.IsMenuOpen || _battleManager.TouchControl.IsTouchCancel;
            bool isSelfTurn = _battlePlayer.IsSelfTurn;
            // Leaving the own turn, or opening the menu or cancelling touch while at most one play
            // is queued, stops the selection.
            if (!isSelfTurn || 
                (isMenu && _actCard.SelfBattlePlayer.BattleView.PlayQueueView.QueueCount() <= 1))
            {
                _stopSelectFlag = true;
                _selectedCard = null;
                return NullVfx.GetInstance();
            }

            if (!IsSelectNow)
            {
                return NullVfx.GetInstance();
            }

            GetTargetCards();

            BattleCardBase selectedCard = GetSelectedCard(camera);

            // Focus means a press for touch input and an idle pointer for custom mouse input; the
            // prediction is updated once per newly focused card and only when there are no select
            // skills, and cleared when focus leaves all targets.
            if (IsFocus() && selectedCard != null)
            {
                if (selectedCard != _focusedCard)
                {
                    _focusedCard = selectedCard;

                    if (_selectSkills.IsNotNullOrEmpty() == false)
                    {
                        if (_transformCard != null)
                        {
                            _prediction.SkillSelectTransform(_actCard, _transformCard, selectedCard);
                        }
                        else
                        {
                            _prediction.SkillSelect(_playCard, selectedCard, _isEvolve);
                        }
                    }
                }
            }
            else if (_focusedCard != null)
            {
                _focusedCard = null;
                _prediction.Clear();
            }

            // A click for custom mouse input or a release for touch input commits or cancels the
            // pick.
            if (IsSelect())
            {
                _selectedCard = selectedCard;
                
                if (_selectedCard == null)
                {
                    // Tapping empty space cancels, except when hand cards are targets and the ray
                    // hits a NotCancelCollider object, which keeps the selection open.
                    if (_isHandSelect)
                    {
                        // The ray is built from the DetailMgr camera and the mouse position, not
                        // from the camera parameter.
                        var ray = DetailMgr.GetCamera().ScreenPointToRay(Input.mousePosition);
                        var hits = Physics.RaycastAll(ray.origin, ray.direction, float.PositiveInfinity);

                        if (hits.Any(entry => entry.collider.CompareTag("NotCancelCollider")))
                        {
                            return NullVfx.GetInstance();
                        }
                    }
                    _stopSelectFlag = true;
                    _prediction.Clear();
                    // Blocks card touches; End re-enables them after CANCEL_TOUCHABLE_WAIT_TIME.
                    SetTouchable(false);
                }
                else
                {
                    _selectCompleteFlag = true;
                    // 1回のカード対象選択で複数のカードが対象の、スキルが選択対象と複数指定できる系等を実行した場合、発動スキルの数だけ選択対象を追加する
                    for (int i = 0; i < _extractionSelectSkillCount; ++i)
                    {
                        if (_selectSkill.IsBurialRite && _selectedCards.Count == 0)
                        {
                            if (!_selectedCard.IsInHand || !_selectedCard.IsPlayer)
                            {
                                _stopSelectFlag = true;
                            }
                        }
                        // Because the loop runs _extractionSelectSkillCount times, an instance
                        // that extracted one skill plus two necromance skills adds the same card
                        // three times.
                        _selectedCards.Add(_selectedCard);
                        if (_selectSkills.IsNotNullOrEmpty())
                        {
                            _prediction.AddSelectCard(_selectedCard);
                        }
                    }
                }
            }

            return NullVfx.GetInstance();
        }
        
        private bool IsSelect()
        {
            // Custom mouse input commits on a click; touch input commits on any release.
            bool clickOrAnyTouch = BattleManagerBase.UseCustomMouse ? _inputMgr.IsClick() : _inputMgr.IsUp();
            return clickOrAnyTouch;
        }
        
        /// <summary>
        /// Despite the variable name, this returns true on press for touch input and on an idle
        /// pointer for custom mouse input, which is hover.
        /// </summary>
        private bool IsFocus()
        {
            bool none = false;
            if (BattleManagerBase.UseCustomMouse)
            {
                none = _inputMgr.IsNone();
            }
            else
            {
                none = _inputMgr.IsPress();
            }
            return none;
        }

        public virtual VfxWith<ITouchProcessor> End()
        {
            var operateManager = _battleManager.OperateMgr;

            var player = SequentialVfxPlayer.Create();
            
            // The skill counts as a transform skill when its owner card is not the acting card.
            bool isTransformSkill = _selectSkill != null && _selectSkill.SkillPrm.ownerCard != _actCard;

            ITouchProcessor touchProcessor;

            // The commit branch needs a picked card and no stop; a completed selection with no
            // target goes to the cancel branch with the complete flag passed along.
            if (_selectedCard != null && !_stopSelectFlag)
            {
                if (IsChoiceTransformSkill())
                {
                    ChoiceUtility.SetupActingChoiceCardToBePlayedFromQueue(_actCard, _transformCard, _battlePlayer);
                }
                
                var burialCard = operateManager.BattleCardSelect(_actCard, _selectedCard, isPlayCard: true, isRecordCard: true, isTransformSkill: isTransformSkill);
                player.Register(burialCard);
            }
            else
            {
                // SelectCancel is deferred into the vfx sequence, while CancelSelect and the
                // network cancel message run at once.
                var selectCancel = InstantVfx.Create(() =>
                    operateManager.SelectCancel(_actCard, isEvolve: false, isServer: true, _selectCompleteFlag, isTransformSkill));
                player.Register(selectCancel);
                _battleManager.OperateMgr.CancelSelect(this._isEvolve);
                EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.CancelSelect, this._battleManager, isEvolve: this._isEvolve);
                _battlePlayer.PlayerBattleView._isEvolutionSkillSelect = false;
            }

            player.Register(DisableClassInformationIsSelectVfx());
            
            _prediction.Clear();
            
            touchProcessor = null;
            // Writes the outcome back to the skill, whose flag SetSelectSkill reset to false.
            _selectSkill.SelectCompleteFlag = _selectCompleteFlag;
            
            if (_selectCompleteFlag)
            {
                // Skills still pending after a completed pick: the pick is reported, and a new
                // instance sharing the lists, prediction and transform card takes over without
                // re-enabling the UI.
                if (_selectSkillsDuplication.IsNotNullOrEmpty())
                {
                    _battleManager.OperateMgr.SelectCard(_selectedCard, _isEvolve);
                    EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.SelectCard, _battleManager, _selectedCard, this._isEvolve);
                    // Picks accumulate while the current skill is the next pending one, so the
                    // next query sees them; otherwise the list is reset.
                    if(_selectSkill == _selectSkillsDuplication[0])
                    {
                        _selectedCardOnSameSkill.Add(_selectedCard);
                    }
                    else
                    {
                        _selectedCardOnSameSkill.Clear();
                    }
                    touchProcessor = new SkillTargetSelectTouchProcessor(_battleManager, _actCard, _selectSkills, _selectSkillsDuplication, _prediction, _selectedCards, _isEvolve, _transformCard, _selectedCardOnSameSkill);
                }
                else
                {
                    // The last pick of a chain clears skill prediction and restores the turn-end
                    // button, log button and menu before handing off.
                    _prediction.SkillSelectClear();
                    
                    touchProcessor = CreateAfterSelectTouchProcessor();
                    EnableTurnEndButton(false);
                    BattleLogManager.GetInstance().EnableButton();
                    _battleUIContainer.EnableMenu();
                }
            }
            else
            {
                // On cancel or stop, the UI is restored only once the vfx sequence reaches this
                // step.
                _prediction.SkillSelectClear();
                player.Register(InstantVfx.Create(() =>
                                {
                                    BattleLogManager.GetInstance().EnableButton();
                                    EnableTurnEndButton(false);
                                    _battleUIContainer.EnableMenu();
                                }));
            }

            HideSelectMessage();

            // Force-stops the selection display on touch cancel or whenever the selection did not
            // complete.
            if (_battleManager.TouchControl.IsTouchCancel || !_selectCompleteFlag)
            {
                player.Register(InstantVfx.Create(() =>
                    _battleManager.BattlePlayer.PlayerBattleView.ForceStopShowSelect()));
            }
            
            // Undoes the touch block Update set on an empty tap, after a 0.25 s wait.
            if (_selectedCard == null && _stopSelectFlag)
            {
                player.Register(WaitVfx.Create(CANCEL_TOUCHABLE_WAIT_TIME));
                player.Register(InstantVfx.Create(() => SetTouchable(true)));
            }
            return new VfxWith<ITouchProcessor>(player, touchProcessor);
        }

        /// <summary>
        /// Hands the collected picks to the evolution processor or the play processor, matching the
        /// mode this chain started in.
        /// </summary>
        protected ITouchProcessor CreateAfterSelectTouchProcessor()
        {
            if (_isEvolve)
            {
                return new EvolutionCardProcessor(_battleManager, _actCard, _inputMgr, _selectSkills, _selectedCards);
            }
            else
            {
                return new PlayCardProcessor(_battleManager, _actCard, _selectSkills, _prediction, _selectedCards, ignoreStopFlag: true);
            }
        }
        
        protected virtual void SetTouchable(bool enable)
        {
            // When enable is false it creates the blocker unless one already exists.
            // When enable is true it ends any blocker that exists.
            if (!enable && _canNotTouchCardVfx == null)
            {
                _canNotTouchCardVfx = new CanNotTouchCardVfx();
            }
            else if (enable && _canNotTouchCardVfx != null)
            {
                _canNotTouchCardVfx.End();
                _canNotTouchCardVfx = null;
            }
        }

        /// <summary>
        /// Maps the touched collider back to its card by matching the collider's parent to the card
        /// view transform; SingleOrDefault throws if two targets share that transform.
        /// </summary>
        private BattleCardBase GetSelectedCard(Camera camera)
        {
            GameObject selectedObject = TouchControl.FindTouchPositionObject(_targetCardObjects, camera);
            if (selectedObject == null)
                return null;
            return _targetCards.SingleOrDefault(c => c.BattleCardView.Transform == selectedObject.transform.parent);
        }

        public virtual bool CheckIsEnd()
        {
            return _selectCompleteFlag || _stopSelectFlag;
        }

        private void GetTargetCards()
        {
            // A null list keeps the previous targets; the Where and Select results are lazy and
            // re-evaluated each time Update enumerates them.
            var selectCardList = _battlePlayer.PlayerBattleView.GetSelectCardList();

            if (selectCardList == null)
            {
                return;
            }

            _targetCards = selectCardList.Where(c => c.AreCanBeSelectedConditionsFulfilled);
            _targetCardObjects = _targetCards.Select(c => c.BattleCardView.Transform.Find("Collider").gameObject);
        }

        /// <summary>
        /// 規定の回数分スキルから1つを抽出する.
        /// 最大回数まで抽出せず条件を満たしたら完了.
        /// </summary>
        private void ExtractionSelectSkill()
        {
            // The first pending skill is always taken; later ones are taken only while the front
            // one is a necromance skill. With pending [A, N1, N2, B] where N is necromance, A, N1
            // and N2 are taken, the count becomes 3, [B] remains and _selectSkill ends as N2.
            if (_selectSkillsDuplication.Count > 0)
            {
                var selectSkill = _selectSkillsDuplication.First();
                if (_selectSkill == null)
                {
                    SetSelectSkill(selectSkill);
                    ExtractionSelectSkill();
                }
                else if (IsNecromanceSkill(selectSkill))
                {
                    SetSelectSkill(selectSkill);
                    ExtractionSelectSkill();
                }
            }
        }
        
        /// <summary>
        /// Taking a skill removes it from the pending list, clears its complete flag, and raises
        /// the count of times a pick is added in Update.
        /// </summary>
        private void SetSelectSkill(SkillBase skill)
        {
            _selectSkill = skill;
            _selectSkillsDuplication.Remove(_selectSkill);
            _selectSkill.SelectCompleteFlag = false;
            _extractionSelectSkillCount++;
        }

        /// <summary>
        /// Requires a transform card and a choice skill on the acting card whose condition
        /// currently holds.
        /// </summary>
        private bool IsChoiceTransformSkill()
        {
            BattlePlayerReadOnlyInfoPair battlePlayerReadOnlyInfoPair = new BattlePlayerReadOnlyInfoPair(_actCard.SelfBattlePlayer, _actCard.OpponentBattlePlayer);
            return (_transformCard != null && _actCard.Skills.Any(s => s.IsChoiceType && s.CheckCondition(battlePlayerReadOnlyInfoPair, null, skillChecker: new SkillConditionCheckerOption())));
        }
        
        private bool IsNecromanceSkill(SkillBase skill)
        {
            return skill.PreprocessList.Any(p => p is SkillPreprocessNecromance);
        }

        /// <summary>
        /// An alert appears only when the skill has both an all-card filter and a clan filter; its
        /// text depends on the option text of the clan filter set to no clan, and watch mode
        /// overrides it.
        /// </summary>
        private void ShowSelectMessage()
        {
            string battleAlertText = "";

            bool isOnlyOursSelectFilter = _selectSkill.ApplyCardFilterList.Any(p => p is SkillAllCardFilter);
            bool isClanSelectFilter = _selectSkill.ApplyCardFilterList.Any(p => p is SkillClanFilter);

            if (isOnlyOursSelectFilter && isClanSelectFilter)
            {
                string optionText = "";
                foreach (var filterSkillFilter in _selectSkill.ApplyCardFilterList)
                {
                    if (filterSkillFilter is SkillClanFilter clanFilter)
                    {
                        if (clanFilter._clan == CostUtil.Clan.BATTLECARD_CLAN_NOTHING)
                        {
                            optionText = clanFilter.OptionText;
                        }
                    }
                }
                
                if (optionText == "=")
                {
                    battleAlertText = SystemText.Get("Battle_0475");
                }
                else if (optionText == "!=")
                {
                    battleAlertText = SystemText.Get("Battle_0476");
                }

                if (GameMgr.GetIns().IsWatchBattle)
                {
                    battleAlertText = SystemText.Get("Battle_0501");
                }

                if (battleAlertText != "")
                {
                    PanelMgr.BattleAlertType battleAlertType = _selectCardCount > 4
                        ? PanelMgr.BattleAlertType.SKILL_ONLY_OUR_CARDS_5
                        : PanelMgr.BattleAlertType.SKILL_ONLY_OUR_CARDS_4;

                    ((IBattlePlayerView)_battlePlayer.PlayerBattleView).ShowAlert(battleAlertType, animFlag: false, text: battleAlertText);
                    // Records that an alert was shown so HideSelectMessage hides only what this
                    // instance showed.
                    _isShowMassage = true;
                }
            }
        }

        private void HideSelectMessage()
        {
            if (_isShowMassage == true)
            {
                ((IBattlePlayerView)_battlePlayer.PlayerBattleView).HideAlertDialogue();
            }
        }

        /// <summary>
        /// Shows the turn-end button, with an effect when showEffect is true.
        /// </summary>
        protected void EnableTurnEndButton(bool showEffect)
        {
            _battlePlayer.PlayerBattleView.ShowTurnEndButton(showEffect);
        }
        
        /// <summary>
        /// Waits 0.2 s before clearing the select state of the class information UI.
        /// </summary>
        protected VfxBase DisableClassInformationIsSelectVfx()
        {
            var vfx = SequentialVfxPlayer.Create();
            vfx.Register(WaitVfx.Create(0.2f));
            vfx.Register(InstantVfx.Create(() => _battlePlayer.ClassInformationUIController.SetIsSelect(false)));
            return vfx;
        }

		protected readonly BattleCardBase _actCard;
        protected BattleCardBase _selectedCard;
		protected readonly InputMgr _inputMgr;
        protected readonly BattlePlayer _battlePlayer;
        protected bool _isSelectNow;

        private readonly Prediction _prediction;
        private BattleCardBase _focusedCard;
        private readonly BattleManagerBase _battleManager;
        private IEnumerable<BattleCardBase> _targetCards;
        private IEnumerable<GameObject> _targetCardObjects;
        /// <summary>
        /// Set when selection is cancelled or aborted; ends the processor and sends End to the
        /// cancel path.
        /// </summary>
        private bool _stopSelectFlag;
        private SkillBase _selectSkill;
        private List<SkillBase> _selectSkills;
        /// <summary>
        /// Pending skills shared along the chain; End creates a next instance while it is not
        /// empty.
        /// </summary>
        private List<SkillBase> _selectSkillsDuplication;
        /// <summary>
        /// How many skills the constructor extracted, and so how many times one tap adds the picked
        /// card.
        /// </summary>
        private int _extractionSelectSkillCount;
        private List<BattleCardBase> _selectedCards;
        /// <summary>
        /// Picks made for consecutive runs of the same skill, passed to the selectable-card query.
        /// </summary>
        private List<BattleCardBase> _selectedCardOnSameSkill;
        /// <summary>
        /// Set on a successful pick or when no card can be selected; copied to the skill in End.
        /// </summary>
        private bool _selectCompleteFlag;
        private bool _isEvolve;
        private bool _isShowMassage;
        private int _selectCardCount;
        private BattleCardBase _playCard;
        private BattleCardBase _transformCard;
        private BattleUIContainer _battleUIContainer;
        /// <summary>
        /// Delay in seconds before touches are allowed again after an empty tap.
        /// </summary>
        private const float CANCEL_TOUCHABLE_WAIT_TIME = 0.25f;
        private CanNotTouchCardVfx _canNotTouchCardVfx;
        private bool _isHandSelect;
    }
}
