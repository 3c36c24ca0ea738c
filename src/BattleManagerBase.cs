using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.Battle;
using Wizard.Battle.Mulligan;
using Wizard.Battle.Phase;
using Wizard.Battle.Resource;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;
using Wizard.BattleMgr;

/// <summary>
/// Runs one battle: builds the two sides and their decks, steps through the phases (opening,
/// mulligan, turns, result), passes the turn, and ends the battle when a leader falls, a deck runs
/// out or a side retires.
/// </summary>
public abstract partial class BattleManagerBase
{
    public enum FINISH_TYPE
    {
        NONE,
        CLASS_DEAD,
        DECK_OUT,
        RETIRE,
        SPECIAL_WIN,
        DISCONNECT,
    }

    public enum BATTLE_RESULT_TYPE
    {
        NONE,
        WIN,
        LOSE,
        CONSISTENCY,
    }

    public enum GameObjectLayerType
    {
        Default = 0,
        CutInCard = 14,
    }

    /// <summary>Which card to make, and for which side.</summary>
    public class CardCreateInfo
    {
        public int Id { get; private set; }
        public bool IsPlayer { get; private set; }
        public bool IsChosenCard { get; private set; }
        public NetworkBattleDefine.NetworkCardPlaceState PlaceState { get; private set; }
        public bool IsToken { get; private set; }
        public SkillBase Skill { get; private set; }

        public CardCreateInfo(int id, bool isPlayer, bool isChosenCard = false, NetworkBattleDefine.NetworkCardPlaceState placeState = NetworkBattleDefine.NetworkCardPlaceState.None, bool isToken = false, SkillBase skill = null)
        {
            Id = id;
            IsPlayer = isPlayer;
            IsChosenCard = isChosenCard;
            PlaceState = placeState;
            IsToken = isToken;
            Skill = skill;
        }
    }

    /// <summary>The index a new card takes; -1 asks for the next free one.</summary>
    public class IndexInfo
    {
        public int AddIndex { get; private set; }
        public int OpponentIndex { get; private set; }
        public bool IsDeck { get; private set; }
        public int DeckIndex { get; private set; }

        public IndexInfo(int addIndex, int opponentIndex = -1, bool isDeck = false, int deckIndex = -1)
        {
            AddIndex = addIndex;
            OpponentIndex = opponentIndex;
            IsDeck = isDeck;
            DeckIndex = deckIndex;
        }
    }

    private static BattleManagerBase _instance;

    public static bool IsTutorial { get; protected set; }
    public static bool IsForecast { get; set; }
    public static bool UseCustomMouse { get; protected set; }

    protected IPhase _phase;
    private int _nextCardIndex;
    private FINISH_TYPE _finishType = FINISH_TYPE.NONE;
    private bool _isBattleEnd;
    private bool _isPlayerWin;

    public static BattleManagerBase GetIns()
    {
        return _instance;
    }

    /// <summary>
    /// Makes the manager for the battle type: a battle against the computer, or a matched one
    /// against a player (or the server's computer player), recorded so it can be resumed. A
    /// resumed network battle is made by the title steps instead.
    /// </summary>
    public static BattleManagerBase Create(DataMgr.BattleType battleType)
    {
        if (DataMgr.IsNetworkBattleType(battleType))
        {
            // a replay is played from its record, which is kept for no resumption
            if (GameMgr.GetIns().IsReplayBattle)
            {
                return new NetworkReplayBattleMgr(new NetworkBattleMgrContentsCreator(new Wizard.Battle.Recovery.NullRecoveryRecordManager()));
            }
            // a watched battle is played from what the node relays; its watcher keeps no record to resume
            if (GameMgr.GetIns().IsWatchBattle)
            {
                return new NetworkWatchBattleMgr(new NetworkBattleMgrContentsCreator(new Wizard.Battle.Recovery.NullRecoveryRecordManager()));
            }
            bool isAI = GameMgr.GetIns().IsAINetwork;
            var networkCreator = new NetworkBattleMgrContentsCreator(isAI
                ? new Wizard.Battle.Recovery.AINetworkBattleRecoveryRecordManager(Wizard.Battle.Recovery.RecoveryRecordManagerBase.DEFAULT_RECOVERY_AI_NETWORK_FILE_NAME)
                : (Wizard.Battle.Recovery.IRecoveryRecordManager)new Wizard.Battle.Recovery.NetworkBattleRecoveryRecordManager());
            return isAI ? new AINetworkBattleManager(networkCreator) : (BattleManagerBase)new NetworkStandardBattleMgr(networkCreator);
        }
        if (!DataMgr.IsSingleBattleType(battleType))
        {
            return null;
        }
        var contentsCreator = new StandardBattleMgrContentsCreator(new Wizard.Battle.Recovery.SingleBattleRecoveryRecordManager());
        if (battleType == DataMgr.BattleType.Quest && GameMgr.GetIns().GetDataMgr().PuzzleQuestId != 0)
        {
            return new PuzzleBattleManager(contentsCreator);
        }
        return new SingleBattleMgr(contentsCreator);
    }

