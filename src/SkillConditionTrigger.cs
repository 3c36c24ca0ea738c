/*
 * Skill condition that first requires the owner card to carry at least one Skill_trigger skill. It
 * then compares the card's trigger state with the flag from construction.
 */
using System.Linq;

using Wizard;

public class SkillConditionTrigger : ISkillConditionChecker
	{
		private BattleCardBase ownerCard;

		public bool judgeFlg { get; private set; }

		public SkillConditionTrigger(BattleCardBase ownerCard, string flg)
		{
			judgeFlg = flg == "true";
			this.ownerCard = ownerCard;
		}

		/// <summary>
		/// 自身がトリガースキルを持ち、トリガー状態がjudgeFlgと一致するかどうか
		/// </summary>
		public bool IsRight(Wizard.BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
		{
			var triggerSkills = ownerCard.Skills.Where(s => s is Skill_trigger);
			// Without a trigger skill the condition fails for both flag values, so even a "false"
			// flag does not pass.
			if (triggerSkills.Count() <= 0) { return false; } //トリガースキルじゃない時はスキルを使用しない
			return ownerCard.SkillApplyInformation.IsTrigger == judgeFlg;
		}

		public bool IsRightPrePlay(Wizard.BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
		{
			return IsRight(playerInfoPair, option);
		}
	}
