/*
 * Tracks recording and publishing state in its own flags and forwards each request to a
 * VideoHostingImplBase found on the same object. When none exists, it adds VideoHostingImplNull.
 * Recording and publishing exclude each other: each start is refused while the other runs. A start
 * counts only when the implementation reports success. Face camera and microphone settings are
 * stored here and applied through the implementation when the window or the gain is set.
 */
using UnityEngine;

/// <summary>
/// 動画配信管理 -> keeps the state of recording and publishing and passes each request to the
/// platform's video hosting implementation found beside it (none: nothing starts).
/// </summary>
public class VideoHostingManager : SingletonMonoBehaviour<VideoHostingManager>
{
	private VideoHostingImplBase _impl;

	private bool _isRecording;
	private bool _isRecordingPause;
	private bool _hasRecordedData;
	private bool _isUploading;
	private bool _isPublishing;
	private bool _isPublishingPause;

	private bool _recordingFaceCamera;
	private bool _recordingMicrophone;
	private bool _publishingFaceCamera;
	private bool _publishingMicrophone;
	private bool _faceCameraWindowVisible;
	private float _recordingMicrophoneGain = 1f;

	private VideoHostingImplBase Impl
	{
		get
		{
			// Resolved on first use and cached, so a component added afterwards is not picked up.
			if (_impl == null)
			{
				_impl = GetComponent<VideoHostingImplBase>();
				if (_impl == null)
				{
					_impl = gameObject.AddComponent<VideoHostingImplNull>();
				}
			}
			return _impl;
		}
	}

	public bool IsVideoHostingSupported()
	{
		return Impl.IsSupported();
	}

	public bool IsRecording()
	{
		return _isRecording;
	}

	public bool IsRecordingPause()
	{
		// The pause flags count only while their activity runs, so a pause left over from a
		// stopped session never reports.
		return _isRecording && _isRecordingPause;
	}

	public bool HasRecordedData()
	{
		return _hasRecordedData;
	}

	public bool IsUploading()
	{
		return _isUploading;
	}

	public bool IsPublising()
	{
		return _isPublishing;
	}

	public bool IsPublishingPause()
	{
		return _isPublishing && _isPublishingPause;
	}

	public void StartRecording()
	{
		if (_isRecording || _isPublishing || !Impl.IsSupported())
		{
			return;
		}
		// The flags change only on success, so a failed start leaves the manager idle.
		if (Impl.StartRecording())
		{
			_isRecording = true;
			_isRecordingPause = false;
		}
	}

	public void StopRecording()
	{
		if (!_isRecording)
		{
			return;
		}
		Impl.StopRecording();
		_isRecording = false;
		_isRecordingPause = false;
		// Stopping always marks data as recorded, whatever the implementation did.
		_hasRecordedData = true;
	}

	public void PauseRecording()
	{
		if (_isRecording && !_isRecordingPause)
		{
			Impl.PauseRecording();
			_isRecordingPause = true;
		}
	}

	public void ResumeRecording()
	{
		if (_isRecording && _isRecordingPause)
		{
			Impl.ResumeRecording();
			_isRecordingPause = false;
		}
	}

	/// <summary>Sends the last recording; it is gone once sent.</summary>
	public void UploadRecording()
	{
		if (!_hasRecordedData || _isUploading)
		{
			return;
		}
		_isUploading = true;
		// The data is cleared only when the upload reports success, so a failed upload can be
		// tried again.
		if (Impl.UploadRecording())
		{
			_hasRecordedData = false;
		}
		_isUploading = false;
	}

	public void StartPublishing()
	{
		if (_isPublishing || _isRecording || !Impl.IsSupported())
		{
			return;
		}
		if (Impl.StartPublishing())
		{
			_isPublishing = true;
			_isPublishingPause = false;
		}
	}

	public void PausePublishing()
	{
		if (_isPublishing && !_isPublishingPause)
		{
			Impl.PausePublishing();
			_isPublishingPause = true;
		}
	}

	public void ResumePublishing()
	{
		if (_isPublishing && _isPublishingPause)
		{
			Impl.ResumePublishing();
			_isPublishingPause = false;
		}
	}

	public void ShowPublishingMenu()
	{
		if (_isPublishing)
		{
			Impl.ShowPublishingMenu();
		}
	}

	public void SetRecordingFaceCameraMicrophoneStatus(bool faceCamera, bool microphone)
	{
		_recordingFaceCamera = faceCamera;
		_recordingMicrophone = microphone;
	}

	public void SetPublishingFaceCameraMicrophoneStatus(bool faceCamera, bool microphone)
	{
		_publishingFaceCamera = faceCamera;
		_publishingMicrophone = microphone;
	}

	public bool GetPublishingFaceCameraEnable()
	{
		return _publishingFaceCamera;
	}

	public void SetFaceCameraWindowVisible(bool visible)
	{
		_faceCameraWindowVisible = visible;
		// The window is shown only if some mode wants the face camera; for example, visible true
		// with both face camera flags false still hides it.
		Impl.SetFaceCameraWindowVisible(visible && (_recordingFaceCamera || _publishingFaceCamera));
	}

	public void SetRecordingMicrophoneGain(float gain)
	{
		// Gain is clamped to 0..1, so 1.5 becomes 1. With the recording microphone off, 0 is sent
		// while the clamped value is kept.
		_recordingMicrophoneGain = Mathf.Clamp01(gain);
		Impl.SetMicrophoneGain(_recordingMicrophone ? _recordingMicrophoneGain : 0f);
	}
}
