/*
 * Stops the target-focus buff effect on the given object and ends immediately.
 */
using UnityEngine;
using Wizard;

namespace Wizard.Battle.View.Vfx
{
	public class StopEvolutionTargetFocasVfx : VfxBase
	{
		private GameObject _gameObject;
		public StopEvolutionTargetFocasVfx(GameObject gameObject)
		{
			_gameObject = gameObject;
		}
		public override void Play()
		{
			GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.CMN_CARD_TARGET_2, _gameObject);
			IsEnd = true;
		}
	}
}
