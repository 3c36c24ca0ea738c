using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Wizard;
using Wizard.Battle;
using Wizard.Battle.Player.Emotion;
using Wizard.Battle.Resource;
using Wizard.Battle.UI;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>
/// One side of the battle: its leader, deck, hand, field, cemetery and banished cards, its play
/// points and evolution points, and the turn it is on.
/// </summary>
public abstract class BattlePlayerBase : IBattlePlayerReadOnlyInfo
{
    /// <summary>A card and the turn something happened to it.</summary>
    public class TurnAndCard
    {
        public int Turn { get; private set; }
        public BattleCardBase Card { get; private set; }

        public TurnAndCard(int turn, BattleCardBase card)
        {
            Turn = turn;
            Card = card;
        }
    }

    public const int MAX_PP = 10;
    public const int MAX_HAND = 9;
    public const int MAX_INPLAY = 5;
    public const int FIRST_HAND_COUNT = 3;
    /// <summary>Evolution points: the side that goes first has two, the other three.</summary>
    public const int FIRST_PLAYER_EP = 2;
    public const int SECOND_PLAYER_EP = 3;
    /// <summary>Evolving opens on the side's fifth turn going first, fourth going second.</summary>
    public const int FIRST_PLAYER_EVOLVE_WAIT_TURN = 5;
    public const int SECOND_PLAYER_EVOLVE_WAIT_TURN = 4;

    protected readonly List<BattleCardBase> _deckCardList = new List<BattleCardBase>();
    protected readonly List<BattleCardBase> _handCardList = new List<BattleCardBase>();
    protected readonly List<BattleCardBase> _inPlayCards = new List<BattleCardBase>();
    protected readonly List<BattleCardBase> _cemeteryList = new List<BattleCardBase>();
    protected readonly List<BattleCardBase> _banishList = new List<BattleCardBase>();
    private readonly List<BattleCardBase> _gameDrawCards = new List<BattleCardBase>();
    private readonly List<BattleCardBase> _turnDrawCards = new List<BattleCardBase>();
    private readonly List<BattleCardBase> _gamePlayCards = new List<BattleCardBase>();
    private readonly List<BattleCardBase> _turnPlayCards = new List<BattleCardBase>();
    private readonly List<BattleCardBase> _gameSummonCards = new List<BattleCardBase>();
    private readonly List<BattleCardBase> _turnSummonCards = new List<BattleCardBase>();
    private readonly List<TurnAndCard> _pastSummonCards = new List<TurnAndCard>();
    private readonly List<TurnAndCard> _destroyCards = new List<TurnAndCard>();
    private readonly List<BattleCardBase> _evolvedCards = new List<BattleCardBase>();
    private readonly List<BattleCardBase> _discardCards = new List<BattleCardBase>();
    private readonly List<BattleCardBase> _returnCards = new List<BattleCardBase>();
    private readonly List<BattleCardBase> _leftCards = new List<BattleCardBase>();
    private readonly List<BattleCardBase> _burialRiteCards = new List<BattleCardBase>();
    private readonly List<BattleCardBase> _metamorphosedCards = new List<BattleCardBase>();
    private readonly List<BattleCardBase> _skillSummonedCards = new List<BattleCardBase>();
    private readonly List<BattleCardBase> _healingCards = new List<BattleCardBase>();
    private readonly List<BattleCardBase> _reservedCardList = new List<BattleCardBase>();

    private int _pp;
    private int _ppTotal;

    public BattleManagerBase BattleMgr { get; private set; }
    public bool IsPlayer { get; private set; }
    public ClassBattleCardBase Class { get; protected set; }
    public IBattlePlayerView BattleView { get; protected set; }
    public IEmotion Emotion { get; protected set; }
    public BattleCamera BattleCamera { get { return BattleMgr.BattleCamera; } }
    public HandControl HandControl { get { return BattleView.HandControl; } }
    public IStatusPanelControl StatusPanelControl { get { return BattleView.StatusParentPanel != null ? BattleView.StatusParentPanel.GetComponent<IStatusPanelControl>() : null; } }

    public BattlePlayerBase Opponent { get { return BattleMgr.GetBattlePlayer(!IsPlayer); } }

