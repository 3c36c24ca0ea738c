using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View.Vfx;

/// <summary>
/// Runs the skills a moment of the battle calls, one after another in the order they were
/// queued; skills queued while others run (a skill's effect calling more skills) run after them.
/// Also keeps the lasting skills that stop at the start or end of a turn.
/// </summary>
public class SkillProcessor
{
	private class Entry
	{
		public SkillBase Skill;
		public SkillConditionCheckerOption Option;
	}

	private readonly Queue<Entry> _queue = new Queue<Entry>();

	private static readonly List<SkillBase> _timedStopSkills = new List<SkillBase>();

	public bool IsEmpty
	{
		get { return _queue.Count == 0; }
	}

	public int Count
	{
		get { return _queue.Count; }
	}

	public void Register(SkillBase skill, SkillConditionCheckerOption option)
	{
		_queue.Enqueue(new Entry { Skill = skill, Option = option ?? new SkillConditionCheckerOption() });
	}

	/// <summary>
	/// Runs the queued skills until none is left; the effects play in the same order.
	/// </summary>
	public VfxBase Execute()
	{
		var vfx = SequentialVfxPlayer.Create();
		while (_queue.Count > 0)
		{
			var entry = _queue.Dequeue();
			vfx.Register(entry.Skill.Execute(this, entry.Option));
		}
		return vfx;
	}

	/// <summary>
	/// Calls the skills of a timing on the cards, and runs them.
	/// </summary>
	public static VfxBase Call(IEnumerable<BattleCardBase> cards, string timing, SkillConditionCheckerOption option)
	{
		var skillProcessor = new SkillProcessor();
		foreach (var card in cards.ToList())
		{
			card.Skills.Call(timing, skillProcessor, option);
		}
		return skillProcessor.Execute();
	}

	#region lasting skills

	public static void RegisterTimedStop(SkillBase skill)
	{
		if (!_timedStopSkills.Contains(skill))
		{
			_timedStopSkills.Add(skill);
		}
	}

	public static void UnregisterTimedStop(SkillBase skill)
	{
		_timedStopSkills.Remove(skill);
	}

	/// <summary>
	/// Forgets the lasting skills of the last battle.
	/// </summary>
	public static void ClearTimedStops()
	{
		_timedStopSkills.Clear();
	}

	/// <summary>
	/// Stops the lasting skills that stop when the turn of a side starts or ends: "self" timings
	/// for the skills of that side, "op" timings for the skills of the other.
	/// </summary>
	public static VfxBase StopTimedSkills(bool isPlayerTurn, bool isTurnEnd)
	{
		var vfx = SequentialVfxPlayer.Create();
		foreach (var skill in _timedStopSkills.ToList())
		{
			bool isOwnerTurn = skill.SkillPrm.ownerCard.IsPlayer == isPlayerTurn;
			string timing = isOwnerTurn
				? (isTurnEnd ? SkillBase.TIMING_SELF_TURN_END : SkillBase.TIMING_SELF_TURN_START)
				: (isTurnEnd ? SkillBase.TIMING_OP_TURN_END : SkillBase.TIMING_OP_TURN_START);
			if (skill.PreprocessList.Any(p => p.StopTiming == timing))
			{
				vfx.Register(skill.Stop());
			}
		}
		return vfx;
	}

	#endregion
}
