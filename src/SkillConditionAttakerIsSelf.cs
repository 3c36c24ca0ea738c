/*
 * Skill condition that holds only when the attacker named in the check option is the card that
 * owns this condition.
 */
using Wizard;

public class SkillConditionAttakerIsSelf : ISkillConditionChecker {

		private BattleCardBase m_ownerCard;

		public SkillConditionAttakerIsSelf(BattleCardBase ownerCard)
		{
			m_ownerCard = ownerCard;
		}

		//自身が攻撃者かどうか
		public bool IsRight(Wizard.BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
		{
			// 攻撃者かどうかを判定
			return m_ownerCard == option.AttackerCard;
		}

		/// <summary>
		/// The pre-play check runs the same test as IsRight, and the pre-execution flag is left at
		/// its default.
		/// </summary>
		public bool IsRightPrePlay(Wizard.BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
		{
			return IsRight(playerInfoPair, option);
		}
	}
