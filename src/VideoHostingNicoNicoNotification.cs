using UnityEngine;

/// <summary>
/// The notice shown before publishing to the video site: the dialog's OK button can be pressed
/// once its terms are agreed to, and the agreement is kept.
/// </summary>
public class VideoHostingNicoNicoNotification : MonoBehaviour
{
	[SerializeField]
	private UIToggle _agreeToggle;

	private DialogBase _parent;

	public void SetParent(DialogBase parent)
	{
		_parent = parent;
		_agreeToggle.value = VideoHostingUtil.GetOptionFlagFromPlayerPrefs(VideoHostingUtil.Option.NicoNicoNotificationAgreement);
		EventDelegate.Add(_agreeToggle.onChange, OnChangeAgree);
		UpdateOkButton();
	}

	private void OnChangeAgree()
	{
		VideoHostingUtil.SetOptionFlagFromPlayerPrefs(VideoHostingUtil.Option.NicoNicoNotificationAgreement, _agreeToggle.value);
		UpdateOkButton();
	}

	private void UpdateOkButton()
	{
		UIManager.SetObjectToGrey(_parent.button1.gameObject, !_agreeToggle.value, true);
	}
}
