/*
 * Builds and drives one battle side's view: it finds and keeps the status panel, hand, play-queue,
 * in-play, graveyard and banish objects, and runs the UI for target selection, choice selection
 * and fusion by composing VfxBase players that the battle manager's VfxMgr plays. Setup must run
 * before most members are used, because it assigns the panels and creates HandView, PlayQueueView
 * and InPlayView through the abstract factories and object names that subclasses supply. The start
 * methods fill the shared SelectCardList, the _choiceButtons/_choiceCheck pools, IsSelecting and
 * the OnCancelSkillTargetSelect handlers. The stop methods, AllClear and CancelPlayCard hide the
 * pooled objects, invoke those handlers once and then clear them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.Battle;
using Wizard.Battle.View;
using Wizard.Battle.Touch;
using Wizard.Battle.Presenter;
using Wizard.Battle.View.Vfx;
using Wizard.Battle.Event;
using Wizard.General;
using Cute;

namespace Wizard.Battle.View
{
    /// <summary>
    /// プレイヤービュー基底クラス
    /// </summary>
    public abstract class BattlePlayerViewBase : IBattlePlayerView
    {
        #region フィールド・プロパティ
        /// <summary>
        /// Starts false in the constructor. SetIsNowTurnEnd changes it only when its returned vfx
        /// plays, not when that method is called.
        /// </summary>
        public bool IsNowTurnEnd { get; protected set; }

        /// <summary>
        /// プレイヤー
        /// </summary>
        protected readonly BattlePlayerBase _battlePlayer;

        /// <summary>
        /// Looked up through BattleManagerBase.GetIns() on every access, so the view keeps no
        /// reference of its own to the manager.
        /// </summary>
        protected BattleManagerBase BattleMgr { get { return BattleManagerBase.GetIns(); } }

        public GameObject StatusParentPanel { get; private set; }

        /// <summary>
        /// Yields Vector3.zero while StatusParentPanel is still unset, that is, before Setup.
        /// Otherwise it reads the label position from the panel's PlayerStatusPanelControl on each
        /// call.
        /// </summary>
        public Vector3 GetPPLabelPosition() {

            if (StatusParentPanel != null)
            {
                return StatusParentPanel.GetComponent<PlayerStatusPanelControl>().PPLabelPosition;
            }
            return Vector3.zero;
        }

        public GameObject AnchorL { get; private set; }
        public GameObject CommonPanel { get; protected set; }

        public GameObject EpPanel { get; private set; }
        public GameObject EpIcon { get; private set; }

        public UIGrid HandDeck { get; private set; }
        public UIGrid SetDeck { get; private set; }
        public HandViewBase HandView { get; protected set; }
        /// <summary>
        /// Read through HandView on each access, so it needs Setup to have created HandView first.
        /// </summary>
        public HandControl HandControl { get { return HandView.GetHandControl(); } }
        public PlayQueueViewBase PlayQueueView { get; protected set; }
        public InPlayViewBase InPlayView { get; protected set; }
        public AttackSelectControl AttackSelectControl { get; private set; }

        public GameObject CemeteryParent { get; private set; }
        public GameObject BanishParent { get; private set; }

        /// <summary>
        /// These four names are the child objects that Setup finds with Transform.Find: the hand
        /// and in-play grids under btlContainer, and the cemetery and banish parents under
        /// uiContainer. Each name must match a child that exists there.
        /// </summary>
        protected abstract string HandDeckObjectName { get; }
        protected abstract string InPlayCardObjectName { get; }
        protected abstract string CemeteryObjectName { get; }
        protected abstract string BanishObjectName { get; }

        protected PanelMgr PanelMgr { get { return this.BattleMgr.PanelMgr; } }

        /// <summary>
        /// 選択対象選択中か
        /// </summary>
        public bool IsSelecting { get; protected set; }

        /// <summary>
        /// 選択対象選択キャンセル時処理
        /// </summary>
        public Action OnCancelSkillTargetSelect { get; set; }

        /// <summary>
        /// 選択開始時の処理
        /// </summary>
        public Action OnSelect { get; set; }

        public GameObject TurnEndBtn { get; private set; }
        /// <summary>
        /// Fetched from TurnEndBtn with GetComponent on every access. TurnEndBtn is taken from the
        /// shared SBattleLoad button in Setup, so this is valid only after Setup.
        /// </summary>
        public ITurnEndButtonUI TurnEndButtonUI
        {
            get { return TurnEndBtn.GetComponent<TurnEndButtonUI>(); }
        }

        /// <summary>
        /// 選択されたスキルの発動元カード
        /// </summary>
        private BattleCardBase _selectSkillActCard;
        /// <summary>
        /// Only StartShowSelect sets the backing field, and only while watching a battle.
        /// ClearSelectSkillActCard resets it to null.
        /// </summary>
        public BattleCardBase SelectSkillActCard { get { return _selectSkillActCard; } }

        //選択対象となるカードリスト
        protected IList<BattleCardBase> SelectCardList = new List<BattleCardBase>();

        // 現在選択しているターゲット
        public BattleCardBase m_CurrentTarget { get; protected set; }

        /// <summary>
        /// 3D描画コンテナ
        /// </summary>
        protected GameObject m_battle3DContainer;

        /// <summary>
        /// CreateChoiceCheck instantiates this prefab, gives each instance CHECK_SCALE, and pulls
        /// it CHECK_TRANSLATE units toward the cut-in camera. ShowChoiceSelectUI transforms
        /// CHOICE_BUTTON_POSITION into the cut-in holder's space and uses it as the vertical offset
        /// of each choice button.
        /// </summary>
        protected const string CHECK_PREFAB = "UI/Battle/ChoiceCheck";
        protected readonly Vector3 CHECK_SCALE = new Vector3(28, 28, 28);
        protected const float CHECK_TRANSLATE = 10f;
        protected readonly Vector3 CHOICE_BUTTON_POSITION = new Vector3(0, -280, 0);

        /// <summary>
        /// Loaded and instantiated once, on the first StartShowFusionUI outside watch mode. The
        /// button is then kept in _decisionButton and reused.
        /// </summary>
        private const string FUSION_DECISION_BUTTON_PATH = "UI/Battle/FusionDecisionButton";
        /// <summary>
        /// Effect and sound names that ReturnActCardAfterFusion passes to LoadAndPlayEffectVfx at
        /// the fusion card's transform.
        /// </summary>
        protected const string FUSION_EFFECT_PATH = "cmn_card_fusion_2";
        protected const string FUSION_SE_PATH = "se_cmn_card_fusion_2";

        /// <summary>
        /// Stays null until StartShowFusionUI first runs outside watch mode. UpdateFusionUi and
        /// StopFusionUI check for null and do nothing while it is unset.
        /// </summary>
        private UIButton _decisionButton;

        /// <summary>
        /// Pools that only grow: the shown code adds entries and never destroys them. Entry i
        /// belongs to choice card i of the current selection, and entries beyond the current card
        /// count stay inactive.
        /// </summary>
        protected List<GameObject> _choiceButtons;
        protected List<GameObject> _choiceCheck;

        /// <summary>
        /// A half turn about Y, used to flip cards face-down. SetCancelSkillChoiceTransformCards
        /// rotates to its negation to turn the other way.
        /// </summary>
        protected readonly Vector3 CARD_REVERSE_Y = new Vector3(0, 180, 0);

        protected const float CHOICE_CANCEL_REARRANGE_TIME = 0.3f;
        protected const float CHOICE_CANCEL_CARD_MOVE_TIME = 0.1f;
        /// <summary>
        /// The duration passed to HandView.UnhideCardFromView when CancelPlayCard or
        /// ForceRemoveQueue brings a queued card back into the hand.
        /// </summary>
        protected const float CHOICE_CANCEL_CARD_TURN_TIME = 0.2f;

        /// <summary>
        /// Cancel timeline of a choice: ROTATE_1 (0.1 s) is the flip of the choice cards and the
        /// first wait, ROTATE_2 (0.2 s) is the act card turning face-up and the second wait, and
        /// REARRANGE (0.3 s) is the move of the choice cards back toward the hand.
        /// </summary>
        protected const float CHOICE_SKILL_CANCEL_ROTATE_1_TIME = 0.1f;
        protected const float CHOICE_SKILL_CANCEL_ROTATE_2_TIME = 0.2f;
        protected const float CHOICE_SKILL_CANCEL_REARRANGE_TIME = 0.3f;

        protected readonly Vector3 FUSION_MOVE_POSITION = new Vector3(0, 5, -330);

        /// <summary>
        /// ReturnActCardAfterFusion waits 0.3 s after the fusion effect. It then starts a 0.4 s
        /// hand-return tween and waits 0.5 s, so its sequence ends after the card has arrived.
        /// </summary>
        protected const float FUSION_EFFECT_WAIT_TIME = 0.3f;
        protected const float FUSION_MOVE_WAIT_TIME = 0.5f;
        protected const float FUSION_SPREAD_WAIT_TIME = 0.3f;
        protected const float FUSION_CARD_HAND_BACK_TIME = 0.4f;

        public GameObject JobIcon { get; private set; }

        /// <summary>
        /// Tags each popup kept in PopUpPanelList with the kind of action that opened it.
        /// </summary>
        public enum BattleDialogItem
        {
            Menu,
            TurnEnd,
            Evol,
            Skill,
            Retire,
            FusionCardPlay,
        }

        /// <summary>
        /// Holds either a DialogBase or a NonDialogPopup. Each constructor sets exactly one of them
        /// and leaves the other null.
        /// </summary>
        public class BattleDialog
        {
            public DialogBase Dialog;
            public NonDialogPopup Popup;

            public BattleDialogItem Item;

            public BattleDialog(DialogBase dialog, BattleDialogItem item)
            {
                Dialog = dialog;
                Item = item;
            }

            public BattleDialog(NonDialogPopup popup, BattleDialogItem item)
            {
                Popup = popup;
                Item = item;
            }

            /// <summary>
            /// Dialog takes precedence over Popup. If both are null the call does nothing.
            /// </summary>
            public void Close()
            {
                if (Dialog != null)
                {
                    Dialog.CloseWithoutSelect();
                }
                else if (Popup != null)
                {
                    Popup.Close();
                }
            }
        }

        /// <summary>
        /// AllClear closes every entry when asked to, but does not remove the entries from the
        /// list.
        /// </summary>
        protected IList<BattleDialog> PopUpPanelList = new List<BattleDialog>();
        #endregion

        #region コンストラクタ
        /// <summary>
        /// CreateAttackSelectControl is virtual and is called here from the base constructor. An
        /// override therefore runs before the derived constructor body, and must not depend on
        /// state that body sets.
        /// </summary>
        protected BattlePlayerViewBase(BattlePlayerBase battlePlayer)
        {
            IsNowTurnEnd = false;
            _battlePlayer = battlePlayer;
            _choiceButtons = new List<GameObject>();
            _choiceCheck = new List<GameObject>();
            AttackSelectControl = CreateAttackSelectControl();
        }
        #endregion

        #region オーバーライド・実装メソッド
        /// <summary>
        /// Returns a vfx that switches the hand in or out of selecting mode.
        /// CreateStopShowSelectVfx uses it with false to end a selection.
        /// </summary>
        public abstract Vfx.VfxBase UpdateHandsSelectState(bool isSelecting);

        public abstract void SetTouchable(bool enable);

        public abstract void RegisterPlayCard(BattleCardBase actCard);

        /// <summary>
        /// The order of steps matters. StatusParentPanel is assigned first because AnchorL,
        /// CommonPanel and EpPanel are all found beneath it, and the grids are found before
        /// HandView and InPlayView are created from their GameObjects.
        /// </summary>
        public virtual void Setup(GameObject statusPanel, GameObject uiContainer, GameObject btlContainer, GameObject battle3DContainer)
        {
            this.m_battle3DContainer = battle3DContainer;
            this.StatusParentPanel = statusPanel;

            // The panel's SetUp receives the manager before the panel is reparented under
            // uiContainer.
            this.StatusParentPanel.GetComponent<IStatusPanelControl>().SetUp(this.BattleMgr);
            this.StatusParentPanel.transform.parent = uiContainer.transform;
            this.AnchorL = this.StatusParentPanel.transform.Find("AnchorL").gameObject;
            this.TurnEndBtn = this.BattleMgr.SBattleLoad.m_TurnEndBtnUI.gameObject;
            this.CommonPanel = this.AnchorL.transform.Find("StatusPanel").gameObject;
            // FirstOrDefault yields null if no atlas is named "Battle". The same lookup is
            // repeated further down for the grave and deck icons.
            CommonPanel.GetComponent<UISprite>().atlas =
                UIManager.GetInstance().GetAtlasList().FirstOrDefault(s => s.name == "Battle");
            // CommonPanel starts hidden. HideCommonPanel hides it again during recovery, and
            // ShowCommonPanel is left for subclasses.
            CommonPanel.SetActive(false);

            // EpPanel is found under AnchorB and then moved into the 3D container, so after Setup
            // it is no longer a descendant of StatusParentPanel.
            this.EpPanel = this.StatusParentPanel.transform.Find("AnchorB").Find("EpPanel").gameObject;
            this.EpPanel.transform.parent = battle3DContainer.transform;
            this.EpIcon = this.EpPanel.transform.Find("EpIcon").gameObject;

            // The in-play grid is looked up under btlContainer, while the cemetery and banish
            // parents below are looked up under uiContainer. PlayQueueView is created without any
            // scene object.
            this.HandDeck = btlContainer.transform.Find(this.HandDeckObjectName).GetComponent<UIGrid>();
            this.SetDeck = btlContainer.transform.Find(InPlayCardObjectName).GetComponent<UIGrid>();
            this.HandView = CreateHandView(HandDeck.gameObject);
            this.PlayQueueView = CreatePlayQueueView();
            this.InPlayView = CreateInPlayView(SetDeck.gameObject);

            this.CemeteryParent = uiContainer.transform.Find(this.CemeteryObjectName).gameObject;
            this.BanishParent = uiContainer.transform.Find(this.BanishObjectName).gameObject;

            var commonObject = CommonPanel.transform;
            var atlas =
                UIManager.GetInstance().GetAtlasList().FirstOrDefault(s => s.name == "Battle");
            commonObject.Find("GraveIcon").gameObject.GetComponent<UISprite>().atlas = atlas;
            commonObject.Find("DeckIcon").gameObject.GetComponent<UISprite>().atlas = atlas;
        }

        /// <summary>
        /// Works on the queue and hand of the view that owns actCard, which need not be this view.
        /// The card is pulled back only while it is still in that queue and isPlay is false.
        /// Whatever that branch does, any cancel handlers are then invoked.
        /// </summary>
        public virtual void CancelPlayCard(BattleCardBase actCard, bool isPlay = false)
        {
            var actCardOwner = actCard.SelfBattlePlayer.BattleView;
            if (actCard != null && actCardOwner.PlayQueueView.IsCardInQueue(actCard.BattleCardView) && isPlay == false)
            {
                var cardView = actCard.BattleCardView;
                // The coroutine that waits for the card to enter the queue is stopped first, so
                // that it cannot act on the card after the card has been taken out of the queue.
                if (cardView._waitUntilCardIsInQueueCoroutine != null)
                {
                    BattleCoroutine.GetInstance().StopCoroutine(cardView._waitUntilCardIsInQueueCoroutine);
                }
                actCardOwner.PlayQueueView.RemoveCardFromView(cardView);
                if (actCard.IsInHand)
                {
                    // The object is disabled, reparented under the owner's HandDeck, put on the
                    // card layer and re-enabled. ForceRemoveQueue and ReturnActCardAfterFusion use
                    // the same sequence.
                    var go = cardView.GameObject;
                    go.SetActive(false);
                    go.transform.SetParent(actCardOwner.HandDeck.transform);
                    MotionUtils.SetLayerAll(go, FakeDrag.CARD_LAYER);
                    go.SetActive(true);
                    actCardOwner.HandView.UnhideCardFromView(cardView, CHOICE_CANCEL_CARD_TURN_TIME);
                }
            }

            //対象選択処理のキャンセル
            if (OnCancelSkillTargetSelect != null)
            {
                // Nulling the delegate after invoking it makes the accumulated handlers one-shot.
                // StartShowChoice and SetCancelSkillChoiceTransformCards add to it with +=, so
                // without the reset a later cancel would replay old cancel animations.
                OnCancelSkillTargetSelect();
                OnCancelSkillTargetSelect = null;
            }
        }

        /// <summary>
        /// During recovery no animation is queued and only the setting flags are reset. Otherwise
        /// the stop sequence is queued behind the vfx already registered, and the choice UI is
        /// hidden at once.
        /// </summary>
        public void StopShowSelect(BattleCardBase actCard, bool isAct, bool isTurnEnd, bool isTransformskill = false)
        {
            var battleMgr = this.BattleMgr;
            if (battleMgr.IsRecovery)
            {
                DisableSettingFlag();
                return;
            }

            battleMgr.VfxMgr.RegisterSequentialVfx(
                CreateStopShowSelectVfx(actCard, isAct, isTurnEnd, true, isTransformskill)
            );
        }

        /// <summary>
        /// The steps run in order: block card touches, stop the selection animation, restore the
        /// act card if it was not used, lift the touch block, leave hand-selecting mode, possibly
        /// re-enable the menu, and reset flags. Building the vfx already has side effects: the
        /// touch block starts now, and the choice UI may be hidden now.
        /// </summary>
        public VfxBase CreateStopShowSelectVfx(
            BattleCardBase actCard, bool isAct, bool isTurnEnd, bool stopChoiceSelectUiImmediately = true, bool isTransformskill = false
        )
        {
            var result = SequentialVfxPlayer.Create();

            // The touch block is registered as an immediate vfx when this method runs, not when
            // the sequence plays. The InstantVfx further down ends it once the stop animation has
            // finished.
            var canNotTouchCardVfx = new CanNotTouchCardVfx(true);
            BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx(canNotTouchCardVfx);

            var skillSelectCardsVfx = new StopSkillSelectVfx(SelectCardList, actCard, this.HandView, isTurnEnd, isTransformskill);
            result.Register(skillSelectCardsVfx);

            // isAct false means the card was not played. Its normal template goes back onto the
            // card layer, and the costs of the hand cards are recomputed.
            if (isAct == false)
            {
                MotionUtils.SetLayerAll(actCard.BattleCardView.CardTemplate.CardNormalTemp.gameObject, FakeDrag.CARD_LAYER);
                result.Register(_battlePlayer.UpdateHandCardsCost(true));
            }

            result.Register(InstantVfx.Create(() =>
            {
                canNotTouchCardVfx.End();
            }));

            result.Register(
                UpdateHandsSelectState(false)
            );

            result.Register(
                InstantVfx.Create(
                    () =>
                    {
                        var battleMgr = BattleManagerBase.GetIns();
                        // The menu is re-enabled only when the local player's play queue (not
                        // necessarily this view's) is empty, this view is touchable, and the menu
                        // is not already enabled.
                        if (battleMgr.BattlePlayer.BattleView.PlayQueueView.QueueCount() == 0 && _battlePlayer.BattleView.IsTouchable() && battleMgr.BattleUIContainer.IsEnableMenu() == false)
                        {
                            battleMgr.BattleUIContainer.EnableMenu();
                        }
                    }
                )
            );

            result.Register(
                InstantVfx.Create(() =>
                {
                    DisableSettingFlag();
                })
            );

            // true hides the choice UI while the vfx is being built. false runs the hide in
            // parallel with the sequence, so it happens as soon as the returned vfx starts to
            // play.
            if (stopChoiceSelectUiImmediately)
            {
                StopChoiceSelectUI();
            }
            else
            {
                // StopSkillSelectVfxAsShortDuration で終了より前に終了した時用
                result = SequentialVfxPlayer.Create(
                    ParallelVfxPlayer.Create(
                        result,
                        InstantVfx.Create(() =>
                        {
                            StopChoiceSelectUI();
                        })
                    )
                );
            }

            return result;
        }

        /// <summary>
        /// 対象選択状態のカードをつかめないようにする
        /// 進化→重複のカードが対象選択状態の場合にタッチできないとまずいので
        /// </summary>
        /// <param name="isEnable"></param>
        public void SetNotCancelCollider(List<BattleCardBase> cards, bool isEnable)
        {
            // Each card's view switches its not-cancel collider. An empty list does nothing.
            for (var i = 0; i < cards.Count(); i++)
            {
                cards[i].BattleCardView.SetNotCancelColliderEnable(isEnable);
            }
        }

        /// <summary>
        /// selectableCards must hold at least one card, because First() throws
        /// InvalidOperationException on an empty sequence. OnSelect runs and the turn-end button
        /// hides before anything is queued.
        /// </summary>
        public virtual Vfx.VfxBase StartShowSelect(BattleCardBase actCard, SkillBase skill, IEnumerable<BattleCardBase> selectableCards, bool isEvol)
        {
            if (OnSelect != null)
            {
                OnSelect();
            }

            HideTurnEndButton();
            var canNotTouchCardVfx = new CanNotTouchCardVfx(true);
            // Touches are blocked immediately. The block is lifted when the side-log vfx starts,
            // in its OnStart handler.
            BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx(canNotTouchCardVfx);
            if (actCard.IsInHand)
            {
                this.HandView.HideCardFromView(actCard.BattleCardView);
            }
            // Whether the selection is shown in the hand is decided by the first selectable card
            // alone.
            var isInHand = selectableCards.First().IsInHand;
            SelectCardList = selectableCards.ToList();

            if (GameMgr.GetIns().IsWatchBattle)
            {
                _selectSkillActCard = actCard;
            }

            var result = ParallelVfxPlayer.Create();
            var sideLogVfx = new StartSkillSelectVfx(actCard, skill, SelectCardList, isInHand, skill is Skill_fusion);
            var battleMgr = this.BattleMgr;

            // IsShowSideLog is set true on both players only while the skill description is built,
            // then reset. If the act card has a transform base with an accelerate or crystallize
            // transform skill, a transform card is created and shown in the side log instead.
            sideLogVfx.OnStart += () =>
            {
                canNotTouchCardVfx.End();
                // The touch block is ended here and the local is cleared, so this handler is the
                // only place that lifts it.
                canNotTouchCardVfx = null;
                battleMgr.BattlePlayer.IsShowSideLog = true;
                battleMgr.BattleEnemy.IsShowSideLog = true;
                var sideLogText = isEvol
                        ? actCard.EvoSkillDescription()
                        : actCard.SkillDescription();

                battleMgr.BattlePlayer.IsShowSideLog = false;
                battleMgr.BattleEnemy.IsShowSideLog = false;
                if (actCard.TransformBaseCard != null)
                {
                    var transformOriginal =
                        actCard.TransformBaseCard.GetAccelerateOrCrystallizeTransformSkill();

                    if (transformOriginal != null)
                    {
                        actCard =
                            BattleManagerBase.GetIns().CreateTransformCardRegisterVfx(
                                                                                actCard.TransformBaseCard,
                                                                                transformOriginal.TransformId,
                                                                                skill.SkillPrm.ownerCard.IsPlayer
                                                                                );
                    }
                }
                this.BattleMgr.VfxMgr.RegisterImmediateVfx(
                    new ShowSideLogVfx(actCard, skill, this.GetSideLogControl(true), sideLogText, 0.0f, isEvol)
                );
            };

            result.Register(sideLogVfx);

            // IsSelecting is also set synchronously just before the return, so it is already true
            // when the caller gets the vfx. This step repeats it when the vfx plays and refreshes
            // card playability.
            result.Register(InstantVfx.Create(() =>
            {
                IsSelecting = true;
                _battlePlayer.UpdateHandCardsPlayability(true);
            })
            );

            result.Register(this.HandView.HandUnfocus());
            // Inside the parallel group this wait makes the result last at least 0.1 s, even if
            // the other members end sooner.
            result.Register(WaitVfx.Create(0.1f));
            // Class information panels on both sides stop taking touches until StopChoiceSelectUI
            // turns them back on.
            battleMgr.BattlePlayer.ClassInformationUIController.SetTouchable(false);
            battleMgr.BattleEnemy.ClassInformationUIController.SetTouchable(false);
            IsSelecting = true;
            return result;
        }

        /// <summary>
        /// Watchers get check marks and the alert but no buttons. Players get one pooled button per
        /// choice card, and the pool only grows: with 3 choice cards and 2 pooled buttons,
        /// createNum is 1. With fewer cards than buttons createNum is negative and the loop adds
        /// none.
        /// </summary>
        public virtual void ShowChoiceSelectUI(BattleCardBase actCard, IList<BattleCardBase> choiceCards, SkillBase skill, bool isEvolve)
        {
            var battleMgr = this.BattleMgr;
            if (!GameMgr.GetIns().IsWatchBattle)
            {
                string selectButtonPath = "UI/Battle/ChoiceSelectButton";
                var createNum = choiceCards.Count - _choiceButtons.Count;

                var prefabMgr = GameMgr.GetIns().GetPrefabMgr();
                for (int i = 0; i < createNum; ++i)
                {
                    prefabMgr.Load(selectButtonPath);
                    GameObject button = NGUITools.AddChild(battleMgr.BtlUIContainer, prefabMgr.Get(selectButtonPath));
                    _choiceButtons.Add(button);
                }
            }

            CreateChoiceCheck(choiceCards);

            if (!GameMgr.GetIns().IsWatchBattle)
            {
                var positions = SkillSelectHandCardsVfx.CalculatePositions(choiceCards.Count, true);
                var cutinCamera = battleMgr.Camera.m_CutInCamera.gameObject.GetComponent<Camera>();
                var cutinCardHolderTransform = battleMgr.CutInContainer.transform;
                var uiCamera = UIManager.GetInstance().getCamera();
                for (int i = 0; i < choiceCards.Count; ++i)
                {
                    var obj = _choiceButtons[i];
                    var objTransform = obj.transform;

                    objTransform.SetParent(battleMgr.BtlUIContainer.transform);
                    // The card centre is computed once from the cut-in holder. The lambda maps it
                    // to the screen with the cut-in camera and back to world space with the UI
                    // camera, then adds the button offset mapped the same way.
                    var cardCenterCutin = cutinCardHolderTransform.TransformPoint(positions[i]);
                    var cardYTranslationCutin = cutinCardHolderTransform.TransformPoint(CHOICE_BUTTON_POSITION);
                    var updatePositionWithFunc = NGUITools.AddMissingComponent<UpdatePositionWithFunc>(obj);
                    updatePositionWithFunc.GetPosition = () =>
                    {
                        var cardCenterScreen = cutinCamera.WorldToScreenPoint(cardCenterCutin);
                        var yTransScreen = cutinCamera.WorldToScreenPoint(cardYTranslationCutin);
                        var yTrans = UIManager.GetInstance().getCamera().ScreenToWorldPoint(yTransScreen);
                        return uiCamera.ScreenToWorldPoint(cardCenterScreen) + yTrans;
                    };
                    // The same position function is stored on the component and also used at once,
                    // so the button starts in place.
                    objTransform.position = updatePositionWithFunc.GetPosition();
                    obj.SetActive(true);
                    UIButton button = obj.GetComponent<UIButton>();
                    button.normalSprite = "btn_common_02_m2_off";
                    button.pressedSprite = "btn_common_02_m2_on";
                    obj.GetComponent<UILabel>().text = SystemText.Get("Arena_0029");
                }
            }

            // The count starts at 0, so the alert reads "(1/max)" for the first pick when more
            // than one card must be chosen.
            int maxCards = ChoiceUtility.GetNumberOfCardsToSelect(skill);
            ShowChoiceAlert(actCard, isEvolve, 0, maxCards);

            battleMgr.BattlePlayer.ClassInformationUIController.SetTouchable(false);
            battleMgr.BattleEnemy.ClassInformationUIController.SetTouchable(false);
        }

        /// <summary>
        /// Hides every pooled button and check, whichever were used. It also reverses the overlay
        /// background and gives both class information panels their touch back.
        /// </summary>
        public void StopChoiceSelectUI()
        {
            var battleMgr = this.BattleMgr;
            this.HideAlertDialogue();
            foreach (var b in this._choiceButtons)
            {
                b.SetActive(false);
            }

            foreach (var c in this._choiceCheck)
            {
                c.SetActive(false);
            }

            battleMgr.SubUIOverLayBG.PlayReverse();

            battleMgr.BattlePlayer.ClassInformationUIController.SetTouchable(true);
            battleMgr.BattleEnemy.ClassInformationUIController.SetTouchable(true);
        }

        /// <summary>
        /// Watchers see only an alert. Players get the shared decision button: its old click
        /// handlers are cleared and onClickDecision added, so only the latest delegate fires. It
        /// starts disabled until UpdateFusionUi enables it.
        /// </summary>
        public virtual void StartShowFusionUI(BattleCardBase actCard, SkillBase skill, IEnumerable<BattleCardBase> selectableCards, EventDelegate onClickDecision)
        {
            HideTurnEndButton();

            string alertText;

            if (GameMgr.GetIns().IsWatchBattle)
            {
                alertText = SystemText.Get("Battle_0501");
            }
            else
            {
                //合体決定ボタンの表示
                PrefabMgr prefabMgr = GameMgr.GetIns().GetPrefabMgr();
                if (this._decisionButton == null)
                {
                    prefabMgr.Load(FUSION_DECISION_BUTTON_PATH);
                    this._decisionButton = NGUITools.AddChild(BattleManagerBase.GetIns().BtlUIContainer, prefabMgr.Get(FUSION_DECISION_BUTTON_PATH)).GetComponent<UIButton>();
                    this._decisionButton.GetComponentInChildren<UILabel>().text = SystemText.Get("Battle_0102");
                }

                this._decisionButton.gameObject.SetActive(true);
                this._decisionButton.onClick.Clear();
                this._decisionButton.onClick.Add(onClickDecision);
                // The button sits at 75% of the class info anchor's local y: an anchor at y -400
                // places it at y -300.
                this._decisionButton.transform.localPosition =
                    new Vector3(
                        0.0f,
                        0.75f * BattleManagerBase.GetIns().BattlePlayer.StatusPanelControl.GetClassInfoAnchor().localPosition.y
                    );

                this._decisionButton.isEnabled = false;
                this._decisionButton.UpdateColor(true);

                alertText = SystemText.Get("Battle_0507");
            }

            if (alertText != string.Empty)
            {
                // More than four selectable cards choose the SelectFusionCards4 layout, otherwise
                // SelectFusionCards3. For example, 5 cards give Cards4 and 4 cards give Cards3.
                PanelMgr.BattleAlertType alertType = selectableCards.Count() > 4 ?
                    PanelMgr.BattleAlertType.SelectFusionCards4
                    : PanelMgr.BattleAlertType.SelectFusionCards3;
                ShowAlert(alertType, false, alertText);
            }

            // A check is prepared for every selectable card in enumeration order but left hidden.
            // SelectedFusionIngredientCard later shows them by that same index.
            CreateChoiceCheck(selectableCards.ToList());
        }

        /// <summary>
        /// Does nothing while the decision button has never been created, as in watch mode.
        /// </summary>
        public void UpdateFusionUi(bool isTouchableDecisionButton)
        {
            if (this._decisionButton != null)
            {
                this._decisionButton.isEnabled = isTouchableDecisionButton;
                this._decisionButton.UpdateColor(true);
            }
        }

        /// <summary>
        /// index must be below the number of pooled checks, otherwise the list indexer throws. A
        /// shown check is snapped to its card at once through the stored position function.
        /// </summary>
        public void SelectedFusionIngredientCard(int index, bool isActive)
        {
            _choiceCheck[index].SetActive(isActive);

            if (isActive)
            {
                this._choiceCheck[index].transform.position =
                    this._choiceCheck[index].GetComponent<UpdatePositionWithFunc>().GetPosition();
            }
        }

        /// <summary>
        /// Hides all pooled checks and the decision button, which is only hidden outside watch mode
        /// and when it exists, then the alert.
        /// </summary>
        public void StopFusionUI()
        {
            foreach (var c in _choiceCheck)
            {
                c.SetActive(false);
            }

            if (!GameMgr.GetIns().IsWatchBattle && this._decisionButton != null)
            {
                this._decisionButton.gameObject.SetActive(false);
            }

            HideAlertDialogue();
        }

        /// <summary>
        /// The cards leave SelectCardList and lose their frame effect as soon as this is called.
        /// Only their 0.5 s removal from the hand view is deferred into the returned parallel
        /// group.
        /// </summary>
        public VfxBase RemoveFusionSelectedCardFromHand(List<BattleCardBase> selectedCards)
        {
            var result = SequentialVfxPlayer.Create();
            var fusionCardsVfx = ParallelVfxPlayer.Create();

            //合体カードを手札から消す
            for (int i = 0; i < selectedCards.Count; ++i)
            {
                SelectCardList.Remove(selectedCards[i]);

                // cardView is declared inside the loop, so each lambda keeps its own card rather
                // than the last one.
                var cardView = selectedCards[i].BattleCardView;
                cardView.ShowInHandFrameEffect(false);
                fusionCardsVfx.Register(
                    InstantVfx.Create(() =>
                    {
                        this.HandView.RemoveCardFromView(cardView, 0.5f);
                    })
                );
            }

            result.Register(fusionCardsVfx);

            return result;
        }

        /// <summary>
        /// Recovery and virtual battles get no animation. Otherwise the fusion effect plays on the
        /// card, the card's hand info is hidden, and the card returns from the play queue into the
        /// hand.
        /// </summary>
        public virtual VfxBase ReturnActCardAfterFusion(IBattleCardView fusionCardView)
        {
            if (BattleManagerBase.GetIns().IsRecovery || BattleManagerBase.GetIns().IsVirtualBattle)
            {
                return NullVfx.GetInstance();
            }
            var result = SequentialVfxPlayer.Create();

            var effectVfx = new LoadAndPlayEffectVfx(FUSION_EFFECT_PATH, FUSION_SE_PATH, fusionCardView.Transform, 0.0f);
            result.Register(effectVfx);

            result.Register(InstantVfx.Create(() =>
            {
                // The effect object exists only after LoadAndPlayEffectVfx has run, which is why
                // its layer and rotation are set in a later step.
                var go = effectVfx.PlayEffectAndSeVfxData.GetLoadedGameObject();
                MotionUtils.SetLayerAll(go, FakeDrag.ATTACK_VIEW_LAYER);
                go.transform.eulerAngles = fusionCardView.Transform.eulerAngles;
            }));

            result.Register(WaitVfx.Create(FUSION_EFFECT_WAIT_TIME));

            result.Register(fusionCardView.ShowHandCardInfo(false));

            //カードを手札に戻す
            result.Register(InstantVfx.Create(() =>
            {
                GameObject go = fusionCardView.GameObject;
                go.SetActive(false);
                go.transform.SetParent(HandDeck.transform);
                MotionUtils.SetLayerAll(go, FakeDrag.CARD_LAYER);
                go.SetActive(true);

                // As in CancelPlayCard, the queue-wait coroutine is stopped before the card is
                // removed from the queue view.
                if (fusionCardView._waitUntilCardIsInQueueCoroutine != null)
                {
                    BattleCoroutine.GetInstance().StopCoroutine(fusionCardView._waitUntilCardIsInQueueCoroutine);
                }
                this.PlayQueueView.RemoveCardFromView(fusionCardView);
                this.HandView.UnhideCardFromView(fusionCardView, FUSION_CARD_HAND_BACK_TIME);
                fusionCardView.UpdateMovability();
            }));

            result.Register(WaitVfx.Create(FUSION_MOVE_WAIT_TIME));
            return result;
        }

        /// <summary>
        /// No animation by default. Subclasses may supply one.
        /// </summary>
        public virtual VfxBase CreateBeforeFusionVfx(BattleCardBase fusionCard, List<BattleCardBase> ingredientCards)
        {
            return NullVfx.GetInstance();
        }

        /// <summary>
        /// SelectCardList is replaced by a copy of choiceCards. The cancel handler depends on where
        /// the act card is: from the hand it returns the act card and the choices to the hand, from
        /// the field without evolution it only parks the choices, and from evolution no handler is
        /// added.
        /// </summary>
        public virtual VfxBase StartShowChoice(BattleCardBase actCard, SkillBase choiceSkill, List<BattleCardBase> choiceCards, bool isEvol, BattleCardBase accelerateCard)
        {
            if (OnSelect != null)
            {
                OnSelect();
            }

            var battleMgr = this.BattleMgr;
            var result = ParallelVfxPlayer.Create();

            SelectCardList = choiceCards.ToList();
            if (actCard.IsInHand)
            {
                HandView.HideCardFromView(actCard.BattleCardView);
                // Removal from the play queue happens when the returned vfx plays, while hiding
                // the card in the hand happens now.
                result.Register(InstantVfx.Create(() =>
                {
                    actCard.SelfBattlePlayer.BattleView.PlayQueueView.RemoveCardFromView(actCard.BattleCardView);
                }));

                // Added with +=, so it runs once when CancelPlayCard invokes and clears
                // OnCancelSkillTargetSelect.
                OnCancelSkillTargetSelect += () =>
                {
                    PlayQueueView.ForceRemoveCardFromView(actCard.BattleCardView);
                    actCard.BattleCardView.GameObject.SetActive(true);
                    // The face wrapper stays hidden so that the second step can show it reversed
                    // and rotate it face-up.
                    actCard.BattleCardView.CardWrapObject.SetActive(false);
                    if (choiceCards.Count > 0)
                    {
                        // The act card reappears where the first choice card is, which is where
                        // the cancel animation begins.
                        actCard.BattleCardView.GameObject.transform.position = choiceCards[0].BattleCardView.GameObject.transform.position;
                    }

                    var seq = SequentialVfxPlayer.Create();

                    seq.Register(InstantVfx.Create(() =>
                    {
                        // ChoiceUtility.ChoiceCandidateのエフェクトを停止する
                        ChoiceUtility.StopChoiceEffects(choiceCards);
                        HandView.UnhideCardFromView(actCard.BattleCardView, CHOICE_SKILL_CANCEL_ROTATE_2_TIME);

                        // IsInHand is checked again when the cancel runs. A card no longer in the
                        // hand sends the choices to local zero under HandDeck.
                        Vector3 actionCardPosition = actCard.IsInHand
                            ? this.HandControl.GetHandCardPos(actCard.SelfBattlePlayer.HandCardList.IndexOf(actCard))
                            : Vector3.zero;
                        foreach (var card in choiceCards)
                        {
                            var cardObj = card.BattleCardView.GameObject;
                            cardObj.transform.SetParent(HandDeck.transform);
                            iTween.Stop(cardObj);
                            // Because islocal is true, the position is relative to HandDeck, which
                            // the choice card has just been parented under.
                            iTween.MoveTo(cardObj, iTween.Hash(
                                "position", actionCardPosition,
                                "time", CHOICE_SKILL_CANCEL_REARRANGE_TIME,
                                "islocal", true,
                                "easetype", iTween.EaseType.easeInOutQuad
                                )
                            );
                            iTween.RotateTo(cardObj, iTween.Hash(
                                "rotation", CARD_REVERSE_Y,
                                "time", CHOICE_SKILL_CANCEL_ROTATE_1_TIME,
                                "islocal", true,
                                "easetype", iTween.EaseType.easeInOutQuad)
                            );
                        }
                    }));
                    // Timeline: at 0 s the choices start a 0.3 s move and a 0.1 s flip. At 0.1 s
                    // they are stopped, parked hidden under ChoiceCardHolder, and the act card's
                    // face turns from 180 to 0 over 0.2 s. At 0.3 s the face angle is forced to
                    // zero.
                    seq.Register(WaitVfx.Create(CHOICE_SKILL_CANCEL_ROTATE_1_TIME));
                    seq.Register(InstantVfx.Create(() =>
                    {
                        if (actCard.IsInHand)
                        {
                            actCard.BattleCardView.CardWrapObject.SetActive(true);
                            var cardObj = actCard.BattleCardView.CardWrapObject;
                            cardObj.transform.eulerAngles = CARD_REVERSE_Y;
                            iTween.Stop(cardObj, "rotate");
                            iTween.RotateTo(cardObj, iTween.Hash(
                                "rotation", Vector3.zero,
                                "time", CHOICE_SKILL_CANCEL_ROTATE_2_TIME,
                                "islocal", true,
                                "easetype", iTween.EaseType.easeInOutQuad)
                            );
                        }

                        foreach (var card in choiceCards)
                        {
                            var cardObj = card.BattleCardView.GameObject;
                            cardObj.transform.SetParent(battleMgr.ChoiceCardHolder.transform);
                            iTween.Stop(cardObj);
                            cardObj.SetActive(false);
                        }
                    }));
                    seq.Register(WaitVfx.Create(CHOICE_SKILL_CANCEL_ROTATE_2_TIME));
                    seq.Register(InstantVfx.Create(() =>
                    {
                        // Setting the angle to exactly zero leaves the face straight whatever the
                        // tween reached.
                        actCard.BattleCardView.CardWrapObject.transform.eulerAngles = Vector3.zero;
                    }));

                    // When it is not the owner's turn or the battle has ended, the cancel
                    // animation plays at once instead of waiting behind queued vfx.
                    if (actCard.SelfBattlePlayer.IsSelfTurn == false || actCard.SelfBattlePlayer.BattleMgr.IsBattleEnd)
                    {
                        //ターンエンド時または、戦闘終了時だったら、即実行する
                        battleMgr.VfxMgr.RegisterImmediateVfx(seq);
                    }
                    else
                    {
                        battleMgr.VfxMgr.RegisterSequentialVfx(seq);
                    }
                };
            }
            else
            {
                if (!isEvol)
                {
                    // Cards not in the hand get a shorter cancel: choice effects stop and the
                    // choice cards are parked hidden under ChoiceCardHolder, with no act-card
                    // animation.
                    OnCancelSkillTargetSelect += () =>
                    {
                        var seq = SequentialVfxPlayer.Create();
                        seq.Register(InstantVfx.Create(() =>
                        {
                            // ChoiceUtility.ChoiceCandidateのエフェクトを停止する
                            ChoiceUtility.StopChoiceEffects(choiceCards);

                            foreach (var card in choiceCards)
                            {
                                var cardObj = card.BattleCardView.GameObject;
                                cardObj.transform.SetParent(battleMgr.ChoiceCardHolder.transform);
                                iTween.Stop(cardObj);
                                cardObj.SetActive(false);
                            }
                        }));
                        battleMgr.VfxMgr.RegisterSequentialVfx(seq);
                    };
                }
            }

            // actCard.IsInHand is read now, when the method runs, not when the vfx plays.
            var choiceSelectVfx = new StartChoiceSelectVfx(
                    actCard, choiceCards, choiceSkill, accelerateCard, actCard.IsInHand, isEvol
                    );
            result.Register(choiceSelectVfx);
            result.Register(this.HandView.HandUnfocus());

            return result;
        }

        /// <summary>
        /// Adds a one-shot cancel handler. It pulls the chosen virtual card from the queue, shows
        /// the real card at the virtual card's place face-hidden, flips the virtual card away,
        /// turns the real face up, and then puts the virtual card back where it was.
        /// </summary>
        public void SetCancelSkillChoiceTransformCards(BattleCardBase choiceRealCard, BattleCardBase chosenVirtualCard)
        {
            OnCancelSkillTargetSelect += () =>
            {
                PlayQueueView.ForceRemoveCardFromView(chosenVirtualCard.BattleCardView);
                choiceRealCard.BattleCardView.GameObject.SetActive(true);
                choiceRealCard.BattleCardView.CardWrapObject.SetActive(false);

                choiceRealCard.BattleCardView.GameObject.transform.position =
                        chosenVirtualCard.BattleCardView.GameObject.transform.position;
                // The parent is read before the virtual card is moved under the real card, so that
                // the last step can restore it.
                var virtualCardParent = chosenVirtualCard.BattleCardView.GameObject.transform.parent;

                var seq = SequentialVfxPlayer.Create();

                seq.Register(InstantVfx.Create(() =>
                {
                    this.HandView.UnhideCardFromView(choiceRealCard.BattleCardView, CHOICE_SKILL_CANCEL_ROTATE_2_TIME);
                    var cardObj = chosenVirtualCard.BattleCardView.GameObject;
                    cardObj.transform.SetParent(choiceRealCard.BattleCardView.GameObject.transform);
                    iTween.RotateTo(cardObj, iTween.Hash(
                        "rotation", -CARD_REVERSE_Y,
                        "time", CHOICE_SKILL_CANCEL_ROTATE_1_TIME,
                        "islocal", true,
                        "easetype", iTween.EaseType.easeInOutQuad)
                    );
                }));
                seq.Register(WaitVfx.Create(CHOICE_SKILL_CANCEL_ROTATE_1_TIME));
                seq.Register(InstantVfx.Create(() =>
                {
                    choiceRealCard.BattleCardView.CardWrapObject.SetActive(true);
                    var objCardFace = choiceRealCard.BattleCardView.CardWrapObject;
                    objCardFace.transform.eulerAngles = CARD_REVERSE_Y;
                    iTween.Stop(objCardFace, "rotate");
                    iTween.RotateTo(objCardFace, iTween.Hash(
                        "rotation", Vector3.zero,
                        "time", CHOICE_SKILL_CANCEL_ROTATE_2_TIME,
                        "islocal", true,
                        "easetype", iTween.EaseType.easeInOutQuad)
                    );

                    var choiceCardObj = chosenVirtualCard.BattleCardView.GameObject;
                    iTween.Stop(choiceCardObj);
                    choiceCardObj.SetActive(false);
                    chosenVirtualCard.BattleCardView.CardWrapObject.SetActive(true);
                    choiceCardObj.transform.parent = virtualCardParent;
                }));

                // This cancel animation always plays immediately, unlike StartShowChoice, which
                // chooses by turn.
                this.BattleMgr.VfxMgr.RegisterImmediateVfx(seq);
            };
        }

        /// <summary>
        /// 各Vewにあるフラグを初期化
        /// </summary>
        /// <param name="popUpClose">強制的にポップアップを閉じる</param>
        public void AllClear(bool popUpClose = false, bool isRemoveSideLog = true)
        {
            // Resets touch, alert, drag arrow, attack selection and lock-on on every call. Popups
            // and side logs are optional.
            this.BattleMgr.TouchControl.ResetDetail();
            this.HideAlertDialogue();
            this.DragArrowStop(this.BattleMgr);
            // Attack selection is always cancelled against BattleMgr.BattleEnemy, whichever side
            // this view shows.
            AttackSelectControl.CancelAttackSelect(false, this.BattleMgr.BattleEnemy);
            this.ReleaseLockOnTarget();

            // 相手のデッキ、墓地、プレイキュー、ポップアップを確認していたら閉じる
            if (popUpClose && this.PopUpPanelList.Count > 0)
            {
                // Popups are closed but stay in PopUpPanelList.
                for (int i = 0; i < this.PopUpPanelList.Count; i++)
                {
                    this.PopUpPanelList[i].Close();
                }
            }

            if (isRemoveSideLog)
            {
                this.BattleMgr.PSideLogControl.RemoveAllLog();
                this.BattleMgr.ESideLogControl.RemoveAllLog();
                // The select-skill side log is cleared only in admin watch mode.
                if (GameMgr.GetIns().IsAdminWatch)
                {
                    this.BattleMgr.ESelectSkillSideLogControl.RemoveAllLog();
                }
            }
        }

        /// <summary>
        /// Clears the stored target first, then stops the lock-on effect under LockOnEffectOff's
        /// own condition.
        /// </summary>
        public virtual void ReleaseLockOnTarget()
        {
            this.m_CurrentTarget = null;
            this.LockOnEffectOff();
        }

        /// <summary>
        /// index must be below the pooled button count. Hidden buttons from earlier choices are
        /// still returned.
        /// </summary>
        public UIButton GetChoiceButtonFromIndex(int index)
        {
            return this._choiceButtons[index].GetComponent<UIButton>();
        }

        public GameObject GetCheckFromIndex(int index)
        {
            return this._choiceCheck[index];
        }

        public void LockOnEffectOff()
        {
            // Acts only outside watch mode and while the player returned by GetBattlePlayer(false)
            // is not in its own turn.
            if (!GameMgr.GetIns().IsWatchBattle && !this.BattleMgr.GetBattlePlayer(false).IsSelfTurn)
            {
                GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_CARD_TARGET_1);
            }
        }

        public void DragArrowStop(BattleManagerBase battleMgr)
        {
            // Uses the same condition as LockOnEffectOff. The arrow stop is registered as an
            // immediate vfx.
            if (!GameMgr.GetIns().IsWatchBattle && !this.BattleMgr.GetBattlePlayer(false).IsSelfTurn)
            {
                VfxBase stopArrowMoveVfx = new StopArrowMoveVfx(battleMgr);
                this.BattleMgr.VfxMgr.RegisterImmediateVfx(stopArrowMoveVfx);
            }
        }

        public bool IsShowingAlert()
        {
            // Returns false when the manager has no alert dialogue, rather than touching a null
            // reference.
            if (this.BattleMgr.AlertDialogue == null)
            {
                return false;
            }
            return this.BattleMgr.AlertDialogue.gameObject.activeSelf;
        }

        /// <summary>
        /// Both overloads reach PanelMgr only while an alert is showing. This one turns alerts off
        /// in general, and the other hides only the given type.
        /// </summary>
        public void HideAlertDialogue()
        {
            if (IsShowingAlert())
            {
                this.PanelMgr.AlertActionFalse();
            }
        }

        public void HideAlertDialogue(PanelMgr.BattleAlertType alertType)
        {
            if (IsShowingAlert())
            {
                this.PanelMgr.Hide(alertType);
            }
        }

        public abstract void DisableSettingFlag();

        public abstract SideLogControl GetSideLogControl(bool isSkillTargetSelect);

        public abstract VfxBase HideCardAttackEffects(IList<BattleCardBase> _targetCards);

        /// <summary>
        /// 選択されたカードに発光エフェクトをつける
        /// </summary>
        /// <param name="choiceCards"></param>
        protected void CreateChoiceCheck(IList<BattleCardBase> choiceCards)
        {
            string pathChoiceCheck = CHECK_PREFAB;
            PrefabMgr prefabMgr = GameMgr.GetIns().GetPrefabMgr();
            prefabMgr.Load(pathChoiceCheck);
            for (int i = this._choiceCheck.Count; i < choiceCards.Count; ++i)
            {
                GameObject check = NGUITools.AddChild(this.BattleMgr.CutInContainer, prefabMgr.Get(pathChoiceCheck));
                check.transform.localScale = CHECK_SCALE;
                UIManager.GetInstance().AttachAtlas(check, true);
                this._choiceCheck.Add(check);
            }

            var cutinCamera = this.BattleMgr.Camera.m_CutInCamera.gameObject.GetComponent<Camera>();
            for (int i = 0; i < this._choiceCheck.Count; ++i)
            {
                GameObject objCheck = this._choiceCheck[i];
                objCheck.SetActive(false);
                if (i < choiceCards.Count)
                {
                    var updatePositionWithFunc = NGUITools.AddMissingComponent<UpdatePositionWithFunc>(objCheck);
                    var cardView = choiceCards[i].BattleCardView.GameObject;

                    updatePositionWithFunc.GetPosition = () =>
                    {
                        // WrapObject や LocalOffsetContainer は移動や回転するため、Transform.position を使用する
                        var depthToCamera = (cardView.transform.position - cutinCamera.transform.position).normalized;
                        // The unit vector from the camera to the card is reversed and scaled by
                        // 10. TransformPoint reads it in the card's local space, so the card's
                        // rotation and scale apply to the offset.
                        var translate = -depthToCamera * CHECK_TRANSLATE;

                        return cardView.transform.TransformPoint(translate);
                    };

                    updatePositionWithFunc.GetRotation = () =>
                    {
                        // メンバをローカル変数に格納するとDynamicInvokeHelper.MethodInvokerで閉包時の値を使用していた。
                        // ローカル変数を使わないでキャプチャすることで問題が解決されたため原因不明
                        return cardView.transform.eulerAngles;
                    };
                }
            }
        }

        /// <summary>
        /// The counter appears only when max is above 1: count 0 and max 3 give " (1/3)", and max 1
        /// gives "". Skill types are tested in the order transform, summon token, token draw,
        /// update deck, and the first match sets the text. Watchers get the side text without a
        /// counter, and no match shows no alert.
        /// </summary>
        public void ShowChoiceAlert(BattleCardBase card, bool isEvolve, int count, int max)
        {
            var skills = isEvolve ? card.EvolutionSkills : card.Skills;
            var turnCount = max > 1
                ? string.Format(" ({0}/{1})", count + 1, max)
                : "";

            var text = card.IsPlayer ? SystemText.Get("Battle_0501") : SystemText.Get("Battle_0502");

            if (skills.Any(s => s is Skill_transform))
            {
                ShowAlert(PanelMgr.BattleAlertType.SelectChoiceCard, false,
                    GameMgr.GetIns().IsWatchBattle ? text : SystemText.Get("Battle_0491") + turnCount);
            }
            else if (skills.Any(s => s is Skill_summon_token))
            {
                ShowAlert(PanelMgr.BattleAlertType.SelectChoiceCard, false,
                    GameMgr.GetIns().IsWatchBattle ? text : SystemText.Get("Battle_0493") + turnCount);
            }
            else if (skills.Any(s => s is Skill_token_draw))
            {
                ShowAlert(PanelMgr.BattleAlertType.SelectChoiceCard, false,
                    GameMgr.GetIns().IsWatchBattle ? text : SystemText.Get("Battle_0494") + turnCount);
            }
            else if (skills.Any(s => s is Skill_update_deck))
            {
                ShowAlert(PanelMgr.BattleAlertType.SelectChoiceCard, false,
                    GameMgr.GetIns().IsWatchBattle ? text : SystemText.Get("Battle_0505") + turnCount);
            }
        }

        protected void ForceRemoveQueue(BattleCardBase card)
        {
            var cardView = card.BattleCardView;
            // CancelPlayCard also runs and clears any cancel handlers. The coroutine stop and
            // queue removal here then happen whether or not CancelPlayCard pulled the card back.
            CancelPlayCard(card);
            BattleCoroutine.GetInstance().StopCoroutine(cardView._waitUntilCardIsInQueueCoroutine);
            this.PlayQueueView.RemoveCardFromView(cardView);

            GameObject go = cardView.GameObject;
            go.SetActive(false);
            go.transform.SetParent(this.HandDeck.transform);
            MotionUtils.SetLayerAll(go, FakeDrag.CARD_LAYER);
            go.SetActive(true);

            this.HandView.UnhideCardFromView(cardView, CHOICE_CANCEL_CARD_TURN_TIME);
        }

        public void ForceStopShowSelect()
        {
            // Every hand card whose view reports that it has entered the play queue is forced back
            // into the hand, and then the setting flags are reset.
            for (int i = 0; i < _battlePlayer.HandCardList.Count; ++i)
            {
                if (_battlePlayer.HandCardList[i].BattleCardView._hasCardEnteredPlayQueue)
                {
                    ForceRemoveQueue(_battlePlayer.HandCardList[i]);
                }
            }

            DisableSettingFlag();
        }

        /// <summary>
        /// Virtual, so subclasses can change how the shared turn-end button is hidden.
        /// </summary>
        public virtual void HideTurnEndButton()
        {
            var turnEndButtonUI = this.TurnEndButtonUI;
            turnEndButtonUI.HideBtn();
        }

        public void ShowAlert(PanelMgr.BattleAlertType AlertType, bool isClass, string text = null)
        {
            this.PanelMgr.ShowAlert(AlertType, isClass, text);
        }

        /// <summary>
        /// Both arguments are passed by ref, so ShowAlertTouchCard can replace the caller's card
        /// and manager variables.
        /// </summary>
        public bool ShowAlertMessageTouchCard(ref BattleCardBase hitCard, ref BattleManagerBase battleMgr)
        {
            return PanelMgr.ShowAlertTouchCard(ref hitCard, ref battleMgr);
        }

        public VfxBase HandFocus()
        {
            return this.HandView.HandFocus();
        }
        /// <summary>
        /// Gives NullVfx when the view is not touchable. The base IsTouchable always returns false,
        /// so only an override makes this unfocus. StartShowSelect and StartShowChoice call
        /// HandView.HandUnfocus directly and skip this check.
        /// </summary>
        public VfxBase HandUnfocus()
        {
            if (!IsTouchable())
            {
                return NullVfx.GetInstance();
            }
            return this.HandView.HandUnfocus();
        }
        public VfxBase RearrangeHand()
        {
            return this.HandView.FocusRearrangeHandHand();
        }

        /// <summary>
        /// The flag changes when the returned vfx plays, which keeps it in step with the animation
        /// order.
        /// </summary>
        public VfxBase SetIsNowTurnEnd(bool flg)
        {
            return InstantVfx.Create(() =>
            {
                IsNowTurnEnd = flg;
            });
        }

        /// <summary>
        /// Returns the field itself, not a copy. The start methods replace the field with a new
        /// list, so a reference held from earlier will not see the next selection.
        /// </summary>
        public IList<BattleCardBase> GetSelectCardList()
        {
            return this.SelectCardList;
        }

        public void ClearSelectCardList()
        {
            this.SelectCardList.Clear();
        }

        public void ClearSelectSkillActCard()
        {
            _selectSkillActCard = null;
        }

        /// <summary>
        /// Base views are never touchable. Subclasses override this to allow input.
        /// </summary>
        public virtual bool IsTouchable()
        {
            return false;
        }

        public static bool AlwaysShowStatusPanel { get { return true; } }

        /// <summary>
        /// The class's in-play recovery is skipped in AI network battles. In-play, hand and UI
        /// recovery then run in parallel.
        /// </summary>
        public virtual VfxBase Recovery(bool doseFirst)
        {
            var playInPlayCardsVfx = ParallelVfxPlayer.Create();
            if (!GameMgr.GetIns().IsAINetwork)
            {
                playInPlayCardsVfx.Register(_battlePlayer.Class.RecoveryInPlay());
            }
            playInPlayCardsVfx.Register(RecoveryInPlayCards());
            VfxBase recoveryHandCardsVfx = RecoveryInHandCards();
            VfxBase recoveryBattleUIVfx = RecoveryBattleUI();

            return ParallelVfxPlayer.Create(
                playInPlayCardsVfx,
                recoveryHandCardsVfx,
                recoveryBattleUIVfx
            );
        }

        /// <summary>
        /// Every card's resources load in parallel before any card is recovered. Each card gets its
        /// position in the InPlayCards enumeration: 0, 1, 2 and so on.
        /// </summary>
        public VfxBase RecoveryInPlayCards()
        {
            var loadResource = ParallelVfxPlayer.Create();
            var recoveryInPlay = ParallelVfxPlayer.Create();

            int i = 0;
            foreach (BattleCardBase card in _battlePlayer.InPlayCards)
            {
                loadResource.Register(card.LoadResource());
                recoveryInPlay.Register(card.RecoveryInPlay(i));
                ++i;
            }
            return SequentialVfxPlayer.Create(
                loadResource,
                recoveryInPlay
            );
        }

        public abstract VfxBase RecoveryInHandCards();

        /// <summary>
        /// Shows the battle UI at once, replays the PP use and hides the common panel, all in
        /// parallel.
        /// </summary>
        public virtual VfxBase RecoveryBattleUI()
        {
            return ParallelVfxPlayer.Create(
                OpeningVfx.ShowBattleUIImmediatelyVfx(_battlePlayer, false),
                _battlePlayer.UsePp(),
                InstantVfx.Create(HideCommonPanel)
            );
        }

        // 再戦時マリガン中の復帰処理
        public virtual VfxBase RecoveryMulligan()
        {
            return NullVfx.GetInstance();
        }

        //ターンスタート時の復帰処理
        public virtual VfxBase RecoveryTurnStart()
        {
            return NullVfx.GetInstance();
        }

        public virtual void ClearPlayQueue() { }
        public virtual void ShowCommonPanel() { }
        public virtual void HideCommonPanel()
        {
            CommonPanel.SetActive(false);
        }

        protected abstract HandViewBase CreateHandView(GameObject gameObject);
        protected abstract PlayQueueViewBase CreatePlayQueueView();
        protected abstract InPlayViewBase CreateInPlayView(GameObject gameObject);
        /// <summary>
        /// When played, stops every iTween on the card's wrap object, which is the object its float
        /// motion would run on.
        /// </summary>
        public VfxBase CreateStopAttackFloatVfx(IBattleCardView battleCardView)
        {
            return InstantVfx.Create(
                () =>
                {
                    iTween.Stop(battleCardView.CardWrapObject);
                }
            );
        }

        /// <summary>
        /// Forecast battles get no animation. Otherwise the attack pair is removed first, then the
        /// tweens of both cards are stopped in turn.
        /// </summary>
        public virtual VfxBase PrepareCardsForAttackSequenceVfx(IBattleCardView attackInitiator, IBattleCardView attackTarget)
        {
            if (BattleManagerBase.IsForecast)
            {
                return NullVfx.GetInstance();
            }
            return SequentialVfxPlayer.Create(
                AttackSelectControl.RemoveAttackPairVfx(attackInitiator, attackTarget),
                CreateStopAttackFloatVfx(attackInitiator),
                CreateStopAttackFloatVfx(attackTarget)
            );
        }
        /// <summary>
        /// Called from the base constructor. Override it to supply a different AttackSelectControl.
        /// </summary>
        protected virtual AttackSelectControl CreateAttackSelectControl()
        {
            return new AttackSelectControl();
        }
        #endregion
    }
}
