/*
 * Posts a chat message, either text or a stamp, under an API type the caller picks. The response
 * gets only base parsing.
 */
namespace Wizard
{
    public class ChatPostTask : BaseTask
    {
        public ChatPostTask(ApiType.Type apiType)
        {
            // 設定.
            type = apiType;
        }
            
        /// <summary>
        /// 投稿するメッセージの種別 (the values of ChatMessageInfo.eMessageType NORMAL and STAMP).
        /// </summary>
        public enum eMessageType
        {
            TEXT = 0,
            STAMP = 1,
        }

        /// <summary>
        /// Typed overload that casts the enum to int and forwards it, so TEXT goes out as 0 and
        /// STAMP as 1.
        /// </summary>
        public void SetParameter(eMessageType type, string message)
        {
            SetParameter((int)type, message);
        }

        /// <summary>
        /// Parameter設定.
        /// </summary>
        public void SetParameter(int type, string message)
        {
            // Inside this method type is the parameter, which hides the task's inherited API type
            // field, so that field is left untouched.
            ChatPostTaskParam param = new ChatPostTaskParam();
            param.type = type;
            param.message = message;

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
        public class ChatPostTaskParam : BaseParam
        {
            public int type { get; set; }
            public string message { get; set; }
        }
    }
}
