using System;
using System.Collections.Generic;
using System.Linq;
using Wizard;
using Wizard.Battle;
using Wizard.Battle.Resource;
using Wizard.Battle.View.Vfx;

/// <summary>
/// One skill of a card, built from the card's skill texts (SkillCreator): when it runs (its
/// timing), what it needs (its conditions and preprocesses), what it applies to (its targets) and
/// what it does (Start, in each kind of skill). Execute runs it: it checks the conditions, runs
/// the preprocesses, picks the targets and starts the skill on them. Stop takes back what a
/// lasting skill gave.
/// </summary>
public abstract class SkillBase
{
	/// <summary>
	/// What a skill starts on: the cards it applies to, what happened, and the processor running it.
	/// </summary>
	public class CallParameter
	{
		public List<BattleCardBase> targetCards;
		public SkillConditionCheckerOption checkerOption;
		public SkillProcessor skillProcessor;

		public CallParameter(List<BattleCardBase> targetCards, SkillConditionCheckerOption checkerOption, SkillProcessor skillProcessor)
		{
			this.targetCards = targetCards;
			this.checkerOption = checkerOption ?? new SkillConditionCheckerOption();
			this.skillProcessor = skillProcessor;
		}
	}

	/// <summary>
	/// A card a lasting skill gave something to, with the card's buff entry for it, so that Stop can
	/// take it back.
	/// </summary>
	public class BuffInfoContainer
	{
		public BattleCardBase _targetCard;
		public BuffInfo _buffInfo;
		public SkillBase _attachSkill;
		public int _value;
		public string _text;

		public BuffInfoContainer(BattleCardBase targetCard, BuffInfo buffInfo)
			: this(targetCard, buffInfo, 0, string.Empty)
		{
		}

		public BuffInfoContainer(BattleCardBase targetCard, BuffInfo buffInfo, int value, string text)
		{
			_targetCard = targetCard;
			_buffInfo = buffInfo;
			_value = value;
			_text = text;
		}

		public BuffInfoContainer(BattleCardBase targetCard, BuffInfo buffInfo, SkillBase attachSkill)
			: this(targetCard, buffInfo, 0, string.Empty)
		{
			_attachSkill = attachSkill;
		}
	}

	#region timings

	public const string TIMING_WHEN_PLAY = "when_play";
	public const string TIMING_WHEN_DESTROY = "when_destroy";
	public const string TIMING_WHEN_EVOLVE = "when_evolve";
	public const string TIMING_WHEN_FIGHT = "when_fight";
	public const string TIMING_BEFORE_ATTACK = "before_attack";
	public const string TIMING_BEFORE_ATTACK_SELF_AND_OTHER = "before_attack_self_and_other";
	public const string TIMING_AFTER_ATTACK = "after_attack";
	public const string TIMING_SELF_TURN_START = "self_turn_start";
	public const string TIMING_SELF_TURN_END = "self_turn_end";
	public const string TIMING_OP_TURN_START = "op_turn_start";
	public const string TIMING_OP_TURN_END = "op_turn_end";
	public const string TIMING_WHEN_SUMMON_OTHER = "when_summon_other";
	public const string TIMING_WHEN_PLAY_OTHER = "when_play_other";
	public const string TIMING_WHEN_DAMAGE = "when_damage";
	public const string TIMING_WHEN_DESTROY_OTHER = "when_destroy_other";
	public const string TIMING_WHEN_DRAW_OTHER = "when_draw_other";
	public const string TIMING_WHEN_PP_HEAL = "when_pp_heal";
	public const string TIMING_WHEN_RETURN_OTHER = "when_return_other";
	public const string TIMING_WHEN_HEALING_SELF_AND_OTHER = "when_healing_self_and_other";
	public const string TIMING_WHEN_ACCELERATE = "when_accelerate";
	public const string TIMING_WHEN_DRAW = "when_draw";

	/// <summary>
	/// Special attacks that run when their count, lowered turn by turn, reaches zero.
	/// </summary>
	public const string TIMING_UNION_BURST = "union_burst";
	public const string TIMING_SKYBOUND_ART = "skybound_art";
	public const string TIMING_SUPER_SKYBOUND_ART = "super_skybound_art";

	/// <summary>
	/// A skill that lasts while its card is in play (no timing of its own): it starts when the card
	/// comes into play and stops when the card leaves.
	/// </summary>
	public const string TIMING_WHEN_IN_PLAY = "";

	#endregion

