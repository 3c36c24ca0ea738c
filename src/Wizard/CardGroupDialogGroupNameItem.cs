/*
 * Exposes a heading prefab's label, whose text the card group dialog sets to the group name.
 */
using UnityEngine;

namespace Wizard
{
    public class CardGroupDialogGroupNameItem : MonoBehaviour
    {
        [SerializeField] private UILabel _label;
        public UILabel Label => _label;
    }
}
