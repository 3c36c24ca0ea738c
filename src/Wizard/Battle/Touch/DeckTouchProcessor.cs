/*
 * Shows the common status panel while the deck is held and hides it on release, unless the status
 * panel is set to stay on screen. Start and End each queue an instant vfx on ImmediateVfxMgr
 * rather than calling the view directly, and CheckIsEnd ends the touch as soon as input is no
 * longer pressed.
 */
namespace Wizard.Battle.Touch {
using UnityEngine;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

public class DeckTouchProcessor : ITouchProcessor {
	private readonly IBattlePlayerView _battlePlayerView;
	private readonly InputMgr _inputMgr;

	public DeckTouchProcessor(IBattlePlayerView battlePlayerView, InputMgr inputMgr) {
		this._battlePlayerView = battlePlayerView;
		this._inputMgr = inputMgr;
	}

	private bool AlwaysShowStatusPanel {
		get { return BattlePlayerViewBase.AlwaysShowStatusPanel; }
	}

	public VfxBase Start() {
		if (!AlwaysShowStatusPanel) {
			ImmediateVfxMgr.GetInstance().Register(
				InstantVfx.Create(_battlePlayerView.ShowCommonPanel)
			);
		}

		return NullVfx.GetInstance();
	}

	public VfxBase Update(float dt, Camera camera) {
		return NullVfx.GetInstance();
	}

	public VfxWith<ITouchProcessor> End() {
		if (!AlwaysShowStatusPanel) {
			ImmediateVfxMgr.GetInstance().Register(
				InstantVfx.Create(_battlePlayerView.HideCommonPanel)
			);
		}

		return new VfxWith<ITouchProcessor>(NullVfx.GetInstance());
	}

	public bool CheckIsEnd() {
		return !_inputMgr.IsPress();
	}
}

}
