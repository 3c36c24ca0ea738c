/*
 * Builds the request that posts a replay to chat by its battle id. The caller supplies the API
 * type, and the response gets no parsing beyond the base class.
 */
namespace Wizard
{
    public class ChatAddReplayTask : BaseTask
    {
        public ChatAddReplayTask(ApiType.Type apiType)
        {
            // 設定.
            type = apiType;
        }

        /// <summary>
        /// Parameter設定.
        /// </summary>
        public void SetParameter(long battleId)
        {
            ChatAddReplayTaskParam param = new ChatAddReplayTaskParam();
            // battle_id is a long, unlike the int ids used by the other chat tasks.
            param.battle_id = battleId;

            Params = param;
        }

        /// <summary>
        /// 解析.
        /// </summary>
        protected override int Parse()
        {
            int result = base.Parse();

            return result;
        }

        /// <summary>
        /// パラメータクラス.
        /// </summary>
        public class ChatAddReplayTaskParam : BaseParam
        {
            public long battle_id { get; set; } //chatに送る予定のリプレイのバトルログのID
        }
    }
}