    protected BattleManagerBase(IBattleMgrContentsCreator contentsCreator)
    {
        _instance = this;
        // the tutorial's own battles (a story's tutorial battle is the story's)
        IsTutorial = this is Wizard.Battle.Tutorial.TutorialBattleMgrBase && !IsStoryTutorial;
        ContentsCreator = contentsCreator;
        RandomSeed = contentsCreator.RandomSeed;
        Random = new System.Random(RandomSeed);
        BattleResourceMgr = contentsCreator.CreateResourceMgr();
        VfxMgr = contentsCreator.CreateVfxMgr();
        PhaseCreator = contentsCreator.CreatePhaseCreator(this);
        BattlePlayer = CreateBattlePlayer();
        BattleEnemy = CreateBattleEnemy();
        OperateMgr = CreateOperateMgr();
        MulliganMgr = new SingleMulliganMgr();
    }

    public IBattleMgrContentsCreator ContentsCreator { get; private set; }
    public int RandomSeed { get; private set; }
    /// <summary>The battle's one source of chance, seeded so a battle can be replayed.</summary>
    public System.Random Random { get; private set; }
    public IBattleResourceMgr BattleResourceMgr { get; private set; }
    public VfxMgr VfxMgr { get; private set; }
    public IPhaseCreator PhaseCreator { get; private set; }
    public OperateMgr OperateMgr { get; protected set; }
    public IMulliganMgr MulliganMgr { get; protected set; }
    public SingleMulliganMgr SingleMulliganMgr { get { return MulliganMgr as SingleMulliganMgr; } }
    /// <summary>Plays the enemy's turns; none until a battle sets one up.</summary>
    public IEnemyAI EnemyAI { get; protected set; }

    public BattlePlayer BattlePlayer { get; private set; }
    public BattleEnemy BattleEnemy { get; private set; }

    public bool IsRecovery { get; set; }
    public virtual bool IsPuzzleMgr { get { return false; } }
    public virtual bool IsVirtualBattle { get { return false; } }
    protected virtual bool IsStoryTutorial { get { return false; } }
    protected virtual bool DisableCustomMouse { get { return false; } }
    public bool IsFirst { get; private set; }
    public bool IsPlayerRetire { get; private set; }
    public bool HasFocus { get; set; } = true;
    public bool IsStopOperate { get; set; }
    public bool IsPaused { get; private set; }
    public int DamageCount { get; set; }
    public int isStorySuccessful { get; set; }

    /// <summary>Turns played so far by both sides together.</summary>
    public int CurrentTurn { get { return BattlePlayer.Turn + BattleEnemy.Turn; } }

    /// <summary>Raised when the opening starts, with whether the player goes first.</summary>
    public event Action<bool> OnStartOpening;

    /// <summary>
    /// A number from 0 below max drawn from the battle's seeded source, so a replay or a resume
    /// draws the same.
    /// </summary>
    public int StableRandom(int max)
    {
        return max <= 0 ? 0 : Random.Next(max);
    }

