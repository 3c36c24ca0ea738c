using System;
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;
using Wizard.Battle.View.Vfx;

/// <summary>
/// What skills have given one card: abilities (guard, rush, killer...), the counts that lead to
/// its special attacks, values kept for later skills, targets saved for later, and what happened
/// to it turn by turn (damage taken and dealt, healing). An ability given twice lasts until taken
/// twice; the card shows it when the first is given and stops when the last is taken.
/// </summary>
public class SkillApplyInformation : ISkillApplyInformation
{
	/// <summary>
	/// Damage taken or dealt on a turn: the turn's number on the side whose turn it was, and whether
	/// that side was the card's.
	/// </summary>
	public class TurnDamageInfo
	{
		public int Turn { get; private set; }
		public bool IsSelfTurn { get; private set; }
		public int Damage { get; private set; }

		public TurnDamageInfo(int turn, bool isSelfTurn, int damage)
		{
			Turn = turn;
			IsSelfTurn = isSelfTurn;
			Damage = damage;
		}
	}

	/// <summary>
	/// Healing on a turn, counted as TurnDamageInfo.
	/// </summary>
	public class TurnHealInfo
	{
		public int Turn { get; private set; }
		public bool IsSelfTurn { get; private set; }
		public int Heal { get; private set; }
		public bool IsSelfHealing { get; private set; }

		public TurnHealInfo(int turn, bool isSelfTurn, int heal, bool isSelfHealing)
		{
			Turn = turn;
			IsSelfTurn = isSelfTurn;
			Heal = heal;
			IsSelfHealing = isSelfHealing;
		}
	}

	public const string TARGET_ME = "me";
	public const string TARGET_OP = "op";

	private readonly BattleCardBase _card;

	private int _guardCount;
	private int _killerCount;
	private int _drainCount;
	private int _sneakCount;
	private int _quickCount;
	private int _rushCount;
	private int _ignoreGuardCount;
	private int _notBeAttackedCount;
	private int _cantAttackCount;
	private int _cantAttackUnitCount;
	private int _cantAttackClassCount;
	private int _cantEvolutionCount;
	private int _attackByLifeCount;
	private int _cantActivateFanfareCount;
	private int _forceAttackUnitCount;
	private int _indestructibleCount;
	private int _destroyByBanishCount;
	private int _triggerCount;
	private int _forceBerserkCount;
	private int _forceWrathCount;
	private int _shortageDeckWinCount;
	private int _changeMaxLifeCount;
	private int _lastLife;

	private readonly List<string> _untouchableTypes = new List<string>();
	private readonly List<AddTargetInfo> _addTargets = new List<AddTargetInfo>();
	private readonly List<int> _addDamages = new List<int>();
	private readonly List<TokenDrawModifier> _tokenDrawModifiers = new List<TokenDrawModifier>();
	private readonly List<int> _consumeEpModifiers = new List<int>();
	private readonly List<int> _damageCuts = new List<int>();
	private readonly List<string> _shieldTypes = new List<string>();
	private readonly List<Func<BattleCardBase, bool>> _cantPlayFilters = new List<Func<BattleCardBase, bool>>();
	private readonly List<UnionBurstCountAddModifier> _unionBurstCountModifiers = new List<UnionBurstCountAddModifier>();
	private readonly List<SkyboundArtCountAddModifier> _skyboundArtCountModifiers = new List<SkyboundArtCountAddModifier>();
	private readonly List<SuperSkyboundArtCountAddModifier> _superSkyboundArtCountModifiers = new List<SuperSkyboundArtCountAddModifier>();
	private readonly List<TurnDamageInfo> _damages = new List<TurnDamageInfo>();
	private readonly List<TurnDamageInfo> _causedDamages = new List<TurnDamageInfo>();
	private readonly List<TurnHealInfo> _heals = new List<TurnHealInfo>();
	private List<BattleCardBase> _savedTargets = new List<BattleCardBase>();
	private List<BattleCardBase> _savedBurialRiteTargets = new List<BattleCardBase>();

	public SkillApplyInformation(BattleCardBase card)
	{
		_card = card;
		SkillGenericKeyAndValue = new Dictionary<string, int>();
		SkillGenericValueArray = new int[0];
		FusionIngredients = new List<BattleCardBase>();
		AttachedSkillsInfo = new AttachedSkillInformation();
		RepeatSkillTimingList = new List<RepeatSkillInfo>();
		_lastLife = -1;
	}

