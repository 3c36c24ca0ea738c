/*
 * Requests the player profile and, after a successful base parse, exposes the ranked-match total
 * win count as TotalWinCount.
 */
namespace Wizard
{
    using LitJson;

    public class ProfileTask : BaseTask
    {
        /// <summary>総獲得勝利数</summary>
        public int TotalWinCount { get; private set; }

        public ProfileTask()
        {
            this.type = ApiType.Type.Profile;
        }

        protected override int Parse()
        {
            int functionResult = base.Parse();
            if(functionResult != Const.FUNCTION_RESULT_TRUE)
            {
                return functionResult;
            }

            JsonData taskData = ResponseData["data"];

            // Stays at 0 on a new task when the base parse fails, because Parse returns before
            // this line.
            TotalWinCount = taskData["user_rank_match_total_win"].ToInt();

            return functionResult;
        }
    }
}
