using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lines its children up one after another, each taking as much room as its own widgets need,
/// with a gap between them: for children whose size changes with their text or contents.
/// </summary>
public class FlexibleGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Vertical;

	/// <summary>Space left between two children.</summary>
	public float spacing = 0f;

	public bool hideInactive = true;

	/// <summary>Places the children from the grid's origin, left to right or top to bottom, in their order.</summary>
	public void Reposition()
	{
		Transform trans = transform;
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < trans.childCount; i++)
		{
			Transform child = trans.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf)
			{
				children.Add(child);
			}
		}
		float position = 0f;
		foreach (Transform child in children)
		{
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(child, !hideInactive);
			Vector3 pos = child.localPosition;
			if (arrangement == Arrangement.Horizontal)
			{
				// The child's left edge goes where the previous one ended.
				pos.x = position - bounds.min.x * child.localScale.x;
				position += bounds.size.x * child.localScale.x + spacing;
			}
			else
			{
				// The child's top edge goes where the previous one ended.
				pos.y = -position - bounds.max.y * child.localScale.y;
				position += bounds.size.y * child.localScale.y + spacing;
			}
			child.localPosition = pos;
		}
	}
}
