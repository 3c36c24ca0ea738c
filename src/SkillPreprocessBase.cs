using System.Linq;
using Wizard;
using Wizard.Battle.View.Vfx;

/// <summary>
/// What a skill needs or does before it runs, from its preprocess text ("once_per_turn",
/// "use_pp=2", "necromance=4", "turn_end_stop=me"...): a preprocess may keep the skill from
/// running (CanExecute), pay for it (Execute), or say when a lasting skill stops (StopTiming).
/// </summary>
public abstract class SkillPreprocessBase
{
	protected readonly SkillBase _skill;

	/// <summary>
	/// The timing (SkillBase.TIMING_*) at which the skill stops, null for none.
	/// </summary>
	public string StopTiming { get; protected set; }

	protected SkillPreprocessBase(SkillBase skill)
	{
		_skill = skill;
	}

	public virtual bool CanExecute(BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option)
	{
		return true;
	}

	public virtual VfxBase Execute(SkillProcessor skillProcessor, SkillConditionCheckerOption option)
	{
		return NullVfx.GetInstance();
	}

	/// <summary>
	/// The preprocess one term names, or null for an empty or unknown term.
	/// </summary>
	public static SkillPreprocessBase Create(string text, SkillBase skill)
	{
		if (string.IsNullOrEmpty(text) || text.Trim() == string.Empty)
		{
			return null;
		}
		var info = SkillFilterCreator.ParseContentInfo(text);
		int value;
		int.TryParse(info.Value, out value);
		switch (info.Name)
		{
		case "once_per_turn":
			return new SkillPreprocessOncePerTurn(skill);
		case "use_pp":
			return new SkillPreprocessUsePp(skill, value);
		case "necromance":
			return new SkillPreprocessNecromance(skill, value);
		case "burial_rite":
			return new SkillPreprocessBurialRite(skill);
		case "turn_start_stop":
			return new SkillPreprocessTurnStartStop(skill, info.Value);
		case "turn_end_stop":
			return new SkillPreprocessTurnEndStop(skill, info.Value);
		case "in_play_period":
			return new SkillPreprocessInPlayPeriodOfTime(skill);
		case "destroy_tribe":
			return new SkillPreprocessDestroyTribe(skill, info.Value);
		case "open_card":
			return new SkillPreprocessOpenCard(skill);
		default:
			UnityEngine.Debug.LogWarning("unknown skill preprocess: " + text);
			return null;
		}
	}
}