	/// <summary>
	/// The card's effects; none while the card is being built.
	/// </summary>
	private ICardVfxCreator _vfxCreator
	{
		get { return _card != null ? _card.VfxCreator : null; }
	}

	/// <summary>
	/// Raised when the class is made to count as low on life or not (true: it counts).
	/// </summary>
	public event Action<bool> OnGiveCombatValueModifire;

	#region abilities

	public bool IsGuard { get { return _guardCount > 0; } }
	public bool IsKiller { get { return _killerCount > 0; } }
	public bool IsDrain { get { return _drainCount > 0; } }
	public bool IsSneak { get { return _sneakCount > 0; } }
	public bool IsQuick { get { return _quickCount > 0; } }
	public bool IsRush { get { return _rushCount > 0; } }
	public bool IsIgnoreGuard { get { return _ignoreGuardCount > 0; } }
	public bool IsNotBeAttacked { get { return _notBeAttackedCount > 0; } }
	public bool IsCantAttack { get { return _cantAttackCount > 0; } }
	public bool IsSkillCantAtkUnit { get { return _cantAttackUnitCount > 0; } }
	public bool IsSkillCantAtkClass { get { return _cantAttackClassCount > 0; } }
	public bool IsCantAttackClass { get { return IsSkillCantAtkClass; } }
	public bool IsCantEvolution { get { return _cantEvolutionCount > 0; } }
	public bool IsAttackByLife { get { return _attackByLifeCount > 0; } }
	public bool IsCantActivateFanfare { get { return _cantActivateFanfareCount > 0; } }

	/// <summary>
	/// Can attack no unit unless it has guard.
	/// </summary>
	public bool IsSkillCantAtkUnitNotHasGuard { get { return IsSkillCantAtkUnit; } }
	public bool IsForceAttackUnit { get { return _forceAttackUnitCount > 0; } }
	public bool IsIndestructible { get { return _indestructibleCount > 0; } }
	public bool IsDestroyByBanish { get { return _destroyByBanishCount > 0; } }
	public bool IsTrigger { get { return _triggerCount > 0; } }
	public bool IsForceBerserk { get { return _forceBerserkCount > 0; } }
	public bool IsForceWrath { get { return _forceWrathCount > 0; } }
	public bool IsShortageDeckWin { get { return _shortageDeckWinCount > 0; } }

	private VfxBase Change(ref int count, int delta, Func<VfxBase> onStart, Func<VfxBase> onStop)
	{
		int before = count;
		count = Math.Max(0, count + delta);
		if (before == 0 && count > 0 && onStart != null && _vfxCreator != null)
		{
			return onStart();
		}
		if (before > 0 && count == 0 && onStop != null && _vfxCreator != null)
		{
			return onStop();
		}
		return NullVfx.GetInstance();
	}

