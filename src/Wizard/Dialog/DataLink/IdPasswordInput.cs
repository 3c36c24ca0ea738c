/*
 * Holds the ID and password input fields of a data-link form; ResetInputValue clears both to an
 * empty string.
 */
using UnityEngine;
using Wizard.Dialog.Setting;

namespace Wizard.Dialog.DataLink
{
    public class IdPasswordInput : MonoBehaviour
    {
        [SerializeField]
        public UIInputWizard _idInput;

        [SerializeField]
        public UIInputWizard _passwordInput;

        public void ResetInputValue()
        {
            _idInput.value = string.Empty;
            _passwordInput.value = string.Empty;
        }
    }
}
