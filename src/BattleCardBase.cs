using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.Battle;
using Wizard.Battle.Resource;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

/// <summary>
/// A card in battle: its place (deck, hand, field, cemetery), its cost, attack and life with the
/// buffs on it, its skills, and the checks that decide whether it may be played, attack or evolve.
/// </summary>
public class BattleCardBase : IReadOnlyBattleCardInfo
{
    public enum MUTATION_TYPE
    {
        NONE,
        ACCELERATE,
        CRYSTALLIZE,
    }

    /// <summary>What a card was built from.</summary>
    public class BuildInfo
    {
        public int CardId;
        public bool IsPlayer;
        public GameObject CardObject;
        public CardParameter Parameter;
        public BattlePlayerBase SelfBattlePlayer;
        public BattlePlayerBase OpponentBattlePlayer;
        public int Index;
        public IBattleResourceMgr ResourceMgr;
        public BattleCamera BattleCamera;
        public BackGroundBase BackGround;
        public bool IsNullView;

        public BuildInfo(int cardId, bool isPlayer, GameObject cardObject, CardParameter parameter, BattlePlayerBase selfBattlePlayer, BattlePlayerBase opponentBattlePlayer, int index, IBattleResourceMgr resourceMgr, BattleCamera battleCamera, BackGroundBase backGround, bool isNullView)
        {
            CardId = cardId;
            IsPlayer = isPlayer;
            CardObject = cardObject;
            Parameter = parameter;
            SelfBattlePlayer = selfBattlePlayer;
            OpponentBattlePlayer = opponentBattlePlayer;
            Index = index;
            ResourceMgr = resourceMgr;
            BattleCamera = battleCamera;
            BackGround = backGround;
            IsNullView = isNullView;
        }
    }

    /// <summary>How a card left play, for the effect that shows it.</summary>
    public class DeathTypeInformation
    {
        public bool WhenDestroy;
        public bool BanishDestroy;
        public bool ChantDestroy;
        public bool DestroyedByKiller;
        public bool MysteriesDestroy;
        public bool BurialRite;
        public bool UseFusionIngredient;
    }

    /// <summary>Attack and life before and after a change, for the effect that shows it.</summary>
    public class ParameterChangeInformation
    {
        public IBattleCardView CardView;
        public int BaseAtk;
        public int CurrentAtk;
        public int BaseHealth;
        public int CurrentHealth;
        public int MaxHealth;

        public ParameterChangeInformation(BattleCardBase card)
        {
            CardView = card.BattleCardView;
            BaseAtk = card.BaseAtk;
            CurrentAtk = card.Atk;
            BaseHealth = card.BaseMaxLife;
            CurrentHealth = card.Life;
            MaxHealth = card.MaxLife;
        }
    }

    /// <summary>A buff's own change of attack, life and cost, kept beside the buff.</summary>
    private class BuffValue
    {
        public int Atk;
        public int Life;
        public int Cost;
    }

    protected readonly BuildInfo _buildInfo;
    private readonly Dictionary<BuffInfo, BuffValue> _buffValues = new Dictionary<BuffInfo, BuffValue>();
    private readonly List<BuffInfo> _buffInfoList = new List<BuffInfo>();
    private int _damage;
    private bool _isEvolution;
    private int _attackCount;
    private int _summonTurn = -1;
    private bool _isOnDraw;
    private bool _isOnMove;
    private bool _isDestroyedByKiller;
    private int _costChange;
    private int _attackCountAddition;

    public CardParameter BaseParameter { get; private set; }
    public int CardId { get; private set; }
    public int Index { get; private set; }
    public bool IsPlayer { get; private set; }

