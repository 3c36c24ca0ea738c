/*
 * Holds one guild's profile as read from a JSON object and turns its activity and join-condition
 * codes into display text. The constructor reads every field from fixed keys, and the two enums
 * are cast directly from the integer codes there. Two static dictionaries map each enum value to a
 * SystemText id; the instance getters resolve this guild's own values, the static getters take any
 * value, and the list getters resolve every mapped id.
 */
using System.Collections.Generic;
using LitJson;

namespace Wizard.Scripts.Network.Data.TaskData.Guild
{
    public class GuildDetailInfo
    {
        /// <summary>
        /// Codes for a guild's play style; numbering starts at 1, so a JSON value of 0 or above 16
        /// casts to a value with no text entry.
        /// </summary>
        public enum ActivityType
        {
            ALL = 1,            // 誰でも
            BEGINER,            // 初心者
            ENJOY,              // 楽しく派
            STOIC,              // ストイック派
            FRIEND_ONLY,        // 友人で使う
            ELF,                // エルフ推し
            ROYAL,              // ロイヤル推し
            WITCH,              // ウィッチ推し
            DRAGON,             // ドラゴン推し
            NECRO,              // ネクロマンサー推し
            VAMPIRE,            // ヴァンパイア推し
            BISHOP,             // ビショップ推し
            NEMESIS,            // ネメシス推し
            ROTATION,           // ローテ多め
            UNLIMITED,          // アンリミ多め
            TWOPICK             // 2PICK多め
        }

        /// <summary>
        /// Codes for how players may join; FREE is 1 and ONLY_INVITE is 3, each mapped to one of
        /// three text ids below.
        /// </summary>
        public enum JoinConditionType
        {
            FREE = 1,   // 自由に加入
            APPROVAL,   // 要承認
            ONLY_INVITE,// 招待制
        }

        public int GuildId { get; private set; }
        public string GuildName { get; private set; }

        public bool OfficialGuild { get; private set; }
        public long GuildEmblemId { get; private set; }
        public string Description { get; private set; }
        public JoinConditionType JoinCondition { get; private set; }
        public ActivityType Activity { get; private set; }
        public int MemberNum { get; private set; }

        /// <summary>
        /// Public setter because the count is derived from the member list rather than read here;
        /// it stays 0 until GuildInfo.SetGuildMemberInfo counts the SUB_LEADER members.
        /// </summary>
        public int SubLeaderNum { get; set; }

        // リーダー情報
        public string LeaderName { get; private set; }
        public int LeaderViewerId { get; private set; }

        public bool OfficialLeader { get; private set; }


        /// <summary>
        /// Expects every key read below; the enum fields are plain casts, so an unknown code is
        /// stored as is rather than rejected.
        /// </summary>
        public GuildDetailInfo(JsonData json)
        {
            GuildId = json["guild_id"].ToInt();
            GuildName = json["guild_name"].ToString();

            OfficialGuild = false;
            GuildEmblemId = json["guild_emblem_id"].ToLong();
            Description = json["description"].ToString();
            JoinCondition = (JoinConditionType)json["join_condition"].ToInt();
            Activity = (ActivityType)json["activity"].ToInt();
            MemberNum = json["member_num"].ToInt();
            LeaderName = json["leader_name"].ToString();
            LeaderViewerId = json["leader_viewer_id"].ToInt();
            OfficialLeader = false;

        }

        /// <summary>
        /// GetJoinConditionText indexes this table directly, so a value not in it, such as a cast
        /// 0, throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<JoinConditionType, string> JoinConditionTextId
            = new Dictionary<JoinConditionType, string>()
        {
            { JoinConditionType.FREE,         "Guild_JoinCondition_0001" },
            { JoinConditionType.APPROVAL,     "Guild_JoinCondition_0002" },
            { JoinConditionType.ONLY_INVITE,  "Guild_JoinCondition_0003" },
        };

        // 参加条件のテキスト取得
        public static string GetJoinConditionText(JoinConditionType type)
        {
            return Wizard.Data.SystemText.Get(JoinConditionTextId[type]);
        }
        
        /// <summary>
        /// Resolves this guild's own condition through the static overload, e.g. APPROVAL gives the
        /// text for Guild_JoinCondition_0002.
        /// </summary>
        public string GetJoinConditionText()
        {
            return GetJoinConditionText(JoinCondition);
        }

        // 参加条件のテキストリストを取得
        public static List<string> GetJoinConditionTextList()
        {
            // Builds one display string per table entry, in the dictionary's enumeration order; a
            // string's index is not its enum value, since codes start at 1.
            var ret = new List<string>();
            var textIds = new List<string>(JoinConditionTextId.Values);

            for (int i = 0; i < textIds.Count; ++i)
            {
                ret.Add(Wizard.Data.SystemText.Get(textIds[i]));
            }
            return ret;
        }

        /// <summary>
        /// All sixteen ActivityType values are mapped, so only codes outside 1 to 16 fail the
        /// lookup in GetActivityText.
        /// </summary>
        private static readonly Dictionary<ActivityType, string> ActivityTextId
            = new Dictionary<ActivityType, string>()
        {
            { ActivityType.ALL,         "Guild_Activity_0001" },
            { ActivityType.BEGINER,     "Guild_Activity_0002" },
            { ActivityType.ENJOY,       "Guild_Activity_0003" },
            { ActivityType.STOIC,       "Guild_Activity_0004" },
            { ActivityType.FRIEND_ONLY, "Guild_Activity_0005" },
            { ActivityType.ELF,         "Guild_Activity_0006" },
            { ActivityType.ROYAL,       "Guild_Activity_0007" },
            { ActivityType.WITCH,       "Guild_Activity_0008" },
            { ActivityType.DRAGON,      "Guild_Activity_0009" },
            { ActivityType.NECRO,       "Guild_Activity_0010" },
            { ActivityType.VAMPIRE,     "Guild_Activity_0011" },
            { ActivityType.BISHOP,      "Guild_Activity_0012" },
            { ActivityType.NEMESIS,     "Guild_Activity_0013" },
            { ActivityType.ROTATION,    "Guild_Activity_0014" },
            { ActivityType.UNLIMITED,   "Guild_Activity_0015" },
            { ActivityType.TWOPICK,     "Guild_Activity_0016" },
        };

        // 活動傾向のテキスト取得
        public static string GetActivityText(ActivityType type)
        {
            return Wizard.Data.SystemText.Get(ActivityTextId[type]);
        }
        
        public string GetActivityText()
        {
            return GetActivityText(Activity);
        }

        // 活動傾向のテキストリストを取得
        public static List<string> GetActivityTextList()
        {
            // Same pattern as the join-condition list: sixteen strings, in the order the
            // dictionary enumerates its values.
            var ret = new List<string>();
            var textIds = new List<string>(ActivityTextId.Values);

            for (int i = 0; i < textIds.Count; ++i)
            {
                ret.Add(Wizard.Data.SystemText.Get(textIds[i]));
            }
            return ret;
        }
    }
}
