/*
 * Base animation for a card picked from hand. It keeps the picked card, its view, and a step that
 * ends only once the view reports the card as queued to be played. Cancel uses that step so that a
 * cancelled pick removes the card from the play queue view only after the card has got there.
 * Subclasses register the same step before their own disappear animations.
 */
namespace Wizard.Battle.View.Vfx
{
    using System.Collections;

    public class StartPickCardVfx : SequentialVfxPlayer
    {
        protected readonly BattleCardBase pickedCard;
        protected readonly IBattleCardView pickedCardView;
        protected readonly StartPickCardVfx.WaitUntilCardIsQueuedToBePlayedVfx waitUntilQueuedVfx;

        public StartPickCardVfx(IBattleCardView cardView)
        {
            this.pickedCard = GameObjectExtensions.GetBattleCard(cardView.GameObject);
            this.pickedCardView = cardView;
            this.waitUntilQueuedVfx = new StartPickCardVfx.WaitUntilCardIsQueuedToBePlayedVfx(cardView);
        }

        /// <summary>
        /// A card can stay in the play queue only when it is its owner's own turn, it has a
        /// select-target play condition and it is still in hand. Otherwise cancelling returns this
        /// player unchanged.
        /// </summary>
        public override VfxBase Cancel()
        {
            var canPlayCardInHand = (this.pickedCard.IsSelfTurn && this.pickedCard.Skills.CheckWhenPlaySelectTargetSkillCondition) &&
              this.pickedCard.IsInHand;
            if (!canPlayCardInHand)
            {
                return this;
            }

            // The wait comes first so the removal never runs before the card view has been queued.
            return SequentialVfxPlayer.Create(new VfxBase[]
            {
                this.waitUntilQueuedVfx,
                InstantVfx.Create(() =>
                {
                    this.pickedCard.SelfBattlePlayer.BattleView.PlayQueueView.RemoveCardFromView(this.pickedCardView, false);
                })
            });
        }

        /// <summary>
        /// Ends as soon as the view's _isCardQueuedToBePlayed flag is true, checking it once on
        /// Play and then once per frame.
        /// </summary>
        protected class WaitUntilCardIsQueuedToBePlayedVfx : VfxBase
        {
            private IBattleCardView _cardView;

            public WaitUntilCardIsQueuedToBePlayedVfx(IBattleCardView cardView)
            {
                this._cardView = cardView;
            }

            public override void Play()
            {
                // Already queued: the step ends at once, without starting a coroutine.
                if (this._cardView._isCardQueuedToBePlayed)
                {
                    this.IsEnd = true;
                    return;
                }

                // Polling runs on the shared BattleCoroutine; if the flag never turns true, the
                // step never ends and any sequence holding it stays on it.
                BattleCoroutine.GetInstance().StartCoroutine(Wait());
            }

            private IEnumerator Wait()
            {
                while (!this._cardView._isCardQueuedToBePlayed)
                {
                    yield return null;
                }

                this.IsEnd = true;
            }
        }
    }
}
