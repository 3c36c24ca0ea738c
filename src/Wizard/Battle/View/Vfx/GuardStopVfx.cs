/*
 * Stops the looping guard buff that GuardStartVfx began on the card's wrap object, finishing
 * within the same call.
 */
namespace Wizard.Battle.View.Vfx
{
	public class GuardStopVfx : VfxBase
	{
		private readonly IBattleCardView _cardView;

		public GuardStopVfx(IBattleCardView cardView)
		{
			_cardView = cardView;
		}

    public override void Play()
    {
      GameMgr.GetIns().GetEffectMgr().StopBuff(EffectMgr.EffectType.STT_LOOP_GUARD_1, _cardView.CardWrapObject);
      IsEnd = true;
    }
  }
}
