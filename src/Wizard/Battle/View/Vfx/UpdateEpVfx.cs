/*
 * Pushes evolve counts to the player's status panel in one Play call, through the
 * IStatusPanelControl on the status parent panel.
 */
using Wizard.Battle.View;

namespace Wizard.Battle.View.Vfx
{
	public class UpdateEpVfx : VfxBase
	{
		private readonly IBattlePlayerView m_view;
		private readonly int m_evolveAbleCount;
		private readonly int m_evolveWaitTurnCount;

		public UpdateEpVfx(IBattlePlayerView battlePlayerView, int evolveAbleCount, int evolveWaitTurnCount)
		{
			m_view = battlePlayerView;
			m_evolveAbleCount = evolveAbleCount;
			m_evolveWaitTurnCount = evolveWaitTurnCount;
		}

		public override void Play()
		{
			base.Play();
			// SetEp takes the wait-turn count first, the reverse of the constructor's order.
			m_view.StatusParentPanel.GetComponent<IStatusPanelControl>().SetEp(m_evolveWaitTurnCount, m_evolveAbleCount);
			IsEnd = true;
		}
	}
}
