/*
 * Summons a unit card picked from hand. Outside recovery it waits until the card is queued and
 * plays its disappear animation. In every case it then removes the view from the play queue, sets
 * up the card icon, prepares the card in the in-play view and plays the summon. The collider shift
 * and the card lookup happen at construction, before any step plays.
 */
namespace Wizard.Battle.View.Vfx
{
    using UnityEngine;
    using Wizard.Battle.Resource;

    public class StartSummonCardVfx : Vfx.StartPickCardVfx
    {
        private readonly BattleCardBase _card;
        private readonly IBattleCardView _cardView;
        private StartPickCardVfx.WaitUntilCardIsQueuedToBePlayedVfx waitUntilCardIsInPlayQueueVfx;

        public StartSummonCardVfx(IBattleCardView cardView, IBattleResourceMgr resourceMgr) : base(cardView)
        {
            cardView.Collider.center = new Vector3(0.0f, 0.0f, -0.1f);

            this._card = GameObjectExtensions.GetBattleCard(cardView.GameObject);
            this._cardView = cardView;

            if (!BattleManagerBase.GetIns().IsRecovery)
            {
                this.waitUntilCardIsInPlayQueueVfx = new StartPickCardVfx.WaitUntilCardIsQueuedToBePlayedVfx(cardView);
                this.Register(this.waitUntilCardIsInPlayQueueVfx);
                this.Register(new PlayCardDisappearVfx(cardView));
            }

            this.Register(InstantVfx.Create(() =>
            {
                this._card.SelfBattlePlayer.BattleView.PlayQueueView.RemoveCardFromView(cardView, false);
            }));

            this.Register(this._cardView.InitializeBattleCardIcon(this._card, this._card.Skills));
            this.Register(new SummonCardPreperationVfx(_card));
            // Arguments: not a token, no voice, no extra summon effect, no evolve voice.
            this.Register(new SummonUnitVfx(_card, false, false, resourceMgr, null, false));
        }
    }
}
