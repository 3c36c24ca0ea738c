// Stand-in for the game server's friends: a request waits with both players until the one asked
// approves or rejects it (or the sender cancels it), and approval makes the two friends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class Friends
    {
        public const int FRIEND_MAX = 50;
        public const int SEND_APPLY_MAX = 30;

        // The client's ErrorCode values.
        public const int FRIEND_NOT_FRIEND = 1557;
        public const int FRIEND_APPLY_NOT_FOUND = 1559;

        private readonly Server _server;
        private readonly Missions _missions;

        public Friends(Server server, Missions missions)
        {
            _server = server;
            _missions = missions;
        }

        public void AddApis(Dictionary<string, Func<Request, User, JsonObject>> apis)
        {
            apis["friend/info"] = Info;
            apis["friend/send_apply_info"] = SendApplyInfo;
            apis["friend/receive_apply_info"] = ReceiveApplyInfo;
            apis["friend/send_apply"] = SendApply;
            apis["friend/approve_apply"] = ApproveApply;
            apis["friend/reject_apply"] = RejectApply;
            apis["friend/cancel_apply"] = CancelApply;
            apis["friend/reject_friend"] = RejectFriend;
            apis["friend/search_user"] = SearchUser;
        }

        private JsonObject Info(Request request, User user)
        {
            JsonArray friends = new JsonArray();
            foreach (int id in user.Friends)
            {
                User friend = _server.Users.Find(id);
                if (friend != null)
                {
                    friends.Add(UserRow(friend, true));
                }
            }
            JsonObject data = new JsonObject();
            data["friends"] = friends;
            data["friend_count"] = user.Friends.Count;
            data["friend_max_count"] = FRIEND_MAX;
            return Apis.Result(Apis.OK, user, data);
        }

        private JsonObject SendApplyInfo(Request request, User user)
        {
            JsonObject data = new JsonObject();
            data["send_applies"] = ApplyRows(user.SentApplies);
            data["remaining_apply_count"] = SEND_APPLY_MAX - user.SentApplies.Count;
            data["send_apply_max_count"] = SEND_APPLY_MAX;
            return Apis.Result(Apis.OK, user, data);
        }

        private JsonObject ReceiveApplyInfo(Request request, User user)
        {
            JsonObject data = new JsonObject();
            data["receive_applies"] = ApplyRows(user.ReceivedApplies);
            data["approve_apply_count"] = FRIEND_MAX - user.Friends.Count;
            return Apis.Result(Apis.OK, user, data);
        }

        /// <summary>
        /// friend_id: a request to another player who is not a friend yet and has none from this
        /// one waiting, while the sender has requests left and room for a friend.
        /// </summary>
        private JsonObject SendApply(Request request, User user)
        {
            User target = _server.Users.Find(request.Int("friend_id"));
            if (target == null || target.ViewerId == user.ViewerId || user.Friends.Contains(target.ViewerId)
                || user.SentApplies.Any(a => a.ViewerId == target.ViewerId)
                || user.SentApplies.Count >= SEND_APPLY_MAX || user.Friends.Count >= FRIEND_MAX)
            {
                return Apis.Result(Apis.INVALID_PARAMETER, user, null);
            }
            long now = Apis.Now();
            _server.Users.Update(target, t =>
            {
                FriendApply received = new FriendApply { ApplyId = t.NextFriendApplyId++, ViewerId = user.ViewerId, CreatedAt = now };
                t.ReceivedApplies.Add(received);
                _server.Users.Update(user, u => u.SentApplies.Add(new FriendApply { ApplyId = received.ApplyId, ViewerId = t.ViewerId, CreatedAt = now }));
            });
            return Apis.Result(Apis.OK, user, null);
        }

        /// <summary>apply_id of a request to this player: the two become friends while both have room.</summary>
        private JsonObject ApproveApply(Request request, User user)
        {
            FriendApply apply = user.ReceivedApplies.FirstOrDefault(a => a.ApplyId == request.Int("apply_id"));
            User sender = apply != null ? _server.Users.Find(apply.ViewerId) : null;
            if (sender == null)
            {
                return Apis.Result(FRIEND_APPLY_NOT_FOUND, user, null);
            }
            if (user.Friends.Count >= FRIEND_MAX || sender.Friends.Count >= FRIEND_MAX)
            {
                return Apis.Result(Apis.INVALID_PARAMETER, user, null);
            }
            RemoveApply(sender, user, apply.ApplyId);
            _server.Users.Update(user, u => u.Friends.Add(sender.ViewerId));
            _server.Users.Update(sender, s => s.Friends.Add(user.ViewerId));
            _missions.Progress(user, Missions.KIND_FRIEND, 1);
            _missions.Progress(sender, Missions.KIND_FRIEND, 1);
            return Apis.Result(Apis.OK, user, null);
        }

        private JsonObject RejectApply(Request request, User user)
        {
            FriendApply apply = user.ReceivedApplies.FirstOrDefault(a => a.ApplyId == request.Int("apply_id"));
            if (apply == null)
            {
                return Apis.Result(FRIEND_APPLY_NOT_FOUND, user, null);
            }
            RemoveApply(_server.Users.Find(apply.ViewerId), user, apply.ApplyId);
            return Apis.Result(Apis.OK, user, null);
        }

        /// <summary>apply_id of a request this player sent: it is taken back.</summary>
        private JsonObject CancelApply(Request request, User user)
        {
            FriendApply apply = user.SentApplies.FirstOrDefault(a => a.ApplyId == request.Int("apply_id"));
            if (apply == null)
            {
                return Apis.Result(FRIEND_APPLY_NOT_FOUND, user, null);
            }
            RemoveApply(user, _server.Users.Find(apply.ViewerId), apply.ApplyId);
            return Apis.Result(Apis.OK, user, null);
        }

        /// <summary>friend_id: the two are friends no more.</summary>
        private JsonObject RejectFriend(Request request, User user)
        {
            int friendId = request.Int("friend_id");
            if (!user.Friends.Contains(friendId))
            {
                return Apis.Result(FRIEND_NOT_FRIEND, user, null);
            }
            _server.Users.Update(user, u => u.Friends.Remove(friendId));
            User friend = _server.Users.Find(friendId);
            if (friend != null)
            {
                _server.Users.Update(friend, f => f.Friends.Remove(user.ViewerId));
            }
            return Apis.Result(Apis.OK, user, null);
        }

        /// <summary>search_viewer_id: that player as a row, or an empty user_info when there is none.</summary>
        private JsonObject SearchUser(Request request, User user)
        {
            User found = _server.Users.Find(request.Int("search_viewer_id"));
            JsonObject data = new JsonObject();
            data["user_info"] = found != null ? UserRow(found, user.Friends.Contains(found.ViewerId)) : new JsonObject();
            return Apis.Result(Apis.OK, user, data);
        }

        /// <summary>Takes a request away from both its sender and the one asked (either may be gone).</summary>
        private void RemoveApply(User sender, User receiver, int applyId)
        {
            if (sender != null && receiver != null)
            {
                _server.Users.Update(sender, s => s.SentApplies.RemoveAll(a => a.ApplyId == applyId && a.ViewerId == receiver.ViewerId));
            }
            if (receiver != null && sender != null)
            {
                _server.Users.Update(receiver, r => r.ReceivedApplies.RemoveAll(a => a.ApplyId == applyId && a.ViewerId == sender.ViewerId));
            }
        }

        internal JsonObject UserRow(User other, bool isFriend)
        {
            JsonObject row = new JsonObject();
            row["viewer_id"] = other.ViewerId;
            row["name"] = other.Name;
            row["country_code"] = "";
            row["rank"] = RankOf(other);
            row["emblem_id"] = other.EmblemId;
            row["degree_id"] = other.DegreeId;
            row["honour_id"] = 0;
            row["is_friend"] = isFriend;
            row["last_play_time"] = PresentBox.ServerTimeText(other.LastLoginAt);
            row["new_msg_num"] = 0;
            return row;
        }

        private JsonArray ApplyRows(List<FriendApply> applies)
        {
            JsonArray rows = new JsonArray();
            foreach (FriendApply apply in applies)
            {
                User other = _server.Users.Find(apply.ViewerId);
                if (other == null)
                {
                    continue;
                }
                JsonObject row = new JsonObject();
                row["id"] = apply.ApplyId;
                row["viewer_id"] = other.ViewerId;
                row["name"] = other.Name;
                row["country_code"] = "";
                row["rank"] = RankOf(other);
                row["emblem_id"] = other.EmblemId;
                row["degree_id"] = other.DegreeId;
                row["last_play_time"] = PresentBox.ServerTimeText(other.LastLoginAt);
                row["create_time"] = PresentBox.ServerTimeText(apply.CreatedAt);
                rows.Add(row);
            }
            return rows;
        }

        private static int RankOf(User user)
        {
            RankState rank;
            return user.Ranks.TryGetValue(Apis.FORMAT_ROTATION, out rank) ? rank.Rank : 1;
        }
    }
}
