/*
 * Builds a one-step sequence that drops a card object onto the board. It bounces the object to
 * local z 0, tilts it by a random offset, then springs it back flat. During recovery nothing is
 * registered.
 */
using UnityEngine;

using System;

namespace Wizard.Battle.View.Vfx
{
	public class FallToGroundVfx : SequentialVfxPlayer
	{
		public FallToGroundVfx(GameObject cardGameObject)
		{
			if(BattleManagerBase.GetIns().IsRecovery) { return; }

			this.Register(InstantVfx.Create(() =>
			{
				// Each axis is value*40-20, so it falls between -20 and 20 degrees; a value of
				// 0.75 gives 10.
				var ofs = new Vector3((UnityEngine.Random.value * 40) - 20, (UnityEngine.Random.value * 40) - 20, 0);

				iTween.MoveTo(cardGameObject,
						iTween.Hash("z", 0f, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutBounce)
					);

				//1フレーム後に移動し始め、uGUI側で砂時計が表示されなくなってしまうため修正
				foreach (var component in cardGameObject.GetComponents<iTween>())
				{
					if(component.type == "rotate")
					{
						UnityEngine.Object.DestroyImmediate(component);
					}
				}

				iTween.RotateTo(cardGameObject,
						iTween.Hash("rotation", ofs, "time", 0.2f, "easetype", iTween.EaseType.easeInQuad)
					);
				// The 0.2 s delay starts this return once the 0.2 s tilt has ended.
				iTween.RotateTo(cardGameObject,
						iTween.Hash("rotation", Vector3.zero, "time", 0.5f, "delay", 0.2f, "easetype", iTween.EaseType.easeOutElastic)
					);
			}));
		}
	}
}