	private static int _individualIdCounter;

	protected List<BuffInfoContainer> buffInfoContainer = new List<BuffInfoContainer>();

	/// <summary>
	/// The cards this skill has drawn.
	/// </summary>
	protected List<BattleCardBase> drewCards = new List<BattleCardBase>();

	private readonly List<string> _timings;

	public SkillParameter SkillPrm { get; private set; }

	public SkillOptionValue OptionValue { get; private set; }

	/// <summary>
	/// Tells one made skill from another of the same text, for values kept per skill.
	/// </summary>
	public int IndividualId { get; private set; }

	/// <summary>
	/// Whether the skill keeps its values apart from the other skills of the same text.
	/// </summary>
	public bool HasIndividualId
	{
		get { return OptionValue.ToString().Contains("$is_individual"); }
	}

	/// <summary>
	/// The skill that gave this one to its card, when it was given by another.
	/// </summary>
	public SkillBase GetAttachSkill { get; set; }

	/// <summary>
	/// Whether what the skill does is written to the battle log (not for skills made for texts or
	/// for the AI's simulations).
	/// </summary>
	public bool IsBattleLog { get; set; }

	/// <summary>The battle log this skill writes to; none for a skill that writes no log (a simulation's).</summary>
	protected Wizard.Battle.UI.BattleLogManager BattleLog
	{
		get { return IsBattleLog ? Wizard.Battle.UI.BattleLogManager.GetInstance() : null; }
	}

	/// <summary>
	/// Set by the target selection when the player has picked the targets.
	/// </summary>
	public bool SelectCompleteFlag { get; set; }

	/// <summary>
	/// Whether the skill has started and not stopped.
	/// </summary>
	public bool IsActive { get; private set; }

	#region filters

	public ApplySkillFilterCollection ApplyFilterCollection { get; private set; }
	public ISkillSelectFilter ApplySelectFilter { get; set; }
	public ConditionSkillFilterCollection ConditionFilterCollection { get; private set; }
	public List<SkillPreprocessBase> PreprocessList { get; private set; }

	public ISkillBattlePlayerFilter ApplyBattlePlayerFilter
	{
		get { return ApplyFilterCollection.ApplyAndFilter.Count > 0 ? ApplyFilterCollection.ApplyAndFilter[0].BattlePlayerFilter : null; }
	}

	public ISkillTargetFilter ApplyingTargetFilter
	{
		get { return ApplyFilterCollection.ApplyAndFilter.Count > 0 ? ApplyFilterCollection.ApplyAndFilter[0].TargetFilter : null; }
	}

	public List<ISkillCardFilter> ApplyCardFilterList
	{
		get { return ApplyFilterCollection.ApplyAndFilter.Count > 0 ? ApplyFilterCollection.ApplyAndFilter[0].CardFilterList : new List<ISkillCardFilter>(); }
	}

	public ISkillTargetFilter ConditionTargetFilter
	{
		get { return ConditionFilterCollection.TargetFilter; }
	}

	public List<ISkillCardFilter> ConditionCardFilterList
	{
		get { return ConditionFilterCollection.CardFilterList; }
	}

	public List<ISkillConditionChecker> ConditionCheckerList
	{
		get { return ConditionFilterCollection.ConditionCheckerList; }
	}

	#endregion

	#region events

	/// <summary>
	/// Raised when the skill starts, with its targets and what happened.
	/// </summary>
	public event Action<SkillBase, List<BattleCardBase>, SkillConditionCheckerOption> OnSkillStart;

	/// <summary>
	/// Raised after the skill has started; the effects the handlers give play after the skill's own.
	/// </summary>
	public event Func<SkillBase, List<BattleCardBase>, SkillConditionCheckerOption, VfxBase> OnSkillEnd;

	#endregion

	protected SkillBase(SkillParameter skillPrm, string option)
	{
		SkillPrm = skillPrm;
		OptionValue = new SkillOptionValue(option);
		IndividualId = ++_individualIdCounter;
		IsBattleLog = true;
		var buildInfo = skillPrm.buildInfo;
		_timings = buildInfo != null ? SkillFilterCreator.SplitTopLevel(buildInfo._timing ?? string.Empty, '&').Select(t => t.Trim()).ToList() : new List<string> { string.Empty };
		ApplyFilterCollection = new ApplySkillFilterCollection();
		ConditionFilterCollection = new ConditionSkillFilterCollection();
		PreprocessList = new List<SkillPreprocessBase>();
		SetupFilters();
	}

