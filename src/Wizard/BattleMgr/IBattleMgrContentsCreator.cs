using Wizard.Battle.Phase;
using Wizard.Battle.Recovery;
using Wizard.Battle.Resource;
using Wizard.Battle.View.Vfx;

namespace Wizard.BattleMgr
{
    /// <summary>
    /// Supplies what a battle manager is built from: the seed, the recovery managers, and factories
    /// for resources, Vfx and phases.
    /// </summary>
    public interface IBattleMgrContentsCreator
    {
        /// <summary>
        /// RandamSeed.
        /// </summary>
        int RandomSeed { get; }
        /// <summary>Management class of recovery process</summary>
        IRecoveryManager RecoveryManager { get; }
        /// <summary>Management class of recovery record process</summary>
        IRecoveryRecordManager RecoveryRecordManager { get; }

        /// <summary>BattleResourceマネージャを作る</summary>
        IBattleResourceMgr CreateResourceMgr();

        /// <summary>Vfxマネージャを作る</summary>
        VfxMgr CreateVfxMgr();

        /// <summary>各フェーズ作成を呼び出すクラスを作る</summary>
        IPhaseCreator CreatePhaseCreator(BattleManagerBase battleMgr);
    }
}
