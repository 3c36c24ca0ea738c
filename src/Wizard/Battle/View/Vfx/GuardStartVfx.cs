/*
 * Starts the looping guard buff on the card's wrap object, made to face the view's battle camera,
 * and marks itself finished at once.
 */
namespace Wizard.Battle.View.Vfx
{
	public class GuardStartVfx : VfxBase
	{
		private readonly IBattleCardView _cardView;

		public GuardStartVfx(IBattleCardView cardView)
		{
			_cardView = cardView;
		}

    public override void Play()
    {
      GameMgr.GetIns().GetEffectMgr().StartBuffLookAtCamera(EffectMgr.EffectType.STT_LOOP_GUARD_1, _cardView.CardWrapObject, _cardView.m_BattleCamera.Camera);
      IsEnd = true;
    }
  }
}
