/*
 * Deletes a deck message from chat and reads back the deck logs that remain, grouped by format in
 * a dictionary, along with the current maintenance card ids. The request names the deck by format
 * and message id. The parsed dictionary is only available after a successful Parse.
 */
using System.Collections.Generic;

namespace Wizard
{
    public class ChatDeleteDeckTask : BaseTask
    {
        public Dictionary<Format, List<ChatMessageInfo.DeckLogData>> DictDeckLogList { get; private set; }

        public ChatDeleteDeckTask(ApiType.Type apiType)
        {
            // 設定.
            type = apiType;
        }

        /// <summary>
        /// Parameter設定.
        /// </summary>
        public void SetParameter(int deckFormat, int messageId)
        {
            // deck_format is sent as the int the caller gives, with no Format conversion here.
            ChatDeleteDeckTaskParam param = new ChatDeleteDeckTaskParam();
            param.deck_format = deckFormat;
            param.message_id = messageId;

            Params = param;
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

            LitJson.JsonData deckLog = ResponseData["data"]["deck_log"];
            // A fresh dictionary is built on each successful parse and keyed by Format rather than
            // by the API number. Only Rotation, Unlimited and PreRotation are filled, so indexing
            // any other Format key throws KeyNotFoundException.
            DictDeckLogList = new Dictionary<Format, List<ChatMessageInfo.DeckLogData>>();
            DictDeckLogList[Format.Rotation] = ChatMessageInfo.DeckLogData.ParseDeckDataList(deckLog[Data.FormatConvertApi(Format.Rotation).ToString()]);
            DictDeckLogList[Format.Unlimited] = ChatMessageInfo.DeckLogData.ParseDeckDataList(deckLog[Data.FormatConvertApi(Format.Unlimited).ToString()]);
            DictDeckLogList[Format.PreRotation] = ChatMessageInfo.DeckLogData.ParseDeckDataList(deckLog[Data.FormatConvertApi(Format.PreRotation).ToString()]);

            // カードのメンテナンスIDを保存
            GameMgr.GetIns().GetDataMgr().SetMaintenanceCardIds(ResponseData["data"]["maintenance_card_list"]);

            return result;
        }
            
        /// <summary>
        /// パラメータクラス.
        /// </summary>
        public class ChatDeleteDeckTaskParam : BaseParam
        {
            public int deck_format { get; set; }
            public int message_id { get; set; }
        }
    }
}
