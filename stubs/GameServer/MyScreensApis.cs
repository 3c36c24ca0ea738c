// Stand-in for the game server's customization of my page: the user's background slots (a
// background and its music each), the backgrounds the user has opened, and the one my page shows;
// and each class's leader skin set from the skins the user owns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>My page's background slots.</summary>
        public const int MAIN_BACKGROUND_SLOTS = 3;
        /// <summary>The prologue's section and its chapters, finished with the tutorial.</summary>
        public const int PROLOGUE_SECTION = 0;
        public const int PROLOGUE_CHAPTERS = 2;

        private static readonly Random s_BackgroundRandom = new Random();

        private void AddMyScreensApis()
        {
            _sessionApis.Add("customize_main/info", CustomizeMainInfo);
            _sessionApis.Add("customize_main/update", CustomizeMainUpdate);
            _sessionApis.Add("leader_skin/set", LeaderSkinSet);
        }

        /// <summary>
        /// leader_skin/set (class_id, leader_skin_id): the class's leader skin, one of the class
        /// character master's for the class (or for every class) that the user owns (a class's own
        /// character is owned by all); refused otherwise.
        /// </summary>
        private JsonObject LeaderSkinSet(Request request, User user)
        {
            int classId = request.Int("class_id");
            int skinId = request.Int("leader_skin_id");
            string[] row = File.ReadAllLines(Path.Combine(_server.DataDir, "patch", "AssetBundles", "master", "chara", "class_chara_master"))
                .Select(line => line.Split(',')).FirstOrDefault(columns => columns.Length > 6 && columns[2] == skinId.ToString());
            if (row == null || !user.Classes.ContainsKey(classId) || row[1] != classId.ToString() && row[6] != "1")
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            if (row[0] != row[2] && !user.LeaderSkins.Contains(skinId))
            {
                return Result(NOT_ENOUGH_GOODS, user, null);
            }
            _server.Users.Update(user, u => u.Classes[classId].LeaderSkinId = skinId);
            return Result(OK, user, new JsonObject());
        }

        /// <summary>
        /// The user's slots (empty ones too), the story chapters finished (the prologue's once
        /// the tutorial is done) that open their backgrounds, the backgrounds given as items (none
        /// here) and the random choice.
        /// </summary>
        private JsonObject CustomizeMainInfo(Request request, User user)
        {
            JsonObject data = new JsonObject();
            JsonArray options = new JsonArray();
            foreach (int[] slot in Slots(user))
            {
                options.Add(new JsonObject { ["bg_id"] = slot[0], ["bgm_id"] = slot[1] });
            }
            data["options"] = options;
            JsonArray stories = new JsonArray();
            if (user.TutorialStep == TUTORIAL_CLEAR_STEP)
            {
                for (int chapter = 1; chapter <= PROLOGUE_CHAPTERS; chapter++)
                {
                    stories.Add(StoryInfo(PROLOGUE_SECTION, 0, chapter));
                }
            }
            foreach (int storyId in user.StoriesFinished)
            {
                stories.Add(StoryInfo(storyId / 100000, storyId / 100 % 1000, storyId % 100));
            }
            data["story_info"] = stories;
            data["customize_bgs"] = new JsonArray();
            data["is_random"] = user.IsMainBackgroundRandom ? 1 : 0;
            return Result(OK, user, data);
        }

        private static JsonObject StoryInfo(int sectionId, int charaId, int chapterId)
        {
            return new JsonObject { ["section_id"] = sectionId, ["chara_id"] = charaId, ["chapter_id"] = chapterId, ["is_finish"] = 1 };
        }

        /// <summary>The slots sent (options: a JSON array of { bg_id, bgm_id }, one a slot) and the random choice saved.</summary>
        private JsonObject CustomizeMainUpdate(Request request, User user)
        {
            JsonArray given;
            try
            {
                given = JsonNode.Parse(request.Text("options")) as JsonArray;
            }
            catch (Exception)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            if (given == null || given.Count != MAIN_BACKGROUND_SLOTS || given.Any(o => !(o is JsonObject)))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            List<int[]> slots = given.Select(o => new[] { (int)o["bg_id"], (int)o["bgm_id"] }).ToList();
            bool isRandom = string.Equals(request.Text("is_random"), "true", StringComparison.OrdinalIgnoreCase) || request.Text("is_random") == "1";
            _server.Users.Update(user, u =>
            {
                u.MainBackgrounds = slots;
                u.IsMainBackgroundRandom = isRandom;
            });
            return Result(OK, user, new JsonObject());
        }

        private static List<int[]> Slots(User user)
        {
            List<int[]> slots = user.MainBackgrounds.Take(MAIN_BACKGROUND_SLOTS).ToList();
            while (slots.Count < MAIN_BACKGROUND_SLOTS)
            {
                slots.Add(new[] { 0, 0 });
            }
            return slots;
        }

        /// <summary>My page's background and music ({ bg_id, bgm_id }): the first slot filled, or one of them at random; null when none is.</summary>
        internal static JsonObject MainBackground(User user)
        {
            List<int[]> filled = Slots(user).Where(s => s[0] > 0).ToList();
            if (filled.Count == 0)
            {
                return null;
            }
            int[] shown = user.IsMainBackgroundRandom ? filled[s_BackgroundRandom.Next(filled.Count)] : filled[0];
            return new JsonObject { ["bg_id"] = shown[0], ["bgm_id"] = shown[1] };
        }
    }
}