	public VfxBase GiveGuard() { return Change(ref _guardCount, 1, () => _vfxCreator.CreateGuardStart(), null); }
	public VfxBase DepriveGuard() { return Change(ref _guardCount, -1, null, () => _vfxCreator.CreateGuardStop()); }
	public VfxBase GiveKiller() { return Change(ref _killerCount, 1, () => _vfxCreator.CreateKillerStart(), null); }
	public VfxBase DepriveKiller() { return Change(ref _killerCount, -1, null, () => _vfxCreator.CreateKillerStop()); }
	public VfxBase GiveDrain() { return Change(ref _drainCount, 1, () => _vfxCreator.CreateDrainStart(), null); }
	public VfxBase DepriveDrain() { return Change(ref _drainCount, -1, null, () => _vfxCreator.CreateDrainStop()); }
	public VfxBase GiveSneak() { return Change(ref _sneakCount, 1, () => _vfxCreator.CreateSneakStart(), null); }
	public VfxBase DepriveSneak() { return Change(ref _sneakCount, -1, null, () => _vfxCreator.CreateSneakStop()); }
	public VfxBase GiveQuick() { return Change(ref _quickCount, 1, () => _vfxCreator.CreateQuick(true, false), null); }
	public VfxBase DepriveQuick() { return Change(ref _quickCount, -1, null, null); }
	public VfxBase GiveRush() { return Change(ref _rushCount, 1, () => _vfxCreator.CreateQuick(true, true), null); }
	public VfxBase DepriveRush() { return Change(ref _rushCount, -1, null, null); }
	public VfxBase GiveIgnoreGuard() { return Change(ref _ignoreGuardCount, 1, null, null); }
	public VfxBase DepriveIgnoreGuard() { return Change(ref _ignoreGuardCount, -1, null, null); }
	public VfxBase GiveNotBeAttacked() { return Change(ref _notBeAttackedCount, 1, () => _vfxCreator.CreateNotBeAttackedStart(), null); }
	public VfxBase DepriveNotBeAttacked() { return Change(ref _notBeAttackedCount, -1, null, () => _vfxCreator.CreateNotBeAttackedStop()); }
	public VfxBase GiveCantAttack() { return Change(ref _cantAttackCount, 1, () => _vfxCreator.CreateForceCantAttackStart(), null); }
	public VfxBase DepriveCantAttack() { return Change(ref _cantAttackCount, -1, null, () => _vfxCreator.CreateForceCantAttackStop()); }
	public VfxBase GiveCantAttackUnit() { return Change(ref _cantAttackUnitCount, 1, null, null); }
	public VfxBase DepriveCantAttackUnit() { return Change(ref _cantAttackUnitCount, -1, null, null); }
	public VfxBase GiveCantAttackClass() { return Change(ref _cantAttackClassCount, 1, null, null); }
	public VfxBase DepriveCantAttackClass() { return Change(ref _cantAttackClassCount, -1, null, null); }
	public VfxBase GiveCantEvolution() { return Change(ref _cantEvolutionCount, 1, null, null); }
	public VfxBase DepriveCantEvolution() { return Change(ref _cantEvolutionCount, -1, null, null); }
	public VfxBase GiveAttackByLife() { return Change(ref _attackByLifeCount, 1, null, null); }
	public VfxBase DepriveAttackByLife() { return Change(ref _attackByLifeCount, -1, null, null); }
	public VfxBase GiveCantActivateFanfare() { return Change(ref _cantActivateFanfareCount, 1, null, null); }
	public VfxBase DepriveCantActivateFanfare() { return Change(ref _cantActivateFanfareCount, -1, null, null); }
	public VfxBase GiveForceAttackUnit() { return Change(ref _forceAttackUnitCount, 1, null, null); }
	public VfxBase DepriveForceAttackUnit() { return Change(ref _forceAttackUnitCount, -1, null, null); }
	public VfxBase GiveIndestructible() { return Change(ref _indestructibleCount, 1, null, null); }
	public VfxBase DepriveIndestructible() { return Change(ref _indestructibleCount, -1, null, null); }
	public VfxBase GiveDestroyByBanish() { return Change(ref _destroyByBanishCount, 1, null, null); }
	public VfxBase DepriveDestroyByBanish() { return Change(ref _destroyByBanishCount, -1, null, null); }
	public VfxBase GiveTrigger() { return Change(ref _triggerCount, 1, null, null); }
	public VfxBase DepriveTrigger() { return Change(ref _triggerCount, -1, null, null); }
	public VfxBase GiveShortageDeckWin() { return Change(ref _shortageDeckWinCount, 1, null, null); }
	public VfxBase DepriveShortageDeckWin() { return Change(ref _shortageDeckWinCount, -1, null, null); }

	public void GiveForceBerserk(bool isGive)
	{
		Change(ref _forceBerserkCount, isGive ? 1 : -1, null, null);
		if (OnGiveCombatValueModifire != null)
		{
			OnGiveCombatValueModifire(IsForceBerserk);
		}
	}

	public void GiveForceWrath(bool isGive)
	{
		Change(ref _forceWrathCount, isGive ? 1 : -1, null, null);
	}

	/// <summary>
	/// Not to be targeted by the effects of a kind of card ("all", or "spell").
	/// </summary>
	public VfxBase GiveUntouchable(string cardType)
	{
		_untouchableTypes.Add(cardType);
		return _untouchableTypes.Count == 1 && _vfxCreator != null ? _vfxCreator.CreateUntouchableStart() : NullVfx.GetInstance();
	}