    /// <summary>Forgets the special rules of a story battle once it is over.</summary>
    public void OnBattleSettingInfoClearIsNullClear()
    {
        GameMgr.GetIns().GetDataMgr().ClearSpecialBattleSettingInfo();
    }

    /// <summary>Starts recording the battle so it can be resumed.</summary>
    public virtual void StartRecoveryRecording()
    {
        var dataMgr = GameMgr.GetIns().GetDataMgr();
        ContentsCreator.RecoveryRecordManager.SetupRecording(this, dataMgr.m_BattleType, RandomSeed, dataMgr.GetSoroPlay3DFieldID());
    }

    /// <summary>Gives each side its evolution points for the order of play.</summary>
    public void SetupEvolCount(bool didPlayerGoFirst)
    {
        BattlePlayer.SetupEp(didPlayerGoFirst);
        BattleEnemy.SetupEp(!didPlayerGoFirst);
    }

    protected virtual BattlePlayer CreateBattlePlayer()
    {
        return new BattlePlayer(this);
    }

    protected virtual BattleEnemy CreateBattleEnemy()
    {
        return new BattleEnemy(this);
    }

    protected OperateMgr CreateOperateMgr()
    {
        return new OperateMgr(this);
    }

    #region sides

    public BattlePlayerBase GetBattlePlayer(bool isPlayer)
    {
        return isPlayer ? (BattlePlayerBase)BattlePlayer : BattleEnemy;
    }

    /// <summary>The given side as "self" and the other as "opponent".</summary>
    public BattlePlayerPair GetBattlePlayerPair(bool isSelf)
    {
        return new BattlePlayerPair(GetBattlePlayer(isSelf), GetBattlePlayer(!isSelf));
    }

    public BattlePlayerReadOnlyInfoPair GetBattlePlayerInfoPair(bool isPlayer)
    {
        return GetBattlePlayerPair(isPlayer);
    }

    /// <summary>The side whose turn it is.</summary>
    public BattlePlayerBase TurnPlayer { get { return BattlePlayer.IsSelfTurn ? (BattlePlayerBase)BattlePlayer : BattleEnemy; } }

    public bool IsTurnEnd { get { return !BattlePlayer.IsSelfTurn && !BattleEnemy.IsSelfTurn; } }

    public virtual int GetMaxDeckCount(bool isSelf)
    {
        var deck = isSelf ? GameMgr.GetIns().GetDataMgr().GetCurrentDeckData() : GameMgr.GetIns().GetDataMgr().GetCurrentEnemyDeckData();
        return deck != null ? deck.Count : 0;
    }

    #endregion

    #region cards

    /// <summary>
    /// What makes a card's skills. A battle that has its own kinds of skills (a network battle's
    /// record what they chose to send) gives its own creator.
    /// </summary>
    public virtual SkillCreator CreateSkillCreator(BattleCardBase ownerCard, BattlePlayerBase selfBattlePlayer, BattlePlayerBase opponentBattlePlayer, IBattleResourceMgr resourceMgr)
    {
        return new SkillCreator(ownerCard, selfBattlePlayer, opponentBattlePlayer, resourceMgr);
    }

    /// <summary>The next free card index; indexes tell the cards of a battle apart.</summary>
    protected int SetupCardIndex(BattlePlayerBase battlePlayer, int addIndex)
    {
        if (addIndex >= 0)
        {
            _nextCardIndex = Math.Max(_nextCardIndex, addIndex + 1);
            return addIndex;
        }
        return _nextCardIndex++;
    }

