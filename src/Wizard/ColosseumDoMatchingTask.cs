/*
 * Colosseum matching request. Its endpoint and its need_init value depend on whether rank matching
 * is on, and a matching state of 3008 in the reply turns rank matching on for later colosseum
 * tasks.
 */
namespace Wizard
{
    public class ColosseumDoMatchingTask : DoMatchingBase
    {
        /// <summary>
        /// コンストラクタ（POST送信用）
        /// </summary>
        public ColosseumDoMatchingTask()
        {
            if (!Wizard.Data.ArenaData.ColosseumData.IsRankMatching)
            {
                type = ApiType.Type.ColosseumDoMatching;
            }
            else
            {
                type = ApiType.Type.ColosseumDoMatchingRankMatch;
            }
        }

        /// <summary>
        /// 必要なパラメータを設定する
        /// </summary>
        public override void SetParameter(int deck_no, int need_init, int log)
        {
            if (Wizard.Data.ArenaData.ColosseumData.IsRankMatching)
            {
                //ランクマ時は変換を行わない
                need_init = 0;
            }

            base.SetParameter(deck_no, need_init, log);
        }

        protected override int Parse()
        {
            int eResult = base.Parse();

            if (eResult != SUCCESS)
                return eResult;

            SettingDoMatchingData();

            // Setting this flag makes later ColosseumDoMatchingTask and ColosseumBattleFinishTask
            // instances pick their RankMatch endpoints.
            if (Wizard.Data.DoMatchingDetail.data.matchingState == 3008)
            {
                Wizard.Data.ArenaData.ColosseumData.IsRankMatching = true;
            }

            return (eResult);
        }
    }
}