	public VfxBase DepriveUntouchable(string cardType)
	{
		if (!_untouchableTypes.Remove(cardType))
		{
			return NullVfx.GetInstance();
		}
		return _untouchableTypes.Count == 0 && _vfxCreator != null ? _vfxCreator.CreateUntouchableStop() : NullVfx.GetInstance();
	}

	/// <summary>
	/// Takes every untouchable of the kind at once (the card lost its skills).
	/// </summary>
	public VfxBase FourceDepriveUntouchable(string cardType)
	{
		bool had = _untouchableTypes.Count > 0;
		_untouchableTypes.RemoveAll(t => t == cardType);
		return had && _untouchableTypes.Count == 0 && _vfxCreator != null ? _vfxCreator.CreateUntouchableStop() : NullVfx.GetInstance();
	}

	/// <summary>
	/// Whether effects of a card of this kind may not target the card.
	/// </summary>
	public bool IsUntouchable(bool isSpell)
	{
		return _untouchableTypes.Contains(Skill_untouchable.UNTOUCHBLE_TYPE_ALL) || (isSpell && _untouchableTypes.Contains(Skill_untouchable.UNTOUCHBLE_TYPE_SPELL));
	}

	public VfxBase GiveAddTarget(AddTargetInfo info)
	{
		_addTargets.Add(info);
		return NullVfx.GetInstance();
	}

	public VfxBase DepriveAddTarget(AddTargetInfo info)
	{
		_addTargets.Remove(info);
		return NullVfx.GetInstance();
	}

	public VfxBase ForceDepriveAddTarget()
	{
		_addTargets.Clear();
		return NullVfx.GetInstance();
	}

	public IEnumerable<AddTargetInfo> AddTargets
	{
		get { return _addTargets; }
	}

	#endregion

	#region values

	/// <summary>
	/// Damage taken off each hit the card takes.
	/// </summary>
	public int DamageCut
	{
		get { return _damageCuts.Sum(); }
	}

	public void GiveDamageCut(int cut)
	{
		_damageCuts.Add(cut);
	}

	public void DepriveDamageCut(int cut)
	{
		_damageCuts.Remove(cut);
	}

	/// <summary>
	/// Damage added to the damage the card's side deals with skills.
	/// </summary>
	public int AddDamage
	{
		get { return _addDamages.Sum(); }
	}

	public void GiveAddDamage(int add)
	{
		_addDamages.Add(add);
	}

	public void DepriveAddDamage(int add)
	{
		_addDamages.Remove(add);
	}

	/// <summary>
	/// Change to the evolution points evolving costs the card's side.
	/// </summary>
	public int ConsumeEpModifier
	{
		get { return _consumeEpModifiers.Sum(); }
	}

	public void GiveConsumeEpModifier(int change)
	{
		_consumeEpModifiers.Add(change);
	}

	public void DepriveConsumeEpModifier(int change)
	{
		_consumeEpModifiers.Remove(change);
	}

	/// <summary>
	/// Given to a class: its side gets more of a token card when skills draw it.
	/// </summary>
	public void GiveTokenDrawModifier(TokenDrawModifier modifier)
	{
		_tokenDrawModifiers.Add(modifier);
	}

	public void DepriveTokenDrawModifier(TokenDrawModifier modifier)
	{
		_tokenDrawModifiers.Remove(modifier);
	}

	/// <summary>
	/// How many of a token card its side gets for each one a skill draws.
	/// </summary>
	public int GetTokenDrawMultiply(int cardId)
	{
		int multiply = 1;
		foreach (var modifier in _tokenDrawModifiers.Where(m => m.CardId == cardId))
		{
			multiply *= modifier.MultiplyCount;
		}
		return multiply;
	}

	/// <summary>
	/// Kinds of damage the card takes none of ("all", "skill", "spell", "attack").
	/// </summary>
	public IEnumerable<string> ShieldTypes
	{
		get { return _shieldTypes; }
	}

	public void GiveShield(string type)
	{
		_shieldTypes.Add(type);
	}

	public void DepriveShield(string type)
	{
		_shieldTypes.Remove(type);
	}

