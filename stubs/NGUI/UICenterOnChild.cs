// Stand-in for NGUI's UICenterOnChild: springs the scroll view above it so that the child nearest
// the view's centre (or the one asked for) comes to the centre.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	/// <summary>
	/// Never read in this stub. NGUI's UICenterOnChild uses it to move on to the next or previous
	/// child after a drag longer than this.
	/// </summary>
	public float nextPageThreshold = 0f;
	public SpringPanel.OnFinished onFinished;

	UIScrollView mScrollView;

	void Start()
	{
		Recenter();
	}

	void OnEnable()
	{
		if (mScrollView != null)
		{
			mScrollView.centerOnChild = this;
			Recenter();
		}
	}

	void OnDisable()
	{
		if (mScrollView != null && mScrollView.centerOnChild == this)
		{
			mScrollView.centerOnChild = null;
		}
	}

	bool FindScrollView()
	{
		if (mScrollView == null)
		{
			mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			if (mScrollView == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);
				enabled = false;
				return false;
			}
			mScrollView.centerOnChild = this;
		}
		return mScrollView.panel != null;
	}

	/// <summary>Centres the active child nearest the view's centre.</summary>
	public void Recenter()
	{
		if (!FindScrollView())
		{
			return;
		}
		Vector3[] corners = mScrollView.panel.worldCorners;
		Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
		Transform trans = transform;
		float min = float.MaxValue;
		Transform closest = null;
		for (int i = 0; i < trans.childCount; ++i)
		{
			Transform t = trans.GetChild(i);
			if (!t.gameObject.activeInHierarchy)
			{
				continue;
			}
			float sqrDist = Vector3.SqrMagnitude(t.position - panelCenter);
			if (sqrDist < min)
			{
				min = sqrDist;
				closest = t;
			}
		}
		CenterOn(closest, panelCenter);
	}

	void CenterOn(Transform target, Vector3 panelCenter)
	{
		if (target != null && mScrollView != null && mScrollView.panel != null)
		{
			Transform panelTrans = mScrollView.panel.cachedTransform;
			Vector3 cp = panelTrans.InverseTransformPoint(target.position);
			Vector3 cc = panelTrans.InverseTransformPoint(panelCenter);
			Vector3 localOffset = cp - cc;
			if (!mScrollView.canMoveHorizontally)
			{
				localOffset.x = 0f;
			}
			if (!mScrollView.canMoveVertically)
			{
				localOffset.y = 0f;
			}
			localOffset.z = 0f;
			SpringPanel.Begin(mScrollView.panel.cachedGameObject, panelTrans.localPosition - localOffset, springStrength).onFinished = onFinished;
		}
	}

	/// <summary>Springs the view so that the target comes to its centre.</summary>
	public void CenterOn(Transform target)
	{
		if (FindScrollView())
		{
			Vector3[] corners = mScrollView.panel.worldCorners;
			Vector3 panelCenter = (corners[2] + corners[0]) * 0.5f;
			CenterOn(target, panelCenter);
		}
	}
}
