/*
 * Builds battle voice effects: one that loads a voice sound file and one that plays a voice by
 * key. Both return the shared NullVfx instance, which does nothing, when there is no battle
 * manager or when a battle or a watched match is being recovered.
 */
using System;
using System.Linq;
using Cute;

namespace Wizard.Battle.Sound
{
    using static Cute.Toolbox;
    public class LeaderVoiceManager
    {
        public View.Vfx.VfxBase CreateLoadResouceVfx(string voiceId)
        {
            if (BattleManagerBase.GetIns() == null || BattleManagerBase.GetIns().IsRecovery || OCFastCompetitionManager.GetInstance().IsWatchRecovery)
            {
                return View.Vfx.NullVfx.GetInstance();
            }

            // The id becomes the asset path, so 1001 gives v/vo_1001.acb. A path already in the
            // battle asset list needs no load, so the NullVfx instance is returned for it.
            string path = "v/vo_" + voiceId + ".acb";
            if (!ResourcesManager.BattleListAssetPathList.Contains(path))
            {
                return new View.Vfx.WaitLoadResourceVfx(path);
            }

            return Battle.View.Vfx.NullVfx.GetInstance();
        }

        public View.Vfx.VfxBase CreatePlayVfx(string voiceId, bool forcePlay = false)
        {
            if (BattleManagerBase.GetIns() == null || BattleManagerBase.GetIns().IsRecovery || OCFastCompetitionManager.GetInstance().IsWatchRecovery)
            {
                return View.Vfx.NullVfx.GetInstance();
            }

            // Playback is deferred into the InstantVfx, so the voice plays when the effect runs.
            // The recovery check above, however, happens when the effect is created.
            return Battle.View.Vfx.InstantVfx.Create(() =>
            {
                // 指定したIDでボイスを再生
                GameMgr.GetIns().GetSoundMgr().PlayVoiceByKey(voiceId, forcePlay);
            });
        }
    }
}
