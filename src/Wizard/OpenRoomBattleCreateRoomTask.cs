/*
 * Creates an open battle room from the caller's battle settings and writes the server's answer
 * into the RoomConnectController given at construction. SetParameter flattens BattleParameter and
 * the watch and chat options into integer fields, and it marks whether an offline competition is
 * running. On success, Parse stores the room ids and the invite and card-pool flags on that
 * controller. It also records the node server address for later connections.
 */
using System.Collections.Generic;

namespace Wizard
{
    using Wizard.RoomMatch;

    public class OpenRoomBattleCreateRoomTask : BaseRoomBattleCreateRoomTask
    {
        /// <summary>
        /// Parse writes the created room's details into this controller, so it must be non-null
        /// when a successful response arrives.
        /// </summary>
        protected RoomConnectController _room;

        public OpenRoomBattleCreateRoomTask(RoomConnectController room)
        {
            type = ApiType.Type.OpenRoomBattleCreateRoom;
            _room = room;
        }

        public void SetParameter(BattleParameter battleParameter, int can_friend_watch, int can_guild_watch, bool isGuildChat = false)
        {
            var param = new OpenRoomBattleCreateRoomTaskParam();
            param.battle_type = (int)battleParameter.BattleType;
            param.can_friend_watch = can_friend_watch;
            param.can_guild_watch = can_guild_watch;
            // Booleans travel as 0 or 1 in this request. For example, isGuildChat true gives
            // is_guild_chat = 1.
            param.is_guild_chat = isGuildChat ? 1 : 0;
            param.deck_format = Data.FormatConvertApi(battleParameter.DeckFormat);
            param.battle_rule = (int)battleParameter.Rule;
            param.two_pick_type = (int)battleParameter.TwoPickFormat;

            //オフライン大会ならば
            if (OCFastCompetitionManager.GetInstance() != null && OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
            {
                //フラグを立てる
                param.is_offline_competition = 1;
            }
            else
            {
                // The flag is also cleared when no OCFastCompetitionManager instance exists, not
                // only when the instance reports no competition.
                param.is_offline_competition = 0;
            }

            Params = param;
        }

        protected override int Parse()
        {
            int result = base.Parse();

            if (result == RESULT_SUCCEEDED)
            {
                var data = ResponseData["data"];
                // room_id, is_invitation_user and node_server_url are read without defaults.
                // display_room_id and is_enabled_all_card fall back to null and false when they
                // are missing.
                _room.RoomID = data["room_id"].ToString();
                _room.DisplayRoomID = data.GetValueOrDefault("display_room_id", (string)null);
                _room.IsEnableGuildInviteButton = data["is_invitation_user"].ToBoolean();
                _room.CanUseNonPossessionCard = data.GetValueOrDefault("is_enabled_all_card", false);
                // The node server URL is stored through Cute.CustomPreference rather than on the
                // controller, so it stays available after this task ends.
                Cute.CustomPreference.SetNodeServerURL(data["node_server_url"].ToString());
            }

            return result;
        }

        public class OpenRoomBattleCreateRoomTaskParam : BaseParam
        {
            public int battle_type;
            public int battle_rule;
            public int can_friend_watch;
            public int can_guild_watch;
            public int deck_format;
            public int two_pick_type;
            public int is_guild_chat;
            public int is_offline_competition;
        }
    }
}
