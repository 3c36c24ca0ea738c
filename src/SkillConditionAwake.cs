/*
 * Skill condition on awakening. The player counts as awake once their total PP is at least 7, and
 * the condition passes when that state matches the flag given at construction.
 */
using UnityEngine;

	public class SkillConditionAwake : ISkillConditionChecker
	{
		public bool judgeFlg { get; private set; }

		public SkillConditionAwake(string flg)
		{
			// Only the exact string "true" sets the flag; any other text, including "True", makes
			// it false.
			judgeFlg = (flg == "true");
		}

		/// <summary>
		/// PP総量で覚醒状態を判定し、judgeFlgと比較する
		/// PP総量が7以上なら覚醒状態
		/// </summary>
		public bool IsRight(Wizard.BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
		{
			int pp = playerInfoPair.ReadOnlySelf.PpTotal;
			if (judgeFlg)
			{
				return IsAwake(pp);
			}
			else
			{
				return !IsAwake(pp);
			}
		}

		public bool IsRightPrePlay(Wizard.BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
		{
			return IsRight(playerInfoPair, option);
		}

		/// <summary>
		/// At 6 PP the player is not awake; at 7 they are.
		/// </summary>
		public static bool IsAwake(int pp)
		{
			return pp >= 7;
		}
	}