	/// <summary>
	/// The card (a class) keeps its side from playing the cards the filter accepts.
	/// </summary>
	public void GiveCantPlay(Func<BattleCardBase, bool> filter)
	{
		_cantPlayFilters.Add(filter);
	}

	public void DepriveCantPlay(Func<BattleCardBase, bool> filter)
	{
		_cantPlayFilters.Remove(filter);
	}

	public bool IsCantPlay(BattleCardBase card)
	{
		return _cantPlayFilters.Any(f => f(card));
	}

	/// <summary>
	/// Whether some skill keeps the side from playing spells.
	/// </summary>
	public bool HasCantPlaySpellFilter()
	{
		return _cantPlayFilters.Any(f => f == (Func<BattleCardBase, bool>)CantPlaySpell);
	}

	public static bool CantPlaySpell(BattleCardBase card)
	{
		return card.IsSpell;
	}

	public int UnionBurstCount
	{
		get { return Math.Max(0, Skill_change_union_burst_count.DEFAULT_UNION_BURST_COUNT + _unionBurstCountModifiers.Sum(m => m.Value)); }
	}

	public int SkyboundArtCount
	{
		get { return Math.Max(0, Skill_change_skybound_art_count.DEFAULT_SKYBOUND_ART_COUNT + _skyboundArtCountModifiers.Sum(m => m.Value)); }
	}

	public int SuperSkyboundArtCount
	{
		get { return Math.Max(0, Skill_change_super_skybound_art_count.DEFAULT_SUPER_SKYBOUND_ART_COUNT + _superSkyboundArtCountModifiers.Sum(m => m.Value)); }
	}

	public void GiveUnionBurstCount(UnionBurstCountAddModifier modifier)
	{
		_unionBurstCountModifiers.Add(modifier);
	}

	public void GiveSkyboundArtCount(SkyboundArtCountAddModifier modifier)
	{
		_skyboundArtCountModifiers.Add(modifier);
	}

	public void GiveSuperSkyboundArtCount(SuperSkyboundArtCountAddModifier modifier)
	{
		_superSkyboundArtCountModifiers.Add(modifier);
	}

	/// <summary>
	/// How many times skills have raised or lowered the card's attack or life.
	/// </summary>
	public int BuffCount { get; private set; }

	public void IncrementBuff()
	{
		BuffCount++;
	}

	public int GetChangeMaxLifeCount()
	{
		return _changeMaxLifeCount;
	}

	public void IncrementChangeMaxLife()
	{
		_changeMaxLifeCount++;
	}

	/// <summary>
	/// The card's life when it last left play, -1 before it has.
	/// </summary>
	public int GetLastLife()
	{
		return _lastLife;
	}

	public void SetLastLife(int life)
	{
		_lastLife = life;
	}

	/// <summary>
	/// Values skills keep on the card, by place and by name.
	/// </summary>
	public int[] SkillGenericValueArray { get; private set; }

	public Dictionary<string, int> SkillGenericKeyAndValue { get; private set; }

	public bool IsContainGenericValueKey(string key)
	{
		return SkillGenericKeyAndValue.ContainsKey(key);
	}

	/// <summary>
	/// Keeps a value by name, and by place when the name is a number.
	/// </summary>
	public void SetGenericValue(string key, int value)
	{
		SkillGenericKeyAndValue[key] = value;
		int index;
		if (int.TryParse(key, out index) && index >= 0)
		{
			if (index >= SkillGenericValueArray.Length)
			{
				var array = SkillGenericValueArray;
				Array.Resize(ref array, index + 1);
				SkillGenericValueArray = array;
			}
			SkillGenericValueArray[index] = value;
		}
	}

	/// <summary>
	/// Cards that were put into this one when it fused.
	/// </summary>
	public List<BattleCardBase> FusionIngredients { get; private set; }

	/// <summary>
	/// The skills given to the card by others.
	/// </summary>
	public AttachedSkillInformation AttachedSkillsInfo { get; private set; }

	public List<RepeatSkillInfo> RepeatSkillTimingList { get; private set; }

	#endregion

	#region saved targets

	public void SaveTargetList(IEnumerable<BattleCardBase> targets)
	{
		_savedTargets = targets.ToList();
	}

	public List<BattleCardBase> LoadTargetList()
	{
		return _savedTargets;
	}

