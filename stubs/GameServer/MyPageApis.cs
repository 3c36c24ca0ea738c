// Stand-in for the game server's my page: what the home screen shows of the user's state (name,
// presents waiting, mission rewards waiting, friend requests, the sealed arena, a battle left
// unfinished), the arenas, the lottery's banner, with the features this server has not (guilds,
// tournaments, other campaigns) answered as not there.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        private void AddMyPageApis()
        {
            _sessionApis.Add("mypage/index", MyPageIndex);
            _sessionApis.Add("mypage/refresh", MyPageIndex);
            _sessionApis.Add("mypage/finish_battle", MyPageFinishBattle);
        }

        /// <summary>The home screen's data (the refresh reads a part of the same).</summary>
        private JsonObject MyPageIndex(Request request, User user)
        {
            long now = Now();
            JsonObject data = new JsonObject();

            JsonObject userInfo = new JsonObject();
            userInfo["viewer_id"] = user.ViewerId;
            userInfo["name"] = user.Name;
            userInfo["last_bind_mobile_time"] = LastBindMobileTime(user);
            data["user_info"] = userInfo;

            data["unread_present_count"] = user.Presents.Count;
            data["unreceived_mission_reward_count"] = Missions.UnreceivedRewardCount(user);
            data["receive_friend_apply_count"] = user.ReceivedApplies.Count;
            data["friend_battle_invite_count"] = 0;

            // No guilds here.
            JsonObject guild = new JsonObject();
            guild["guild_id"] = null;
            guild["guild_room_message_id"] = null;
            guild["is_join_request"] = false;
            guild["is_invited"] = false;
            data["guild_notification"] = guild;

            data["is_backflow"] = false;
            data["user_customize_main"] = MainBackground(user);
            data["tutorial_cn_flag"] = false;
            data["feature_maintenance_list"] = new JsonArray();
            data["pre_release_status"] = 0;
            data["channel_switch"] = ChannelSwitch;
            data["is_battle_pass_period"] = IsBattlePassPeriod() ? 1 : 0;

            // The arenas: take two and the sealed arena, with the user's runs.
            JsonObject arena = new JsonObject();
            arena["two_pick"] = TwoPickMyPageInfo(user);
            data["arena_info"] = arena;
            data["is_arena_challenge_period"] = false;
            JsonObject sealedInfo = new JsonObject();
            sealedInfo["is_released"] = true;
            sealedInfo["is_join"] = user.Sealed.IsJoin ? 1 : 0;
            sealedInfo["crystal_cost"] = SEALED_CRYSTAL_COST;
            sealedInfo["rupy_cost"] = SEALED_RUPY_COST;
            sealedInfo["ticket_cost"] = SEALED_TICKET_COST;
            sealedInfo["crystal_daily_limit"] = 0;
            sealedInfo["crystal_daily_count"] = 0;
            sealedInfo["card_pack_id_list"] = SealedCardPackIdList();
            data["sealed_info"] = sealedInfo;

            data["colosseum_info"] = ColosseumInfo(now);
            data["is_available_colosseum_free_entry"] = ColosseumFreeEntry(user);

            // No tournaments here.
            JsonObject convention = new JsonObject();
            convention["is_join_tournament"] = false;
            convention["recent_start_date"] = null;
            convention["is_admin_watch_user"] = false;
            data["convention"] = convention;

            // A network battle the user was paired in and has not finished.
            data["unfinished_battle_exists"] = _server.Matching.Opponent(user.ViewerId) != null;
            data["battle_finish_wait_time"] = 0;

            // The server takes every friend request; it has no battle invitations.
            JsonObject config = new JsonObject();
            config["receive_invitation"] = 0;
            config["receive_invitation_in_battle"] = 0;
            config["receive_invitation_in_offline"] = 0;
            config["receive_friend_apply"] = 1;
            config["is_allow_send_adjust"] = 0;
            config["is_foil_preferred"] = 0;
            data["user_config"] = config;

            // The quests are open until the month's end, when the master points' period ends too.
            string monthEnd = PresentBox.ServerTimeText(MonthEnd(now));
            JsonObject quest = new JsonObject();
            quest["is_open"] = QuestStages.Length > 0;
            quest["name"] = "";
            quest["is_display_badge"] = false;
            quest["end_time"] = monthEnd;
            data["quest"] = quest;
            JsonObject masterPeriod = new JsonObject();
            masterPeriod["end_time"] = monthEnd;
            data["master_point_ranking_period"] = masterPeriod;

            JsonObject story = new JsonObject();
            story["is_display_ribbon"] = false;
            story["is_display_badge"] = false;
            data["story_notification"] = story;

            // The banners: the lottery's while its campaign runs, the battle pass's while its season does.
            data["banner"] = BattlePassBanners(LotteryBanners());

            JsonObject gathering = new JsonObject();
            gathering["matching_established_message"] = "";
            data["gathering_notification"] = gathering;
            data["gathering_info"] = GatheringMyPageInfo(user);
            return Result(OK, user, data);
        }

        /// <summary>
        /// Reaching my page ends the network battle the user left unfinished, as giving it up does;
        /// there is no result of it to show.
        /// </summary>
        private JsonObject MyPageFinishBattle(Request request, User user)
        {
            if (_server.Matching.Opponent(user.ViewerId) != null)
            {
                _server.Matching.Finish(user.ViewerId);
            }
            JsonObject data = new JsonObject();
            data["check_unfinished_battle"] = 0;
            return Result(OK, user, data);
        }

        /// <summary>The start of the next month in server time, as unix seconds.</summary>
        private static long MonthEnd(long now)
        {
            DateTimeOffset local = DateTimeOffset.FromUnixTimeSeconds(now).ToOffset(PresentBox.ServerZone);
            DateTimeOffset next = new DateTimeOffset(local.Year, local.Month, 1, 0, 0, 0, local.Offset).AddMonths(1);
            return next.ToUnixTimeSeconds();
        }
    }
}
