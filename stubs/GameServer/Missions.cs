// Stand-in for the game server's missions: each user has a few missions at a time; what the user
// does on the server (logging in on a new day, receiving presents, making friends, finishing a
// practice battle) counts toward them, and a mission done puts its reward in the present box and
// makes room for the next one, at once or when the user receives it on the mission screen, as the
// user's receive setting says. The achievements: levels of what the user has (cards, friends,
// class levels), each level's reward received once into the user's goods.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class Missions
    {
        // What a mission counts.
        public const string KIND_LOGIN = "login";
        public const string KIND_RECEIVE_PRESENT = "receive_present";
        public const string KIND_FRIEND = "friend";
        public const string KIND_PRACTICE = "practice";

        // How cleared missions are received (the client's eMissionReceiveType).
        public const int RECEIVE_MANUAL = 0;
        public const int RECEIVE_AUTO = 1;

        /// <summary>How many missions a user has at a time.</summary>
        public const int MISSION_SLOTS = 3;

        /// <summary>The message a mission's reward comes into the present box with, before the mission's name.</summary>
        public const string REWARD_MESSAGE = "Mission cleared: ";

        public sealed class Mission
        {
            public int Id;
            public string Name;
            public string Kind;
            public int Require;
            public int RewardType;
            public long RewardDetailId;
            public int RewardNumber;
        }

        /// <summary>The missions in the order they are given.</summary>
        public static readonly Mission[] All =
        {
            new Mission { Id = 1, Name = "Log in on 3 days", Kind = KIND_LOGIN, Require = 3, RewardType = PresentBox.GOODS_RUPY, RewardNumber = 100 },
            new Mission { Id = 2, Name = "Receive 5 presents", Kind = KIND_RECEIVE_PRESENT, Require = 5, RewardType = PresentBox.GOODS_RUPY, RewardNumber = 50 },
            new Mission { Id = 3, Name = "Make a friend", Kind = KIND_FRIEND, Require = 1, RewardType = PresentBox.GOODS_RUPY, RewardNumber = 100 },
            new Mission { Id = 4, Name = "Log in on 7 days", Kind = KIND_LOGIN, Require = 7, RewardType = PresentBox.GOODS_RED_ETHER, RewardNumber = 50 },
            new Mission { Id = 7, Name = "Play a practice battle", Kind = KIND_PRACTICE, Require = 1, RewardType = PresentBox.GOODS_RUPY, RewardNumber = 100 },
            new Mission { Id = 5, Name = "Receive 20 presents", Kind = KIND_RECEIVE_PRESENT, Require = 20, RewardType = PresentBox.GOODS_RUPY, RewardNumber = 200 },
            new Mission { Id = 6, Name = "Make 3 friends", Kind = KIND_FRIEND, Require = 3, RewardType = PresentBox.GOODS_RUPY, RewardNumber = 300 },
        };

        // What an achievement counts, from the user's state.
        public const int ACHIEVEMENT_CARDS = 1;
        public const int ACHIEVEMENT_FRIENDS = 2;
        public const int ACHIEVEMENT_CLASS_LEVEL = 3;

        public sealed class Achievement
        {
            public int Type;
            public string Name;
            public Func<User, int> Count;
            /// <summary>What each level asks for, level 1 first.</summary>
            public int[] Requires;
            public int RewardType;
            public int RewardNumber;
        }

        public static readonly Achievement[] Achievements =
        {
            new Achievement { Type = ACHIEVEMENT_CARDS, Name = "Own {0} different cards", Count = u => u.Cards.Count(c => c.Value > 0), Requires = new[] { 10, 100, 300 }, RewardType = PresentBox.GOODS_RUPY, RewardNumber = 100 },
            new Achievement { Type = ACHIEVEMENT_FRIENDS, Name = "Make {0} friend(s)", Count = u => u.Friends.Count, Requires = new[] { 1, 5, 10 }, RewardType = PresentBox.GOODS_RUPY, RewardNumber = 100 },
            new Achievement { Type = ACHIEVEMENT_CLASS_LEVEL, Name = "Raise a class to level {0}", Count = u => u.Classes.Values.Select(c => c.Level).DefaultIfEmpty(1).Max(), Requires = new[] { 2, 5, 10 }, RewardType = PresentBox.GOODS_RUPY, RewardNumber = 200 },
        };

        private readonly Server _server;

        public Missions(Server server)
        {
            _server = server;
        }

        public void AddApis(Dictionary<string, Func<Request, User, JsonObject>> apis)
        {
            apis["mission/info"] = Info;
            apis["mission/retire"] = Retire;
            apis["mission/receive_reward"] = ReceiveReward;
            apis["mission/change_receive_setting"] = ChangeReceiveSetting;
            apis["achievement/receive_reward"] = ReceiveAchievementReward;
        }

        private JsonObject Info(Request request, User user)
        {
            _server.Users.Update(user, Fill);
            return Apis.Result(Apis.OK, user, List(user));
        }

        /// <summary>id: the mission is dropped and the next one not held takes its place.</summary>
        private JsonObject Retire(Request request, User user)
        {
            int id = request.Int("id");
            if (!user.Missions.Any(m => m.MissionId == id))
            {
                return Apis.Result(Apis.INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u =>
            {
                u.Missions.RemoveAll(m => m.MissionId == id);
                Fill(u, id);
            });
            return Apis.Result(Apis.OK, user, List(user));
        }

        /// <summary>id: the cleared mission's reward goes into the present box and the next mission takes its place; a mission not held or not yet cleared is refused.</summary>
        private JsonObject ReceiveReward(Request request, User user)
        {
            int id = request.Int("id");
            MissionState held = user.Missions.FirstOrDefault(m => m.MissionId == id);
            Mission mission = Find(id);
            if (held == null || mission == null || held.Count < mission.Require)
            {
                return Apis.Result(Apis.INVALID_PARAMETER, user, null);
            }
            long now = Apis.Now();
            _server.Users.Update(user, u => Clear(u, u.Missions.First(m => m.MissionId == id), mission, now));
            return Apis.Result(Apis.OK, user, List(user));
        }

        /// <summary>mission_receive_type: how cleared missions are received; receiving at once takes the rewards of those cleared already.</summary>
        private JsonObject ChangeReceiveSetting(Request request, User user)
        {
            int type = request.Int("mission_receive_type");
            if (type != RECEIVE_MANUAL && type != RECEIVE_AUTO)
            {
                return Apis.Result(Apis.INVALID_PARAMETER, user, null);
            }
            long now = Apis.Now();
            _server.Users.Update(user, u =>
            {
                u.MissionReceiveType = type;
                if (type == RECEIVE_AUTO)
                {
                    ClearDone(u, now);
                }
            });
            return Apis.Result(Apis.OK, user, List(user));
        }

        /// <summary>
        /// achievement_type, level: the level's reward goes into the user's goods; a level not the
        /// next to receive or not yet reached is refused. The answer: the missions and achievements,
        /// and the goods' new totals.
        /// </summary>
        private JsonObject ReceiveAchievementReward(Request request, User user)
        {
            Achievement achievement = Achievements.FirstOrDefault(a => a.Type == request.Int("achievement_type"));
            int level = request.Int("level");
            if (achievement == null || level != ReceivedLevel(user, achievement.Type) + 1 || level > achievement.Requires.Length
                || achievement.Count(user) < achievement.Requires[level - 1])
            {
                return Apis.Result(Apis.INVALID_PARAMETER, user, null);
            }
            int total = 0;
            _server.Users.Update(user, u =>
            {
                u.AchievementLevels[achievement.Type] = level;
                if (achievement.RewardType == PresentBox.GOODS_RED_ETHER)
                {
                    total = u.RedEther += achievement.RewardNumber;
                }
                else
                {
                    total = u.Rupy += achievement.RewardNumber;
                }
            });
            JsonObject data = List(user);
            JsonObject goods = new JsonObject();
            goods["reward_type"] = achievement.RewardType;
            goods["reward_detail_id"] = 0;
            goods["reward_number"] = total;
            data["reward_list"] = new JsonArray(goods);
            return Apis.Result(Apis.OK, user, data);
        }

        /// <summary>
        /// Counts amount toward the user's missions of the kind; each one done puts its reward in the
        /// present box and is followed by the next mission.
        /// </summary>
        public void Progress(User user, string kind, int amount)
        {
            if (amount <= 0)
            {
                return;
            }
            long now = Apis.Now();
            _server.Users.Update(user, u =>
            {
                Fill(u);
                foreach (MissionState state in u.Missions.ToList())
                {
                    Mission mission = Find(state.MissionId);
                    if (mission == null || mission.Kind != kind)
                    {
                        continue;
                    }
                    state.Count = Math.Min(state.Count + amount, mission.Require);
                }
                if (u.MissionReceiveType == RECEIVE_AUTO)
                {
                    ClearDone(u, now);
                }
            });
        }

        /// <summary>Each cleared mission held: its reward into the present box, the next mission in its place.</summary>
        private static void ClearDone(User user, long now)
        {
            foreach (MissionState state in user.Missions.ToList())
            {
                Mission mission = Find(state.MissionId);
                if (mission != null && state.Count >= mission.Require)
                {
                    Clear(user, state, mission, now);
                }
            }
        }

        private static void Clear(User user, MissionState state, Mission mission, long now)
        {
            PresentBox.Add(user, mission.RewardType, mission.RewardDetailId, mission.RewardNumber, REWARD_MESSAGE + mission.Name, now);
            user.Missions.Remove(state);
            Fill(user, mission.Id);
        }

        private static int ReceivedLevel(User user, int type)
        {
            return user.AchievementLevels.TryGetValue(type, out int level) ? level : 0;
        }

        /// <summary>The rewards of cleared missions not yet received: waiting in the user's present box, or on the mission screen.</summary>
        public static int UnreceivedRewardCount(User user)
        {
            return user.Presents.Count(p => p.Message.StartsWith(REWARD_MESSAGE, StringComparison.Ordinal))
                + user.Missions.Count(m => Find(m.MissionId) != null && m.Count >= Find(m.MissionId).Require);
        }

        private static Mission Find(int id)
        {
            return All.FirstOrDefault(m => m.Id == id);
        }

        private static void Fill(User user)
        {
            Fill(user, 0);
        }

        /// <summary>Fills the free slots with the missions after lastId (round the list) the user does not hold.</summary>
        private static void Fill(User user, int lastId)
        {
            int start = Array.FindIndex(All, m => m.Id == lastId) + 1;
            for (int i = 0; i < All.Length && user.Missions.Count < MISSION_SLOTS; i++)
            {
                Mission mission = All[(start + i) % All.Length];
                if (mission.Id != lastId && !user.Missions.Any(m => m.MissionId == mission.Id))
                {
                    user.Missions.Add(new MissionState { MissionId = mission.Id });
                }
            }
        }

        private static JsonObject List(User user)
        {
            JsonArray missions = new JsonArray();
            foreach (MissionState state in user.Missions)
            {
                Mission mission = Find(state.MissionId);
                if (mission == null)
                {
                    continue;
                }
                JsonObject row = new JsonObject();
                row["id"] = mission.Id;
                row["mission_name"] = mission.Name;
                row["require_number"] = mission.Require;
                row["total_count"] = Math.Min(state.Count, mission.Require);
                row["achieved_message"] = "";
                JsonObject reward = new JsonObject();
                reward["reward_type"] = mission.RewardType;
                reward["reward_detail_id"] = mission.RewardDetailId;
                reward["reward_number"] = mission.RewardNumber;
                row["reward_list"] = new JsonArray(reward);
                missions.Add(row);
            }
            JsonArray achievements = new JsonArray();
            foreach (Achievement achievement in Achievements)
            {
                // the next level to receive, or the last when all are received
                int received = ReceivedLevel(user, achievement.Type);
                int level = Math.Min(received + 1, achievement.Requires.Length);
                int require = achievement.Requires[level - 1];
                JsonObject row = new JsonObject();
                row["achievement_type"] = achievement.Type;
                row["level"] = level;
                row["name"] = string.Format(achievement.Name, require);
                row["require_number"] = require;
                row["total_count"] = Math.Min(achievement.Count(user), require);
                row["is_received"] = received >= level;
                row["reward_type"] = achievement.RewardType;
                row["reward_detail_id"] = 0;
                row["reward_number"] = achievement.RewardNumber;
                achievements.Add(row);
            }
            JsonObject data = new JsonObject();
            data["user_mission_list"] = missions;
            data["user_achievement_list"] = achievements;
            data["mission_receive_type"] = user.MissionReceiveType;
            return data;
        }
    }
}
