/*
 * Skill condition on the own side's life. With the flag "true" it passes when life is 10 or less
 * or berserk is forced; otherwise it passes only when neither holds.
 */
using UnityEngine;

public class SkillConditionHalfLife : ISkillConditionChecker {

		public bool IsConditionLesserHalfLife { get; private set; }

		public SkillConditionHalfLife(string flg)
		{
			IsConditionLesserHalfLife = flg == "true";
		}

		public bool IsRight(Wizard.BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
		{
			var self = playerInfoPair.ReadOnlySelf.SkillInfoClass;
			if (IsConditionLesserHalfLife)
			{
				// Forced berserk counts as half life at any life, so life 15 with IsForceBerserk
				// still passes.
				return self.SkillApplyInformation.IsForceBerserk || IsHalfLife(self.Life);
			}
			else
			{
				// This branch is the exact negation of the other, so the two flag values never
				// both pass for the same state.
				return !self.SkillApplyInformation.IsForceBerserk && !IsHalfLife(self.Life);
			}
		}

		public bool IsRightPrePlay(Wizard.BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
		{
			return IsRight(playerInfoPair, option);
		}

		public static bool IsHalfLife(int life)
		{
			return life <= 10;
		}
	}
