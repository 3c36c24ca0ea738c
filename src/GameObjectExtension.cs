using UnityEngine;

/// <summary>
/// Extension methods on GameObject used by the screens.
/// </summary>
public static class GameObjectExtension
{
	/// <summary>
	/// Puts the object on the layer, and with includeChildren every object below it too, so a
	/// camera that draws that layer shows the whole tree.
	/// </summary>
	public static void SetLayer(this GameObject go, int layer, bool includeChildren = true)
	{
		if (go == null)
		{
			return;
		}
		go.layer = layer;
		if (!includeChildren)
		{
			return;
		}
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			SetLayer(t.GetChild(i).gameObject, layer, true);
		}
	}
}
