/*
 * Abstract base for setting-dialog rows: each subclass decides how change callbacks are registered
 * and how its separator line is shown.
 */
using UnityEngine;

namespace Wizard.Dialog.Setting
{
    public abstract class Item : MonoBehaviour
    {
        public abstract void AddChangeCallback(EventDelegate.Callback callback);
        public abstract void SetActive_SeparatorLine(bool isActive);
    }
}