	/// <summary>
	/// Builds the targets, conditions and preprocesses from the build info.
	/// </summary>
	private void SetupFilters()
	{
		var buildInfo = SkillPrm.buildInfo;
		SelectType = SkillFilterCreator.ContentKeyword.none;
		if (buildInfo == null)
		{
			ApplySelectFilter = new SkillSelectAllFilter();
			return;
		}
		// a skill without a target applies to its own card
		foreach (var target in buildInfo._parsedTargetNew.DefaultIfEmpty(string.Empty))
		{
			var applyFilter = SkillFilterCreator.CreateApplyFilter(target, SkillPrm.ownerCard);
			if (applyFilter.SelectType != SkillFilterCreator.ContentKeyword.none)
			{
				SelectType = applyFilter.SelectType;
			}
			ApplyFilterCollection.ApplyAndFilter.Add(applyFilter);
		}
		ApplySelectFilter = SkillFilterCreator.CreateSelectFilter(SelectType, OptionValue, SkillPrm.ownerCard);
		foreach (var condition in buildInfo._parsedConditionNew)
		{
			SkillFilterCreator.SetupCondition(ConditionFilterCollection, condition, SkillPrm.ownerCard, this);
		}
		foreach (var preprocess in SkillFilterCreator.SplitTopLevel(buildInfo._preprocess ?? string.Empty, '&'))
		{
			var created = SkillPreprocessBase.Create(preprocess, this);
			if (created != null)
			{
				PreprocessList.Add(created);
			}
		}
	}

	/// <summary>
	/// How the skill picks among its targets, as its target text says.
	/// </summary>
	public SkillFilterCreator.ContentKeyword SelectType { get; private set; }

	#region timing

	public bool HasTiming(string timing)
	{
		return _timings.Contains(timing);
	}

	private uint TimingFlag(string timing)
	{
		return HasTiming(timing) ? 1u : 0u;
	}

	public bool IsWhenPlaySkill { get { return HasTiming(TIMING_WHEN_PLAY); } }
	public bool IsWhenDestroySkill { get { return HasTiming(TIMING_WHEN_DESTROY); } }
	public bool IsWhenFightSkill { get { return HasTiming(TIMING_WHEN_FIGHT); } }
	public bool IsBeforAttackSkill { get { return HasTiming(TIMING_BEFORE_ATTACK); } }
	public bool IsBeforeAttackSelfAndOtherSkill { get { return HasTiming(TIMING_BEFORE_ATTACK_SELF_AND_OTHER); } }

	/// <summary>
	/// Whether the skill lasts while its card is in play rather than running at a timing.
	/// </summary>
	public bool IsWhenInPlaySkill { get { return HasTiming(TIMING_WHEN_IN_PLAY); } }

	public uint OnAfterAttackStart { get { return TimingFlag(TIMING_AFTER_ATTACK); } }
	public uint OnSelfTurnStartStart { get { return TimingFlag(TIMING_SELF_TURN_START); } }
	public uint OnSelfTurnEndStart { get { return TimingFlag(TIMING_SELF_TURN_END); } }
	public uint OnOpponentTurnEndStart { get { return TimingFlag(TIMING_OP_TURN_END); } }
	public uint OnWhenSummonOtherStart { get { return TimingFlag(TIMING_WHEN_SUMMON_OTHER); } }
	public uint OnWhenPlayOtherStart { get { return TimingFlag(TIMING_WHEN_PLAY_OTHER); } }
	public uint OnWhenDamageStart { get { return TimingFlag(TIMING_WHEN_DAMAGE); } }
	public uint OnWhenDestroyOtherStart { get { return TimingFlag(TIMING_WHEN_DESTROY_OTHER); } }
	public uint OnWhenDrawOtherStart { get { return TimingFlag(TIMING_WHEN_DRAW_OTHER); } }
	public uint OnWhenPpHealStart { get { return TimingFlag(TIMING_WHEN_PP_HEAL); } }
	public uint OnWhenReturnOtherStart { get { return TimingFlag(TIMING_WHEN_RETURN_OTHER); } }
	public uint OnWhenHealingSelfAndOtherStart { get { return TimingFlag(TIMING_WHEN_HEALING_SELF_AND_OTHER); } }
	public uint OnWhenEvolveStart { get { return TimingFlag(TIMING_WHEN_EVOLVE); } }
	public uint OnWhenAccelerate { get { return TimingFlag(TIMING_WHEN_ACCELERATE); } }
	public uint OnWhenDraw { get { return TimingFlag(TIMING_WHEN_DRAW); } }

