/*
 * Requests to watch an open-room battle and spreads the response over shared singletons as well as
 * its own fields. SetParameter must set Params first, because Parse reads owner_id back from it.
 * When result_reason is INVALID_VALUE, Parse fills owner_info, visitor_info and node_server_url,
 * and may swap the two players for fast watching. Whatever the reason, it sets the admin flags on
 * GameMgr, the DataMgr battle type, Format, redis_index, and the danmaku room id and address.
 * Fields absent from the response are reset on GameMgr and the danmaku manager but left unchanged
 * on the fast-competition manager.
 */
using Wizard.Scripts.Network.Refactoring.Api.TaskApi.GatheringConvention.References.Wathing;
using System;
using System.Collections.Generic;

namespace Wizard
{
    public class OpenRoomBattleWatchTask : RoomBattleWatchTaskBase
    {
        #region classes
        public class OpenRoomBattleWatchTaskParam : BaseParam
        {
            public string room_id;
            public List<int> excluded_field_id_list;
            public int use_stage_select;
            public int owner_id;
        }
        #endregion

        #region members
        public long OwnerSleeveIdForTwoPick { get; private set; }

        public Format Format { get; private set; }
        #endregion

        #region methods
        public OpenRoomBattleWatchTask(bool IsOfflineWatch = false)
        {
            type = ApiType.Type.OpenRoomBattleWatch;
        }

        /// <summary>
        /// The stage-off list and the stage-select flag are read from PlayerPrefsWrapper when this
        /// is called, not when the request is sent.
        /// </summary>
        public void SetParameter(string room_id, int owner_id)
        {
            var param = new OpenRoomBattleWatchTaskParam();
            param.room_id = room_id;
            param.excluded_field_id_list = PlayerPrefsWrapper.CreateServerSendStageOffList();
            param.use_stage_select = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.USE_OFF_STAGE);
            param.owner_id = owner_id;
            Params = param;
        }

        protected override int Parse()
        {
            var result = base.Parse();
            if (result != (int)Result.OK)
                return result;

            // This is read before result_reason is checked, and only when owner_info is present.
            if (ResponseData["data"].Keys.Contains("owner_info"))
                OwnerSleeveIdForTwoPick = ResponseData["data"]["owner_info"]["sleeveId"].ToLong();

            var data = ResponseData["data"];
            // Stored in the inherited result_reason field. Player info is parsed only when it
            // equals INVALID_VALUE.
            result_reason = data["result_reason"].ToInt();

            if (result_reason == (int)ResultReason.INVALID_VALUE)
            {
                // 値なし
                // OKの場合はres_dataをゲットできる
                if (data.Keys.Contains("owner_info"))
                {
                    ParseUserInfo(data["owner_info"], ref owner_info);
                }
                if (data.Keys.Contains("visitor_info"))
                {
                    ParseUserInfo(data["visitor_info"], ref visitor_info);
                }

                var fastCompetitionManager = OCFastCompetitionManager.GetInstance();
                // オフライン高速観戦用に、ターゲットが前と後ろに来た時導く
                if (fastCompetitionManager.IsWatchBattle)
                {
                    // Example: owner_id 100 with owner_info.viewerId 200 triggers the swap, so
                    // owner_info then describes viewer 100. The cast assumes Params was set by
                    // SetParameter.
                    if ((owner_info != null && owner_info.viewerId != (Params as OpenRoomBattleWatchTaskParam).owner_id) || (visitor_info != null && visitor_info.viewerId == (Params as OpenRoomBattleWatchTaskParam).owner_id))
                    {
                        // 前後チェック
                        var pass = owner_info;
                        owner_info = visitor_info;
                        visitor_info = pass;
                    }
                }

                node_server_url = data["node_server_url"].ToString();

            }

            // Both flags are written on every successful parse, so a missing is_admin clears any
            // earlier admin state.
            if(data.Keys.Contains("is_admin"))
            {
                bool is_admin = Convert.ToBoolean(data["is_admin"].ToInt());
                GameMgr.GetIns().IsAdmin = is_admin;
                GameMgr.GetIns().HasAuthAdmin = is_admin;   // フルアウターの権限を持つパターン
            }
            else
            {
                GameMgr.GetIns().IsAdmin = false;
                GameMgr.GetIns().HasAuthAdmin = false;  
            }

            // BattleParameterInstance comes from the base class.
            if (RoomMatch.RoomConnectController.IsTwoPickFormat(this.BattleParameterInstance.BattleType))
            {
                GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomTwoPick;
            }
            else
            {
                GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomBattle;
            }
            // deck_format is read whatever the result_reason.
            Format = Data.ParseApiFormat(ResponseData["data"]["deck_format"].ToInt());

            var ocFastCompetition = OCFastCompetitionManager.GetInstance();
            // Without redis_index the previous value on the singleton is kept.
            if (data.Keys.Contains("redis_index"))
                ocFastCompetition.redis_index = data["redis_index"].ToInt();

            var ocBattleDanmaku = OCBattleDanmakuSocketManager.GetInstance();
            // 弾幕情報があったらをゲットする
            if (data.Keys.Contains("watch_room_info"))
            {
                LitJson.JsonData watchRoomInfo = data["watch_room_info"];
                ocBattleDanmaku.danmakuRoomID = watchRoomInfo["id"].ToInt();
                ocBattleDanmaku.danmakuUrl = watchRoomInfo["address"].ToString();

                // Runs only while the flag is true, so skip can clear it but never set it.
                if (ocFastCompetition.IsChooseToWatchRecovery)
                {
                    ocFastCompetition.IsChooseToWatchRecovery = watchRoomInfo["skip"].ToBoolean();
                }
            }
            else
            {
                // Clears the danmaku target so a later watch does not reuse the previous room's
                // address.
                ocBattleDanmaku.danmakuRoomID = 0;
                ocBattleDanmaku.danmakuUrl = "";
            }
            return result;
        }

        /// <summary>
        /// A null receive leaves info untouched. Otherwise info is replaced by a new UserInfo, and
        /// the caller's field is updated through ref.
        /// </summary>
        private void ParseUserInfo(LitJson.JsonData receive, ref UserInfo info)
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
        #endregion
    }
}
