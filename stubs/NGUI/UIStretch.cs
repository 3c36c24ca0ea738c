// Stand-in for NGUI's UIStretch: sizes its widget (or scales its object) to a share of a container
// widget or panel, or of the screen.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
		BasedOnHeight,
		FillKeepingRatio,
		FitInternalKeepingRatio,
	}

	public Camera uiCamera = null;
	public GameObject container = null;
	public Style style = Style.None;
	public bool runOnlyOnce = true;
	public Vector2 relativeSize = Vector2.one;
	public Vector2 initialSize = Vector2.one;
	public Vector2 borderPadding = Vector2.zero;

	void Start()
	{
		if (uiCamera == null)
		{
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}
		Update();
	}

	/// <summary>The size stretched to, in the UI's units.</summary>
	Vector2 ContainerSize()
	{
		if (container != null)
		{
			UIWidget wc = container.GetComponent<UIWidget>();
			if (wc != null)
			{
				Vector3 scale = wc.cachedTransform.localScale;
				return new Vector2(wc.width * scale.x, wc.height * scale.y);
			}
			UIPanel pc = container.GetComponent<UIPanel>();
			if (pc != null)
			{
				return pc.GetViewSize();
			}
		}
		// Without a container the whole screen is used and uiCamera is never read. NGUI's
		// UIStretch uses that camera's pixel rectangle, which is smaller under a viewport.
		float adjustment = UIRoot.GetPixelSizeAdjustment(gameObject);
		return new Vector2(Screen.width * adjustment, Screen.height * adjustment);
	}

	void Update()
	{
		if (style != Style.None)
		{
			Vector2 rect = ContainerSize();
			UIWidget widget = GetComponent<UIWidget>();
			Vector3 size = widget != null ? new Vector3(widget.width, widget.height, 1f) : transform.localScale;
			float rectAspect = rect.x / Mathf.Max(1f, rect.y);
			float initialAspect = initialSize.x / Mathf.Max(0.0001f, initialSize.y);
			switch (style)
			{
				case Style.BasedOnHeight:
					size.x = relativeSize.x * rect.y;
					size.y = relativeSize.y * rect.y;
					break;
				case Style.FillKeepingRatio:
					if (initialAspect < rectAspect)
					{
						float scale = rect.x / initialSize.x;
						size.x = rect.x;
						size.y = initialSize.y * scale;
					}
					else
					{
						float scale = rect.y / initialSize.y;
						size.x = initialSize.x * scale;
						size.y = rect.y;
					}
					break;
				case Style.FitInternalKeepingRatio:
					if (initialAspect > rectAspect)
					{
						float scale = rect.x / initialSize.x;
						size.x = rect.x;
						size.y = initialSize.y * scale;
					}
					else
					{
						float scale = rect.y / initialSize.y;
						size.x = initialSize.x * scale;
						size.y = rect.y;
					}
					break;
				default:
					if (style == Style.Horizontal || style == Style.Both)
					{
						size.x = relativeSize.x * rect.x;
					}
					if (style == Style.Vertical || style == Style.Both)
					{
						size.y = relativeSize.y * rect.y;
					}
					break;
			}
			size.x -= borderPadding.x;
			size.y -= borderPadding.y;
			if (widget != null)
			{
				widget.width = Mathf.RoundToInt(size.x);
				widget.height = Mathf.RoundToInt(size.y);
			}
			else
			{
				transform.localScale = size;
			}
		}
		if (runOnlyOnce && Application.isPlaying)
		{
			enabled = false;
		}
	}
}
