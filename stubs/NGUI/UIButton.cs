// Stand-in for NGUI's UIButton: on OnClick it runs its onClick list (with UIButton.current set),
// and it swaps the sprite and colour of its widget by state. It is enabled while its collider is.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	/// <summary>The button whose onClick list is running.</summary>
	public static UIButton current;

	public bool dragHighlight = false;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;
	public Sprite hoverSprite2D;
	public Sprite pressedSprite2D;
	public Sprite disabledSprite2D;
	public bool pixelSnap = false;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	[System.NonSerialized] UISprite mSprite;
	[System.NonSerialized] string mNormalSprite;

	/// <summary>
	/// With a collider, the button is enabled while the collider is (and setting this turns the
	/// collider on or off); without one, while the component is.
	/// </summary>
	public override bool isEnabled
	{
		get
		{
			if (!enabled)
			{
				return false;
			}
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled == value)
			{
				return;
			}
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = value;
				foreach (UIButton btn in GetComponents<UIButton>())
				{
					btn.SetState(value ? State.Normal : State.Disabled, false);
				}
			}
			else
			{
				enabled = value;
			}
		}
	}

	/// <summary>The sprite shown in the normal state.</summary>
	public string normalSprite
	{
		get
		{
			if (!mInitDone)
			{
				OnInit();
			}
			return mNormalSprite;
		}
		set
		{
			if (!mInitDone)
			{
				OnInit();
			}
			mNormalSprite = value;
			if (mState == State.Normal)
			{
				SetSprite(value);
			}
		}
	}

	protected override void OnInit()
	{
		base.OnInit();
		mSprite = mWidget as UISprite;
		if (mSprite != null)
		{
			mNormalSprite = mSprite.spriteName;
		}
	}

	protected override void OnEnable()
	{
		if (isEnabled)
		{
			if (mInitDone)
			{
				SetState(State.Normal, true);
			}
		}
		else
		{
			SetState(State.Disabled, true);
		}
	}

	protected override void OnDragOver()
	{
		if (isEnabled && (dragHighlight || (UICamera.currentTouch != null && UICamera.currentTouch.pressed == gameObject)))
		{
			SetState(State.Pressed, false);
		}
	}

	protected override void OnDragOut()
	{
		if (isEnabled && (dragHighlight || (UICamera.currentTouch != null && UICamera.currentTouch.pressed == gameObject)))
		{
			SetState(State.Normal, false);
		}
	}

	/// <summary>Runs the onClick list once, unless another button's list is running.</summary>
	protected virtual void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onClick);
			}
			finally
			{
				current = null;
			}
		}
	}

	public override void SetState(State state, bool immediate)
	{
		base.SetState(state, immediate);
		if (mSprite != null)
		{
			switch (state)
			{
				case State.Normal:
					SetSprite(mNormalSprite);
					break;
				case State.Hover:
					SetSprite(string.IsNullOrEmpty(hoverSprite) ? mNormalSprite : hoverSprite);
					break;
				case State.Pressed:
					SetSprite(pressedSprite);
					break;
				case State.Disabled:
					SetSprite(disabledSprite);
					break;
			}
		}
	}

	protected void SetSprite(string sp)
	{
		if (mSprite != null && !string.IsNullOrEmpty(sp) && mSprite.spriteName != sp)
		{
			mSprite.spriteName = sp;
			if (pixelSnap)
			{
				mSprite.MakePixelPerfect();
			}
		}
	}
}
