/*
 * Manages a single persistent web view. GetInstance finds or creates the object once, attaches the
 * web view component, a disabled box collider and a WebViewScreen, then deactivates it. OpenWeb
 * activates it, enables the collider, derives pixel margins from the collider and the UI root, and
 * loads the page. DestroyWebView reverses this and restores sound mute. Page messages arrive as
 * JSON in OnWebViewCallback, which sets the parent dialog's back button or mutes and restores
 * sound.
 */
using UnityEngine;


public class NtWebViewManager : MonoBehaviour
{
    private static NtWebViewManager instance;
	private NtWebViewObject webViewObject;
	public Wizard.WebViewScreen m_WebViewScreen;
	private DialogBase parent;

    private const string BACKBUTTON_CALLBACKTYPE = "BackButton_CallbackType";
    private const string MUSICPAUSE_CALLBACKTYPE = "MusicPause_CallbackType";
    private const string MUSICRELOAD_CALLBACKTYPE = "MusicReload_CallbackType";

    public static NtWebViewManager GetInstance()
    {
        // All setup runs only while instance is null; later calls return the cached component
        // without touching it.
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(NtWebViewManager)) as NtWebViewManager;
            if (instance == null)
            {
                GameObject obj = new GameObject();
                instance = obj.AddComponent<NtWebViewManager>();
            }

            GameObject webobj = instance.gameObject;
            webobj.name = "NtWebViewManager";

            NtWebViewObject webObject = webobj.GetComponent<NtWebViewObject>();
            // Init and SetCallback run only when the component is added here, not when one already
            // exists on the object.
            if (webObject == null)
            {
                webObject = webobj.AddComponent<NtWebViewObject>();
                webObject.Init();
                webObject.SetCallback("NtWebViewManager");
            }
			instance.webViewObject = webObject;

			BoxCollider bc = instance.gameObject.GetComponent<BoxCollider>();
			if( bc == null )
			{
				bc = instance.gameObject.AddComponent<BoxCollider>();
				bc.size = new Vector3( 1100, 440, 1 );//サイズの基準は親のscale値で乗算された値を要素とする.scaleが１で画面サイズの３倍にしたい場合の数値。
				// Stays disabled until OpenWeb turns it on.
				bc.enabled = false;
			}

			Wizard.WebViewScreen scr = instance.gameObject.GetComponent<Wizard.WebViewScreen>();
			// m_WebViewScreen is assigned only when the screen is added here; an existing screen
			// leaves the field as it already was.
			if( scr == null )
			{
				scr = instance.gameObject.AddComponent<Wizard.WebViewScreen>();
				scr.EditorSetBoxCollieder( bc );
				instance.m_WebViewScreen = scr;
			}
            DontDestroyOnLoad(webobj);

	        // The object starts inactive; OpenWeb activates it.
	        instance.gameObject.SetActive(false);
        }

        return instance;
    }

    /// <summary>
    /// 网页回调
    /// </summary>
    /// <param name="jsonstr"></param>
    public void OnWebViewCallback(string jsonstr)
    {
        UnisdkMgr.GetInstance().Log("OnWebViewCallback message: jsonstr=" + jsonstr);
        LitJson.JsonData jsondata = LitJson.JsonMapper.ToObject(jsonstr);
        string callbackType = (string)(jsondata["callbackType"]);
        // data is turned into text so each case can parse it as needed; the back-button case needs
        // true or false, as bool.Parse throws otherwise.
        string Type_data = jsondata["data"].ToString();
        switch (callbackType)
        {
            case BACKBUTTON_CALLBACKTYPE:
		if( parent != null )
		{
			parent.EnableBackWeb(bool.Parse(Type_data));
		}
                break;
            case MUSICPAUSE_CALLBACKTYPE:
	   GameMgr.GetIns().GetSoundMgr().AllMute(true);
                break;
            case MUSICRELOAD_CALLBACKTYPE:
	   // Restores mute from the saved setting rather than simply unmuting, so a player who muted
	   // stays silent.
	   GameMgr.GetIns().GetSoundMgr().AllMute(Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.SOUND_MUTE));
                break;
        }

    }

    public void SetDialogParent(DialogBase dia)
    {
	    parent = dia;
    }
    public void GoBackWebView()
    {
        webViewObject.LoadBackView();
    }

    /// <summary>
    /// Open WebView with the url
    /// </summary>
    public void OpenWeb(string url)
    {
        instance.gameObject.SetActive(true);
	    m_WebViewScreen.CurBoxCollider.enabled = true;
	    // Margins are recomputed on every open, so they follow the current collider and device
	    // resolution.
	    SetMargins(UIManager.GetInstance().UIManagerRoot, this.m_WebViewScreen);
	    webViewObject.LoadURL(url);
	    webViewObject.SetVisibility(true);
    }

    public void SetMargins(UIRoot trgUIRoot
	    , Wizard.WebViewScreen trgScreen)
    {
	    float trgRootHeight = trgUIRoot.activeHeight;

	    System.Func<float, float, float, float, int> func
		    = (deviceSize, activeScreenSize, screenSize, pos) =>
		    {
			    var devSize = deviceSize;
			    // Takes the collider's extent plus twice its offset as a fraction of the root
			    // height; half of the uncovered fraction becomes the margin in device pixels.
			    screenSize += pos * 2;
			    screenSize /= activeScreenSize;
			    screenSize = 1 - screenSize;
			    return (int)(screenSize * devSize * 0.5f);
		    };

	    var reso = Cute.Toolbox.QualityManager.deviceResolution;
	    var maxDevSize = Mathf.Max(reso.x, reso.y);

	    var boxCol = trgScreen.CurBoxCollider;
	    var safeValue = (int)(maxDevSize - (maxDevSize * AspectCamera.SafeAreaRate));
	    int left, top, right, bottom;
	    // Horizontal margins use the longer device side; e.g. side 1920 and safe rate 0.75 give
	    // 1440/30 = 48 plus half of 480 = 288 pixels on each side.
	    left = (int)(maxDevSize * AspectCamera.SafeAreaRate) / 30 + safeValue / 2 ;
	    right = left;
	    // For example, collider height 440 at center y 20, root height 640 and device height 1080
	    // give top (1-480/640)*540 = 135 and bottom (1-400/640)*540 = 202.
	    top = func(reso.y, trgRootHeight, boxCol.size.y, boxCol.center.y);
	    bottom = func(reso.y, trgRootHeight, boxCol.size.y, -boxCol.center.y);
	    this.SetMargins(left, top, right, bottom);
    }

    public void SetMargins(int leftMargin, int topMargin, int rightMargin, int bottomMargin)
    {
        this.webViewObject.SetMargins(leftMargin, topMargin, rightMargin, bottomMargin);
    }
    /// <summary>
    /// 销毁webview控件
    /// </summary>
    public void DestroyWebView()
    {
	    instance.gameObject.SetActive(false);
	    m_WebViewScreen.CurBoxCollider.enabled = false;
	    // Replaces the page with a blank one before hiding it.
	    webViewObject.LoadURL("about:blank");
	    webViewObject.SetVisibility(false);

	    // Clearing parent makes later back-button callbacks do nothing until SetDialogParent is
	    // called again.
	    parent = null;

	    //戻ったあとBGMをもとにもどす
	   GameMgr.GetIns().GetSoundMgr().AllMute(Wizard.PlayerPrefsWrapper.GetBool(Wizard.PlayerPrefsWrapper.SOUND_MUTE));
    }
}