	public void SaveBurialRiteTargetList(IEnumerable<BattleCardBase> targets)
	{
		_savedBurialRiteTargets = targets.ToList();
	}

	public List<BattleCardBase> LoadBurialRiteTargetList()
	{
		return _savedBurialRiteTargets;
	}

	#endregion

	#region turn records

	private bool IsOwnerTurn()
	{
		return _card.IsSelfTurn;
	}

	private int CurrentTurn()
	{
		return IsOwnerTurn() ? _card.SelfBattlePlayer.Turn : _card.OpponentBattlePlayer.Turn;
	}

	/// <summary>
	/// Records damage the card took now.
	/// </summary>
	public void AddDamageRecord(int damage)
	{
		_damages.Add(new TurnDamageInfo(CurrentTurn(), IsOwnerTurn(), damage));
	}

	/// <summary>
	/// Records damage the card dealt now.
	/// </summary>
	public void AddCausedDamageRecord(int damage)
	{
		_causedDamages.Add(new TurnDamageInfo(CurrentTurn(), IsOwnerTurn(), damage));
	}

	/// <summary>
	/// Records healing the card got now; isSelfHealing when its own side healed it.
	/// </summary>
	public void AddHealRecord(int heal, bool isSelfHealing)
	{
		_heals.Add(new TurnHealInfo(CurrentTurn(), IsOwnerTurn(), heal, isSelfHealing));
	}

	/// <summary>
	/// Whether a record was made on the turn a target and offset name: the turn of the card's side
	/// ("me") or of the other side ("op"), offset turns of that side back (0: the latest).
	/// </summary>
	private static bool IsSpecificTurn(IReadOnlyBattleCardInfo card, string target, int turnOffset, int turn, bool isSelfTurn)
	{
		var battleCard = card as BattleCardBase;
		bool isMe = target != TARGET_OP;
		if (isSelfTurn != isMe || battleCard == null)
		{
			return false;
		}
		int latest = isMe ? battleCard.SelfBattlePlayer.Turn : battleCard.OpponentBattlePlayer.Turn;
		return turn == latest - turnOffset;
	}

	/// <summary>
	/// Whether a record was made on a turn of the target's side ("me", "op"; anything else: both).
	/// </summary>
	private static bool IsTargetSide(string target, bool isSelfTurn)
	{
		return target == TARGET_ME ? isSelfTurn : target == TARGET_OP ? !isSelfTurn : true;
	}

	public int GetSpecificTurnDamageValue(IReadOnlyBattleCardInfo card, string target, int turnOffset)
	{
		return _damages.Where(d => IsSpecificTurn(card, target, turnOffset, d.Turn, d.IsSelfTurn)).Sum(d => d.Damage);
	}

	public int GetSpecificTurnDamageCount(IReadOnlyBattleCardInfo card, string target, int turnOffset)
	{
		return _damages.Count(d => d.Damage > 0 && IsSpecificTurn(card, target, turnOffset, d.Turn, d.IsSelfTurn));
	}

	/// <summary>
	/// The damage the card took on every turn of the target's side; isIncludeZero keeps the hits
	/// that did no damage.
	/// </summary>
	public List<TurnDamageInfo> GetSpecificTurnDamageValueList(IReadOnlyBattleCardInfo card, string target, int turnOffset, bool isIncludeZero)
	{
		return _damages.Where(d => IsTargetSide(target, d.IsSelfTurn) && (isIncludeZero || d.Damage > 0)).ToList();
	}

	public int GetSpecificTurnCausedDamageValue(IReadOnlyBattleCardInfo card, string target, int turnOffset)
	{
		return _causedDamages.Where(d => IsSpecificTurn(card, target, turnOffset, d.Turn, d.IsSelfTurn)).Sum(d => d.Damage);
	}

	public List<TurnDamageInfo> GetSpecificTurnCausedDamageValueList(IReadOnlyBattleCardInfo card, string target, int turnOffset, bool isIncludeZero)
	{
		return _causedDamages.Where(d => IsTargetSide(target, d.IsSelfTurn) && (isIncludeZero || d.Damage > 0)).ToList();
	}

