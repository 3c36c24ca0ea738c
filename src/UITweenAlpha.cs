using System;
using UnityEngine;

/// <summary>
/// Fades the alpha of the object's UIRect (widget or panel) from _from to _to over _endTime
/// seconds after _delayTime, along _curve, and runs _finishCallBack when it gets there.
/// </summary>
public class UITweenAlpha : MonoBehaviour
{
	public AnimationCurve _curve;

	public float _from = 1f;

	public float _to = 0f;

	/// <summary>Length of the fade in seconds.</summary>
	public float _endTime = 1f;

	public float _delayTime = 0f;

	public Action<UITweenAlpha> _finishCallBack;

	private UIRect _rect;

	private float _time = 0f;

	private float _delayLeft = 0f;

	private bool _isForward = true;

	private bool _isPlaying = false;

	public bool IsPlaying
	{
		get { return _isPlaying; }
	}

	/// <summary>Plays from _from to _to; with isReset it starts again from the beginning.</summary>
	public void PlayForward(bool isReset = false)
	{
		Play(true, isReset);
	}

	/// <summary>Plays from _to back to _from; with isReset it starts again from the end.</summary>
	public void PlayReverse(bool isReset = false)
	{
		Play(false, isReset);
	}

	/// <summary>Stops the fade where it is, keeping the current alpha, without the finish callback.</summary>
	public void End()
	{
		_isPlaying = false;
		_delayLeft = 0f;
	}

	private void Play(bool isForward, bool isReset)
	{
		_isForward = isForward;
		if (isReset || !_isPlaying)
		{
			if (isReset)
			{
				_time = isForward ? 0f : _endTime;
			}
			else
			{
				_time = Mathf.Clamp(_time, 0f, _endTime);
				// A finished fade played again in the same direction starts over.
				if (isForward && _time >= _endTime)
				{
					_time = 0f;
				}
				else if (!isForward && _time <= 0f)
				{
					_time = _endTime;
				}
			}
			_delayLeft = _delayTime;
		}
		_isPlaying = true;
		enabled = true;
		Apply();
	}

	private void Update()
	{
		if (!_isPlaying)
		{
			return;
		}
		float delta = Time.deltaTime;
		if (_delayLeft > 0f)
		{
			_delayLeft -= delta;
			if (_delayLeft > 0f)
			{
				return;
			}
			delta = -_delayLeft;
			_delayLeft = 0f;
		}
		_time += _isForward ? delta : -delta;
		bool isFinished = _isForward ? _time >= _endTime : _time <= 0f;
		if (isFinished)
		{
			_time = _isForward ? _endTime : 0f;
		}
		Apply();
		if (isFinished)
		{
			_isPlaying = false;
			if (_finishCallBack != null)
			{
				_finishCallBack(this);
			}
		}
	}

	private void Apply()
	{
		if (_rect == null)
		{
			_rect = GetComponent<UIRect>();
			if (_rect == null)
			{
				_rect = GetComponentInChildren<UIRect>(true);
			}
			if (_rect == null)
			{
				return;
			}
		}
		float rate = _endTime > 0f ? Mathf.Clamp01(_time / _endTime) : (_isForward ? 1f : 0f);
		if (_curve != null)
		{
			rate = _curve.Evaluate(rate);
		}
		_rect.alpha = Mathf.LerpUnclamped(_from, _to, rate);
	}
}
