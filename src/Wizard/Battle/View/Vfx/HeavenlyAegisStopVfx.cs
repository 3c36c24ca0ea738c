/*
 * Stops the looping heavenly aegis buff on the card's wrap object, the counterpart of
 * HeavenlyAegisStartVfx, finishing within the same call.
 */
namespace Wizard.Battle.View.Vfx
{
	public class HeavenlyAegisStopVfx : VfxBase
	{
		private readonly IBattleCardView _cardView;

		public HeavenlyAegisStopVfx(IBattleCardView cardView)
		{
			_cardView = cardView;
		}

    public override void Play()
    {
      GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.STT_LOOP_HEAVENLYAEGIS_1, _cardView.CardWrapObject);
      IsEnd = true;
    }
  }
}
