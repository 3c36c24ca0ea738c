/*
 * Makes a played spell card leave. Once the card is queued, it plays the disappear animation, then
 * removes the view from the play queue and re-parents it under the cemetery, keeping its world
 * position. During recovery nothing is registered.
 */
namespace Wizard.Battle.View.Vfx
{
    public class StartPlaySpellVfx : Vfx.StartPickCardVfx
    {
        public StartPlaySpellVfx(IBattleCardView cardView) : base(cardView)
        {
            if (BattleManagerBase.GetIns().IsRecovery)
            {
                return;
            }

            if (!BattleManagerBase.GetIns().IsRecovery)
            {
                this.Register(this.waitUntilQueuedVfx);
                this.Register(new PlayCardDisappearVfx(cardView));
            }
            else
            {
                return;
            }

            this.Register(InstantVfx.Create(() =>
            {
                this.pickedCard.SelfBattlePlayer.BattleView.PlayQueueView.RemoveCardFromView(cardView, false);
                cardView.Transform.SetParent(this.pickedCard.SelfBattlePlayer.BattleView.CemeteryParent.transform, true);
            }));
        }
    }
}
