/*
 * Skill condition on deck parity. Resonance means the own deck holds an even number of cards, and
 * the condition passes when that matches the flag.
 */
using System.Linq;
using Wizard;

public class SkillConditionResonance : ISkillConditionChecker {

		public bool judgeFlg { get; private set; }

		public SkillConditionResonance(string flg)
		{
			judgeFlg = flg == "true";
		}

		/// <summary>
		/// 味方山札枚数が偶数かどうかをjudgeFlgと比較する
		/// </summary>
		public bool IsRight(Wizard.BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
		{
			// An empty deck gives zero, which is even and so counts as resonance; 29 cards does
			// not.
			return IsResonance(playerInfoPair.ReadOnlySelf.SkillInfoDeckCards.Count()) == judgeFlg;
		}

		public bool IsRightPrePlay(Wizard.BattlePlayerReadOnlyInfoPair playerInfoPair, SkillConditionCheckerOption option, bool PreexecutionCheck = false)
		{
			return IsRight(playerInfoPair, option);
		}

		public static bool IsResonance(int count)
		{
			return (count % 2) == 0;
		}
	}
