/*
 * Shows a text label and a toggle titled from system text; on Start the toggle takes its value
 * from a stored player preference and writes every later change back to that preference. SetText
 * replaces the label text.
 */
using UnityEngine;

namespace Wizard
{
    public class DeckCopyDialog : MonoBehaviour
    {
        [SerializeField]
        private UILabel _textLabel;

        [SerializeField]
        private Wizard.Dialog.Setting.ItemToggle _itemToggle;

        // Start is called before the first frame update
        private void Start()
        {
            _itemToggle.SetTitleLabel(SystemText.Get("Card_0181"));
            _itemToggle.SetValue(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.IS_COPY_SLEEVE_AND_SKIN), true);
            _itemToggle.AddChangeCallback(() =>
            {
                PlayerPrefsWrapper.SetBool(
                    PlayerPrefsWrapper.IS_COPY_SLEEVE_AND_SKIN,
                    _itemToggle.GetValue());
            });
        }

        public void SetText(string text)
        {
            _textLabel.text = text;
        }
    }
}