    /// <summary>Makes the card object of the right kind for the card's type.</summary>
    protected BattleCardBase CreateBattleCard(int cardId, bool isPlayer, GameObject cardObject, CardParameter cardParameter, BattlePlayerBase battlePlayer, int index)
    {
        var buildInfo = new BattleCardBase.BuildInfo(cardId, isPlayer, cardObject, cardParameter, battlePlayer, GetBattlePlayer(!isPlayer), index, BattleResourceMgr, BattleCamera, _backGround, cardObject == null);
        BattleCardBase card;
        switch (cardParameter.CharType)
        {
            case CardBasePrm.CharaType.SPELL:
                card = new SpellBattleCard(buildInfo);
                break;
            case CardBasePrm.CharaType.FIELD:
            case CardBasePrm.CharaType.CHANT_FIELD:
                card = new FieldBattleCard(buildInfo);
                break;
            default:
                card = new UnitBattleCard(buildInfo);
                break;
        }
        SetupCardEvent(card);
        battlePlayer.SetupCard(card);
        return card;
    }

    public virtual VfxWith<BattleCardBase> CreateBattleCardWithGameObject(CardCreateInfo info, IndexInfo indexInfo, int repeatCount = -1, bool isVirtual = false, bool isActualCard = false)
    {
        CardParameter cardParameter = CardMaster.GetInstanceForBattle().GetCardParameterFromId(info.Id);
        BattlePlayerBase battlePlayer = GetBattlePlayer(info.IsPlayer);
        int index = SetupCardIndex(battlePlayer, indexInfo.AddIndex);
        GameObject cardObject = isVirtual ? null : CreateBaseCardGameObject(cardParameter, info.IsPlayer, index);
        BattleCardBase card = CreateBattleCard(info.Id, info.IsPlayer, cardObject, cardParameter, battlePlayer, index);
        return new VfxWith<BattleCardBase>(isVirtual ? NullVfx.GetInstance() : card.LoadResource(), card);
    }

    public virtual VfxWith<BattleCardBase> MetamorphoseCard(int cardId, bool isPlayer, int addIndex, SkillBase skill)
    {
        return CreateBattleCardWithGameObject(new CardCreateInfo(cardId, isPlayer, false, NetworkBattleDefine.NetworkCardPlaceState.None, false, skill), new IndexInfo(addIndex));
    }

    /// <summary>
    /// Draws take a card at random from the deck rather than its top card. A scripted battle keeps
    /// its deck in order and draws from the top until it sets this.
    /// </summary>
    public bool IsRandomDraw { get; protected set; }

    /// <summary>Whether the decks are the script's, kept in the order given.</summary>
    protected virtual bool IsScriptedDeck { get { return false; } }

    /// <summary>Fills a side's deck from card ids and shuffles it (a scripted deck keeps its order).</summary>
    protected VfxBase BuildDeck(BattlePlayerBase battlePlayer, IEnumerable<int> cardIds)
    {
        var parallel = ParallelVfxPlayer.Create(Array.Empty<VfxBase>());
        foreach (int id in cardIds)
        {
            var created = CreateBattleCardWithGameObject(new CardCreateInfo(id, battlePlayer.IsPlayer), new IndexInfo(-1));
            battlePlayer.AddDeck(created.Value);
            parallel.Register(created.Vfx);
        }
        if (!IsScriptedDeck)
        {
            battlePlayer.ShuffleDeck();
        }
        return parallel;
    }

    /// <summary>Whether the player's deck is made (indexed and shuffled) before the enemy's.</summary>
    protected virtual bool IsPlayerDeckMadeFirst { get { return true; } }

    /// <summary>Makes both leaders with their emotes, both decks from what the data manager holds, and each side's class information UI.</summary>
    public virtual VfxBase SetupBattlePlayers()
    {
        var dataMgr = GameMgr.GetIns().GetDataMgr();
        BattlePlayer.SetupClass(dataMgr.GetPlayerCharaId());
        BattleEnemy.SetupClass(dataMgr.GetEnemyCharaId());
        // the leaders' emotes, the user's with its icons
        IInnerOptionsBuilder options = CreateEnemyInnerOptionsBuilder();
        BattlePlayer.SetView(BattlePlayer.PlayerBattleView, options.CreatePlayerEmotion(BattlePlayer.Class.ClassBattleCardView));
        BattleEnemy.SetView(BattleEnemy.BattleView, options.CreateEnemyEmotion(BattleEnemy.Class.ClassBattleCardView));
        var parallel = ParallelVfxPlayer.Create(Array.Empty<VfxBase>());
        foreach (var side in IsPlayerDeckMadeFirst ? new BattlePlayerBase[] { BattlePlayer, BattleEnemy } : new BattlePlayerBase[] { BattleEnemy, BattlePlayer })
        {
            parallel.Register(BuildDeck(side, (side.IsPlayer ? dataMgr.GetCurrentDeckData() : dataMgr.GetCurrentEnemyDeckData()) ?? new List<int>()));
            parallel.Register(Wizard.Battle.UI.ClassInfomationUICreator.Create(side, BattleUIContainer != null ? BattleUIContainer.transform : null));
        }
        SetupEvent();
        SetupBattlePlayersEvent();
        return parallel;
    }

