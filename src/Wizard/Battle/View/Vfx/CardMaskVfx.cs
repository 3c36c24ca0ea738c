/*
 * Tints a card gray while it is masked and back to white when unmasked, by setting _Color on the
 * materials of its normal LOD group. Both classes finish within one Play call.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// Touches only the first renderer of each LOD, so a LOD with no renderers makes renderers[0]
    /// throw. Reading Renderer.materials gives that renderer its own material instances, so other
    /// objects sharing the material keep their color.
    /// </summary>
    public class StartCardMaskVfx : VfxBase
    {
        private readonly IBattleCardView m_cardView;

        public StartCardMaskVfx(IBattleCardView card)
        {
            m_cardView = card;
        }

        public override void Play()
        {
            base.Play();

            foreach (var lod in m_cardView.CardTemplate.CardNormalLodGroup.GetLODs())
            {
                foreach (var m in lod.renderers[0].materials)
                {
                    m.SetColor("_Color", Color.gray);
                }
            }

            IsEnd = true;
        }
    }
    /// <summary>
    /// Resets the same materials as StartCardMaskVfx to Color.white.
    /// </summary>
    public class StopCardMaskVfx : VfxBase
    {
        private readonly IBattleCardView m_cardView;

        public StopCardMaskVfx(IBattleCardView card)
        {
            m_cardView = card;
        }

        public override void Play()
        {
            base.Play();

            foreach (var lod in m_cardView.CardTemplate.CardNormalLodGroup.GetLODs())
            {
                foreach (var m in lod.renderers[0].materials)
                {
                    m.SetColor("_Color", Color.white);
                }
            }

            IsEnd = true;
        }
    }
}
