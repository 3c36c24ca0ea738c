using UnityEngine;
using Wizard.Dialog.Setting;

/// <summary>
/// The video settings: the settings dialog of recording or of publishing, as its tabs choose,
/// under the root's title.
/// </summary>
public class VideoHostingSettingRoot : MonoBehaviour
{
	public const string PREFAB_NAME = "VideoHostingSettingRoot";

	[SerializeField]
	private UIButton _recordTabButton;

	[SerializeField]
	private UIButton _publishTabButton;

	private DialogBase _dialog;
	private string _title = "";

	private void Start()
	{
		EventDelegate.Set(_recordTabButton.onClick, () => Show(SettingBase.Type.VIDEOHOSTING_SETTING_RECORD));
		EventDelegate.Set(_publishTabButton.onClick, () => Show(SettingBase.Type.VIDEOHOSTING_SETTING_PUBLISH));
		Show(VideoHostingUtil.GetPublishModeEnable() ? SettingBase.Type.VIDEOHOSTING_SETTING_PUBLISH : SettingBase.Type.VIDEOHOSTING_SETTING_RECORD);
	}

	public void SetTitleLabel(string title)
	{
		_title = title;
		if (_dialog != null)
		{
			_dialog.SetTitleLabel(title);
		}
	}

	/// <summary>The settings of one tab; closing them closes the root as well.</summary>
	private void Show(SettingBase.Type type)
	{
		if (_dialog != null)
		{
			_dialog.OnClose = null;
			_dialog.Close();
		}
		_dialog = SettingBase.CreateDialog(type);
		_dialog.SetTitleLabel(_title);
		_dialog.OnClose = () => Destroy(gameObject);
	}

	/// <summary>The plainest prefab: the root with its two tab buttons.</summary>
	public static GameObject BuildPrefab()
	{
		GameObject root = new GameObject(PREFAB_NAME);
		VideoHostingSettingRoot settingRoot = root.AddComponent<VideoHostingSettingRoot>();
		PrefabBuilder.Set(settingRoot, "_recordTabButton", PrefabBuilder.Child<UIButton>(root, "RecordTab"));
		PrefabBuilder.Set(settingRoot, "_publishTabButton", PrefabBuilder.Child<UIButton>(root, "PublishTab"));
		return root;
	}
}
