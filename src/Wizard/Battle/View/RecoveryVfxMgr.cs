/*
 * Drops immediate and sequential VFX registrations while a recovery flag is set, and hands them to
 * the base VfxMgr otherwise. StartDataRecovery and EndDataRecovery toggle that one flag, so any
 * VFX registered between the two calls is discarded rather than queued.
 */
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View
{
    /// <summary>
    /// 現状のOCFast　on GLBでのKASirenDarkLight.prefabの孤立リソース問題の対策用に作成したVfxManager。
    /// OCFastでは、ユーザーの操作を受け付けない、再現だけが必要なフェーズがあるため、その区間に存在する
    /// リソースのロードをキャンセルする
    /// リソースの孤立に影響のないEffect関連の処理に関しては個別にIsRecoveryを仕込んでいるのでそちらから対策する。
    /// </summary>
    public class RecoveryVfxMgr : VfxMgr
    {
        private bool m_isRecovering;
        public override void RegisterImmediateVfx<T>(T vfx)
        {
            // Returning here drops the vfx completely; it is not stored, so nothing replays it
            // after EndDataRecovery clears the flag.
            if (m_isRecovering)
            {
                return;
            }
            base.RegisterImmediateVfx(vfx);

        }

        public override void RegisterSequentialVfx<T>(T vfx)
        {
            if (m_isRecovering)
            {
                return;
            }
            base.RegisterSequentialVfx(vfx);
        }

        public void StartDataRecovery()
        {
            m_isRecovering = true;
        }

        public void EndDataRecovery()
        {
            m_isRecovering = false;
        }
    }
}
