/*
 * Fetches one shared replay by the battle's viewer ID and battle ID. Parse builds
 * Data.ReplayBattleInfo from the data node and then overrides two of its flags from fields of the
 * same response.
 */
using LitJson;

namespace Wizard
{
    /// <summary>
    /// リプレイの指定されたもの１件取得
    /// </summary>
    public class ReplayGetShareTask : BaseTask
    {
        public ReplayGetShareTask() : base()
        {
            type = ApiType.Type.ReplayGetShare;
        }

        public void SetParameter(int viewer_id, long battle_id)
        {
            var param = new ReplayGetShareTaskParam();

            param.battle_viewer_id = viewer_id;         // リプレイ対象のプレイヤ(視聴者)
            param.battle_id = battle_id;            // バトルID

            Params = param;
        }

        protected override int Parse()
        {
            int result = base.Parse();
            if (result != 1)
            {
                return result;
            }

            JsonData data = this.ResponseData["data"];

            Data.ReplayBattleInfo = new ReplayDetailInfo(data);
            // is_win is true only for the integer 1; any other value gives false.
            Data.ReplayBattleInfo.is_win = data["is_win"].ToInt() == 1;
            // battleType goes to UIUtil.IsTwoPickForReplayNt, which decides whether the replay
            // counts as a two pick battle.
            Data.ReplayBattleInfo.is_two_pick = UIUtil.IsTwoPickForReplayNt(data["battleType"].ToInt());

            return result;
        }

        public class ReplayGetShareTaskParam : BaseParam
        {
            public int battle_viewer_id;     // リプレイ対象のプレイヤ(視聴者)
            public long battle_id;      // バトルID
        }


    }
}
