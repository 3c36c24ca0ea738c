// Stand-in for NGUI's UIDragScrollView: passes the presses, drags and scrolls its object receives
// on to a scroll view (the one given, or the one above it).
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	/// <summary>Whether presses and drags reach the scroll view (scrolling always does).</summary>
	public bool _dragEnabled = true;

	Transform mTrans;
	bool mAutoFind = false;

	void OnEnable()
	{
		mTrans = transform;
		if (scrollView == null)
		{
			mAutoFind = true;
			FindScrollView();
		}
	}

	void FindScrollView()
	{
		UIScrollView sv = NGUITools.FindInParents<UIScrollView>(mTrans);
		if (scrollView == null || (mAutoFind && sv != scrollView))
		{
			scrollView = sv;
		}
	}

	void OnPress(bool pressed)
	{
		if (mAutoFind && scrollView != null && !mTrans.IsChildOf(scrollView.transform))
		{
			FindScrollView();
		}
		if (scrollView != null && enabled && _dragEnabled && NGUITools.GetActive(gameObject))
		{
			scrollView.Press(pressed);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && enabled && _dragEnabled && NGUITools.GetActive(this))
		{
			scrollView.Drag();
		}
	}

	void OnScroll(float delta)
	{
		if (scrollView != null && NGUITools.GetActive(this))
		{
			scrollView.Scroll(delta);
		}
	}

	void OnPan(Vector2 delta)
	{
		if (scrollView != null && NGUITools.GetActive(this))
		{
			scrollView.OnPan(delta);
		}
	}
}
