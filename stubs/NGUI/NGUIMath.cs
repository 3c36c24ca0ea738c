// Stand-in for NGUI's NGUIMath: the pivot, bounds, rectangle and spring arithmetic the UI uses.
using UnityEngine;

public static class NGUIMath
{
	public static int HexToDecimal(char ch)
	{
		if (ch >= '0' && ch <= '9')
		{
			return ch - '0';
		}
		if (ch >= 'a' && ch <= 'f')
		{
			return 10 + ch - 'a';
		}
		if (ch >= 'A' && ch <= 'F')
		{
			return 10 + ch - 'A';
		}
		return 0xF;
	}

	/// <summary>The angle brought into the range -180..180.</summary>
	public static float WrapAngle(float angle)
	{
		while (angle > 180f)
		{
			angle -= 360f;
		}
		while (angle < -180f)
		{
			angle += 360f;
		}
		return angle;
	}

	/// <summary>The pivot as a fraction of the rectangle: (0,0) bottom left to (1,1) top right.</summary>
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom)
		{
			v.x = 0.5f;
		}
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight)
		{
			v.x = 1f;
		}
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right)
		{
			v.y = 0.5f;
		}
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight)
		{
			v.y = 1f;
		}
		return v;
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		return CalculateRelativeWidgetBounds(trans, trans, false);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans, bool considerInactive)
	{
		return CalculateRelativeWidgetBounds(trans, trans, considerInactive);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		return CalculateRelativeWidgetBounds(relativeTo, content, false);
	}

	/// <summary>The bounds of every widget under content, in relativeTo's space; empty at the origin if none.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive)
	{
		if (content == null || relativeTo == null)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>(considerInactive);
		bool found = false;
		Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
		{
			if (!considerInactive && !w.enabled)
			{
				continue;
			}
			Vector3[] corners = w.worldCorners;
			for (int j = 0; j < 4; ++j)
			{
				Vector3 v = relativeTo.InverseTransformPoint(corners[j]);
				vMin = Vector3.Min(v, vMin);
				vMax = Vector3.Max(v, vMax);
			}
			found = true;
		}
		if (!found)
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}
		Bounds b = new Bounds(vMin, Vector3.zero);
		b.Encapsulate(vMax);
		return b;
	}

	/// <summary>How far a rectangle must move to lie within an area (or cover it, when larger).</summary>
	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		Vector2 offset = Vector2.zero;
		float contentX = maxRect.x - minRect.x;
		float contentY = maxRect.y - minRect.y;
		float areaX = maxArea.x - minArea.x;
		float areaY = maxArea.y - minArea.y;
		if (contentX > areaX)
		{
			float diff = contentX - areaX;
			minArea.x -= diff;
			maxArea.x += diff;
		}
		if (contentY > areaY)
		{
			float diff = contentY - areaY;
			minArea.y -= diff;
			maxArea.y += diff;
		}
		if (minRect.x < minArea.x)
		{
			offset.x += minArea.x - minRect.x;
		}
		if (maxRect.x > maxArea.x)
		{
			offset.x -= maxRect.x - maxArea.x;
		}
		if (minRect.y < minArea.y)
		{
			offset.y += minArea.y - minRect.y;
		}
		if (maxRect.y > maxArea.y)
		{
			offset.y -= maxRect.y - maxArea.y;
		}
		return offset;
	}

	/// <summary>The share of the way a spring of this strength moves in the time (strength per millisecond).</summary>
	static float SpringFactor(float strength, float deltaTime)
	{
		if (deltaTime > 1f)
		{
			deltaTime = 1f;
		}
		float ms = Mathf.Round(deltaTime * 1000f);
		float step = Mathf.Clamp01(0.001f * strength);
		return 1f - Mathf.Pow(1f - step, ms);
	}

	public static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		return from + (to - from) * SpringFactor(strength, deltaTime);
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return from + (to - from) * SpringFactor(strength, deltaTime);
	}

	/// <summary>Slows the velocity down over the time and gives how far it carried.</summary>
	public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
	{
		if (deltaTime > 1f)
		{
			deltaTime = 1f;
		}
		float dampening = 1f - strength * 0.001f;
		float ms = Mathf.Round(deltaTime * 1000f);
		float total = Mathf.Pow(dampening, ms);
		Vector3 travelled = velocity * ((total - 1f) / Mathf.Log(dampening));
		velocity = velocity * total;
		return travelled * 0.06f;
	}

	/// <summary>The four corners (bottom left, top left, top right, bottom right) of a rectangle centred by a pivot.</summary>
	public static Vector3[] GetCorners(Vector2 size, Vector2 pivotOffset)
	{
		float x0 = -pivotOffset.x * size.x;
		float y0 = -pivotOffset.y * size.y;
		float x1 = x0 + size.x;
		float y1 = y0 + size.y;
		return new[]
		{
			new Vector3(x0, y0, 0f),
			new Vector3(x0, y1, 0f),
			new Vector3(x1, y1, 0f),
			new Vector3(x1, y0, 0f),
		};
	}
}
