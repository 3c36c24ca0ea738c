/*
 * Decides whether a played card triggers extra token summons and, if so, returns the token IDs.
 * The base class parses the token arguments at the end of the script. The expressions before the
 * minimum argument count become Filters, falling back to a single SELF filter.
 * GetTokenIdsWithPlayedCardFiltering checks the played card against these filters and only then
 * asks the base class for the IDs.
 */
namespace Wizard
{
    using System.Collections.Generic;

    using Schema;

    /// <summary>
    /// 《場に出たときにトークンを追加召喚》の解析を担う
    /// </summary>
    public class AIPlayToken : AICommonTokenArgument
    {
        /// <summary>
        /// Play時トークンを召喚する条件を満たすか判断するためのフィルター群
        /// </summary>
        public List<AIScriptTokenBase> Filters;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="text">《場に出たときにトークンを追加召喚》スクリプト</param>
        public AIPlayToken(string text)
            : base(text)
        {
        }

        /// <summary>
        /// コンストラクタで呼ばれる解析部分
        /// </summary>
        /// <param name="text">Filter + トークンID + SummonNum</param>
        protected override void InitExpressions(string text)
        {
            base.InitExpressions(text);

            // TokenIdListの部分までの式をもとにFilterを作成
            Filters = GetFilters(_exprList.GetRange(0, _exprList.Count - ArgumentCountLimitMin));

            // filterテキストがない場合にはSELF表現を追加する
            if (Filters == null || Filters.Count <= 0)
            {
                Filters = new List<AIScriptTokenBase>()
                {
                    new AIScriptArgumentToken(AIScriptTokenArgType.SELF, false),
                };
            }
        }

        /// <summary>
        /// 場のカードの状態を入力とし、フィルタリングしたトークンIDを返す。
        /// 条件的に追加召喚できない場合にはnullを返す。
        /// </summary>
        public List<int> GetTokenIdsWithPlayedCardFiltering(AIVirtualCard tagOwner, AIVirtualCard playedCard, List<int> playPtn, AISituationInfo situation)
        {
            // A null owner or played card, or a failed filter match, returns null rather than an
            // empty list.
            if (tagOwner == null || playedCard == null)
            {
                return null;
            }
            else if (!AIFilteringUtility.CheckMatchTargetFiltering(playedCard, null, this.Filters, playPtn, tagOwner, situation))
            {
                return null;
            }

            return this.GetTokenIds(tagOwner, playPtn);
        }
    }
}
