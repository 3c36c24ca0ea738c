/*
 * Wraps a battle card's GameObject and drives everything visible about it: cost, attack and life
 * labels, frame highlights, voice playback, skill icons, child objects attached under the card,
 * and effect resources loaded or released through the resource manager. A BuildInfo bundle hands
 * the constructor the card data, scene objects and predicate callbacks, and the constructor stores
 * them before it builds the helpers that depend on them. Most display operations return a VfxBase
 * (a ParallelVfxPlayer, an InstantVfx or the shared NullVfx), so callers can queue or run them
 * together. The hand-parameter overlay, the cost-view strategy and the attached-child dictionary
 * are shared state: ShowHandCardInfo creates the overlay lazily, and the strategy can only switch
 * to the fixed-use layout once that overlay exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cute;
using static Cute.Toolbox;
using Wizard.Battle.Resource;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View
{
    /// <summary>
    /// Base view implementation; most members are virtual so derived card views can replace the
    /// display behaviour while keeping the shared child, voice and resource bookkeeping.
    /// </summary>
    public class BattleCardView : IBattleCardView
    {
        /// <summary>
        /// Supplied once by BuildInfo and used for loading effects and decrementing their reference
        /// counts.
        /// </summary>
        protected readonly IBattleResourceMgr _resourceMgr;

        public bool playVoiceOnDeath { get; set; }

        public bool areArrowsForcedOff { get; set; }

        public bool isHiddenFromHandView { get; set; }

        public bool isHiddenFromInPlayView { get; set; }

        public bool isHideFrameEffect { get; set; }

        /// <summary>
        /// Cached CardTemplate component, filled on first access through the CardTemplate property.
        /// </summary>
        private CardTemplate _cardTemplate;

        /// <summary>
        /// Set by LoadResource; UnloadResource does nothing unless this is true.
        /// </summary>
        public bool IsLoadResorces { get; private set; }

        public IReadOnlyBattleCardInfo CardInfo { get; private set; }

        public BattlePlayerReadOnlyInfoPair PlayerInfoPair { get; private set; }

        public IReadOnlyVoiceInfo VoiceInfo { get; protected set; }

        public virtual GameObject GameObject { get; protected set; }

        // ルートオブジェクト//シェーダー対象
        public GameObject CardWrapObject
        {
            // Null-safe: yields null when no CardTemplate component can be found.
            get { return CardTemplate == null ? null : CardTemplate.CardWrapObjTemp; }
        }

        public Transform Transform
        {
            get { return GameObject.transform; }
        }

        public CardTemplate CardTemplate
        {
            get
            {
                // Looked up lazily and cached; while GameObject is null nothing is cached, so a
                // later call tries again.
                if (_cardTemplate == null && GameObject != null)
                {
                    _cardTemplate = GameObject.GetComponent<CardTemplate>();
                }
                return _cardTemplate;
            }
        }

        public BoxCollider Collider
        {
            get
            {
                return CardTemplate.Collider;
            }
        }

        //＝＝＝＝＝＝＝＝変数＝＝＝＝＝＝＝＝
        public BattleCardIconAnimations BattleCardIconAnimations { get; protected set; }

        /// <summary>
        /// Callback supplied through BuildInfo and exposed so other code can ask whether the card
        /// is moving.
        /// </summary>
        public Func<bool> GetIsOnMove { get; protected set; }

        /// <summary>
        /// A view whose GameObject is the shared virtual dummy instance stands for a card with no
        /// real model.
        /// </summary>
        public bool IsNullView { get { return GameObject == VirtualCardDummyGameObject.GetInstance(); } }

        public virtual Vector3 ForecastIconPosition { get { return Vector3.zero; } }

        public virtual Vector3 ForecastIconScale { get { return Vector3.one; } }

        public virtual float OriginalRootYPosition { get { return Global.CARD_BASE_POS.y; } }

        public virtual bool InPlayModelActive
        {
            get
            {
                // Walks the fixed child path CardObj/NormalField; if either child is missing, Find
                // returns null and this throws.
                return GameObject.transform.Find("CardObj").Find("NormalField").gameObject.activeInHierarchy;
            }

            set
            {
                GameObject.transform.Find("CardObj").Find("NormalField").gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Parameter bag holding the card data, scene objects and predicate callbacks that the
        /// BattleCardView constructor reads.
        /// </summary>
        public class BuildInfo
        {
            public IReadOnlyBattleCardInfo cardInfo;
            public BattlePlayerReadOnlyInfoPair _playerInfoPair;
            public GameObject gameObject;

            public BattleCamera battleCamera;
            public BackGroundBase backGround;
            public Wizard.Battle.Resource.IBattleResourceMgr resourceMgr;

            //＝＝＝＝＝＝＝＝変数＝＝＝＝＝＝＝＝
            public Func<bool> getIsTouchable;
            public Func<bool> getIsMovable;
            public Func<bool> getIsOnMove;
            public Func<int, bool> getIsFixedUseEnable;
            public Func<bool> getIsActionCard;
            public Func<bool> _getIsAbleToAttack;
            public Func<bool> _getIsUnableToAttackClass;
            public Func<HandCardFrameEffectType> getHandCardFrameEffectType;

            //＝＝＝＝＝＝＝＝メソッド＝＝＝＝＝＝＝＝

            public BuildInfo(
                IReadOnlyBattleCardInfo cardInfo, 
                BattlePlayerReadOnlyInfoPair playerInfoPair,
                GameObject gameObject, 
                BattleCamera battleCamera, 
                BackGroundBase backGround,
                Wizard.Battle.Resource.IBattleResourceMgr resourceMgr,
                Func<bool> getIsTouchable,
                Func<bool> getIsMovable,
                Func<bool> getIsOnMove,
                Func<int, bool> getIsFixedUseEnable,
                Func<bool> getIsActionCard,
                Func<bool> getIsAbleToAttack, 
                Func<bool> getIsUnableToAttackClass,
                Func<HandCardFrameEffectType> getHandCardFrameEffectType)
            {
                // Each argument is copied unchanged into the field of matching meaning; nothing is
                // validated here.
                this.cardInfo = cardInfo;
                this._playerInfoPair = playerInfoPair;
                this.gameObject = gameObject;

                this.battleCamera = battleCamera;
                this.backGround = backGround;
                this.resourceMgr = resourceMgr;

                //＝＝＝＝＝＝＝＝変数＝＝＝＝＝＝＝＝

                this.getIsTouchable = getIsTouchable;
                this.getIsMovable = getIsMovable;
                this.getIsOnMove = getIsOnMove;
                this.getIsFixedUseEnable = getIsFixedUseEnable;
                this.getIsActionCard = getIsActionCard;
                this._getIsAbleToAttack = getIsAbleToAttack;
                this._getIsUnableToAttackClass = getIsUnableToAttackClass;
                this.getHandCardFrameEffectType = getHandCardFrameEffectType;
            }

        }
        //＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝＝+
        public const string SPELL_BOOST_COUNT_OBJECT_NAME = "SpellBoostCount";

        /// <summary>
        /// Predicate callbacks from BuildInfo, evaluated on demand so each check sees the current
        /// battle state.
        /// </summary>
        private Func<bool> GetIsTouchable;
        private Func<bool> GetIsMovable;
        private Func<int, bool> GetIsFixedUseEnable;
        private Func<bool> GetIsActionCard;

        /// <summary>
        /// Maps a caller-chosen name to a GameObject parented under the card wrap object; names are
        /// unique keys.
        /// </summary>
        private Dictionary<string, GameObject> _attachedObjectDictionary;
        /// <summary>
        /// Names reserved for a later attach; each name is kept at most once and is cleared by
        /// AttachChild or DetachChild.
        /// </summary>
        private readonly List<string> _attachReserveList = new List<string>();

        //音声データ
        CriAtomSource m_criAtomSource;

        //手札のパラメータ
        private static readonly Vector3 HANDPARAMETER_POS = new Vector3(-27.65f, 18.7f, -0.1f);
        private static readonly Quaternion HANDPARAMETER_ROT = Quaternion.identity;
        private static readonly Vector3 HANDPARAMETER_SCALE = new Vector3(0.35f, 0.35f, 0.35f);

        //手札のパラメータ等が差し込まれるオブジェクト
        protected HandParameter _handParameter;

        /// <summary>
        /// Controls the highlight frame shown around the card while it is in hand.
        /// </summary>
        private HandCardFrameEffectControl _handFrameEffect;

        //フィールドカードの矢印の種類
        public AttackTargetSelectInfo _attackTargetSelectInfo { get; set; }

        public static readonly Vector3 LABEL_SCALE_DEFAULT = new Vector3(0.07f, 0.07f, 0.07f);

        // 手札の描画処理管理クラス
        private IHandCostView _costViewStrategy;
        /// <summary>
        /// Tracks which strategy _costViewStrategy currently holds so UpdateCostViewStrategy can
        /// skip a rebuild when the type is unchanged.
        /// </summary>
        private HandCostViewType _currentCostViewType;

        public BackGroundBase m_BackGround { get; protected set; }
        public BattleCamera m_BattleCamera { get; protected set; }

        /// <summary>
        /// Read live by the cost-view strategy's fixed-cost-decrease callback; cleared together
        /// with _isCardQueuedToBePlayed by ResetPlayQueueFlags.
        /// </summary>
        public bool _hasCardEnteredPlayQueue { get; set; }
        public bool _isCardQueuedToBePlayed { get; set; }

        public GameObject _handParameterInfo { get; protected set; }
        
        // バトルカードのアタックの終了時における見た目
        public GameObject _attackFinished { get; protected set; }

        public HandParameter HandParam { get { return _handParameter; } }

        #region InPlayCardFrameEffect

        public Coroutine _inPlayRearrangeCoroutine { get; set; }
        public InPlayCardFrameEffectControl _inPlayFrameEffect { get; set; }
        public Coroutine _waitUntilCardIsInQueueCoroutine { get; set; }

        #endregion

        /// <summary>
        /// Order matters here: GameObject must be set before SetupVoiceObject adds a component to
        /// it, and CardInfo before InitializeVoiceInfo reads it.
        /// </summary>
        public BattleCardView(BuildInfo buildInfo)
        {
            this._resourceMgr = buildInfo.resourceMgr;

            this.CardInfo = buildInfo.cardInfo;
            this.PlayerInfoPair = buildInfo._playerInfoPair;
            this.GameObject = buildInfo.gameObject;

            _cardTemplate = null;

            //＝＝＝＝＝＝＝＝変数＝＝＝＝＝＝＝＝

            this.GetIsTouchable = buildInfo.getIsTouchable;
            this.GetIsMovable = buildInfo.getIsMovable;
            this.GetIsOnMove = buildInfo.getIsOnMove;
            this.GetIsFixedUseEnable = buildInfo.getIsFixedUseEnable;
            this.GetIsActionCard = buildInfo.getIsActionCard;

            this.m_BattleCamera = buildInfo.battleCamera;
            this.m_BackGround = buildInfo.backGround;

            // Must follow the GameObject assignment above, since it adds the CriAtomSource
            // component to that object.
            this.SetupVoiceObject();

            this._handFrameEffect = new HandCardFrameEffectControl(buildInfo.getHandCardFrameEffectType);

            // CreateInPlayCardFrameEffectControl, CreateHandCostView and
            // CreateAttackTargetSelectInfo are virtual and called from this constructor, so an
            // override runs before the derived class's own constructor body has set its fields.
            this._inPlayFrameEffect = this.CreateInPlayCardFrameEffectControl(buildInfo);
            
            this._currentCostViewType = HandCostViewType.Simple;
            // The first strategy is always the simple one and is created without an OnEnter call;
            // UpdateCostViewStrategy later switches it when the fixed-use conditions hold.
            this._costViewStrategy = this.CreateHandCostView(this._currentCostViewType);

            this.playVoiceOnDeath = false;
            this.areArrowsForcedOff = false;
            
            this.isHiddenFromHandView = false;
            this._hasCardEnteredPlayQueue = false;
            this._isCardQueuedToBePlayed = false;

            this._attackTargetSelectInfo = this.CreateAttackTargetSelectInfo();

            // Runs after the fields above are assigned, because the default InitializeVoiceInfo
            // reads CardInfo.
            InitializeVoiceInfo(buildInfo.cardInfo.CardId);
            InitializeAttachedObjectDictionary();
        }

        /// <summary>
        /// Virtual so a derived view can set up the dictionary differently; AttachChild and the
        /// lookups tolerate a null dictionary.
        /// </summary>
        public virtual void InitializeAttachedObjectDictionary()
        {
            _attachedObjectDictionary = new Dictionary<string, GameObject>();
        }

        public virtual void InitializeVoiceInfo(int cardID)
        {
            VoiceInfo = CardVoiceInfoCache.GetCardVoiceInfoForBattle(CardInfo.CardId);
        }

        public virtual void SetupIconAnimations(BattleCardBase card, SkillCollectionBase skills)
        {
            // Adds a fresh component on every call; AddBattleCardIcon and DeleteBattleCardIcon
            // rely on this having run first.
            BattleCardIconAnimations = GameObject.AddComponent<BattleCardIconAnimations>();
            BattleCardIconAnimations.Initialize(card, skills);
        }

        /// <summary>
        /// Queues loads for the summon effect and for each skill effect into one ParallelVfxPlayer
        /// so all loads run together.
        /// </summary>
        public virtual VfxBase LoadResource()
        {
            var parallelVfxPlayer = ParallelVfxPlayer.Create();

            var param = CardInfo.BaseParameter;

            // The summon effect is loaded only when the SHOW_BATTLE_EFFECT preference reads false;
            // UnloadResource checks the same condition so loads and releases stay paired.
            if (!PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_BATTLE_EFFECT))
            {
                var summonEffect = param.SummonEffectPath;
                var effectTypePath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(summonEffect, Cute.ResourcesManager.AssetLoadPathType.Effect2D);

                var summonSe = param.SummonSePath;

                VfxBase loadSummonEffectVfx = _resourceMgr.LoadEffectBattle(effectTypePath, summonEffect, summonSe);
                parallelVfxPlayer.Register(loadSummonEffectVfx);
            }

            // Skill effects and sounds are paired by index, so SkillSe must have at least as many
            // entries as SkillEffectPath or ElementAt throws for the missing index.
            for (int i = 0; i < param.SkillEffectPath.Count(); ++i)
            {
                var skillEffect = param.SkillEffectPath.ElementAt(i);
                var effectTypePath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(skillEffect, Cute.ResourcesManager.AssetLoadPathType.Effect2D);

                var skillSe = param.SkillSe.ElementAt(i);

                VfxBase loadSkillEffectVfx = _resourceMgr.LoadEffectBattle(effectTypePath, skillEffect, skillSe);
                parallelVfxPlayer.Register(loadSkillEffectVfx);
            }

            // Marked loaded when the vfx is built, not when the queued loads finish playing.
            IsLoadResorces = true;

            return parallelVfxPlayer;
        }

        /// <summary>
        /// For every choice-type skill, builds each selectable transform card and queues its
        /// resource loads, so choices can be shown without a later load.
        /// </summary>
        public virtual VfxBase LoadChoiceTransformCardsResources(BattleCardBase card)
        {
            var parallelVfxPlayer = ParallelVfxPlayer.Create();

            foreach (var skill in card.Skills.Where(x => x.IsChoiceType || x is Skill_choice))
            {
                var skillPlayer = skill.SkillPrm.selfBattlePlayer;
                var skillOwnerOpponent = skill.SkillPrm.opponentBattlePlayer;

                // Selectable cards are resolved from the skill owner's side, using a pair built
                // from the skill's own self and opponent players.
                var targets = skill.GetSelectableCards((new BattlePlayerReadOnlyInfoPair(skillPlayer, skillOwnerOpponent)), new SkillConditionCheckerOption(), false);

                foreach (var target in targets)
                {
                    var transformCard = card.SelfBattlePlayer.BattleMgr.CreateTransformCardRegisterVfx(card, target.CardId, card.IsPlayer);
                    parallelVfxPlayer.Register(transformCard.LoadResource());
                }
            }

            return parallelVfxPlayer;
        }

        /// <summary>
        /// Returns the life and attack labels to LABEL_SCALE_DEFAULT, undoing any scale changes
        /// applied to them.
        /// </summary>
        public virtual void ResetTemplate()
        {
            CardTemplate.LifeLabelTemp.gameObject.transform.localScale = LABEL_SCALE_DEFAULT;
            CardTemplate.AtkLabelTemp.gameObject.transform.localScale = LABEL_SCALE_DEFAULT;
        }

        /// <summary>
        /// False when the dictionary is null or the name was never attached.
        /// </summary>
        public bool HasChild(string objectName)
        {
            return (_attachedObjectDictionary != null && _attachedObjectDictionary.ContainsKey(objectName));
        }

        public GameObject GetChild(string objectName)
        {
            // Returns null instead of throwing for a null dictionary or an unknown name.
            if(_attachedObjectDictionary != null && _attachedObjectDictionary.Count > 0 && _attachedObjectDictionary.ContainsKey(objectName))
            {
                return _attachedObjectDictionary[objectName];
            }

            return null;
        }

        /// <summary>
        /// Parents gameObject under the card wrap object and records it under objectName; with
        /// isDestoryEarlierAttached false an existing entry wins and the new object is left
        /// untouched.
        /// </summary>
        public void AttachChild(string objectName, GameObject gameObject, bool isDestoryEarlierAttached = false)
        {
            if (HasChild(objectName))
            {
                if(isDestoryEarlierAttached)
                {
                    DestroyChild(objectName);
                }
                else
                {
                    //すでにアタッチされている場合は何もしない。
                    return;
                }
            }

            // A completed attach fulfils any pending reservation for the same name.
            if(HasReservedAttachChild(objectName))
            {
                _attachReserveList.Remove(objectName);
            }

            // The local position and scale are captured first and restored after reparenting,
            // because assigning Transform.parent keeps world placement and would otherwise change
            // the local values.
            var targetLocalPosition = gameObject.transform.localPosition;
            var targetLocalScale = gameObject.transform.localScale;
            
            // Reads the component directly instead of using the cached CardTemplate property.
            var cardTemplate = GameObject.GetComponent<CardTemplate>();
            gameObject.transform.parent = cardTemplate.CardWrapObjTemp.transform;

            gameObject.transform.localPosition = targetLocalPosition;
            gameObject.transform.localScale = targetLocalScale;

            // With a null dictionary the object is still reparented but not tracked, so HasChild,
            // GetChild and DetachChild cannot find it.
            if(_attachedObjectDictionary!=null)
            {
                _attachedObjectDictionary.Add(objectName, gameObject);
            }
        }

        /// <summary>
        /// Records only the name; no object is created or attached here.
        /// </summary>
        public void ReserveAttachChild(string objectName)
        {
            if(!HasReservedAttachChild(objectName))
            {
                _attachReserveList.Add(objectName);
            }
        }

        public bool HasReservedAttachChild(string objectName)
        {
            return _attachReserveList.Any((c) => c == objectName);
        }

        /// <summary>
        /// Unparents and forgets the named child and hands it back to the caller, who then owns it;
        /// returns null when nothing is attached under that name.
        /// </summary>
        public GameObject DetachChild(string objectName)
        {
            // Clears any reservation before checking for an attached object, so even a detach with
            // no attached object removes the reservation.
            if(HasReservedAttachChild(objectName))
            {
                _attachReserveList.Remove(objectName);
            }

            if(_attachedObjectDictionary == null)
            {
                return null;
            }

            if(!HasChild(objectName))
            {
                return null;
            }

            var targetObject = _attachedObjectDictionary[objectName];
            // Setting the parent to null moves the object to the scene root rather than destroying
            // it.
            targetObject.transform.parent = null;

            _attachedObjectDictionary.Remove(objectName);

            return targetObject;
        }

        /// <summary>
        /// Detach followed by Destroy; an unknown name is a no-op.
        /// </summary>
        public void DestroyChild(string objectName)
        {
            var targetObject = DetachChild(objectName);

            if(targetObject != null)
            {
                UnityEngine.Object.Destroy(targetObject);
            }
        }

        /// <summary>
        /// Mirrors LoadResource: it decrements the reference counts of the same summon and skill
        /// effect paths under the same preference check.
        /// </summary>
        public virtual VfxBase UnloadResource()
        {
            if (!IsLoadResorces)
            {
                return NullVfx.GetInstance();
            }

            var parallelVfxPlayer = ParallelVfxPlayer.Create();
            var param = CardInfo.BaseParameter;

            if (!PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_BATTLE_EFFECT))
            {
                VfxBase unloadSummonEffectVfx = _resourceMgr.DecrementEffectBattleRefCount(param.SummonEffectPath);
                parallelVfxPlayer.Register(unloadSummonEffectVfx);
            }

            for (int i = 0; i < param.SkillEffectPath.Count(); ++i)
            {
                var skillEffect = param.SkillEffectPath.ElementAt(i);

                VfxBase unloadSkillEffectVfx = _resourceMgr.DecrementEffectBattleRefCount(skillEffect);
                parallelVfxPlayer.Register(unloadSkillEffectVfx);
            }

            return parallelVfxPlayer;
        }

        // 衝突判定範囲の影響を受けているかチェックし、shaderを切り替える処理
        public virtual void UpdateMovability()
        {
            // Leaves the frame unchanged when the turn has ended, or when an admin is watching and
            // frame effects are hidden on an opponent's card.
            if ((GameMgr.GetIns().IsAdminWatch && (this.isHideFrameEffect && !this.CardInfo.IsPlayer)) || BattleManagerBase.GetIns().IsTurnEnd)
            {
                return;
            }

            // The can-play frame needs all three: touchable, arrows not forced off, and movable;
            // any false value hides it.
            if (this.GetIsTouchable() && !areArrowsForcedOff && GetIsMovable())
            {
                this.ShowCanPlayEffect();
            }
            else
            {
                this.HideCanPlayEffect();
            }
        }

        private void ShowCanPlayEffect()
        {
            // Passes HandCardFrameEffectType.NULL for the plain can-play frame, unlike the
            // SELECTABLE type used by ShowInHandFrameEffect.
            this._handFrameEffect.Show(this.CardTemplate.FrameEffectHandCard, HandCardFrameEffectType.NULL);
        }

        public virtual void HideCanPlayEffect()
        {
            this._handFrameEffect.Hide(this.CardTemplate.FrameEffectHandCard);
        }

        /// <summary>
        /// Disabling does not simply hide the frame: it falls back to UpdateMovability, which can
        /// show the can-play frame again.
        /// </summary>
        public virtual void ShowInHandFrameEffect(bool enable)
        {
            if (this.GameObject == null)
            {
                return;
            }

            if (enable)
            {
                this._handFrameEffect.Show(this.CardTemplate.FrameEffectHandCard, HandCardFrameEffectType.SELECTABLE);
            }
            else
            {
                this.UpdateMovability();
            }
        }

        /// <summary>
        /// Same as the single-argument overload but lets the caller choose the frame type shown
        /// when enabling.
        /// </summary>
        public virtual void ShowInHandFrameEffect(bool enable, HandCardFrameEffectType type)
        {
            if (this.GameObject == null)
            {
                return;
            }

            if (enable)
            {
                this._handFrameEffect.Show(this.CardTemplate.FrameEffectHandCard, type);
            }
            else
            {
                this.UpdateMovability();
            }
        }

        //カードの枠取得
        public GameObject GetCardMeshGameObject()
        {
            // Units return the evolved or normal field mesh according to evolution state, class
            // cards return the Class child of the wrap object, and any other card returns null.
            if (this.CardInfo.IsUnit)
            {
                if (this.CardInfo.IsEvolution)
                {
                    return this.CardTemplate.FieldEvolMeshTemp.gameObject;
                }
                else
                {
                    return this.CardTemplate.FieldNormalMeshTemp.gameObject;
                }
            }
            else if (this.CardInfo.IsClass)
            {
                return this.CardTemplate.CardWrapObjTemp.transform.Find("Class").gameObject;
            }
            return null;
        }

        public virtual VfxBase ResetCardView(CardParameter baseParameter)
        {
            // Clears the queue of attack pairs so the reset card is no longer involved in any
            // pending attack.
            this._attackTargetSelectInfo._attackPairsCardIsInvolvedIn.Clear();

            return NullVfx.GetInstance();
        }

        /// <summary>
        /// Empty in this class; being virtual, it only does something where a derived view
        /// overrides it.
        /// </summary>
        public virtual void UpdateParameterView(int offence, int life, int cost, string name, bool isOnField, bool isRecovery = false)
        {

        }

        public virtual void UpdateOffence(int offence)
        {
            CardTemplate.AtkLabelTemp.text = offence.ToString();
        }

        public virtual void UpdateLife(int life)
        {
            CardTemplate.LifeLabelTemp.text = life.ToString();
        }

        /// <summary>
        /// mainCost is the cost shown in the large label; subCost feeds the small fixed-use icon
        /// and defaults to the same value.
        /// </summary>
        public virtual void UpdateCost(int cost, bool isGenerateInHand = true, bool playEffect = true, bool isForceUpdate = false)
        {
            var mainCost = cost;
            var subCost = cost;
            var costs = CardInfo.UseCostList;

            // 固定消費がかかっている場合の表示に使う小さなアイコンで  (14)(4) って表示したい時のための処理です
            if (costs.Count > 0)
            {
                // Picks the first fixed-use cost differing from the shown cost: with cost 4 and
                // UseCostList [4, 9, 14], subCost becomes 9; with [4], no entry differs and
                // subCost stays 4.
                var array = costs.Where(c => c != mainCost);
                // 固定消費コストが表示中のコストと違う場合は固定消費コストを
                if (array.Any())
                {
                    subCost = array.FirstOrDefault();
                }
            }

            // Outside the hand the labels are left alone unless isForceUpdate is set.
            if (CardInfo.IsInHand || isForceUpdate)
            {
                _costViewStrategy.UpdateCost(mainCost, subCost, isGenerateInHand: isGenerateInHand, playEffect: playEffect);
            }
        }

        public virtual void UpdateCostWithoutFixedUse(int cost)
        {
            _costViewStrategy.UpdateCostWithoutFixedUse(cost);
        }

        public void InitCostViewAnim()
        {
            this._costViewStrategy.InitAnim();
        }

        public void SetCostLabelEnable(bool isEnable)
        {
            CardTemplate.NormalCostLabelTemp.enabled = isEnable;
        }

        public virtual void SetNormalLabelEnable(bool isEnable)
        {
            CardTemplate.NormalCostLabelTemp.enabled = isEnable;
            CardTemplate.NormalNameLabelTemp.enabled = isEnable;
        }

        /// <summary>
        /// Only unit cards with an existing hand overlay have attack and life icons to toggle.
        /// </summary>
        public void SetParameterIconEnable(bool isEnable)
        {
            if (_handParameter != null && CardInfo.IsUnit)
            {
                _handParameter._attackIcon.SetActive(isEnable);
                _handParameter._lifeIcon.SetActive(isEnable);
            }
        }

        public void SetNotCancelColliderEnable(bool isEnable)
        {
            CardTemplate.NotCancelCollider.enabled = isEnable;
        }

        public virtual void SetTillingAndOffset(Vector2 tilling, Vector2 offset)
        {

        }

        /// <summary>
        /// Virtual so a derived view can skip or change how the audio source component is added.
        /// </summary>
        protected virtual void SetupVoiceObject()
        {
            m_criAtomSource = GameObject.AddComponent<CriAtomSource>();
        }

        public virtual void SetVoiceFileCueName(string cueName)
        {
            // playOnStart is cleared so the cue plays only through PlayVoice.
            m_criAtomSource.cueName = cueName;
            m_criAtomSource.playOnStart = false;
        }

        public virtual void PlayVoice(string voiceName)
        {
            // Nothing plays until SetVoiceFileCueName has given the source a cue name.
            if (string.IsNullOrEmpty(m_criAtomSource.cueName))
            {
                return;
            }
            try
            {
                m_criAtomSource.Play(voiceName);
            }
            catch (Exception ex)
            {
                //iPhoneで比較的発生すると思われるエラー
                //ASSERTION: no device address? -1
                /*

				DspSoftwareSystemSend.c line [748]
				DspSoftwareSystemSend() error.  result= 0x802a0014*/
            }
        }

        public virtual void StopVoice()
        {
            // Stop is called only while the source reports Playing.
            if (m_criAtomSource.status == CriAtomSource.Status.Playing)
            {
                m_criAtomSource.Stop();
            }
        }

        public virtual VfxBase RecoveryInPlay()
        {
            return NullVfx.GetInstance();
        }

        /// <summary>
        /// Re-queues the hand effects after recovery: the spell-charge loop only when the card has
        /// spell charge with a positive count, and always a frame-effect shader load.
        /// </summary>
        public virtual VfxBase RecoveryInHand()
        {
            var parallelVfxPlayer = ParallelVfxPlayer.Create();

            if (CardInfo.SpellChargeCount > 0 && CardInfo.HasSpellCharge)
            {
                // The condition callback here always returns false.
                parallelVfxPlayer.Register(new HandEffectLoopStartVfx(this, () => { return false; }, HandEffectLoopStartVfx.HandEffectType.SpellCharge));
            }

            parallelVfxPlayer.Register(new LoadFrameEffectVfx(this.CardTemplate.FrameEffectHandCard));

            return parallelVfxPlayer;
        }

        /// <summary>
        /// Opponent cards are shown only to admins; everyone else gets NullVfx.
        /// </summary>
        public VfxBase ShowHandCardInfo(bool isRecovery = false)
        {
            if (!(this.CardInfo.IsPlayer || GameMgr.GetIns().IsAdmin))
            {
                return NullVfx.GetInstance();
            }

            // Attack and max life are captured now, when the vfx is built, so the labels show
            // these values even if the card changes before the vfx runs.
            int srcAtk = CardInfo.Atk;
            int srcLife = CardInfo.MaxLife;

            return InstantVfx.Create(() =>
            {
                // The first call builds the overlay; later calls only re-apply the icon layout for
                // the current preference.
                if (_handParameterInfo == null)
                {
                    CreateHandParameter();
                }
                else
                {
                    // アタック・体力の表示位置を現在の手札を圧縮するかどうかに応じて変更する
                    InitHandParameterIconPos(GetCurrentIconLayout());
                }

                //呪文ブースト等で残ROが変更した場合はアイコンの位置が大きいのから小さいのに切り替わるので、ストラテジーのインスタンスから生成し直す
                this.UpdateCostViewStrategy();

                // アタック・体力の数値を現在の値で更新する
                if (!CardInfo.IsPlayer && GameMgr.GetIns().IsAdmin)
                {
                    // 相手手札で、管理者なら右クリックで表示した時点の値
                    if (this.CardTemplate != null)
                    {
                        this.UpdateOffence(srcAtk);
                        this.UpdateLife(srcLife);
                    }
                }
                else
                {
                    // Outside the admin case, card labels are refreshed only during recovery,
                    // using the recalculated hand cost and current attack and life.
                    if (isRecovery)
                    {
                        UpdateCost((CardInfo as BattleCardBase).CalcHandCost().Value);
                        UpdateOffence(CardInfo.Atk);
                        UpdateLife(CardInfo.Life);
                    }
                }

                // The overlay labels always get the captured values, including when an admin views
                // an opponent's card.
                _handParameter._attackLabel.text = srcAtk.ToString();
                _handParameter._lifeLabel.text = srcLife.ToString();

                if (this._handParameterInfo != null)
                {
                    this._handParameterInfo.SetActive(true);
                }
            });
        }

        public void HideHandCardInfo()
        {
            if(this._handParameterInfo != null)
            {
                this._handParameterInfo.SetActive(false);
            }
        }

        public virtual VfxBase ShowAttackFinished()
        {
            return NullVfx.GetInstance();
        }

        public virtual VfxBase ShowAttackFinished(SkillBase skill)
        {
            return NullVfx.GetInstance();
        }

        /// <summary>
        /// The icon methods below return NullVfx when SetupIconAnimations has not run.
        /// </summary>
        public virtual VfxBase InitializeBattleCardIcon(BattleCardBase card, SkillCollectionBase collection)
        {
            if (BattleCardIconAnimations != null)
            {
                return BattleCardIconAnimations.Initialize(card, collection);
            }
            return NullVfx.GetInstance();
        }

        public virtual VfxBase UpdateBattleCardIconLabelNumber(BattleCardBase card, SkillCollectionBase collection)
        {
            if (BattleCardIconAnimations != null)
            {
                return BattleCardIconAnimations.UpdateLabelNumber();
            }
            return NullVfx.GetInstance();
        }
        public virtual VfxBase ShowBattleCardIcon()
        {
            if (BattleCardIconAnimations != null)
            {
                return BattleCardIconAnimations.ShowIcon();
            }
            return NullVfx.GetInstance();
        }

        public virtual VfxBase HideBattleCardIcon()
        {
            if (BattleCardIconAnimations != null)
            {
                return BattleCardIconAnimations.HideIcon();
            }
            return NullVfx.GetInstance();
        }

        /// <summary>
        /// Unlike the guarded icon methods above, this one defers its work into an InstantVfx with
        /// no null check, so SetupIconAnimations must have run before the vfx plays.
        /// </summary>
        public virtual VfxBase AddBattleCardIcon(string iconType, string iconFileName)
        {
            return InstantVfx.Create(() => {
                BattleCardIconAnimations.AddSkillIcon(iconType, iconFileName);
            });
        }

        public virtual VfxBase DeleteBattleCardIcon(string iconType)
        {
            return InstantVfx.Create(() => {
                BattleCardIconAnimations.DeleteSkillIcon(iconType);
            });
        }

        public virtual void HideAttackFinished()
        {

        }

        /// <summary>
        /// Re-looks up the material's shader by its own name and reassigns it; any exception from
        /// the lookup or assignment is discarded.
        /// </summary>
        protected static void SetupMaterialSelfShader(Material material) {
            try {
                material.shader = Shader.Find(material.shader.name);
            } catch {}
        }

        public virtual VfxBase LoadEvolveFrameEffect()
        {
            return new LoadFrameEffectVfx(this.CardTemplate.FrameEffectEvolve);
        }

        /// <summary>
        /// Vfx that finishes only when the effect manager reports the frame-effect shader setup
        /// done through its callback.
        /// </summary>
        class LoadFrameEffectVfx : VfxBase
        {
            /// <summary>
            /// The setter ignores writes, so completion can come only from the callback setting
            /// _isFrameEffectEnd.
            /// </summary>
            public override bool IsEnd { get { return _isFrameEffectEnd; } protected set { } }
            private bool _isFrameEffectEnd;

            public LoadFrameEffectVfx(GameObject frameEffectObject)
            {
                GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(frameEffectObject, () =>
                {
                    _isFrameEffectEnd = true;
                });
            }
        }

        // 手札パラメータを生成
        private void CreateHandParameter()
        {
            // Builds the overlay at most once; it also skips when the card has no GameObject.
            if (GameObject == null || _handParameterInfo != null)
            {
                return;
            }

            // 手札の説明を生成
            PrefabMgr prefabMgr = GameMgr.GetIns().GetPrefabMgr();
            List<GameObject> effects = new List<GameObject>();
            // Loads the prefab into the prefab manager before Get retrieves it for instantiation.
            prefabMgr.Load("UI/Battle/HandParameter");

            this._handParameterInfo = UnityEngine.Object.Instantiate(prefabMgr.Get("UI/Battle/HandParameter"));
            this._handParameter = this._handParameterInfo.GetComponent<HandParameter>();
            effects.Add(this._handParameterInfo);

            // Attached under the name HandParameter first, so the fixed local transform below is
            // relative to the card wrap object.
            this.AttachChild("HandParameter", this._handParameterInfo);
            this._handParameterInfo.transform.localPosition = HANDPARAMETER_POS;
            this._handParameterInfo.transform.localRotation = HANDPARAMETER_ROT;
            this._handParameterInfo.transform.localScale = HANDPARAMETER_SCALE;

            // アタックフォントを設定する
            UIManager.GetInstance().getUIBase_CardManager().SetNumberLabelStyle(_handParameter._attackLabel, CardInfo.BaseParameter.IsFoil);
            // The attack, life and cost labels get a number style chosen by whether the card is
            // foil.
            UIManager.GetInstance().getUIBase_CardManager().SetNumberLabelStyle(_handParameter._lifeLabel, CardInfo.BaseParameter.IsFoil);
            UIManager.GetInstance().getUIBase_CardManager().SetNumberLabelStyle(_handParameter._costLabel, CardInfo.BaseParameter.IsFoil);

            // 初期値設定
            _handParameter._attackLabel.text = CardInfo.BaseParameter.Atk.ToString();
            _handParameter._lifeLabel.text = CardInfo.BaseParameter.Life.ToString();
            _handParameter._costLabel.text = CardInfo.BaseParameter.Cost.ToString();

            // 生成したものを非表示に設定
            this.InitHandParameter();
        }

        /// <summary>
        /// Resets the overlay's icons; a no-op until CreateHandParameter has built it.
        /// </summary>
        public void InitHandParameter()
        {
            if(_handParameter == null)
            {
                return;
            }

            // どリーダーのATK、Life表示
            var visibility = CardInfo.IsUnit && CardInfo.IsPlayer && BattleManagerBase.GetIns().BattlePlayer.PlayerBattleView.HandControl.IsVisibleHand();
            _handParameter._attackIcon.SetActive(visibility);
            _handParameter._lifeIcon.SetActive(visibility);

            // コストは消費済みの場合、お店より先に出てしまう場合があるので非表示で初期化しておく
            _handParameter._costIcon.SetActive(false);

            InitHandParameterIconPos(GetCurrentIconLayout());
        }

        // 現在表示している手札における手札がコンプレスされているかどうかを判定し、合致するHandParameter.HandCardLayoutを返す
        public static HandParameter.IconLayout GetCurrentIconLayout()
        {
            if (!PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.FIXEDUSE_COST_INFO))
            {
                return HandParameter.IconLayout.Simple;
            }
            else
            {
                return HandParameter.IconLayout.FixedUse;
            }
        }

        protected virtual IHandCostView CreateHandCostView(HandCostViewType type)
        {
            // Reads _hasCardEnteredPlayQueue at each call, so later flag changes, including
            // ResetPlayQueueFlags, are seen by the strategy.
            Func<bool> getIsFixedCostDecreaseApplied = () =>
            {
                return this._hasCardEnteredPlayQueue;
            };

            if (type == HandCostViewType.FixedUse)
            {
                return new HandCostViewFixedUse(this, GetIsFixedUseEnable, GetIsActionCard, getIsFixedCostDecreaseApplied);
            }
            else
            {
                return new HandCostViewSimple(this, GetIsFixedUseEnable, GetIsActionCard, getIsFixedCostDecreaseApplied);
            }
        }

        /// <summary>
        /// FixedUse needs an existing hand overlay, at least one fixed-use cost and the preference
        /// enabled; failing any of these gives Simple.
        /// </summary>
        private HandCostViewType GetHandCostViewType()
        {
            if (HandParam != null && CardInfo.UseCostList.Count > 0 && PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.FIXEDUSE_COST_INFO))
            {
                return HandCostViewType.FixedUse;
            }
            else
            {
                return HandCostViewType.Simple;
            }
        }

        /// <summary>
        /// Swaps the cost strategy when the required type changes, calling OnExit on the old one
        /// and OnEnter on the new one; isForceUpdate rebuilds even when the type is unchanged.
        /// </summary>
        public void UpdateCostViewStrategy(bool isForceUpdate = false)
        {
            var nextCostViewType = GetHandCostViewType();

            if (!isForceUpdate && nextCostViewType == this._currentCostViewType)
            {
                return;
            }

            if(_costViewStrategy!=null)
            {
                this._costViewStrategy.OnExit();
            }

            this._costViewStrategy = this.CreateHandCostView(nextCostViewType);
            this._costViewStrategy.OnEnter();
            this._currentCostViewType = nextCostViewType;
        }

        public void InitHandParameterIconPos(HandParameter.IconLayout layout)
        {
            if (_handParameter != null)
            {
                _handParameter.InitIconPos(layout);
            }
        }

        /// <summary>
        /// Virtual factory so a derived view can supply its own target-select info.
        /// </summary>
        protected virtual AttackTargetSelectInfo CreateAttackTargetSelectInfo()
        {
            return new AttackTargetSelectInfo();
        }

        protected virtual InPlayCardFrameEffectControl CreateInPlayCardFrameEffectControl(BuildInfo buildInfo)
        {
            // Passes a lambda rather than the template itself, so the control resolves
            // CardTemplate lazily each time it needs it.
            return new InPlayCardFrameEffectControl(() =>
            {
                return this.CardTemplate;
            }, buildInfo._getIsAbleToAttack, buildInfo._getIsUnableToAttackClass);
        }

        /// <summary>
        /// Attack-targeting state for a card on the field: the queue of attack pairs it takes part
        /// in and a counter that suspends targeting movement.
        /// </summary>
        public class AttackTargetSelectInfo
        {
            public readonly Queue<AttackSelectControl.AttackPair> _attackPairsCardIsInvolvedIn;

            public bool _isBeingSelectedInAttack = false;

            public AttackSelectControl.AttackPair CurrentAttackPairCardIsInvolvedIn
            {
                get
                {
                    // Returns null for an empty queue; otherwise the oldest pair, without removing
                    // it.
                    if (_attackPairsCardIsInvolvedIn.Count <= 0)
                    {
                        return null;
                    }

                    return _attackPairsCardIsInvolvedIn.Peek();
                }
            }

            public bool IsCardInvolvedInAttack
            {
                get
                {
                    return _attackPairsCardIsInvolvedIn.Any();
                }
            }

            /// <summary>
            /// A nesting counter, not a flag: the property stays true until every returned release
            /// action has run.
            /// </summary>
            private int _uneffectedByAttackTargettingCount = 0;
            public bool IsUneffectedByAttackTargetting
            {
                get
                {
                    return (_uneffectedByAttackTargettingCount > 0);
                }
            }

            public AttackTargetSelectInfo()
            {
                this._attackPairsCardIsInvolvedIn = new Queue<AttackSelectControl.AttackPair>();
                this._isBeingSelectedInAttack = false;
                this._uneffectedByAttackTargettingCount = 0;
            }

            /// <summary>
            /// Each call increments the counter and returns an action that decrements it once; two
            /// calls need two releases before the property reads false again.
            /// </summary>
            public virtual System.Action DisableAttackTargettingMovement()
            {
                this._uneffectedByAttackTargettingCount++;

                return () =>
                {
                    this._uneffectedByAttackTargettingCount--;
                };
            }
        }

        /// <summary>
        /// Clears both play-queue flags; the cost strategy's callback sees the cleared value on its
        /// next check.
        /// </summary>
        public void ResetPlayQueueFlags()
        {
            this._hasCardEnteredPlayQueue = false;
            this._isCardQueuedToBePlayed = false;
        }

        // 召喚演出を遅らせる時用に、カードのモデルまで含んだ親をフィールド単位ではなくバトル単位の親オブジェクトに移す処理
        public void SetCutInLayerNormalObject()
        {
            // The normal model is deactivated while its layer and the card's parent change, then
            // re-enabled.
            GameObject normalObject = this.CardTemplate.CardNormalTemp.gameObject;
            normalObject.SetActive(false);
            // Every object under the normal model is moved to the CutInCard layer.
            MotionUtils.SetLayerAll(normalObject, (int)BattleManagerBase.GameObjectLayerType.CutInCard);

            // Reparents the whole card, not just the normal model, under the battle-level cut-in
            // container.
            Transform.parent = BattleManagerBase.GetIns().CutInContainer.transform;
            normalObject.SetActive(true);
        }
    }
}
