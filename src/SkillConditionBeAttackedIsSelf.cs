/*
 * Skill condition that holds only when the owner card is the attack target named in the check
 * option.
 */
using Wizard;

	public class SkillConditionBeAttackedIsSelf : ISkillConditionChecker {

		private BattleCardBase m_ownerCard;

		public SkillConditionBeAttackedIsSelf(BattleCardBase ownerCard)
		{
			m_ownerCard = ownerCard;
		}

		public bool IsRight(Wizard.BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
		{
			// 攻撃対象かどうかを判定
			return m_ownerCard == option.AttackTargetCard;
		}

		/// <summary>
		/// The pre-play check is identical to IsRight, with the pre-execution flag at its default.
		/// </summary>
		public bool IsRightPrePlay(Wizard.BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
		{
			return IsRight(playerInfoPair, option);
		}
	}
