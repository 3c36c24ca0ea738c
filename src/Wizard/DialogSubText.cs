/*
 * Holds one serialized UILabel, exposes it read-only and writes the given text straight into it.
 */
using UnityEngine;

namespace Wizard
{
    public class DialogSubText : MonoBehaviour
    {
        [SerializeField]
        private UILabel _labelSubText = null;
        public UILabel LabelSubText
        {
            get
            {
                return _labelSubText;
            }
        }

        public void SetSubText(string text)
        {
            _labelSubText.text = text;
        }
    }
}