    public virtual void SetupCardEvent(BattleCardBase card)
    {
        // a card that leaves play stops its lasting skills; a destroyed one runs its last skills
        card.OnDestroy += (c, skillProcessor) => SkillProcessor.CallLeave(c, true);
        card.OnBanish += (c, skillProcessor) => SkillProcessor.CallLeave(c, false);
        card.OnReturnCard += (c, skillProcessor) => SkillProcessor.CallLeave(c, false);
        card.OnMetamorphose += (c, skillProcessor) => SkillProcessor.CallLeave(c, false);
    }

    protected virtual void SetupEvent()
    {
        // The skills that hear a card come into play and the turns start and end.
        SkillProcessor.ClearTimedStops();
        foreach (var side in new BattlePlayerBase[] { BattlePlayer, BattleEnemy })
        {
            var player = side;
            player.OnAddPlayCardEvent += (card, isGetoff, skillProcessor) => VfxMgr.RegisterSequentialVfx(SkillProcessor.CallEnterPlay(card));
            player.OnTurnStartBeforeDraw += skillProcessor => SkillProcessor.CallTurnStart(player);
            player.OnTurnEnd += skillProcessor => SkillProcessor.CallTurnEnd(player);
        }
    }

    /// <summary>A side had to draw from an empty deck: it loses.</summary>
    protected void OnShortageDeck(BattlePlayerBase battlePlayer)
    {
        VfxMgr.RegisterSequentialVfx(battlePlayer.SendShortageDeck());
    }

    public virtual void SetupBattlePlayersEvent()
    {
    }

    protected virtual void SetupInstantEndTurnConditions()
    {
    }

    #endregion

    #region phases

    public IPhase GetCurrentPhase()
    {
        return _phase;
    }

    /// <summary>Ends the current phase and starts the next; the effects run one after the other.</summary>
    public virtual VfxBase ChangePhase(IPhase phase)
    {
        var sequence = SequentialVfxPlayer.Create(Array.Empty<VfxBase>());
        if (_phase != null)
        {
            sequence.Register(_phase.Teardown());
        }
        _phase = phase;
        if (phase != null)
        {
            sequence.Register(phase.Setup());
        }
        return sequence;
    }

    /// <summary>
    /// Decides who goes first (0: the player, 1: the enemy, anything else: by chance) and starts
    /// the opening.
    /// </summary>
    public virtual void StartOpening(int FirstAttack)
    {
        bool isPlayerFirst = FirstAttack == 0 || (FirstAttack != 1 && Random.Next(2) == 0);
        var special = GameMgr.GetIns().GetDataMgr().SpecialBattleSettingInfo;
        if (special != null && special.PlayerPlayFirst.HasValue)
        {
            isPlayerFirst = special.PlayerPlayFirst.Value;
        }
        DecideFirst(isPlayerFirst);
        OnStartOpening?.Invoke(isPlayerFirst);
        VfxMgr.RegisterSequentialVfx(ChangePhase(PhaseCreator.CreateOpeningPhase()));
    }

    public void DecideFirst(bool isPlayerFirst)
    {
        IsFirst = isPlayerFirst;
        BattlePlayer.SetGameFirst(isPlayerFirst);
        BattleEnemy.SetGameFirst(!isPlayerFirst);
    }

