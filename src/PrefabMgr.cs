using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prefabs the game has loaded from the resources, by path: each is loaded once and kept
/// until it is unloaded.
/// </summary>
public class PrefabMgr
{
	private readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

	/// <summary>
	/// Loads the prefab at the path unless it is loaded already.
	/// </summary>
	public Object Load(string path)
	{
		Object obj;
		if (!m_Loaded.TryGetValue(path, out obj) || obj == null)
		{
			obj = Resources.Load(path);
			if (obj == null)
			{
				Debug.LogError("PrefabMgr: no prefab at " + path);
				return null;
			}
			m_Loaded[path] = obj;
		}
		return obj;
	}

	/// <summary>
	/// Loads the prefab at the path over frames, unless it is loaded already.
	/// </summary>
	public IEnumerator LoadAync(string path)
	{
		Object obj;
		if (m_Loaded.TryGetValue(path, out obj) && obj != null)
		{
			yield break;
		}
		ResourceRequest request = Resources.LoadAsync(path);
		yield return request;
		if (request.asset == null)
		{
			Debug.LogError("PrefabMgr: no prefab at " + path);
			yield break;
		}
		m_Loaded[path] = request.asset;
	}

	/// <summary>
	/// The loaded prefab at the path; one not loaded yet is loaded now.
	/// </summary>
	public GameObject Get(string path)
	{
		return Load(path) as GameObject;
	}

	public Object GetObj(string path)
	{
		return Load(path);
	}

	public void UnLoad(string path)
	{
		m_Loaded.Remove(path);
	}

	/// <summary>
	/// A copy of the object under the parent, keeping the object's own local placement and taking
	/// the parent's layer.
	/// </summary>
	public GameObject CloneObjectToParent(GameObject original, GameObject parent)
	{
		GameObject clone = Object.Instantiate(original) as GameObject;
		clone.name = original.name;
		Transform transform = clone.transform;
		transform.SetParent(parent.transform, false);
		transform.localPosition = original.transform.localPosition;
		transform.localRotation = original.transform.localRotation;
		transform.localScale = original.transform.localScale;
		clone.layer = parent.layer;
		return clone;
	}
}