    /// <summary>Whether other is this same card of the battle (same side, same index).</summary>
    public bool EquelsID(BattleCardBase other)
    {
        return other != null && other.Index == Index && other.IsPlayer == IsPlayer;
    }
    public BattlePlayerBase SelfBattlePlayer { get; private set; }
    public BattlePlayerBase OpponentBattlePlayer { get; private set; }
    public IBattleCardView BattleCardView { get; protected set; }
    public ICardVfxCreator VfxCreator { get; protected set; }
    public SkillCollectionBase Skills { get; protected set; }
    public SkillCollectionBase NormalSkills { get; protected set; }
    public SkillCollectionBase EvolutionSkills { get; protected set; }
    public SkillApplyInformation SkillApplyInformation { get; protected set; }
    public DamagedCounter DamagedCounter { get; private set; }
    public DeathTypeInformation DeathTypeInfo { get; private set; }
    public List<CardBasePrm.TribeType> Tribe { get; set; }
    public BattleCardBase TransformBaseCard { get; set; }
    public int DestroyedTurn { get; set; }
    /// <summary>Destroyed on its owner's own turn.</summary>
    public bool IsDestroySelfTurn { get; set; }
    /// <summary>An earth rite was carried out when this card was played.</summary>
    public bool IsExecutedEarthRite { get; set; }
    public bool IsShowBuffDetail { get; set; }
    public int ChantCount { get; set; }
    public int SpellChargeCount { get; set; }
    public int FixedUseCost { get; set; }
    public int ExecutedFixedUseCostIndex { get; set; }
    public List<int> UseCostList { get; private set; }

    /// <summary>Raised when the card is played; the effects the handlers give play with it.</summary>
    public event Func<VfxBase> OnPlay;
    public event Func<BattleCardBase, SkillProcessor, VfxBase> OnDestroy;
    public event Func<BattleCardBase, SkillProcessor, VfxBase> OnBanish;
    public event Func<BattleCardBase, SkillProcessor, VfxBase> OnReturnCard;
    public event Func<BattleCardBase, SkillProcessor, VfxBase> OnMetamorphose;
    public event Func<BattleCardBase, SkillProcessor, VfxBase> OnGetOn;
    public event Action OnStartDraw;
    public event Func<SkillBase, VfxBase> OnLoseSkillOneTime;
    public event Func<bool> OnCheckCanPlay;
    public event Func<bool> OnCheckCanAttack;
    public event Func<bool> OnCheckCanBeAttacked;
    public event Func<bool> OnCheckCanBeSelected;
    public event Func<bool> OnCheckCanShowDetail;
    public event Func<bool> OnCheckCanEvolve;

    public BattleCardBase(BuildInfo buildInfo)
    {
        _buildInfo = buildInfo;
        BaseParameter = buildInfo.Parameter;
        CardId = buildInfo.CardId;
        Index = buildInfo.Index;
        IsPlayer = buildInfo.IsPlayer;
        SelfBattlePlayer = buildInfo.SelfBattlePlayer;
        OpponentBattlePlayer = buildInfo.OpponentBattlePlayer;
        DamagedCounter = new DamagedCounter();
        DeathTypeInfo = new DeathTypeInformation();
        Tribe = ParseTribe(BaseParameter);
        UseCostList = new List<int>();
        FixedUseCost = -1;
        ExecutedFixedUseCostIndex = -1;
        DestroyedTurn = -1;
        IsShowBuffDetail = true;
        SkillApplyInformation = new SkillApplyInformation(this);
        BattleCardView = CreateView(CreateViewBuildInfo(), buildInfo.IsNullView);
        VfxCreator = CreateVfxCreator(IsPlayer, BattleCardView, buildInfo.IsNullView);
        if (SelfBattlePlayer != null)
        {
            var skillCreator = CreateSkillCreator(SelfBattlePlayer, OpponentBattlePlayer, buildInfo.ResourceMgr);
            NormalSkills = skillCreator.CreateSkillCollection(false);
            EvolutionSkills = skillCreator.CreateSkillCollection(true);
            Skills = NormalSkills;
        }
    }