	public int GetSpecificTurnHealValue(IReadOnlyBattleCardInfo card, string target, int turnOffset, bool isOnlySelf)
	{
		return _heals.Where(h => (!isOnlySelf || h.IsSelfHealing) && IsSpecificTurn(card, target, turnOffset, h.Turn, h.IsSelfTurn)).Sum(h => h.Heal);
	}

	public List<TurnHealInfo> GetSpecificTurnHealValueList(IReadOnlyBattleCardInfo card, string target, int turnOffset, bool isIncludeZero)
	{
		return _heals.Where(h => IsTargetSide(target, h.IsSelfTurn) && (isIncludeZero || h.Heal > 0)).ToList();
	}

	/// <summary>
	/// Times the card was healed on the turn, or on every turn of the target's side with isAll.
	/// </summary>
	public int GetSpecificTurnHealCount(IReadOnlyBattleCardInfo card, string target, int turnOffset, bool isAll)
	{
		return _heals.Count(h => isAll ? IsTargetSide(target, h.IsSelfTurn) : IsSpecificTurn(card, target, turnOffset, h.Turn, h.IsSelfTurn));
	}

	public int GetSpecificTurnHealCountOnlySelf(IReadOnlyBattleCardInfo card, string target, int turnOffset)
	{
		return _heals.Count(h => h.IsSelfHealing && IsSpecificTurn(card, target, turnOffset, h.Turn, h.IsSelfTurn));
	}

	#endregion

	#region effects

	/// <summary>
	/// Shows the abilities the card has when it comes into play.
	/// </summary>
	public VfxBase AllSkillEffectStartOnSummon()
	{
		var vfx = SequentialVfxPlayer.Create();
		if (_vfxCreator == null)
		{
			return vfx;
		}
		if (IsGuard) vfx.Register(_vfxCreator.CreateGuardStart());
		if (IsKiller) vfx.Register(_vfxCreator.CreateKillerStart());
		if (IsDrain) vfx.Register(_vfxCreator.CreateDrainStart());
		if (IsSneak) vfx.Register(_vfxCreator.CreateSneakStart());
		if (IsNotBeAttacked) vfx.Register(_vfxCreator.CreateNotBeAttackedStart());
		if (IsCantAttack) vfx.Register(_vfxCreator.CreateForceCantAttackStart());
		if (_untouchableTypes.Count > 0) vfx.Register(_vfxCreator.CreateUntouchableStart());
		return vfx;
	}

	/// <summary>
	/// Stops showing the card's abilities (it left play); with isClear the abilities go too.
	/// isKeepUntouchable keeps showing untouchable.
	/// </summary>
	public VfxBase AllSkillEffectStop(bool isClear, bool isKeepUntouchable)
	{
		var vfx = SequentialVfxPlayer.Create();
		if (_vfxCreator != null)
		{
			if (IsGuard) vfx.Register(_vfxCreator.CreateGuardStop());
			if (IsKiller) vfx.Register(_vfxCreator.CreateKillerStop());
			if (IsDrain) vfx.Register(_vfxCreator.CreateDrainStop());
			if (IsSneak) vfx.Register(_vfxCreator.CreateSneakStop());
			if (IsNotBeAttacked) vfx.Register(_vfxCreator.CreateNotBeAttackedStop());
			if (IsCantAttack) vfx.Register(_vfxCreator.CreateForceCantAttackStop());
			if (_untouchableTypes.Count > 0 && !isKeepUntouchable) vfx.Register(_vfxCreator.CreateUntouchableStop());
		}
		if (isClear)
		{
			_guardCount = _killerCount = _drainCount = _sneakCount = _quickCount = _rushCount = 0;
			_ignoreGuardCount = _notBeAttackedCount = _cantAttackCount = _cantAttackUnitCount = _cantAttackClassCount = _cantEvolutionCount = 0;
			_attackByLifeCount = _cantActivateFanfareCount = 0;
			_forceAttackUnitCount = _indestructibleCount = _destroyByBanishCount = _triggerCount = 0;
			if (!isKeepUntouchable)
			{
				_untouchableTypes.Clear();
			}
			_addDamages.Clear();
			_consumeEpModifiers.Clear();
			_damageCuts.Clear();
			_shieldTypes.Clear();
			_addTargets.Clear();
		}
		return vfx;
	}

	#endregion
}
