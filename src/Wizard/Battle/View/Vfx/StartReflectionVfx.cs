/*
 * Starts and stops the reflection display on a card mesh. The start plays an impact burst offset
 * from the mesh, then starts the PROTECTION_2 loop that the class protection VFX also use. The
 * stop removes that loop, and both finish in one Play.
 */
using Wizard.Battle.View.Vfx;
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// 反射効果の発動
    /// </summary>
    public class StartReflectionVfx : VfxBase
    {
        /// <summary>
        /// Added to the mesh's world position, shifting the burst by -0.01 along world Z.
        /// </summary>
        private readonly Vector3 EFFECT_OFFSET_FROM_MESH = new Vector3(0, 0, -0.01f);

        private GameObject m_cardMesh;

        public StartReflectionVfx(GameObject cardMesh)
        {
            m_cardMesh = cardMesh;
        }

        public override void Play()
        {
            //着弾エフェクト再生
            var offsetPos = m_cardMesh.transform.position + EFFECT_OFFSET_FROM_MESH;
            // The burst is started with a null parent, at the offset position.
            GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.STT_ACT_REFLECTION_1, offsetPos, null);
            //保護エフェクト再生（反射効果のエフェクトは統一して保護エフェクトにする）
            GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.STT_LOOP_PROTECTION_2, m_cardMesh);
            IsEnd = true;
        }
    }
    /// <summary>
    /// 反射効果の停止
    /// </summary>
    public class StopReflectionVfx : VfxBase
    {
        private GameObject m_cardMesh;

        public StopReflectionVfx(GameObject cardMesh)
        {
            m_cardMesh = cardMesh;
        }

        /// <summary>
        /// Stopping removes the shared PROTECTION_2 loop, so it also ends a loop started by
        /// ProtectionClassStartVfx on the same mesh.
        /// </summary>
        public override void Play()
        {
            //保護エフェクトは統一して保護エフェクトにする
            GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.STT_LOOP_PROTECTION_2,m_cardMesh);
            IsEnd = true;
        }
    }
}
