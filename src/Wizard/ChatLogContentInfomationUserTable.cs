/*
 * Renders the gathering battle-end entry: a heading chosen by the gathering's rule type, a time
 * label, and a table of the winner list. Its height grows with the winner count: the table's
 * height for that many rows plus a fixed 49 for the heading, at a fixed width of 800.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// 説明情報 ユーザーテーブル
    /// </summary>
    public class ChatLogContentInfomationUserTable : ChatLogContentBase
    {
        /// <inheritdoc />
        public override List<ChatMessageInfo.eMessageType> ListMessagetType { get; } =
            new List<ChatMessageInfo.eMessageType>()
            {
                ChatMessageInfo.eMessageType.GATHERING_BATTLE_END
            };

        /// <summary>
        /// Width and heading height used by GetSize; the table's height is added to HEIGHT_BASE.
        /// </summary>
        const int WIDTH       = 800;
        const int HEIGHT_BASE = 49;

        [SerializeField] UILabel           _labelInfoText   = null;
        [SerializeField] UILabel           _labelTime       = null;
        [SerializeField] ChatUserSimpleTable _userSimpleTable = null;

        //--------------------------------------------------------------
        /// <inheritdoc />
        public override void SetData(ChatMessageInfo messageInfo)
        {
            _labelInfoText.text = GetInfoText(messageInfo);
            _labelTime.text = messageInfo.GetCreateTimeText();

            // The table gets the same WinnerList whose Count GetSize measures, so the displayed
            // rows and the reported height match.
            _userSimpleTable.ViewTable(GetUserList(messageInfo));
        }

        //--------------------------------------------------------------
        /// <inheritdoc />
        public override Vector2 GetSize(ChatMessageInfo messageInfo)
        {
            // e.g. if the table reports 120 for three winners, the size is 800 by 169.
            int heightTable = _userSimpleTable.GetViewHeight(messageInfo.GatheringWinnerUsersInfo.WinnerList.Count);

            return new Vector2(WIDTH, heightTable + HEIGHT_BASE);
        }

        //--------------------------------------------------------------
        /// <summary>説明文の取得</summary>
        string GetInfoText(ChatMessageInfo messageInfo)
        {
            return GetGatheringBattleEndText();
        }

        string GetGatheringBattleEndText()
        {
            // Outside a gathering chat the heading is an empty string rather than an error.
            var chatSettings = _chatSettings as GatheringChatSettings;
            if (chatSettings == null)
            {
                return string.Empty;
            }

            GatheringRule.eType ruleType = chatSettings.GatheringInfo.Rule.Type;

            // Free-battle gatherings use one text key, and every other rule type uses another.
            if (ruleType == GatheringRule.eType.FREE_BATTLE)
            {
                return Data.SystemText.Get("Gathering_Chat_0008");
            }

            return Data.SystemText.Get("Gathering_Chat_0026");
        }

        //--------------------------------------------------------------
        /// <summary>テーブルに表示するユーザー情報一覧の取得</summary>
        List<ChatUserInfo> GetUserList(ChatMessageInfo messageInfo)
        {
            return messageInfo.GatheringWinnerUsersInfo.WinnerList;
        }
    }
}
