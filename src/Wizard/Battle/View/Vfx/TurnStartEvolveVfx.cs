/*
 * Plays the evolution-available cue on the EP panel. A single instant step starts CMN_UI_EP_4 at
 * the panel, preceded by CMN_UI_EP_3 when firstEvolve is true. The same step switches the panel
 * sprite to battle_icon_evo_on.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
	public class TurnStartEvolveVfx : SequentialVfxPlayer
	{
		private readonly GameObject _epPanel;
		private readonly bool _firstEvolve;

		public TurnStartEvolveVfx(GameObject epPanel, bool firstEvolve = false)
		{
			_epPanel = epPanel;
			_firstEvolve = firstEvolve;

			// Returning here also skips the sprite swap, not just the effects.
			if (OCFastCompetitionManager.GetInstance().IsWatchRecovery)
			{
				return; // 観戦リカバリでは演出は再生しない。
			}

			this.Register(EvolutionPossibleEffect());
		}

		private VfxBase EvolutionPossibleEffect()
		{
			return InstantVfx.Create(() =>
			{
				if (_firstEvolve)
				{
					GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_UI_EP_3, _epPanel.transform.position);
				}
				GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_UI_EP_4, _epPanel.transform.position);

				_epPanel.GetComponent<UISprite>().spriteName = "battle_icon_evo_on";
			});
		}
	}
}
