/*
 * Starts the looping protection-2 buff effect on the given card mesh, then marks itself ended
 * within the same Play call.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	public class ClassShieldStartVfx : VfxBase
	{
		readonly GameObject m_cardMesh;

		public ClassShieldStartVfx(GameObject cardMesh)
		{
			m_cardMesh = cardMesh;
		}

		public override void Play()
		{
            GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.STT_LOOP_PROTECTION_2, m_cardMesh);
			IsEnd = true;
		}
    }
}
