// Stand-in for NGUI's UIWidgetContainer: the common base of behaviours that hold widgets (buttons,
// toggles, grids, tables, progress bars), so code can treat them alike.
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}