    /// <summary>The player is done choosing the cards to swap.</summary>
    public virtual void MulliganSubmit()
    {
        OnSubmitMulligan?.Invoke();
    }

    public event Action OnSubmitMulligan;

    /// <summary>Starts the first turn, of the side that goes first.</summary>
    public virtual VfxBase StartBattle()
    {
        var first = IsFirst ? (BattlePlayerBase)BattlePlayer : BattleEnemy;
        return TurnStart(first);
    }

    public virtual void Update(float dt)
    {
        if (IsPaused)
        {
            return;
        }
        VfxMgr.Update(dt);
        if (TouchControl != null)
        {
            TouchControl.Update(dt);
        }
        if (_phase == null)
        {
            return;
        }
        var next = _phase.Update(dt);
        if (next != null)
        {
            if (!ReferenceEquals(next.Vfx, NullVfx.GetInstance()))
            {
                VfxMgr.RegisterSequentialVfx(next.Vfx);
            }
            if (next.Value != null && next.Value != _phase)
            {
                VfxMgr.RegisterSequentialVfx(ChangePhase(next.Value));
            }
        }
    }

    public void Pause()
    {
        IsPaused = true;
        if (_phase != null)
        {
            _phase.Pause();
        }
    }

    public void Resume()
    {
        IsPaused = false;
    }

    #endregion

    #region turns

    /// <summary>Starts a side's turn. Starting a turn with an empty deck loses the battle.</summary>
    public VfxBase TurnStart(BattlePlayerBase battlePlayer)
    {
        if (IsBattleEnd)
        {
            return NullVfx.GetInstance();
        }
        var sequence = SequentialVfxPlayer.Create(Array.Empty<VfxBase>());
        battlePlayer.TurnStart();
        sequence.Register(OperateMgr.DestroyDeadCards());
        sequence.Register(JudgeBattleResult());
        sequence.Register(InstantVfx.Create(battlePlayer.TurnStartEffectEnd));
        return sequence;
    }

    /// <summary>
    /// Ends the turn of the side whose turn it is. The next turn starts when the side reports the
    /// end finished (see ControlTurnStartPlayer and ControlTurnStartOpponent).
    /// </summary>
    public VfxBase TurnEnd(BattlePlayerBase battlePlayer)
    {
        if (!battlePlayer.IsSelfTurn || IsBattleEnd)
        {
            return NullVfx.GetInstance();
        }
        // The turn end's skills run first (they may end the battle); then the turn passes.
        var sequence = SequentialVfxPlayer.Create(Array.Empty<VfxBase>());
        sequence.Register(battlePlayer.RunTurnEndSkills(new SkillProcessor()));
        sequence.Register(OperateMgr.DestroyDeadCards());
        sequence.Register(JudgeBattleResult());
        if (IsBattleEnd)
        {
            return sequence;
        }
        battlePlayer.TurnEnd();
        return sequence;
    }

    /// <summary>After the player's turn ends, the enemy's starts (or the player's again on an extra turn).</summary>
    public virtual VfxBase ControlTurnStartOpponent()
    {
        var next = BattlePlayer.IsExtraTurn ? (BattlePlayerBase)BattlePlayer : BattleEnemy;
        BattlePlayer.IsExtraTurn = false;
        return TurnStart(next);
    }

    /// <summary>After the enemy's turn ends, the player's starts (or the enemy's again on an extra turn).</summary>
    public virtual VfxBase ControlTurnStartPlayer()
    {
        var next = BattleEnemy.IsExtraTurn ? (BattlePlayerBase)BattleEnemy : BattlePlayer;
        BattleEnemy.IsExtraTurn = false;
        return TurnStart(next);
    }

    /// <summary>The enemy's turn the computer was last started on.</summary>
    private int _enemyAIStartedTurn = -1;

