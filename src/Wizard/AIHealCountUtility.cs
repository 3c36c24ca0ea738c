/*
 * Turns script arguments into a heal count. The front of argList holds either a lone TURN or GAME
 * type, or a count type followed by a turn type. Those tokens are stripped and the remaining
 * filter tokens are reversed. The result then comes from AIHealSimulationUtility, using the
 * all-heals query when no count type is given and the count-type query otherwise.
 */
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>
    /// ヒールカウント取得用ユーティリティ
    /// </summary>
    public static class AIHealCountUtility
    {
        /// <summary>
        /// ヒールカウント
        /// 参照タイプ チェインするなら HealToken、単体なら Heal
        /// ターンタイプ Turn 現在ターンのみ、Game 全ターン
        /// カウントタイプ All 全て、CardCost カードコストの合計、Type カード種別の合計、SpellDamage 呪文攻撃に置き換えた時のダメージ総量(発動したならアタック分も加算)
        /// </summary>
		/// <param name="owner">ヒールカウントの持ち主</param>
		/// <param name="field">場</param>
		/// <param name="situation">状況情報</param>
		/// <param name="playPtn">プレイの流れ</param>
		/// <param name="argList">引数</param>
		/// <returns>ヒールカウント</returns>
		public static int GetHealCount(AIVirtualCard owner, AIVirtualField field, AISituationInfo situation, List<int> playPtn, List<AIScriptTokenBase> argList)
        {
            // Fewer than two arguments gives 0, even when the single argument is a lone TURN or
            // GAME.
            if (argList.Count < 2) return 0;

            // ターンタイプ
            AIScriptTokenArgType turnType, countType;

            // 参照タイプ
            AIScriptTokenArgType referenceToken = (argList[0] as AIScriptArgumentToken).ArgumentType;

            // Turn/Gameタイプだった時
            if (referenceToken == AIScriptTokenArgType.TURN || referenceToken == AIScriptTokenArgType.GAME)
            {
                turnType = referenceToken;
                countType = AIScriptTokenArgType.NONE;

                // Only one token is consumed here. For example, [GAME, f1, f2] leaves [f1, f2] as
                // filters.
                argList.RemoveAt(0);
            }
            else
            {
                countType = referenceToken;

                // The second argument is read as the turn type.
                turnType = (argList[1] as AIScriptArgumentToken).ArgumentType;

                // Two tokens are consumed. For example, [CardCost, TURN, f1] leaves [f1]. These
                // removals change the caller's list.
                argList.RemoveRange(0, 2);
            }

            // The list is reversed in place, so [f1, f2] is passed on as [f2, f1].
            argList.Reverse();

            int healCount;

            // カウントタイプとターンタイプで分岐
            switch (countType)
            {
                case AIScriptTokenArgType.NONE://カウントタイプ引数なし
                    healCount = AIHealSimulationUtility.GetSelfTurnHealCountAll(owner, field, argList, playPtn, situation, turnType);
                    break;
                default:
                    // カウントタイプで検索する
                    healCount = AIHealSimulationUtility.GetSelfTurnHealCountAtCountType(owner, field, argList, playPtn, situation, turnType, countType);
                    break;
            }
            return healCount;
        }
    }
}
