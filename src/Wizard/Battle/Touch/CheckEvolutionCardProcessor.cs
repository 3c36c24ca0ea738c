/*
 * Decides which touch processor follows a confirmed evolve gesture. Its CheckIsEnd turns true
 * after one Update. Its End tells OperateMgr the card is about to evolve, then hands control to
 * one of three processors: a choice picker, a skill target picker, or the EvolutionCardProcessor
 * that performs the evolution. EvolutionSimpleProcessor creates it in Start and returns it from
 * its End.
 */
using UnityEngine;
using System;
using Wizard.Battle.View.Vfx;
using PhotonDollActions;
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.UI;

namespace Wizard.Battle.Touch {
public class CheckEvolutionCardProcessor : ITouchProcessor  {
	protected InputMgr _inputMgr;
	private readonly OperateMgr _operateMgr;
	private readonly BattleManagerBase _battleManager;
	private readonly BattleCardBase _actCard;
	private SkillBase _selectSkill;
	private List<SkillBase> _selectSkills;
	private readonly Func<BattleCardBase, List<BattleCardBase>, List<SkillBase>, bool, SkillTargetSelectTouchProcessor> _getSkillTargetSelectTouchProcessorFunc;
	private Func<VfxBase> OnStartEvolveSkillTargetSelect;
	private Func<VfxBase> OnAfterEvolveDragSelect;

	public CheckEvolutionCardProcessor(BattleManagerBase battleMgr, BattleCardBase actCard, InputMgr inputMgr, List<SkillBase> selectSkills, Func<BattleCardBase, List<BattleCardBase>, List<SkillBase>, bool, SkillTargetSelectTouchProcessor> getSkillTargetSelectTouchProcessorFunc, Func<VfxBase> onStartEvolveSkillTargetSelect = null, Func<VfxBase> onAfterEvolveDragSelect = null) {
		_battleManager = battleMgr;
		_operateMgr = battleMgr.OperateMgr;
		_actCard = actCard;
		_inputMgr = inputMgr;
		_selectSkills = selectSkills;
		_getSkillTargetSelectTouchProcessorFunc = getSkillTargetSelectTouchProcessorFunc;
		OnStartEvolveSkillTargetSelect = onStartEvolveSkillTargetSelect;
		OnAfterEvolveDragSelect = onAfterEvolveDragSelect;
	}

	public VfxBase Start() {
		return NullVfx.GetInstance();
	}

	public VfxBase Update(float dt, Camera camera) {
		// CheckIsEnd becomes true after the first Update; the counter only ever grows.
		_count++;

		return NullVfx.GetInstance();
	}

	public VfxWith<ITouchProcessor> End() {
		// Runs even when the touch was force-ended, so the pre-evolution notice is sent in every
		// case; a force-ended touch just gets no next processor.
		_operateMgr.BeforeEvolutionCard(_actCard);
        VfxBase vfx = NullVfx.GetInstance();
        ITouchProcessor nextProcessor = null;
		if(!_battleManager.TouchControl.IsForceEnd) {
			// Order matters: any choice-type skill wins over target selection, and only an empty
			// skill list goes straight to evolution.
			if(_selectSkills.Any(s => s.IsChoiceType)) {
				nextProcessor = new ChoiceTouchProcessor(_battleManager, _actCard, _battleManager.TouchControl.GetPrediction(), _selectSkills, true);
			}
			else if(_selectSkills.IsNotNullOrEmpty()) {
				vfx = OnStartEvolveSkillTargetSelect.GetAllFuncVfxResults();
				nextProcessor = _getSkillTargetSelectTouchProcessorFunc(_actCard, null, _selectSkills, true);
			}else {
				nextProcessor = new EvolutionCardProcessor(_battleManager, _actCard, _inputMgr, _selectSkills, null, OnAfterEvolveDragSelect);
			}
		}
		return new VfxWith<ITouchProcessor>(vfx, nextProcessor);
	}

	public virtual bool CheckIsEnd() {
		return _count > 0;
	}

	private int _count = 0;
 }
}
