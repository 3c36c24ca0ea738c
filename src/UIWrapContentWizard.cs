using UnityEngine;

/// <summary>
/// UIWrapContent whose items can be laid out again from the start, for a list whose length or
/// contents changed. Children added after the last layout are taken in on the next wrap.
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

	public override bool WrapContent()
	{
		// With hideInactive the count changes as children are culled, so only a plain list is checked.
		if (mTrans != null && !hideInactive && mTrans.childCount != mChildren.Count)
		{
			SortBasedOnScrollMovement();
		}
		return base.WrapContent();
	}
}
