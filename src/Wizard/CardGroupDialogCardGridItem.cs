/*
 * Exposes a row prefab's UIGrid, into which the card group dialog parents cards.
 */
using UnityEngine;

namespace Wizard
{
    public class CardGroupDialogCardGridItem : MonoBehaviour
    {
        [SerializeField] private UIGrid _grid;
        public UIGrid Grid => _grid;
    }
}
