// Stand-in for NGUI's UIRect: the base of widgets and panels, with their alpha chain and the
// anchors that tie each side of the rectangle to another rectangle, a camera's view or a point.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative = 0f;
		public int absolute = 0;

		[NonSerialized] public UIRect rect;
		[NonSerialized] public Camera targetCam;

		public AnchorPoint()
		{
		}

		public AnchorPoint(float relative)
		{
			this.relative = relative;
		}

		public void Set(float relative, float absolute)
		{
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			Set(relative, absolute);
		}

		/// <summary>Finds what the target is: a rectangle, a camera or a plain point.</summary>
		public void Resolve()
		{
			rect = null;
			targetCam = null;
			if (target != null)
			{
				rect = target.GetComponent<UIRect>();
				if (rect == null)
				{
					targetCam = target.GetComponent<Camera>();
				}
			}
		}

		/// <summary>The middles of the target's left, top, right and bottom sides in relativeTo's space; null for a point.</summary>
		public Vector3[] GetSides(Transform relativeTo)
		{
			if (target == null)
			{
				return null;
			}
			if (rect != null)
			{
				return rect.GetSides(relativeTo);
			}
			if (targetCam != null)
			{
				return GetCameraSides(targetCam, relativeTo);
			}
			return null;
		}
	}

	public enum AnchorUpdate
	{
		OnEnable,
		OnUpdate,
		OnStart,
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint();
	public AnchorPoint topAnchor = new AnchorPoint(1f);
	public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

	protected GameObject mGo;
	protected Transform mTrans;
	protected bool mStarted = false;
	[NonSerialized] int mUpdateFrame = -1;

	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null)
			{
				mGo = gameObject;
			}
			return mGo;
		}
	}

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null)
			{
				mTrans = transform;
			}
			return mTrans;
		}
	}

	public bool isAnchored
	{
		get { return (leftAnchor.target || rightAnchor.target || topAnchor.target || bottomAnchor.target) && canBeAnchored; }
	}

	public virtual bool canBeAnchored
	{
		get { return true; }
	}

	/// <summary>The nearest rectangle above this one.</summary>
	public UIRect parent
	{
		get { return cachedTransform.parent != null ? NGUITools.FindInParents<UIRect>(cachedTransform.parent) : null; }
	}

	public UIRoot root
	{
		get { return NGUITools.FindInParents<UIRoot>(cachedTransform); }
	}

	public abstract float alpha { get; set; }

	/// <summary>The alpha with every rectangle above it applied.</summary>
	public float finalAlpha
	{
		get { return CalculateFinalAlpha(Time.frameCount); }
	}

	public abstract float CalculateFinalAlpha(int frameID);

	public abstract Vector3[] localCorners { get; }

	public abstract Vector3[] worldCorners { get; }

	/// <summary>The middles of the left, top, right and bottom sides in relativeTo's space.</summary>
	public virtual Vector3[] GetSides(Transform relativeTo)
	{
		return SidesOf(worldCorners, relativeTo);
	}

	protected static Vector3[] SidesOf(Vector3[] corners, Transform relativeTo)
	{
		Vector3[] sides = new Vector3[4];
		sides[0] = Vector3.Lerp(corners[0], corners[1], 0.5f);
		sides[1] = Vector3.Lerp(corners[1], corners[2], 0.5f);
		sides[2] = Vector3.Lerp(corners[2], corners[3], 0.5f);
		sides[3] = Vector3.Lerp(corners[3], corners[0], 0.5f);
		if (relativeTo != null)
		{
			for (int i = 0; i < 4; ++i)
			{
				sides[i] = relativeTo.InverseTransformPoint(sides[i]);
			}
		}
		return sides;
	}

	/// <summary>The corners of what the camera sees (bottom left, top left, top right, bottom right) in world space.</summary>
	public static Vector3[] GetCameraCorners(Camera cam)
	{
		Vector3[] corners = new Vector3[4];
		float depth = Mathf.Lerp(cam.nearClipPlane, cam.farClipPlane, 0.5f);
		if (cam.orthographic)
		{
			float os = cam.orthographicSize;
			float aspect = cam.aspect;
			Transform t = cam.transform;
			Vector3 center = t.position + t.forward * depth;
			Vector3 right = t.right * (os * aspect);
			Vector3 up = t.up * os;
			corners[0] = center - right - up;
			corners[1] = center - right + up;
			corners[2] = center + right + up;
			corners[3] = center + right - up;
		}
		else
		{
			corners[0] = cam.ViewportToWorldPoint(new Vector3(0f, 0f, depth));
			corners[1] = cam.ViewportToWorldPoint(new Vector3(0f, 1f, depth));
			corners[2] = cam.ViewportToWorldPoint(new Vector3(1f, 1f, depth));
			corners[3] = cam.ViewportToWorldPoint(new Vector3(1f, 0f, depth));
		}
		return corners;
	}

	public static Vector3[] GetCameraSides(Camera cam, Transform relativeTo)
	{
		return SidesOf(GetCameraCorners(cam), relativeTo);
	}

	/// <summary>Finds the anchors' targets again.</summary>
	public void ResetAnchors()
	{
		leftAnchor.Resolve();
		rightAnchor.Resolve();
		bottomAnchor.Resolve();
		topAnchor.Resolve();
	}

	/// <summary>Moves and sizes the rectangle to its anchors now.</summary>
	public void UpdateAnchors()
	{
		if (isAnchored)
		{
			mUpdateFrame = Time.frameCount;
			OnAnchor();
		}
	}

	public void ResetAndUpdateAnchors()
	{
		ResetAnchors();
		UpdateAnchors();
	}

	public void SetAnchor(GameObject go)
	{
		SetAnchor(go != null ? go.transform : null);
	}

	/// <summary>Anchors all four sides to the target's sides.</summary>
	public void SetAnchor(Transform t)
	{
		leftAnchor.target = t;
		rightAnchor.target = t;
		topAnchor.target = t;
		bottomAnchor.target = t;
		ResetAnchors();
		UpdateAnchors();
	}

	/// <summary>Anchors all four sides to the target's sides, each side moved by the offset given.</summary>
	public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
	{
		Transform t = go != null ? go.transform : null;
		leftAnchor.target = t;
		rightAnchor.target = t;
		topAnchor.target = t;
		bottomAnchor.target = t;
		leftAnchor.relative = 0f;
		rightAnchor.relative = 1f;
		bottomAnchor.relative = 0f;
		topAnchor.relative = 1f;
		leftAnchor.absolute = left;
		rightAnchor.absolute = right;
		bottomAnchor.absolute = bottom;
		topAnchor.absolute = top;
		ResetAnchors();
		UpdateAnchors();
	}

	/// <summary>A side's anchor as a point in the parent's space, for a target that is neither rectangle nor camera.</summary>
	protected Vector3 GetLocalPos(AnchorPoint ac, Transform trans)
	{
		return trans != null ? trans.InverseTransformPoint(ac.target.position) : ac.target.position;
	}

	protected abstract void OnAnchor();

	protected virtual void OnInit()
	{
		mStarted = false;
		ResetAnchors();
	}

	protected virtual void OnStart()
	{
	}

	protected virtual void OnUpdate()
	{
	}

	protected virtual void Awake()
	{
		mGo = gameObject;
		mTrans = transform;
	}

	protected virtual void OnEnable()
	{
		mUpdateFrame = -1;
		if (updateAnchors == AnchorUpdate.OnEnable)
		{
			ResetAnchors();
			UpdateAnchors();
		}
		if (mStarted)
		{
			OnInit();
		}
		mUpdateFrame = -1;
	}

	protected virtual void OnDisable()
	{
	}

	protected void Start()
	{
		mStarted = true;
		OnInit();
		OnStart();
		if (updateAnchors != AnchorUpdate.OnUpdate || isAnchored)
		{
			UpdateAnchors();
		}
	}

	public void Update()
	{
		if (updateAnchors == AnchorUpdate.OnUpdate && mUpdateFrame != Time.frameCount && isAnchored)
		{
			UpdateAnchors();
		}
		OnUpdate();
	}
}
