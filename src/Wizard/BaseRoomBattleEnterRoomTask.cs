/*
 * Base class for room-entry tasks. It parses the shared response part: result_reason, and when
 * that is 0, the opponent's profile, friend and guild flags, battle parameters and node server
 * URL. It then stores battle_id whenever it is present. Subclasses call this Parse first and then
 * read their own room fields. A non-zero result_reason still returns SUCCESS, with the opponent
 * fields left unset.
 */
using LitJson;

namespace Wizard
{
    public class BaseRoomBattleEnterRoomTask : BaseTask
    {
        public string BattleID {get;private set;}
        public int result_reason;

        public int HighFormatRank { get; private set; }
        
        /// <summary>
        /// ベースタスク共通で取得、表示するパラメータ群
        /// </summary>
        public int battlePoint;
        public int degreeId;
        public long emblemId;
        public string countryCode;
        public int rank;
        public string userName;
        public int viewerId;
        public BattleParameter BattleParameterInstance { get; private set; }
        public bool isFriend;
        public bool IsOfficialUser { get; set; }
        public bool IsEnableInviteGuild { get; private set; }
        public bool IsSameGuildMember { get; private set; }
        public bool IsJoinGuildOpponent { get; private set; }
        public bool IsJoinGuildOwn { get; private set; }
        public string node_server_url;
        public int ntHonourId;
        public bool CanUseNonPossessionCard { get; set; } = false;
        /// <summary>
        /// A guild id above 0 means that side belongs to a guild. Example: ids 5 and 5 give same
        /// guild, both joined. Ids 0 and 0 give not same, neither joined, because a shared 0 does
        /// not count.
        /// </summary>
        public static void GetGuildResponse(JsonData response, out bool isSameGuild, out bool isOpponentJoinGuild, out bool isOwnJoinGuild)
        {
            var guildId     = response["data"]["guild_id"].ToInt();
            var opponentId = response["data"]["oppo_guild_id"].ToInt();
            isSameGuild          = (0 < guildId && guildId == opponentId);

            isOpponentJoinGuild = 0 < opponentId;
            isOwnJoinGuild = 0 < guildId;
        }
        
        protected override int Parse()
        {
            int parseResult = base.Parse();
            if (parseResult != SUCCESS) return parseResult;

            var data = ResponseData["data"];
            // result_reason is required. Only 0 brings the opponent block below, and the
            // subclasses for gathering rooms overwrite it beforehand to skip that block.
            result_reason = data["result_reason"].ToInt();

            if (result_reason == 0)
            {
                // 追加データの取得
                isFriend = (data["is_friend"].ToInt() == 1);

                bool sameGuild, opponentJoinGuild, ownJoinGuild;
                GetGuildResponse(ResponseData, out sameGuild, out opponentJoinGuild, out ownJoinGuild);
                IsSameGuildMember   = sameGuild;
                IsJoinGuildOpponent = opponentJoinGuild;
                IsJoinGuildOwn      = ownJoinGuild;

                LitJson.JsonData oppo_info = data["oppo_info"];
                viewerId = oppo_info["oppoId"].ToInt();
                battlePoint = oppo_info["battlePoint"].ToInt();
                degreeId = oppo_info["degreeId"].ToInt();
                emblemId = oppo_info["emblemId"].ToLong();
                ntHonourId = oppo_info["honourId"].ToInt();
                countryCode = oppo_info["country_code"].ToString();
                
                rank = oppo_info["rank"].ToInt();
                // max_rank is kept apart from rank as the opponent's highest-format rank.
                HighFormatRank = oppo_info["max_rank"].ToInt();
                
                userName = oppo_info["userName"].ToString();
                
                IsOfficialUser = oppo_info["isOfficial"].ToInt() == 1;
                
                BattleParameterInstance = BattleParameter.JsonToBattleParameter(data);

                node_server_url = data["node_server_url"].ToString();

                // These two flags are optional and read as false when absent.
                IsEnableInviteGuild = JsonDataExtension.GetValueOrDefault(data, "is_invitation_user", false);
                CanUseNonPossessionCard = JsonDataExtension.GetValueOrDefault(data, "is_enabled_all_card", false);
            }

            //バトルIDの格納
            if (JsonDataExtension.TryGetValue(data, "battle_id", out var battleId))
            {
                // The battle id is stored whatever result_reason was.
                BattleID = battleId.ToString();
            } 

            return parseResult;
        }
    }
}
