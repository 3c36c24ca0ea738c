/*
 * Requests the detail of one replay, identified by the viewer and battle IDs set through
 * SetParameter. On a base result of 1, Parse replaces Data.ReplayBattleInfo with a
 * ReplayDetailInfo built from the data node.
 */
using LitJson;

namespace Wizard
{
    /// <summary>
    /// リプレイ詳細
    /// </summary>
    public class ReplayDetailTask : BaseTask
    {
        public ReplayDetailTask() : base()
        {
            type = ApiType.Type.ReplayDetail;
        }

        public void SetParameter(int viewerId, long battleId)
        {
            var param = new ReplayDetailTaskParam();

            param.viewer_id = viewerId;     // 視聴者のユーザーID
            param.battle_id = battleId;     // バトルID

            Params = param;
        }

        /// <summary>
        /// 解析を行います.
        /// </summary>
        protected override int Parse()
        {
            int result = base.Parse();

            // On any other result, Data.ReplayBattleInfo keeps whatever an earlier replay request
            // stored.
            if (result != 1)
            {
                return result;
            }

            Data.ReplayBattleInfo = new ReplayDetailInfo(this.ResponseData["data"]);

            return result;
        }

        public class ReplayDetailTaskParam : BaseParam
        {
            public int viewer_id;     // 視聴者のユーザーID
            public long battle_id;      // バトルID
        }
    }
}
