// Stand-in for the game server's missions: each user has a few missions at a time; what the user
// does on the server (logging in on a new day, receiving presents, making friends) counts toward
// them, and a mission done puts its reward in the present box and makes room for the next one.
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
            new Mission { Id = 5, Name = "Receive 20 presents", Kind = KIND_RECEIVE_PRESENT, Require = 20, RewardType = PresentBox.GOODS_RUPY, RewardNumber = 200 },
            new Mission { Id = 6, Name = "Make 3 friends", Kind = KIND_FRIEND, Require = 3, RewardType = PresentBox.GOODS_RUPY, RewardNumber = 300 },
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
                    state.Count += amount;
                    if (state.Count >= mission.Require)
                    {
                        PresentBox.Add(u, mission.RewardType, mission.RewardDetailId, mission.RewardNumber, REWARD_MESSAGE + mission.Name, now);
                        u.Missions.Remove(state);
                        Fill(u, mission.Id);
                    }
                }
            });
        }

        /// <summary>The rewards of cleared missions still waiting in the user's present box.</summary>
        public static int UnreceivedRewardCount(User user)
        {
            return user.Presents.Count(p => p.Message.StartsWith(REWARD_MESSAGE, StringComparison.Ordinal));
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
            JsonObject data = new JsonObject();
            data["user_mission_list"] = missions;
            return data;
        }
    }
}