    /// <summary>The card's tribes, found by their names in the card's tribe text.</summary>
    private static List<CardBasePrm.TribeType> ParseTribe(CardParameter parameter)
    {
        var tribes = new List<CardBasePrm.TribeType>();
        if (parameter == null || string.IsNullOrEmpty(parameter.TribeName))
        {
            return tribes;
        }
        for (var tribe = CardBasePrm.TribeType.LORD; tribe < CardBasePrm.TribeType.MAX; tribe++)
        {
            string name = DataMgr.GetTribeNameByKey((int)tribe);
            if (!string.IsNullOrEmpty(name) && parameter.TribeName.Contains(name))
            {
                tribes.Add(tribe);
            }
        }
        return tribes;
    }

    private BattleCardView.BuildInfo CreateViewBuildInfo()
    {
        var pair = SelfBattlePlayer != null ? new BattlePlayerReadOnlyInfoPair(SelfBattlePlayer, OpponentBattlePlayer) : null;
        return new BattleCardView.BuildInfo(this, pair, _buildInfo.CardObject, _buildInfo.BattleCamera, _buildInfo.BackGround, _buildInfo.ResourceMgr,
            () => AreCanPlayConditionsFulfilled || AreCanAttackConditionsFulfilled,
            () => Movable(true, false),
            () => _isOnMove,
            pp => CheckConditionFixedUseCost(false) && CalcFixedUseCost(pp, false) <= pp,
            () => IsSelfTurn && (Movable(true, false) || Attackable),
            () => Attackable,
            () => IsCantAttackClass,
            () => HandCardFrameEffectType.NONE);
    }

    protected virtual IBattleCardView CreateView(BattleCardView.BuildInfo buildInfo, bool isNullView)
    {
        return new NullBattleCardView(buildInfo);
    }

    protected virtual ICardVfxCreator CreateVfxCreator(bool isPlayer, IBattleCardView battleCardView, bool isNullView)
    {
        return NullCardVfxCreator.GetInstance();
    }

    /// <summary>The creator of the card's skills: the battle's own (BattleManagerBase.CreateSkillCreator).</summary>
    public virtual SkillCreator CreateSkillCreator(BattlePlayerBase selfBattlPlayer, BattlePlayerBase opponentBattlePlayer, IBattleResourceMgr resourceMgr)
    {
        BattleManagerBase battleMgr = BattleManagerBase.GetIns();
        if (battleMgr != null)
        {
            return battleMgr.CreateSkillCreator(this, selfBattlPlayer, opponentBattlePlayer, resourceMgr);
        }
        return new SkillCreator(this, selfBattlPlayer, opponentBattlePlayer, resourceMgr);
    }

    #region kind

    public virtual CardBasePrm.CharaType CharType { get { return BaseParameter.CharType; } }
    public virtual bool IsClass { get { return false; } }
    public bool IsUnit { get { return CharType == CardBasePrm.CharaType.NORMAL || CharType == CardBasePrm.CharaType.EVOLUTION; } }
    public bool IsSpell { get { return CharType == CardBasePrm.CharaType.SPELL; } }
    public bool IsField { get { return CharType == CardBasePrm.CharaType.FIELD; } }
    public bool IsChantField { get { return CharType == CardBasePrm.CharaType.CHANT_FIELD; } }
    public bool IsLegend { get { return BaseParameter.Rarity >= 4; } }

    public bool IsTribe(CardBasePrm.TribeType tribe)
    {
        return Tribe.Contains(CardBasePrm.TribeType.ALL) || Tribe.Contains(tribe);
    }

    public string GetName()
    {
        return BaseParameter.CardName;
    }

    #endregion

    #region place

    public bool IsInDeck { get { return SelfBattlePlayer != null && SelfBattlePlayer.DeckCardList.Contains(this); } }
    public bool IsInHand { get { return SelfBattlePlayer != null && SelfBattlePlayer.HandCardList.Contains(this); } }
    public virtual bool IsInplay { get { return SelfBattlePlayer != null && SelfBattlePlayer.InPlayCards.Contains(this); } }
    public bool IsInCemetery { get { return SelfBattlePlayer != null && SelfBattlePlayer.CemeteryList.Contains(this); } }
    public bool IsDead { get { return Life <= 0; } }
    public bool IsSelfTurn { get { return SelfBattlePlayer != null && SelfBattlePlayer.IsSelfTurn; } }

