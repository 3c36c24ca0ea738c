using UnityEngine;

/// <summary>
/// The recording and live publishing service of a platform. This base has none: it refuses to
/// start, so the manager stays idle; a platform's implementation overrides what it supports.
/// </summary>
public class VideoHostingImplBase : MonoBehaviour
{
	public virtual bool IsSupported()
	{
		return false;
	}

	public virtual bool StartRecording()
	{
		return false;
	}

	public virtual void StopRecording()
	{
	}

	public virtual void PauseRecording()
	{
	}

	public virtual void ResumeRecording()
	{
	}

	public virtual bool UploadRecording()
	{
		return false;
	}

	public virtual bool StartPublishing()
	{
		return false;
	}

	public virtual void PausePublishing()
	{
	}

	public virtual void ResumePublishing()
	{
	}

	public virtual void ShowPublishingMenu()
	{
	}

	public virtual void SetFaceCameraWindowVisible(bool visible)
	{
	}

	public virtual void SetMicrophoneGain(float gain)
	{
	}
}
