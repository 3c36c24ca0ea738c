/*
 * Polls chat for messages, wraps the response's data node in a ChatInfo and saves the maintenance
 * card ids it carries. Callers either pass a start message id, a direction and a wait interval, or
 * use SetParameterLatestLog, which fills the first two from fixed constants. ChatInfo is only set
 * after a successful Parse.
 */
namespace Wizard
{
    public class ChatGetMessagesTask : BaseTask
    {
        /// <summary>
        /// Fixed start id and direction that SetParameterLatestLog sends in place of caller values.
        /// </summary>
        private const int LATEST_REQUEST_MESSAGE_ID = 0;
        private const Chat.eRequestDirection LATEST_REQUEST_DIRECTION = Chat.eRequestDirection.OLD;

        public ChatInfo ChatInfo { get; private set; }

        public ChatGetMessagesTask(ApiType.Type apiType)
        {
            // 設定.
            type = apiType;
        }

        /// <summary>
        /// パラメータ設定.
        /// </summary>
        /// <param name="startMessageId">クエリ開始ID</param>
        /// <param name="direction">クエリ開始を含む取得方向</param>
        /// <param name="waitInterval">取得間隔</param>
        public void SetParameter(int startMessageId, Chat.eRequestDirection direction, int waitInterval)
        {
            ChatGetMessagesTaskParam param = new ChatGetMessagesTaskParam();
            param.start_message_id = startMessageId;
            // The enum is sent as its int value.
            param.direction = (int)direction;
            param.wait_interval = waitInterval;

            Params = param;
        }

        public void SetParameterLatestLog(int waitInterval)
        {
            ChatGetMessagesTaskParam param = new ChatGetMessagesTaskParam();
            // This builds the same request shape as SetParameter, but only the wait interval comes
            // from the caller. For example, SetParameterLatestLog(5) sends start id
            // LATEST_REQUEST_MESSAGE_ID, direction (int)OLD and wait 5.
            param.start_message_id = LATEST_REQUEST_MESSAGE_ID;
            param.direction = (int)LATEST_REQUEST_DIRECTION;
            param.wait_interval = waitInterval;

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

            // ChatInfo is replaced on every successful parse; a failed parse leaves it with its
            // earlier value.
            ChatInfo = new ChatInfo(ResponseData["data"]);

            // カードのメンテナンスIDを保存
            GameMgr.GetIns().GetDataMgr().SetMaintenanceCardIds(ResponseData["data"]["maintenance_card_list"]);

            return result;
        }

        /// <summary>
        /// パラメータクラス.
        /// </summary>
        public class ChatGetMessagesTaskParam : BaseParam
        {
            public int start_message_id { get; set; }   //クエリ開始ID
            public int direction { get; set; }  //クエリ開始を含む取得方向
            public int wait_interval { get; set; }  //取得間隔
        }
    }
}