    public int Turn { get; private set; }
    public bool IsSelfTurn { get; private set; }
    public bool IsGameFirst { get; private set; }
    public bool IsExtraTurn { get; set; }
    public ObscuredInt TurnPlayCardCount { get; private set; }
    public int TurnNecromanceCount { get; set; }
    public int TurnEvolveCount { get; private set; }
    public int RallyCount { get; private set; }
    public int DeckBanishCount { get; set; }
    public int GameResonanceStartCount { get; set; }
    public int TurnResonanceStartCount { get; set; }
    public List<int> TurnStartLifeList { get; private set; }
    public bool IsShortageDeckLose { get; private set; }
    public bool IsShortageDeck { get { return _deckCardList.Count == 0; } }

    public ObscuredInt EpTotal { get; private set; }
    public ObscuredInt CurrentEpCount { get; private set; }
    public int UsedEpCount { get; private set; }
    /// <summary>The turns of its own the side still waits before it may evolve (none from its evolve turn on), as the detail panel and the status panel count them down.</summary>
    public int EvolveWaitTurnCount { get { return System.Math.Max(0, _evolveTurn - Turn); } }
    private int _evolveTurn;
    /// <summary>Evolution is open to the side this turn (as the detail panel's evolve button and the EP icon show it).</summary>
    public bool NowTurnEvol { get { return CanEvolveThisTurn; } }
    /// <summary>The side has used an evolution point this turn.</summary>
    public bool IsTurnEvolved { get; private set; }

    /// <summary>True from the turn start until its effects have played.</summary>
    public bool IsTurnStartEffectNotFinished { get; protected set; }

    public virtual void TurnStartEffectEnd()
    {
        IsTurnStartEffectNotFinished = false;
    }

    public int DamageClassFromOpponent { get; set; }
    public int DamageUnitFromOpponent { get; set; }
    public int _cumulativeReturnCount;
    public int _cumulativeEvolutionCount;
    public List<BattleCardBase> LastTargetCardsList { get; private set; }
    public bool IsShowSideLog { get; set; }
    public bool IsShowBuffDetail { get; set; }
    public IClassInfomationUI ClassInformationUIController { get; set; }

    /// <summary>Raised with the cards a side put back at the mulligan and the indexes it got, to record them.</summary>
    public event Action<List<BattleCardBase>, IList<int>> OnRecordingMulligan;

    /// <summary>Followers evolved by a skill, without spending an evolution point.</summary>
    private readonly List<BattleCardBase> _notConsumeEpCards = new List<BattleCardBase>();

    public event Action OnShortageDeck;
    public event Func<SkillProcessor, VfxBase> OnTurnStartBeforeDraw;
    public event Func<VfxBase> OnAfterPlayerTurnStart;
    public event Action OnTurnStartComplete;
    public event Action OnTurnEndComplete;
    public event Func<VfxBase> OnTurnEndFinish;
    public event Func<SkillProcessor, VfxBase> OnTurnEnd;
    public event Action<int> OnChangePP;
    public event Action<int, int> OnPpChange;
    public event Action<BattleCardBase, bool, SkillProcessor> OnAddPlayCardEvent;
    public event Action OnAddPlayCardAfterEvent;
    /// <summary>Raised when a card goes to the cemetery; the handlers' effects play then.</summary>
    public event Func<VfxBase> OnAddCemeteryAfterEvent;
    public event Action OnAddHandCardAfterEvent;
    public event Action<BattleCardBase> OnAddBanishAfterEvent;
    public event Action<int, SkillProcessor, List<BattleCardBase>> OnChangeDeckAfterEvent;
    public event Action<List<BattleCardBase>, SkillProcessor, int> OnNecromance;
    public event Action<BattleCardBase> OnSpellPlayEvent;
    public event Action<BattleCardBase> OnSetupCardEvent;
    public event Action<BattleCardBase> OnSetupClassEvent;

    protected BattlePlayerBase(BattleManagerBase battleMgr, bool isPlayer)
    {
        IsTurnStartEffectNotFinished = false;
        BattleMgr = battleMgr;
        IsPlayer = isPlayer;
        TurnStartLifeList = new List<int>();
        LastTargetCardsList = new List<BattleCardBase>();
    }

    #region lists

    public List<BattleCardBase> DeckCardList { get { return _deckCardList; } }
    public List<BattleCardBase> HandCardList { get { return _handCardList; } }
    public List<BattleCardBase> InPlayCards { get { return _inPlayCards; } }
    public List<BattleCardBase> CemeteryList { get { return _cemeteryList; } }
    public List<BattleCardBase> BanishList { get { return _banishList; } }
    public List<BattleCardBase> GameDrawCards { get { return _gameDrawCards; } }
    /// <summary>Cards set aside out of every zone, to come back later.</summary>
    public List<BattleCardBase> ReservedCardList { get { return _reservedCardList; } }