    #endregion

    #region cost, attack, life

    public virtual int BaseCost { get { return BaseParameter.Cost; } }
    public virtual int BaseAtk { get { return _isEvolution ? BaseParameter.EvoAtk : BaseParameter.Atk; } }
    public virtual int BaseMaxLife { get { return _isEvolution ? BaseParameter.EvoLife : BaseParameter.Life; } }

    /// <summary>The cost to play: the printed cost and every change to it, never below zero.</summary>
    public int Cost
    {
        get { return Math.Max(0, BaseCost + _costChange + _buffValues.Values.Sum(b => b.Cost)); }
    }

    /// <summary>Attack: the printed attack and every buff on it, never below zero.</summary>
    public int Atk
    {
        get { return Math.Max(0, BaseAtk + GetCurrentAtkBuff()); }
    }

    /// <summary>Most life: the printed life and every buff on it.</summary>
    public int MaxLife
    {
        get { return Math.Max(0, BaseMaxLife + GetCurrentLifeBuff()); }
    }

    /// <summary>Life: the most life less the damage taken.</summary>
    public int Life
    {
        get { return MaxLife - _damage; }
    }

    public int GetCurrentAtkBuff()
    {
        return _buffValues.Values.Sum(b => b.Atk);
    }

    public int GetCurrentLifeBuff()
    {
        return _buffValues.Values.Sum(b => b.Life);
    }

    public List<BuffInfo> BuffInfoList { get { return _buffInfoList; } }

    /// <summary>
    /// Puts a buff on the card; its attack, life and cost change stay until the buff is removed.
    /// A life buff raises life as much as it raises most life.
    /// </summary>
    public VfxBase AddBuff(BuffInfo buff, int atk, int life, int cost = 0)
    {
        var before = new ParameterChangeInformation(this);
        if (!_buffInfoList.Contains(buff))
        {
            _buffInfoList.Add(buff);
        }
        BuffValue value;
        if (!_buffValues.TryGetValue(buff, out value))
        {
            value = new BuffValue();
            _buffValues[buff] = value;
        }
        value.Atk += atk;
        value.Life += life;
        value.Cost += cost;
        return (atk < 0 || life < 0) ? VfxCreator.CreateDebuffStart(new ParameterChangeInformation(this)) : VfxCreator.CreateBuffStart(new ParameterChangeInformation(this));
    }

    /// <summary>
    /// Takes a buff off. Its life goes with it, but damage taken stays, so a card can die of it.
    /// </summary>
    public VfxBase RemoveBuffInfo(BuffInfo buff)
    {
        _buffInfoList.Remove(buff);
        BuffValue value;
        if (!_buffValues.TryGetValue(buff, out value))
        {
            return NullVfx.GetInstance();
        }
        _buffValues.Remove(buff);
        if (value.Life > 0)
        {
            // Damage beyond what is left of the most life is not carried over.
            _damage = Math.Max(0, Math.Min(_damage, MaxLife));
        }
        return VfxCreator.CreateBuffStop(new ParameterChangeInformation(this));
    }

    /// <summary>Changes the cost directly, as a cost-reducing skill does.</summary>
    public VfxBase ChangeCost(int change)
    {
        _costChange += change;
        BattleCardView.UpdateCost(Cost, IsInHand);
        return NullVfx.GetInstance();
    }

    /// <summary>
    /// Deals damage; life cannot fall below zero by the count, but a card at zero life is dead.
    /// Returns the damage dealt.
    /// </summary>
    public virtual int TakeDamage(int damage, bool isSkillDamage)
    {
        if (damage <= 0)
        {
            return 0;
        }
        int dealt = Math.Min(damage, Life);
        _damage += dealt;
        DamagedCounter.Add(IsSelfTurn, dealt);
        return dealt;
    }

    public VfxBase Damage(int damage, bool isSkillDamage, bool isReflectedDamage = false)
    {
        TakeDamage(damage, isSkillDamage);
        return VfxCreator.CreateDamage(damage, Life, MaxLife, BaseMaxLife, isReflectedDamage, isSkillDamage);
    }