	#endregion

	#region kinds

	/// <summary>
	/// Whether the player chooses among cards made for the choice.
	/// </summary>
	public virtual bool IsChoiceType
	{
		get { return false; }
	}

	/// <summary>
	/// Whether the player picks the targets.
	/// </summary>
	public bool IsUserSelectType
	{
		get { return ApplySelectFilter is SkillUserSelectFilter; }
	}

	/// <summary>
	/// Whether the player makes a choice for the skill: its targets, a card to choose, or the unit
	/// put away for it.
	/// </summary>
	public bool IsSelectType
	{
		get { return IsUserSelectType || IsChoiceType || IsBurialRite; }
	}

	/// <summary>
	/// Whether the skill is a skybound art (runs when its count reaches zero).
	/// </summary>
	public bool IsSkyboundArt
	{
		get { return HasTiming(TIMING_SKYBOUND_ART); }
	}

	/// <summary>
	/// Whether the skill needs a unit of the hand put away first.
	/// </summary>
	public bool IsBurialRite
	{
		get { return PreprocessList.Any(p => p is SkillPreprocessBurialRite); }
	}

	/// <summary>
	/// Whether the targets are shown while the skill runs.
	/// </summary>
	public virtual bool IsTargetIndicate
	{
		get { return true; }
	}

	/// <summary>
	/// The card a transforming skill turns its card into (the card_id option), 0 for none.
	/// </summary>
	public int TransformId
	{
		get { return OptionValue.GetInt(SkillFilterCreator.ContentKeyword.card_id, 0); }
	}

	/// <summary>
	/// How many times the skill runs each time it is called (the call_count option, 1 without it).
	/// </summary>
	public int CallCount
	{
		get { return Math.Max(1, OptionValue.GetInt(SkillFilterCreator.ContentKeyword.call_count, 1)); }
	}

	#endregion

	#region conditions and targets

	protected BattlePlayerReadOnlyInfoPair CreatePlayerInfoPair()
	{
		return new BattlePlayerReadOnlyInfoPair(SkillPrm.selfBattlePlayer, SkillPrm.opponentBattlePlayer);
	}

	/// <summary>
	/// Whether the conditions and preprocesses of the skill allow it to run now. pastPlayerInfoPair
	/// is the battle as it was before, for conditions judged on the past (null: as now).
	/// </summary>
	public bool CheckCondition(BattlePlayerReadOnlyInfoPair playerInfoPair, BattlePlayerReadOnlyInfoPair pastPlayerInfoPair, SkillConditionCheckerOption skillChecker, bool isPrePlay = false)
	{
		skillChecker = skillChecker ?? new SkillConditionCheckerOption();
		OptionValue.SetupFilterVariable(playerInfoPair, pastPlayerInfoPair, SkillPrm.ownerCard, isPrePlay, this, skillChecker);
		if (!ConditionFilterCollection.Filtering(playerInfoPair, pastPlayerInfoPair, SkillPrm.ownerCard, skillChecker, OptionValue, isPrePlay, this))
		{
			return false;
		}
		return PreprocessList.All(p => p.CanExecute(playerInfoPair, skillChecker));
	}

	/// <summary>
	/// The cards the skill could apply to, before picking among them. The cards already picked for
	/// other skills (option.SelectedCards) are left out unless isAllowSelected; the cards picked for
	/// this skill (selectedCardsOnSameSkill) always are.
	/// </summary>
	public IEnumerable<BattleCardBase> GetSelectableCards(BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool isAllowSelected, List<BattleCardBase> selectedCardsOnSameSkill = null)
	{
		option = option ?? new SkillConditionCheckerOption();
		OptionValue.SetupFilterVariable(playerInfoPair, null, SkillPrm.ownerCard, false, this, option);
		var cards = ApplyFilterCollection.Filtering(playerInfoPair, option, OptionValue).OfType<BattleCardBase>();
		if (!isAllowSelected)
		{
			cards = cards.Where(c => !option.SelectedCards.Any(s => s.Card == c));
		}
		if (selectedCardsOnSameSkill != null)
		{
			cards = cards.Where(c => !selectedCardsOnSameSkill.Contains(c));
		}
		return cards.ToList();
	}

