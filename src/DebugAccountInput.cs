/*
 * Debug login panel that lets the user choose between logging in with a typed viewer ID or with a
 * generated UDID. Start looks up child widgets by fixed names, wires their buttons and restores
 * the last chosen mode from saved data. The two mode buttons swap their check sprites and save the
 * choice. Other code reads the choice through the static instance: GetCode gives the mode, and
 * GetViewerID or GetUDID give the checked input.
 */
using UnityEngine;

public class DebugAccountInput : MonoBehaviour
{
    public const int ViewIDLength = 9;
    public const int UDIDLength = 36;

    public GameObject listView;

    private UIInput txtViewerID;
    private GameObject btnShowNameList;
    private GameObject btnUseViewerID;

    private UIInput txtUDID;
    private GameObject btnGenerUDID;
    private GameObject btnUseUDID;

    private int debugCode = 1; //1表示使用VIEWID，2表示使用UDID

    /// <summary>
    /// Set in Awake, so GetInstance returns null until this component has awoken, and the most
    /// recent instance to wake replaces any earlier one.
    /// </summary>
    private static DebugAccountInput instance;
    public static DebugAccountInput GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

	// Use this for initialization
	void Start () 
    {
        txtViewerID = gameObject.transform.Find("DebugBtnServerList").GetComponent<UIInput>();
        btnShowNameList = gameObject.transform.Find("btnShowList").gameObject;
        btnUseViewerID = gameObject.transform.Find("btnEnterViewID").gameObject;
        txtUDID = gameObject.transform.Find("DebugBtnUDID").GetComponent<UIInput>();
        btnGenerUDID = gameObject.transform.Find("btnShowUDID").gameObject;       
        btnUseUDID = gameObject.transform.Find("btnEnterUDID").gameObject;

        initEventListener();
        UpdateUI();
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void UpdateUI()
    {
        Cute.Toolbox.SavedataManager.GetInt("NT_DEBUG_VIEWER_ID", 0).ToString();

        Cute.Toolbox.NetworkManager._certification.GenerateUdid();
        txtUDID.value = Cute.Certification.Udid;

        // A missing saved flag defaults to 2, so a fresh install starts in UDID mode; only a
        // stored 1 selects viewer ID mode. The handlers ignore their argument, so null is passed.
        int data = Cute.Toolbox.SavedataManager.GetInt("Nt_Debug_Login_flag", 2);

        if (data == 1)
        {
            onClickUseViewerID(null);
        }
        else
        {
            onClickUseUDID(null);
        }
    }

    public int GetCode()
    {
        return debugCode;
    }

    public int GetViewerID()
    {
        int viewerId = 0;
        string strId = txtViewerID.value;

        // Only a 9-character entry is parsed. Anything else, or a 9-character entry that fails to
        // parse, stores and returns 0. Either way the result is saved, so the last attempt is
        // remembered.
        if (strId.Length == ViewIDLength)
        {
            int.TryParse(strId, out viewerId);

            Cute.Toolbox.SavedataManager.SetInt("NT_DEBUG_VIEWER_ID", viewerId);

            return viewerId;
        }

        Cute.Toolbox.SavedataManager.SetInt("NT_DEBUG_VIEWER_ID", viewerId);

        return viewerId;
    }

    public string GetUDID()
    {
        string strUDID = txtUDID.value;

        // Returns an empty string unless the field holds exactly 36 characters.
        if(strUDID.Length == UDIDLength)
        {
            return strUDID;
        }

        return "";
    }

    public void SetViewerID(string id)
    {
        txtViewerID.value = id;
    }

    private void initEventListener()
    {
        UIEventListener.Get(btnShowNameList).onClick = onClickShowList;
        UIEventListener.Get(btnUseViewerID).onClick = onClickUseViewerID;
        UIEventListener.Get(btnGenerUDID).onClick = generUDID;
        UIEventListener.Get(btnUseUDID).onClick = onClickUseUDID;
    }

    void onClickShowList(GameObject btn)
    {
        listView.SetActive(true);
    }

    void onClickUseViewerID(GameObject btn)
    {
        btnUseViewerID.GetComponent<UIButton>().normalSprite = "btn_check_on";
        btnUseUDID.GetComponent<UIButton>().normalSprite = "btn_check_off";

        debugCode = 1;

        Cute.Toolbox.SavedataManager.SetInt("Nt_Debug_Login_flag", debugCode);
    }

    void onClickUseUDID(GameObject btn)
    {
        btnUseViewerID.GetComponent<UIButton>().normalSprite = "btn_check_off";
        btnUseUDID.GetComponent<UIButton>().normalSprite = "btn_check_on";

        debugCode = 2;

        Cute.Toolbox.SavedataManager.SetInt("Nt_Debug_Login_flag", debugCode);
    }

    void generUDID(GameObject btn)
    {
        Cute.Toolbox.NetworkManager._certification.GenerateUdid();
        txtUDID.value = Cute.Certification.Udid;
    }
}
