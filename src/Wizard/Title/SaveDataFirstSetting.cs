/*
 * Title step that converts the stored cleared-stage list from old keys to stage IDs through
 * PlayerPrefsWrapper, then finishes at once; the constructor ignores its argument and IsCanceled
 * is always false.
 */
namespace Wizard.Title
{
    public class SaveDataFirstSetting : ITitleProc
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

        public SaveDataFirstSetting(UnityEngine.MonoBehaviour coroutineObj)
        {

        }

        public void Start()
        {
            // クリアステージ数リストの「シーンID_ステージNo」から「ステージID」への一時的な過渡期互換対応
            PlayerPrefsWrapper.ConvertOldStageIdListToNewStageIdList();

            IsFinished = true;
        }
    }
}
