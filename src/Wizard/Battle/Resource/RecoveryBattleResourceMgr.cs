/*
 * Suppresses battle asset and effect loading until told otherwise. Each load override forwards to
 * BattleResourceMgr only after EnableLoadResouce has set the shared flag. Before that, it returns
 * NullVfx.GetInstance(), so callers still receive a VfxBase. The flag starts false and nothing
 * here resets it.
 */
using static Cute.ResourcesManager;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Resource
{
    /// <summary>
    /// リカバリ中は読込を行わないリソースマネージャ
    /// </summary>
    public class RecoveryBattleResourceMgr : BattleResourceMgr
    {
        /// <summary>
        /// Read by all four load overrides; while false, each of them returns the null effect.
        /// </summary>
        private bool _enable = false;

        public override VfxBase LoadAsset(string path, AssetLoadPathType pathType, System.Action action)
        {
            if (_enable)
            {
                return base.LoadAsset(path, pathType, action);
            }
            // リカバリ中はロードしない
            return NullVfx.GetInstance();
        }

        public override VfxBase LoadAsset(string fullPath, System.Action action)
        {
            if (_enable)
            {
                return base.LoadAsset(fullPath, action);
            }
            // リカバリ中はロードしない
            return NullVfx.GetInstance();
        }

        public override VfxBase LoadEffectBattle(string objectFullPath, string objectPath, string sePath)
        {
            if (_enable)
            {
                return base.LoadEffectBattle(objectFullPath, objectPath, sePath);
            }
            // リカバリ中はロードしない
            return NullVfx.GetInstance();
        }

        /// <summary>
        /// While disabled, loadEndCallback is neither called here nor passed on.
        /// </summary>
        public override VfxBase LoadAndCreateEffectBattleInstance(string objectPath, EffectMgr.EngineType engineType, string sePath, System.Action<EffectBattle> loadEndCallback)
        {
            if (_enable)
            {
                return base.LoadAndCreateEffectBattleInstance(objectPath, engineType, sePath, loadEndCallback);
            }
            // リカバリ中はロードしない
            return NullVfx.GetInstance();
        }

        // リソースロードを有効にする。つまりリカバリ解除
        public void EnableLoadResouce()
        {
            // This is a one-way switch: later loads reach the base class, but effects already
            // handed out as NullVfx are not reloaded here.
            _enable = true;
        }
    }
}
