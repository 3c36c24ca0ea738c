using System;
using UnityEngine;

/// <summary>
/// アルファのトゥイーン
/// Fades the widget or panel on its object from _from to _to over _endTime seconds, after
/// _delayTime, with the alpha taken from _curve at the elapsed fraction. Reverse plays it from
/// _to back to _from. _finishCallBack runs when it ends.
/// </summary>
public class UITweenAlpha : MonoBehaviour
{
	public AnimationCurve _curve;
	public float _from = 1f;
	public float _to = 1f;
	public float _endTime = 1f;
	public float _delayTime;
	public Action<UITweenAlpha> _finishCallBack;

	private UIRect _rect;
	private bool _isPlaying;
	private bool _isForward = true;
	private float _time;

	public bool IsPlaying { get { return _isPlaying; } }

	private UIRect Rect
	{
		get
		{
			if (_rect == null)
			{
				_rect = GetComponent<UIRect>();
			}
			return _rect;
		}
	}

	/// <summary>
	/// Plays from _from to _to; with isRestart from the start even while playing.
	/// </summary>
	public void PlayForward(bool isRestart = false)
	{
		Play(true, isRestart);
	}

	public void PlayReverse(bool isRestart = false)
	{
		Play(false, isRestart);
	}

	private void Play(bool isForward, bool isRestart)
	{
		if (isRestart || !_isPlaying || _isForward != isForward)
		{
			_time = 0f;
		}
		_isForward = isForward;
		_isPlaying = true;
		enabled = true;
		SetAlpha(0f);
	}

	/// <summary>
	/// Stops where it is, keeping the alpha it has now; no callback runs.
	/// </summary>
	public void End()
	{
		_isPlaying = false;
	}

	private void Update()
	{
		if (!_isPlaying)
		{
			return;
		}
		_time += Time.deltaTime;
		float elapsed = _time - _delayTime;
		if (elapsed < 0f)
		{
			return;
		}
		float fraction = _endTime > 0f ? Mathf.Clamp01(elapsed / _endTime) : 1f;
		SetAlpha(fraction);
		if (fraction >= 1f)
		{
			_isPlaying = false;
			if (_finishCallBack != null)
			{
				_finishCallBack(this);
			}
		}
	}

	private void SetAlpha(float fraction)
	{
		if (Rect == null)
		{
			return;
		}
		float value = _curve != null ? _curve.Evaluate(fraction) : fraction;
		Rect.alpha = _isForward ? Mathf.LerpUnclamped(_from, _to, value) : Mathf.LerpUnclamped(_to, _from, value);
	}
}
