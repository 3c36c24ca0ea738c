// Stand-in for the game server's gathering invites: a member invites a friend to the gathering,
// the friend sees the invite among those received and joins or rejects it, the inviter may cancel it.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        /// <summary>An invite to a gathering, from one of its members to a friend of theirs.</summary>
        public sealed class GatheringInviteState
        {
            public string Id = "";
            public string GatheringId = "";
            public int FromViewerId;
            public int ToViewerId;
        }

        private readonly List<GatheringInviteState> _gatheringInvites = new List<GatheringInviteState>();
        private int _nextGatheringInviteId = 1;

        private void AddGatheringInviteApis()
        {
            _sessionApis["gathering/friend_list"] = GatheringFriendList;
            _sessionApis["gathering/send_invite"] = SendGatheringInvite;
            _sessionApis["gathering/send_invite_list"] = SentGatheringInvites;
            _sessionApis["gathering/cancel_invite"] = CancelGatheringInvite;
            _sessionApis["gathering/receive_invite_list"] = ReceivedGatheringInvites;
            _sessionApis["gathering/reject_invite"] = RejectGatheringInvite;
        }

        /// <summary>The invites still open: their gathering held, the one invited not in it.</summary>
        private List<GatheringInviteState> OpenGatheringInvites()
        {
            lock (_gatherings)
            {
                _gatheringInvites.RemoveAll(invite =>
                {
                    GatheringState gathering = _gatherings.FirstOrDefault(g => g.Id == invite.GatheringId);
                    return gathering == null || gathering.Members.Contains(invite.ToViewerId) || gathering.MasterViewerId == invite.ToViewerId;
                });
                return _gatheringInvites.ToList();
            }
        }

        /// <summary>Whether the user has an invite to a gathering (my page's and the gathering's mark).</summary>
        public bool HasGatheringInvite(User user)
        {
            return OpenGatheringInvites().Any(invite => invite.ToViewerId == user.ViewerId);
        }

        /// <summary>gathering/friend_list: the user's friends, each with whether it is in the user's gathering and whether it is invited to it.</summary>
        private JsonObject GatheringFriendList(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            if (gathering == null)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            List<GatheringInviteState> invites = OpenGatheringInvites();
            JsonArray friends = new JsonArray();
            foreach (User friend in user.Friends.Select(id => _server.Users.Find(id)).Where(f => f != null))
            {
                JsonObject row = GuildUserRow(friend, user);
                row["is_join_gathering"] = gathering.Members.Contains(friend.ViewerId) || gathering.MasterViewerId == friend.ViewerId;
                row["is_invited"] = invites.Any(invite => invite.GatheringId == gathering.Id && invite.ToViewerId == friend.ViewerId);
                friends.Add(row);
            }
            JsonObject answer = Result(OK, user, null);
            answer["data"] = friends;
            return answer;
        }

        /// <summary>gathering/send_invite: target_viewer_id, a friend not in the gathering nor invited to it yet, invited.</summary>
        private JsonObject SendGatheringInvite(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            int target = request.Int("target_viewer_id");
            if (gathering == null || !user.Friends.Contains(target) || _server.Users.Find(target) == null
                || gathering.Members.Contains(target) || gathering.MasterViewerId == target
                || OpenGatheringInvites().Any(invite => invite.GatheringId == gathering.Id && invite.ToViewerId == target))
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            lock (_gatherings)
            {
                _gatheringInvites.Add(new GatheringInviteState { Id = (_nextGatheringInviteId++).ToString(), GatheringId = gathering.Id, FromViewerId = user.ViewerId, ToViewerId = target });
            }
            return Result(OK, user, null);
        }

        /// <summary>gathering/send_invite_list: the open invites of the user's gathering, each with the one invited.</summary>
        private JsonObject SentGatheringInvites(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            JsonArray list = new JsonArray();
            if (gathering != null)
            {
                foreach (GatheringInviteState invite in OpenGatheringInvites().Where(i => i.GatheringId == gathering.Id))
                {
                    User invited = _server.Users.Find(invite.ToViewerId);
                    if (invited != null)
                    {
                        list.Add(new JsonObject { ["id"] = invite.Id, ["user_info"] = GuildUserRow(invited, user) });
                    }
                }
            }
            return Result(OK, user, new JsonObject { ["invite_list"] = list });
        }

        /// <summary>gathering/cancel_invite: invite_id, an open invite of the user's gathering, withdrawn.</summary>
        private JsonObject CancelGatheringInvite(Request request, User user)
        {
            GatheringState gathering = GatheringOf(user);
            string id = request.Text("invite_id");
            lock (_gatherings)
            {
                int removed = gathering == null ? 0 : _gatheringInvites.RemoveAll(invite => invite.Id == id && invite.GatheringId == gathering.Id);
                return Result(removed > 0 ? OK : INVALID_PARAMETER, user, null);
            }
        }

        /// <summary>gathering/receive_invite_list: the open invites to the user, each with its gathering (and its owner).</summary>
        private JsonObject ReceivedGatheringInvites(Request request, User user)
        {
            JsonArray list = new JsonArray();
            foreach (GatheringInviteState invite in OpenGatheringInvites().Where(i => i.ToViewerId == user.ViewerId))
            {
                lock (_gatherings)
                {
                    GatheringState gathering = _gatherings.FirstOrDefault(g => g.Id == invite.GatheringId);
                    if (gathering != null)
                    {
                        list.Add(new JsonObject { ["id"] = invite.Id, ["gathering"] = GatheringDetail(gathering, user)["gathering"].DeepClone() });
                    }
                }
            }
            return Result(OK, user, new JsonObject { ["invite_list"] = list });
        }

        /// <summary>gathering/reject_invite: invite_id, an open invite to the user, rejected.</summary>
        private JsonObject RejectGatheringInvite(Request request, User user)
        {
            string id = request.Text("invite_id");
            lock (_gatherings)
            {
                int removed = _gatheringInvites.RemoveAll(invite => invite.Id == id && invite.ToViewerId == user.ViewerId);
                return Result(removed > 0 ? OK : INVALID_PARAMETER, user, null);
            }
        }
    }
}