	/// <summary>
	/// The cards the skill applies to: its candidates, picked among as its select filter says.
	/// </summary>
	public List<BattleCardBase> GetTargetCards(BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option)
	{
		var candidates = GetSelectableCards(playerInfoPair, option, true).Cast<IReadOnlyBattleCardInfo>().ToList();
		return ApplySelectFilter.Filtering(candidates, option, OptionValue).OfType<BattleCardBase>().ToList();
	}

	/// <summary>
	/// How many cards the player picks for the skill (-1: every candidate).
	/// </summary>
	public int GetSkillSelectCount()
	{
		OptionValue.SetupFilterVariable(CreatePlayerInfoPair(), null, SkillPrm.ownerCard, false, this, null);
		return ApplySelectFilter.CalcCount(OptionValue);
	}

	/// <summary>
	/// The cards this skill drew that are still in the hand.
	/// </summary>
	public IEnumerable<BattleCardBase> GetDrewCardInHand()
	{
		return drewCards.Where(c => c.IsInHand).ToList();
	}

	#endregion

	#region running

	/// <summary>
	/// Runs the skill: checks its conditions and preprocesses, runs the preprocesses, then starts
	/// the skill on its targets as many times as it is called for. Gives nothing when the skill may
	/// not run, and a skill of playing the card does not run while its side's class may not
	/// activate those.
	/// </summary>
	public VfxBase Execute(SkillProcessor skillProcessor, SkillConditionCheckerOption option)
	{
		option = option ?? new SkillConditionCheckerOption();
		var ownerClass = SkillPrm.selfBattlePlayer != null ? SkillPrm.selfBattlePlayer.Class : null;
		if (IsWhenPlaySkill && ownerClass != null && ownerClass.SkillApplyInformation.IsCantActivateFanfare)
		{
			return NullVfx.GetInstance();
		}
		var playerInfoPair = CreatePlayerInfoPair();
		if (!CheckCondition(playerInfoPair, null, option))
		{
			return NullVfx.GetInstance();
		}
		var vfx = SequentialVfxPlayer.Create();
		foreach (var preprocess in PreprocessList)
		{
			vfx.Register(preprocess.Execute(skillProcessor, option));
		}
		for (int i = 0; i < CallCount; i++)
		{
			vfx.Register(StartOn(GetTargetCards(playerInfoPair, option), option, skillProcessor));
		}
		return vfx;
	}

	/// <summary>
	/// Starts the skill on the given cards, raising OnSkillStart and OnSkillEnd around it.
	/// </summary>
	public VfxBase StartOn(List<BattleCardBase> targetCards, SkillConditionCheckerOption option, SkillProcessor skillProcessor)
	{
		option = option ?? new SkillConditionCheckerOption();
		var vfx = SequentialVfxPlayer.Create();
		if (OnSkillStart != null)
		{
			OnSkillStart(this, targetCards, option);
		}
		IsActive = true;
		OptionValue.SetupFilterVariable(CreatePlayerInfoPair(), null, SkillPrm.ownerCard, false, this, option);
		vfx.Register(Start(new CallParameter(targetCards, option, skillProcessor)));
		if (PreprocessList.Any(p => p.StopTiming != null))
		{
			SkillProcessor.RegisterTimedStop(this);
		}
		if (OnSkillEnd != null)
		{
			foreach (Func<SkillBase, List<BattleCardBase>, SkillConditionCheckerOption, VfxBase> handler in OnSkillEnd.GetInvocationList())
			{
				vfx.Register(handler(this, targetCards, option));
			}
		}
		return vfx;
	}

	/// <summary>
	/// What the skill does to its targets.
	/// </summary>
	public abstract VfxWithLoading Start(CallParameter parameter);

	/// <summary>
	/// Takes back what a lasting skill gave; each kind takes back its own and calls this first.
	/// </summary>
	public virtual VfxWithLoading Stop()
	{
		IsActive = false;
		SkillProcessor.UnregisterTimedStop(this);
		return NullVfxWithLoading.GetInstance();
	}

	/// <summary>
	/// Called when the skill stops for one card only (for network battles to record it).
	/// </summary>
	public virtual void RegisterStop(BattleCardBase card)
	{
	}

	#endregion

	#region buffs

	public List<BuffInfoContainer> GetBuffInfoContainer()
	{
		return buffInfoContainer;
	}

