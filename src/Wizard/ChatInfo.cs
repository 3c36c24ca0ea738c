/*
 * Parses a chat poll response into sender-resolved messages, a visible subset, a polling wait
 * interval and an optional matched gathering room. The constructor resets state through initialize
 * before ParseJsonData appends to the message list. GatheringMatchedRoom wraps the room id string,
 * where "0" means no match.
 */
using System.Collections.Generic;
using LitJson;
using System.Linq;
using System;

namespace Wizard
{
    public class ChatInfo
    {
        public List<ChatMessageInfo> MessageList { get; private set; }

        public List<ChatMessageInfo> VisibleMessageList { get; private set; }

        public bool IsIncludeInvisibleMessage { get; private set; }

        public int WaitInterval { get; private set; }

        public GatheringMatchedRoom GatheringMatchedRoom;

        public ChatInfo(JsonData json)
        {
            // initialize must run first because it creates MessageList, which ParseJsonData adds
            // to.
            this.initialize();
            this.ParseJsonData(json);
        }

        private void initialize()
        {
            MessageList = new List<ChatMessageInfo>();
            WaitInterval = 0;
            GatheringMatchedRoom = null;
        }

        private void ParseJsonData(JsonData json)
        {
            List<ChatUserInfo> chatUserList = new List<ChatUserInfo>();

            JsonData users = json["users"];
            for (int i = 0; i < users.Count; i++)
            {
                chatUserList.Add(new ChatUserInfo(users[i]));
            }

            JsonData chatMesssages = json["chat_message"];
            for (int i = 0; i < chatMesssages.Count; i++)
            {
                ChatMessageInfo chatMessage = new ChatMessageInfo(chatMesssages[i], chatUserList);
                // Messages with no UserInfo attached are dropped entirely.
                if (chatMessage.UserInfo == null)
                {
                    continue;
                }
                // Room-match messages that carry room data and were posted by the current viewer
                // are left out of the list.
                if (chatMessage.MessageType == ChatMessageInfo.eMessageType.ROOM_MATCH &&
                    chatMessage.RoomData != null &&
                    chatMessage.UserInfo.ViewerId == PlayerStaticData.UserViewerID)
                {
                    continue;
                }
                MessageList.Add(new ChatMessageInfo(chatMesssages[i], chatUserList));
            }

            // Both values are computed from the already filtered list. The flag is true when at
            // least one kept message is not visible.
            VisibleMessageList = MessageList.Where(message => message.IsVisibleMessage).ToList();
            IsIncludeInvisibleMessage = MessageList.Any(message => !message.IsVisibleMessage);

            WaitInterval = json["wait_interval"].ToInt();

            // Without this key GatheringMatchedRoom stays null. A value of "0" still creates an
            // object, but with IsMatched false.
            if (json.Keys.Contains("matched_room_id"))
            {
                this.GatheringMatchedRoom = new GatheringMatchedRoom(json["matched_room_id"].ToString());
            }
        }
    }

    public class GatheringMatchedRoom
    {
        const string NO_MATCHED_ROOM_ID = "0";

        public string RoomId { get; private set; }

        /// <summary>
        /// This is a plain string comparison, so any id other than exactly "0", including an empty
        /// string, counts as matched.
        /// </summary>
        public bool IsMatched { get { return (this.RoomId != NO_MATCHED_ROOM_ID); } }

        public GatheringMatchedRoom(string roomId)
        {
            this.RoomId = roomId;
        }
    }
}
