/*
 * Wraps one guild member entry: the shared user fields go to GuildUserInfo, while role, friendship
 * and official-mark flags are read here, and a static table turns roles into display text.
 */
using System.Collections.Generic;
using LitJson;

namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildMemberInfo
    {
        public enum RoleType
        {
            REGULAR = 0,    // 一般
            LEADER,         // リーダー
            SUB_LEADER,     // サブリーダー
        }

        public GuildUserInfo UserData { get; private set; }

        public bool OfficialUser { get; private set; }      //運営Official User

        public RoleType Role { get; private set; }
        public bool IsFriend { get; private set; }
        public bool IsFriendApply { get; private set; }

        public GuildMemberInfo(JsonData json)
        {
            UserData = new GuildUserInfo(json);
            // Only the integer 1 marks an official user; any other value gives false.
            OfficialUser = (json["is_official_mark_displayed"].ToInt() == 1);
            Role = (RoleType)json["role"].ToInt();
            IsFriend = json["is_friend"].ToBoolean();
            IsFriendApply = json["is_friend_apply"].ToBoolean();
        }

        /// <summary>
        /// Compared on every access, so it reflects PlayerStaticData.UserViewerID at the time of
        /// the call.
        /// </summary>
        public bool IsSelf
        {
            get { return UserData.ViewerId == PlayerStaticData.UserViewerID; }
        }

        /// <summary>
        /// Listed as REGULAR, SUB_LEADER, LEADER, not in the enum's 0, 1, 2 order, so positions in
        /// GetRoleTextList should not be read as RoleType values.
        /// </summary>
        private static readonly Dictionary<RoleType, string> RoleTextId = new Dictionary<RoleType, string>()
        {
            { RoleType.REGULAR, "Guild_Role_0003" },
            { RoleType.SUB_LEADER, "Guild_Role_0002" },
            { RoleType.LEADER, "Guild_Role_0001" },
        };

        // 役割のテキスト取得
        public static string GetRoleText(RoleType type)
        {
            // A role outside 0 to 2 is not in the table and throws KeyNotFoundException.
            return Wizard.Data.SystemText.Get(RoleTextId[type]);
        }

        public string GetRoleText()
        {
            return GetRoleText(Role);
        }

        // 役割テキストリスト取得
        public static List<string> GetRoleTextList()
        {
            var ret = new List<string>();
            var textIds = new List<string>(RoleTextId.Values);

            for (int i = 0; i < textIds.Count; ++i)
            {
                ret.Add(Wizard.Data.SystemText.Get(textIds[i]));
            }

            return ret;
        }
    }
}