    /// <summary>Restores life up to the most life. Returns the life restored.</summary>
    public int Heal(int amount)
    {
        int healed = Math.Max(0, Math.Min(amount, _damage));
        _damage -= healed;
        return healed;
    }

    public VfxBase Healing(int amount)
    {
        int healed = Heal(amount);
        return VfxCreator.CreateHealing(healed, Life, MaxLife, BaseMaxLife);
    }

    /// <summary>The cost shown in hand, with the effect that updates the label.</summary>
    public VfxWith<int> CalcHandCost(bool playEffect = false)
    {
        int cost = Cost;
        return new VfxWith<int>(InstantVfx.Create(() => BattleCardView.UpdateCost(cost, true, playEffect)), cost);
    }

    public void CreateParameter()
    {
        BattleCardView.UpdateParameterView(Atk, Life, Cost, BaseParameter.CardName, IsInplay);
    }

    #endregion

    #region play

    /// <summary>Whether a card in hand can be moved to play: its turn, and enough play points.</summary>
    public bool Movable(bool checkPp, bool isIgnoreTurn)
    {
        if (!IsInHand || SelfBattlePlayer == null)
        {
            return false;
        }
        if (!isIgnoreTurn && !IsSelfTurn)
        {
            return false;
        }
        if (SelfBattlePlayer.Class != null && SelfBattlePlayer.Class.SkillApplyInformation.IsCantPlay(this))
        {
            return false;
        }
        if (checkPp && Cost > SelfBattlePlayer.Pp && !(CheckConditionFixedUseCost(false) && CalcFixedUseCost(SelfBattlePlayer.Pp, false) <= SelfBattlePlayer.Pp))
        {
            return false;
        }
        // A follower or amulet needs room on the field.
        if ((IsUnit || IsField || IsChantField) && SelfBattlePlayer.IsInPlayFull)
        {
            return false;
        }
        return true;
    }

    public bool AreCanPlayConditionsFulfilled { get { return AllTrue(OnCheckCanPlay); } }
    public bool AreCanAttackConditionsFulfilled { get { return AllTrue(OnCheckCanAttack); } }
    public bool AreCanBeAttackedConditionsFulfilled { get { return AllTrue(OnCheckCanBeAttacked); } }
    public bool AreCanEvolveConditionsFulfilled { get { return AllTrue(OnCheckCanEvolve); } }
    public bool AreCanShowDetailConditionsFulfilled { get { return AllTrue(OnCheckCanShowDetail); } }
    public bool AreCanBeSelectedConditionsFulfilled { get { return AllTrue(OnCheckCanBeSelected); } }

    /// <summary>Every handler must agree; with none, the answer is yes.</summary>
    private static bool AllTrue(Func<bool> checks)
    {
        if (checks == null)
        {
            return true;
        }
        foreach (Func<bool> check in checks.GetInvocationList())
        {
            if (!check())
            {
                return false;
            }
        }
        return true;
    }

    public bool CheckConditionFixedUseCost(bool isPlay)
    {
        return UseCostList.Count > 0;
    }

    /// <summary>
    /// The largest alternative cost the given play points pay for; the normal cost if none does.
    /// </summary>
    public int CalcFixedUseCost(int pp, bool isPlay)
    {
        var payable = UseCostList.Where(c => c <= pp).ToList();
        int cost = payable.Count > 0 ? payable.Max() : Cost;
        if (isPlay)
        {
            ExecutedFixedUseCostIndex = UseCostList.IndexOf(cost);
        }
        return cost;
    }

    public MUTATION_TYPE GetTypeAccelerateOrCrystallize()
    {
        var skill = GetAccelerateOrCrystallizeTransformSkill();
        if (skill == null)
        {
            return MUTATION_TYPE.NONE;
        }
        return IsSpell ? MUTATION_TYPE.ACCELERATE : MUTATION_TYPE.CRYSTALLIZE;
    }

