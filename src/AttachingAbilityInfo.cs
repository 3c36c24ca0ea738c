/*
 * Holds a skill and its list of target cards. Both are set only by the constructor, because the
 * setters are private.
 */
using Wizard.Battle;
using System.Collections.Generic;

public class AttachingAbilityInfo
	{
		public SkillBase Skill { get; private set; }
		public List<IReadOnlyBattleCardInfo> TargetCards { get; private set; }

		public AttachingAbilityInfo(SkillBase skill, List<IReadOnlyBattleCardInfo> targetCards)
		{
			Skill = skill;
			TargetCards = targetCards;
		}
	}
