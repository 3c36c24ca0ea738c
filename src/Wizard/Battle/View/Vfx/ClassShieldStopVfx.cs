/*
 * Stops the looping protection-2 buff effect on the given card mesh, then marks itself ended
 * within the same Play call.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	public class ClassShieldStopVfx : VfxBase
	{
		readonly GameObject m_cardMesh;

		public ClassShieldStopVfx(GameObject cardMesh)
		{
			m_cardMesh = cardMesh;
		}

		public override void Play()
		{
            GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.STT_LOOP_PROTECTION_2, m_cardMesh);
			IsEnd = true;
		}
	}
}
