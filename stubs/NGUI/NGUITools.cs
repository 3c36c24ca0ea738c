// Stand-in for NGUI's NGUITools: building and searching the UI's game object tree.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	static string mClipboard = "";

	/// <summary>The text the game copies and pastes (kept here, as there is no system clipboard).</summary>
	public static string clipboard
	{
		get { return mClipboard; }
		set { mClipboard = value ?? ""; }
	}

	/// <summary>A new empty child of the parent, on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>A copy of the prefab as a child of the parent, on the parent's layer, with its name kept.</summary>
	public static GameObject AddChild(this GameObject parent, GameObject prefab)
	{
		if (prefab == null)
		{
			return AddChild(parent);
		}
		GameObject go = Object.Instantiate(prefab);
		go.name = prefab.name;
		if (parent != null)
		{
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}

	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		return comp;
	}

	/// <summary>Detaches and destroys every child of the transform.</summary>
	public static void DestroyChildren(this Transform t)
	{
		List<GameObject> children = new List<GameObject>();
		for (int i = 0; i < t.childCount; ++i)
		{
			children.Add(t.GetChild(i).gameObject);
		}
		foreach (GameObject child in children)
		{
			child.transform.SetParent(null, true);
			Object.Destroy(child);
		}
	}

	/// <summary>The camera that draws the layer: the enabled one of deepest depth whose culling mask holds it.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		Camera best = null;
		foreach (Camera cam in Object.FindObjectsOfType<Camera>())
		{
			if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy && (cam.cullingMask & layerMask) != 0)
			{
				if (best == null || cam.depth > best.depth)
				{
					best = cam;
				}
			}
		}
		return best;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go == null ? null : FindInParents<T>(go.transform);
	}

	/// <summary>The first component of the type on the transform or one of its parents.</summary>
	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
		}
		return null;
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>Puts the object and all below it on the layer.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i)
		{
			SetLayer(t.GetChild(i).gameObject, layer);
		}
	}
}
