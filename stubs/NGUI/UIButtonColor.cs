// Stand-in for NGUI's UIButtonColor: tints a widget by the button's state (normal, hover, pressed,
// disabled), fading with TweenColor unless told to change at once.
using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	[System.NonSerialized] protected Color mDefaultColor;
	[System.NonSerialized] protected bool mInitDone = false;
	[System.NonSerialized] protected UIWidget mWidget;
	[System.NonSerialized] protected State mState = State.Normal;

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	/// <summary>The colour of the normal state: the widget's colour when the button started.</summary>
	public Color defaultColor
	{
		get
		{
			if (!mInitDone)
			{
				OnInit();
			}
			return mDefaultColor;
		}
		set
		{
			if (!mInitDone)
			{
				OnInit();
			}
			mDefaultColor = value;
			State st = mState;
			mState = State.Disabled;
			SetState(st, false);
		}
	}

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	protected virtual void Start()
	{
		if (!mInitDone)
		{
			OnInit();
		}
		if (!isEnabled)
		{
			SetState(State.Disabled, true);
		}
	}

	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null)
		{
			tweenTarget = gameObject;
		}
		if (tweenTarget != null)
		{
			mWidget = tweenTarget.GetComponent<UIWidget>();
		}
		// Only a UIWidget gets tinted. NGUI's UIButtonColor also takes and tints the colour of a
		// renderer's material or of a light on the target.
		if (mWidget != null)
		{
			mDefaultColor = mWidget.color;
		}
		else
		{
			// Nothing to tint.
			tweenTarget = null;
		}
	}

	protected virtual void OnEnable()
	{
		if (mInitDone)
		{
			SetState(isEnabled ? State.Normal : State.Disabled, true);
		}
	}

	protected virtual void OnDisable()
	{
		if (mInitDone && tweenTarget != null)
		{
			SetState(State.Normal, true);
			TweenColor tc = tweenTarget.GetComponent<TweenColor>();
			if (tc != null)
			{
				tc.value = mDefaultColor;
				tc.enabled = false;
			}
		}
	}

	protected virtual void OnHover(bool isOver)
	{
		if (isEnabled)
		{
			if (!mInitDone)
			{
				OnInit();
			}
			if (tweenTarget != null)
			{
				SetState(isOver ? State.Hover : State.Normal, false);
			}
		}
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (isEnabled)
		{
			if (!mInitDone)
			{
				OnInit();
			}
			if (tweenTarget != null)
			{
				SetState(isPressed ? State.Pressed : State.Normal, false);
			}
		}
	}

	protected virtual void OnDragOver()
	{
		if (isEnabled && UICamera.currentTouch != null && UICamera.currentTouch.pressed == gameObject)
		{
			SetState(State.Pressed, false);
		}
	}

	protected virtual void OnDragOut()
	{
		if (isEnabled && tweenTarget != null)
		{
			SetState(State.Normal, false);
		}
	}

	public virtual void SetState(State state, bool instant)
	{
		if (!mInitDone)
		{
			mInitDone = true;
			OnInit();
		}
		if (mState != state)
		{
			mState = state;
			UpdateColor(instant);
		}
	}

	/// <summary>Gives the widget the colour of the current state, at once or over the duration.</summary>
	public void UpdateColor(bool instant)
	{
		if (tweenTarget == null)
		{
			return;
		}
		Color target;
		switch (mState)
		{
			case State.Hover:
				target = hover;
				break;
			case State.Pressed:
				target = pressed;
				break;
			case State.Disabled:
				target = disabledColor;
				break;
			default:
				target = mDefaultColor;
				break;
		}
		TweenColor tc = TweenColor.Begin(tweenTarget, duration, target);
		if (tc != null && instant)
		{
			tc.value = tc.to;
			tc.enabled = false;
		}
	}
}
