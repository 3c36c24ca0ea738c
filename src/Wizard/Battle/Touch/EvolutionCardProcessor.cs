/*
 * Performs the evolution itself and ends immediately. End raises OnEnd, which the constructor
 * wires to clear the view's _isEvolutionSkillSelect flag set by EvolutionSimpleProcessor. It then
 * optionally confirms a pending target selection and returns the evolution vfx followed by the
 * after-drag callbacks.
 */
using System;
using UnityEngine;
using Photon;
using PhotonDollActions;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;
using System.Collections.Generic;
using Wizard.Battle.UI;
using System.Linq;

namespace Wizard.Battle.Touch {
public class EvolutionCardProcessor : ITouchProcessor  {
	protected BattleCardBase _selectedCard;
	protected InputMgr _inputMgr;
	private readonly BattleManagerBase _battleMgr;
	private readonly OperateMgr _operateMgr;
	private readonly BattleCardBase _actCard;
	private readonly bool _isEvolveAfterSkillTargetSelect;
	public event Action OnEnd;

	private List<BattleCardBase>	_selectedCards;
	private Func<VfxBase> OnAfterEvolveDragSelect;

	public EvolutionCardProcessor(BattleManagerBase battleMgr, BattleCardBase actCard, InputMgr inputMgr, List<SkillBase> selectSkills, List<BattleCardBase> selectCards = null, Func<VfxBase> onAfterEvolveDragSelect = null, bool isEvolveAfterSkillTargetSelect = false) {
		_battleMgr = battleMgr;
		_operateMgr = battleMgr.OperateMgr;
		_actCard = actCard;
		_inputMgr = inputMgr;
		_selectedCards = selectCards;
		OnEnd += delegate
		{
			battleMgr.BattlePlayer.PlayerBattleView._isEvolutionSkillSelect = false;
		};
		OnAfterEvolveDragSelect = onAfterEvolveDragSelect;
		_isEvolveAfterSkillTargetSelect = isEvolveAfterSkillTargetSelect;
	}

	public VfxBase Start() {
		return NullVfx.GetInstance();
	}

	public VfxBase Update(float dt, Camera camera) {
		return NullVfx.GetInstance();
	}

	public VfxWith<ITouchProcessor> End() {
		if(OnEnd != null) OnEnd();
		// Only after a skill target selection with at least one card: the last selected card is
		// confirmed locally and sent over the network before evolving.
		if(_isEvolveAfterSkillTargetSelect && _selectedCards != null && _selectedCards.Any()) {
			var target = _selectedCards.Last();
			_battleMgr.OperateMgr.CompleteSelectCard(target, true);
			EmitHandUtility.SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION.CompleteSelect, _battleMgr, target, true);
		}
		// CompleteSelectCard is called before EvolutionCard, and the evolution vfx plays before
		// the after-drag callbacks' vfx.
		return new VfxWith<ITouchProcessor>(
			SequentialVfxPlayer.Create(
				_operateMgr.EvolutionCard(_actCard, true, _selectedCards),
				OnAfterEvolveDragSelect.GetAllFuncVfxResults()
			)
		);
	}

	public virtual bool CheckIsEnd() {
		return true;
	}
}

}
