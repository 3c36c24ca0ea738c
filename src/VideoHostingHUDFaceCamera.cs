using System;
using UnityEngine;

/// <summary>
/// The face camera's preview window on the video HUD. While its adjust switch is on, a tap on the
/// switch starts moving the window, which then follows drags until the adjusting ends.
/// </summary>
public class VideoHostingHUDFaceCamera : MonoBehaviour
{
	[SerializeField]
	private GameObject _window;

	[SerializeField]
	private GameObject _adjustSwitch;

	private Vector3 _defaultPosition;
	private bool _isInitialized;
	private bool _isAdjusting;
	private Action _onAdjustStart;
	private Action _onAdjustEnd;

	public void Init()
	{
		if (!_isInitialized)
		{
			_defaultPosition = _window.transform.localPosition;
			UIEventListener.Get(_adjustSwitch).onClick = _ => StartAdjustFaceCameraWindow();
			UIEventListener.Get(_window).onDrag = OnDragWindow;
		}
		_isInitialized = true;
	}

	public bool GetInitialized()
	{
		return _isInitialized;
	}

	/// <summary>Where the window is, for the recorder to place the camera's picture.</summary>
	public Transform GetWindowLocator()
	{
		return _window.transform;
	}

	/// <summary>Puts the window back where it started.</summary>
	public void ResetFaceCameraWindow()
	{
		_window.transform.localPosition = _defaultPosition;
	}

	public void SetCallBackOnAdjustStart(Action callback)
	{
		_onAdjustStart = callback;
	}

	public void SetCallBackOnAdjustEnd(Action callback)
	{
		_onAdjustEnd = callback;
	}

	/// <summary>Turning the switch off ends any adjusting.</summary>
	public void SetAdjustSwitchEnable(bool isEnable)
	{
		_adjustSwitch.SetActive(isEnable);
		if (!isEnable)
		{
			EndAdjustFaceCameraWindow();
		}
	}

	public bool GetAdjustSwitchEnable()
	{
		return _adjustSwitch.activeSelf;
	}

	public void EndAdjustFaceCameraWindow()
	{
		if (!_isAdjusting)
		{
			return;
		}
		_isAdjusting = false;
		SingletonMonoBehaviour<VideoHostingManager>.instance.SetFaceCameraWindowVisible(false);
		if (_onAdjustEnd != null)
		{
			_onAdjustEnd();
		}
	}

	private void StartAdjustFaceCameraWindow()
	{
		if (_isAdjusting)
		{
			return;
		}
		_isAdjusting = true;
		SingletonMonoBehaviour<VideoHostingManager>.instance.SetFaceCameraWindowVisible(true);
		if (_onAdjustStart != null)
		{
			_onAdjustStart();
		}
	}

	private void OnDragWindow(GameObject go, Vector2 delta)
	{
		if (_isAdjusting)
		{
			_window.transform.localPosition += new Vector3(delta.x, delta.y, 0f);
		}
	}
}
