/*
 * Writes the three given strings into three serialized labels, two main lines and one sub line, in
 * a single call that overwrites all three labels.
 */
using UnityEngine;

namespace Wizard
{
    public class ExchangeConfirmDialog : MonoBehaviour
    {
        [SerializeField]
        UILabel _exchangeConfirmLabelMainFirst;
        [SerializeField]
        UILabel _exchangeConfirmLabelMainSecond;
        [SerializeField]
        UILabel _exchangeConfirmLabelSub;

        public void SetText(string mainTextFirst, string mainTextSecond, string subText)
        {
            _exchangeConfirmLabelMainFirst.text = mainTextFirst;
            _exchangeConfirmLabelMainSecond.text = mainTextSecond;
            _exchangeConfirmLabelSub.text = subText;
        }
    }
}
