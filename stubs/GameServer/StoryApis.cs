// Stand-in for the game server's story: a section's chapters for the class (or character) chosen,
// each ending in a battle against the computer, the next released once the one before is
// finished; the decks to play one with, its start and its finish, which marks it cleared. The
// lottery: a campaign of the month whose boxes open as the user's login days add up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>The chapters of each section and class, numbered from 1.</summary>
        public const int STORY_CHAPTERS = 2;
        /// <summary>The class whose leader the computer plays in a story battle, and its story logic (story_ai_setting).</summary>
        public const int STORY_ENEMY_CLASS = 2;
        public const int STORY_ENEMY_AI = 1;

        private void AddStoryApis()
        {
            _sessionApis["story/info"] = StoryInfo;
            _sessionApis["story/get_deck_list"] = StoryDeckList;
            _sessionApis["story/deck_info"] = StoryDeckList;
            _sessionApis["story/start"] = StoryStart;
            _sessionApis["story/finish"] = StoryFinish;
            _sessionApis["lottery/info"] = LotteryInfo;
            _sessionApis["lottery/Receive"] = LotteryReceive;
        }

        /// <summary>A chapter's story id: its section, class (or character) and chapter.</summary>
        public static int StoryId(int sectionId, int charaId, int chapter)
        {
            return sectionId * 100000 + charaId * 100 + chapter;
        }

        /// <summary>
        /// story/info (section_id, chara_id): the chapters of the section for the class chosen,
        /// where each shows on the map, its battle and what the user has finished; a chapter is
        /// released once the one before is finished.
        /// </summary>
        private JsonObject StoryInfo(Request request, User user)
        {
            int sectionId = request.Int("section_id");
            int charaId = request.Int("chara_id");
            if (!StorySections.Any(s => s.Id == sectionId))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            JsonArray chapters = new JsonArray();
            for (int chapter = 1; chapter <= STORY_CHAPTERS; chapter++)
            {
                int storyId = StoryId(sectionId, charaId, chapter);
                JsonObject row = new JsonObject();
                row["story_id"] = storyId;
                row["chara_id"] = charaId;
                row["chapter_id"] = chapter;
                row["next_chapter_id"] = chapter < STORY_CHAPTERS ? chapter + 1 : 0;
                row["x_coordinate"] = (chapter * 200).ToString();
                row["y_coordinate"] = "0";
                row["show_coordinate"] = 1;
                row["show_subtitles"] = 0;
                row["is_camera_ movable"] = 0;
                row["battle_exists"] = true;
                row["enemy_chara_id"] = STORY_ENEMY_CLASS;
                row["enemy_class"] = STORY_ENEMY_CLASS;
                row["enemy_ai_id"] = STORY_ENEMY_AI;
                row["bg_file_name"] = sectionId.ToString();
                row["battle3dfield_id"] = 0;
                row["bgm_id"] = "0";
                row["is_maintenance_chapter"] = false;
                row["is_released"] = chapter == 1 || user.StoriesFinished.Contains(StoryId(sectionId, charaId, chapter - 1));
                row["story_reward"] = new JsonArray();
                JsonObject setting = new JsonObject();
                setting["deck_class_id"] = charaId >= CLASS_ID_MIN && charaId <= CLASS_ID_MAX ? charaId : CLASS_ID_MIN;
                setting["player_emotion_override"] = 0;
                setting["enemy_emotion_override"] = 0;
                setting["skin_id_override"] = 0;
                setting["battle3dfield_id_override"] = 0;
                setting["bgm_id_override"] = "0";
                setting["deck_skin_id_override"] = 0;
                row["battle_settings"] = new JsonArray(setting);
                row["is_finish"] = user.StoriesFinished.Contains(storyId);
                row["is_skipped"] = false;
                chapters.Add(row);
            }
            JsonObject data = new JsonObject();
            // no card is under maintenance: the list the client takes as optional is left out
            data["story_master_list"] = chapters;
            return Result(OK, user, data);
        }

        /// <summary>story/get_deck_list, story/deck_info (story_id): the user's decks and the default decks to play a chapter with.</summary>
        private JsonObject StoryDeckList(Request request, User user)
        {
            JsonObject data = new JsonObject();
            data["user_deck_rotation"] = DeckRows(user, FORMAT_ROTATION);
            data["user_deck_unlimited"] = DeckRows(user, FORMAT_UNLIMITED);
            data["trial_deck_list"] = new JsonArray();
            data["build_deck_list"] = new JsonArray();
            data["default_deck_list"] = DefaultDecks();
            data["maintenance_card_list"] = new JsonArray();
            return Result(OK, user, data);
        }

        /// <summary>story/start (story_ids, deck_no): the chapters the user now plays; no special battle setting.</summary>
        private JsonObject StoryStart(Request request, User user)
        {
            List<int> ids = (request.Params["story_ids"] as JsonArray ?? new JsonArray()).Select(id => int.Parse(id.ToString())).ToList();
            if (ids.Count == 0)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u => u.StoriesStarted = ids);
            JsonObject answer = Result(OK, user, null);
            answer["data"] = new JsonArray(new JsonObject());
            return answer;
        }

        /// <summary>
        /// story/finish (story_id, is_success): a chapter started ends; won (or without a battle) it
        /// is finished, and the class gains experience for the battle. A finish of a chapter not
        /// started is refused.
        /// </summary>
        private JsonObject StoryFinish(Request request, User user)
        {
            int storyId = request.Int("story_id");
            if (!user.StoriesStarted.Contains(storyId))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            bool success = request.Int("is_success") == 1;
            JsonObject data = new JsonObject();
            _server.Users.Update(user, u =>
            {
                u.StoriesStarted = new List<int>();
                if (success && !u.StoriesFinished.Contains(storyId))
                {
                    u.StoriesFinished.Add(storyId);
                }
            });
            data["reward_list"] = new JsonArray();
            return Result(OK, user, data);
        }
    
        /// <summary>The lottery's campaign: its boxes, one a mission, the n-th opened on the user's n-th login day.</summary>
        public const int LOTTERY_CAMPAIGN_ID = 1;
        public const int LOTTERY_BOXES = 8;
        /// <summary>The rupies in the n-th box: n times this.</summary>
        public const int LOTTERY_RUPY = 100;
        public const int LOTTERY_NOT_RECEIVED = 4;
        public const int LOTTERY_RECEIVED = 5;
        public const int LOTTERY_NOT_ACHIEVED = 6;

        /// <summary>The campaign's times as the client reads them: China Standard Time, "yyyy-MM-dd HH:mm:ss".</summary>
        private static string CstTime(DateTimeOffset time)
        {
            return time.ToOffset(TimeSpan.FromHours(8)).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>A lottery box: its mission, state for the user and, once opened, the rupies it gave.</summary>
        private static JsonObject LotteryBox(User user, int missionId, bool isCurrent)
        {
            bool received = user.LotteryReceived.Contains(missionId);
            JsonObject row = new JsonObject();
            row["mission_id"] = missionId;
            row["status"] = received ? LOTTERY_RECEIVED : user.LoginBonusCount >= missionId ? LOTTERY_NOT_RECEIVED : LOTTERY_NOT_ACHIEVED;
            row["grade_id"] = missionId;
            row["is_current"] = isCurrent ? 1 : 0;
            row["lottery_id"] = 0;
            row["lottery_url"] = "";
            row["dialog_message"] = "";
            row["description_message"] = "Login day " + missionId;
            JsonArray got = new JsonArray();
            if (received)
            {
                JsonObject reward = new JsonObject();
                reward["reward_type"] = GOODS_RUPY;
                reward["reward_id"] = 0;
                reward["reward_got_num"] = missionId * LOTTERY_RUPY;
                got.Add(reward);
            }
            row["got_reward_list"] = got;
            return row;
        }

        /// <summary>The campaign's banner, on my page and its page.</summary>
        private static readonly string LotteryBanner = "lottery_banner_" + LOTTERY_CAMPAIGN_ID;

        /// <summary>The campaign of the month of the time: its first second (UTC).</summary>
        private static DateTimeOffset LotteryStart(DateTimeOffset now)
        {
            return new DateTimeOffset(now.Year, now.Month, 1, 0, 0, 0, TimeSpan.Zero);
        }

        /// <summary>The campaign's last second: the end of its month.</summary>
        private static DateTimeOffset LotteryEnd(DateTimeOffset start)
        {
            return start.AddMonths(1).AddSeconds(-1);
        }

        /// <summary>True while the campaign runs at the time (its boxes are delivered a week longer).</summary>
        private static bool LotteryRuns(DateTimeOffset now)
        {
            DateTimeOffset start = LotteryStart(now);
            return now >= start && now <= LotteryEnd(start);
        }

        /// <summary>
        /// My page's banners: the campaign's while it runs, its tap opening the campaign's page;
        /// its image a web download of the server's (a blank picture in its files).
        /// </summary>
        private JsonArray LotteryBanners()
        {
            JsonArray banners = new JsonArray();
            if (LotteryRuns(DateTimeOffset.UtcNow))
            {
                JsonObject banner = new JsonObject();
                banner["image_name"] = "http://" + _server.HostAndPort + Server.PatchPath + "banner/" + LotteryBanner + ".png";
                banner["click"] = "lottery";
                banner["status"] = LOTTERY_CAMPAIGN_ID.ToString();
                banners.Add(banner);
            }
            return banners;
        }

        /// <summary>
        /// lottery/info (campaign_id): the month's campaign, its times (the boxes are delivered a
        /// week after it ends) and its boxes; the current box is the first not yet opened.
        /// </summary>
        private JsonObject LotteryInfo(Request request, User user)
        {
            DateTimeOffset begin = LotteryStart(DateTimeOffset.UtcNow);
            JsonObject data = new JsonObject();
            data["campaign_id"] = LOTTERY_CAMPAIGN_ID;
            data["info_url"] = "";
            data["start_time"] = CstTime(begin);
            data["end_time"] = CstTime(LotteryEnd(begin));
            data["close_time"] = CstTime(begin.AddMonths(1).AddDays(7));
            data["campaign_banner"] = LotteryBanner;
            data["campaign_bg_image"] = "bg_lottery_" + LOTTERY_CAMPAIGN_ID;
            JsonArray boxes = new JsonArray();
            int current = Enumerable.Range(1, LOTTERY_BOXES).FirstOrDefault(m => !user.LotteryReceived.Contains(m));
            for (int missionId = 1; missionId <= LOTTERY_BOXES; missionId++)
            {
                boxes.Add(LotteryBox(user, missionId, missionId == current));
            }
            data["lottery_reward_list"] = boxes;
            return Result(OK, user, data);
        }

        /// <summary>
        /// lottery/Receive (mission_id): a box whose login day the user has reached opens once: its
        /// rupies go to the user, and the answer is the opened box with the user's rupies.
        /// </summary>
        private JsonObject LotteryReceive(Request request, User user)
        {
            int missionId = request.Int("mission_id");
            if (missionId < 1 || missionId > LOTTERY_BOXES || user.LoginBonusCount < missionId || user.LotteryReceived.Contains(missionId))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u =>
            {
                u.LotteryReceived.Add(missionId);
                u.Rupy += missionId * LOTTERY_RUPY;
            });
            JsonObject box = LotteryBox(user, missionId, false);
            box["reward_list"] = new JsonArray(GoodsRow(GOODS_RUPY, 0, user.Rupy));
            JsonObject data = new JsonObject();
            data["lottery_reward"] = box;
            return Result(OK, user, data);
        }
    }
}
