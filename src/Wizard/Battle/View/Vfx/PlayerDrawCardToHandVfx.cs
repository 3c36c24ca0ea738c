using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>The steps of putting a card into the player's hand.</summary>
    public static class PlayerDrawCardToHandVfx
    {
        /// <summary>The card's object goes under the player's hand and onto the layer of the cards.</summary>
        public class ChangePlayerHandCardParentVfx : VfxBase
        {
            private readonly IBattleCardView _view;

            public ChangePlayerHandCardParentVfx(IBattleCardView view)
            {
                _view = view;
            }

            public override void Play()
            {
                base.Play();
                var hand = BattleManagerBase.GetIns().BattlePlayer.BattleView.HandDeck;
                var cardObject = _view.GameObject;
                if (cardObject != null && hand != null)
                {
                    cardObject.transform.SetParent(hand.transform);
                    MotionUtils.SetLayerAll(cardObject, FakeDrag.CARD_LAYER);
                    cardObject.SetActive(true);
                }
                IsEnd = true;
            }
        }
    }
}
