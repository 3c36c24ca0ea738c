/*
 * Keeps the server list and the chosen server, and pushes the chosen server's addresses into
 * app-wide settings. GetServerList runs a ServerListTask through the network manager, reports
 * timing to DCToolManager and calls back on success or error; the public lists, serverListTime and
 * serverListSize are not filled here. ResetCurServer picks an entry from UseFullServerList, and
 * SetCurServer applies it. Applying means splitting URLs into scheme and address, storing them in
 * SystemDefine and CustomPreference, saving the choice under "serverList" and firing
 * ServerListUpdate. Awake registers the instance in Toolbox, so an instance must exist before code
 * reads Toolbox.ServerListManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cute;
using Wizard;
using System;
using BrivoRix.Unity3d;
using UniSDK.Dctool;

public class ServerListManager : MonoBehaviour, IManager
{
	public List<ServerListInfo> ServerList        = new List<ServerListInfo>();
    public List<ServerListInfo> UseFullServerList = new List<ServerListInfo>();

    public bool isLoadingList = false;
    private int tryTimes = 0;
    private int curTime = 0;
    private float canWaitTime = 60f;
    private float startTime = 0.0f;

    public long serverListTime = 0;
	public long serverListSize = 0;
	private bool firstGet      = true;

    public ServerListInfo CurServerInfo;

    public System.Action updateServerListCallback;

	void Awake()
	{
        Toolbox.ServerListManager = this;
	}

	// Use this for initialization
	void Start()
	{
		
	}

	void OnDestroy()
	{
	}

    public static void CreateInstance()
    {
        // Reuses a ServerListManager already in the scene. Otherwise it creates one on a new
        // GameObject that survives scene loads, and that component's Awake sets
        // Toolbox.ServerListManager.
        ServerListManager instance = FindObjectOfType(typeof(ServerListManager)) as ServerListManager;
        if (instance == null)
        {
            GameObject managerObj = new GameObject();
            managerObj.AddComponent<ServerListManager>();
            managerObj.name = "ServerListManager";
            	
			DontDestroyOnLoad(managerObj);
        }
        else
        {
            Toolbox.ServerListManager = instance;
        }
    }

	public void GetServerList(System.Action SuccessCallBack = null, System.Action<string> ErrorCallBack = null)
	{
		// A call made while a request is in flight returns at once, and its callbacks are never
		// invoked.
		if (isLoadingList == true) {
			return;
		}                      
        // startTime is kept across retries, so timing and the canWaitTime limit count from the
        // first attempt. It is cleared only on success.
        if (startTime == 0.0f)
        {
            startTime = Time.time;
        }
        curTime++;

		isLoadingList = true;
		ServerListTask serverListTask = new ServerListTask();

		System.Action<NetworkTask.ResultCode> ConnectComplete = delegate(NetworkTask.ResultCode resultCode)
		{
			isLoadingList = false;
            // Example: a serverListSize of 30000 after 1.5 s gives a reported speed of 20000 per
            // second. Speed, time and size are sent as strings with code "200".
            float jsonParseTime = Time.time - startTime;
            float speed = serverListSize / jsonParseTime;
            DCToolManager.GetInstance().ntGameServerListSuccess(speed.ToString(), jsonParseTime.ToString(), "200", serverListSize.ToString());
            startTime = 0.0f;

            SuccessCallBack.Call();
            NtLogManager.GetInstance().onGameLaunch();
        };

		System.Action<NetworkTask.ResultCode> ConnectError = delegate(NetworkTask.ResultCode resultCode)
		{
			isLoadingList = false;
            // A retry happens only while the attempt count stays within tryTimes and no more than
            // canWaitTime (60 s) has passed since the first attempt. Otherwise the failure is
            // reported and ErrorCallBack receives the result code as text.
            if (curTime <= tryTimes && (Time.time - startTime) <= canWaitTime)
            {
                GetServerList(SuccessCallBack, ErrorCallBack);
                return;
            }
            DCToolManager.GetInstance().ntGameDownServerList(resultCode.ToString(), "服务器列表获取失败");
			ErrorCallBack.Call(resultCode.ToString());
		};

		System.Action<int> LocalMessageDelegate = delegate(int resultCode)
		{
            // Local message results are only reported to DCToolManager; neither callback runs.
            DCToolManager.GetInstance().ntGameDownServerList(resultCode.ToString(), "服务器列表获取失败");
        };
		
		ServerListManager toolbox = this;
		IEnumerator connectRoutine = Toolbox.NetworkManager.Connect(serverListTask, ConnectComplete, ConnectError, LocalMessageDelegate, true, false, true, true);
		toolbox.StartCoroutine(connectRoutine);
	}

	public void ResetCurServer()
    {
        int count = UseFullServerList.Count;
        // In a debug environment, a server saved as JSON by SetCurServer is chosen if it still
        // matches an entry. Otherwise the first entry is used, and an empty list leaves
        // CurServerInfo unchanged.
        string localServer = Toolbox.SavedataManager.GetString("serverList", "");
        if (SdkU3d.isDebugEnvironment() && string.IsNullOrEmpty(localServer) == false) 
        {
            ServerListInfo localServerVO = ServerListInfo.FromJsonData(LitJson.JsonMapper.ToObject(localServer));
            for (int i = 0; i < count; i++) 
            {
                if (localServerVO.IsEqual(UseFullServerList[i])) 
                {
                    SetCurServer(UseFullServerList[i]);
                    return;
                }
            }
        }

		if (count > 0) 
		{
			SetCurServer(UseFullServerList[0]);
		}
	}

    // 確認 info 可否被使用（例如確認：serverListTime 是否已過 5 分鐘）
    public bool ServerInfoAvailable(ServerListInfo info)
    {
        bool available = false;
        int count = UseFullServerList.Count;
        // The whole list is scanned even after a match. A matching server still counts as
        // unavailable once GetTimeStamp(true) is more than 300 past serverListTime.
        for (int i = 0; i < count; ++i)
        {
            if (info.IsEqual(UseFullServerList[i]))
            {
                available = true;
            }
        }

        if (available == true)
        {
            if (Cute.TimeUtil.GetTimeStamp(true) - serverListTime > 300L)
            {
                available = false;
            }
        }
        return available;
    }

    public void SetCurServer(ServerListInfo info)
    {
        // Re-selecting the current server only refreshes the grey mask, the big-download flag and
        // the title types. It returns before the URL setup, the save and the event below.
        if (CurServerInfo != null && info.IsEqual(CurServerInfo))
        {
            if (CurServerInfo != null)
            {
                UIManager.GetInstance().NtGreyMask.SetActive(CurServerInfo.IsGrey >= 1);
                AssetHandle.IsBigNotDownload = CurServerInfo.IsBigNotDownload == 1;
                TitleUI.setRandomTitleType(CurServerInfo.NtTitleTypeList);
            }

			return;
        }
        CurServerInfo = info;
        if (CurServerInfo != null)
        {
            UIManager.GetInstance().NtGreyMask.SetActive(CurServerInfo.IsGrey >= 1);
            AssetHandle.IsBigNotDownload = CurServerInfo.IsBigNotDownload == 1;
            TitleUI.setRandomTitleType(CurServerInfo.NtTitleTypeList);
        }

        CustomPreference.isUseDefaultDownload = CurServerInfo.DownLoadType;

        List<string> list      = CurServerInfo.ResVerList;
        int          listCount = list.Count;
        Wizard.SystemDefine._banshuResDir = CurServerInfo.BanshuResDir;

        bool isHttpURL    = CurServerInfo.URLAddress.StartsWith("http") && CurServerInfo.URLAddress.IndexOf(":") > 0;
        if (isHttpURL == true)
        {
            CustomPreference.eSchemeType schemeType =
                (CurServerInfo.URLAddress.Substring(0, CurServerInfo.URLAddress.IndexOf(":")).Equals("https") == true) ?
                CustomPreference.eSchemeType.HTTPS : CustomPreference.eSchemeType.Http;

            string httpAddress = CurServerInfo.URLAddress.Substring(CurServerInfo.URLAddress.IndexOf(":") + 3);
            SystemDefine._scheme = schemeType;
            SystemDefine._applicationServerUrl = httpAddress;
        }
        else
        {
            SystemDefine._scheme = CustomPreference.eSchemeType.Http;
            SystemDefine._applicationServerUrl = CurServerInfo.URLAddress;
        }
        
        CustomPreference.SetScemeMode(SystemDefine._scheme);
        CustomPreference.SetApplicationServerURL(SystemDefine._applicationServerUrl);

        // The resource URL is split by the same rule into the CDN scheme and resource address.
        bool isHttpResourceURL = CurServerInfo.ResourceURL.StartsWith("http") && CurServerInfo.ResourceURL.IndexOf(":") > 0;
        if (isHttpResourceURL == true)
        {
            CustomPreference.eSchemeType schemeTypeResource =
                (CurServerInfo.ResourceURL.Substring(0, CurServerInfo.ResourceURL.IndexOf(":")).Equals("https") == true) ?
                CustomPreference.eSchemeType.HTTPS : CustomPreference.eSchemeType.Http;

            string httpResourceAddress = CurServerInfo.ResourceURL.Substring(CurServerInfo.ResourceURL.IndexOf(":") + 3);
            SystemDefine._schemeCDN = schemeTypeResource;
            SystemDefine._resourceServerUrl = httpResourceAddress;
        }
        else
        {
            SystemDefine._schemeCDN = CustomPreference.eSchemeType.Http;
            SystemDefine._resourceServerUrl = CurServerInfo.ResourceURL;
        }

        CustomPreference.SetScemeModeCDN(SystemDefine._schemeCDN);
        CustomPreference.SetResourceServerURL(SystemDefine._resourceServerUrl);

        // Node and version URLs are stored as given, without scheme splitting.
        SystemDefine._nodeServerUrl = CurServerInfo.NodeURL;
        CustomPreference.SetNodeServerURL(SystemDefine._nodeServerUrl);
        
        SystemDefine._versionServerUrl = CurServerInfo.VersionURL;
        CustomPreference.SetVersionUrl(SystemDefine._versionServerUrl);

        // Listeners run after every address is in place. The choice is then saved for
        // ResetCurServer, and the ServerListUpdate event is raised last.
        updateServerListCallback.Call();

        Toolbox.SavedataManager.SetString("serverList", info.toJsonData().ToJson());

        // On the first server change in this instance's life, the certification viewer id and
        // short id are zeroed.
        if (firstGet == true) 
        {
			Certification.ViewerId = 0;
			Certification.ShortUdid = 0;
            firstGet = false;
        }

		EventDispatcher.TriggerEvent(EventName.ServerListUpdate);
    }

	public void ClearServerList()
	{
		ServerList.Clear();
		// With UseFullServerList emptied, ServerInfoAvailable returns false for any server until
		// the list is filled again.
		UseFullServerList.Clear();
		serverListTime = 0;
		CurServerInfo = null;
	}

	public void Retry(string msg)
	{
		NetworkUI networkUI = NetworkUI.GetInstance();
		// The keep-last-request flag is always cleared, but the network retry runs only when msg
		// is exactly "1".
		networkUI.SetKeepLastRequest(false);
		if(msg == "1")
		{
			StartCoroutine(Toolbox.NetworkManager.Retry());
		}
	}
}
