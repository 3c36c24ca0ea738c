/*
 * Runs one evolve pick as a touch step. Start raises the player view's evolution-select flag and
 * returns the prompt message. Update waits for a release and records which evolvable in-play
 * follower lies under it. CheckIsEnd turns true once a release is seen or the turn or battle has
 * ended. End always hides the message, then either hands over to a CheckEvolutionCardProcessor
 * with the card's select-type evolve skills, or clears the flag, brings back the turn end button
 * and, for a pick opened from the detail panel, closes that panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle.Resource;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Touch
{
    /// <summary>
    /// The choice of a follower to evolve: the message asks for one, and a release over one of the
    /// player's followers that may evolve goes on to its evolution (and the targets of its evolve
    /// skills). A release anywhere else, or the turn passing, gives up.
    /// </summary>
    public class EvolutionTouchProcessor : ITouchProcessor
    {
        protected readonly BattleManagerBase _battleMgr;
        protected readonly InputMgr _inputMgr;
        protected readonly IBattleResourceMgr _resourceMgr;
        protected readonly Prediction _prediction;
        private readonly bool _isDetailPanelEvolution;
        private readonly Func<BattleCardBase, List<BattleCardBase>, List<SkillBase>, bool, SkillTargetSelectTouchProcessor> _getSkillTargetSelectTouchProcessorFunc;
        /// <summary>
        /// Stays null after a release over nothing evolvable, and End reads a null here as giving
        /// up.
        /// </summary>
        private BattleCardBase _selectedCard;
        private bool _isReleased;
        /// <summary>
        /// Recomputed on every Update, so it reflects only the most recent frame that ran.
        /// </summary>
        private bool _isForceEnd;

        public EvolutionTouchProcessor(BattleManagerBase battleMgr, InputMgr inputMgr, IBattleResourceMgr resourceMgr, bool isDetailPanelEvolution, Func<BattleCardBase, List<BattleCardBase>, List<SkillBase>, bool, SkillTargetSelectTouchProcessor> getSkillTargetSelectTouchProcessorFunc, Prediction prediction)
        {
            _battleMgr = battleMgr;
            _inputMgr = inputMgr;
            _resourceMgr = resourceMgr;
            _isDetailPanelEvolution = isDetailPanelEvolution;
            _getSkillTargetSelectTouchProcessorFunc = getSkillTargetSelectTouchProcessorFunc;
            _prediction = prediction;
        }

        /// <summary>The message that asks for a follower to evolve.</summary>
        public virtual VfxBase ShowEvolutionMessage()
        {
            return new EvolutionShowMessageVfx(_battleMgr);
        }

        public VfxBase Start()
        {
            _battleMgr.BattlePlayer.PlayerBattleView._isEvolutionSkillSelect = true;
            return ShowEvolutionMessage();
        }

        public VfxBase Update(float dt, Camera camera)
        {
            var player = _battleMgr.BattlePlayer;
            // Checked before the touchable test, so a turn change ends the step even while touches
            // are locked.
            _isForceEnd = !player.IsSelfTurn || _battleMgr.IsBattleEnd;
            if (_isForceEnd || !player.PlayerBattleView.IsTouchable())
            {
                return NullVfx.GetInstance();
            }
            // With the custom mouse a click counts, otherwise any release does; one such input
            // ends the step whether or not it hit a card.
            if (BattleManagerBase.UseCustomMouse ? _inputMgr.IsClick() : _inputMgr.IsUp())
            {
                // Candidates are the followers CanEvolution accepts at the moment of release, not
                // those that could evolve when Start ran.
                var candidates = player.InPlayCards.Where(c => c.CanEvolution(false, true)).ToList();
                var touched = TouchControl.FindTouchPositionObject(candidates.Select(c => c.BattleCardView.GameObject).Where(o => o != null), camera);
                // The touched object is matched back to its card by reference; when no candidate
                // owns it, the card stays null.
                _selectedCard = touched == null ? null : candidates.FirstOrDefault(c => c.BattleCardView.GameObject == touched);
                _isReleased = true;
            }
            return NullVfx.GetInstance();
        }

        public VfxWith<ITouchProcessor> End()
        {
            var vfx = SequentialVfxPlayer.Create();
            vfx.Register(new EvolutionHideMessageVfx(_battleMgr, _resourceMgr));
            ITouchProcessor next = null;
            // A chosen card is dropped if the last Update found the turn over or the battle ended.
            if (_selectedCard != null && !_isForceEnd)
            {
                // the drag's choice is told on as the card evolves (a tutorial's evolve drag step)
                next = new CheckEvolutionCardProcessor(_battleMgr, _selectedCard, _inputMgr, _selectedCard.GetSelectTypeSkill(true).ToList(), _getSkillTargetSelectTouchProcessorFunc, null, _battleMgr.TouchControl.AfterEvolveDragSelect);
            }
            else
            {
                // Cleared only on this path, so on the evolve path the flag is left raised.
                _battleMgr.BattlePlayer.PlayerBattleView._isEvolutionSkillSelect = false;
                _battleMgr.BattlePlayer.PlayerBattleView.ShowTurnEndButton(true);
                if (_isDetailPanelEvolution)
                {
                    _battleMgr.BattlePlayer.PlayerBattleView.HideDetailPanel();
                }
            }
            return new VfxWith<ITouchProcessor>(vfx, next);
        }

        public bool CheckIsEnd()
        {
            // Either flag ends the step; End then decides between evolving and giving up from
            // _selectedCard and _isForceEnd.
            return _isReleased || _isForceEnd;
        }
    }
}
