/*
 * A ClassBuffTouchProcessor that shows no effect: every lifecycle method is overridden to return
 * empty vfx and no next processor, and it ends on the first check. Only the base constructor still
 * runs.
 */
namespace Wizard.Battle.Touch {
using UnityEngine;
using Wizard.Battle.View.Vfx;

public class NullBuffEffectTouchProcessor : ClassBuffTouchProcessor {
	public NullBuffEffectTouchProcessor(BattleManagerBase battleMgr, BattleCardBase touchClass, InputMgr inputMgr) : base(battleMgr, touchClass, inputMgr) {
	}

	public override VfxBase Start() {
		return NullVfx.GetInstance();
	}

	public override VfxBase Update(float dt, Camera camera) {
		return NullVfx.GetInstance();
	}

	public override VfxWith<ITouchProcessor> End() {
		return new VfxWith<ITouchProcessor>(NullVfx.GetInstance());
	}

	public override bool CheckIsEnd() {
		return true;
	}
}
}
