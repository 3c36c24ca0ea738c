/*
 * Starts the target-focus buff effect on the given object, plays the arrow-select sound, and ends
 * immediately.
 */
using UnityEngine;
using Wizard;

namespace Wizard.Battle.View.Vfx
{
	public class StartEvolutionTargetFocusVfx : VfxBase
	{
		private GameObject _gameObject;
		public StartEvolutionTargetFocusVfx(GameObject gameObject)
		{
			_gameObject = gameObject;
		}
		public override void Play()
		{
			GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.CMN_CARD_TARGET_2, _gameObject);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_ARROW_SELECT);
			IsEnd = true;
		}
	}
}
