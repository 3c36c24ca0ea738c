/*
 * Holds the player's guild state from one JSON response and keeps two PlayerPrefs entries in step
 * with it. The constructor resets every field, then parses member limits and status and, only when
 * a guild object is present, the guild's detail and member list, followed by optional request and
 * invite counts and the stamp list. The public setters can also be called later to refresh single
 * parts.
 */
using System.Collections.Generic;
using LitJson;

namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildInfo
    {
        /// <summary>
        /// Guild-wide limits read from max_member_num and max_sub_leader_num; fixed once
        /// constructed.
        /// </summary>
        public class GuildCommon
        {
            public int MaxMemberNum { get; private set; }
            public int MaxSubLeaderNum { get; private set; }

            public GuildCommon(int maxMemberNum, int maxSubLeaderNum)
            {
                this.MaxMemberNum = maxMemberNum;
                this.MaxSubLeaderNum = maxSubLeaderNum;
            }
        }

        public enum eGUILD_STATUS
        { 
            NOT_JOINING = 0,    // 未加入
            APPLYING = 1,       // 審査中
            JOINING = 2,        // 加盟中
            LEAVING = 3,        // 脱退中
            REJECTED = 4,       // 参加拒否
            BREAKUP = 5,        // 解散
            CANCEL_APPLYING = 6,// 申請取り消し
            REMOVED = 7,        // 除名
        }

        /// <summary>
        /// Value stored in PlayerPrefs for both the joined guild id and the last read chat message
        /// id whenever the status is not JOINING.
        /// </summary>
        public const int INVALID_GUILD_ID = -1;

        public GuildCommon Common { get; private set; }
        public eGUILD_STATUS GuildStatus { get; private set; }
        public GuildDetailInfo DetailInfo { get; private set; }
        public List<GuildMemberInfo> MemberList { get; private set; }
        public GuildMemberInfo.RoleType OwnRole { get; private set; }
        public int JoinRequestCount { get; private set; }
        public int InvitedCount { get; private set; }
        public List<int> StampList { get; private set; }

        public GuildInfo(JsonData json)
        {
            Init();
            ParseJsonData(json);
        }

        private void Init()
        {
            GuildStatus = eGUILD_STATUS.NOT_JOINING;
            DetailInfo = null;
            MemberList = null;
            OwnRole = GuildMemberInfo.RoleType.REGULAR;
            JoinRequestCount = 0;
            InvitedCount = 0;
            StampList = null;
        }

        private void ParseJsonData(JsonData jsonData)
        {
            SetCommonData(jsonData);
            // Status is set before the detail below, because SetGuildDetailInfo checks for
            // JOINING.
            SetGuildStatus(jsonData["guild_status"].ToInt());

            //ギルド所属の場合
            if ( jsonData.Keys.Contains("guild") == true ) 
            {                 
                // Detail comes before members, because SetGuildMemberInfo writes SubLeaderNum into
                // DetailInfo; without a guild key both stay null.
                SetGuildDetailInfo(jsonData["guild"]["detail"]);
                SetGuildMemberInfo(jsonData["guild"]["members"]);
            }

            // Both counts are optional and stay 0 when their key is absent.
            if (jsonData.Keys.Contains("join_request_count") == true)
            {
                JoinRequestCount = jsonData["join_request_count"].ToInt();
            }

            if (jsonData.Keys.Contains("invite_count") == true)
            {
                InvitedCount = jsonData["invite_count"].ToInt();
            }

            // Unlike the counts, the stamp list key is read unconditionally.
            SetStampList(jsonData["usable_stamp_list"]);
        }

        private void SetCommonData(JsonData jsonData)
        {
            int maxMemberNum = jsonData["max_member_num"].ToInt();
            int maxSubLeaderNum = jsonData["max_sub_leader_num"].ToInt();
            this.Common = new GuildCommon(maxMemberNum, maxSubLeaderNum);
        }

        /// <summary>
        /// Any status other than JOINING, including APPLYING or LEAVING, resets both stored ids to
        /// -1; JOINING leaves them for SetGuildDetailInfo to update.
        /// </summary>
        public void SetGuildStatus(int status)
        {
            GuildStatus = (eGUILD_STATUS)status;

            if (GuildStatus != eGUILD_STATUS.JOINING)
            {
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.JOINING_GUILD_ID, GuildInfo.INVALID_GUILD_ID);
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.READ_LATEST_GUILD_CHAT_MESSAGE_ID, GuildInfo.INVALID_GUILD_ID);
            }
        }

        public void SetGuildDetailInfo(JsonData jsonDetailInfo)
        {
            SetGuildDetailInfo(new GuildDetailInfo(jsonDetailInfo));
        }

        public void SetGuildDetailInfo(GuildDetailInfo detailInfo)
        {
            DetailInfo = detailInfo;

            // Writes only when JOINING and the id has changed: stored -1 and guild 42 stores 42,
            // while a non-joining status keeps the -1.
            if (GuildStatus == eGUILD_STATUS.JOINING && DetailInfo.GuildId != PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.JOINING_GUILD_ID))
            {
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.JOINING_GUILD_ID, DetailInfo.GuildId);
            }
        }

        /// <summary>
        /// Rebuilds MemberList from scratch and needs DetailInfo already set. OwnRole is
        /// overwritten only when the viewer's own entry is found, otherwise it keeps its previous
        /// value. Example: roles LEADER, SUB_LEADER, REGULAR, SUB_LEADER give SubLeaderNum 2.
        /// </summary>
        public void SetGuildMemberInfo(JsonData jsonMemberInfo)
        {
            MemberList = new List<GuildMemberInfo>();

            int subLeaderNum = 0;
            for (int i = 0; i < jsonMemberInfo.Count; ++i)
            {
                var memberInfo = new GuildMemberInfo(jsonMemberInfo[i]);
                if (memberInfo.IsSelf)
                {
                    OwnRole = memberInfo.Role;
                }
                if (memberInfo.Role == GuildMemberInfo.RoleType.SUB_LEADER)
                {
                    ++subLeaderNum;
                }
                MemberList.Add(memberInfo);
            }

            DetailInfo.SubLeaderNum = subLeaderNum;
        }

        /// <summary>
        /// Replaces the stamp list with the array's integer ids; an empty array gives an empty
        /// list, not null.
        /// </summary>
        public void SetStampList(JsonData jsonStampList)
        {
            StampList = new List<int>();
            for (int i = 0; i < jsonStampList.Count; ++i)
            {
                StampList.Add(jsonStampList[i].ToInt());
            }
        }
    }
}
