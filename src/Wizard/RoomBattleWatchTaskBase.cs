/*
 * Shared response handling for room watch requests. On success it reads the result reason; when
 * that is 0, it also reads the owner and visitor profiles and the node server url. It then sets
 * the global admin flags, and sets the data manager's battle type from the battle parameters in
 * the response.
 */
using LitJson;
using System.Collections.Generic;

namespace Wizard
{
    public class RoomBattleWatchTaskBase : BaseTask
    {
        /// <summary>
        /// Only when this is 0 are owner_info, visitor_info and node_server_url read; otherwise
        /// they keep their previous values.
        /// </summary>
        public int result_reason;
        public string node_server_url;

        public UserInfo owner_info;
        public UserInfo visitor_info;

        public BattleParameter BattleParameterInstance { get; private set; }

        protected override int Parse()
        {
            int ret = base.Parse();
            if (ret != (int)NetworkDefine.ResultCode.SUCCESS)
            {
                return ret;
            }

            var data = ResponseData["data"];
            this.result_reason = data["result_reason"].ToInt();
            if (this.result_reason == 0)
            {
                if (data.Keys.Contains("owner_info"))
                {
                    ParseUserInfo(data["owner_info"], ref this.owner_info);
                }

                if (data.Keys.Contains("visitor_info"))
                {
                    ParseUserInfo(data["visitor_info"], ref this.visitor_info);
                }

                this.node_server_url = data["node_server_url"].ToString();
            }

            // Both admin flags follow is_admin read as an integer, nonzero being true, and are
            // reset to false when the key is absent, so an earlier watch cannot leave them set.
            if (data.Keys.Contains("is_admin"))
            {
                bool isAdmin = System.Convert.ToBoolean(data["is_admin"].ToInt());
                GameMgr.GetIns().IsAdmin = isAdmin;
                GameMgr.GetIns().HasAuthAdmin = isAdmin;
            }
            else
            {
                GameMgr.GetIns().IsAdmin = false;
                GameMgr.GetIns().HasAuthAdmin = false;
            }

            // バトル情報の読み込み
            BattleParameterInstance = BattleParameter.JsonToBattleParameter(ResponseData["data"]);
            // The battle parameters are read from the data section whatever result_reason is. The
            // two-pick format is copied only for two-pick rooms; every other server battle type is
            // treated as a plain room battle.
            if (BattleParameterInstance.BattleType == NetworkDefine.ServerBattleType.RoomTwoPick)
            {
                GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomTwoPick;
                GameMgr.GetIns().GetDataMgr().TwoPickFormat = BattleParameterInstance.TwoPickFormat;
            }
            else
            {
                GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomBattle;
            }

            return ret;
        }

        /// <summary>
        /// Leaves info untouched on null; otherwise replaces it with a new object, which is why it
        /// is passed by ref. Each key is read without a presence check.
        /// </summary>
        private void ParseUserInfo(JsonData receive, ref UserInfo info)
        {
            if (receive == null)
            {
                return;
            }

            info = new UserInfo();

            info.viewerId = receive["viewer_id"].ToInt();
            info.battlePoint = receive["battlePoint"].ToInt();
            info.degreeId = receive["degreeId"].ToInt();
            info.ntHonourid = receive["honourId"].ToInt();
            info.emblemId = receive["emblemId"].ToLong();
            info.countryCode = receive["country_code"].ToString();
            info.rank = receive["rank"].ToInt();
            info.userName = receive["userName"].ToString();
            info.IsOfficialUser = receive["isOfficial"].ToInt() == 1;
        }

        public class UserInfo
        {
            public int battlePoint;
            public int degreeId;
            public long emblemId;
            public string countryCode;
            public int rank;
            public string userName;
            public int viewerId;
            public int ntHonourid;
            public bool IsOfficialUser { get; set; }


            public UserInfo()
            {
            }

            /// <summary>
            /// Builds the same profile from a plain dictionary, where the viewer id key is viewerId
            /// rather than viewer_id; values go through Convert, so numbers and numeric strings
            /// both work.
            /// </summary>
            public UserInfo(Dictionary<string, object> data)
            {
                this.viewerId = System.Convert.ToInt32(data["viewerId"]);
                this.countryCode = data["country_code"].ToString();
                this.userName = data["userName"].ToString();
                this.rank = System.Convert.ToInt32(data["rank"]);
                this.battlePoint = System.Convert.ToInt32(data["battlePoint"]);
                this.emblemId = System.Convert.ToInt64(data["emblemId"]);
                this.degreeId = System.Convert.ToInt32(data["degreeId"]);
                this.ntHonourid = System.Convert.ToInt32(data["honourId"]);
                this.IsOfficialUser = System.Convert.ToInt32(data["isOfficial"]) == 1;
            }

        }
    }
}
