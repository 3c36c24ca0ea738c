// Stand-in for NGUI's UIRoot: the top of a UI tree, scaled so that one unit below it is one pixel of
// a screen of activeHeight pixels.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		Flexible,
		Constrained,
		ConstrainedOnMobiles,
	}

	public enum Constraint
	{
		Fit,
		Fill,
		FitWidth,
		FitHeight,
	}

	public static List<UIRoot> list = new List<UIRoot>();

	public Scaling scalingStyle = Scaling.Flexible;
	public int manualWidth = 1280;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;
	public bool fitWidth = false;
	public bool fitHeight = true;

	Transform mTrans;

	public Constraint constraint
	{
		get
		{
			if (fitWidth)
			{
				return fitHeight ? Constraint.Fit : Constraint.FitWidth;
			}
			return fitHeight ? Constraint.FitHeight : Constraint.Fill;
		}
	}

	public Scaling activeScaling
	{
		get
		{
			Scaling scaling = scalingStyle;
			if (scaling == Scaling.ConstrainedOnMobiles)
			{
				return Application.isMobilePlatform ? Scaling.Constrained : Scaling.Flexible;
			}
			return scaling;
		}
	}

	/// <summary>The height of the screen in the root's units.</summary>
	public int activeHeight
	{
		get
		{
			Scaling scaling = activeScaling;
			if (scaling == Scaling.Flexible)
			{
				// The screen height is clamped to the limits. NGUI's UIRoot can also shrink
				// portrait screens and adjust the height by screen DPI, which this stub never
				// does.
				int height = Mathf.Max(2, Screen.height);
				if (height < minimumHeight)
				{
					return minimumHeight;
				}
				if (height > maximumHeight)
				{
					return maximumHeight;
				}
				return height;
			}
			Vector2 screen = new Vector2(Screen.width, Screen.height);
			float aspect = screen.x / Mathf.Max(1f, screen.y);
			float initialAspect = (float)manualWidth / manualHeight;
			switch (constraint)
			{
				case Constraint.FitWidth:
					return Mathf.RoundToInt(manualWidth / aspect);
				case Constraint.Fit:
					return aspect > initialAspect ? manualHeight : Mathf.RoundToInt(manualWidth / aspect);
				case Constraint.Fill:
					return aspect > initialAspect ? Mathf.RoundToInt(manualWidth / aspect) : manualHeight;
				default:
					return manualHeight;
			}
		}
	}

	/// <summary>How many of the root's units one screen pixel is.</summary>
	public float pixelSizeAdjustment
	{
		get { return GetPixelSizeAdjustment(Mathf.RoundToInt(Screen.height)); }
	}

	public static float GetPixelSizeAdjustment(GameObject go)
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(go);
		return root != null ? root.pixelSizeAdjustment : 1f;
	}

	public float GetPixelSizeAdjustment(int height)
	{
		height = Mathf.Max(2, height);
		if (activeScaling == Scaling.Constrained)
		{
			return (float)activeHeight / height;
		}
		if (height < minimumHeight)
		{
			return (float)minimumHeight / height;
		}
		if (height > maximumHeight)
		{
			return (float)maximumHeight / height;
		}
		return 1f;
	}

	/// <summary>Scales the root so that a camera of orthographic size 1 shows activeHeight units.</summary>
	public void UpdateScale()
	{
		if (mTrans == null)
		{
			mTrans = transform;
		}
		float calcActiveHeight = activeHeight;
		if (calcActiveHeight > 0f)
		{
			float size = 2f / calcActiveHeight;
			Vector3 ls = mTrans.localScale;
			if (!(Mathf.Abs(ls.x - size) <= float.Epsilon) || !(Mathf.Abs(ls.y - size) <= float.Epsilon) || !(Mathf.Abs(ls.z - size) <= float.Epsilon))
			{
				mTrans.localScale = new Vector3(size, size, size);
			}
		}
	}

	protected virtual void Awake()
	{
		mTrans = transform;
	}

	protected virtual void OnEnable()
	{
		list.Add(this);
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
	}

	protected virtual void Start()
	{
		UpdateScale();
	}

	void Update()
	{
		UpdateScale();
	}
}
