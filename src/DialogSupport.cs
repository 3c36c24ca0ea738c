/*
 * Builds an OK-only dialog whose body is a table of checkbox rows. Pushing OK opens a URL made
 * from a base text plus one query parameter per checked row. Create wires the dialog and the
 * instantiated prefab together. Start labels each row and makes its button flip between two
 * sprites. GetUrl reads those sprites back through IsChecked.
 */
using UnityEngine;
using UnityEngine.Networking;

public class DialogSupport : MonoBehaviour
{
	#region NGUI component's reference
	[SerializeField]
	private UITable _table;
	#endregion
	
	public string ErrorCode { get; set; }

	/// <summary>
	/// 開発者へのリコールダイアログを生成します。
	/// </summary>
	public static DialogBase Create(string errorCode = null)
	{
		DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
		dialog.SetSize(DialogBase.Size.XL);
		Wizard.SystemText systemText = Wizard.Data.SystemText;
		dialog.SetTitleLabel(systemText.Get("Contact_Dialog_001_Header"));
		dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
		dialog.SetButtonText(systemText.Get("Contact_Dialog_001_Button"), null, null, null);

		GameObject instance = Instantiate(UIManager.GetInstance().SupportDialogPrefab);
		dialog.SetObj(instance);
		DialogSupport ds = instance.GetComponent<DialogSupport>();
		ds.ErrorCode = errorCode;

		// The URL is built when the button is pushed, so it reflects the boxes the player left
		// checked. Opening waits for the web-view preparation and then for the trace-log send to
		// call back.
		dialog.onPushButton1 = () => {
			string url = ds.GetUrl();
			UIManager.GetInstance().WebViewHelper.PrepareOpenUrl(() => {
				Wizard.LocalLog.SendAllClientTraceLog(() => {
					Application.OpenURL(url);
				});
			});
		};
		return dialog;
	}

	// Use this for initialization
	public void Start ()
	{
		string[] textKey = new string[]{
			"Contact_Dialog_002",
			"Contact_Dialog_003",
			"Contact_Dialog_004",
			"Contact_Dialog_001_dmm"
		};

		// Rows are tied to text keys and to Info purely by child order: child 0 is the user id
		// row, child 1 app version, child 2 OS version, child 3 device.
		int itemCount = _table.transform.childCount;
		_items = new GameObject[itemCount];
		for (int i = 0; i < itemCount; i++)
		{
			_items[i] = _table.transform.GetChild(i).gameObject;

			var bt = _items[i].GetComponentInChildren<UIButton> ();
			var sp = _items[i].GetComponentInChildren<UISprite> ();
			_items[i].GetComponentInChildren<UILabel>().text = Wizard.Data.SystemText.Get(textKey[i]);
			bt.onClick.Add (
				new EventDelegate (
					delegate() {
						// The checked state is kept only in the button's normalSprite. The
						// displayed sprite decides which way to flip, swapping the on and off
						// sprites between normal and pressed.
						if(sp.spriteName == CHECK_OFF)
						{
							//チェックをON
							bt.normalSprite = CHECK_ON;
							bt.pressedSprite = CHECK_OFF;
							GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
						}
						else
						{
							//チェックをOFF
							bt.normalSprite = CHECK_OFF;
							bt.pressedSprite = CHECK_ON;
							GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_OFF);
						}
					}));
		}
	}

	private bool IsChecked(Info info)
	{
		// Rows missing from the table count as unchecked; for example, with three rows Info.Device
		// (3) returns false.
		if((int)info >= _items.Length)
		{
			return false;
		}

		return _items [(int)info].GetComponentInChildren<UIButton> ().normalSprite == CHECK_ON;
	}

	public string GetUrl()
	{
		string url = "URL_0013_dmm"; // お問い合わせURL
		string urlHeader = Wizard.Data.SystemText.Get (url);

		// Each checked row appends one &key=value pair to the base text. The user id is left out
		// when it is 0, even if its row is checked.
		if (IsChecked (Info.UserId) && Wizard.PlayerStaticData.UserViewerID != 0) {
			urlHeader += USERID + Wizard.PlayerStaticData.UserViewerID;
		}
		if (IsChecked (Info.AppVersion)) {
			urlHeader += APPVERSION + Cute.Toolbox.DeviceManager.GetAppVersionName ();
		}
		if (IsChecked (Info.OsVersion)) {
			string osver = Cute.Toolbox.DeviceManager.GetOsVersion ();
			// PC-2135 HttpUtility.UrlEncodeが使われている事が原因のため、URLエンコードを修正.
    		urlHeader += OSVERSION + UnityWebRequest.EscapeURL(osver);
		}
		if (IsChecked (Info.Device)) {
			urlHeader += DEVICE + UnityWebRequest.EscapeURL (Cute.Toolbox.DeviceManager.GetDeviceName ());
			urlHeader += UnityWebRequest.EscapeURL ("/" + Cute.Toolbox.DeviceManager.GetGraphicsDeviceName ());
		}
		// A supplied error code is appended whether or not any row is checked.
		if (ErrorCode != null) {
			urlHeader += ERRORCODE + ErrorCode;
		}


		return urlHeader;
	}
	#region private
	private enum Info
	{
		UserId,
		AppVersion,
		OsVersion,
		Device,
	}

	private GameObject[] _items;
	private const string CHECK_ON = "btn_check_on";
	private const string CHECK_OFF = "btn_check_off";

	// GUIDから引用
	private const string USERID 	= "&userid=";
	private const string APPVERSION = "&appver=";
	private const string OSVERSION 	= "&osver=";
	private const string DEVICE 	= "&device=";
	private const string ERRORCODE	= "&errorcode=";
	private const string COUNTRY	= "&country=";
	private const string CITY		= "&city=";
	
	#endregion
}
