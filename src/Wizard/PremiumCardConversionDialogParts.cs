/*
 * Fills the premium card conversion dialog: Initialize shows the card name, the player's current
 * orb count and that count minus one, then picks a single warning line from the card's rules. For
 * example, with 5 orbs the before label reads 5 and the after text is built from 4.
 */
using UnityEngine;

namespace Wizard
{
    public class PremiumCardConversionDialogParts : MonoBehaviour
    {
        [SerializeField]
        private UILabel _text2 = null;
        [SerializeField]
        private UILabel _textWarning = null;
        [SerializeField]
        private UILabel _beforeOrbNum = null;
        [SerializeField]
        private UILabel _afterOrbNum = null;

        public void Initialize(CardParameter cardData)
        {
            SystemText text = Data.SystemText;
            _text2.text = text.Get("Card_0162_3", cardData.CardName);
            _beforeOrbNum.text = PlayerStaticData.UserOrbNum.ToString();
            _afterOrbNum.text = text.Get("Card_0162_6", (PlayerStaticData.UserOrbNum - 1).ToString());
            SetWarningText(cardData);
        }

        private void SetWarningText(CardParameter cardData)
        {
            // Checks run in order, so a pre-release card hides the warning even when it is
            // unavailable in Unlimited.
            if (cardData.IsPreReleaseCard)
            {
                _textWarning.gameObject.SetActive(false);
                return;
            }

            SystemText text = Data.SystemText;
            if (!cardData.IsAvailableFormat(Format.Unlimited))
            {
                _textWarning.gameObject.SetActive(true);
                _textWarning.text = text.Get("Card_0204");
                return;
            }

            // Only limits of 1 or 2 copies get a warning; any other limit hides it.
            if (cardData.SameKindNumMaxInUnlimited == 1)
            {
                _textWarning.gameObject.SetActive(true);
                _textWarning.text = text.Get("Card_0205");
                return;
            }
            else if (cardData.SameKindNumMaxInUnlimited == 2)
            {
                _textWarning.gameObject.SetActive(true);
                _textWarning.text = text.Get("Card_0206");
                return;
            }

            _textWarning.gameObject.SetActive(false);
           
        }
    }
}
