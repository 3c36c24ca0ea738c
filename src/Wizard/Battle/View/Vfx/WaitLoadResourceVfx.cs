/*
 * Starts loading a group of assets as soon as it is built, and ends on the first update after the
 * loader's completion delegate has run. At that update it calls the optional callback. VfxMgr
 * reads ResourcePaths when it builds its loading log.
 */
using Cute;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Wizard.Battle.View.Vfx
{
    using static Cute.Toolbox;
    /// <summary>
    /// リソースの読込が終わるまで終わらない
    /// </summary>
    public class WaitLoadResourceVfx : VfxBase
    {

        public List<string> ResourcePaths { get; private set; } = new List<string>();


        bool m_finishedResourcesLoading = false;
        private readonly Action m_callback;

        public WaitLoadResourceVfx(string resourcePath, Action callback = null)
        {
            ResourcePaths.Add(resourcePath);
            m_callback = callback;
            // Only the single-path constructor records this step name for the opening log.
            OpeningVfx.OpenningLogStep = "WaitLoadResourceVfx" + resourcePath;
            StartLoad(new[] { resourcePath });
        }

        public WaitLoadResourceVfx(IEnumerable<string> resourcePathCollection, Action callback = null)
        {
            ResourcePaths.AddRange(resourcePathCollection);
            m_callback = callback;
            StartLoad(resourcePathCollection);
        }

        private void StartLoad(IEnumerable<string> resourcePathCollection)
        {
            ResourcesManager.StartCoroutine_LoadAssetGroupAsync(
                resourcePathCollection.ToList(),
                delegate
                {
                    // Set by the loader's completion delegate. At the same point the loaded paths
                    // are appended to the battle asset path list.
                    m_finishedResourcesLoading = true;
                    ResourcesManager.BattleListAssetPathList.AddRange(resourcePathCollection.ToList());
                    return;
                },
                true);
        }

        public override void Update(float dt, List<IEffectVfx> effectVfxList)
        {
            base.Update(dt, effectVfxList);
            // Until the delegate fires, the effect stays running, so any sequence that holds it
            // waits for the load.
            if (!m_finishedResourcesLoading) return;

            // The callback runs in the same update that marks the effect ended.
            m_callback.Call();
            IsEnd = true;
        }
    }
}
