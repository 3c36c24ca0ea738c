/*
 * Sends locally kept trace logs to the server in one of three forms: alert log only, error log
 * with settings log, or all three together. The constructor picks the API type from the log type.
 * One of three SetParameter overloads, chosen by how many strings are passed, builds the matching
 * parameter object.
 */
namespace Wizard
{
    public class SendTraceLogTask : BaseTask
    {
        /// <summary>
        /// Parameter.
        /// </summary>
        public class SendTraceLastLogParam : BaseParam
        {
            public string log;          // エラーログ.
        }

        /// <summary>
        /// Both derived parameter classes inherit log from SendTraceLastLogParam, so each sends log
        /// plus its own extra fields.
        /// </summary>
        public class SendTraceLogParam : SendTraceLastLogParam
        {
            public string setting_log;  // 設定ログ.
        }

        public class SendAllTraceLogParam : SendTraceLastLogParam
        {
            public string last_log;     // アラートログ.
            public string setting_log;  // 設定ログ.
        }

        /// <summary>
        /// 種類別設定.
        /// </summary>
        public SendTraceLogTask(LocalLog.TRACELOG_TYPE logType)
        {
            // A log type outside these three cases gets no assignment to type from this
            // constructor.
            switch (logType)
            {
            case LocalLog.TRACELOG_TYPE.TRACE_ALL_LOG:
                // アラートログ＋エラーログ＋設定ログ送信タスク
                type = ApiType.Type.SendAllTraceLog;
                break;
            case LocalLog.TRACELOG_TYPE.TRACE_LOG:
                // エラーログ＋設定ログ送信タスク
                type = ApiType.Type.SendTraceLog;
                break;
            case LocalLog.TRACELOG_TYPE.TRACE_LAST_LOG:
                // アラートログ送信タスク
                type = ApiType.Type.SendLastTraceLog;
                break;
            }
        }

        /// <summary>
        /// 設定：アラートログ.
        /// </summary>
        public void SetParameter( string last_log )
        {
            // The alert log text goes into the inherited log field, because this parameter class
            // has no last_log field.
            SendTraceLastLogParam param = new SendTraceLastLogParam();
            param.log = last_log;

            Params = param;
        }

        /// <summary>
        /// 設定：エラーログ＋設定ログ.
        /// </summary>
        public void SetParameter( string log, string setting_log )
        {
            SendTraceLogParam param = new SendTraceLogParam();
            param.log = log;
            param.setting_log = setting_log;

            Params = param;
        }

        /// <summary>
        /// 設定：エラーログ＋アラートログ＋設定ログ.
        /// </summary>
        public void SetParameter( string log, string last_log, string setting_log )
        {
            // The overload is chosen by argument count alone and does not look at the log type
            // given to the constructor.
            SendAllTraceLogParam param = new SendAllTraceLogParam();
            param.log = log;
            param.last_log = last_log;
            param.setting_log = setting_log;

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
    }
}
