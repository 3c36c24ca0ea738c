/*
 * First step of an evolve touch: it checks that the card can evolve and is in play, marks the view
 * as selecting for evolution, and prepares the CheckEvolutionCardProcessor that End returns. It
 * ends right away, so Start's decision is handed on at once. When the card cannot evolve, Start
 * leaves the next processor null and End returns no follow-up.
 */
using UnityEngine;
using Wizard.Battle.View.Vfx;
using System.Collections.Generic;
using System;
using Wizard.Battle.UI;
using Wizard.Battle;

namespace Wizard.Battle.Touch{
	public class EvolutionSimpleProcessor : ITouchProcessor
	{
		private BattleManagerBase _battleMgr;
		private BattleCardBase _card;
		private InputMgr _inputMgr;
		private List<SkillBase> _selectSkills;
		private CheckEvolutionCardProcessor _nextProcessor;
		private readonly Func<BattleCardBase, List<BattleCardBase>, List<SkillBase>, bool, SkillTargetSelectTouchProcessor> _getSkillTargetSelectTouchProcessorFunc;
		private readonly Func<VfxBase> OnStartEvolveSkillTargetSelect;

		public EvolutionSimpleProcessor(BattleManagerBase battleMgr, BattleCardBase card, InputMgr inputMgr, List<SkillBase> selectSkills, Func<BattleCardBase, List<BattleCardBase>, List<SkillBase>, bool, SkillTargetSelectTouchProcessor> getSkillTargetSelectTouchProcessorFunc = null, Func<VfxBase> onStartEvolveSkillTargetSelect = null){
			_battleMgr = battleMgr;
			_card = card;
			_inputMgr = inputMgr;
			_selectSkills = selectSkills;
			_getSkillTargetSelectTouchProcessorFunc = getSkillTargetSelectTouchProcessorFunc;
			OnStartEvolveSkillTargetSelect = onStartEvolveSkillTargetSelect;
		}

		public VfxBase Start(){
			if(!_card.CanEvolution(false, true) || !_card.IsInplay) {
				return NullVfx.GetInstance();
			}

			_battleMgr.BattlePlayer.PlayerBattleView._isEvolutionSkillSelect = true;

			// With no skills to select, the menu and battle log button are disabled for the direct
			// evolution.
			if(!_selectSkills.IsNotNullOrEmpty()) {
				_battleMgr.BattleUIContainer.DisableMenu();
				BattleLogManager.GetInstance().DisableButton();
			}
			
			// No after-drag callback is passed, so the EvolutionCardProcessor reached through this
			// path gets none.
			_nextProcessor = new CheckEvolutionCardProcessor(_battleMgr, _card, _inputMgr, _selectSkills, _getSkillTargetSelectTouchProcessorFunc, OnStartEvolveSkillTargetSelect);
			return NullVfx.GetInstance();
		}

		public VfxBase Update(float dt, Camera camera){
			return NullVfx.GetInstance();
		}

		public VfxWith<ITouchProcessor> End(){			
			return new VfxWith<ITouchProcessor>(NullVfx.GetInstance(), _nextProcessor);
		}

		public virtual bool CheckIsEnd(){
			return true;
		}
	}
}
