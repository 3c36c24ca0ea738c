using UnityEngine;

/// <summary>
/// UIWrapContent whose items can be laid out again from the start, for a list whose length or
/// contents changed.
/// </summary>
public class UIWrapContentWizard : UIWrapContent
{
	/// <summary>
	/// Lines the children up again from the first index, fills each through onInitializeItem,
	/// and wraps them to the view.
	/// </summary>
	public void resetItems()
	{
		SortBasedOnScrollMovement();
		if (mScroll == null)
		{
			return;
		}
		WrapContent();
	}
}
