// Stand-in for NGUI's UIToggle: a check box or, with a group number, a radio button (one toggle of
// a group on at a time). A click flips it; a change shows or hides its active sprite and runs the
// onChange list with UIToggle.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	public static BetterList<UIToggle> list = new BetterList<UIToggle>();

	/// <summary>The toggle whose onChange list is running.</summary>
	public static UIToggle current;

	public int group = 0;
	public UIWidget activeSprite;
	public bool startsActive = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[System.NonSerialized] bool mIsActive = true;
	[System.NonSerialized] bool mStarted = false;
	[System.NonSerialized] bool mFirstStartUseOnChange = true;
	[System.NonSerialized] bool mInstant = false;

	/// <summary>On or off. Before the toggle has started this sets the state it starts in.</summary>
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted)
			{
				startsActive = value;
			}
			else if (group == 0 || value)
			{
				Set(value, true);
			}
		}
	}

	public bool isColliderEnabled
	{
		get
		{
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
	}

	/// <summary>Whether the first start runs the onChange list for the state the toggle starts in.</summary>
	public void setNtIsFirstStartUseOnChange(bool use)
	{
		mFirstStartUseOnChange = use;
	}

	void OnEnable()
	{
		list.Add(this);
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	void Start()
	{
		if (mStarted)
		{
			return;
		}
		mIsActive = !startsActive;
		mStarted = true;
		mInstant = true;
		Set(startsActive, mFirstStartUseOnChange);
		mInstant = false;
	}

	void OnClick()
	{
		if (enabled && isColliderEnabled)
		{
			if (!mStarted)
			{
				Start();
			}
			value = !value;
		}
	}

	public void Set(bool state)
	{
		Set(state, true);
	}

	/// <summary>Turns the toggle on or off; turning one of a group on turns the others off.</summary>
	public void Set(bool state, bool notify)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			if (activeSprite != null)
			{
				activeSprite.alpha = SpriteAlpha(state);
			}
			return;
		}
		if (mIsActive == state)
		{
			return;
		}
		if (group != 0 && state)
		{
			for (int i = 0; i < list.size;)
			{
				UIToggle cb = list.buffer[i];
				if (cb != this && cb != null && cb.group == group)
				{
					cb.Set(false, true);
				}
				if (list.size <= i || list.buffer[i] == cb)
				{
					++i;
				}
			}
		}
		mIsActive = state;
		if (activeSprite != null)
		{
			if (mInstant || !NGUITools.GetActive(this))
			{
				activeSprite.alpha = SpriteAlpha(state);
			}
			else
			{
				TweenAlpha.Begin(activeSprite.gameObject, 0.15f, SpriteAlpha(state));
			}
		}
		if (notify && current == null)
		{
			UIToggle tog = current;
			current = this;
			try
			{
				if (EventDelegate.IsValid(onChange))
				{
					EventDelegate.Execute(onChange);
				}
			}
			finally
			{
				current = tog;
			}
		}
	}

	static float SpriteAlpha(bool state)
	{
		return state ? 1f : 0f;
	}
}
