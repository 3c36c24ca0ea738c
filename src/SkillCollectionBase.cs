using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Wizard;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The skills of a card (or of one side of it: before or after evolving).
/// </summary>
public class SkillCollectionBase : IEnumerable<SkillBase>
{
	protected readonly List<SkillBase> _skills = new List<SkillBase>();

	public SkillCollectionBase()
	{
	}

	public SkillCollectionBase(IEnumerable<SkillBase> skills)
	{
		_skills.AddRange(skills);
	}

	public int Count
	{
		get { return _skills.Count; }
	}

	public SkillBase Get(int index)
	{
		return _skills[index];
	}

	public void Add(SkillBase skill)
	{
		_skills.Add(skill);
	}

	public bool Remove(SkillBase skill)
	{
		return _skills.Remove(skill);
	}

	public IEnumerator<SkillBase> GetEnumerator()
	{
		return _skills.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	/// <summary>
	/// Queues the skills of a timing on the processor, in their order on the card.
	/// </summary>
	public void Call(string timing, SkillProcessor skillProcessor, SkillConditionCheckerOption option)
	{
		foreach (var skill in _skills.Where(s => s.HasTiming(timing)).ToList())
		{
			skillProcessor.Register(skill, option);
		}
	}

	/// <summary>
	/// Starts the skills that last while the card is in play (those without a timing).
	/// </summary>
	public void CallInPlay(SkillProcessor skillProcessor, SkillConditionCheckerOption option)
	{
		Call(SkillBase.TIMING_WHEN_IN_PLAY, skillProcessor, option);
	}

	/// <summary>
	/// Stops every skill that has started: the card left play or lost its skills.
	/// </summary>
	public VfxBase StopAll()
	{
		var vfx = SequentialVfxPlayer.Create();
		foreach (var skill in _skills.Where(s => s.IsActive).ToList())
		{
			vfx.Register(skill.Stop());
		}
		return vfx;
	}

	/// <summary>
	/// Whether every skill of playing the card that needs the player to pick a target, and may run
	/// now, has a card to pick: a card whose targets are all missing cannot be played.
	/// </summary>
	public bool CheckWhenPlaySelectTargetSkillCondition
	{
		get
		{
			foreach (var skill in _skills.Where(s => s.IsWhenPlaySkill && s.IsUserSelectType))
			{
				var playerInfoPair = new BattlePlayerReadOnlyInfoPair(skill.SkillPrm.selfBattlePlayer, skill.SkillPrm.opponentBattlePlayer);
				var option = new SkillConditionCheckerOption();
				if (skill.CheckCondition(playerInfoPair, null, option, true) && !skill.GetSelectableCards(playerInfoPair, option, true).Any())
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Whether the card turns into a card the player chooses.
	/// </summary>
	public bool HaveChoiceTransformSkill()
	{
		return _skills.Any(s => s.IsChoiceType) && _skills.Any(s => s is Skill_transform);
	}

	/// <summary>
	/// Sets the battle an option value's variables read, for values read outside a skill.
	/// </summary>
	public static void SetupOptionValue(SkillOptionValue optionValue, BattlePlayerReadOnlyInfoPair playerInfoPair, BattlePlayerReadOnlyInfoPair pastPlayerInfoPair, BattleCardBase ownerCard)
	{
		optionValue.SetupFilterVariable(playerInfoPair, pastPlayerInfoPair, ownerCard, false, null, null);
	}
}
