/*
 * Fetches the deck logs posted to chat and splits them into three lists, one each for the
 * Rotation, Unlimited and PreRotation formats. It then records the maintenance card ids sent with
 * the response. The lists stay unset until a successful Parse.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class ChatDeckLogTask : BaseTask
    {
        public List<ChatMessageInfo.DeckLogData> DeckLogListRotation { get; private set; }
        public List<ChatMessageInfo.DeckLogData> DeckLogListUnlimited { get; private set; }
        public List<ChatMessageInfo.DeckLogData> DeckLogListPreRotation { get; private set; }

        public ChatDeckLogTask(ApiType.Type apiType)
        {
            // 設定.
            type = apiType;
        }

        /// <summary>
        /// 解析.
        /// </summary>
        protected override int Parse()
        {
            int result = base.Parse();

            if (result != Error.SUCCESS)
            {
                return result;
            }

            // deck_log is an object keyed by the API format number written as a string, so each
            // Format goes through Data.FormatConvertApi and ToString to find its entry.
            LitJson.JsonData deckLog = ResponseData["data"]["deck_log"];
            DeckLogListRotation = ChatMessageInfo.DeckLogData.ParseDeckDataList(deckLog[Data.FormatConvertApi(Format.Rotation).ToString()]);
            DeckLogListUnlimited = ChatMessageInfo.DeckLogData.ParseDeckDataList(deckLog[Data.FormatConvertApi(Format.Unlimited).ToString()]);
            DeckLogListPreRotation = ChatMessageInfo.DeckLogData.ParseDeckDataList(deckLog[Data.FormatConvertApi(Format.PreRotation).ToString()]);

            // カードのメンテナンスIDを保存
            GameMgr.GetIns().GetDataMgr().SetMaintenanceCardIds(ResponseData["data"]["maintenance_card_list"]);

            return result;
        }
    }
}
