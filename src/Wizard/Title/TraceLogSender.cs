/*
 * Title step that sends the client-info trace log through LocalLog and becomes finished only when
 * that send's callback runs; IsCanceled is always false.
 */
namespace Wizard.Title
{
    public class TraceLogSender : ITitleProc
    {
        public bool IsFinished { get; private set; }
        public bool IsCanceled
        {
            get
            {
                // 処理には失敗しない
                return false;
            }
        }

        public void Start()
        {
            LocalLog.SendClientInfoTraceLog(
                () => {
                    IsFinished = true;
                }
            );
        }
    }
}
