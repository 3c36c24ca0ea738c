using UnityEngine;

/// <summary>
/// The game's standing objects: the set-up object the managers hang their components on, and
/// the UI container, a layer of UI with its own camera that the battle and card screens put
/// their parts under.
/// </summary>
public class GameObjMgr
{
	private const string UI_CONTAINER_NAME = "_UIContainer";
	private const string UI_CONTAINER_CAMERA_NAME = "UIContainerCamera";

	private readonly GameObject m_GameObj;
	private GameObject m_UIContainer;
	private Camera m_UIContainerCam;

	public GameObjMgr(GameObject gameObj)
	{
		m_GameObj = gameObj;
	}

	public GameObject GetGameObj()
	{
		return m_GameObj;
	}

	/// <summary>
	/// The UI container, made under the set-up object the first time it is asked for.
	/// </summary>
	public GameObject GetUIContainer()
	{
		if (m_UIContainer == null)
		{
			m_UIContainer = new GameObject(UI_CONTAINER_NAME);
			m_UIContainer.layer = (int)GameMgr.LAYER.UI;
			if (m_GameObj != null)
			{
				m_UIContainer.transform.SetParent(m_GameObj.transform, false);
			}
			GameObject cameraObj = new GameObject(UI_CONTAINER_CAMERA_NAME);
			cameraObj.layer = (int)GameMgr.LAYER.UI;
			cameraObj.transform.SetParent(m_UIContainer.transform, false);
			m_UIContainerCam = cameraObj.AddComponent<Camera>();
			m_UIContainerCam.orthographic = true;
			m_UIContainerCam.clearFlags = CameraClearFlags.Depth;
			m_UIContainerCam.cullingMask = 1 << (int)GameMgr.LAYER.UI;
		}
		return m_UIContainer;
	}

	public Camera GetUIContainerCam()
	{
		GetUIContainer();
		return m_UIContainerCam;
	}

	/// <summary>
	/// A copy of the prefab at the path under the UI container, which is shown.
	/// </summary>
	public GameObject AddUIContainerChildPrefab(string path)
	{
		GameObject container = GetUIContainer();
		container.SetActive(true);
		return NGUITools.AddChild(container, GameMgr.GetIns().GetPrefabMgr().Get(path));
	}

	/// <summary>
	/// A copy of the prefab under the UI manager's root.
	/// </summary>
	public GameObject AddUIManagerChildPrefab(GameObject prefab)
	{
		return NGUITools.AddChild(UIManager.GetInstance().gameObject, prefab);
	}
}
