/*
 * Plays the one-shot heavenly aegis effect and its sound at the card's transform through a single
 * LoadAndPlayEffectVfx, passing 0 as the final argument.
 */
namespace Wizard.Battle.View.Vfx
{
	public class OneShotHeavenlyAegisPlayVfx : SequentialVfxPlayer
	{
		private readonly IBattleCardView _cardView;

		public OneShotHeavenlyAegisPlayVfx(IBattleCardView cardView)
		{
			Register(new LoadAndPlayEffectVfx("stt_act_heavenlyaegis_1",
										      "se_stt_act_heavenlyaegis_1",
											  cardView.Transform,
											  0f));
		}
	}
}
