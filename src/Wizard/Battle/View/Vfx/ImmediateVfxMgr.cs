/*
 * Hands effects to the current battle manager's VfxMgr through one lazily created instance, so
 * they start at once instead of waiting in the sequential queue.
 */
namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// 即時発動するVFValファクトリクラス
    /// </summary>
    public class ImmediateVfxMgr
    {
        #region インスタンスシステム
        private static ImmediateVfxMgr _instance;

        public static ImmediateVfxMgr GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ImmediateVfxMgr();
            }
            return _instance;
        }
        #endregion
        private ImmediateVfxMgr()
        { }

        /// <summary>
        /// VfxMgrにImmediateVfxを登録する
        /// </summary>
        /// <param name="vfx"></param>
        public void Register(VfxBase vfx)
        {
            // The manager is looked up on every call. VfxMgr then skips the effect in forecast
            // mode, or queues it and calls Play at once.
            BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx(vfx);
        }
    }
}
