/*
 * Starts the EP UI buff effect on the given icon and tints its particles. The colour is dark blue
 * when _isExeption is set and golden otherwise. The step then ends at once.
 */
using UnityEngine;
using TcgRenderer;

namespace Wizard.Battle.View.Vfx
{
	public class StartEvolutionChoiceEffectVfx : VfxBase
	{
		private readonly GameObject _epIconObject;
		private bool _isExeption;
		public StartEvolutionChoiceEffectVfx(GameObject epIconObject, bool isExeption)
		{
			_epIconObject = epIconObject;
			_isExeption = isExeption;
		}
		public override void Play()
		{
			var effect = GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.CMN_UI_EP_2,_epIconObject).GetGameObjIns();
			if (_isExeption)
			{
				MotionUtils.ChangeParticleSystemColor(effect, new Color(0f, 0.2f, 0.4f, 1f));
			}
			else
			{
				MotionUtils.ChangeParticleSystemColor(effect, new Color(1f, 0.8f,0.2f, 1f));
			}
			IsEnd = true;
		}
	}
}
