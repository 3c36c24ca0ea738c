/*
 * Title step that clears all temporary asset files unless RecoveryRecordManagerBase reports a
 * single recovery file, then finishes at once; IsCanceled is always false.
 */
using Wizard.Battle.Recovery;

namespace Wizard.Title
{
    public class TemporaryAssetDeleter : ITitleProc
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
            // HAS暗号化はすでに完了しているので、tempデータを削除する
            if (!RecoveryRecordManagerBase.IsExistsSingleRecoveryFile())
            {
                Cute.Toolbox.AssetManager.ClearTemporaryFileAll();
            }

            IsFinished = true;
        }
    }
}
