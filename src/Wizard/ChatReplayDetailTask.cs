/*
 * Requests the detail of a replay posted to chat, picked by its message id. On success it builds a
 * ReplayDetailInfo from the response data.
 */
namespace Wizard
{
    public class ChatReplayDetailTask : BaseTask
    {
        public ChatReplayDetailTask(ApiType.Type apiType)
        {
            // 設定.
            type = apiType;
        }

        /// <summary>
        /// Parameter設定.
        /// </summary>
        public void SetParameter(int messageId)
        {
            ChatReplayDetailTaskParam param = new ChatReplayDetailTaskParam();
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

            // The result is written to Data.ReplayBattleInfo rather than to a property on this
            // task, so code run after the request reads it from there. A failed parse leaves that
            // value unchanged.
            Data.ReplayBattleInfo = new ReplayDetailInfo(ResponseData["data"]);

            return result;
        }

        /// <summary>
        /// パラメータクラス.
        /// </summary>
        public class ChatReplayDetailTaskParam : BaseParam
        {
            public int message_id { get; set; }//バトルログのt_message.id
        }
    }
}
