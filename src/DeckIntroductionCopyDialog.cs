/*
 * Shows a label and a foil-preference toggle loaded from the saved user config, and sends each
 * later toggle change through DeckCardEditUI.
 */
using UnityEngine;
using Wizard.Dialog.Setting;

public class DeckIntroductionCopyDialog : MonoBehaviour
{
    [SerializeField] private UILabel _label;

    public string Label
    {
        set { _label.text = value; }
    }

    [SerializeField] private ItemToggle _premium;

    void Start()
    {
        var premium = _premium;
        var isFoilPreferred = Wizard.Data.Load.data._userConfig.IsFoilPreferred;
        premium.SetValue(isFoilPreferred, true);
        // The callback is registered after the initial SetValue.
        premium.AddChangeCallback(() =>
        {
            var value = premium.GetValue();
            Wizard.DeckCardEdit.DeckCardEditUI.SendConfigUpdateFoilPreferred(value);
        });

        // 区切り線表示
        premium.SetActive_SeparatorLine(true);
    }
}
