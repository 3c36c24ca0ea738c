/*
 * Stops the EP UI buff effect started on the given icon and ends immediately.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	public class StopEvolutionChoiceEffectVfx : VfxBase
	{
		private readonly GameObject _epIconObject;
		public StopEvolutionChoiceEffectVfx(GameObject epIconObject)
		{
			_epIconObject = epIconObject;
		}
		public override void Play()
		{
			GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.CMN_UI_EP_2,_epIconObject);
			IsEnd = true;
		}
	}
}
