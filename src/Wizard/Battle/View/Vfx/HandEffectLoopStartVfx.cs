/*
 * Turns on a looping hand-card frame effect chosen by HandEffectType, whose only value is the
 * spell boost frame, unless the card counts as an action card.
 */
using System;

namespace Wizard.Battle.View.Vfx
{
	public class HandEffectLoopStartVfx : VfxBase
	{
		private readonly IBattleCardView _view;
		private readonly Func<bool> _getIsActionCard;
		private readonly HandEffectType _type;

		public HandEffectLoopStartVfx(IBattleCardView view, Func<bool> getIsActionCard, HandEffectType type)
		{
			_view = view;
			_getIsActionCard = getIsActionCard;
			_type = type;
		}

		public enum HandEffectType
		{
			SpellCharge = 0
		}

		public override void Play()
		{
			base.Play();

			// IsEnd is set before the early return, so the effect counts as finished whether or
			// not anything is shown.
			IsEnd = true;

      // The delegate is read at play time, so it reflects the card's state when the queue reaches
      // this step.
      if (_getIsActionCard.Invoke())
        return;

			switch (_type)
			{
				case HandEffectType.SpellCharge:
					_view.CardTemplate._spellBoostFrameEffect.SetActive(true);
					break;

				default:
					break;
			}

    }
	}
}