	/// <summary>
	/// The card's buff entry for this skill, added to the card when it has none yet.
	/// </summary>
	protected BuffInfo AddBuffInfoIfNeeded(BattleCardBase card)
	{
		var buffInfo = card.BuffInfoList.FirstOrDefault(b => b.SkillFrom == this);
		if (buffInfo == null)
		{
			buffInfo = new BuffInfo(this);
			// a buff with no change to the values; the vfx of the values is the skills' own
			card.AddBuff(buffInfo, 0, 0);
		}
		return buffInfo;
	}

	/// <summary>
	/// Puts the units left without life into their cemeteries, after a skill changed life.
	/// </summary>
	protected VfxBase DestroyDeadCards()
	{
		var battleMgr = SkillPrm.selfBattlePlayer.BattleMgr;
		return battleMgr != null && battleMgr.OperateMgr != null ? battleMgr.OperateMgr.DestroyDeadCards() : NullVfx.GetInstance();
	}

	/// <summary>
	/// Makes a token card of the id for a side, made by this skill.
	/// </summary>
	protected VfxWith<BattleCardBase> CreateToken(int cardId, bool isPlayer)
	{
		var battleMgr = SkillPrm.selfBattlePlayer.BattleMgr;
		return battleMgr.CreateBattleCardWithGameObject(
			new BattleManagerBase.CardCreateInfo(cardId, isPlayer, isToken: true, skill: this),
			new BattleManagerBase.IndexInfo(-1));
	}

	#endregion

	#region effects

	/// <summary>
	/// The skill's effect (named in the card's data), from its card to each target, or once when
	/// isEachTarget is false; nothing when the skill has none. The effect is loaded first and then
	/// plays, one target after another. Without a resource manager it only takes its time.
	/// </summary>
	protected VfxWithLoading CreateSkillEffect(IBattleResourceMgr resourceMgr, IEnumerable<BattleCardBase> targetCards, bool isEachTarget = true)
	{
		var buildInfo = SkillPrm.buildInfo;
		var vfx = VfxWithLoadingSequential.Create();
		if (buildInfo == null || string.IsNullOrEmpty(buildInfo._effectPath))
		{
			return vfx;
		}
		var targets = targetCards.ToList();
		int count = isEachTarget ? targets.Count : Math.Min(1, targets.Count);
		var ownerCard = SkillPrm.ownerCard;
		for (int i = 0; i < count; i++)
		{
			if (resourceMgr == null)
			{
				vfx.RegisterToMainVfx(WaitVfx.Create(buildInfo._effectTime));
				continue;
			}
			var target = targets[i];
			EffectBattle effect = null;
			vfx.RegisterToLoadingVfx(new WaitEffectLoadVfx(buildInfo._effectPath, EffectMgr.EngineType.SHURIKEN, buildInfo._sePath, resourceMgr, eb => effect = eb));
			vfx.RegisterToMainVfx(new DelaySetupVfx(() => new SkillEffectBattleVfx(
				effect,
				() => ownerCard.BattleCardView.Transform != null ? ownerCard.BattleCardView.Transform.position : UnityEngine.Vector3.zero,
				resourceMgr,
				() => target.BattleCardView.Transform != null ? target.BattleCardView.Transform.position : UnityEngine.Vector3.zero,
				0f,
				ownerCard.IsPlayer,
				SkillPrm,
				target.BattleCardView)));
		}
		return vfx;
	}

	/// <summary>
	/// Loads a battle effect and makes its object; ends when it is ready and hands it on.
	/// </summary>
	public class WaitEffectLoadVfx : VfxBase
	{
		private readonly VfxBase _loadVfx;

		/// <summary>The effect being loaded, as the loading log names it.</summary>
		public string EffectPath { get; private set; }

		public WaitEffectLoadVfx(string effectPath, EffectMgr.EngineType engineType, string sePath, IBattleResourceMgr resourceMgr, Action<EffectBattle> onLoaded)
		{
			EffectPath = effectPath;
			_loadVfx = string.IsNullOrEmpty(effectPath) || resourceMgr == null
				? NullVfx.GetInstance()
				: resourceMgr.LoadAndCreateEffectBattleInstance(effectPath, engineType, sePath, onLoaded);
		}

		public override bool IsEnd
		{
			get { return _loadVfx.IsEnd; }
		}

		public override void Play()
		{
			base.Play();
			_loadVfx.Play();
		}

		public override void Update(float dt, List<IEffectVfx> effectVfxList)
		{
			base.Update(dt, effectVfxList);
			_loadVfx.Update(dt, effectVfxList);
		}
	}

	#endregion
}
