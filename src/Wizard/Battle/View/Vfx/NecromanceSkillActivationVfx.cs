/*
 * Plays the necromance activation effect and sound at a card, then waits 0.5 s.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	public class NecromanceSkillActivationVfx : LoadAndPlayEffectVfx
	{
		private const string OBJ_FILENAME = "stt_act_necromance_1";
		private const string SE_FILENAME = "se_stt_act_necromance_1";
		private const float WAIT_TIME = 0.5f;

		/// <summary>
		/// The position is computed when the effect plays, using the card's x and y and its wrap
		/// object's z.
		/// </summary>
		public NecromanceSkillActivationVfx(IBattleCardView cardView) :
			base(OBJ_FILENAME, SE_FILENAME, () => new Vector3(cardView.GameObject.transform.position.x, cardView.GameObject.transform.position.y, cardView.CardWrapObject.transform.position.z), WAIT_TIME)
		{
		}
	}
}