    /// <summary>
    /// On the enemy's turn the computer plays it (started once a turn); with no computer player
    /// set up, the enemy passes at once.
    /// </summary>
    public virtual void UpdateEnemyTurn(float dt)
    {
        if (!BattleEnemy.IsSelfTurn)
        {
            return;
        }
        if (EnemyAI != null && BattleEnemy.EnableEnemyAI)
        {
            if (_enemyAIStartedTurn != BattleEnemy.Turn)
            {
                _enemyAIStartedTurn = BattleEnemy.Turn;
                EnemyAI.ExecuteEnemyAI(false);
            }
            return;
        }
        VfxMgr.RegisterSequentialVfx(OperateMgr.TurnEndOperation(false));
    }

    #endregion

    #region end of battle

    /// <summary>The battle ends when a leader has no life left, a deck ran dry, or a side retired.</summary>
    public virtual bool IsBattleEnd
    {
        get
        {
            if (_isBattleEnd)
            {
                return true;
            }
            return (BattlePlayer.Class != null && BattlePlayer.Class.IsDead) || (BattleEnemy.Class != null && BattleEnemy.Class.IsDead)
                || BattlePlayer.IsShortageDeckLose || BattleEnemy.IsShortageDeckLose;
        }
    }

    public FINISH_TYPE FinishType { get { return _finishType; } }
    public bool IsPlayerWin { get { return _isPlayerWin; } }

    /// <summary>
    /// A side has lost: its leader fell, its deck ran out, or it retired. The battle ends and the
    /// result phase starts.
    /// </summary>
    public VfxBase DeadClass(bool isPlayer, FINISH_TYPE finishType)
    {
        if (_isBattleEnd)
        {
            return NullVfx.GetInstance();
        }
        _finishType = finishType;
        if (isPlayer && finishType == FINISH_TYPE.RETIRE)
        {
            IsPlayerRetire = true;
        }
        return EndBattle(!isPlayer);
    }

    /// <summary>
    /// Works out who won once a change may have ended the battle. Both leaders falling at once is
    /// a loss for the side whose turn it is.
    /// </summary>
    public virtual VfxBase JudgeBattleResult()
    {
        if (_isBattleEnd || !IsBattleEnd)
        {
            return NullVfx.GetInstance();
        }
        bool playerLost = (BattlePlayer.Class != null && BattlePlayer.Class.IsDead) || BattlePlayer.IsShortageDeckLose;
        bool enemyLost = (BattleEnemy.Class != null && BattleEnemy.Class.IsDead) || BattleEnemy.IsShortageDeckLose;
        bool playerWins = playerLost && enemyLost ? !BattlePlayer.IsSelfTurn : enemyLost;
        _finishType = BattlePlayer.IsShortageDeckLose || BattleEnemy.IsShortageDeckLose ? FINISH_TYPE.DECK_OUT : FINISH_TYPE.CLASS_DEAD;
        return EndBattle(playerWins);
    }

    /// <summary>Raised when the battle ends in the player's win.</summary>
    public event Action OnWin;

    private VfxBase EndBattle(bool isPlayerWin)
    {
        _isBattleEnd = true;
        _isPlayerWin = isPlayerWin;
        // a story's battle is its chapter's success when won (the story's finish reports it)
        isStorySuccessful = isPlayerWin ? 1 : 0;
        if (isPlayerWin)
        {
            OnWin?.Invoke();
        }
        // a result screen made with the view (a tutorial's) starts as the result phase sets up
        bool isResultWithView = BattleResultControl != null;
        FinishBattle();
        IResultPhase result = PhaseCreator.CreateResultPhase(isPlayerWin);
        if (isResultWithView)
        {
            result.OnSetupEnd += () => BattleResultControl.StartUI(isPlayerWin, Camera);
        }
        return ChangePhase(result);
    }

    public virtual void InitiateGameEndSequence(bool hasWon)
    {
        VfxMgr.RegisterSequentialVfx(DeadClass(!hasWon, hasWon ? FINISH_TYPE.CLASS_DEAD : FINISH_TYPE.RETIRE));
    }

    public virtual void PlayRetire()
    {
        VfxMgr.RegisterSequentialVfx(DeadClass(true, FINISH_TYPE.RETIRE));
    }

    public virtual void FinishBattle()
    {
    }

    #endregion
}