    /// <summary>Whether the card would be played in its other form at these play points.</summary>
    public bool IsMutationPlayPp(int pp)
    {
        return CheckConditionFixedUseCost(false) && pp < Cost && CalcFixedUseCost(pp, false) <= pp;
    }

    public SkillBase GetAccelerateOrCrystallizeTransformSkill()
    {
        return Skills == null ? null : Skills.FirstOrDefault(s => s is Skill_transform && CheckConditionFixedUseCost(false));
    }

    public bool HasFusionSkill { get { return Skills != null && Skills.Any(s => s is Skill_fusion); } }
    public bool IsFusionable { get { return HasFusionSkill && IsInHand && IsSelfTurn; } }
    public bool HasSpellCharge { get { return Skills != null && Skills.Any(s => s is Skill_spell_charge); } }
    public bool HasSkyboundArt { get { return Skills != null && Skills.Any(s => s.HasTiming(SkillBase.TIMING_SKYBOUND_ART)); } }
    public bool IsCantActivateFanfare { get { return SkillApplyInformation.IsCantActivateFanfare; } }
    public bool HasUnionBurst { get { return Skills != null && Skills.Any(s => s.HasTiming(SkillBase.TIMING_UNION_BURST)); } }
    public bool HasSuperSkyboundArt { get { return Skills != null && Skills.Any(s => s.HasTiming(SkillBase.TIMING_SUPER_SKYBOUND_ART)); } }

    public List<SkillBase> GetSelectTypeSkill(bool isEvolve = false, bool isFusion = false, bool isChoice = false, bool isAccelerate = false)
    {
        var skills = isEvolve ? EvolutionSkills : NormalSkills;
        if (skills == null)
        {
            return new List<SkillBase>();
        }
        // a skill of evolution asks for its target as the card evolves, the others as it is played
        return skills.Where(s => s.IsSelectType && s.HasTiming(SkillBase.TIMING_WHEN_EVOLVE) == isEvolve).ToList();
    }

    /// <summary>Skills of the list that are not the same as one before them.</summary>
    public List<SkillBase> GetSelectSkillsNoDuplication(IEnumerable<SkillBase> selectSkills)
    {
        var result = new List<SkillBase>();
        foreach (var skill in selectSkills)
        {
            if (!result.Any(s => s.GetType() == skill.GetType() && s.SkillPrm.buildInfo._option == skill.SkillPrm.buildInfo._option))
            {
                result.Add(skill);
            }
        }
        return result;
    }

    public string SkillDescription(bool isSkipOption = false, bool isSkipFormat = false, bool isRobBuff = false, string divergenceId = "")
    {
        return BaseParameter.ConvertedSkillDescription;
    }

    public string EvoSkillDescription(bool isSkipOption = false, bool isSkipFormat = false, bool isRobBuff = false, string divergenceId = "")
    {
        return BaseParameter.ConvertedEvoSkillDescription;
    }

    public string GetCardSkillDescription(bool isEvolve)
    {
        return isEvolve && IsUnit ? EvoSkillDescription() : SkillDescription();
    }

    public VfxBase Play()
    {
        return OnPlay.GetAllFuncVfxResults();
    }

    #endregion

    #region attack

    public bool IsEvolution { get { return _isEvolution; } }

    /// <summary>Attacks a card can make in one turn.</summary>
    public int MaxAttackableCount { get { return 1 + _attackCountAddition; } }

    /// <summary>Lets the card attack more (or fewer) times a turn.</summary>
    public void AddAttackableCount(int count)
    {
        _attackCountAddition += count;
    }

    public int AttackableCount { get { return Math.Max(0, MaxAttackableCount - _attackCount); } }

    /// <summary>Put on the field this turn.</summary>
    public bool IsFirstTurn { get { return _summonTurn >= 0 && SelfBattlePlayer != null && _summonTurn == SelfBattlePlayer.Turn && IsSelfTurn; } }

    /// <summary>
    /// A follower cannot attack on the turn it came onto the field, unless it has storm or rush,
    /// or has evolved.
    /// </summary>
    public bool IsSummonDrunkenness
    {
        get { return IsFirstTurn && !SkillApplyInformation.IsQuick && !SkillApplyInformation.IsRush && !_isEvolution; }
    }

