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

	#region moments of the battle

	/// <summary>
	/// The cards whose skills hear what happens in the battle: both classes and the cards in play,
	/// the side of the given card first.
	/// </summary>
	private static List<BattleCardBase> FieldCards(BattlePlayerBase side)
	{
		var cards = side.ClassAndInPlayCardList;
		cards.AddRange(side.Opponent.ClassAndInPlayCardList);
		return cards.Where(c => c.Skills != null).ToList();
	}

	/// <summary>
	/// A card was played from the hand: its skills of playing run (with the cards the player
	/// picked for them), then the skills of the others that hear a card played.
	/// </summary>
	public static VfxBase CallPlay(BattleCardBase card, IEnumerable<BattleCardBase> selectedCards)
	{
		var skillProcessor = new SkillProcessor();
		var option = new SkillConditionCheckerOption { PlayedCard = card };
		if (selectedCards != null)
		{
			foreach (var selected in selectedCards)
			{
				option.SelectedCards.Add(new SkillConditionCheckerOption.SkillAndSelectTarget(selected, null));
			}
		}
		card.Skills.Call(SkillBase.TIMING_WHEN_PLAY, skillProcessor, option);
		foreach (var other in FieldCards(card.SelfBattlePlayer).Where(c => c != card))
		{
			other.Skills.Call(SkillBase.TIMING_WHEN_PLAY_OTHER, skillProcessor, option);
		}
		return skillProcessor.Execute();
	}

	/// <summary>
	/// A card came into play (played or summoned): its lasting skills start, then the skills of
	/// the others that hear a card summoned run.
	/// </summary>
	public static VfxBase CallEnterPlay(BattleCardBase card)
	{
		var skillProcessor = new SkillProcessor();
		var option = new SkillConditionCheckerOption { SummonedCard = card };
		card.Skills.CallInPlay(skillProcessor, option);
		foreach (var other in FieldCards(card.SelfBattlePlayer).Where(c => c != card))
		{
			other.Skills.Call(SkillBase.TIMING_WHEN_SUMMON_OTHER, skillProcessor, option);
		}
		return skillProcessor.Execute();
	}

	/// <summary>
	/// A card left play: its lasting skills stop; when it was destroyed its skills of being
	/// destroyed run, then the skills of the others that hear a card destroyed.
	/// </summary>
	public static VfxBase CallLeave(BattleCardBase card, bool isDestroy)
	{
		var vfx = SequentialVfxPlayer.Create();
		if (card.Skills == null)
		{
			return vfx;
		}
		vfx.Register(card.Skills.StopAll());
		if (isDestroy)
		{
			var skillProcessor = new SkillProcessor();
			var option = new SkillConditionCheckerOption { DestroyedCard = card };
			card.Skills.Call(SkillBase.TIMING_WHEN_DESTROY, skillProcessor, option);
			foreach (var other in FieldCards(card.SelfBattlePlayer).Where(c => c != card))
			{
				other.Skills.Call(SkillBase.TIMING_WHEN_DESTROY_OTHER, skillProcessor, option);
			}
			vfx.Register(skillProcessor.Execute());
		}
		return vfx;
	}

	/// <summary>
	/// A side's turn starts: the lasting skills that end then stop, then the skills of that side's
	/// turn start and of the other side's hearing it run.
	/// </summary>
	public static VfxBase CallTurnStart(BattlePlayerBase player)
	{
		var vfx = SequentialVfxPlayer.Create();
		vfx.Register(StopTimedSkills(player.IsPlayer, false));
		var skillProcessor = new SkillProcessor();
		var option = new SkillConditionCheckerOption();
		foreach (var card in player.ClassAndInPlayCardList.Where(c => c.Skills != null))
		{
			card.Skills.Call(SkillBase.TIMING_SELF_TURN_START, skillProcessor, option);
		}
		foreach (var card in player.Opponent.ClassAndInPlayCardList.Where(c => c.Skills != null))
		{
			card.Skills.Call(SkillBase.TIMING_OP_TURN_START, skillProcessor, option);
		}
		vfx.Register(skillProcessor.Execute());
		return vfx;
	}

	/// <summary>
	/// A side's turn ends: the skills of that side's turn end and of the other side's hearing it
	/// run, then the lasting skills that end then stop.
	/// </summary>
	public static VfxBase CallTurnEnd(BattlePlayerBase player)
	{
		var vfx = SequentialVfxPlayer.Create();
		var skillProcessor = new SkillProcessor();
		var option = new SkillConditionCheckerOption();
		foreach (var card in player.ClassAndInPlayCardList.Where(c => c.Skills != null))
		{
			card.Skills.Call(SkillBase.TIMING_SELF_TURN_END, skillProcessor, option);
		}
		foreach (var card in player.Opponent.ClassAndInPlayCardList.Where(c => c.Skills != null))
		{
			card.Skills.Call(SkillBase.TIMING_OP_TURN_END, skillProcessor, option);
		}
		vfx.Register(skillProcessor.Execute());
		vfx.Register(StopTimedSkills(player.IsPlayer, true));
		return vfx;
	}

	/// <summary>
	/// A unit evolved: the lasting skills of its first side stop and those of its evolved side
	/// start, then its skills of evolving run (with the cards the player picked for them).
	/// </summary>
	public static VfxBase CallEvolve(BattleCardBase card, IEnumerable<BattleCardBase> selectedCards)
	{
		var vfx = SequentialVfxPlayer.Create();
		if (card.NormalSkills != null && card.NormalSkills != card.Skills)
		{
			vfx.Register(card.NormalSkills.StopAll());
		}
		var skillProcessor = new SkillProcessor();
		var option = new SkillConditionCheckerOption { EvolutionCards = new List<BattleCardBase> { card } };
		if (selectedCards != null)
		{
			foreach (var selected in selectedCards)
			{
				option.SelectedCards.Add(new SkillConditionCheckerOption.SkillAndSelectTarget(selected, null));
			}
		}
		card.Skills.CallInPlay(skillProcessor, option);
		card.Skills.Call(SkillBase.TIMING_WHEN_EVOLVE, skillProcessor, option);
		vfx.Register(skillProcessor.Execute());
		return vfx;
	}

	/// <summary>
	/// A card attacks another: before the blows, the attacker's skills of attacking and the skills
	/// of both that hear a fight run; after them (isAfter), the attacker's skills of having
	/// attacked.
	/// </summary>
	public static VfxBase CallAttack(BattleCardBase attacker, BattleCardBase target, bool isAfter)
	{
		var skillProcessor = new SkillProcessor();
		var option = new SkillConditionCheckerOption { AttackerCard = attacker, AttackTargetCard = target };
		if (isAfter)
		{
			attacker.Skills.Call(SkillBase.TIMING_AFTER_ATTACK, skillProcessor, option);
			return skillProcessor.Execute();
		}
		attacker.Skills.Call(SkillBase.TIMING_BEFORE_ATTACK, skillProcessor, option);
		foreach (var card in attacker.SelfBattlePlayer.ClassAndInPlayCardList.Where(c => c.Skills != null))
		{
			card.Skills.Call(SkillBase.TIMING_BEFORE_ATTACK_SELF_AND_OTHER, skillProcessor, option);
		}
		attacker.Skills.Call(SkillBase.TIMING_WHEN_FIGHT, skillProcessor, option);
		target.Skills.Call(SkillBase.TIMING_WHEN_FIGHT, skillProcessor, option);
		return skillProcessor.Execute();
	}

	#endregion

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
