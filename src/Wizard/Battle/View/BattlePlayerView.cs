/*
 * Runs the local player's side of the battle screen. Most visual work is wrapped in Vfx objects
 * and registered with the battle manager's Vfx manager, so it plays in order with other queued
 * visuals instead of at call time. Touch input is allowed or refused from one source: whether any
 * CanNotTouchCardVfx is still unfinished. Detail panels, card dragging, attack arrows, the
 * turn-end button and its dialogs all check or set that block, and they record the open detail
 * card so later hide calls know what to close. Dialogs opened here go into PopUpPanelList and are
 * dropped from it when they close. The static keyword helpers scan NGUI-style label markup
 * ([u]/[b] spans and color codes) to find keyword spans, recolor them on press, and scroll a help
 * list to the pressed keyword.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Cute;
using UnityEngine;
using Wizard.Battle.UI;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;
using Wizard.Dialog.Setting;

namespace Wizard.Battle.View
{
    /// <summary>
    /// Player-side battle view. Outside controllers subscribe to its events to react to detail
    /// panels opening, dragging, lock-on, retire and crossing the play line.
    /// </summary>
    public class BattlePlayerView : BattlePlayerViewBase, IPlayerView, IBattlePlayerView
    {
        public bool moveSeFirst;

        /// <summary>
        /// Set true by ReverseDetailCard when the flip Vfx is queued, and back to false only by
        /// DetailReverseOver, so it marks a detail-card flip in progress.
        /// </summary>
        public bool isDetailRotating;

        /// <summary>
        /// Panel depth given to class-effect help dialogs in CreateClassEffectPanel. The keyword
        /// scroll view inside is then placed one depth above it.
        /// </summary>
        public const int CLASS_EFFECT_DIALOG_DEPTH = 31;

        public bool _isEvolutionCardLanding;

        private const int KEY_WORD_START = 0;
        private const int KEY_WORD_END = 1;
        private const int KEY_WORD_DIALOG_LINE_OBJECT = 0;
        /// <summary>
        /// NGUI hex color tag put in front of a keyword while its label is pressed. It is closed by
        /// "[-]".
        /// </summary>
        private const string KEY_WORD_PRESS_COLOR = "[00d2e4]";
        /// <summary>
        /// Resting keyword color. It is restored when a press ends or a drag starts, and it is the
        /// default colorCode of SetKeyWordLabelColor.
        /// </summary>
        public const string KEY_WORD_COLOR = "[ffcd45]";

        public event Action OnOpenDetailPanel;
        public event Action OnOpenEvolveDialoguePanel;
        public event Action OnStartMoveCard;
        public event Action OnCancelMoveCard;
        public event Action OnLockOn;
        public event Action OnReleaseLockOn;
        public event Action OnRetire;
        public event Action OnMoveOverPlayLine;
        public event Action OnCancelMoveOverPlayLine;
        /// <summary>
        /// Each subscriber can veto ending the turn at once. The handler results are combined with
        /// All in CanPlayerEndTurnImmediately.
        /// </summary>
        public event Func<bool> OnCheckImmediateTurnEnd;
        public bool CanPlayerEndTurnImmediately
        {
            // True only when every collected handler result is true. If the collected sequence is
            // empty, All yields true.
            get { return OnCheckImmediateTurnEnd.GetAllFuncCallResults().All(condition => condition); }
        }
        
        /// <summary>
        /// Scene object names that the base class looks up. This side uses its own hand, field,
        /// cemetery and banish objects.
        /// </summary>
        protected override string HandDeckObjectName
        {
            get
            {
                return "HandDeck";
            }
        }
        
        protected override string InPlayCardObjectName
        {
            get
            {
                return "FieldCard";
            }
        }

        protected override string CemeteryObjectName         //独自の墓地
        {
            get
            {
                return "PlayerCemetery";
            }
        }

        protected override string BanishObjectName         //独自の除外領域
        {
            get
            {
                return "PlayerBanish";
            }
        }

        private ArrowControl ArrowCtrl {
            get { return BattleMgr.ArrowControl; }
        }

        /// <summary>
        /// Fetched from GameMgr on every access, not cached in the view.
        /// </summary>
        private SoundMgr SoundMgr
        {
            get { return GameMgr.GetIns().GetSoundMgr(); }
        }

        /// <summary>
        /// Card in the main detail panel. ShowDetailCommon and OpenCardDetailList set it, and
        /// HideDetailPanel clears it after hiding. IsFieldDetailOn and CreateKeyPanel read it.
        /// </summary>
        public BattleCardBase DetailOpenCard { get; private set; }
        /// <summary>
        /// Card in the sub detail panel, which serves BUFF_DETAIL requests. It is cleared by
        /// HideSubDetailPanel.
        /// </summary>
        public BattleCardBase SubDetailOpenCard { get; private set; }
        
        /// <summary>
        /// Effect object created by CardMoveEffectSwitch(true). It is shown or hidden by
        /// HideModeEffect and set to null when the effect is switched off.
        /// </summary>
        public GameObject CardMoveEffect { get; set; }

        public bool IsMenuOpen { get; set; }

        public bool IsMenuCloseEscape { get; set; }

        public bool _isEvolutionSkillSelect { get; set; }

        public IList<BattleDialog> GetPopupPanelList
        {
            get { return PopUpPanelList; }
        }

        public bool IsEvolutionStart { get; set; }

        public Vector3 firstHitPoint = new Vector3(0f, 0f, 0f);
        
        /// <summary>
        /// Layer read from the first detail-select effect spawned outside watch mode. Every later
        /// effect of that kind is moved onto this saved layer. It is kept for the life of the view.
        /// </summary>
        private int? _detailEffectSavedLayer;

        public BattlePlayerView(BattlePlayer battlePlayer)
            : base(battlePlayer)
        {
            
        }
        #region Public Api
        /// <summary>
        /// Base setup runs first, so the placements below override any placement it made. The
        /// turn-end button is reparented under the status panel's AnchorB/PPPanel, and the common
        /// panel gets a fixed local position.
        /// </summary>
        public override void Setup(GameObject statusPanel,
            GameObject uiContainer,
            GameObject btlContainer,
            GameObject battle3DContainer)
        {
            base.Setup(statusPanel, uiContainer, btlContainer, battle3DContainer);

            // Set these dynamically, because we have a different structure
            this.TurnEndBtn.transform.SetParent(statusPanel.transform.Find("AnchorB").Find("PPPanel").transform);
            this.TurnEndBtn.transform.localPosition = new Vector3(176.8f, -7.5f, 0f);
            this.CommonPanel.transform.localPosition = new Vector3(-140f, -160f, 0f);

            // Starts with no selection in progress. While a selection is in progress,
            // ShowDetailPanel refuses detail requests outside watch mode.
            IsSelecting = false;

            // iPhoneでノッチにかかってしまうので手札とボタンの位置を補正する
            if (UIManager.IsIphoneX)
            {
                // On iPhone X the hand is raised by 22 pixels through its UIAnchor, but only when
                // that component exists. The common panel is moved further left, from x -140 to x
                // -410.
                var anchor = HandDeck.GetComponent<UIAnchor>();
                if (anchor != null)
                {
                    anchor.pixelOffset = new Vector2(0f, 22f);
                    anchor.enabled = true;
                }
                CommonPanel.transform.localPosition = new Vector3(-410f, -160f, 0f);
            }
        }

        /// <summary>
        /// Drops all queued play visuals at once, not through a Vfx.
        /// </summary>
        public override void ClearPlayQueue()
        {
            PlayQueueView.ForceClearPlayQueue();
        }

        public override void ShowCommonPanel()
        {
            CommonPanel.SetActive(true);
        }

        // 通常版
        public override void RegisterPlayCard(BattleCardBase actCard)
        {
            // 　出すための画面処理
            HandView.HideCardFromView(actCard.BattleCardView);
            // Marks a selection in progress after hiding the played card from the hand. Detail
            // panels stay blocked until DisableSettingFlag or UpdateHandsSelectState clears the
            // flag.
            IsSelecting = true;
        }

        // スキル/進化版
        public override void DisableSettingFlag()
        {
            IsSelecting = false;
        }

        /// <summary>
        /// Always returns the player's side log control, whatever isSkillTargetSelect is.
        /// </summary>
        public override SideLogControl GetSideLogControl(bool isSkillTargetSelect)
        {
            return this.BattleMgr.PSideLogControl;
        }

        public override VfxBase StartShowChoice(BattleCardBase actCard, SkillBase choiceSkill, List<BattleCardBase> choiceCards, bool isEvol, BattleCardBase accelerateCard)
        {
            // OnSelect fires before the base builds the choice Vfx, so listeners react before the
            // choice visuals are queued.
            this.OnSelect.Call();
            return base.StartShowChoice(actCard, choiceSkill, choiceCards, isEvol, accelerateCard);
        }
        
        public override VfxBase StartShowSelect(BattleCardBase actCard, SkillBase skill, IEnumerable<BattleCardBase> selectableCards, bool isEvol)
        {
            // As with StartShowChoice, OnSelect is raised before the base creates the selection
            // Vfx.
            this.OnSelect.Call();
            return base.StartShowSelect(actCard, skill, selectableCards, isEvol);
        }

        public override VfxBase UpdateHandsSelectState(bool isSelecting)
        {
            // The flag and the per-card refresh are wrapped in an InstantVfx. They take effect
            // when the Vfx manager reaches them, in order with other queued visuals, not when this
            // method returns.
            return InstantVfx.Create(() =>
            {
                IsSelecting = isSelecting;
                foreach (var card in _battlePlayer.HandCardList)
                {
                    // Any forced arrow suppression is cleared before movability is recomputed, so
                    // each hand card's arrows follow its current playability again.
                    card.BattleCardView.areArrowsForcedOff = false;
                    card.BattleCardView.UpdateMovability();
                }
            });
        }

        /// <summary>
        /// _choiceButtons, SelectCardList and _choiceCheck are parallel lists that share one index.
        /// When no button is under the touch, card and check are set to null and button keeps the
        /// value passed in.
        /// </summary>
        public void GetCardSelectedWithButton(Camera camera, ref UIButton button, ref BattleCardBase card, ref GameObject check)
        {
            var selectedObject = TouchControl.FindTouchPositionObject(_choiceButtons, camera);
            if (selectedObject == null)
            {
                card = null;
                check = null;
                return;
            }

            // The hit button's position picks the matching card and check. For example, a hit on
            // the third button gives index 2, which selects SelectCardList[2] and _choiceCheck[2].
            var index = _choiceButtons.FindIndex(g => g == selectedObject);

            button = selectedObject.GetComponent<UIButton>();
            card = SelectCardList[index];
            check = _choiceCheck[index];
        }

        /// <summary>
        /// deselectionItem lists the popups to keep. Every tracked popup whose Item is not in that
        /// list is closed.
        /// </summary>
        public void ClearDifferentiatePopUp(List<BattleDialogItem> deselectionItem)
        {
            //リトしてすぐにアラートを出すとここでnullExceptionになるので調整
            if (PopUpPanelList.Count > 0)
            {
                for (int index = 0; index < PopUpPanelList.Count; index++)
                {
                    bool isSelection = false;
                    foreach (BattleDialogItem item in deselectionItem)
                    {
                        if (PopUpPanelList[index].Item == item)
                        {
                            isSelection = true;
                            break;
                        }
                    }
                    if (isSelection == false)
                    {
                        PopUpPanelList[index].Close();
                    }
                }
            }
        }

        public void LockOnAttackTarget(BattleCardBase Attacker, BattleCardBase Target)
        {
            // The arrow-select sound plays only when the target changes, so hovering the same
            // target again is silent. The lock-on effect and OnLockOn still fire on every call
            // whose current target is not null.
            if (Target != m_CurrentTarget)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_ARROW_SELECT);
                m_CurrentTarget = Target;
            }

            if (m_CurrentTarget!=null)
            {
                LockOnEffectOn(Target);
                this.OnLockOn.Call();
            }
        }

        public override void ReleaseLockOnTarget()
        {
            // OnReleaseLockOn is raised before the target is cleared and the effect stopped, so
            // listeners can still read the old target.
            this.OnReleaseLockOn.Call();
            m_CurrentTarget = null;
            LockOnEffectOff();
        }

        public void ReverseDetailCard()
        {
            // 現在詳細パネルで表示中なのはどれか
            GameObject obj = null;
            // Chooses the panel to flip: the normal detail panel if active, otherwise the skill
            // panel if active, otherwise the field panel.
            if (this.BattleMgr.DetailMgr.DetailNormal.activeSelf)
            {
                obj = this.BattleMgr.DetailMgr.DetailNormal;
            }
            else if (this.BattleMgr.DetailMgr.DetailSkill.activeSelf)
            {
                obj = this.BattleMgr.DetailMgr.DetailSkill;
            }
            else
            {
                obj = this.BattleMgr.DetailMgr.DetailField;
            }

            isDetailRotating = true;                
            // The flip runs as an immediate Vfx. isDetailRotating stays true until
            // DetailReverseOver is called.
            this.BattleMgr.VfxMgr.RegisterImmediateVfx<VfxBase>(new ReverseCardVfx(obj));
        }

        public void DetailReverseOver()
        {
            isDetailRotating = false;
        }
        
        public void ShowDetailPanel(BattleManagerBase battleMgrBase, OperateMgr operateMgr, BattleCardBase card,
                                    DetailPanelControl.ShowRequest showRequest, BattleLogItem.CardTextureOption textureOption = BattleLogItem.CardTextureOption.Null,
                                    bool isRobBuff = false, string divergenceId = "")
        {
            // Outside custom-mouse mode, the main detail panel is placed with right set to false
            // before any other check runs.
            if (!BattleManagerBase.UseCustomMouse)
            {
                // バトル画面詳細カードの表示位置を調整する
                this.BattleMgr.DetailMgr.DetailPanelControl.SetScreenPosition(false);
            }
            bool isLogCard = DetailPanelControl.ShowRequest.BATTLELOG == showRequest;
            bool isDestroyOrDeckCardList = DetailPanelControl.IsDestroyOrDeckCardList(showRequest);
            bool isBuff = DetailPanelControl.ShowRequest.BUFF_DETAIL == showRequest;
            // Battle log, destroyed or deck card lists, and buff detail bypass the touch and
            // location checks below.
            bool raiseCanDetailFlag = isLogCard || isDestroyOrDeckCardList || isBuff;
            

            // && binds tighter than ||, so this reads: watch mode, or (not selecting and (bypass
            // request, or (touchable and isDetailAble))). For example, a BATTLELOG request while
            // not selecting opens even when touch is blocked. Any request is refused while
            // IsSelecting is true, unless in watch mode.
            if (GameMgr.GetIns().IsWatchBattle || !IsSelecting && ( raiseCanDetailFlag || IsTouchable() && isDetailAble(card, showRequest)))
            {
                this.ShowDetailCommon(battleMgrBase, operateMgr, new List<BattleCardBase>() { card }, showRequest, textureOption, isRobBuff, divergenceId);
            }
        }
        
        /// <summary>
        /// Shared path for one or many cards. It raises OnOpenDetailPanel, records the first card,
        /// computes keyword button flags, hooks hide handlers and then calls OpenCardDetailList. An
        /// empty list returns before any event fires.
        /// </summary>
        void ShowDetailCommon(BattleManagerBase battleMgrBase, OperateMgr operateMgr, List<BattleCardBase> cards, DetailPanelControl.ShowRequest showRequest,
                                         BattleLogItem.CardTextureOption textureOption = BattleLogItem.CardTextureOption.Null,
                                         bool isRobBuff = false, string divergenceId = "")
        {
            if (cards.Count == 0)
            {
                return;
            }
            this.OnOpenDetailPanel.Call();
            
            // BUFF_DETAIL records the first card as the sub-panel card; every other request
            // records it as the main detail card.
            if (DetailPanelControl.ShowRequest.BUFF_DETAIL == showRequest)
            {
                SubDetailOpenCard = cards[0];
            }
            else
            {
                DetailOpenCard = cards[0];
            }

            // キーワードチェック
            var keyBtn = cards.Select(x => false).ToList();
            for (int i = 0; i < cards.Count; i++)
            {
                var kwList = BattleKeywordInfoListMgr.GetKeywords(cards[i].BaseParameter);// 発動条件と効果があったらBattleKeywordInfoListMgr.GetKeywordsを使う
                foreach (string keyword in kwList)
                {
                    if (Data.Master.BattleKeyWordDic.ContainsKey(keyword))
                    {
                        keyBtn[i] = true;
                        break;
                    }
                }
            }
            
            // キーワードパネルのボタン表示制御
            IDetailPanelControl target = DetailPanelControl.ShowRequest.BUFF_DETAIL == showRequest ? BattleMgr.DetailMgr.SubDetailPanelControl : BattleMgr.DetailMgr.DetailPanelControl;
            target.SetKeyBtnActive(keyBtn);

            // 詳細パネルのイベントを設定。
            target.OnHideOneTime += DetailPanelSelectEffectOff;
            target.OnHideOneTime += StopBattleLogSelectDetailPanelEffect;
            
            if (DetailPanelControl.ShowRequest.BUFF_DETAIL == showRequest)
            {
                // The attack-display handler comes from the card recorded a few lines above, so
                // that assignment must come before this subscription.
                target.OnHideOneTime += SubDetailOpenCard.BattleCardView.HideAttackFinished;
            }
            else
            {
                target.OnHideOneTime += DetailOpenCard.BattleCardView.HideAttackFinished;
            }
            
            OpenCardDetailList(battleMgrBase, operateMgr, cards, showRequest, isRobBuff, textureOption, divergenceId);
        }

        /// <summary>
        /// Multi-card entry point. Apart from rejecting an empty list, it skips the selection,
        /// touch and location checks of ShowDetailPanel. It uses the default texture option, no
        /// rob-buff and an empty divergence id.
        /// </summary>
        public void ShowDetailPanelList(BattleManagerBase battleMgrBase, OperateMgr operateMgr, List<BattleCardBase> cards, DetailPanelControl.ShowRequest showRequest)
        {
            if (cards.Count == 0) { return; }
            if (!BattleManagerBase.UseCustomMouse)
            {
                // バトル画面詳細カードの表示位置を調整する
                this.BattleMgr.DetailMgr.DetailPanelControl.SetScreenPosition(false);
            }

            this.ShowDetailCommon(battleMgrBase, operateMgr, cards, showRequest);
        }

        public void CallOnOpenEvolveDialoguePanel()
        {
            // Lets outside code raise OnOpenEvolveDialoguePanel, since the event can only be
            // invoked from inside this class.
            this.OnOpenEvolveDialoguePanel.Call();
        }

        /// <summary>
        /// Same keyword test as ShowDetailCommon, for a bare CardParameter. It returns true at the
        /// first keyword that is a key in BattleKeyWordDic, and false for an empty keyword list.
        /// </summary>
        public static bool HasKeyword(CardParameter cardParameter)
        {
            var kwList = BattleKeywordInfoListMgr.GetKeywords(cardParameter);// 発動条件と効果があったらBattleKeywordInfoListMgr.GetKeywordsを使う 最初の要素は発動条件
            var hasKeyword = false;// キーワードチェック
            foreach (string keyword in kwList)
            {
                if (Data.Master.BattleKeyWordDic.ContainsKey(keyword))
                {
                    hasKeyword = true;
                    break;
                }
            }

            return hasKeyword;
        }
        #endregion
        #region 詳細パネル_

        /// <summary>
        /// Hides the main panel, then always tries the sub panel. Each is hidden only if a card is
        /// recorded, and that card is cleared, so calling this again does nothing.
        /// </summary>
        public void HideDetailPanel()
        {
            if (DetailOpenCard != null)
            {
                BattleMgr.DetailMgr.HideDetailPanel(DetailOpenCard);
                DetailOpenCard = null;
            }
            HideSubDetailPanel();
        }

        public void HideSubDetailPanel()
        {
            if (SubDetailOpenCard != null)
            {
                BattleMgr.DetailMgr.HideSubDetailPanel(SubDetailOpenCard);
                SubDetailOpenCard = null;
            }
        }

        public BattleCardBase GetDetailCard()
        {
            return DetailOpenCard;
        }

        /// <summary>
        /// 複数カード版
        /// </summary>
        /// <param name="cards"></param>
        /// <param name="showRequest"></param>
        void OpenCardDetailList(BattleManagerBase battleMgrBase, OperateMgr operateMgr, List<BattleCardBase> cards, DetailPanelControl.ShowRequest showRequest, bool isRobBuff,
                                BattleLogItem.CardTextureOption textureOption = BattleLogItem.CardTextureOption.Null, string divergenceId = "")
        {
            if (cards.Count == 0)
            {
                return;
            }
            DetailOpenCard = cards[0];

            // スキル詳細は別のところを使用する
            if (showRequest == DetailPanelControl.ShowRequest.BUFF_DETAIL)
            {
                // The sub panel receives the caller's textureOption. The main panel below always
                // gets CardTextureOption.Null.
                this.BattleMgr.DetailMgr.SubDetailPanelControl.ShowList(battleMgrBase, operateMgr, cards, showRequest, isRobBuff, textureOption, divergenceId);
            }
            else
            {
                this.BattleMgr.DetailMgr.DetailPanelControl.ShowList(battleMgrBase, operateMgr, cards, showRequest, isRobBuff, BattleLogItem.CardTextureOption.Null, divergenceId);
            }

            // バトルログ、壊されたカード、デッキのカード一覧は選択状態エフェクトはないので表示しない
            // 進化先一覧、スキル対象選択、マリガン画面はオブジェクトのレイヤーがそもそも違うため、別の場所で
            if (showRequest != DetailPanelControl.ShowRequest.EVOLUTION_SELECT
                && showRequest != DetailPanelControl.ShowRequest.BATTLELOG
                && !DetailPanelControl.IsDestroyOrDeckCardList(showRequest)
                && showRequest != DetailPanelControl.ShowRequest.BUFF_DETAIL)
            {
                // Earlier select effects are stopped first, so only the cards in this list carry
                // one. Each card then gets its own effect.
                DetailPanelSelectEffectOff();
                for (int i = 0; i < cards.Count; ++i)
                {
                    Effect effect = DetailPanelSelectEffectOn(cards[i]);

                    // バトラーのスキル選択のときは、
                    // レイヤーがバトルではないのでエフェクトを上に表示する必要がある
                    if (showRequest == DetailPanelControl.ShowRequest.CHOICE)
                    {
                        effect.gameObject.SetLayer(cards[i].BattleCardView.GameObject.layer, true);
                    }
                }
            }
        }
        #endregion
        
        #region スキル
        public void SetDetailScreenPosition(bool right)
        {
            // Moves the main detail panel to the right side when right is true, otherwise to the
            // left.
            this.BattleMgr.DetailMgr.DetailPanelControl.SetScreenPosition(right);
        }

        /// <summary>
        /// スキル矢印処理開始
        /// </summary>
        /// <param name="attackCard"></param>
        /// <param name="arrowHead"></param>
        public void DragArrowStart(BattleManagerBase battleMgr, BattleCardBase attackCard, GameObject arrowHead)
        {
            // The arrow start and the attack voice run in parallel. The voice part is itself
            // sequential, so playback waits for the voice resource to load. IsEvolution chooses
            // which attack voice plays.
            var battleCardView = attackCard.BattleCardView;
            
            VfxBase startArrowMoveVfx = new StartArrowMoveVfx(battleMgr, attackCard.BattleCardView.CardWrapObject, arrowHead, true);
            var playVoice = SequentialVfxPlayer.Create(new WaitLoadVoiceResourceVfx(battleCardView, battleCardView.VoiceInfo.VoiceId),
                new PlayCRISoundVfx(battleCardView, battleCardView.VoiceInfo.GetAttackVoice(attackCard.IsEvolution).Voice));
            
            this.BattleMgr.VfxMgr.RegisterImmediateVfx(ParallelVfxPlayer.Create(startArrowMoveVfx, playVoice));
        }

        public void DragArrowStart(BattleManagerBase battleMgr, GameObject startObject, GameObject arrowHead, bool isTargettingEnemy = true)
        {
            // Overload for any start object, with no voice. isTargettingEnemy is passed through,
            // while the card overload always passes true.
            VfxBase startArrowMoveVfx = new StartArrowMoveVfx(battleMgr, startObject, arrowHead, isTargettingEnemy);

            this.BattleMgr.VfxMgr.RegisterImmediateVfx(startArrowMoveVfx);
        }
        

        /// <summary>
        /// スキル矢印処理
        /// </summary>
        /// <param name="arrowHead"></param>
        /// <param name="pos"></param>
        public void DragArrow(BattleManagerBase battleMgr, GameObject arrowHead, Vector3 pos)
        {
            // Called on each drag update. Each call queues one immediate Vfx that moves the arrow
            // head to pos.
            VfxBase arrowMoveVfx = new AttackArrowMoveVfx(battleMgr, arrowHead, pos);
            
            this.BattleMgr.VfxMgr.RegisterImmediateVfx(arrowMoveVfx);
        }
#endregion
        #region ドラッグ移動
        public void MoveCardStart(BattleCardBase moveCard, bool isEffectAndSoundOn)
        {
            // Ignored while touch is blocked. In that case no Vfx is queued and OnStartMoveCard is
            // not raised.
            if (!IsTouchable())
            {
                return ;
            }
            
            var parallelVfx = ParallelVfxPlayer.Create();
            parallelVfx.Register(new StartCardMoveVfx(moveCard, (BattlePlayer) _battlePlayer, isEffectAndSoundOn));

            this.BattleMgr.VfxMgr.RegisterImmediateVfx(parallelVfx);
            this.OnStartMoveCard.Call();
        }

        public void MoveOverPlayLine(bool isOver)
        {
            // Raises OnMoveOverPlayLine when the drag crosses the play line and
            // OnCancelMoveOverPlayLine when it moves back.
            if (isOver)
            {
                OnMoveOverPlayLine.Call();
                return;
            }

            OnCancelMoveOverPlayLine.Call();
        }

        public void MoveCard(BattleCardBase hitCard, Vector3 pos)
        {
            // The card builds its own move Vfx toward pos, and it is queued to run at once.
            this.BattleMgr.VfxMgr.RegisterImmediateVfx(hitCard.Moving(pos));
        }

        public void MoveCardCancel(BattleCardBase hitCard, Vector3 position, Quaternion rotation, bool IsPress)
        {
            var parallelVfx = ParallelVfxPlayer.Create();
            parallelVfx.Register(new StopCardMoveVfx(hitCard, position, rotation));

            // Only a press-driven cancel refreshes hand playability and raises OnCancelMoveCard.
            // The event fires at call time, while the playability refresh waits until the parallel
            // Vfx runs.
            if (IsPress)
            {
                parallelVfx.Register(InstantVfx.Create(() => 
                {
                    this._battlePlayer.UpdateHandCardsPlayability(false);
                }));
                this.OnCancelMoveCard.Call();
            }

            this.BattleMgr.VfxMgr.RegisterImmediateVfx(parallelVfx);
        }

        public void CancelCardDrag(BattleCardBase cardBeingDragged)
        {
            var battlePlayer = BattleMgr.BattlePlayer;

            // A card that is no longer in the hand (IndexOf gives -1) is left as it is.
            var hitCardIndex = battlePlayer.HandCardList.IndexOf(cardBeingDragged);
            if (hitCardIndex == -1)
            {
                return;
            }

            // The resting pose comes from the card's hand slot. For example, index 2 returns to
            // GetHandCardPos(2), rotated by the Euler angles of GetHandCardRot(2). This path
            // always counts as a press cancel.
            var position = battlePlayer.HandControl.GetHandCardPos(hitCardIndex);
            var rotation = Quaternion.Euler(battlePlayer.HandControl.GetHandCardRot(hitCardIndex));

            this.MoveCardCancel(cardBeingDragged, position, rotation, true);
        }

        public void CardMoveEffectSwitch(bool on)
        {
            // Turning on works only while touchable. A request to turn on while touch is blocked
            // falls into the else branch, which clears the reference and stops the effect.
            if (on && this.IsTouchable())
            {
                CardMoveEffect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CARD_MOVE_1).GetGameObjIns();
            }
            else
            {
                this.CardMoveEffect = null;
                GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_CARD_MOVE_1);
            }
        }

        public void HideModeEffect(bool on)
        {
            // Shows or hides the existing effect object without stopping the effect.
            CardMoveEffect.SetActive(on);
        }

        public bool IsMoving()
        {
            // Returns true as soon as any hand card reports it is moving. An empty hand gives
            // false.
            foreach (BattleCardBase card in _battlePlayer.HandCardList)
            {
                if (card.BattleCardView.GetIsOnMove())
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
        
        #region エフェクトと詳細パネルのマスク

        public void OffNotHideAndNotCreate()
        {
            // Delegates only when a panel manager exists; otherwise nothing happens.
            if (this.PanelMgr != null)
            {
                this.PanelMgr.OffNotHideAndNotCreate();
            }
        }


        // ロックオンエフェクト
        public void LockOnEffectOn(BattleCardBase SelectCard )
        {
            // A showing alert is dismissed first. The target effect is then started at the card's
            // wrap object position and attached to that object.
            if (IsShowingAlert())
            {
                this.PanelMgr.AlertActionFalse();
            }
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CARD_TARGET_1, SelectCard.BattleCardView.CardWrapObject.transform.position, SelectCard.BattleCardView.CardWrapObject); //On
        }

        // バトルログ、壊されたカード一覧、デッキのカード一覧からのエフェクト
        public Effect DetailPanelSelectEffectOn(BattleCardBase selectedCard)
        {
            var effect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_CARD_TARGET_3, selectedCard.BattleCardView.CardWrapObject.transform.position, selectedCard.BattleCardView.CardWrapObject);
            // In watch mode the effect takes the card's own layer. Otherwise the first effect
            // keeps its default layer and records it, and later effects are moved onto that
            // recorded layer.
            if (GameMgr.GetIns().IsWatchBattle)
            {
                effect.gameObject.SetLayer(selectedCard.BattleCardView.GameObject.layer, true);
            }
            else if (_detailEffectSavedLayer.HasValue)
            {
                effect.gameObject.SetLayer(_detailEffectSavedLayer.Value, true);
            }
            else
            {
                _detailEffectSavedLayer = effect.gameObject.layer;
            }
            return effect;
        }
        public void StopBattleLogSelectDetailPanelEffect()
        {
            // バトルログでカードが消えるときに詳細表示しているとエフェクトがもとの位置に残ってしまうので削除する
            GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_UI_TARGET_3);
        }
        public void DetailPanelSelectEffectOff()
        {
            GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_CARD_TARGET_3);
        }

        #endregion

        #region 詳細表示判断

        public bool isDetailAble(BattleCardBase card, DetailPanelControl.ShowRequest showRequest)
        {
            // Decides in stages. Field cards qualify. Hand cards qualify if they are the player's
            // own or in watch mode. Admin watch lets any off-field card qualify on MULLIGAN
            // requests.
            bool isDetailAble = false;// 条件クリアするとtrueになる

            if (card.IsInplay)
            {// 場にあるカードなら詳細表示可能
                isDetailAble = true;
            }
            else
            {
                // カードがある場所が手札ならさらに条件
                if (card.IsInHand)
                {
                    if (card.IsPlayer // 手札が自分
                        || GameMgr.GetIns().IsWatchBattle)// ワッチ
                    {
                        isDetailAble = true;
                    }
                }

                // 管理者が見ている時点で無条件でカードは尋ねる(今の所手札限定)
                if (GameMgr.GetIns().IsAdminWatch && showRequest == DetailPanelControl.ShowRequest.MULLIGAN) isDetailAble = true;
            }

            // ワッチモードの条件
            if (!card.IsInplay && OCFastCompetitionManager.GetInstance().IsWatchBattle && !GameMgr.GetIns().IsAdmin)
            {
                // 両方観戦
                if (OCFastCompetitionManager.GetInstance().OCFastWatchType == OCFastCompetitionManager.RoomWatchType.BOTH)
                {
                    isDetailAble = true;
                }
                else if (OCFastCompetitionManager.GetInstance().OCFastWatchType == OCFastCompetitionManager.RoomWatchType.ENEMY_HAND)
                {
                    isDetailAble = false;
                }
            }

            // The card's own display conditions must hold as well. For example, an opponent's hand
            // card in a normal match fails the location stage and returns false.
            return isDetailAble && card.AreCanShowDetailConditionsFulfilled;
        }
        public bool IsDetailOn()
        {
            // Returns false when no main detail panel control exists, instead of reading IsShow.
            if (BattleMgr.DetailMgr.DetailPanelControl == null)
            {
                return false;
            }

            return BattleMgr.DetailMgr.DetailPanelControl.IsShow;
        }
        public bool IsFieldDetailOn()
        {
            bool ret = false;
            // True only when a detail card is recorded and that card is on the field.
            if (DetailOpenCard != null
                && DetailOpenCard.IsInplay)
            {
                ret = true;
            }
            return ret;
        }
        #endregion

        #region 自分ターンの処理

        // ターンエンド
        public void ShowTurnEndDialog(GameObject return_obj = null)
        {
            var systemText = Data.SystemText;
            string text = Data.SystemText.Get("Battle_0110");
            // A different message is used when the player still has cards that can attack.
            if (this.BattleMgr.BattlePlayer.CheckAttackableCards())
            {
                text = Data.SystemText.Get("Battle_0132");
            }

            SoundMgr.PlaySe(Se.TYPE.SYS_TURN_END_CONFIRM);
            
            var dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel(systemText.Get("Dia_Battle_001_Title"));
            dialog.SetText(text, false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(systemText.Get("Dia_Battle_001_Button"), null, null, null);    // キャンセルは共通テキストなので変更しない
            // The first button sends the "TurnEndConfirm" message to return_obj.
            dialog.SetReturnMsg(return_obj, "TurnEndConfirm", "", "", "", "");

            // While this blocking Vfx is unfinished, IsTouchable returns false, so drags and most
            // detail requests are refused behind the dialog. OnClose ends it.
            var canNotTouchVfx = new CanNotTouchCardVfx(true, false);
            BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx(canNotTouchVfx);
            // ダイアログ閉じた際の処理を登録
            dialog.OnClose += () =>
            {
                canNotTouchVfx.End(false);
            };

            // The first button's click sound is turned off. The confirm sound already played when
            // the dialog opened.
            dialog.ClickSe_Btn1 = Se.TYPE.NONE;

            AddPopUpPanel(dialog, BattleDialogItem.TurnEnd);
        }

        public void ShowPlayerTurnEnd(bool isAuto = false)
        {
            var parallelVfx = ParallelVfxPlayer.Create();
            // A manual end shows CMN_UI_TURN_1 at the button and an automatic end shows
            // CMN_UI_TURN_4. In both cases the sound and hiding the button are queued in the same
            // parallel batch.
            if (!isAuto)
            {
                parallelVfx.Register(InstantVfx.Create(() =>
                {
                    GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_UI_TURN_1,
                        this.TurnEndButtonUI.GetBtnPosition(), null);
                }));
            }
            else
            {
                parallelVfx.Register(InstantVfx.Create(() =>
                {
                    GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_UI_TURN_4,
                        this.TurnEndButtonUI.GetBtnPosition(), null);
                }));
            }
            parallelVfx.Register(InstantVfx.Create(() =>
            {
                this.SoundMgr.PlaySe(Se.TYPE.SYS_TURN_END);
                this.TurnEndButtonUI.HideBtn();
            }));

            this.BattleMgr.VfxMgr.RegisterImmediateVfx(parallelVfx);
        }

        public virtual void ShowTurnEndPulseEffect()
        {
            this.TurnEndButtonUI.EnableEndTurnPulsateEffect();
        }

        public virtual VfxBase HideTurnEndPulseEffect()
        {
            this.TurnEndButtonUI.DisableEndTurnPulsateEffect();
            // The pulse is turned off at once, so the NullVfx returned leaves nothing to play.
            return NullVfx.GetInstance();
        }

        public virtual void ShowTurnEndButton(bool showEffect = true)
        {
            // The pulse on the button shows only when showEffect is true and every
            // OnCheckImmediateTurnEnd handler agrees.
            this.TurnEndButtonUI.ShowBtn(showEffect && this.CanPlayerEndTurnImmediately, "");
        }

        public void ForceShowTurnEndButton()
        {
            // Unlike ShowTurnEndButton, this first reactivates the button object, so it works even
            // after the button was deactivated.
            this.TurnEndBtn.gameObject.SetActive(true);
            this.TurnEndButtonUI.ShowBtn(this.CanPlayerEndTurnImmediately, "");
        }

        public void UpdateTurnEndPulseEffect()
        {
            // The pulse needs both an immediate end to be allowed and the player's own turn;
            // otherwise it is turned off.
            if (this.CanPlayerEndTurnImmediately && _battlePlayer.IsSelfTurn)
            {
                this.ShowTurnEndPulseEffect();
            }
            else
            {
                this.HideTurnEndPulseEffect();
            }
        }

        public void ShowKeyPanel(int page)
        {
            this.BattleMgr.DetailMgr.DetailPanelControl.ShowKeySubPanel(page);
        }

        public void HideKeyPanel()
        {
            this.BattleMgr.DetailMgr.DetailPanelControl.HideKeySubPanel();
        }

        public DialogBase CreateKeyPanel(BattleCardBase card, UILabel label, CardMaster.CardMasterId cardMasterId)
        {
            // Builds the panel only while a detail card is open. The text joins the normal and
            // evolved skill descriptions of the passed card. The dialog is tracked as a Skill
            // popup; with no open card the result is null.
            if (DetailOpenCard != null)
            {
                DialogBase dialog = CreateKeyPanel(card.SkillDescription(false, false, false, "") + card.EvoSkillDescription(false, false, false, ""), label, cardMasterId);
                AddPopUpPanel(dialog, BattleDialogItem.Skill);
                return dialog;
            }
            return null;
        }

        public static DialogBase CreateKeyPanel(string skillDescription, UILabel label, CardMaster.CardMasterId cardMasterId)
        {
            // Keywords are taken from the description text. The label, if given, marks which
            // keyword to scroll to.
            var skills = BattleKeywordInfoListMgr.GetKeywords(skillDescription);
            return CreateKeywordsPanel_Inner("Common_0119", (info => info.SetKeywordInfos(skills, cardMasterId)), label);
        }

        /// <summary>
        /// クラスエフェクトヘルプ
        /// </summary>
        /// <returns></returns>
        public static DialogBase CreateClassEffectPanel(List<string> keyWordList, CardMaster.CardMasterId cardMasterId)
        {
            // An empty keyword list gives null instead of an empty dialog.
            if (keyWordList.Count != 0)
            {
                var dialog = CreateKeywordsPanel_Inner("Common_0119", (info => info.SetKeywordInfos(keyWordList, cardMasterId)));
                dialog.SetPanelDepth(CLASS_EFFECT_DIALOG_DEPTH);
                // Reapplied after SetPanelDepth, so the keyword scroll view stays one depth above
                // the dialog's new depth.
                dialog.InsideObject.GetComponent<BattleKeywordInfoListMgr>().ScrollView.GetComponent<UIPanel>().depth = dialog.GetComponent<UIPanel>().depth + 1;    // キーワードの表示
                return dialog;
            }
            return null;
        }

        static DialogBase CreateKeywordsPanel_Inner(string titleTextID, Action<BattleKeywordInfoListMgr> funcSetup, UILabel label = null)
        {
            var dialog = UIManager.GetInstance().CreateDialogClose(false);

            GameMgr.GetIns().GetPrefabMgr().Load("Prefab/UI/SkillInfo/SkillInfoList");
            // The prefab is loaded before Get, then instantiated as a child of the dialog.
            var obj = NGUITools.AddChild(dialog.gameObject, GameMgr.GetIns().GetPrefabMgr().Get("Prefab/UI/SkillInfo/SkillInfoList"));  //先に作っておくが、初期位置問題あり
            var info = obj.GetComponent<BattleKeywordInfoListMgr>();
            // funcSetup fills the list before SetKeyWordView runs. Focusing looks the pressed
            // keyword up in the list's name list, so the list must already be filled.
            funcSetup(info);
            dialog.SetObj(obj);
            obj.GetComponent<BattleKeywordInfoListMgr>().ScrollView.GetComponent<UIPanel>().depth = dialog.GetComponent<UIPanel>().depth + 1;    // キーワードの表示
            info.SetScrollView(dialog);

            // 選択したキーワードにフォーカスを与える。
            if (label != null)
            {
                // The out results are not needed; only the focus callback that SetKeyWordView
                // registers matters here.
                string unusedText;
                int unusedIndex;
                int unusedLeng;

                SetKeyWordView(label, info, out unusedText, out unusedIndex, out unusedLeng);
            }

            dialog.SetSize(DialogBase.Size.S);
            dialog.SetTitleLabel(Data.SystemText.Get(titleTextID));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.NONE);

            return dialog;
        }

        /// <summary>
        /// TextLabelに記述されたキーワードを検出して処理する
        /// </summary>
        static void SetKeyWordView(UILabel label, BattleKeywordInfoListMgr keywordInfo, out string keywordText, out int startIndex, out int endIndex, ZenvalorInfoList ntInfo = null)
        {
            // Finds the keyword span under the last touch point and returns its bounds and its
            // tag-free text. When a list is given, it also registers a callback that scrolls to
            // that keyword. A label with no keyword spans returns empty text and zeros.
            string text = label.text;
            startIndex = endIndex = 0;

            string inText = text;
            List<int[]> liIndex = new List<int[]>();
            // キーワードのindex取得
            liIndex = GetKeyWordIndexList(inText);
            if (liIndex.Count == 0)
            {
                keywordText = string.Empty;
                startIndex = endIndex = 0;
                return;
            }
            // The hit character index is looked up only within the spans. If several spans contain
            // it, the last one wins. If none does, both bounds stay 0.
            int hitCharacterIndex = label.GetCharacterIndexAtPositionRangeSpecification(UICamera.lastHit.point, liIndex);
            int keywordStartIndex = 0;
            int keywordEndIndex = 0;
            foreach (int[] index in liIndex)
            {
                if (index[0] <= hitCharacterIndex && index[1] >= hitCharacterIndex)
                {
                    keywordStartIndex = index[0];
                    keywordEndIndex = index[1];
                }
            }
            startIndex = keywordStartIndex;
            endIndex = keywordEndIndex;
            // Both ends are inclusive. For example, start 4 and end 20 take 17 characters.
            string searchText = inText.Substring(keywordStartIndex, keywordEndIndex - keywordStartIndex + 1);
            keywordText = searchText;

            // Removes bracketed tags whose content has no u or b (such as color codes and [-]) and
            // [u], [/u], [b], [/b]. For searchText the whole pattern is optional with \n? at the
            // end, so every line break is removed too. For example, "[u][ffcd45]Foo[-][/u]"
            // becomes "Foo".
            keywordText = Regex.Replace(keywordText, "(\\[[^ub\\]]*\\])?(\\[/?[ub]\\])?", "");
            searchText = Regex.Replace(searchText, "(\\[[^ub\\]]*\\])?(\\[/?[ub]\\])?\\n?", "");
            if (keywordInfo != null)
            {
                // スカーレット不具合対応 ver1.53.6以降キーワードを修正した為課題言語のスキルが正しく反応しないので
                // 言語ごとに使用していたキーワードを/*Battle_keyword_によるキーワード説明*/のキーワードに変換して選択したキーワードをハイライトさせる
                searchText = Data.Master.BattleKeywordReplaceDic.GetValueOrDefault(searchText, searchText);

                // The last matching name wins. With no match the index stays 0, so the first entry
                // gets focus.
                var keywords = keywordInfo.GetKeyWordNameList();
                int keyWordNumber = 0;
                for (int i = 0; i < keywords.Count; i++)
                {
                    if (keywords[i] == searchText)
                    {
                        keyWordNumber = i;
                    }
                }
                // Runs only after the list has rebuilt its table, so entry positions are final
                // when the scroll position is computed.
                keywordInfo.SetResetTableFinishAction(() =>
                {
                    // 縦幅計算をし、割合に直してKeyWordに選択したKeyWordNumber見やすい位置にセットする
                    var labelInfos = keywordInfo.GetSkillInfoList();
                    float scrollSizeY = 0f;
                    // Total height is the last entry's y plus its first child's y plus the view
                    // height. The focus is the chosen entry's offset from the first entry divided
                    // by that total. For example, entries at y 0 and 40, a last entry at 80 with a
                    // child at 20, and a view of 100 give 200, so entry 1 focuses at 40/200 = 0.2.
                    scrollSizeY = labelInfos[labelInfos.Count - 1].transform.localPosition.y + labelInfos[labelInfos.Count - 1].objs[0].transform.localPosition.y
                        + keywordInfo.GetScrollViewSizeY();

                    float pos = (labelInfos[keyWordNumber].transform.localPosition.y - labelInfos[0].transform.localPosition.y) / scrollSizeY;
                    keywordInfo.SetKeyWordFocus(pos);
                });
            }
            // In this branch searchText is compared without the replace-dictionary mapping, which
            // is applied only in the keywordInfo branch above.
            if (ntInfo != null)
            {
                var keywords = ntInfo.GetKeyWordNameList();
                int keyWordNumber = 0;
                for (int i = 0; i < keywords.Count; i++)
                {
                    if (keywords[i] == searchText)
                    {
                        keyWordNumber = i;
                    }
                }
                // Same focusing logic as above, for the ZenvalorInfoList variant.
                ntInfo.SetResetTableFinishAction(() =>
                {
                    // 縦幅計算をし、割合に直してKeyWordに選択したKeyWordNumber見やすい位置にセットする
                    var labelInfos = ntInfo.GetNtInfoList();
                    float scrollSizeY = 0f;
                    scrollSizeY = labelInfos[labelInfos.Count - 1].transform.localPosition.y + labelInfos[labelInfos.Count - 1].objs[0].transform.localPosition.y
                        + ntInfo.GetScrollViewSizeY();
                    // Same height and ratio calculation as the keywordInfo branch, using the
                    // entries of the info list.
                    float pos = (labelInfos[keyWordNumber].transform.localPosition.y - labelInfos[0].transform.localPosition.y) / scrollSizeY;
                    ntInfo.SetKeyWordFocus(pos);
                });
            }
        }

        /// <summary>
        /// テキストにあるキーワードの文字列の位置を取得するものです。（[b][/b,[u][/u]）
        /// １位にstartIndex、２位にendIndexが入ってます
        /// </summary>
        /// <param name="inText"></param>
        /// <returns></returns>
        private static List<int[]> GetKeyWordIndexList(string inText)
        {
            string text = inText;
            bool idFormat = false;
            // Each entry is {index of the opening '[', index of the closing ']'}. The second value
            // stays 0 until its closing tag is confirmed.
            List<int[]> liIndex = new List<int[]>();

            // A span counts as a keyword if its cleaned text is a key of BattleKeyWordDic or
            // appears among the values of BattleKeyWordDic and the NT keyword dictionary. Union
            // also removes duplicates.
            var keyWords = Data.Master.BattleKeyWordDic.Values.ToList();
            var keyWordsNt = Data.SystemText.GetNtKeyWordDic().Values.ToList();
            keyWords = keyWords.Union(keyWordsNt).ToList();

            // キーワードならtrue
            char type = 'u';
            // Only one tag letter is scanned: u in underline languages, b everywhere else.
            if (!IsKeyWordUnderLine())
            {
                type = 'b';
            }

            for (int i = 0; i < text.Length; ++i)
            {
                // A closing tag is found by looking back from ']' for the letter and '/'. The span
                // is closed only if an opening tag is still pending.
                if (text[i] == ']' && text[i - 1] == type && text[i - 2] == '/')
                {// [/?]　タグ終了子
                    if (idFormat)
                    {
                        idFormat = false;
                        // Length from the opening '[' to this ']' inclusive. For example,
                        // "[u]Foo[/u]" starting at 0 closes at 9, so the count is 10 and the
                        // cleaned text is "Foo".
                        int count = i - liIndex[liIndex.Count - 1][0] + 1;
                        string keyWordText = text.Substring(liIndex[liIndex.Count - 1][0], count);
                        keyWordText = Regex.Replace(keyWordText, "(\\[[^ub\\]]*\\])?(\\[/?[ub]\\])?\\n?", "");
                        
                        string keyWord = Data.Master.BattleKeywordReplaceDic.GetValueOrDefault(keyWordText, keyWordText);

                        // キーではない場合はコマンドされた、またはキーワードの座標を取得しないように処理する
                        if (keyWord != string.Empty)
                        {
                            if (Data.Master.BattleKeyWordDic.ContainsKey(keyWord) || keyWords.IndexOf(keyWord) >= 0)
                            {
                                // The span is kept with its end set to this ']'. continue skips
                                // the removal below.
                                liIndex[liIndex.Count - 1][1] = i;
                                continue;
                            }
                        }

                        // キーでなければ末尾の要素を削除
                        liIndex.RemoveAt(liIndex.Count - 1);
                    }
                }
                else
                {// [?] タグ開始子
                    if (text[i] == '[' && text[i + 1] == type)
                    {
                        // An opening tag is found when '[' is followed by the tag letter. Its
                        // start is pushed with an end of 0 for now.
                        idFormat = true;
                        liIndex.Add(new int[] { i, 0 });
                    }
                }
            }

            return liIndex;
        }
        public static List<string> GetKeyWordList(string inText)
        {
            // Returns the cleaned text of each keyword span in text order. Duplicates are kept.
            // The second pass also removes line breaks left by the first.
            List<string> keywordList = new List<string>();
            List<int[]> liIndex = GetKeyWordIndexList(inText);
            int startIndex;
            int endIndex;
            string keyWordText;
            for (int i = 0; i < liIndex.Count; ++i)
            {
                startIndex = liIndex[i][0];
                endIndex = liIndex[i][1];
                keyWordText = inText.Substring(startIndex, endIndex - startIndex + 1);
                keyWordText = Regex.Replace(keyWordText, "(\\[[^ub\\]]*\\])?(\\[/?[ub]\\])?", "");
                keyWordText = Regex.Replace(keyWordText, "(\\[[^ub\\]]*\\])?(\\[/?[ub]\\])?\\n?", "");
                keywordList.Add(keyWordText);
            }
            return keywordList;
        }

        static void ChangeKeyWordNewLineToSpace(ref string keyWordText)
        {
        }

        /// <summary>
        /// キーワードにアンダーラインが必要な言語なら、trueを返す
        /// </summary>
        /// <returns></returns>
        public static bool IsKeyWordUnderLine()
        {
            // ロシア語を追加する場合は周辺フォントのサイズを見直す必要あり
            string k = Cute.CustomPreference.GetTextLanguage();
            string c1 = Global.LANG_TYPE.Kor.ToString();
            string c2 = Global.LANG_TYPE.Cht.ToString();
            string c3 = Global.LANG_TYPE.Chs.ToString();
            if (k == c1 || k == c2 || k == c3)
            {
                return true;
            }
            return false;
        }

        public static void SetKeyWordColor(GameObject labelObject)
        {
            // コレクションを表示している場合はBattleManagerBase.GetIns()はnull
            if (BattleManagerBase.GetIns() == null)
            {
                UIEventListener.Get(labelObject).onPress += PressKeyWordColorChange;
                UIEventListener.Get(labelObject).onDragStart += (dragObject) => { SetKeyWordLabelColor(dragObject); };
                return;
            }

            // 原文の記録変数
            string originalText = null;

            // 文章の差し替え
            Action<GameObject, bool> changeText = (gameObject, isPress) =>
            {
                UILabel label = gameObject.GetComponent<UILabel>();
                if (isPress)
                {
                    // The original text is saved before the recolor rewrites the label.
                    originalText = label.text;
                    PressKeyWordColorChange(gameObject, true);
                }
                else
                {
                    label.text = originalText;
                }
            };

            // Here the press and drag-start handlers are assigned with =, which replaces any
            // handlers already on this listener, unlike the += used outside battle.
            UIEventListener.Get(labelObject).onPress = (gameObject, isPress) =>
            {
                changeText(gameObject, isPress);
            };

            // ドラッグされた場合は色を元に戻す
            UIEventListener.Get(labelObject).onDragStart = (dragObject) =>
            {
                changeText(dragObject, false);
            };

            // Every drag step resets keyword colors through the regex rewrite, on top of the
            // restore made at drag start.
            UIEventListener.Get(labelObject).onDrag += (go, vec) => { SetKeyWordLabelColor(go); };
        }


        public static void SetLabelColorEvent(GameObject labelObject, GameObject inClickObject = null)
        {

            // Presses are taken on clickObject, or on the label itself when none is given, but the
            // recolor always applies to labelObject.
            GameObject clickObject = inClickObject;
            if (inClickObject == null)
            {
                clickObject = labelObject;
            }

            UIEventListener.Get(clickObject).onPress += (go, press) =>
            {
                // Pressed gives the press color and released gives the resting color. A drag start
                // also forces the resting color.
                string changeColor = KEY_WORD_PRESS_COLOR;
                if (!press)
                {
                    changeColor = KEY_WORD_COLOR;
                }
                SetKeyWordLabelColor(labelObject, changeColor);
            };

            UIEventListener.Get(clickObject).onDragStart += (dragObject) =>
            {
                SetKeyWordLabelColor(labelObject, KEY_WORD_COLOR);
            };
        }

        /// <summary>
        /// 押した場合の色変更
        /// </summary>
        /// <param name="gameObject"></param>
        /// <param name="press"></param>
        public static void PressKeyWordColorChange(GameObject gameObject, bool press)
        {
            UILabel label = gameObject.GetComponent<UILabel>();

            string keyword;
            int indexStart, indexEnd;
            // The span is found without a list, so no focus callback is registered. An empty
            // keyword means nothing was hit, and the label is left unchanged.
            SetKeyWordView(label, null, out keyword, out indexStart, out indexEnd);
            if (string.IsNullOrEmpty(keyword))
            {
                return;
            }

            string keyWordColorSwitchCode = KEY_WORD_PRESS_COLOR;
            string resetColor = "[-]";
            string beforeText = "";
            string lastText = "";
            // A span starting at 0 has no prefix, and a span ending on the last character has no
            // suffix.
            if (indexStart != 0)
            {
                beforeText = label.text.Substring(0, indexStart);
            }
            if (indexEnd + 1 != label.text.Length)
            {
                lastText = label.text.Substring(indexEnd + 1);
            }

            // 押す前と押した後の色変更
            if (IsKeyWordUnderLine())
            {
                if (press)
                {
                    keyWordColorSwitchCode = "[u]" + keyWordColorSwitchCode;
                }
                else
                {
                    keyWordColorSwitchCode = "[u]" + KEY_WORD_COLOR;
                }
                resetColor += "[/u]";
            }
            else
            {
                if (press)
                {
                    keyWordColorSwitchCode = "[b]" + keyWordColorSwitchCode;
                    resetColor += "[/b]";
                }
                else
                {
                    // In bold languages a color appears only while pressed. Release leaves a plain
                    // "[b]Foo[/b]".
                    keyWordColorSwitchCode = "[b]";
                    resetColor = "[/b]";
                }
            }
            label.text = beforeText + keyWordColorSwitchCode + keyword + resetColor + lastText;
        }

        /// <summary>
        /// キーワードを画面外にドラッグしても色を元に戻す
        /// </summary>
        /// <param name="gameObject"></param>
        /// <param name="colorCode"></param>
        public static void SetKeyWordLabelColor(GameObject gameObject, string colorCode = KEY_WORD_COLOR)
        {
            // Rewrites every keyword span in the label, not only one. An empty label is left as it
            // is.
            UILabel label = gameObject.GetComponent<UILabel>();
            if (!(string.IsNullOrEmpty(label.text)))
            {
                // 検索対象文字列の取得
                string afterStr = string.Empty;
                string beforeStr = string.Empty;

                // 変更後の文字列を取得
                string afterColorCode = colorCode;
                string endColorCode = "[-]";
                if (IsKeyWordUnderLine())
                {
                    // In underline languages "[u]" plus any lowercase color code becomes "[u]"
                    // plus colorCode, and "[-][/u]" is written back unchanged. For example,
                    // "[u][00d2e4]" becomes "[u][ffcd45]".
                    afterStr = @"\[u\]\[[0-9a-z]*\]";
                    beforeStr = @"\[-\]\[/u\]";
                    afterColorCode = "[u]" + colorCode;
                    endColorCode = "[-][/u]";
                }
                else
                {
                    // In bold languages the color is removed instead, whatever colorCode is:
                    // "[b][00d2e4]" becomes "[b]" and "[-][/b]" becomes "[/b]".
                    afterStr = @"\[b\]\[[0-9a-z]*\]";
                    beforeStr = @"\[-\]\[/b\]";
                    afterColorCode = "[b]";
                    endColorCode = "[/b]";
                }

                // 描画文字列を書き換える
                label.text = Regex.Replace(label.text, afterStr, afterColorCode);
                label.text = Regex.Replace(label.text, beforeStr, endColorCode);
            }
        }

        #endregion
        
        #region ポップアップ

        // 降参確認ダイアログ
        public DialogBase ShowRetireConfirmPanel()
        {
            var systemText = Data.SystemText;

            var dialog = UIManager.GetInstance().CreateDialogClose(false);
            // += on the dialog takes a copy of OnRetire's current handlers. Handlers added to
            // OnRetire after this line are not called by this dialog.
            dialog.onPushButton1 += OnRetire;
            // Replay and watch modes share a title and button layout but use different body text.
            // A normal match uses a retire title, with its own body text for puzzle battles.
            if (GameMgr.GetIns().IsReplayBattle )
            {
                dialog.SetTitleLabel (systemText.Get("Common_0021"));
                dialog.SetText(systemText.Get("Battle_0471"), false);
                dialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn);
                dialog.SetButtonText(systemText.Get("Dia_Battle_003_Button_2"), null, null, null);
            }
            else if ( GameMgr.GetIns().IsWatchBattle )
            {
                dialog.SetTitleLabel (systemText.Get("Common_0021"));
                dialog.SetText(systemText.Get("Battle_0462"), false);
                dialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn);
                dialog.SetButtonText(systemText.Get("Dia_Battle_003_Button_2"), null, null, null);
            }
            else
            {
                dialog.SetTitleLabel(systemText.Get("Battle_0099"));

                if (BattleManagerBase.GetIns().IsPuzzleMgr)
                {
                    // ハートのの枚数は消費しないよの注意書き
                    dialog.SetText(systemText.Get("Puzzle_Retire"), false);
                }
                else
                {
                    dialog.SetText(systemText.Get("Battle_0100"), false);
                }
                dialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn);
                dialog.SetButtonText(systemText.Get("Dia_Battle_003_Button"), null, null, null);    // キャンセルは共通テキストなので変更しない
            }

            // Tracked as the Retire popup and removed from the list when the dialog closes.
            AddPopUpPanel(dialog, BattleDialogItem.Retire);
            return dialog;
        }

        public DialogBase CreateBattleSetting()
        {
            // Every open dialog is cleared before the settings dialog is created.
            UIManager.GetInstance().dialogAllClear();
            return SettingBase.CreateDialog(SettingBase.Type.NORMAL, "OtherTop_0003");
        }
        #endregion

        #region 状態表示
        public override bool IsTouchable()
        {
            // Touchable when no CanNotTouchCardVfx is registered or all of them have ended. For
            // example, after the turn-end dialog closes and ends its blocker, touch returns.
            List<VfxBase> list = this.BattleMgr.VfxMgr.GetVfxList<CanNotTouchCardVfx>();
            if (!list.Any() || list.All(s => s.IsEnd))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Touch state comes only from the CanNotTouchCardVfx list, so the value passed in has no
        /// effect.
        /// </summary>
        public override void SetTouchable(bool enable)
        {
            // Do nothing
        }

        public void ResetTouchable()
        {
            // Resets the blocking Vfx in the Vfx manager, which makes IsTouchable true again once
            // no blocker is pending.
            BattleMgr.VfxMgr.ResetCanNotTouchCardVfx();
        }

        /// <summary>
        /// ポップアップパネル管理リストへの追加
        /// </summary>
        /// <param name="dia">ダイアログ</param>
        /// <param name="diaItem">ポップアップ名列挙型</param>
        public void AddPopUpPanel(DialogBase dia, BattleDialogItem diaItem)
        {
            // The item tag lets ClearDifferentiatePopUp decide which popups to keep. The entry
            // stays in the list until the dialog's OnClose fires.
            var dialogObj = new BattleDialog(dia,diaItem);
            PopUpPanelList.Add(dialogObj);
            dia.OnClose += ( () => 
            {
                PopUpPanelList.Remove(dialogObj);
            } );
        }

        public void AddPopUpPanel(NonDialogPopup popup, BattleDialogItem item)
        {
            // Same tracking for popups that are not dialogs, removed on their own OnClose.
            BattleDialog dialog = new BattleDialog(popup, item);
            PopUpPanelList.Add(dialog);
            popup.OnClose += (() =>
            {
                PopUpPanelList.Remove(dialog);
            });
        }

        public override VfxBase Recovery(bool doseFirst)
        {
            // The base recovery runs in parallel with clearing touch blockers and force-showing
            // the turn-end button. Hand focus starts only after both finish.
            var playerRecovery = base.Recovery(doseFirst);

            var addedVfx = ParallelVfxPlayer.Create();
            addedVfx.Register(playerRecovery);
            addedVfx.Register(InstantVfx.Create(() =>
            {
                ResetTouchable();
                ForceShowTurnEndButton();
            }));

            return SequentialVfxPlayer.Create(addedVfx, HandView.HandFocus());
        }

        public override VfxBase HideCardAttackEffects(IList<BattleCardBase> _targetCards)
        {
            var parallelVfx = ParallelVfxPlayer.Create();
            // Covers class and field cards. Cards that can attack and are not targets have their
            // frame effect hidden, while targets keep theirs.
            var list = BattleManagerBase.GetIns().BattlePlayer.ClassAndInPlayCardList;
            for (int i = 0; i < list.Count; ++i)
            {
                // inPlayCard is declared inside the loop, so each lambda captures its own card,
                // not the last one.
                BattleCardBase inPlayCard = list[i];
                if (inPlayCard.Attackable && !_targetCards.Contains(inPlayCard))
                {
                    parallelVfx.Register(InstantVfx.Create(() =>
                   {
                       inPlayCard.BattleCardView._inPlayFrameEffect.HideFrameEffect();
                   }));
                }
            }
            return parallelVfx;
        }

        public override VfxBase RecoveryInHandCards()
        {
            // Two phases: first every hand card's in-hand recovery runs in parallel, then each
            // card is reparented and added to the hand view.
            ParallelVfxPlayer prepareVfx = ParallelVfxPlayer.Create();
            ParallelVfxPlayer registerHandViewVfx = ParallelVfxPlayer.Create();

            foreach (BattleCardBase inHandCard in _battlePlayer.HandCardList)
            {
                IBattleCardView view = inHandCard.BattleCardView;
                // SetOnDraw(false) is applied at call time, before any of the returned Vfx play.
                inHandCard.SetOnDraw(false);

                // プレイヤーの新規手札準備: 通信されるソースコード的に、前の手札情報は引き継いで使う状況になっているので、復元しない前提
                prepareVfx.Register(inHandCard.RecoveryInHand());


                // プレイヤーの手札にカードを表示
                SequentialVfxPlayer addToHandSq = SequentialVfxPlayer.Create();

                addToHandSq.Register(new PlayerDrawCardToHandVfx.ChangePlayerHandCardParentVfx(view));

                addToHandSq.Register(InstantVfx.Create(() =>
                {
                    // Adding the view to the hand view with a zero argument and attaching it to
                    // hand control happen together, after the reparent step for that card.
                    HandView.AddCardToView(view, 0f);
                    this._battlePlayer.HandControl.AttachCardView(view);
                }));

                registerHandViewVfx.Register(addToHandSq);
            }

            return SequentialVfxPlayer.Create(prepareVfx, registerHandViewVfx);
        }

        public override VfxBase RecoveryMulligan()
        {
            // Only reloads each hand card's resources, all in parallel. Unlike
            // RecoveryInHandCards, nothing is reparented or reattached.
            var playerRecovery = ParallelVfxPlayer.Create();

            foreach (var card in _battlePlayer.HandCardList)
            {
                card.SetOnDraw(false);
                playerRecovery.Register(card.BattleCardView.LoadResource());
            }

            return playerRecovery;
        }

        public override VfxBase RecoveryTurnStart()
        {
            var recoveryTurnStart = base.RecoveryTurnStart();

            // The turn-end button with its effect is shown only after the base turn-start recovery
            // has played.
            return SequentialVfxPlayer.Create(recoveryTurnStart, InstantVfx.Create(() => ShowTurnEndButton(true)));
        }

        protected override HandViewBase CreateHandView(GameObject gameObject)
        {
            var _classBattleCardView = _battlePlayer.Class.BattleCardView;
            // The hand view is built with the EP panel, the class card's view, the battle manager
            // and the player's battle camera.
            return new PlayerHandView(gameObject, EpPanel, _classBattleCardView, BattleMgr, _battlePlayer.BattleCamera);
        }

        protected override PlayQueueViewBase CreatePlayQueueView()
        {
            return new PlayerPlayQueueView(_battlePlayer.BattleCamera);
        }

        protected override InPlayViewBase CreateInPlayView(GameObject gameObject)
        {
            return new PlayerInplayView(gameObject);
        }

        #endregion


        public DialogBase ShowFusionCardPlayDialog(EventDelegate onClickOk, Action onClose)
        {
            // The confirm sound plays before the dialog is created.
            SoundMgr.PlaySe(Se.TYPE.SYS_TURN_END_CONFIRM);

            var systemText = Data.SystemText;

            var dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel(systemText.Get("Battle_0510"));
            dialog.SetText(systemText.Get("Battle_0511"), false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(systemText.Get("Battle_0512"), null, null, null);    // キャンセルは共通テキストなので変更しない

            // Only the first button gets a delegate. onClose is subscribed to the dialog's close,
            // and the dialog is tracked as the FusionCardPlay popup.
            dialog.SetButtonDelegate(onClickOk, (EventDelegate)null, (EventDelegate)null, (EventDelegate)null);
            dialog.OnClose += onClose;

            AddPopUpPanel(dialog, BattleDialogItem.FusionCardPlay);
            return dialog;
        }

        public static DialogBase CreateInfoPanel(string titleTextID, List<string> infos, UILabel label = null)
        {
            //scrollView以外をここで作る。
            return CreateInfoPanel_Inner(titleTextID, (info => info.SetInfos(Data.Master.BattleKeyWordDic.Values.ToList(), infos)), label);
        }

        static DialogBase CreateInfoPanel_Inner(string titleTextID, Action<ZenvalorInfoList> funcSetup, UILabel label = null)
        {
            var dialog = UIManager.GetInstance().CreateDialogClose(false);
            GameMgr.GetIns().GetPrefabMgr().Load("UI/ZenvaLor_InfoList");
            var obj = NGUITools.AddChild(dialog.gameObject, GameMgr.GetIns().GetPrefabMgr().Get("UI/ZenvaLor_InfoList"));   //先に作っておくが、初期位置問題あり
            var info = obj.GetComponent<ZenvalorInfoList>();
            // The list is filled before focusing. Unlike the keyword panel, focusing runs before
            // SetObj and SetScrollView, and no size or extra depth is set.
            funcSetup(info);

            // 選択したキーワードにフォーカスを与える。
            if (label != null)
            {
                string unusedText;
                int unusedIndex;
                int unusedLeng;

                // Passes the info list as ntInfo with no keyword list, so the focus code for that
                // list runs.
                SetKeyWordView(label, null, out unusedText, out unusedIndex, out unusedLeng, info);
            }

            dialog.SetObj(obj);
            info.SetScrollView(dialog);
            dialog.SetTitleLabel(Data.SystemText.Get(titleTextID));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.NONE);
            return dialog;
        }

        public static List<string> NTGetKeywords(string desc)
        {
            // Passes straight through to BattleKeywordInfoListMgr.NTGetKeywords.
            return BattleKeywordInfoListMgr.NTGetKeywords(desc);
        }

        public static void CreateInfoPanelNT(string titleTextId, string labelStr, UILabel clickLabel = null)
        {
            // Builds a flat list [name1, desc1, name2, desc2, ...]. Keywords with no description
            // and repeated keywords are skipped. For example, keywords A, B, A where B has no
            // description give [A, descA].
            List<string> kwNtList = NTGetKeywords(labelStr);
            List<string> nameDesc = new List<string>();
            for (int i = 0; i < kwNtList.Count; i++)
            {
                var kwDesc = GetKeywordDescNt(kwNtList[i]);
                if (!string.IsNullOrEmpty(kwDesc))
                {
                    // 各キーワードと説明文を一つのList(nameDesc)格納
                    if (nameDesc.IndexOf(kwNtList[i]) < 0)
                    {
                        nameDesc.Add(kwNtList[i]);
                        nameDesc.Add(kwDesc);
                    }
                }
            }
            // No panel opens when no keyword has a description.
            if (nameDesc.Count > 0) CreateInfoPanel(titleTextId, nameDesc, clickLabel);
        }

        public static string GetKeywordDescNt(string keyword)
        {
            string kwDesc = "";
            //戦闘スクリプト"Battle_keyword" の割り当て
            foreach (var kw in Data.Master.BattleKeyWordDic.Keys)
            {
                if (keyword == kw)
                {
                    kwDesc = Data.Master.BattleKeyWordDic[keyword];
                    kwDesc = kwDesc.Trim();
                    break;
                }
            }

            var dicSystemText = Data.SystemText.GetNtKeyWordDic();

            // The second source looks for a system text whose value equals the keyword. It removes
            // "_Title_" from that key, for example "Nt_Battle_keyword_Title_X" to
            // "Nt_Battle_keyword_X", and a trimmed match overrides the first result. With no match
            // in either source the result is an empty string.
            foreach (string s in dicSystemText.Keys)
            {   // カードにそのリンクが存在する場合
                if (keyword == dicSystemText[s])
                {
                    string kwservoiceNt = s.Replace("Nt_Battle_keyword_Title_", "Nt_Battle_keyword_");  // (1) "_Title_"の除去
                    if (dicSystemText.ContainsKey(kwservoiceNt))
                    {
                        kwDesc = dicSystemText[kwservoiceNt];
                        kwDesc = kwDesc.Trim();
                        break;
                    }
                }
            }
            return kwDesc;
        }

        public DialogBase CreatePerformenceSetting()
        {
            // Every open dialog is cleared before the quality settings dialog is created.
            UIManager.GetInstance().dialogAllClear();

            return SettingBase.CreateDialog(SettingBase.Type.QUALITY, "Nt_Setting_001");
        }
    }
}
