/*
 * Renders one-line system notices in chat for twelve message types at a fixed 800x38 size. SetData
 * sets the time label and an info text that GetInfoText picks by message type. For most types the
 * user's name is put into the chosen template as its one argument. A single content class handles
 * every type listed in ListMessagetType, and the switch has one case for each of them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Wizard
{
    /// <summary>説明情報</summary>
    public class ChatLogContentInfomation : ChatLogContentBase
    {
        /// <summary>各コンテンツのサイズ</summary>
        static readonly Vector2 SIZE_CONTENT = new Vector2(800, 38);

        /// <summary>
        /// Both labels are rewritten on every SetData, so a reused object carries nothing over from
        /// its previous message.
        /// </summary>
        [SerializeField] UILabel _labelInfoText = null;
        [SerializeField] UILabel _labelTime = null;

        /// <summary>説明文のリスト</summary>
        Dictionary<ChatMessageInfo.eMessageType, string> _infoTextList = null;

        /// <inheritdoc />
        public override List<ChatMessageInfo.eMessageType> ListMessagetType { get; } =
            new List<ChatMessageInfo.eMessageType>()
            {
                ChatMessageInfo.eMessageType.JOIN,
                ChatMessageInfo.eMessageType.LEAVE,
                ChatMessageInfo.eMessageType.CHANGE_LEADER,
                ChatMessageInfo.eMessageType.CHANGE_SUB_LEADER,
                ChatMessageInfo.eMessageType.CREATE_GUILD,
                ChatMessageInfo.eMessageType.REMOVE,
                ChatMessageInfo.eMessageType.DESCRIPTION,
                ChatMessageInfo.eMessageType.GATHERING_CREATE,
                ChatMessageInfo.eMessageType.GATHERING_JOIN,
                ChatMessageInfo.eMessageType.GATHERING_LEAVE,
                ChatMessageInfo.eMessageType.GATHERING_REMOVE,
                ChatMessageInfo.eMessageType.GATHERING_BATTLE_START
            };

        //--------------------------------------------------------------
        /// <inheritdoc />
        public override void SetData(ChatMessageInfo messageInfo)
        {
            // The info text depends only on the message type and the user name.
            _labelInfoText.text = GetInfoText(messageInfo);
            _labelTime.text     = messageInfo.GetCreateTimeText();
        }

        //--------------------------------------------------------------
        /// <inheritdoc />
        public override Vector2 GetSize(ChatMessageInfo messageInfo)
        {
            // The message is ignored, so the text length never changes the row size.
            return SIZE_CONTENT;
        }

        //--------------------------------------------------------------
        /// <summary>説明文の取得</summary>
        string GetInfoText(ChatMessageInfo messageInfo)
        {
            // Stays null only for a type without a case; every type in ListMessagetType has one.
            string infoText = null;
            // Read before the switch for every type, so UserInfo must be non-null even when the
            // chosen template takes no name.
            string name = messageInfo.UserInfo.Name;

            // The system text table is fetched once and shared by all cases.
            var sysText = Data.SystemText;

            switch (messageInfo.MessageType)
            {
                // Types that take a name pass a one-element array, filling the template's single
                // argument with the user's name.
                case ChatMessageInfo.eMessageType.JOIN:
                    infoText = sysText.Get("Guild_Chat_0019", new string[] { name });
                    break;

                case ChatMessageInfo.eMessageType.LEAVE:
                    infoText = sysText.Get("Guild_Chat_0020", new string[] { name });
                    break;

                case ChatMessageInfo.eMessageType.CHANGE_LEADER:
                    infoText = sysText.Get("Guild_Chat_0025", new string[] { name });
                    break;

                case ChatMessageInfo.eMessageType.CHANGE_SUB_LEADER:
                    infoText = sysText.Get("Guild_Chat_0021", new string[] { name });
                    break;

                // This case and the DESCRIPTION, GATHERING_CREATE and GATHERING_BATTLE_START cases
                // use templates with no arguments, so the name read above is not used.
                case ChatMessageInfo.eMessageType.CREATE_GUILD:
                    infoText = sysText.Get("Guild_Chat_0022");
                    break;

                case ChatMessageInfo.eMessageType.REMOVE:
                    infoText = sysText.Get("Guild_Chat_0023", new string[] { name });
                    break;

                case ChatMessageInfo.eMessageType.DESCRIPTION:
                    infoText = sysText.Get("Guild_Chat_0024");
                    break;

                case ChatMessageInfo.eMessageType.GATHERING_CREATE:
                    infoText = sysText.Get("Gathering_Chat_0003");
                    break;

                case ChatMessageInfo.eMessageType.GATHERING_JOIN:
                    infoText = sysText.Get("Gathering_Chat_0004", new string[] { name });
                    break;

                case ChatMessageInfo.eMessageType.GATHERING_LEAVE:
                    infoText = sysText.Get("Gathering_Chat_0005", new string[] { name });
                    break;

                case ChatMessageInfo.eMessageType.GATHERING_REMOVE:
                    infoText = sysText.Get("Gathering_Chat_0006", new string[] { name });
                    break;

                case ChatMessageInfo.eMessageType.GATHERING_BATTLE_START:
                    infoText = sysText.Get("Gathering_Chat_0007");
                    break;
            }

            // Returns null only when the type fell through the switch.
            return infoText;
        }
    }
}
