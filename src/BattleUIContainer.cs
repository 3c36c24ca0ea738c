using UnityEngine;
using Wizard;

/// <summary>
/// The battle's own UI root: the menu and turn buttons, and the battery mark. While the menu is
/// off, nothing on it can be pressed.
/// </summary>
public class BattleUIContainer : MonoBehaviour
{
    public BattleButtonControl ButtonControl;
    public GameObject Battery;

    private int _disableCount;

    /// <summary>
    /// Turns the menu off. Every DisableMenu must be matched by an EnableMenu before the menu
    /// works again.
    /// </summary>
    public void DisableMenu()
    {
        _disableCount++;
        if (ButtonControl != null)
        {
            ButtonControl._isBattleMenuOptionsButtonPressable = false;
        }
    }

    public void EnableMenu()
    {
        if (_disableCount > 0)
        {
            _disableCount--;
        }
        if (_disableCount == 0 && ButtonControl != null)
        {
            ButtonControl._isBattleMenuOptionsButtonPressable = true;
        }
    }

    public bool IsEnableMenu()
    {
        return _disableCount == 0;
    }
}
