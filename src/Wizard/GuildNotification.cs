/*
 * Guild notification state copied from JSON by SetGuildNotification. The two ids are nullable: the
 * ?. leaves each one null when its JSON value is null. The two flags are read directly.
 */
using UnityEngine;

namespace Wizard
{
    public class GuildNotification
    {
        public int? GuildId { get; private set; }
        public int? GuildRoomMessageId { get; private set; }
        public bool IsJoinRequest { get; private set; }
        public bool IsInvited { get; private set; }
      
        //保持しているデータ設定
        public void SetGuildNotification(LitJson.JsonData json)
        {
            GuildId = json["guild_id"]?.ToInt();
            GuildRoomMessageId = json["guild_room_message_id"]?.ToInt();
            IsJoinRequest = json["is_join_request"].ToBoolean();
            IsInvited = json["is_invited"].ToBoolean();
        }
    }
}
