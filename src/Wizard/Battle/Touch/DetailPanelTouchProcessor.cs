/*
 * Handles a touch on a card in play and decides whether it opens the card's detail panel or enters
 * attack target selection. CheckIsEnd makes the decision frame by frame, setting
 * showDetailPanelOnEnd or isEnteringAttackPhase and showing a cannot-attack alert, and End reads
 * those flags to build its result. The attack processor it creates is kept so StopAttackTarget can
 * reach it later. With BattleManagerBase.UseCustomMouse the touch ends on the next press instead
 * of on release.
 */
using Wizard.Battle.View.Vfx;
using Wizard.Battle;
using PhotonDollActions;

namespace Wizard.Battle.Touch {
using UnityEngine;
using Cute;

public class DetailPanelTouchProcessor : CardTouchProcessorBase 
{
	private readonly Prediction _prediction;
	bool showDetailPanelOnEnd;
	bool isEnteringAttackPhase;
	private EvolutionSimpleProcessor _evolutionProcessor;
	bool isShowingAlertPanel = false;
    /// <summary>
    /// Set only by End when entering the attack phase; stays null otherwise.
    /// </summary>
    AttackTargetSelectTouchProcessor attackTargetSelectTouchProcessor = null;

	public DetailPanelTouchProcessor(BattleManagerBase battleMgr, BattleCardBase touchCard, InputMgr inputMgr, Prediction prediction, EvolutionSimpleProcessor evolutionProcessor) : base(battleMgr, touchCard, inputMgr)
	{
		this._prediction = prediction;
		_evolutionProcessor = evolutionProcessor;
	}

	public override VfxBase Start() {
		Wizard.Battle.Touch.EmitHandUtility.SendSelectObject(_battleMgr, null);
		return base.Start();
	}

	public override VfxBase Update(float dt, Camera camera) {
		return NullVfx.GetInstance();
	}

	private AttackTargetSelectTouchProcessor CreateAttackTargetSelectTouchProcessor() {
		// Spectators get the watch variant, which is built without the evolution processor.
		if(GameMgr.GetIns().IsWatchBattle){
			return new WatchAttackTargetSelectTouchProcessor(_battleMgr, _firstTouchCard, _inputMgr, _prediction); 
		}else {
			return new AttackTargetSelectTouchProcessor(_battleMgr, _firstTouchCard, _inputMgr, _prediction){
				EvolutionProcessor = _evolutionProcessor,
			};
		}
	}

    public override VfxWith<ITouchProcessor> End()
    {
        // Under the custom mouse any shown alert is left in place here.
        if (isShowingAlertPanel && !BattleManagerBase.UseCustomMouse)
        {
            HideAlert();
        }
		if(showDetailPanelOnEnd){
			return new VfxWith<ITouchProcessor>(CreateOpenCardDetailVfx(_firstTouchCard, _firstTouchCard.IsPlayer));
		}
		else if (isEnteringAttackPhase) {
			// 他プレイヤーの演出中

			if(!_battlePlayer.PlayerBattleView.IsTouchable()) {
				// While the player's view is not touchable, no next processor is returned, so the
				// drag ends without attack selection.
				return new VfxWith<ITouchProcessor>(NullVfx.GetInstance());
			}

			attackTargetSelectTouchProcessor = CreateAttackTargetSelectTouchProcessor();

			return new VfxWith<ITouchProcessor>(NullVfx.GetInstance(), attackTargetSelectTouchProcessor);
		}
		
		return new VfxWith<ITouchProcessor>(NullVfx.GetInstance());
	}

    public override bool CheckIsEnd()
    {
        if (this.IsEnd())
        {
            // A tap opens the detail panel: ending within the in-play drag distance sets
            // showDetailPanelOnEnd, while releasing after dragging away without entering attack
            // yields nothing.
            this.showDetailPanelOnEnd = !this._inputMgr.IsOverDragDistanceInPlay();
            return true;
        }
        else
        {
            if (this._firstTouchCard.IsPlayer)
            {
                if (this._inputMgr.IsOverDragDistanceInPlay() || BattleManagerBase.UseCustomMouse)
                {
                    if(BattleManagerBase.UseCustomMouse && _battlePlayer.PlayerBattleView.IsDetailOn()) {
                        _battlePlayer.PlayerBattleView.HideDetailPanel();
                    }
                        

                    if (TouchControl.CanInPlayCardBeDragged(_firstTouchCard, _battlePlayer))
                    {
                        this.isEnteringAttackPhase = true;
                        return true;
                    }
                    else
                    {
                        // The flag makes the alert appear once per drag-out; moving back within
                        // the drag distance clears it and hides the alert, so dragging out again
                        // shows it anew. Under the custom mouse the touch ends right after showing
                        // it.
                        if(!this.isShowingAlertPanel) {
                            this.isShowingAlertPanel = true;
                            var alertType = PanelMgr.GetCannotAttackAlertType(_firstTouchCard);
                            _battlePlayer.PlayerBattleView.ShowAlert(alertType, false);
                            if (BattleManagerBase.UseCustomMouse) return true;
                        }
                    }
                }
                else
                {
                    this.isShowingAlertPanel = false;
                    HideAlert();
                }
            } else if (BattleManagerBase.UseCustomMouse) {
                // An opponent's card ends at once under the custom mouse; otherwise it waits for
                // IsEnd.
                return true; 
            }
            return false;
        }
    }

    public void StopAttackTarget(){
        if(attackTargetSelectTouchProcessor != null) {
            attackTargetSelectTouchProcessor.stopAttack = true;
        }
    }

	private bool IsEnd()
	{
        if (BattleManagerBase.UseCustomMouse) return _inputMgr.IsDown();
        return !this._inputMgr.IsPress();
	}

    private void HideAlert()
    {
        if(GameMgr.GetIns().IsWatchBattle){
            return;
        }

        _battlePlayer.PlayerBattleView.HideAlertDialogue();
    }
}

}
