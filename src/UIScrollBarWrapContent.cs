using UnityEngine;

/// <summary>
/// Scroll bar of a scroll view whose items are recycled by a wrap content. The wrap content moves
/// a child by one turn of the pool at a time, so after the bar makes a long jump the content is
/// wrapped again until every child has caught up with the view.
/// </summary>
public class UIScrollBarWrapContent : UIScrollBar
{
	/// <summary>Longest run of wrap passes after one jump, in case the children never settle.</summary>
	private const int MAX_WRAP_PASS = 1000;

	public UIWrapContent m_WrapContents;

	private float _lastValue = -1f;

	private void LateUpdate()
	{
		if (m_WrapContents == null || !m_WrapContents.isActiveAndEnabled)
		{
			_lastValue = value;
			return;
		}
		if (Mathf.Approximately(_lastValue, value))
		{
			return;
		}
		_lastValue = value;
		for (int i = 0; i < MAX_WRAP_PASS; i++)
		{
			if (m_WrapContents.WrapContent())
			{
				break;
			}
		}
	}
}
