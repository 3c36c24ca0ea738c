// Stand-in for the game server's APIs: each answers in the shape the client's task reads, from the
// user's kept state and the request's parameters.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        // result_code values (the client's CuteNetworkDefine.ApiResultCode).
        public const int OK = 1;
        public const int SESSION_ERROR = 201;
        public const int INVALID_PARAMETER = 1001;
        public const int NAME_INVALID = 10001;

        public const int NAME_MAX_LENGTH = 12;

        // The current terms; a user who agreed to an older one is asked again.
        public const int TOS_ID = 1;
        public const int POLICY_ID = 1;
        public const int KOR_AUTHORITY_ID = 1;

        // Agreement states of the start check.
        public const int AGREEMENT_NOT_YET = 0;
        public const int AGREEMENT_AGREED = 1;

        // Tutorial step at which the tutorial counts as done.
        public const int TUTORIAL_CLEAR_STEP = 100;

        // Format codes: the client's Format value plus one.
        public const int FORMAT_ROTATION = 1;
        public const int FORMAT_UNLIMITED = 2;
        public const int FORMAT_ALL = 101;
        public static readonly int[] RANKED_FORMATS = { FORMAT_ROTATION, FORMAT_UNLIMITED };

        // The classes a user plays (the client's CardBasePrm.ClanType ELF to NEMESIS).
        public const int CLASS_ID_MIN = 1;
        public const int CLASS_ID_MAX = 8;

        // Cards of one deck.
        public const int DECK_CARD_NUM = 40;

        // The channel's optional functions (the client's OpenFlagType, one bit each): here the
        // crystal shop (RECHARGE_FLAG, bit 3), the customer service page (GAME_WIZARD_FLAG, bit 11),
        // the offline fast tournaments (OC_FLAG, bit 24), the exchanges of the shop (EXCHANGE_FLAG, bit 25),
        // the login on PC (PC_PLATFORM_LOGIN_FLAG, bit 34), the offline tournaments' schedule
        // (COMPETITION_SCHEDULE_FLAG, bit 41), the anti-addiction checks (ANTI_ADDICTION_FLAG, bit 43)
        // and my page's customization (CUSTOMIZE_MAIN_FLAG, bit 47).
        public const long CHANNEL_SWITCH = 1L << 3 | 1L << 11 | 1L << 24 | 1L << 25 | 1L << 34 | 1L << 41 | 1L << 43 | 1L << 47;

        // The id of this game server (a number, as the client reads it).
        public const string GAME_ID = "1";

        private const int SAUTH_CODE_OK = 200;
        private const int SAUTH_CODE_AUTH_FAIL = 401;

        private readonly Server _server;
        private readonly PresentBox Presents;
        private readonly Missions Missions;
        private readonly Friends Friends;
        private readonly BattleFinish Finishes;
        private readonly Dictionary<string, Func<Request, User, JsonObject>> _sessionApis;

        public Apis(Server server)
        {
            _server = server;
            Missions = new Missions(server);
            Presents = new PresentBox(server, Missions);
            Friends = new Friends(server, Missions);
            Finishes = new BattleFinish(server);
            _sessionApis = new Dictionary<string, Func<Request, User, JsonObject>>()
            {
                { "game_start_check", GameStartCheck },
                { "check/accept_agreement", AcceptAgreement },
                { "load/index", Load },
                { "immutable_data/card_master", CardMaster },
                { "download_time/start", DownloadStart },
                { "download_time/end", DownloadFinish },
                { "account/update_name", UpdateName },
                { "account/get_zenvalor_used_name", UsedName },
                { "tutorial/update", TutorialUpdate },
                { "tutorial/update_action", TutorialUpdateAction },
                { "tool/loadtext", (request, user) => Result(OK, user, new JsonObject()) },  // no texts for the loading screen
                { "deck/my_list", DeckMyList },
                { "deck/info", DeckInfo },
                { "open_room/create_room", CreateRoom },
                { "open_room/enter_room", EnterRoom },
                { "battle/get_recovery_params", RecoveryParams },
                { "battle/abort_recovery", AbortRecovery },
                { "gift/top", Presents.Top },
                { "gift/receive_gift", Presents.Receive },
            };
            AddShopApis();
            AddPurchaseInfoApis();
            AddSealedApis();
            AddColosseumApis();
            AddArenaApis();
            AddTwoPickApis();
            AddQuestApis();
            AddScreenApis();
            AddMyPageApis();
            AddPracticeApis();
            AddStoryApis();
            AddSocialApis();
            AddSettingsApis();
            AddGuideApis();
            AddEventApis();
            AddActivityApis();
            AddBackFlowApis();
            AddFriendRecruitApis();
            AddShareEventApis();
            AddBattlePassApis();
            AddSpotCardApis();
            AddRoomApis();
            AddRoomTwoPickApis();
            AddRoomDisconnectApis();
            AddRoomWatchApis();
            AddMyScreensApis();
            AddGatheringApis();
            AddGatheringWatchApis();
            AddGatheringInviteApis();
            Missions.AddApis(_sessionApis);
            Friends.AddApis(_sessionApis);
            Finishes.AddApis(_sessionApis);
            AddOfflineTournamentApis();
            AddOcWatchApis();
            AddOcScheduleApis();
            AddPhoneBindApis();
            AddGatheringMemberApis();
            AddTutorialApis();
            AddScreenDialogApis();
            AddRecoveryApis();
            foreach (string queue in new[] { "rotation_rank_battle", "unlimited_rank_battle", "rotation_free_battle", "unlimited_free_battle", "pre_rotation_free_battle", "open_room_battle" })
            {
                string name = queue;
                _sessionApis[name + "/do_matching"] = (request, user) => DoMatching(request, user, name);
            }
            _server.Matching.DefaultDeck = DefaultDeck;
        }

        /// <summary>
        /// do_matching: waiting (3003) until a second player of the same API comes, then the
        /// battle id and where its node server is (3004; 3007 for the one who waited); the deck
        /// played is the one given, else the user's of deck_no.
        /// </summary>
        private JsonObject DoMatching(Request request, User user, string queue, Deck deck = null)
        {
            Matchmaking.Entry entry = queue == "open_room_battle" ? _server.Matching.Find(user.ViewerId) : _server.Matching.DoMatching(user, queue, request.Int("deck_no"), deck);
            JsonObject data = new JsonObject();
            bool matched = entry != null && entry.BattleId != null && _server.Matching.Opponent(user.ViewerId) != null;
            if (matched && queue == "open_room_battle")
            {
                // the room's next battle begins
                entry.BattleOver = false;
            }
            data["matching_state"] = !matched ? Matchmaking.MATCHING_WAITING : entry.IsOwner ? Matchmaking.MATCHING_SUCCEEDED_OWNER : Matchmaking.MATCHING_SUCCEEDED;
            data["timeout_period"] = Matchmaking.TIMEOUT_PERIOD;
            data["retry_period"] = Matchmaking.RETRY_PERIOD;
            if (matched)
            {
                data["battle_id"] = entry.BattleId;
                data["node_server_url"] = "ws://" + _server.HostAndPort;
                // a room's battle not yet begun waits (the client's Matching_Room.GAME_STATE.WAIT); others load
                data["battle_state"] = queue == "open_room_battle" ? 0 : 1;
            }
            return Result(OK, user, data);
        }

        private JsonObject CreateRoom(Request request, User user)
        {
            Matchmaking.Entry entry = _server.Matching.CreateRoom(user, request.Int("deck_no"));
            entry.BattleType = request.Int("battle_type");
            entry.DeckFormat = request.Int("deck_format");
            entry.Rule = request.Int("battle_rule");
            entry.TwoPickType = request.Int("two_pick_type");
            entry.CanWatch = request.Int("can_friend_watch") == 1 || request.Int("can_guild_watch") == 1;
            JsonObject data = new JsonObject();
            // The room is known by its battle id: the client enters it by that id (room_id).
            data["battle_id"] = entry.BattleId;
            data["room_id"] = entry.BattleId;
            data["display_room_id"] = entry.BattleId;
            data["is_invitation_user"] = 0;
            data["is_enabled_all_card"] = 0;
            data["node_server_url"] = "ws://" + _server.HostAndPort;
            return Result(OK, user, data);
        }

        /// <summary>Enters a room by its battle id: the owner's info, or result_reason 1 for no such room.</summary>
        private JsonObject EnterRoom(Request request, User user)
        {
            string battleId = request.Text("room_id");
            if (string.IsNullOrEmpty(battleId))
            {
                battleId = request.Text("battle_id");
            }
            Matchmaking.Entry entry = _server.Matching.EnterRoom(user, battleId, request.Int("deck_no"));
            JsonObject data = new JsonObject();
            data["result_reason"] = entry == null ? 1 : 0;
            data["guild_id"] = 0;
            data["oppo_guild_id"] = 0;
            if (entry != null)
            {
                Matchmaking.Entry owner = _server.Matching.Opponent(user.ViewerId);
                User ownerUser = _server.Users.Find(owner.ViewerId);
                JsonObject oppo = new JsonObject();
                oppo["oppoId"] = owner.ViewerId;
                oppo["battlePoint"] = 0;
                oppo["degreeId"] = 0;
                oppo["emblemId"] = 0;
                oppo["honourId"] = 0;
                oppo["country_code"] = "";
                oppo["rank"] = 1;
                oppo["max_rank"] = 1;
                oppo["userName"] = ownerUser != null ? ownerUser.Name : "";
                oppo["isOfficial"] = 0;
                data["oppo_info"] = oppo;
                data["is_friend"] = 0;
                data["battle_type"] = owner.BattleType;
                data["deck_format"] = owner.DeckFormat;
                data["rule"] = owner.Rule;
                data["two_pick_type"] = owner.TwoPickType;
                data["battle_id"] = battleId;
                data["node_server_url"] = "ws://" + _server.HostAndPort;
            }
            return Result(OK, user, data);
        }

        /// <summary>
        /// The battle the user left unfinished, to go back to: its id and node, the seed and field,
        /// who went first, both players and the user's deck, and how far the node had gone with the
        /// user (what it sent, what it had from it, whether the mulligans and the deal were done).
        /// Empty when there is no such battle.
        /// </summary>
        private JsonObject RecoveryParams(Request request, User user)
        {
            JsonObject data = new JsonObject();
            Matchmaking.Entry entry = _server.Matching.Find(user.ViewerId);
            Matchmaking.Entry opponent = _server.Matching.Opponent(user.ViewerId);
            if (entry == null || opponent == null || entry.BattleOver)
            {
                return Result(OK, user, data);
            }
            JsonObject self = _server.Matching.PlayerInfo(user.ViewerId);
            JsonObject oppo = _server.Matching.PlayerInfo(opponent.ViewerId);
            NodeBattles.Progress progress = _server.Battles.FindProgress(user.ViewerId);
            data["battle_id"] = entry.BattleId;
            data["node_server_url"] = "ws://" + _server.HostAndPort;
            data["seed"] = entry.Seed;
            data["field_id"] = Matchmaking.FIELD_ID;
            data["first_turn"] = progress != null ? progress.FirstViewerId : (entry.IsOwner ? user.ViewerId : opponent.ViewerId);
            data["deck"] = self["deck"].DeepClone();
            data["deck_format"] = Math.Max(0, entry.Deck.Format - 1);
            data["viewer_id"] = user.ViewerId;
            data["name"] = user.Name;
            data["chara_id"] = self["charaId"].DeepClone();
            data["class_id"] = self["classId"].DeepClone();
            data["sleeve_id"] = self["sleeveId"].DeepClone();
            data["rank"] = self["rank"] != null ? self["rank"].DeepClone() : 1;
            data["opponent_viewer_id"] = opponent.ViewerId;
            data["opponent_name"] = oppo["name"].DeepClone();
            data["opponent_chara_id"] = oppo["charaId"].DeepClone();
            data["opponent_class_id"] = oppo["classId"].DeepClone();
            data["opponent_sleeve_id"] = oppo["sleeveId"].DeepClone();
            data["opponent_rank"] = oppo["rank"] != null ? oppo["rank"].DeepClone() : 1;
            data["opponent_battle_point"] = oppo["battlePoint"] != null ? oppo["battlePoint"].DeepClone() : 0;
            data["is_owner"] = entry.IsOwner ? 1 : 0;
            data["play_seq"] = progress != null ? progress.ReceivedCount : 0;
            data["pub_seq"] = progress != null ? progress.LastPubSeq : 0;
            data["is_mulligan_end"] = progress != null && progress.IsMulliganEnd ? 1 : 0;
            data["is_received_deal"] = progress != null && progress.IsReceivedDeal ? 1 : 0;
            return Result(OK, user, data);
        }

        /// <summary>The unfinished battle is given up: the user leaves it (a loss, as a retire).</summary>
        private JsonObject AbortRecovery(Request request, User user)
        {
            _server.Matching.Finish(user.ViewerId);
            return Result(OK, user, new JsonObject());
        }

        /// <summary>The answer to a request, or null for an API this server does not have.</summary>
        public JsonObject Answer(Request request)
        {
            switch (request.Api)
            {
                case "pre_sign_up_check":
                    return PreSignUpCheck(request);
                case "sign_up":
                    return SignUp(request);
                case "sdk_sign_up":
                    return SdkSignUp(request);
                case "check/click_game":
                    return ChannelFunction(request);
                case "rank_battle/add_client_log":
                case "rank_battle/add_all_client_log":
                case "rank_battle/add_last_turn_log":
                    return ClientLog(request);
                case Billing.CHARGE_PATH + "query_product":
                    return _server.Billing.ProductList();
            }
            Func<Request, User, JsonObject> api;
            if (!_sessionApis.TryGetValue(request.Api, out api))
            {
                return null;
            }
            User user = _server.Users.Find(request.ViewerId);
            if (user == null || user.Udid != request.Udid || user.SessionId != request.SessionId)
            {
                return Result(SESSION_ERROR, null, null);
            }
            return api(request, user);
        }

        internal static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>An answer: data_headers (result code, server time, the user's session) and data.</summary>
        internal static JsonObject Result(int resultCode, User user, JsonObject data)
        {
            JsonObject headers = new JsonObject();
            headers["result_code"] = resultCode;
            headers["servertime"] = Now();
            if (user != null)
            {
                headers["viewer_id"] = user.ViewerId;
                headers["short_udid"] = user.ShortUdid;
                headers["udid"] = user.Udid;
                headers["sid"] = user.SessionId;
            }
            JsonObject answer = new JsonObject();
            answer["data_headers"] = headers;
            answer["data"] = data ?? new JsonObject();
            return answer;
        }

        private JsonObject PreSignUpCheck(Request request)
        {
            if (request.Text("login_channel") == "" || request.Text("app_channel") == "" || request.Text("platform") == "")
            {
                return Result(INVALID_PARAMETER, null, null);
            }
            return Result(OK, null, null);
        }

        /// <summary>
        /// A new user starts with the starter cards of the card master, every class at level 1
        /// and the lowest rank of each ranked format (or the rank NewUserRank sets).
        /// </summary>
        private void FirstSetup(User user)
        {
            user.TutorialStep = _server.NewUserTutorialStep;
            user.CreatedAt = user.LastLoginAt = user.CreatedAt - NewUserDaysAway * BACK_FLOW_DAY_SECONDS;
            user.Crystal = NewUserCrystals;
            user.Rupy = 0;
            for (int classId = CLASS_ID_MIN; classId <= CLASS_ID_MAX; classId++)
            {
                user.Classes[classId] = new ClassState();
            }
            foreach (int format in RANKED_FORMATS)
            {
                user.Ranks[format] = NewUserRankState();
            }
            JsonArray cards = ReadCardMaster()["card_list"] as JsonArray;
            if (cards == null)
            {
                return;
            }
            foreach (JsonNode card in cards)
            {
                int starter = card["starter_count"] == null ? 0 : (int)card["starter_count"];
                if (starter > 0)
                {
                    user.Cards[(int)card["card_id"]] = starter;
                }
            }
        }

        private JsonObject SignUp(Request request)
        {
            if (request.Udid == "")
            {
                return Result(INVALID_PARAMETER, null, null);
            }
            User user = _server.Users.SignUp(request.Udid, FirstSetup);
            _server.Users.Update(user, u =>
            {
                u.DeviceName = request.Text("device_name");
                u.AppVersion = request.Text("app_version");
            });
            return Result(OK, user, null);
        }

        /// <summary>
        /// Sign-in through the account service: its session token stands for a signed-in account
        /// (debug logins, flag 1 or 2, need none).
        /// </summary>
        private JsonObject SdkSignUp(Request request)
        {
            string udid = request.Udid != "" ? request.Udid : request.Text("udid");
            if (udid == "")
            {
                return Result(INVALID_PARAMETER, null, null);
            }
            int debugFlag = request.Int("debug_flag");
            bool isDebugLogin = debugFlag == 1 || debugFlag == 2;
            if (!isDebugLogin && request.Text("sessionid") == "")
            {
                JsonObject failed = new JsonObject();
                failed["sauth_code"] = SAUTH_CODE_AUTH_FAIL;
                return Result(OK, null, failed);
            }
            SignInAccount(request, udid, isDebugLogin);
            User user = _server.Users.SignUp(udid, FirstSetup);
            _server.Users.Update(user, u =>
            {
                u.Uid = request.Text("uid");
                u.DeviceName = request.Text("device_model");
                u.AppVersion = request.Text("app_ver");
            });

            string appAddress = "http://" + _server.HostAndPort + Server.AppPath;
            JsonObject data = new JsonObject();
            data["sauth_code"] = SAUTH_CODE_OK;
            data["aid"] = user.ViewerId;
            // The account's name: the account id at its channel (debug logins: the viewer id).
            data["username"] = isDebugLogin ? user.ViewerId.ToString() : user.Uid + "@" + request.Text("login_channel");
            data["gid"] = GAME_ID;
            // The payment channel's server: its product list is at charge_url + "query_product".
            data["charge_url"] = appAddress + Billing.CHARGE_PATH;
            data["get_orderId_url"] = "";
            data["env_secret_key"] = "";
            data["gm_token_url"] = "";
            data["queue_url"] = QueueUrl;
            data["dabaike_url"] = "";
            data["announcement_url"] = "";
            data["live_video_url"] = "";
            data["channel_switch"] = ChannelSwitch;
            data["fake_pay"] = 0;
            data["realname_status"] = 1;
            data["access_token"] = user.SessionId;
            data["refresh_token"] = user.SessionId;
            data["expires_in"] = Now() + 86400;
            data["information_web"] = appAddress + "information";
            JsonObject answer = Result(OK, user, data);
            answer["data_headers"]["resource_flag"] = 1;
            return answer;
        }

        /// <summary>
        /// The channel's settings, asked before sign-in: its optional functions, the information
        /// page and whether login is open (login_limited 0).
        /// </summary>
        private JsonObject ChannelFunction(Request request)
        {
            if (request.Text("app_channel") == "" && request.Text("platform") == "")
            {
                return Result(INVALID_PARAMETER, null, null);
            }
            JsonObject data = new JsonObject();
            data["channel_switch"] = ChannelSwitch;
            data["information_web"] = "http://" + _server.HostAndPort + Server.AppPath + "information";
            data["login_limited"] = 0;
            return Result(OK, null, data);
        }

        /// <summary>
        /// The client's logs (trace, alert and settings logs), sent also before sign-up: kept with
        /// the viewer id they came with.
        /// </summary>
        private JsonObject ClientLog(Request request)
        {
            _server.ClientLogs.Add(request.ViewerId, request.Api, request.Text("log") + request.Text("last_log") + request.Text("setting_log"));
            return Result(OK, null, null);
        }

        private JsonObject GameStartCheck(Request request, User user)
        {
            JsonObject data = new JsonObject();
            data["transition_account_data"] = new JsonArray();
            data["now_tutorial_step"] = user.TutorialStep;
            data["is_set_transition_password"] = false;
            data["tos_state"] = user.TosAgreedId == TOS_ID ? AGREEMENT_AGREED : AGREEMENT_NOT_YET;
            data["policy_state"] = user.PolicyAgreedId == POLICY_ID ? AGREEMENT_AGREED : AGREEMENT_NOT_YET;
            data["kor_authority_state"] = user.KorAuthorityAgreedId == KOR_AUTHORITY_ID ? AGREEMENT_AGREED : AGREEMENT_NOT_YET;
            data["tos_id"] = TOS_ID;
            data["policy_id"] = POLICY_ID;
            data["kor_authority_id"] = KOR_AUTHORITY_ID;
            return Result(OK, user, data);
        }

        /// <summary>agreement_type 1 terms, 2 privacy policy, 3 Korean authority; the id must be the current one.</summary>
        private JsonObject AcceptAgreement(Request request, User user)
        {
            int type = request.Int("agreement_type");
            int id = request.Int("agreement_id");
            int current = type == 1 ? TOS_ID : type == 2 ? POLICY_ID : type == 3 ? KOR_AUTHORITY_ID : -1;
            if (current < 0 || id != current)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u =>
            {
                if (type == 1) u.TosAgreedId = id;
                else if (type == 2) u.PolicyAgreedId = id;
                else u.KorAuthorityAgreedId = id;
            });
            return Result(OK, user, null);
        }

        /// <summary>
        /// The user's data: account, tutorial, goods, cards, decks, the login bonus given with this
        /// load, and whether the client's card master (card_master_hash) is the current one.
        /// </summary>
        private JsonObject Load(Request request, User user)
        {
            string hash = CardMasterHash();
            JsonObject data = new JsonObject();

            JsonObject userInfo = new JsonObject();
            userInfo["viewer_id"] = user.ViewerId;
            userInfo["name"] = user.Name;
            userInfo["create_time"] = user.CreatedAt;
            userInfo["last_login_time"] = user.LastLoginAt;
            userInfo["selected_emblem_id"] = user.EmblemId;
            userInfo["selected_degree_id"] = user.DegreeId;
            data["user_info"] = userInfo;

            JsonObject tutorial = new JsonObject();
            tutorial["viewer_id"] = user.ViewerId;
            tutorial["tutorial_step"] = user.TutorialStep;
            data["user_tutorial"] = tutorial;

            data["user_crystal_count"] = user.Crystal;
            data["user_rupy_count"] = user.Rupy;
            data["user_red_ether_count"] = user.RedEther;

            JsonArray cards = new JsonArray();
            foreach (KeyValuePair<int, int> card in user.Cards)
            {
                JsonObject row = new JsonObject();
                row["card_id"] = card.Key;
                row["number"] = card.Value;
                cards.Add(row);
            }
            data["user_card_list"] = cards;

            JsonArray items = new JsonArray();
            foreach (KeyValuePair<int, int> item in user.Items)
            {
                JsonObject row = new JsonObject();
                row["item_id"] = item.Key;
                row["number"] = item.Value;
                items.Add(row);
            }
            data["user_item_list"] = items;

            JsonArray classes = new JsonArray();
            foreach (KeyValuePair<int, ClassState> chara in user.Classes)
            {
                JsonObject row = new JsonObject();
                row["class_id"] = chara.Key;
                row["level"] = chara.Value.Level;
                row["exp"] = chara.Value.Exp;
                row["leader_skin_id"] = chara.Value.LeaderSkinId;
                classes.Add(row);
            }
            data["user_class_list"] = classes;

            JsonObject ranks = new JsonObject();
            foreach (KeyValuePair<int, RankState> rank in user.Ranks)
            {
                JsonObject row = new JsonObject();
                row["rank"] = rank.Value.Rank;
                row["battle_point"] = rank.Value.BattlePoint;
                row["master_point"] = rank.Value.MasterPoint;
                row["max_successive_win_number"] = rank.Value.MaxSuccessiveWin;
                ranks[rank.Key.ToString()] = row;
            }
            data["user_rank"] = ranks;

            data["rank_info"] = BattleFinish.RankMaster();
            data["battle_pass_level_info"] = BattlePassLevelInfo();

            JsonArray fields = new JsonArray();
            foreach (string field in user.OpenBattleFieldIds)
            {
                fields.Add(field);
            }
            data["open_battle_field_id_list"] = fields;

            // 1 while a network battle of the user is paired and not finished: the client offers
            // to go back to it (battle/get_recovery_params) or give it up (battle/abort_recovery).
            data["battle_recovery_status"] = _server.Matching.InBattle(user.ViewerId) ? 1 : 0;

            // The emblem and degree shown for one the master does not know (a new user's own).
            data["default_emblem_id"] = new User().EmblemId;
            data["default_degree_id"] = new User().DegreeId;

            // Every card set of the card master is in rotation here.
            JsonArray rotationSets = new JsonArray();
            foreach (int cardSetId in CardSetIds())
            {
                rotationSets.Add(cardSetId);
            }
            data["rotation_card_set_id_list"] = rotationSets;

            data["user_deck_list"] = DeckRows(user, 0);

            // The day's login bonus is given with the first load of the day, and shown then.
            if (Presents.GiveDailyLoginBonus(user, Now()))
            {
                data["login_bonus"] = PresentBox.LoginBonusData(user);
            }

            JsonObject update = new JsonObject();
            update["card_master_hash"] = hash;
            update["is_update"] = request.Text("card_master_hash") != hash;
            data["card_master_update_info"] = update;
            return Result(OK, user, data);
        }

        /// <summary>The card master as the client reads it: gzip-packed JSON in base64, with its hash.</summary>
        private JsonObject CardMaster(Request request, User user)
        {
            byte[] json = File.ReadAllBytes(CardMasterPath());
            byte[] packed;
            using (MemoryStream output = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(output, CompressionLevel.Optimal, true))
                {
                    gzip.Write(json, 0, json.Length);
                }
                packed = output.ToArray();
            }
            JsonObject data = new JsonObject();
            data["card_master"] = Convert.ToBase64String(packed);
            data["card_master_hash"] = CardMasterHash();
            return Result(OK, user, data);
        }

        /// <summary>
        /// The user's decks of a format (deck_format, a format code), or with the code for all
        /// formats the rotation and unlimited decks apart.
        /// </summary>
        private JsonObject DeckMyList(Request request, User user)
        {
            int format = request.Int("deck_format");
            JsonObject data = new JsonObject();
            if (format == FORMAT_ALL)
            {
                data["user_deck_rotation"] = DeckRows(user, FORMAT_ROTATION);
                data["user_deck_unlimited"] = DeckRows(user, FORMAT_UNLIMITED);
            }
            else
            {
                data["user_deck"] = DeckRows(user, format);
            }
            data["maintenance_card_list"] = new JsonArray();
            return Result(OK, user, data);
        }

        /// <summary>
        /// The deck list: the user's decks of the format (for all formats, the rotation and
        /// unlimited decks apart), with the trial and default decks, of which this server has
        /// none.
        /// </summary>
        private JsonObject DeckInfo(Request request, User user)
        {
            JsonObject data = DeckMyList(request, user)["data"].AsObject();
            data["trial_deck_list"] = new JsonArray();
            data["default_deck_list"] = DefaultDecks();
            return Result(OK, user, data.DeepClone().AsObject());
        }

        /// <summary>
        /// The default deck of each class that has cards in the card master: up to three of each
        /// of its class's and the neutral cards, DECK_CARD_NUM at most.
        /// </summary>
        private JsonArray DefaultDecks()
        {
            JsonArray decks = new JsonArray();
            JsonArray cards = ReadCardMaster()["card_list"] as JsonArray ?? new JsonArray();
            for (int classId = CLASS_ID_MIN; classId <= CLASS_ID_MAX; classId++)
            {
                JsonArray ids = new JsonArray();
                foreach (int clan in new[] { classId, 0 })
                {
                    foreach (JsonNode card in cards)
                    {
                        int cardClan = card["clan"] == null ? 0 : (int)card["clan"];
                        for (int copy = 0; copy < 3 && cardClan == clan && ids.Count < DECK_CARD_NUM; copy++)
                        {
                            ids.Add((int)card["card_id"]);
                        }
                    }
                    if (ids.Count == 0)
                    {
                        break;
                    }
                }
                if (ids.Count == 0)
                {
                    continue;
                }
                JsonObject row = new JsonObject();
                row["deck_no"] = DEFAULT_DECK_NO_OFFSET + classId;
                row["deck_format"] = FORMAT_ROTATION;
                row["class_id"] = classId;
                row["deck_name"] = "";
                row["sleeve_id"] = 0;
                row["leader_skin_id"] = 0;
                row["card_id_array"] = ids;
                row["is_complete_deck"] = ids.Count == DECK_CARD_NUM;
                decks.Add(row);
            }
            return decks;
        }

        /// <summary>A default deck's number: its class's id after this (the client finds a class's default deck so).</summary>
        public const int DEFAULT_DECK_NO_OFFSET = 90;

        /// <summary>The default deck of that number (its class's), as DefaultDecks gives it; null when there is none.</summary>
        private Deck DefaultDeck(int deckNo)
        {
            foreach (JsonNode row in DefaultDecks())
            {
                if ((int)row["deck_no"] == deckNo)
                {
                    List<int> ids = new List<int>();
                    foreach (JsonNode id in row["card_id_array"].AsArray())
                    {
                        ids.Add((int)id);
                    }
                    return new Deck { DeckNo = deckNo, ClassId = (int)row["class_id"], Format = (int)row["deck_format"], CardIds = ids };
                }
            }
            return null;
        }

        /// <summary>The user's decks as the client reads them; format 0 takes every format.</summary>
        private static JsonArray DeckRows(User user, int format)
        {
            JsonArray decks = new JsonArray();
            foreach (Deck deck in user.Decks)
            {
                if (format != 0 && deck.Format != format)
                {
                    continue;
                }
                JsonObject row = new JsonObject();
                row["deck_no"] = deck.DeckNo;
                row["deck_format"] = deck.Format;
                row["class_id"] = deck.ClassId;
                row["deck_name"] = deck.Name;
                row["sleeve_id"] = deck.SleeveId;
                row["leader_skin_id"] = deck.LeaderSkinId;
                JsonArray ids = new JsonArray();
                foreach (int id in deck.CardIds)
                {
                    ids.Add(id);
                }
                row["card_id_array"] = ids;
                row["is_complete_deck"] = deck.CardIds.Count == DECK_CARD_NUM;
                decks.Add(row);
            }
            return decks;
        }

        /// <summary>The card sets of the card master.</summary>
        private List<int> CardSetIds()
        {
            List<int> ids = new List<int>();
            JsonArray cards = ReadCardMaster()["card_list"] as JsonArray;
            if (cards == null)
            {
                return ids;
            }
            foreach (JsonNode card in cards)
            {
                int cardSetId = card["card_set_id"] == null ? 0 : (int)card["card_set_id"];
                if (cardSetId != 0 && !ids.Contains(cardSetId))
                {
                    ids.Add(cardSetId);
                }
            }
            return ids;
        }

        private JsonObject DownloadStart(Request request, User user)
        {
            _server.Users.Update(user, u => u.DownloadStartedAt = Now());
            return Result(OK, user, null);
        }

        /// <summary>Ends a download the user started; an end without a start is refused.</summary>
        private JsonObject DownloadFinish(Request request, User user)
        {
            if (user.DownloadStartedAt == 0)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            _server.Users.Update(user, u =>
            {
                u.DownloadFinishedAt = Now();
                u.DownloadCount++;
            });
            JsonObject data = new JsonObject();
            data["download_time"] = user.DownloadFinishedAt - user.DownloadStartedAt;
            return Result(OK, user, data);
        }

        /// <summary>A name of 1 to NAME_MAX_LENGTH characters, not blank.</summary>
        private JsonObject UpdateName(Request request, User user)
        {
            string name = request.Text("name");
            if (string.IsNullOrWhiteSpace(name) || name.Length > NAME_MAX_LENGTH)
            {
                return Result(NAME_INVALID, user, null);
            }
            _server.Users.Update(user, u => u.Name = name.Trim());
            JsonObject data = new JsonObject();
            data["name"] = user.Name;
            return Result(OK, user, data);
        }

        /// <summary>The name the account went by before, offered when a name is asked for; empty for none.</summary>
        private JsonObject UsedName(Request request, User user)
        {
            JsonObject data = new JsonObject();
            data["used_name"] = user.Name;
            return Result(OK, user, data);
        }

        /// <summary>The tutorial only moves forward.</summary>
        private JsonObject TutorialUpdate(Request request, User user)
        {
            int step = request.Int("tutorial_step");
            if (step < user.TutorialStep)
            {
                return Result(INVALID_PARAMETER, user, null);
            }
            RecordTutorialStep(user, step);
            JsonObject data = new JsonObject();
            data["tutorial_step"] = user.TutorialStep;
            return Result(OK, user, data);
        }

        /// <summary>
        /// An action done within the tutorial (its step 0 before the first battle, then the
        /// battle's number): the latest one is kept.
        /// </summary>
        private JsonObject TutorialUpdateAction(Request request, User user)
        {
            _server.Users.Update(user, u => u.TutorialActionNumber = request.Int("tutorial_action_number"));
            return Result(OK, user, new JsonObject());
        }

        private string CardMasterPath()
        {
            return Path.Combine(_server.DataDir, "card_master.json");
        }

        private JsonObject ReadCardMaster()
        {
            return JsonNode.Parse(File.ReadAllText(CardMasterPath())) as JsonObject ?? new JsonObject();
        }

        private string CardMasterHash()
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(File.ReadAllBytes(CardMasterPath()));
                StringBuilder text = new StringBuilder();
                foreach (byte b in hash)
                {
                    text.Append(b.ToString("x2"));
                }
                return text.ToString();
            }
        }
    }
}
