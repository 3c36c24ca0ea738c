/*
 * Pairs a text input with a label for the description dialog; setting InputValue writes both,
 * while reading returns only the input's value.
 */
using UnityEngine;


namespace Wizard
{
    public class GuildInputDescriptionDialog : MonoBehaviour
    {
        [SerializeField]
        private UIInput _inputText;

        [SerializeField]
        private UILabel _labelText;

        public string InputValue
        {
            get { return _inputText.value; }
            set
            {
                _inputText.value = value;
                _labelText.text = value;
            }
        }
    }
}
