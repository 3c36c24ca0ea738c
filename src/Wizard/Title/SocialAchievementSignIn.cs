/*
 * Title step with no work: Start marks it finished at once, and IsCanceled is always false.
 */
namespace Wizard.Title
{
    // ソーシャル実績認証
    public class SocialAchievementSignIn : ITitleProc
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
            // 何もせず終了
            IsFinished = true;
        }
    }
}
