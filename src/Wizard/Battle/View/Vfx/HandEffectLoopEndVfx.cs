/*
 * Turns off the spell boost frame effect on the card template and finishes at once.
 */
namespace Wizard.Battle.View.Vfx
{
	public class HandEffectLoopEndVfx : VfxBase
	{
		private readonly IBattleCardView _view;

		public HandEffectLoopEndVfx(IBattleCardView view)
		{
			_view = view;
		}

		public override void Play()
		{
			base.Play();
			_view.CardTemplate._spellBoostFrameEffect.SetActive(false);
			IsEnd = true;
		}
	}
}
