/*
 * Adds to the side view what only the user's own side needs: card detail panels, the turn end
 * button and dialog, card dragging with its arrow, and the menu dialogs. It also exposes events
 * for card moves, lock-on, the evolve dialogue and the detail panel. EvolutionTouchProcessor uses
 * its evolution flag, turn end button and detail panel when an evolve pick starts and ends.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.UI;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View
{
    /// <summary>
    /// The view of the side the device's user plays: detail panel, turn end button, card dragging
    /// and the dialogs of the battle menu.
    /// </summary>
    public interface IPlayerView : IBattlePlayerView
    {
        /// <summary>
        /// EvolutionTouchProcessor calls this when a pick opened from the detail panel is given up.
        /// </summary>
        void HideDetailPanel();
        void ShowTurnEndDialog(GameObject return_obj = null);
        void UpdateTurnEndPulseEffect();
        void CallOnOpenEvolveDialoguePanel();
        /// <summary>
        /// EvolutionTouchProcessor sets this in Start and clears it in End only when no card goes
        /// on to evolve, so the next step receives it still raised.
        /// </summary>
        bool _isEvolutionSkillSelect { get; set; }
        void DragArrowStart(BattleManagerBase battleMgr, BattleCardBase attackCard, GameObject arrowHead);
        void DragArrowStart(BattleManagerBase battleMgr, GameObject startObject, GameObject arrowHead, bool isTargettingEnemy = true);
        void DragArrow(BattleManagerBase battleMgr, GameObject arrowHead, Vector3 pos);
        bool IsEvolutionStart { get; set; }
        bool IsMenuOpen { get; set; }
        /// <summary>
        /// showEffect defaults to true; EvolutionTouchProcessor also passes true explicitly when an
        /// evolve pick is given up.
        /// </summary>
        void ShowTurnEndButton(bool showEffect = true);
        void MoveCardCancel(BattleCardBase hitCard, Vector3 position, Quaternion rotation, bool IsPress = false);
        bool IsDetailOn();
        BattleCardBase DetailOpenCard { get; }
        void MoveCardStart(BattleCardBase moveCard,bool isEffectAndSoundOn);
        void CancelCardDrag(BattleCardBase cardBeingDragged);
        /// <summary>
        /// OnRetire and the other members declared with event can only be subscribed to from
        /// outside; only the implementing class can raise them.
        /// </summary>
        event System.Action OnRetire;
        /// <summary>
        /// Only the first four arguments are required; without the rest, textureOption is
        /// CardTextureOption.Null and isRobBuff is false.
        /// </summary>
        void ShowDetailPanel(BattleManagerBase battleMgrBase, OperateMgr operateMgr, BattleCardBase card, DetailPanelControl.ShowRequest showRequest, BattleLogItem.CardTextureOption textureOption = BattleLogItem.CardTextureOption.Null, bool isRobBuff = false, string divergenceId = "");
        BattleCardBase GetDetailCard();
        void ResetTouchable();
        /// <summary>
        /// Raised with several handlers, a Func&lt;bool&gt; event yields only the last subscriber's
        /// result.
        /// </summary>
        event System.Func<bool> OnCheckImmediateTurnEnd;
        VfxBase HideTurnEndPulseEffect();
        bool IsMoving();
        void OffNotHideAndNotCreate();
        void ForceShowTurnEndButton();
        void ClearDifferentiatePopUp(List<BattlePlayerViewBase.BattleDialogItem> deselectionItem);
        void ShowPlayerTurnEnd(bool isAuto = false);
        void HideSubDetailPanel();
        event System.Action OnStartMoveCard;
        event System.Action OnCancelMoveCard;
        event System.Action OnOpenEvolveDialoguePanel;
        event System.Action OnLockOn;
        event System.Action OnReleaseLockOn;
        event System.Action OnOpenDetailPanel;
        event System.Action OnMoveOverPlayLine;
        event System.Action OnCancelMoveOverPlayLine;
        bool CanPlayerEndTurnImmediately { get; }
        void ShowKeyPanel(int page);
        void HideKeyPanel();
        DialogBase CreateKeyPanel(BattleCardBase card, UILabel label, CardMaster.CardMasterId cardMasterId);
        bool IsMenuCloseEscape { get; set; }
        DialogBase ShowRetireConfirmPanel();
        DialogBase CreateBattleSetting();
        void MoveCard(BattleCardBase hitCard, Vector3 pos);
        void CardMoveEffectSwitch(bool on);
        void SetDetailScreenPosition(bool right);
        Effect DetailPanelSelectEffectOn( BattleCardBase selectedCard );
        void DetailPanelSelectEffectOff();
        /// <summary>
        /// Results come back through the three ref arguments instead of a return value.
        /// </summary>
        void GetCardSelectedWithButton(Camera camera,  ref UIButton button, ref BattleCardBase card, ref GameObject check);
        void ShowDetailPanelList(BattleManagerBase battleMgrBase, OperateMgr operateMgr, List<BattleCardBase> cards, DetailPanelControl.ShowRequest showRequest);
        void LockOnAttackTarget(BattleCardBase Attacker, BattleCardBase Target);
        bool IsFieldDetailOn();
        GameObject CardMoveEffect { get; set; }
        DialogBase ShowFusionCardPlayDialog(EventDelegate onClickOk, System.Action onClose);
        void HideModeEffect(bool on);
        void DetailReverseOver();
        void AddPopUpPanel(NonDialogPopup popup, BattlePlayerViewBase.BattleDialogItem item);
        void MoveOverPlayLine(bool isOver);
        DialogBase CreatePerformenceSetting();
    }
}