    /// <summary>The deck, where some skills act from.</summary>
    public List<BattleCardBase> DeckSkillCardList { get { return _deckCardList; } }
    public List<BattleCardBase> TurnDrawCards { get { return _turnDrawCards; } }

    /// <summary>The leader first, then the field from left to right.</summary>
    public List<BattleCardBase> ClassAndInPlayCardList
    {
        get
        {
            var list = new List<BattleCardBase>();
            if (Class != null)
            {
                list.Add(Class);
            }
            list.AddRange(_inPlayCards);
            return list;
        }
    }

    public bool IsInPlayFull { get { return _inPlayCards.Count >= MAX_INPLAY; } }

    public BattleCardBase FindCardFromGameObject(GameObject cardObject)
    {
        return ClassAndInPlayCardList.Concat(_handCardList).FirstOrDefault(c => c.BattleCardView != null && (c.BattleCardView.GameObject == cardObject || c.BattleCardView.CardWrapObject == cardObject));
    }

    #endregion

    #region read-only info

    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoDeckCards { get { return _deckCardList; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoHandCards { get { return _handCardList; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoClassAndInPlayCards { get { return ClassAndInPlayCardList; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoInPlayCards { get { return _inPlayCards; } }
    public IReadOnlyBattleCardInfo SkillInfoClass { get { return Class; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoCemeterys { get { return _cemeteryList; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoBanishCards { get { return _banishList; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoNecromanceZoneCards { get { return _cemeteryList; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoReturnCards { get { return _returnCards; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoSkillDestroyedCards { get { return _destroyCards.Select(t => t.Card); } }
    public IEnumerable<IEnumerable<IReadOnlyBattleCardInfo>> SkillInfoLastTargets { get { return new[] { LastTargetCardsList.Cast<IReadOnlyBattleCardInfo>() }; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoInHandCards { get { return _returnCards.Where(c => c.IsInHand); } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoDiscards { get { return _discardCards; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoDiscardedCards { get { return _discardCards; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoHealingCards { get { return _healingCards; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoSkillSummonedCards { get { return _skillSummonedCards; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoSummonedCards { get { return _turnSummonCards; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoEvolutionCards { get { return _evolvedCards.Where(c => c.IsInplay); } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoEvolvedCards { get { return _evolvedCards; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoDestroyedWhenDestroyCards { get { return _destroyCards.Where(t => t.Turn == Turn).Select(t => t.Card); } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoTurnPlayCards { get { return _turnPlayCards; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoTurnDrawCards { get { return _turnDrawCards; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoTurnSummonCards { get { return _turnSummonCards; } }
    public IEnumerable<TurnAndCard> SkillInfoPastSummonCards { get { return _pastSummonCards; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGamePlayCards { get { return _gamePlayCards; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoOkCardInProcess { get { return _inPlayCards.Concat(_handCardList); } }
    public IEnumerable<TurnAndCard> SkillInfoTurnDestroyCards { get { return _destroyCards; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGameSummonCards { get { return _gameSummonCards; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoInplayMetamorphosedCards { get { return _metamorphosedCards.Where(c => c.IsInplay); } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGameBurialRiteCards { get { return _burialRiteCards; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGameDrawCards { get { return _gameDrawCards; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGameLeftCards { get { return _leftCards; } }
    public IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGameSuperSkyboundArtCards { get { return _gamePlayCards.Where(c => c.HasSuperSkyboundArt); } }

    /// <summary>
    /// Cards destroyed on a turn counted back from now: "me" counts this side's turns, anything
    /// else the opponent's.
    /// </summary>
    public IEnumerable<IReadOnlyBattleCardInfo> GetSpecificTurnDestroyCards(string target, int turnOffset)
    {
        var owner = target == SkillTurnDestroyedFilter.TARGET_ME ? this : Opponent;
        int turn = owner.Turn - turnOffset;
        return owner._destroyCards.Where(t => t.Turn == turn).Select(t => t.Card);
    }

    public int GetSpecificTurnWhenHealingCount(string target, int turnOffset, bool isTextKeyword)
    {
        var owner = target == SkillTurnDestroyedFilter.TARGET_ME ? this : Opponent;
        return turnOffset == 0 ? owner._healingCards.Count : 0;
    }

    #endregion

    #region leader

    /// <summary>Makes the side's leader from its character id.</summary>
    public void SetupClass(int charaId)
    {
        // the leader's parameter is of no card of the master: its card ids are 0, as scripted battles
        // name the leader, with its character's class and a leader's life
        ClassCharacterMasterData chara = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(charaId);
        var parameter = new Wizard.CardParameter(LitJson.JsonMapper.ToObject("{\"clan\":" + (chara != null ? (int)chara.clan : 0) + ",\"life\":" + ClassBattleCardBase.CLASS_MAX_LIFE + "}"));
        var buildInfo = new BattleCardBase.BuildInfo(charaId, IsPlayer, null, parameter, this, Opponent, -1, BattleMgr.BattleResourceMgr, BattleMgr.BattleCamera, null, true);
        Class = new ClassBattleCardBase(buildInfo, charaId);
    }

    /// <summary>Sets the leader's starting life, as a special battle may.</summary>
    public void SetClassStartLife(int life)
    {
        if (Class != null && life > 0 && life < Class.MaxLife)
        {
            Class.TakeDamage(Class.MaxLife - life, false);
        }
    }

    #endregion

    #region play points

    public int Pp { get { return _pp; } }
    public int PpTotal { get { return _ppTotal; } }

    /// <summary>Sets the most play points (never above ten) and, when asked, fills them up.</summary>
    public VfxBase SetPpTotal(int total, bool isRecover)
    {
        _ppTotal = Mathf.Clamp(total, 0, MAX_PP);
        if (isRecover)
        {
            SetPp(_ppTotal);
        }
        return UpdatePpView();
    }

    public void SetPp(int pp)
    {
        int before = _pp;
        _pp = Mathf.Clamp(pp, 0, MAX_PP);
        if (before != _pp)
        {
            OnChangePP?.Invoke(_pp - before);
            OnPpChange?.Invoke(before, _pp);
        }
    }

    /// <summary>Pays play points; false when there are not enough.</summary>
    public bool PayPp(int cost)
    {
        if (cost > _pp)
        {
            return false;
        }
        SetPp(_pp - cost);
        return true;
    }

    /// <summary>Shows the play points now left.</summary>
    public VfxBase UsePp()
    {
        return UpdatePpView();
    }

    private VfxBase UpdatePpView()
    {
        int pp = _pp;
        int total = _ppTotal;
        return InstantVfx.Create(() =>
        {
            var panel = StatusPanelControl;
            if (panel != null)
            {
                panel.SetPp(pp, total);
            }
        });
    }

    #endregion

    #region evolution points

    /// <summary>Evolution is open from the waiting turn on, while points are left, once a turn.</summary>
    public bool CanEvolveThisTurn
    {
        get { return IsSelfTurn && EvolveWaitTurnCount == 0 && CurrentEpCount > 0 && !IsTurnEvolved; }
    }

    public void SetupEp(bool isGameFirst)
    {
        EpTotal = isGameFirst ? FIRST_PLAYER_EP : SECOND_PLAYER_EP;
        CurrentEpCount = EpTotal;
        _evolveTurn = isGameFirst ? FIRST_PLAYER_EVOLVE_WAIT_TURN : SECOND_PLAYER_EVOLVE_WAIT_TURN;
    }

    public void UseEp()
    {
        CurrentEpCount = CurrentEpCount - 1;
        UsedEpCount++;
        IsTurnEvolved = true;
    }

    /// <summary>The turn of its own from which the side may evolve, as a scripted battle sets it.</summary>
    public void SetEvolveWaitTurnCount(int turn)
    {
        _evolveTurn = turn;
    }

    /// <summary>Gives (or, with a negative number, takes) evolution points; never below none.</summary>
    public void AddEp(int addEp)
    {
        CurrentEpCount = Math.Max(0, CurrentEpCount + addEp);
    }

    #endregion

    #region moves between places

    /// <summary>
    /// Draws from the top of the deck. A full hand sends the drawn card to the cemetery; drawing
    /// from an empty deck loses the game.
    /// </summary>
    public List<BattleCardBase> DrawCards(int count)
    {
        var drawn = new List<BattleCardBase>();
        for (int i = 0; i < count; i++)
        {
            if (_deckCardList.Count == 0)
            {
                IsShortageDeckLose = true;
                OnShortageDeck?.Invoke();
                break;
            }
            int index = BattleMgr.IsRandomDraw ? BattleMgr.Random.Next(_deckCardList.Count) : 0;
            var card = _deckCardList[index];
            _deckCardList.RemoveAt(index);
            _gameDrawCards.Add(card);
            _turnDrawCards.Add(card);
            if (_handCardList.Count >= MAX_HAND)
            {
                AddCemetery(card);
                continue;
            }
            _handCardList.Add(card);
            drawn.Add(card);
        }
        if (drawn.Count > 0)
        {
            OnAddHandCardAfterEvent?.Invoke();
        }
        return drawn;
    }

    /// <summary>Puts cards from the deck into the hand (as the opening hand is dealt).</summary>
    public VfxBase MoveToHand(List<BattleCardBase> cards)
    {
        foreach (var card in cards)
        {
            _deckCardList.Remove(card);
            if (!_handCardList.Contains(card))
            {
                _handCardList.Add(card);
            }
        }
        OnAddHandCardAfterEvent?.Invoke();
        return NullVfx.GetInstance();
    }

    /// <summary>Returns cards from the hand to the deck, each at a random place in it.</summary>
    public VfxBase MoveToDeck(List<BattleCardBase> cards)
    {
        foreach (var card in cards)
        {
            _handCardList.Remove(card);
            _deckCardList.Insert(BattleMgr.Random.Next(_deckCardList.Count + 1), card);
        }
        OnChangeDeckAfterEvent?.Invoke(cards.Count, null, new List<BattleCardBase>());
        return NullVfx.GetInstance();
    }

    public void AddDeck(BattleCardBase card)
    {
        _deckCardList.Add(card);
    }

    public void ShuffleDeck()
    {
        for (int i = _deckCardList.Count - 1; i > 0; i--)
        {
            int j = BattleMgr.Random.Next(i + 1);
            var tmp = _deckCardList[i];
            _deckCardList[i] = _deckCardList[j];
            _deckCardList[j] = tmp;
        }
    }

    /// <summary>Puts a card onto the field; it has summoning sickness until the owner's next turn.</summary>
    public void AddInPlay(BattleCardBase card, bool isSkillSummon, SkillProcessor skillProcessor = null)
    {
        _inPlayCards.Add(card);
        card.SetSummonTurn(Turn);
        _turnSummonCards.Add(card);
        _gameSummonCards.Add(card);
        _pastSummonCards.Add(new TurnAndCard(Turn, card));
        if (isSkillSummon)
        {
            _skillSummonedCards.Add(card);
        }
        OnAddPlayCardEvent?.Invoke(card, false, skillProcessor);
        OnAddPlayCardAfterEvent?.Invoke();
    }

    public void AddCemetery(BattleCardBase card)
    {
        _cemeteryList.Add(card);
        BattleMgr.VfxMgr.RegisterSequentialVfx(OnAddCemeteryAfterEvent.GetAllFuncVfxResults());
    }

    public void AddBanish(BattleCardBase card)
    {
        _banishList.Add(card);
        OnAddBanishAfterEvent?.Invoke(card);
    }

    /// <summary>Takes a card out of whatever place it is in.</summary>
    public void RemoveFromPlaces(BattleCardBase card)
    {
        _deckCardList.Remove(card);
        _handCardList.Remove(card);
        _inPlayCards.Remove(card);
        _cemeteryList.Remove(card);
        _banishList.Remove(card);
    }

    /// <summary>
    /// A card on the field is destroyed: it leaves the field for the cemetery, and what waits for
    /// its destruction runs. Returns the effects of that.
    /// </summary>
    public VfxBase DestroyInPlay(BattleCardBase card)
    {
        if (!_inPlayCards.Remove(card))
        {
            return NullVfx.GetInstance();
        }
        card.DestroyedTurn = Turn;
        card.IsDestroySelfTurn = IsSelfTurn;
        card.ResetOnLeave();
        _destroyCards.Add(new TurnAndCard(Turn, card));
        Wizard.Battle.UI.BattleLogManager.GetInstance().AddDestroyedCard(card, Turn);
        _leftCards.Add(card);
        AddCemetery(card);
        return card.InvokeOnDestroy(new SkillProcessor());
    }

    /// <summary>A card is banished from the field or the hand; it does not go to the cemetery.</summary>
    public VfxBase Banish(BattleCardBase card)
    {
        RemoveFromPlaces(card);
        card.ResetOnLeave();
        _leftCards.Add(card);
        AddBanish(card);
        return card.InvokeOnBanish(new SkillProcessor());
    }

    /// <summary>A card on the field returns to its owner's hand (or the cemetery if the hand is full).</summary>
    public VfxBase ReturnToHand(BattleCardBase card)
    {
        _inPlayCards.Remove(card);
        card.ResetOnLeave();
        _cumulativeReturnCount++;
        _returnCards.Add(card);
        if (_handCardList.Count >= MAX_HAND)
        {
            AddCemetery(card);
        }
        else
        {
            _handCardList.Add(card);
        }
        return card.InvokeOnReturnCard(new SkillProcessor());
    }

    public void Discard(BattleCardBase card)
    {
        if (_handCardList.Remove(card))
        {
            _discardCards.Add(card);
            AddCemetery(card);
        }
    }

    public void AddRallyCount(int count)
    {
        RallyCount += count;
    }

    public void CallRecordingMulligan(List<BattleCardBase> changeCardList, IList<int> afterCardIndexList)
    {
        OnRecordingMulligan?.Invoke(changeCardList, afterCardIndexList);
    }

    /// <summary>Forgets the cards destroyed so far, as a skill may ask.</summary>
    public VfxBase ClearDestroyedCardList(SkillBase skill)
    {
        _destroyCards.Clear();
        return NullVfx.GetInstance();
    }

    /// <summary>Whether the follower evolved without spending an evolution point.</summary>
    public bool CheckNotConsumeEpCard(BattleCardBase card)
    {
        return _notConsumeEpCards.Contains(card);
    }

    public void RecordNotConsumeEpEvolve(BattleCardBase card)
    {
        _notConsumeEpCards.Add(card);
        RecordEvolve(card);
    }

    /// <summary>
    /// Works out again, for every card in hand, the other costs its skills let it be played for.
    /// </summary>
    public void ApplyFixedUseCostInfo()
    {
        foreach (var card in _handCardList)
        {
            card.UseCostList.Clear();
            if (card.Skills == null)
            {
                continue;
            }
            card.UseCostList.AddRange(card.Skills.OfType<Skill_pp_fixeduse>().Select(s => s._fixedUsePP).Distinct().OrderBy(c => c));
        }
    }

    public void RecordEvolve(BattleCardBase card)
    {
        _evolvedCards.Add(card);
        TurnEvolveCount++;
        _cumulativeEvolutionCount++;
    }

    public void RecordHealing(BattleCardBase card)
    {
        _healingCards.Add(card);
    }

    #endregion

    #region playing

    /// <summary>
    /// Plays a card from hand: pays its cost, counts it, and moves a follower or amulet to the
    /// field or a spell to the cemetery. False when it cannot be played.
    /// </summary>
    public bool PlayCard(BattleCardBase card)
    {
        if (!card.IsInHand || !card.Movable(true, false))
        {
            return false;
        }
        int cost = card.IsMutationPlayPp(Pp) ? card.CalcFixedUseCost(Pp, true) : card.Cost;
        if (!PayPp(cost))
        {
            return false;
        }
        _handCardList.Remove(card);
        TurnPlayCardCount = TurnPlayCardCount + 1;
        _turnPlayCards.Add(card);
        _gamePlayCards.Add(card);
        Wizard.Battle.UI.BattleLogManager.GetInstance().AddPlayCard(card, Turn);
        BattleMgr.VfxMgr.RegisterSequentialVfx(card.Play());
        if (card.IsSpell)
        {
            AddCemetery(card);
            OnSpellPlayEvent?.Invoke(card);
        }
        else
        {
            AddInPlay(card, false);
        }
        return true;
    }

    #endregion

    #region turn

    public void SetGameFirst(bool isGameFirst)
    {
        IsGameFirst = isGameFirst;
        SetupEp(isGameFirst);
    }

    /// <summary>
    /// The battle starts this side's turn (the caller names itself for the trace log).
    /// </summary>
    public VfxBase StartTurnControl(string caller = null)
    {
        if (!string.IsNullOrEmpty(caller))
        {
            LocalLog.AccumulateTraceLog("StartTurnControl:" + caller);
        }
        return BattleMgr.TurnStart(this);
    }

    /// <summary>
    /// Starts this side's turn: one more play point (up to ten) and all of them back, the field
    /// may attack again, and one card is drawn.
    /// </summary>
    public virtual List<BattleCardBase> TurnStart()
    {
        Turn++;
        IsSelfTurn = true;
        IsTurnStartEffectNotFinished = true;
        IsTurnEvolved = false;
        TurnPlayCardCount = 0;
        TurnEvolveCount = 0;
        TurnNecromanceCount = 0;
        TurnResonanceStartCount = 0;
        _turnPlayCards.Clear();
        _turnDrawCards.Clear();
        _turnSummonCards.Clear();
        TurnStartLifeList.Add(Class != null ? Class.Life : 0);
        SetPpTotal(_ppTotal + 1, true);
        foreach (var card in _inPlayCards)
        {
            card.ResetAttackCount();
        }
        var skillProcessor = new SkillProcessor();
        if (OnTurnStartBeforeDraw != null)
        {
            foreach (Func<SkillProcessor, VfxBase> handler in OnTurnStartBeforeDraw.GetInvocationList())
            {
                BattleMgr.VfxMgr.RegisterSequentialVfx(handler(skillProcessor));
            }
        }
        var drawn = DrawCards(1);
        if (OnAfterPlayerTurnStart != null)
        {
            foreach (Func<VfxBase> handler in OnAfterPlayerTurnStart.GetInvocationList())
            {
                BattleMgr.VfxMgr.RegisterSequentialVfx(handler());
            }
        }
        OnTurnStartComplete?.Invoke();
        return drawn;
    }

    /// <summary>Runs what waits for this side's turn to end (its skills), with their effects.</summary>
    public VfxBase RunTurnEndSkills(SkillProcessor skillProcessor)
    {
        var parallel = ParallelVfxPlayer.Create(Array.Empty<VfxBase>());
        if (OnTurnEnd != null)
        {
            foreach (Func<SkillProcessor, VfxBase> handler in OnTurnEnd.GetInvocationList())
            {
                parallel.Register(handler(skillProcessor));
            }
        }
        return parallel;
    }

    /// <summary>Ends this side's turn: it is no longer its turn, and the turn passes.</summary>
    public virtual void TurnEnd()
    {
        IsSelfTurn = false;
        OnTurnEndComplete?.Invoke();
        if (OnTurnEndFinish != null)
        {
            foreach (Func<VfxBase> handler in OnTurnEndFinish.GetInvocationList())
            {
                BattleMgr.VfxMgr.RegisterSequentialVfx(handler());
            }
        }
    }

    /// <summary>
    /// The deck is empty when a card must be drawn: the side loses. Returns the effect of the
    /// loss, so the manager can end the battle.
    /// </summary>
    public VfxBase SendShortageDeck()
    {
        IsShortageDeckLose = true;
        return BattleMgr.DeadClass(IsPlayer, BattleManagerBase.FINISH_TYPE.DECK_OUT);
    }

    #endregion

    #region hand view

    /// <summary>Shows the current cost of every card in hand.</summary>
    public VfxBase UpdateHandCardsCost(bool playEffect = true)
    {
        var parallel = ParallelVfxPlayer.Create(Array.Empty<VfxBase>());
        foreach (var card in _handCardList)
        {
            parallel.Register(card.CalcHandCost(playEffect).Vfx);
        }
        return parallel;
    }

    /// <summary>Lights the cards in hand that can be played now.</summary>
    public void UpdateHandCardsPlayability(bool forced)
    {
        foreach (var card in _handCardList)
        {
            card.BattleCardView.UpdateMovability();
        }
    }

    /// <summary>Loads what the side's leader shows.</summary>
    public VfxBase LoadResources(IBattleResourceMgr resourceMgr)
    {
        return Class != null ? Class.LoadResource() : NullVfx.GetInstance();
    }

    public void SetupCard(BattleCardBase card)
    {
        OnSetupCardEvent?.Invoke(card);
    }

    /// <summary>
    /// The side is set up against its opponent once the battle's handlers are hooked: its leader
    /// gets its events (OnSetupClassEvent). The cards get theirs as they are made.
    /// </summary>
    public void Setup(BattlePlayerBase opponent)
    {
        if (Class != null && opponent != null && opponent != this)
        {
            OnSetupClassEvent?.Invoke(Class);
        }
    }

    #endregion
}
