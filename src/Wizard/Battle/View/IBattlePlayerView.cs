/*
 * Declares what battle logic needs from one side's view. That covers recovery of hand, field and
 * UI as effects, the play queue, alerts, and the select, choice and fusion UI that skills use to
 * pick cards. A selection is opened with StartShowSelect or StartShowChoice and closed with
 * StopShowSelect or the effect from CreateStopShowSelectVfx. IPlayerView extends this for the side
 * the device's user controls.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle.UI;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View
{
    /// <summary>
    /// The view of one side of the battle: hand, field, play queue, status panel and the selection UI.
    /// </summary>
    public interface IBattlePlayerView
    {
        VfxBase Recovery(bool doseFirst);
        VfxBase RecoveryTurnStart();
        ITurnEndButtonUI TurnEndButtonUI { get; }
        GameObject EpIcon { get; }
        bool IsSelecting { get; }
        IList<BattleCardBase> GetSelectCardList();
        void ForceStopShowSelect();
        void AllClear(bool popUpClose = false, bool isRemoveSideLog = true);
        HandViewBase HandView { get; }
        HandControl HandControl { get; }
        /// <summary>
        /// EvolutionTouchProcessor.Update ignores every touch while this is false, yet it still
        /// ends on a turn change, so a locked view never holds an evolve pick past the end of the
        /// turn.
        /// </summary>
        bool IsTouchable();
        void LockOnEffectOff();
        void ShowCommonPanel();
        void DragArrowStop(BattleManagerBase battleMgr);
        VfxBase HandUnfocus();
        VfxBase HandFocus();
        BattleCardBase SelectSkillActCard { get; }
        /// <summary>
        /// Both arguments are passed by ref, so an implementation can replace the caller's hit card
        /// and manager.
        /// </summary>
        bool ShowAlertMessageTouchCard(ref BattleCardBase hitCard, ref BattleManagerBase battleMgr);
        GameObject TurnEndBtn { get; }
        void DisableSettingFlag();
        void HideAlertDialogue();
        void HideAlertDialogue(PanelMgr.BattleAlertType alertType);
        bool IsShowingAlert();
        void ClearPlayQueue();
        /// <summary>
        /// animFlag is false and text is null unless given.
        /// </summary>
        void ShowAlert(PanelMgr.BattleAlertType AlertType, bool animFlag = false, string text = null);
        VfxBase RearrangeHand();
        /// <summary>
        /// Only isTransformskill has a default (false); the other flags must be passed.
        /// </summary>
        void StopShowSelect(BattleCardBase actCard, bool isAct, bool isTurnEnd, bool isTransformskill = false);
        void RegisterPlayCard(BattleCardBase actCard);
        UIButton GetChoiceButtonFromIndex(int index);
        GameObject GetCheckFromIndex(int index);
        void SetTouchable(bool enable);
        BattleCardBase m_CurrentTarget { get; }
        void HideTurnEndButton();
        void SetCancelSkillChoiceTransformCards(BattleCardBase choiceRealCard, BattleCardBase chosenVirtualCard);
        void ReleaseLockOnTarget();
        PlayQueueViewBase PlayQueueView { get; }
        AttackSelectControl AttackSelectControl { get; }
        void ShowChoiceAlert(BattleCardBase card, bool isEvolve, int count, int max);
        void StopChoiceSelectUI();
        void HideCommonPanel();
        void ClearSelectCardList();
        InPlayViewBase InPlayView { get; }
        Vector3 GetPPLabelPosition();
        UnityEngine.GameObject StatusParentPanel { get; }
        VfxBase CreateBeforeFusionVfx(BattleCardBase fusionCard, List<BattleCardBase> ingredientCards);
        VfxBase ReturnActCardAfterFusion(IBattleCardView fusionCardView);
        SideLogControl GetSideLogControl(bool isSkillTargetSelect);
        VfxBase SetIsNowTurnEnd(bool flg);
        GameObject AnchorL { get; }
        GameObject CommonPanel { get; }
        GameObject EpPanel { get; }
        UIGrid HandDeck { get; }
        UIGrid SetDeck { get; }
        GameObject CemeteryParent { get; }
        GameObject BanishParent { get; }
        VfxBase RecoveryInPlayCards();
        bool IsNowTurnEnd { get; }
        VfxBase RecoveryInHandCards();
        VfxBase RecoveryBattleUI();
        VfxBase CreateStopAttackFloatVfx(IBattleCardView battleCardView);
        /// <summary>
        /// OnCancelSkillTargetSelect and OnSelect are settable properties, not events, so assigning
        /// one replaces any earlier handler rather than adding to it.
        /// </summary>
        System.Action OnCancelSkillTargetSelect { get; set; }
        /// <summary>
        /// Unlike StopShowSelect, every argument but actCard has a default here: isAct true,
        /// isTurnEnd false, stopChoiceSelectUiImmediately true and isTransformskill false.
        /// </summary>
        VfxBase CreateStopShowSelectVfx(BattleCardBase actCard, bool isAct = true, bool isTurnEnd = false, bool stopChoiceSelectUiImmediately = true, bool isTransformskill = false );
        void ClearSelectSkillActCard();
        /// <summary>
        /// isEvol has no default, so every caller must state whether the selection comes from an
        /// evolve skill.
        /// </summary>
        VfxBase StartShowSelect(BattleCardBase actCard, SkillBase skill, IEnumerable<BattleCardBase> selectableCards, bool isEvol);
        void CancelPlayCard(BattleCardBase actCard, bool isPlay = false);
        VfxBase StartShowChoice(BattleCardBase actCard, SkillBase choiceSkill, List<BattleCardBase> choiceCards, bool isEvol, BattleCardBase accelerateCard);
        /// <summary>
        /// The fusion UI reports the decision through the EventDelegate given here, not through a
        /// return value.
        /// </summary>
        void StartShowFusionUI(BattleCardBase actCard, SkillBase skill, IEnumerable<BattleCardBase> selectableCards, EventDelegate onClickDecision);
        VfxBase RemoveFusionSelectedCardFromHand(List<BattleCardBase> selectedCards);
        void StopFusionUI();
        void Setup( GameObject statusPanel, GameObject uiContainer, GameObject btlContainer, GameObject battle3DContainer );
        VfxBase RecoveryMulligan();
        VfxBase PrepareCardsForAttackSequenceVfx(IBattleCardView attackInitiator, IBattleCardView attackTarget);
        System.Action OnSelect { get; set; }
        void SelectedFusionIngredientCard(int index, bool isActive);
        void UpdateFusionUi( bool isTouchableDecisionButton );
        /// <summary>
        /// Takes a list, so the collider of several cards is switched in one call.
        /// </summary>
        void SetNotCancelCollider(List<BattleCardBase> cards, bool isEnable);
        void ShowChoiceSelectUI(BattleCardBase actCard, IList<BattleCardBase> choiceCards, SkillBase skill, bool isEvolve);
        VfxBase HideCardAttackEffects(IList<BattleCardBase> _targetCards);
    }
}
