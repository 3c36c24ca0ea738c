/*
 * Supplies do-nothing implementations of the battle player view interfaces, so battle code can
 * hold a view object that shows and records nothing. Queries answer with false, null,
 * Vector3.zero, an empty list or the object from NullVfx.GetInstance(), and commands return at
 * once. NullBattlePlayerView covers IBattlePlayerView and builds its sub-views once, in its
 * constructor. NullPlayerView inherits all of that and adds the IPlayerView members, including
 * events whose accessors drop every handler.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard.Battle;
using Wizard.Battle.UI;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View
{
    /// <summary>
    /// Implements IBattlePlayerView with no visible effect. The only state it has is the sub-views
    /// created at construction and the two settable callback properties.
    /// </summary>
    public class NullBattlePlayerView : IBattlePlayerView
    {
        /// <summary>
        /// Get-only auto properties can be assigned only here, so these sub-views are fixed for the
        /// object's lifetime and each instance gets its own set. AttackSelectControl is built as
        /// the plain type, while the other four use their Null variants. NullPlayQueueView is given
        /// a null argument.
        /// </summary>
        public NullBattlePlayerView()
        {
            HandView = new NullHandView();
            InPlayView = new NullInPlayView();
            PlayQueueView = new NullPlayQueueView(null);
            AttackSelectControl = new AttackSelectControl();
            TurnEndButtonUI = new NullTurnEndButtonUi();
        }
        /// <summary>
        /// Each VfxBase-returning member hands back NullVfx.GetInstance() rather than null. Callers
        /// that chain or wait on the returned effect therefore still receive an object.
        /// </summary>
        public VfxBase Recovery(bool doseFirst) { return NullVfx.GetInstance(); }
        public VfxBase RecoveryTurnStart() { return NullVfx.GetInstance(); }
        public ITurnEndButtonUI TurnEndButtonUI { get; }
        /// <summary>
        /// Never assigned, so it reads as null. IsSelecting below likewise stays false, and the
        /// other get-only GameObject, UIGrid and card properties without initialisers stay null.
        /// </summary>
        public GameObject EpIcon { get; }
        public bool IsSelecting { get; }
        /// <summary>
        /// Builds a new empty list on each call. A caller that adds to it changes nothing held by
        /// this view.
        /// </summary>
        public IList<BattleCardBase> GetSelectCardList() { return new List<BattleCardBase>(); }
        public void ForceStopShowSelect() {}
        public void AllClear(bool popUpClose = false, bool isRemoveSideLog = true) { }
        public HandViewBase HandView {get;}
        /// <summary>
        /// Recomputed on every read by asking the hand view made in the constructor. The result is
        /// whatever that NullHandView returns.
        /// </summary>
        public HandControl HandControl => HandView.GetHandControl();
        /// <summary>
        /// Always false, and SetTouchable below does not change it. Code that gates input on this
        /// view never treats it as touchable.
        /// </summary>
        public bool IsTouchable() { return false; }
        public void LockOnEffectOff() {}
        public void ShowCommonPanel() {}
        public void DragArrowStop(BattleManagerBase battleMgr) {}
        public VfxBase HandUnfocus() { return NullVfx.GetInstance(); }
        public VfxBase HandFocus() { return NullVfx.GetInstance(); }
        public BattleCardBase SelectSkillActCard { get; }
        /// <summary>
        /// Returns false and leaves both ref arguments as the caller passed them.
        /// </summary>
        public bool ShowAlertMessageTouchCard(ref BattleCardBase hitCard, ref BattleManagerBase battleMgr) { return false; }
        /// <summary>
        /// Expression-bodied, so it yields null on every read.
        /// </summary>
        public GameObject TurnEndBtn => null;
        public void DisableSettingFlag() { }
        public void HideAlertDialogue() { }
        public void HideAlertDialogue(PanelMgr.BattleAlertType alertType) {}
        public bool IsShowingAlert() { return false; }
        public void ClearPlayQueue() { }
        public void ShowAlert(PanelMgr.BattleAlertType AlertType, bool isClass, string text = null) { }
        public VfxBase RearrangeHand() { return NullVfx.GetInstance(); }
        public void StopShowSelect(BattleCardBase actCard, bool isAct, bool isTurnEnd, bool isTransformskill = false) { }
        public void RegisterPlayCard(BattleCardBase actCard) { }
        /// <summary>
        /// Both index lookups return null for any index, including negative or out-of-range ones,
        /// because no check is made.
        /// </summary>
        public UIButton GetChoiceButtonFromIndex(int index)  { return null; }
        public GameObject GetCheckFromIndex(int index) { return null; }
        public void SetTouchable(bool enable) { }
        public BattleCardBase m_CurrentTarget { get; }
        public void HideTurnEndButton() { }
        public void SetCancelSkillChoiceTransformCards(BattleCardBase choiceRealCard, BattleCardBase chosenVirtualCard){ }
        public void ReleaseLockOnTarget()  { }
        public PlayQueueViewBase PlayQueueView { get; }
        public AttackSelectControl AttackSelectControl { get; }
        public void ShowChoiceAlert(BattleCardBase card, bool isEvolve, int count, int max) { }
        public void StopChoiceSelectUI() { }
        public void HideCommonPanel() { }
        public void ClearSelectCardList() {}
        public InPlayViewBase InPlayView { get; }
        /// <summary>
        /// Returns the world origin rather than a label position.
        /// </summary>
        public Vector3 GetPPLabelPosition() { return Vector3.zero; }
        public UnityEngine.GameObject StatusParentPanel { get; }
        public VfxBase CreateBeforeFusionVfx(BattleCardBase fusionCard, List<BattleCardBase> ingredientCards) { return NullVfx.GetInstance(); }
        public VfxBase ReturnActCardAfterFusion(IBattleCardView fusionCardView) { return NullVfx.GetInstance(); }
        /// <summary>
        /// Returns null whatever the flag is.
        /// </summary>
        public SideLogControl GetSideLogControl(bool isSkillTargetSelect) { return null; }
        public VfxBase SetIsNowTurnEnd(bool flg) { return NullVfx.GetInstance(); }
        public GameObject AnchorL { get; }
        public GameObject CommonPanel { get; }
        public GameObject EpPanel { get; }
        public UIGrid HandDeck { get; }
        public UIGrid SetDeck { get; }
        public GameObject CemeteryParent { get; }
        public GameObject BanishParent { get; }
        public VfxBase RecoveryInPlayCards() { return NullVfx.GetInstance(); }
        public bool IsNowTurnEnd { get; }
        public VfxBase RecoveryInHandCards() { return NullVfx.GetInstance(); }
        public VfxBase RecoveryBattleUI() { return NullVfx.GetInstance(); }
        public VfxBase CreateStopAttackFloatVfx(IBattleCardView battleCardView) { return NullVfx.GetInstance(); }
        /// <summary>
        /// A real auto property, so an assigned delegate is kept and can be read back. Nothing in
        /// this class ever invokes it, and the same holds for OnSelect.
        /// </summary>
        public System.Action OnCancelSkillTargetSelect { get; set; }
        public VfxBase CreateStopShowSelectVfx(BattleCardBase actCard, bool isAct, bool isTurnEnd, bool stopChoiceSelectUiImmediately = true, bool isTransformskill = false ) { return NullVfx.GetInstance(); }
        public void ClearSelectSkillActCard() { }
        public VfxBase StartShowSelect(BattleCardBase actCard, SkillBase skill, IEnumerable<BattleCardBase> selectableCards, bool isEvol) { return NullVfx.GetInstance(); }
        public void CancelPlayCard(BattleCardBase actCard, bool isPlay = false) { }
        public VfxBase StartShowChoice(BattleCardBase actCard, SkillBase choiceSkill, List<BattleCardBase> choiceCards, bool isEvol, BattleCardBase accelerateCard) { return NullVfx.GetInstance(); }
        public void StartShowFusionUI(BattleCardBase actCard, SkillBase skill, IEnumerable<BattleCardBase> selectableCards, EventDelegate onClickDecision) { }
        public VfxBase RemoveFusionSelectedCardFromHand(List<BattleCardBase> selectedCards) { return NullVfx.GetInstance(); }
        public void StopFusionUI() { }
        /// <summary>
        /// Ignores all four containers and does not rebuild the sub-views, which stay as the
        /// constructor made them.
        /// </summary>
        public void Setup( GameObject statusPanel, GameObject uiContainer, GameObject btlContainer, GameObject battle3DContainer ){ }
        public VfxBase RecoveryMulligan() { return NullVfx.GetInstance(); }
        public VfxBase PrepareCardsForAttackSequenceVfx(IBattleCardView attackInitiator, IBattleCardView attackTarget) { return NullVfx.GetInstance(); }
        public System.Action OnSelect { get; set; }
        public void SelectedFusionIngredientCard(int index, bool isActive) { }
        public void UpdateFusionUi( bool isTouchableDecisionButton ) { }
        public void SetNotCancelCollider(List<BattleCardBase> cards, bool isEnable) { }
        public void ShowChoiceSelectUI(BattleCardBase actCard, IList<BattleCardBase> choiceCards, SkillBase skill, bool isEvolve) { }
        /// <summary>
        /// Like the other effect members, it ignores the card list, which may be null or empty, and
        /// returns the NullVfx object.
        /// </summary>
        public VfxBase HideCardAttackEffects(IList<BattleCardBase> _targetCards)
        {
            return NullVfx.GetInstance();
        }
    }

    /// <summary>
    /// Adds the IPlayerView members on top of everything inherited from NullBattlePlayerView, so
    /// one object can stand in wherever either interface is expected.
    /// </summary>
    public class NullPlayerView : NullBattlePlayerView, IPlayerView
    {
        public void HideDetailPanel() { }
        public void ShowTurnEndDialog(GameObject return_obj = null) { }
        public void UpdateTurnEndPulseEffect(){ }
        public void CallOnOpenEvolveDialoguePanel(){ }
        /// <summary>
        /// The settable flags here and below store and return whatever is assigned. No member of
        /// this class reads them to change its behaviour.
        /// </summary>
        public bool _isEvolutionSkillSelect { get; set; }
        public void DragArrowStart(BattleManagerBase battleMgr, BattleCardBase attackCard, GameObject arrowHead) { }
        public void DragArrowStart(BattleManagerBase battleMgr, GameObject startObject, GameObject arrowHead, bool isTargettingEnemy = true) { }
        public void DragArrow(BattleManagerBase battleMgr, GameObject arrowHead, Vector3 pos) { }
        public bool IsEvolutionStart { get; set; }
        public bool IsMenuOpen { get; set; }
        public void ShowTurnEndButton(bool showEffect = true) { }
        public void MoveCardCancel(BattleCardBase hitCard, Vector3 position, Quaternion rotation, bool IsPress) { }
        /// <summary>
        /// Returns false, and GetDetailCard and DetailOpenCard yield null, so no detail panel is
        /// ever reported as open.
        /// </summary>
        public bool IsDetailOn() { return false; }
        public BattleCardBase DetailOpenCard { get; }
        public void MoveCardStart(BattleCardBase moveCard,bool isEffectAndSoundOn) { }
        public void CancelCardDrag(BattleCardBase cardBeingDragged) { }
        /// <summary>
        /// Both accessors are empty, so subscribing keeps no reference to the handler and
        /// unsubscribing is a no-op. The event is never raised. The other events in this class
        /// follow the same pattern.
        /// </summary>
        public event System.Action OnRetire
        {
            add {}
            remove {}
        }

        public void ShowDetailPanel(BattleManagerBase battleMgrBase, OperateMgr operateMgr, BattleCardBase card, DetailPanelControl.ShowRequest showRequest, BattleLogItem.CardTextureOption textureOption = BattleLogItem.CardTextureOption.Null, bool isRobBuff = false, string divergenceId = "") { }

        public BattleCardBase GetDetailCard() { return null; }
        public void ResetTouchable() { }

        /// <summary>
        /// Because no handler is ever stored, nothing is consulted when an immediate turn end is
        /// checked through this view.
        /// </summary>
        public event System.Func<bool> OnCheckImmediateTurnEnd
        {
            add {}
            remove {}
        }

        public VfxBase HideTurnEndPulseEffect()
        {
            return NullVfx.GetInstance();
        }

        public bool IsMoving() { return false; }
        public void OffNotHideAndNotCreate() { }
        public void ForceShowTurnEndButton() { }
        public void ClearDifferentiatePopUp(List<BattlePlayerViewBase.BattleDialogItem> deselectionItem) { }
        public void ShowPlayerTurnEnd(bool isAuto = false){ }
        public void HideSubDetailPanel() { }
        public event System.Action OnStartMoveCard{
            add {}
            remove {}
        }

        public event System.Action OnCancelMoveCard
        {
            add {}
            remove {}
        }

        public event System.Action OnOpenEvolveDialoguePanel
        {
            add {}
            remove {}
        }

        public event System.Action OnLockOn
        {
            add {}
            remove {}
        }

        public event System.Action OnReleaseLockOn
        {
            add {}
            remove {}
        }

        public event System.Action OnOpenDetailPanel
        {
            add { }
            remove { }
        }

        public event System.Action OnMoveOverPlayLine
        {
            add {}
            remove {}
        }

        public event System.Action OnCancelMoveOverPlayLine
        {
            add {}
            remove {}
        }

        /// <summary>
        /// Never assigned, so it reads as false.
        /// </summary>
        public bool CanPlayerEndTurnImmediately { get; }
        public void ShowKeyPanel(int page) { }
        public void HideKeyPanel() { }
        /// <summary>
        /// The dialog factories here and below return null instead of a DialogBase.
        /// </summary>
        public DialogBase CreateKeyPanel(BattleCardBase card, UILabel label, CardMaster.CardMasterId cardMasterId) { return null; }
        public bool IsMenuCloseEscape { get; set; }
        public DialogBase ShowRetireConfirmPanel() { return null; }
        public DialogBase CreateBattleSetting() { return null; }
        public void MoveCard(BattleCardBase hitCard, Vector3 pos) { }
        public void CardMoveEffectSwitch(bool on) { }
        public void SetDetailScreenPosition(bool right) { }
        /// <summary>
        /// Returns null, so no selection effect is created for the card.
        /// </summary>
        public Effect DetailPanelSelectEffectOn( BattleCardBase selectedCard ) { return null; }
        public void DetailPanelSelectEffectOff() { }
        /// <summary>
        /// Leaves the button, card and check ref arguments untouched, whatever the camera.
        /// </summary>
        public void GetCardSelectedWithButton(Camera camera,  ref UIButton button, ref BattleCardBase card, ref GameObject check) { }
        public void ShowDetailPanelList(BattleManagerBase battleMgrBase, OperateMgr operateMgr, List<BattleCardBase> cards, DetailPanelControl.ShowRequest showRequest) { }
        public void LockOnAttackTarget(BattleCardBase Attacker, BattleCardBase Target) { }

        public bool IsFieldDetailOn()
        {
            return false;
        }

        /// <summary>
        /// Stores and returns whatever GameObject is assigned. CardMoveEffectSwitch does not use
        /// it.
        /// </summary>
        public GameObject CardMoveEffect { get; set; }
        public DialogBase ShowFusionCardPlayDialog(EventDelegate onClickOk, System.Action onClose) { return null; }
        public void HideModeEffect(bool on) { }
        public void DetailReverseOver() { }
        public void AddPopUpPanel(NonDialogPopup popup, BattlePlayerViewBase.BattleDialogItem item) { }
        public void MoveOverPlayLine(bool isOver) { }
        public DialogBase CreatePerformenceSetting() { return null; }
    }
}
