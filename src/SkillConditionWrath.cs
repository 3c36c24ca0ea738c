/*
 * Skill condition on wrath. The own side is in wrath once its damage count reaches 7 or wrath is
 * forced. The flag "true" asks for wrath, and any other flag asks for its absence.
 */
using UnityEngine;

	public class SkillConditionWrath : ISkillConditionChecker
	{
		public bool IsSelfDamageCountGreaterThanSeven { get; private set; }

		public SkillConditionWrath(string flag)
		{
			IsSelfDamageCountGreaterThanSeven = flag == "true";
		}

		public bool IsRight(Wizard.BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
		{
			int selfDamageCount = playerInfoPair.ReadOnlySelf.SkillInfoClass.DamagedCounter.GetDamageCount(true);
			bool isForceWrath = playerInfoPair.ReadOnlySelf.SkillInfoClass.SkillApplyInformation.IsForceWrath;
			if (IsSelfDamageCountGreaterThanSeven)
			{
				// Forced wrath passes at any count, so a count of 0 with IsForceWrath set still
				// satisfies the true flag.
				return isForceWrath || IsWrath(selfDamageCount);
			}
			else
			{
				// This branch is the exact negation of the other, so the two flag values never
				// both pass for the same state.
				return !isForceWrath && !IsWrath(selfDamageCount);
			}
		}

		public bool IsRightPrePlay(Wizard.BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
		{
			return IsRight(playerInfoPair, option);
		}

		public static bool IsWrath(int selfDamageCount)
		{
			// The threshold includes seven, so a count of exactly 7 already qualifies despite the
			// property's name.
			return selfDamageCount >= 7;
		}
	}