    /// <summary>
    /// Only storm lets a follower attack the leader on its first turn; rush and evolution let it
    /// attack followers only.
    /// </summary>
    public bool IsCantAttackClass
    {
        get { return (IsFirstTurn && !SkillApplyInformation.IsQuick) || SkillApplyInformation.IsCantAttackClass; }
    }

    public bool Attackable
    {
        get
        {
            return IsUnit && IsInplay && IsSelfTurn && AttackableCount > 0 && Atk >= 0
                && !(IsFirstTurn && !SkillApplyInformation.IsQuick && !SkillApplyInformation.IsRush && !_isEvolution)
                && !SkillApplyInformation.IsCantAttack;
        }
    }

    /// <summary>
    /// Whether the attacker may not pick this card: a ward on the field must be attacked first,
    /// and an ambushing card cannot be attacked.
    /// </summary>
    public bool CantBeFocusedAttack(BattleCardBase attacker)
    {
        if (SkillApplyInformation.IsSneak)
        {
            return true;
        }
        if (IsClass && attacker.IsCantAttackClass)
        {
            return true;
        }
        if (SkillApplyInformation.IsGuard || attacker.SkillApplyInformation.IsIgnoreGuard)
        {
            return false;
        }
        return SelfBattlePlayer.InPlayCards.Any(c => c != this && c.IsUnit && c.SkillApplyInformation.IsGuard && !c.SkillApplyInformation.IsSneak);
    }

    /// <summary>Counts one attack made.</summary>
    public void CountAttack()
    {
        _attackCount++;
    }

    /// <summary>A new turn of the owner: the card may attack again.</summary>
    public void ResetAttackCount()
    {
        _attackCount = 0;
    }

    public void SetSummonTurn(int turn)
    {
        _summonTurn = turn;
        _attackCount = 0;
    }

    #endregion

    #region evolution

    /// <summary>
    /// A follower on the field may evolve once, on its owner's turn, with evolution points or a
    /// skill that evolves it for free.
    /// </summary>
    public bool CanEvolution(bool isSkill, bool checkPoint)
    {
        if (!IsUnit || !IsInplay || _isEvolution || SkillApplyInformation.IsCantEvolution)
        {
            return false;
        }
        if (isSkill)
        {
            return true;
        }
        if (!IsSelfTurn)
        {
            return false;
        }
        return !checkPoint || SelfBattlePlayer.CanEvolveThisTurn;
    }

    /// <summary>
    /// Evolves: attack and life take the evolved values and damage stays; the evolution skills
    /// replace the normal ones.
    /// </summary>
    public virtual VfxBase Evolve()
    {
        _isEvolution = true;
        if (EvolutionSkills != null)
        {
            Skills = EvolutionSkills;
        }
        return VfxCreator.CreateParameterChange(new ParameterChangeInformation(this), false, true);
    }

    #endregion

    #region destroy

    public void FlagCardAsDestroyedByKiller()
    {
        _isDestroyedByKiller = true;
        DeathTypeInfo.DestroyedByKiller = true;
    }

    public bool IsDestroyedByKiller { get { return _isDestroyedByKiller; } }

    public VfxBase InvokeOnDestroy(SkillProcessor skillProcessor) { return InvokeAll(OnDestroy, skillProcessor); }
    public VfxBase InvokeOnBanish(SkillProcessor skillProcessor) { return InvokeAll(OnBanish, skillProcessor); }
    public VfxBase InvokeOnReturnCard(SkillProcessor skillProcessor) { return InvokeAll(OnReturnCard, skillProcessor); }
    public VfxBase InvokeOnMetamorphose(SkillProcessor skillProcessor) { return InvokeAll(OnMetamorphose, skillProcessor); }
    public VfxBase InvokeOnGetOn(SkillProcessor skillProcessor) { return InvokeAll(OnGetOn, skillProcessor); }

