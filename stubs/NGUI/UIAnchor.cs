// Stand-in for NGUI's UIAnchor: puts its object at a side or corner of a container widget or panel,
// or of the camera's view, moved by a share of that rectangle and by pixels.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Camera uiCamera = null;
	public GameObject container = null;
	public Side side = Side.Center;
	public bool runOnlyOnce = true;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;

	Transform mTrans;

	void Start()
	{
		if (uiCamera == null)
		{
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}
		Update();
	}

	static Vector2 SideFraction(Side side)
	{
		switch (side)
		{
			case Side.BottomLeft: return new Vector2(0f, 0f);
			case Side.Left: return new Vector2(0f, 0.5f);
			case Side.TopLeft: return new Vector2(0f, 1f);
			case Side.Top: return new Vector2(0.5f, 1f);
			case Side.TopRight: return new Vector2(1f, 1f);
			case Side.Right: return new Vector2(1f, 0.5f);
			case Side.BottomRight: return new Vector2(1f, 0f);
			case Side.Bottom: return new Vector2(0.5f, 0f);
			default: return new Vector2(0.5f, 0.5f);
		}
	}

	/// <summary>The rectangle anchored to, as world corners (bottom left, top left, top right, bottom right).</summary>
	Vector3[] GetCorners(out float unitsPerPixel)
	{
		unitsPerPixel = 1f;
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		if (root != null)
		{
			unitsPerPixel = root.transform.lossyScale.y * root.pixelSizeAdjustment;
		}
		if (container != null)
		{
			UIWidget wc = container.GetComponent<UIWidget>();
			if (wc != null)
			{
				return wc.worldCorners;
			}
			UIPanel pc = container.GetComponent<UIPanel>();
			if (pc != null && pc.clipping != UIDrawCall.Clipping.None)
			{
				return pc.worldCorners;
			}
		}
		if (uiCamera != null)
		{
			Vector3[] corners = UIRect.GetCameraCorners(uiCamera);
			unitsPerPixel = Vector3.Distance(corners[0], corners[1]) / Mathf.Max(1, Screen.height);
			return corners;
		}
		return null;
	}

	void Update()
	{
		if (mTrans == null)
		{
			mTrans = transform;
		}
		float unitsPerPixel;
		Vector3[] corners = GetCorners(out unitsPerPixel);
		if (corners != null)
		{
			Vector2 f = SideFraction(side) + relativeOffset;
			Vector3 right = corners[3] - corners[0];
			Vector3 up = corners[1] - corners[0];
			Vector3 point = corners[0] + right * f.x + up * f.y;
			point += right.normalized * (pixelOffset.x * unitsPerPixel) + up.normalized * (pixelOffset.y * unitsPerPixel);
			Transform parent = mTrans.parent;
			Vector3 local = parent != null ? parent.InverseTransformPoint(point) : point;
			local.z = mTrans.localPosition.z;
			if (mTrans.localPosition != local)
			{
				mTrans.localPosition = local;
			}
		}
		if (runOnlyOnce && Application.isPlaying)
		{
			enabled = false;
		}
	}
}
