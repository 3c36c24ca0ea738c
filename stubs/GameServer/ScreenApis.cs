// Stand-in for the game server's answers to the screens my page opens that no other part of the
// stand-in keeps: friend battle invitations, the story's sections and the profile's wins.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        private void AddScreenApis()
        {
            _sessionApis["friend_battle/invitation_list"] = InvitationList;
            _sessionApis["story/section"] = StorySectionList;
            _sessionApis["profile/index"] = Profile;
        }

        public sealed class StorySection
        {
            public int Id;
            public int CharaCount;
            /// <summary>Chooses a leader before its chapters (else the chapters are the section's own).</summary>
            public bool IsLeaderSelect;
        }

        /// <summary>The story's sections, in the order the story select shows them.</summary>
        public static readonly StorySection[] StorySections =
        {
            new StorySection { Id = 1, CharaCount = 8, IsLeaderSelect = true },
            new StorySection { Id = 2, CharaCount = 8, IsLeaderSelect = true },
            new StorySection { Id = 3, CharaCount = 1 },
        };

        /// <summary>
        /// friend_battle/invitation_list: the friends whose battle invitations wait for the user;
        /// the stand-in's players send none, so the list is empty.
        /// </summary>
        private JsonObject InvitationList(Request request, User user)
        {
            JsonObject answer = Result(OK, user, null);
            answer["data"] = new JsonArray();
            return answer;
        }

        /// <summary>profile/index: the user's wins of ranked battles, all formats together.</summary>
        private JsonObject Profile(Request request, User user)
        {
            JsonObject data = new JsonObject();
            data["user_rank_match_total_win"] = user.Ranks.Values.Sum(r => r.Wins);
            return Result(OK, user, data);
        }

        /// <summary>
        /// story/section: the story's sections, each with its image, text ids and characters; the
        /// stand-in keeps no story progress, so none is finished.
        /// </summary>
        private JsonObject StorySectionList(Request request, User user)
        {
            JsonArray sections = new JsonArray();
            foreach (StorySection section in StorySections)
            {
                JsonObject row = new JsonObject();
                row["section_id"] = section.Id;
                row["name"] = "story_section_title_" + section.Id.ToString("00");
                row["image_name"] = "story_section_" + section.Id.ToString("00");
                row["is_leader_select"] = section.IsLeaderSelect;
                row["is_finished"] = false;
                row["is_under_maintenance"] = false;
                row["released_chara_count"] = section.CharaCount;
                row["finished_chara_count"] = 0;
                row["back_ground_id"] = section.Id;
                row["is_skip_enabled"] = false;
                sections.Add(row);
            }
            JsonObject data = new JsonObject();
            data["section_list"] = sections;
            return Result(OK, user, data);
        }
    }
}
