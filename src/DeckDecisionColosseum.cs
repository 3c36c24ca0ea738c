/*
 * Shows a deck confirmation message for the colosseum and ties a toggle to a saved player
 * preference. Init builds the label text from two system text entries, then calls SettingToggle.
 * SettingToggle loads the saved flag into the toggle and writes it back whenever the toggle
 * changes.
 */
using UnityEngine;
using Wizard;

public class DeckDecisionColosseum : MonoBehaviour
{
    #region SerializeField
    [SerializeField]
    private UILabel _mainTextLabel;
    [SerializeField]
    private Wizard.Dialog.Setting.ItemToggle _toggle;
    #endregion SerializeField

    public void Init(DeckData inDeck)
    {
        string mainText = Data.SystemText.Get("Card_0006", new string[] { inDeck.GetDeckName() });
        // The second entry is placed on its own line under the message that carries the deck name.
        mainText += "\n" + Data.SystemText.Get("Colosseum_0081");
                         
        _mainTextLabel.text = mainText;

        SettingToggle();
    }

    /// <summary>
    /// ItemToggleの初期化
    /// </summary>
    protected Wizard.Dialog.Setting.ItemToggle SettingToggle()
    {
        SystemText systemText = Wizard.Data.SystemText;

        Wizard.Dialog.Setting.ItemToggle item = _toggle;

        item.SetTitleLabel(systemText.Get("Colosseum_0085"));
        item.SetValue(PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.COLOSSEUM_PUBLISHED_SETTING), true);
        // The toggle's current value is stored under the same key it was loaded from, so the
        // choice carries over to the next time.
        item.AddChangeCallback(() =>
        {
            bool value = item.GetValue();
            PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.COLOSSEUM_PUBLISHED_SETTING, value);
        });

        item.SetActive_SeparatorLine(true);

        return item;
    }
}
