/*
 * Loads a card's voice cue sheet and then gives the card view the cue name. For file name x, it
 * loads "v/vo_x.acb" and sets the cue "vo_x".
 */
using System.Collections.Generic;
using Wizard.Battle;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// ボイスのリソースの読込が終わるまで終わらない
    /// </summary>
    public class WaitLoadVoiceResourceVfx : WaitLoadResourceVfx
    {
        private readonly IBattleCardView m_view;
        private readonly string m_cueName;

        public WaitLoadVoiceResourceVfx(IBattleCardView view, string voiceFileName) : base("v/vo_" + voiceFileName + ".acb")
        {
            m_view = view;
            m_cueName = "vo_" + voiceFileName;
        }

        public override void Update(float dt, List<IEffectVfx> effectVfxList)
        {
            base.Update(dt, effectVfxList);
            // This is checked after base.Update, so the cue is set only once the base load has
            // marked the effect ended.
            if (IsEnd)
            {
                m_view.SetVoiceFileCueName(m_cueName);
            }
        }
    }
}
