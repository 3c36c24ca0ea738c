/*
 * Starts the looping heavenly aegis buff on the card's wrap object and finishes at once;
 * HeavenlyAegisStopVfx removes it.
 */
namespace Wizard.Battle.View.Vfx
{
	public class HeavenlyAegisStartVfx : VfxBase
	{
		private readonly IBattleCardView _cardView;

		public HeavenlyAegisStartVfx(IBattleCardView cardView)
		{
			_cardView = cardView;
		}

    public override void Play()
    {
      GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.STT_LOOP_HEAVENLYAEGIS_1, _cardView.CardWrapObject);
      IsEnd = true;
    }
  }
}