    /// <summary>Runs every handler of a leaving event; their effects play together.</summary>
    protected VfxBase InvokeAll(Func<BattleCardBase, SkillProcessor, VfxBase> handlers, SkillProcessor skillProcessor)
    {
        var parallel = ParallelVfxPlayer.Create(Array.Empty<VfxBase>());
        if (handlers != null)
        {
            foreach (Func<BattleCardBase, SkillProcessor, VfxBase> handler in handlers.GetInvocationList())
            {
                parallel.Register(handler(this, skillProcessor));
            }
        }
        return parallel;
    }

    /// <summary>Runs every handler waiting for the card to lose its skills, once.</summary>
    public VfxBase LoseSkillOneTime(SkillBase loseSkill)
    {
        var handlers = OnLoseSkillOneTime;
        OnLoseSkillOneTime = null;
        var parallel = ParallelVfxPlayer.Create(Array.Empty<VfxBase>());
        if (handlers != null)
        {
            foreach (Func<SkillBase, VfxBase> handler in handlers.GetInvocationList())
            {
                parallel.Register(handler(loseSkill));
            }
        }
        return parallel;
    }

    /// <summary>Clears what the card carried on the field when it leaves it.</summary>
    public void ResetOnLeave()
    {
        _damage = 0;
        _isEvolution = false;
        _attackCount = 0;
        _summonTurn = -1;
        _costChange = 0;
        _attackCountAddition = 0;
        _buffValues.Clear();
        _buffInfoList.Clear();
        Skills = NormalSkills;
    }

    /// <summary>Takes the card off its owner's field and shows it leave.</summary>
    public virtual VfxBase RemoveFromInPlay()
    {
        var sequence = SequentialVfxPlayer.Create(Array.Empty<VfxBase>());
        sequence.Register(VfxCreator.CreateDestroy(DeathTypeInfo, SelfBattlePlayer));
        sequence.Register(SelfBattlePlayer.DestroyInPlay(this));
        return sequence;
    }

    /// <summary>
    /// The card is destroyed where it stands (a leader falls): it leaves the field, with its effect
    /// shown when asked. A card leaves the same way whatever skill destroyed it.
    /// </summary>
    public VfxBase DestroyInPlay(SkillProcessor skillProcessor, bool isShowEffect, SkillBase destroySkill)
    {
        if (isShowEffect)
        {
            return RemoveFromInPlay();
        }
        return IsClass ? NullVfx.GetInstance() : SelfBattlePlayer.DestroyInPlay(this);
    }

    public VfxBase DestroyInHand()
    {
        return VfxCreator.CreateDestroyHand(DeathTypeInfo, SelfBattlePlayer);
    }

    #endregion

    #region view

    public bool IsOnDraw { get { return _isOnDraw; } }
    public bool IsOnMove { get { return _isOnMove; } }
    public void SetOnDraw(bool isOnDraw) { _isOnDraw = isOnDraw; }
    public void SetOnMove(bool isOnMove) { _isOnMove = isOnMove; }

    public VfxBase Draw(Vector3 pos)
    {
        OnStartDraw?.Invoke();
        return VfxCreator.CreateDraw(pos, IsLegend);
    }

    public VfxBase Moving(Vector3 pos)
    {
        return VfxCreator.CreateMoving(pos);
    }

    public VfxBase LoadResource()
    {
        return BattleCardView.LoadResource();
    }

    public VfxBase UnloadResource()
    {
        return BattleCardView.UnloadResource();
    }

    public VfxBase CreateMaskCardInPlayVfx()
    {
        return VfxCreator.CreateMaskCardInPlay();
    }

    public VfxBase RecoveryInHand()
    {
        return BattleCardView.RecoveryInHand();
    }

    public virtual VfxBase RecoveryInPlay(int index = 0)
    {
        return BattleCardView.RecoveryInPlay();
    }

    public void PlayLongPressAnimation()
    {
        BattleCardView.ShowInHandFrameEffect(true);
    }

    public void ExitLongPressAnimation()
    {
        BattleCardView.ShowInHandFrameEffect(false);
    }

    #endregion
}
