/*
 * Connects the game to a native SDK wrapper (SdkU3d). It starts the SDK, runs and validates login,
 * handles the SDK's callbacks, loads products, drives payment and order confirmation, and uploads
 * role data at lifecycle points. One persistent instance is reached through GetInstance, which
 * also attaches the SDK callback components and registers this object's name as the callback
 * target. The gameStatus field is the shared state: OnFinishInit sets INIT, LoginSuccess sets
 * LOGIN, Pay and CheckOrderStatus move it to BEFORE_PAY and AFTER_PAY, and the timeout, success
 * and final-failure paths return it to LOGIN. Login runs Login → SDK → OnLoginDone →
 * checkLoginValidate → LoginSuccess → LoginDoneCallback. Payment runs Pay → real-name dialog →
 * ntCheckOrder → CheckOrderStatus, retried through OrderCheckedFailed until OrderCheckedSuccessed
 * or a timeout.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using BrivoRix.Unity3d;
using UniSDK.Dctool;
using Wizard;
using Cute;
using LitJson;
using CodeStage.AntiCheat.Detectors;

/// <summary>
/// BrivoRixが管理しているマネージャ
/// </summary>
public class UnisdkMgr : MonoBehaviour {

	//app &pc need be same in future...
	public string ServerId = "";

	//if true,use old login type.else use new session type.

	public bool isOldLoginType = false;

	/// <summary>ゲームの状態</summary>
	public enum GameStatus {
		/// <summary>
		/// Declaration order matters: InitPayment treats any status at or above BEFORE_PAY as an
		/// unfinished payment and resets it to LOGIN, so BEFORE_PAY, AFTER_PAY, EXIT and BACK_ all
		/// fall in that range. None is an alias of NOT_INIT (0).
		/// </summary>
		NOT_INIT = 0,  // 未初始化
		None = NOT_INIT,
		INIT,          // 初始化済（未ログイン）
		LOGIN,         // ログイン済
		LEVELUP,       // 呼出状態
		BEFORE_PAY,    // 決済前
		AFTER_PAY,     // 決済中
		EXIT,          // ゲーム終了
        BACK_,
	}

	/// <summary>ログイン代理</summary>
	public System.Action LoginDoneCallback;
	/// <summary>达人活动更新回调</summary>
	public System.Action DarenUpdateCallback;

	/// <summary>
	/// The role accessors below are read by OnEnterServer, OnCreateRole, OnLevelUp and OnQuit to
	/// fill the SDK's USERINFO properties. RoleId is the player's viewer id; RoleTypeId,
	/// RoleTypeName, Vip, PartyName, JobID and JobName return the fixed string "1".
	/// </summary>
	public string RoleId{
		get{
			return Wizard.PlayerStaticData.UserViewerID.ToString();
		}
	}
	public string RoleTypeId{
		get{
			return "1";
		}
	}
	public string RoleTypeName{
		get{
			return "1";
		}
	}
	public string RoleName{
		get{
			return Wizard.PlayerStaticData.UserName;
		}
	}
	public string RoleLevel{
		get{
            // Level is reported as the player's formatted highest rank, converted to a string.
            return Wizard.PlayerStaticData.UserRankHighAllFormat().ToString();
		}
	}		
	/// <summary>
	/// Returns an empty string when either the server list manager or its current server is
	/// missing, so this accessor never returns null from this path.
	/// </summary>
	public string ServerName{
		get{
            if(Cute.Toolbox.ServerListManager != null && Cute.Toolbox.ServerListManager.CurServerInfo != null)
            {
                return Cute.Toolbox.ServerListManager.CurServerInfo.ServerName;
            }
            return "";
		}
	}
	public string Vip{
		get{
			return "1";
		}
	}
	public string PartyName{
		get{
			return "1";
		}
	}
	public string Balance{
		get{
             // Balance is the player's crystal count as text.
             return Wizard.PlayerStaticData.UserCrystalCount.ToString();
		}
	}
	public string UserCreateTime {
		get {
			return Wizard.PlayerStaticData.UserCreateTime.ToString();
		}
	}
	public string JobID{
		get{
			return "1";
		}
	}	
	public string JobName{
		get{
			return "1";
		}
	}
	public string Power{
		get{
            return Wizard.PlayerStaticData.UserBattlePointHighFormat().ToString();
		}
	}
	/// <summary>
	/// Both region accessors return ServerId unchanged, so region id and region name always equal
	/// the host id.
	/// </summary>
	public string ServerAreaID{//之前用来分服
		get{
            return ServerId;
		}
	}	
	public string ServerAreaName{
		get{
            return ServerId;
		}
	}
    /// <summary>
    /// The channel, app-channel and platform getters query the SDK each time they are read. Their
    /// setters only store into private backing fields. GetSkuDetails reads loginChannel directly,
    /// so it sees the value checkLoginValidate last assigned from the auth JSON.
    /// </summary>
    private string loginChannel = "";
    public string Login_channel{
        get{
            return BrivoRix.Unity3d.SdkU3d.getChannel();
        }
        set{
            loginChannel = value;
        }
    }
    private string appChannel = "";
    public string App_channel{
        get{
            return BrivoRix.Unity3d.SdkU3d.getAppChannel();
        }
        set{
            appChannel = value;
        }
    }
    private string platform = "";
    public string Platform{
        get{
            return BrivoRix.Unity3d.SdkU3d.getPlatform();
        }
        set{
            platform = value;
        }
    }
    /// <summary>
    /// The SDK account id last accepted by checkLoginValidate. Empty means no earlier login.
    /// checkLoginValidate compares it with a newly reported id to detect an account switch, and
    /// OnLogoutDone clears it when it resets state.
    /// </summary>
    public string UID = "";
    public string Session = "";
    /// <summary>
    /// The raw auth JSON from the SDK. checkLoginValidate parses the fields from Udid to RealName
    /// out of it, and SignUpLogin sends it along with them.
    /// </summary>
    public string SauthJson = "";

    public string Udid = "";
    public string Sdk_version = "";
    public string Deviceid = "";
    public string Sessionid = "";
    public string Aid = "";
    public string Username = "";
    public string Old_Username = "";
    public string Timestamp = "";
    public string ExtraData = "";
    public string Redirect_Uri = "";
    public string Userid = "";
    public string Yh_Sdk_Channel = "";
    public string Yh_Sdk_Uid = "";
    public string viewer_id = "";
    public string passwd = "";
    public string Cpid = "";
    public string RealName = "";
    public bool IsRealPay = true;
    public bool IsCreateRole;


    public static bool isLogin=false;

    public bool isScan = false;

    // 防止打多次login接口被拦截，上限5秒
    private long LoginTime = 0;
    /// <summary>
    /// Throttles repeated calls: within 5 seconds of the last accepted call, it only shows loading
    /// and schedules loadingTimeOut. Example: a call accepted at 100 and another at 103 gives 3
    /// &lt; 5, so the second is dropped; a call at 106 proceeds. OnLoginDone and OnLogoutDone set
    /// LoginTime to 0, which lets the next call through at once.
    /// </summary>
    public void Login()
    {
        if (TimeUtil.GetTimeStamp(true) - LoginTime < 5)
        {
            Cute.Toolbox.NetworkManager.NetworkUI.StartLoading(false);

            StartCoroutine(loadingTimeOut());
            return;
        }
        LoginTime = TimeUtil.GetTimeStamp(true);

        // Because the flag is forced to false, this block always runs. It clears viewer id, short
        // udid and session id and generates a new udid before any SDK login starts.
        isOldLoginType = false;
        if(isOldLoginType == false)
        {
            Cute.Certification.ViewerId = 0;
            Cute.Certification.ShortUdid = 0;
            Cute.Certification.SessionId = "";
            Cute.Toolbox.NetworkManager._certification.GenerateUdid();
            // Marks the game-start check as done, so the wait loop in cuteCertification does not
            // block.
            Cute.Toolbox.BootNetwork.IsDoneGameStartCheck = true;
        }

        // The common package skips the SDK login and reports success immediately; SignUpLogin then
        // uses the manually entered account instead.
        if (SdkU3d.isCommonPackage())
        {
            LoginSuccess();
            return;
        }
        // For the channels matched here, an SDK session that is already active is reused instead
        // of starting a new SDK login. The next block applies the same rule to one more channel.
        if (GetInstance().App_channel.Contains("yykj") || GetInstance().App_channel.Contains("kaopu"))
        {
            if(SdkU3d.hasLogin())
            {
               Log("yykj  SdkU3d.hasLogin true ");
               LoginSuccess(); 
               return;
            }
        }
        if (GetInstance().App_channel.Contains("ylwl") == true && SdkU3d.hasLogin() == true)
        {
            Log("ylwl  SdkU3d.hasLogin true ");
            LoginSuccess();
            return;
        }

        // Otherwise the native login starts, and its result arrives asynchronously in OnLoginDone.
        SdkU3d.ntLogin();
    }

    /// <summary>
    /// Runs 5 seconds after a throttled Login. It clears the throttle and hides loading, unless a
    /// login or logout callback has already set LoginTime to 0.
    /// </summary>
    IEnumerator loadingTimeOut()
    {
        yield return new WaitForSeconds(5f);
        if (LoginTime != 0)
        {
            LoginTime = 0;
            Cute.Toolbox.NetworkManager.NetworkUI.StopLoading();
        }
    }

    /// <summary>
    /// Cute的监听唯一ID（需走登录流程）
    /// </summary>
    IEnumerator cuteCertification(System.Action callback)
    {
        // Runs the certification login to completion, then yields one frame at a time until the
        // game-start check flag is set, and only then invokes the callback.
        yield return StartCoroutine(Cute.Toolbox.NetworkManager._certification.Login());
        while(!Cute.Toolbox.BootNetwork.IsDoneGameStartCheck)
        {
            yield return 0;
        }
        callback.Call();
    }

    public void Exit()
    {
        // Status becomes EXIT before the SDK's exit call and the application quit.
        this.gameStatus = GameStatus.EXIT;
        BrivoRix.Unity3d.SdkU3d.exit();
        
        UnityEngine.Application.Quit();

    }

    /// <summary>登录成功的回调</summary>
    public void LoginSuccess()
    {
		Log ("LoginSuccess");
        // LOGIN is set before LoginDoneCallback runs, so the callback already sees the logged-in
        // status.
        this.gameStatus = GameStatus.LOGIN;
        LoginDoneCallback.Call();
    }

    /// <summary>
    /// 直接用唯一ID登陆 (签到等一些需要签名的接口)
    /// </summary>
    public void SignUpLogin(System.Action  signUpDoneCallback, System.Action signUpFailCallback, System.Action<int> signUpResultCodeErrorCallback = null)
    {
        // Outside the common package, code stays 0 and is sent as debug_flag. Inside it, code 1
        // selects login by an entered viewer id and any other value by an entered udid. A viewer
        // id of 0 or an empty udid returns early without running any callback.
        int code = 0;
        if (SdkU3d.isCommonPackage())
        {
            code = DebugAccountInput.GetInstance().GetCode();
            if (code == 1)
            {
                int viewer_id = DebugAccountInput.GetInstance().GetViewerID();
                if (viewer_id == 0)
                {
                    Log("输入的viewer_id不合法，请输入9位数字的viewer_id");
                    return;
                }
                Cute.Certification.ViewerId = viewer_id;
            }
            else
            {
                string udid = DebugAccountInput.GetInstance().GetUDID();
                if (string.IsNullOrEmpty(udid))
                {
                    Log("输入的udid不合法，请输入36位数字的udid");
                    return;
                }
                Cute.Certification.Udid = udid;
            }
        }

        // The values are added in a fixed order and passed as one list, so the position of each
        // Add decides which slot the sign-up task receives the value in. Channel-specific extras
        // are appended only after all the shared values.
        DeviceManager dm = Cute.Toolbox.DeviceManager;
        List<string> prames = new List<string>();

        Log("login_channel" + Login_channel);
        prames.Add(Login_channel); // login_channel
        Log ("app_channel" + App_channel);
        prames.Add(App_channel); // app_channel
        Log ("platform" + Platform);
        prames.Add(Platform); // platform
        Log("uid" + UID);
        prames.Add(UID); // uid
        Log("udid" + Udid);
        prames.Add(Udid); // udid
        Log("sdk_version" + Sdk_version);
        prames.Add(Sdk_version); // sdk_version
        Log("deviceid" + Deviceid);
        prames.Add (Deviceid); // device_id
        Log("sessionid" + Sessionid);
        prames.Add(Sessionid); // sessionid
        Log("os_name" + NtCustomPlugin.GetOSName());
		prames.Add (NtCustomPlugin.GetOSName ()); // 系统名(os_name)
        Log("isp" + dm.GetIsp());
		prames.Add(dm.GetIsp()); // isp（运营商代号）
        Log("network" + dm.GetNetworkState());
		prames.Add(dm.GetNetworkState()); // network（网络状态: 2g、3g、4g、wifi）
        Log("mac_addr" + dm.GetDeviceUniqueIdentifier());
		prames.Add (dm.GetDeviceUniqueIdentifier ()); // mac_addr（唯一码）
        Log("device_height" + Screen.height);
        prames.Add(Screen.height.ToString()); // device_height:
        Log("device_width" + Screen.width);
        prames.Add(Screen.width.ToString()); // device_width
        Log("device_model" + dm.GetDeviceName());
        prames.Add(dm.GetDeviceName()); // device_model
        Log("root" + dm.GetRootMsg());
        prames.Add(dm.GetRootMsg()); // root
        Log("app_ver" + dm.GetAppVersionName());
		prames.Add (dm.GetAppVersionName ()); // 游戏版本号(app_ver)
        Log("os_ver" + NtCustomPlugin.GetOSVersion());
        prames.Add(NtCustomPlugin.GetOSVersion()); // os_ver
        Log("debug_flag" + code);
        prames.Add(code.ToString()); // debug_flag
        Log("timestamp" + Timestamp);
        prames.Add(Timestamp); // timestamp
        Log("extra_data" + ExtraData);
        prames.Add(ExtraData); // extra_data
        prames.Add(Redirect_Uri); // redirect_uri
        Log("Userid" + Userid);
        prames.Add(Userid); // userid
        // viewer_id here is the string field; the int local with the same name exists only inside
        // the branch above.
        prames.Add(viewer_id); // viewerid
        prames.Add(passwd); // passwd
        prames.Add(RealName); // 实名认证名字
        prames.Add(SauthJson); // SETTING JSON

        //yykj add new param
        if (GetInstance().App_channel.Contains("yykj"))
        {
            // A channel string that contains several markers gets each matching group appended, in
            // the order of these checks.
            prames.Add(Yh_Sdk_Channel);
            prames.Add(Yh_Sdk_Uid);
        }
        if(GetInstance().App_channel.Contains("toutiao_sdk"))
        {
            prames.Add(Cpid);
        }
        //bilibili add cpid prarm
        if(GetInstance().App_channel.Contains("bilibili_sdk"))
        {
            // This value comes from an SDK property, not the auth JSON, and is appended only when
            // non-empty, so the list for this channel can be one item shorter.
            string CPID = SdkU3d.getPropStr("CPID", "");
            if(!string.IsNullOrEmpty(CPID))
            {
                Log("CPID"+ CPID);
                prames.Add(CPID);
            }
            
        }

		Wizard.SDKSignUpTask signUpTask = new Wizard.SDKSignUpTask();
        signUpTask.SetParameter(prames);
        // The start time lets both failure handlers report the elapsed seconds (a Time.time
        // difference) to the analytics tool.
        float startTime = Time.time;
        StartCoroutine(Cute.Toolbox.NetworkManager.Connect( signUpTask, (resultCode) => {
            // On success the caller's done callback runs first, then the game login is reported to
            // analytics.
            signUpDoneCallback.Call();
            DCToolManager.GetInstance().ntGameLoginSuccess();

        }, (resultCode) => {

            float costTime = Time.time - startTime;
            DCToolManager.GetInstance().ntGameConnectToServer(
                "连接超时：" + resultCode, costTime, true, false, true);
            signUpFailCallback.Call();
        }, (resultCode) => {
            // For result code 98205, a confirmation dialog is also shown before the code is
            // reported and passed to the optional error callback.
            if(resultCode == 98205){
                UIManager.GetInstance().CreateConfirmationDialog(Wizard.Data.SystemText.Get("Nt_Title_006"),
                                                                 Wizard.Data.SystemText.Get("Nt_Title_007"),
                                                                 null, "");
            }

            float costTime = Time.time - startTime;
            DCToolManager.GetInstance().ntGameConnectToServer(
                "" + resultCode, costTime, true, false, true);
            signUpResultCodeErrorCallback.Call(resultCode);
        }, true, false, true, true));
    }
    void checkLoginValidate()
    {

        // Called from OnLoginDone once the channel check succeeds. Reads the new account from SDK
        // properties and decides whether the running game must be reset, then stores the new
        // identity, parses the auth JSON and signals success. The reset branches do not return, so
        // the parsing and LoginSuccess still run after a reset is requested.
        string uid = SdkU3d.getPropStr("UID", "");
        Session = SdkU3d.getPropStr("SESSION", "");
        string sauthJson = SdkU3d.getPropStr("SAUTH_JSON", "");

        Log("sauthJson::" + sauthJson);
        // 账号校验
        Log("checkLoginValidate::" + uid);
        Log("Session::" + Session);

        // For one channel in one package, outside the title screen, the reset is deferred.
        // LoginDoneCallback is replaced by a one-shot delegate that resets and then clears itself.
        if (UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.Title &&  GetInstance().App_channel.Contains("yykj") &&            
            Application.identifier.Contains("tencent"))
        {
            Log("CallbackMessage - OnLoginDone: yykj delay reset start.");
            GetInstance ().LoginDoneCallback = () => {
                Wizard.SoftwareReset.exec(null);
                GetInstance().LoginDoneCallback = null;
            };
        }
        else if (!string.IsNullOrEmpty (UID) && !UID.Equals (uid)) {
            // A non-empty previous UID that differs from the new one means the account changed, so
            // downloads stop and the game resets.
            Log("checkLoginValidate different UID");
            TelreVan.TelreVanMgr.GetInstance().StopDownload();
            Wizard.SoftwareReset.exec (null);
        } else if (!string.IsNullOrEmpty(UID) && GetInstance().App_channel.Contains("kaopu")
            && UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Title
            && TelreVan.TelreVanMgr.GetInstance() != null
            && TelreVan.TelreVanMgr.GetInstance().isInDownloadScene())
        {
            // For another channel, a re-login on the title screen while a download scene is active
            // also stops the download and resets.
            Log("kaopu SoftwareReset.exec");
            TelreVan.TelreVanMgr.GetInstance().StopDownload();
            Wizard.SoftwareReset.exec(null);
        }
        else if((Cute.Toolbox.TitleUI != null && Cute.Toolbox.TitleUI.m_gameSetup.IsRunning) ||
            (UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.Title && gameStatus != GameStatus.INIT) 
            )
        {
            // Covers a login that arrives while title setup is running, or outside the title
            // screen when status is not INIT. UID and status are cleared before the reset.
            UID = string.Empty;
            gameStatus = GameStatus.INIT;
            TelreVan.TelreVanMgr.GetInstance().StopDownload();
            Wizard.SoftwareReset.exec(null);
        } 

        // The new identity is stored only after the checks above, because those checks compare
        // against the previous UID.
        UID = uid;
        SauthJson = sauthJson;

        SdkU3d.getAuthType();
        Log("sauthJson:"+sauthJson);
        // login_channel, app_channel, platform, udid, sdk_version and sessionid are read without a
        // key check. The fields guarded by Keys.Contains below are optional and keep their
        // previous values when absent.
        LitJson.JsonData sauthData = LitJson.JsonMapper.ToObject(sauthJson);
        Login_channel = (string)sauthData["login_channel"];
        App_channel = (string)sauthData["app_channel"];
        Platform = (string)sauthData["platform"];
        Udid = (string)sauthData["udid"];
        Sdk_version = (string)sauthData["sdk_version"];
        Sessionid = (string)sauthData["sessionid"];
        if(sauthData.IsObject && sauthData.Keys.Contains("deviceid"))
        {
            Deviceid = (string)sauthData["deviceid"];
        }
        if(sauthData.IsObject && sauthData.Keys.Contains("timestamp"))
        {
            Timestamp = (string)sauthData["timestamp"];
        }
        if(sauthData.IsObject && sauthData.Keys.Contains("extra_data"))
        {
            ExtraData = (string)sauthData["extra_data"];
        }
        if(sauthData.IsObject && sauthData.Keys.Contains("redirect_uri"))
        {
            Redirect_Uri = (string)sauthData["redirect_uri"];
        }
        if(sauthData.IsObject && sauthData.Keys.Contains("userid"))
        {
            Userid = (string)sauthData["userid"];
        }
        if(sauthData.IsObject && sauthData.Keys.Contains("yh_sdk_channel"))
        {
            Yh_Sdk_Channel = (string)sauthData["yh_sdk_channel"];
        }
        if(sauthData.IsObject && sauthData.Keys.Contains("yh_sdk_uid"))
        {
            Yh_Sdk_Uid = (string)sauthData["yh_sdk_uid"];
        }
        if(sauthData.IsObject && sauthData.Keys.Contains("cpid"))
        {
            Cpid = (string)sauthData["cpid"];
        }

        if(sauthData.IsObject && sauthData.Keys.Contains("realname"))
        {
            RealName = (string)sauthData["realname"];
        }
        if (isOldLoginType == true)
        {
            StartCoroutine(cuteCertification(LoginSuccess));
        }
        else
        {
            Log("checkLoginValidate::LoginSuccess");
            LoginSuccess();
        }
            
    }
    public void OnFinishInit(int code, string msg)
    {
        // Init callback from the SDK. Moves status to INIT, starts the daren update query
        // (answered in OnIsDarenUpdated), and initializes crash reporting, analytics and the
        // promotion module. It then logs out any SDK session left from before, so the next Login
        // does not find an existing session.
        Log(string.Format("CallbackMessage - OnFinishInit: code={0}, msg={1}", code, msg));
        gameStatus = GameStatus.INIT;
        BrivoRix.Unity3d.SdkU3d.ntIsDarenUpdated();
        CrashHunterManager.GetInstance().Init();
        UniSDK.Dctool.DCToolManager.GetInstance().ntSDKConnectSuccess();
        UniSDK.Dctool.DCToolManager.GetInstance().brivoRixInit(true);
        //防刷及商户推广相关
        BrivoRix.NtDRPF.Init();
        BrivoRix.NtDRPF.Activation();

        SdkU3d.hasFeature("FEATURE_NEED_UNITED_LOGIN");    // 统一登录特性

        if (SdkU3d.hasLogin ()) {
            SdkU3d.ntLogout ();
        }
	}

    public void OnLoginDone(int code, string msg)
    {
        // Login result from the SDK. Any result clears the Login throttle and hides loading before
        // the code is examined.
        Log(string.Format("CallbackMessage - OnLoginDone: code={0}, msg={1}", code, msg));

        LoginTime = 0;

        if (Cute.Toolbox.NetworkManager != null && Cute.Toolbox.NetworkManager.NetworkUI != null) {
            Cute.Toolbox.NetworkManager.NetworkUI.StopLoading ();
        }

        BrivoRix.Unity3d.SdkU3d.ntIsDarenUpdated();

        // On success a channel function check runs first. If the PC platform login flag is off, a
        // notice dialog is shown and login stops there; otherwise sign-in is reported and
        // checkLoginValidate continues the flow.
        if (code == (int)SdkU3d.NtLoginResultCode.SUCCEED)
        {
            // 渠道功能开关判定
            Wizard.ChannelFunctionTask channelFunctionTask = new Wizard.ChannelFunctionTask();
            // The channel values passed here come straight from the SDK getters, not from the auth
            // JSON, which has not been parsed yet at this point.
            channelFunctionTask.SetParameter( Login_channel, App_channel, Platform );
            StartCoroutine(
                Cute.Toolbox.NetworkManager.Connect( channelFunctionTask, (resultCode) =>{
                    
                    if( !Zenvalor.OpenFlagMgr.IsEnabled( Zenvalor.OpenFlagType.PC_PLATFORM_LOGIN_FLAG ) )
                    {
                        DialogBase dialog = UIManager.GetInstance().CreateDialogClose( false );
                        dialog.SetTitleLabel( Wizard.Data.SystemText.Get( "Nt_Shop_058" ) );
                        dialog.SetText( Wizard.Data.SystemText.Get( "Nt_Title_005" ), false );
                        dialog.SetButtonLayout( DialogBase.ButtonLayout.OkBtn );
                        dialog.SetPanelDepth( 4000 );

                        return;
                    }

                    DCToolManager.GetInstance().brivoRixSignIn(true);
                    checkLoginValidate();
                },null,null, true, false, true, true) );
		}else{
            // A failed login is reported to analytics. Only NEED_RELOGIN on the two channels below
            // resets the game; the other codes are just logged.
            DCToolManager.GetInstance().brivoRixSignIn(false);

            if( code == (int)BrivoRix.Unity3d.SdkU3d.NtLoginResultCode.NEED_RELOGIN )
            {
                Log("NEED_RELOGIN");

                if (GetInstance().App_channel.Contains("baidu"))
                {
                    Wizard.SoftwareReset.exec(null);
                    return;
                }
                else if (GetInstance().App_channel.Contains("gionee"))
                {
                    Wizard.SoftwareReset.exec(null);
                    return;
                }
            }
            else if (code == (int)BrivoRix.Unity3d.SdkU3d.NtLoginResultCode.CANCEL)
            {
                Log("CANCEL");
            }
            else if (code == (int)BrivoRix.Unity3d.SdkU3d.NtLoginResultCode.WRONG_PASSWD)
            {
                Log("WRONG_PASSWD");
            }
            else if (code == (int)BrivoRix.Unity3d.SdkU3d.NtLoginResultCode.NET_UNAVAILABLE)
            {
                Log("NET_UNAVAILABLE");
            }
            else if (code == (int)BrivoRix.Unity3d.SdkU3d.NtLoginResultCode.SDK_SERV_ERR)
            {
                Log("SDK_SERV_ERR");
            }
            else if (code == (int)BrivoRix.Unity3d.SdkU3d.NtLoginResultCode.NET_TIME_OUT)
            {
                Log("NET_TIME_OUT");
            }
            else if (code == (int)BrivoRix.Unity3d.SdkU3d.NtLoginResultCode.SDK_NOT_INIT)
            {
                Log("SDK_NOT_INIT");
            }

            // Same channel-and-package condition as the deferred case in checkLoginValidate, but
            // after a failed login the reset happens immediately when outside the title screen.
            if (UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.Title &&  GetInstance().App_channel.Contains("yykj") &&
                Application.identifier.Contains("tencent"))
            {
                Log("CallbackMessage - OnLoginDone: yykj delay reset start.");
                Wizard.SoftwareReset.exec(null);
            }
        }
    }
     
    public void OnLogoutDone(int code, string msg)
    {

        // Logout callback from the SDK. Clears the throttle, loading and server list, then decides
        // whether to reset or stay, based on scene, download state, channel and gameStatus.
        Log(string.Format("CallbackMessage - OnLogoutDone: code={0}, msg={1}", code, msg));
        Log("SdkU3d.hasLogin() = " + SdkU3d.hasLogin().ToString());
       
        LoginTime = 0;

        Cute.Toolbox.NetworkManager.NetworkUI.StopLoading();
        Cute.Toolbox.ServerListManager.ClearServerList();

        // isDown becomes true only for three channels, on the title screen, while the download
        // state is anything other than None. That case is then handled like a logout during play.
        bool isDown = false;
        isLogin = false;
        if (GetInstance().App_channel.Contains("muzhiwan") || GetInstance().App_channel.Contains("52tt") ||
            GetInstance().App_channel.Contains("dangle"))
        {
            if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Title
                && TelreVan.TelreVanMgr.GetInstance() != null && TelreVan.TelreVanMgr.GetInstance().mCurDownloadState != TelreVan.DownloadConst.TelreVanStat.None)
            {
                isDown = true;
            }
        }
        if (UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.Title || isDown)
        {
            // 游戏中或下载中登出
            // 延迟登录退出处理机制
            if (GetInstance().App_channel.Contains("yykj") && code != 0 )
            {
                return;
            }

            // Deferred path: identity and status are cleared but no reset happens here. On the
            // next login under the same condition, checkLoginValidate puts the reset on
            // LoginDoneCallback.
            if (UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.Title &&  GetInstance().App_channel.Contains("yykj") &&
                Application.identifier.Contains("tencent"))
            {
                Log("CallbackMessage - OnLogoutDone: yykj delay reset wait.");
                UID = string.Empty;
                gameStatus = GameStatus.INIT;
                return;
            }

            // Default logout during play: clear identity, stop downloads and reset.
            Log("CallbackMessage - OnLogoutDone: Wizard.SoftwareReset.exec ");
            UID = string.Empty;
            gameStatus = GameStatus.INIT;
            TelreVan.TelreVanMgr.GetInstance().StopDownload();
            Wizard.SoftwareReset.exec(null);
        }
        else
        {
            // On the title screen, these channels reset only while title setup is running.
            if (GetInstance().App_channel.Contains("360_assistant") || GetInstance().App_channel.Contains("kaopu") || GetInstance().App_channel.Contains("dangle"))
            {
                if (Cute.Toolbox.TitleUI != null && Cute.Toolbox.TitleUI.m_gameSetup.IsRunning)
                {
                    UID = string.Empty;
                    gameStatus = GameStatus.INIT;
                    TelreVan.TelreVanMgr.GetInstance().StopDownload();
                    Wizard.SoftwareReset.exec(null);
                }
            }else if (GetInstance().App_channel.Contains("52tt") || GetInstance().App_channel.Contains("muzhiwan") || GetInstance().App_channel.Contains("ylwl"))
            {
                // For this channel group, running setup causes a reset. Otherwise a logout made
                // while in LOGIN only drops status back to INIT and leaves the title screen as it
                // is.
                if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Title)
                {
                    TitleUI titleUi = (TitleUI)UIManager.GetInstance().GetUiBaseOfCurrentScene();
                    // Captured before the setup check, so it reflects the status at the moment of
                    // logout.
                    bool isLogoutFromLogin =(gameStatus == GameStatus.LOGIN); 
                    if (titleUi.m_gameSetup.IsRunning)
                    {
                        UID = string.Empty;
                        gameStatus = GameStatus.INIT;
                        TelreVan.TelreVanMgr.GetInstance().StopDownload();
                        Wizard.SoftwareReset.exec(null);
                    }
                    else if (isLogoutFromLogin == true)
                    {
                        this.gameStatus = GameStatus.INIT;
                    }
                    
                }
            }
        }
    }
    public void OnIsDarenUpdated(int code, bool result)
    {
        Log(string.Format("CallbackMessage - OnIsDarenUpdated: code={0}, msg={1}", code, result));
        // The callback runs only for a true result; the code is only logged.
        if (result)
        {
            DarenUpdateCallback.Call();
        }
    }
    public string GetUserName()
    {
        return string.Format("{0}@{1}.{2}.win.example", UID, Platform, App_channel);
    }
    private static UnisdkMgr instance;
    /// <summary>
    /// Shared state for login and payment; see GameStatus for the ordering rule.
    /// </summary>
    public GameStatus gameStatus = GameStatus.NOT_INIT;
    /// <summary>计费的数据列表</summary>
    public JsonData ProductData;
    /// <summary>
    /// Seconds timestamp of the last product query. IsProductAvailable treats the list as stale 300
    /// seconds after it.
    /// </summary>
    private long prodectGetTime = 0;
    /// <summary>
    /// Run as groups: success listeners by OrderCheckedSuccessed; failure listeners by the
    /// timeouts, a failed receipt request and the final-failure dialog. InitPayment clears both
    /// lists.
    /// </summary>
    public List<EventDelegate> paySuccessListener = new List<EventDelegate>();
    public List<EventDelegate> payFailListener = new List<EventDelegate>();

    /// <summary>
    /// 0 means no confirmation is in progress; CheckOrderStatus uses this to tell the first check
    /// from a retry. orderCheckNum counts failed checks for the current payment.
    /// </summary>
    private long orderCheckTime = 0;
    private int orderCheckNum = 0;
    /// <summary>订单复查间隔，10秒</summary>
    const int orderCheckInterval = 10;
    /// <summary>订单最多等待时间，60秒</summary>
    const int orderWaitTime = 60;
    /// <summary>订单最大等待次数</summary>
    const int orderWaitNum = 5;
    /// <summary>支付最大等待时间,max_int</summary>
    const int payWaitTime = int.MaxValue;

    /// <summary>购买中的订单信息</summary>
    private BrivoRix.Unity3d.NtOrderInfo curOrderInfo;
    /// <summary>
    /// 获取单实例
    /// </summary>
    public static UnisdkMgr GetInstance()
    {

        // Runs only while the cached instance is null. Finds an existing component or creates a
        // new object for it, then makes sure both SDK callback components are attached. It
        // registers "UnisdkMgr", the same string as the object's name, as the SDK callback module,
        // and keeps the object across scene loads.
        if (instance == null)
        {
            instance = GameObject.FindObjectOfType(typeof(UnisdkMgr)) as UnisdkMgr;
			GameObject obj;
            if (instance == null)
            {
                obj = new GameObject();
                instance = obj.AddComponent<UnisdkMgr>();
				

			}else{
				obj = instance.gameObject;
			}
			obj.name = "UnisdkMgr";
			if(obj.GetComponent<BrivoRix.Unity3d.SdkU3dCallbackMessage>() == null){
                obj.AddComponent<BrivoRix.Unity3d.SdkU3dCallbackMessage>();
			}
            if (obj.GetComponent<BrivoRix.Unity3d.SdkU3d>() == null)
            {
                obj.AddComponent<BrivoRix.Unity3d.SdkU3d>();
            }

			SdkU3d.setCallbackModule("UnisdkMgr");
			DontDestroyOnLoad(obj);
		}
        return instance;
    }

    /// <summary>初始化</summary>
    public void Init()
    {
        // Payment properties are set before the SDK init call. Init completion arrives later in
        // OnFinishInit.
        InitPayment();
        SdkU3d.init();
        SdkU3d.setPropInt ("ENABLE_UNISDK_PERMISSION_TIPS", 1);

        // On overseas builds registration is marked as done, so CreateRealNameDiaLog skips its
        // dialog and Pay is not blocked.
        if(SystemDefine.isOverSea() == true)
        {
            // 海外不需要实名认证
            IsRealNameRegist = true;
        }

        NtWebViewManager.GetInstance();
    }

    void initCheatingDetect() {
        // On a speed-hack detection, shows a dialog whose button returns to the title, provided a
        // UI manager exists. The detector object is then kept across scene loads.
        SpeedHackDetector.StartDetection(() =>
        {
            Log("检测到加速作弊");
            if (UIManager.GetInstance() != null)
            {
                DialogBase windowDialog = UIManager.GetInstance().CreateDialogClose(false);
                windowDialog.SetButtonLayout(DialogBase.ButtonLayout.BackToTitleBtn);
                windowDialog.SetText("检测到加速作弊", false);
            }
        });
        DontDestroyOnLoad(SpeedHackDetector.Instance);
    }

    public void Log(string msg)
    {
    }

    ///<summary> v2.0.1 初始化支付相关 </summary>
    public void InitPayment()
    {
        // Configures the SDK's payment logging and enables the G3 server split before any order
        // can be created.
        SdkU3d.setPropStr("JF_GAMEID", "YOUR_JF_GAMEID");
        SdkU3d.setPropStr("JF_OPEN_LOG_URL", "https://applog.matrix.example/client/sdk/open_log");
        SdkU3d.setPropStr("JF_PAY_LOG_URL", "https://applog.matrix.example/client/sdk/ff_log");
        SdkU3d.setPropStr("JF_LOG_KEY", "YOUR_JF_LOG_KEY");
        SdkU3d.setPropInt("UNISDK_JF_GAS3", 1); // 开启聚合G3分服
        SdkU3d.setPropStr("ENABLE_UNISDK_CREATEORDER_UI", "1");

        string url = Cute.Toolbox.SavedataManager.GetString("UNISDK_JF_GAS3_URL", "");
        if (!string.IsNullOrEmpty(url))
        {
            Cute.Toolbox.SavedataManager.SetString("UNISDK_JF_GAS3_URL", url);
        }

        if(UIManager.GetInstance() != null)
        {
            UIManager.GetInstance().closeInSceneCenterLoading(true, false); // 关闭loading
        }

        // A status at BEFORE_PAY or later means a payment never finished, so it returns to LOGIN.
        // Retry counters and all pay listeners are reset too, which drops any listener added
        // before this call.
        if (this.gameStatus >= GameStatus.BEFORE_PAY)
        {  // 重置状态
            this.gameStatus = GameStatus.LOGIN;
        }
        orderCheckNum = 0;
        orderCheckTime = 0;
        this.paySuccessListener.Clear();
        this.payFailListener.Clear();
        if(realNamePrefab == null)
        {
            // The real-name form prefab is loaded once and then instantiated for each registration
            // dialog.
            realNamePrefab = UnityEngine.Resources.Load<GameObject>("UI/layoutParts/NtRealNameRegister").GetComponent<NtRealNameRegister>();
        }
    }

	/// <summary>v2.0.4 初始化支付相关 G3</summary>
	public void InitGAS3(){
        // Points the SDK's create-order and query-order endpoints at the values held in ConstProp.
        SdkU3d.setPropStr("UNISDK_CREATEORDER_URL", ConstProp.UNISDK_CREATEORDER_URL_DATA);
        SdkU3d.setPropStr("UNISDK_QUERYORDER_URL", ConstProp.UNISDK_QUERYORDER_URL_DATA);
	}

    /// <summary> 是否商品已经读取过 </summary>
    public bool IsProductAvailable()
    {
        // 5分钟有效，没读取过的情况下
        if (TimeUtil.GetTimeStamp(true) - prodectGetTime > 5 * 60
            || NtOrderInfo.GetAllProduct().Count <= 0)
        {
            // Products count as available only if they were fetched within the last 300 seconds
            // and at least one is registered. Example: fetched at 1000 and checked at 1250 gives
            // 250, still valid; checked at 1301 gives 301, stale.
            return false;
        }
        return true;
    }

    /// <summary> 获取Product的Json数据 </summary>
    public void QueryProduct(System.Action successCallback = null, System.Action<string> errorCallback = null)
    {
        if (!IsProductAvailable())
        {
            // The fetch time is recorded before the request, so a failed fetch still counts as the
            // latest query. With an empty product list, though, the next call queries again
            // anyway.
            prodectGetTime = TimeUtil.GetTimeStamp(true);
			StartCoroutine(Cute.Toolbox.NetworkManager.Connect(new Wizard.SDKPaymentTask(), (resultCode) =>
            {
                Log("成功获取商品列表");
                // After the payment task succeeds, SKU details are fetched before successCallback
                // runs; on overseas builds that waits for the SDK's SKU callbacks.
                StartCoroutine(GetSkuDetails(successCallback));
            }, (resultCode) =>
            {
                Log("获取商品列表失败");
                errorCallback.Call(resultCode.ToString());
            }, null, true, false, true, true));

            
        }
        else
        {
            // A fresh, non-empty list skips the network entirely.
            successCallback.Call();
        }
    }

    public void OnSkuDetailCallback(string msg) {
        // Answers one GetSkuDetails batch. For each SKU known locally, the display price is set
        // from micro-units: 6990000 / 1000000 gives 6.99. Each call decrements the count of
        // outstanding batches, and the stored callback runs once that count reaches 0 or below.
        if (!string.IsNullOrEmpty(msg))
        {
            JsonData skus = LitJson.JsonMapper.ToObject(msg);
            for (int i = 0; i < skus.Count; i++)
            {
                JsonData jsonData = skus[i];
                string productId = jsonData["productId"].ToString();
                NtProduct product = BrivoRix.Unity3d.NtOrderInfo.getProduct(productId);
                if (product != null)
                {
                    Log("productIDadd  " + productId);
                    product.displayPrice = float.Parse(jsonData["priceAmountMicros"].ToString()) / 1000000f;
                    NtOrderInfo.AddProductToList(product);
                }
            }
        }
        getSdkuTimes--;
        if(getSdkuTimes <= 0)
        {
            getSkuCallback.Call();
        } 
    }

    private System.Action getSkuCallback;
    private int getSdkuTimes = 0;
    public IEnumerator GetSkuDetails(System.Action successCallback) {
        yield return null;
        // After one frame, an overseas build with products sends their ids to the SDK in
        // comma-separated batches of at most 20. Ids are taken from the end of the list and
        // removed as they are used. getSdkuTimes counts the batches. Example: 45 products give
        // batches of 20, 20 and 5, so three callbacks are needed.
        List<NtProduct> nps = NtOrderInfo.GetAllProduct();
        if (SystemDefine.isOverSea() && nps.Count > 0)
        {
			
            getSkuCallback = successCallback;
            Log("开始查询海外商品列表" + nps.Count);
            int counter = 0;

            while (nps.Count > 0) {
                string productIds = "";
                for (int i = nps.Count - 1; i >= 0; --i)
                {
                    productIds += nps[i].id;
                    if (i - 1 >= 0) productIds += ",";
                    counter++;
                    nps.RemoveAt(i);
                    if ( counter >= 20)
                    {
                        
                        counter = 0;
                        break;
                    }
                }
                getSdkuTimes++;
                Log("开始查询海外商品列表" + productIds);
                BrivoRix.Unity3d.SdkU3d.GetSkuDetails(productIds);
                yield return null;
            }
            // For the login channel checked here, success is reported right after the batches are
            // sent, in addition to the call made from OnSkuDetailCallback.
            if (this.loginChannel.Equals("zenvalor"))
            {//direct to pc
                successCallback.Call();
            }
            Log("查询海外商品列表OK" + nps.Count);
		} else {
            // Domestic builds, or builds with no products, report success right away.
            successCallback.Call();
        }
    }
   
    /// <summary> 注册支付信息 Command[p] </summary> 
    public void RegisterPaymentInfo(JsonData json)
    {
        // Registers a product only when the JSON's platform equals the current Platform and is ad
        // or ios; entries for other platforms are ignored. Price and gold are parsed from their
        // text forms.
        string platform = (string)json["platform"];
        if ((Platform.Equals("ad") && platform.Equals("ad"))
                    || (Platform.Equals("ios") && platform.Equals("ios")))
        {
            //获取商品信息
            string goodsid = (string)json["goodsid"];
            string goodsinfo = (string)json["goodsinfo"];
            float price = float.Parse(json["price"].ToString());
            int gold = int.Parse(json["gold"].ToString());
            NtOrderInfo.regProduct(goodsid, goodsinfo, price, gold);
        }
    }

	/// <summary> 黑包服是否实名 </summary>
	public bool IsRealNameRegist = true;
	/// <summary>实名认证预制体 </summary> 
	public NtRealNameRegister realNamePrefab;
    /// <summary>创建实名Dialog </summary>
    public void CreateRealNameDiaLog(System.Action callback)
    {
        // When registration is already done or the build is overseas, callback runs at once and no
        // dialog appears.
        if (GetInstance().IsRealNameRegist || SystemDefine.isOverSea())
        {
            Cute.EventExtension.Call(callback);
            return;
        }
        Wizard.SystemText text = Wizard.Data.SystemText;
        DialogBase dia = UIManager.GetInstance().CreateDialogClose(false);
        dia.SetSize(DialogBase.Size.S);
        dia.SetTitleLabel(text.Get("Nt_RealName_003"));
        dia.SetText(text.Get("Nt_RealName_001"), false);
        dia.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
        dia.SetButtonText(text.Get("Nt_RealName_002"));
        dia.isNotCloseWindowButton1 = true;
        dia.SetPanelDepth(4000);
        dia.SetButtonDelegate(() =>
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            NtRealNameRegister realNameObj = UnityEngine.Object.Instantiate(realNamePrefab);
            DialogBase dia2 = UIManager.GetInstance().CreateDialogClose(false);
            dia2.SetSize(DialogBase.Size.M);
            dia2.SetTitleLabel(text.Get("Nt_RealName_003"));
            dia2.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
            dia2.SetButtonText(text.Get("Nt_RealName_010"));
            dia2.SetObj(realNameObj.gameObject);
            dia2.isNotCloseWindowButton1 = true;
            dia2.SetPanelDepth(4100);
            dia2.SetButtonDelegate(() =>
            {
                realNameObj.SubmitRegist(() =>
                {
                    dia2.Close();
                    dia.Close();
                });
            });
        });
        // Without the close flag, closing the first dialog calls this method again. That call
        // shows the dialog again, or runs callback if IsRealNameRegist has become true in the
        // meantime. With the flag, closing runs callback directly.
        if (!Zenvalor.OpenFlagMgr.IsEnabled(Zenvalor.OpenFlagType.REALNAME_BUTTON_CAN_CLOSE))
        {
            dia.OnClose = () =>
            {
                CreateRealNameDiaLog(callback);
            };
        }
        else {
            dia.OnClose = () =>
            {
                Cute.EventExtension.Call(callback);
            };
        }
    }

    /// <summary> 发起支付 </summary>
    public void Pay(string pid)
    {
        // P服增加 功能开关判定
        if ( !Zenvalor.OpenFlagMgr.IsEnabled( Zenvalor.OpenFlagType.PC_PLATFORM_CHARGE_FLAG ) )
        {
            // With the charge flag off, only a notice dialog is shown and no order is created.
            DialogBase dia = UIManager.GetInstance().CreateDialogClose( false );
            dia.SetTitleLabel( Wizard.Data.SystemText.Get( "Nt_Shop_058" ) );
            dia.SetText( Wizard.Data.SystemText.Get( "Nt_Shop_059" ), false );
            dia.SetButtonLayout( DialogBase.ButtonLayout.OkBtn );
            dia.SetPanelDepth( 4000 );
            return;
        }

        // Evaluated when Pay is called, before any dialog, so the callback sees the registration
        // state from that moment.
        bool canPay = !GetInstance().IsRealNameRegist && !SystemDefine.isOverSea();
        System.Action payCallback = () =>
        {

            // If registration was still required, the game resets instead of paying.
            if (canPay)
            {
                //禁止未实名用户充值
                Wizard.SoftwareReset.exec(null);
                return;
            }
            Log("发起真实支付...");
            NtProduct product = BrivoRix.Unity3d.NtOrderInfo.getProduct(pid);
            if (product != null)
            {
                Log("获取商品...");
                UnisdkExtension.BeforeCheckOrderEx(this);
                // For this channel, the crystal amount and role name are also passed to the SDK.
                // The amount is read directly from goodsInfoDic using the product id.
                if (GetInstance().App_channel.Contains("bilibili_sdk"))
                {
                    string log = "购买的水晶数量 pid = " + pid + "np.id = " + product.id + "... = " + Wizard.PurchaseRewardTask.DetailData.goodsInfoDic[product.id].crystal_num;
                    Log(log);
                    SdkU3d.setPropInt("GAME_MONEY", Wizard.PurchaseRewardTask.DetailData.goodsInfoDic[product.id].crystal_num);
                    SdkU3d.setPropStr("USERINFO_NAME", GetInstance().RoleName);
                }

                Log("设置商品信息...");
                // Status becomes BEFORE_PAY and orderCheckTime is reset, so the next
                // CheckOrderStatus is treated as a first check.
                this.gameStatus = GameStatus.BEFORE_PAY;
                orderCheckTime = 0;
                NtOrderInfo orderInfo = new NtOrderInfo();
                orderInfo.productId = pid;
                orderInfo.productCount = 1;
                orderInfo.orderDesc = product.name;
                // The server id is read back from the property set by OnEnterServer, with 1 passed
                // as the default.
                orderInfo.serverID = SdkU3d.getPropInt("USERINFO_HOSTID", 1).ToString();
                orderInfo.aID = this.Aid;

                Log("开始Loading...");
                StartCoroutine(beforPayCheckedTimeOut());
                UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
                Log("打开支付界面...");
                // The SDK shows its own order flow; loading stays open until a status change or a
                // timeout closes it.
                SdkU3d.ntCheckOrder(orderInfo);

            }
            else
            {
                Log("支付失败，计费中没配置该商品");
            }
        };
        CreateRealNameDiaLog(payCallback);
    }

    IEnumerator beforPayCheckedTimeOut()
    {
        // Waits int.MaxValue seconds (about 68 years), and only then checks whether status is
        // still BEFORE_PAY.
        yield return new WaitForSeconds(payWaitTime);
        if (this.gameStatus == GameStatus.BEFORE_PAY)
        {
            UIManager.GetInstance().closeInSceneCenterLoading(true, false);
            EventDelegate.Execute(payFailListener);
            Log("发起订单超时...");
        }
    }

    /// <summary> 查询订单状态 </summary>
    public IEnumerator CheckOrderStatus(NtOrderInfo orderInfo)
    {
        this.gameStatus = GameStatus.AFTER_PAY;
        // The first call (orderCheckTime 0) records the start time, shows loading, stores the
        // order for retries and starts the 60-second timeout. A retry instead waits 10 seconds
        // before asking again.
        if (orderCheckTime == 0)
        {
            orderCheckTime = TimeUtil.GetTimeStamp(true);
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
            curOrderInfo = orderInfo;
            StartCoroutine(checkedTimeOut());
            Log("sdk返回购买成功，正在查询发货...");
            yield return null;
        }
        else {
            yield return new WaitForSeconds(orderCheckInterval);
        }

		string aid = this.Aid;

		Wizard.SDKConfirmReceiptTask receiptTask = new Wizard.SDKConfirmReceiptTask();
		Log("orderInfo：" + orderInfo.ToJsonData().ToJson());
		// Confirms the receipt with the order's product id, SDK order id, pay channel for that
		// product, and order id.
		receiptTask.SetParameter (aid, orderInfo.productId, orderInfo.sdkOrderId, 
                                  SdkU3d.getPayChannelByPid(orderInfo.productId),
			 orderInfo.orderId);

        // A successful request does nothing here; the result arrives in OrderCheckedSuccessed or
        // OrderCheckedFailed. A request error runs the failure listeners.
        StartCoroutine(Cute.Toolbox.NetworkManager.Connect(receiptTask, (resultCode) => {

        }, (resultCode) => {
            Log("SDKConfirmReceiptTask返回错误" + resultCode);
            EventDelegate.Execute(payFailListener);
        }, null, true, false, true, true));
    }

    IEnumerator checkedTimeOut()
    {
        // 60 seconds after the first check, a payment still in AFTER_PAY is abandoned: status goes
        // back to LOGIN, counters are cleared, loading is closed and the failure listeners run.
        yield return new WaitForSeconds(orderWaitTime);
        if (this.gameStatus == GameStatus.AFTER_PAY) // 下载中menu背景会变暗，故预防一下
        {
            this.gameStatus = GameStatus.LOGIN;
            UIManager.GetInstance().closeInSceneCenterLoading(true, false);
            orderCheckNum = 0;
            orderCheckTime = 0;
            EventDelegate.Execute(payFailListener);
            Log("购买超时...");
        }
    }

    public void OrderCheckedFailed()
    {
        // Retries while less than 60 seconds have passed since the first check, fewer than 5
        // checks have failed, and status is still AFTER_PAY. Trace: failures 1 to 4 each start a
        // retry, so at most 5 confirmations are sent. The 5th failure makes orderCheckNum 5, which
        // is not below 5, and ends the retries.
        orderCheckNum++;
        if ((TimeUtil.GetTimeStamp(true) - orderCheckTime) <= orderWaitTime && orderCheckNum < orderWaitNum && this.gameStatus == GameStatus.AFTER_PAY)
        {
            Log("第"+ orderCheckNum + "次复查");
            StartCoroutine(CheckOrderStatus(curOrderInfo));
        }
        else
        {
            // orderCheckTime is 0 if the timeout already cleaned up, so the final-failure dialog
            // appears at most once per payment.
            if (orderCheckTime != 0)
            { // 最终失败
                this.gameStatus = GameStatus.LOGIN;
                UIManager.GetInstance().closeInSceneCenterLoading(true, false);
                orderCheckNum = 0;
                orderCheckTime = 0;
                DialogBase windowDialog = UIManager.GetInstance().CreateDialogClose(false);
                windowDialog.SetText(Wizard.Data.SystemText.Get("Nt_Shop_057"), false);
                windowDialog.AddButton(DialogBase.ButtonType.Blue, true, Wizard.Data.SystemText.Get("Nt_Shop_058"));
                windowDialog.AddButton(DialogBase.ButtonType.Blue, true, Wizard.Data.SystemText.Get("Common_0003"));
                windowDialog.SetPanelDepth(4000);
                // Two delegates are passed, one per button; both paths end by running the failure
                // listeners, the first after the opened web page closes.
                windowDialog.SetButtonDelegate(() => {
					string url = Wizard.Data.SystemText.Get("Nt_Url_021");
					UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(url, string.Empty, null, () => {
						EventDelegate.Execute(payFailListener);
                    });
                    Log ("购买成功，尚未发货，请稍候查看结果Nt_Url_021");
                }, () => {
					EventDelegate.Execute(payFailListener);
                });
            }
        }
    }

    public void OrderCheckedSuccessed()
    { // 最终成功
 
        string productId = curOrderInfo.productId;
        // The special product takes the special path only on its first purchase (current_times 0);
        // later purchases, and all other products, take the normal one. The counter is then
        // incremented locally, so a purchase at 0 is special and the next one, at 1, is normal.
        if (productId != Wizard.PurchaseRewardTask.DetailData.SpecialProductId || Wizard.PurchaseRewardTask.DetailData.goodsInfoDic[productId].current_times > 0)
        {
            OnNormalOrderSuccessed();
        }
        else
        {
            OnSpecialOrderSuccessed();
        }
        if (productId == Wizard.PurchaseRewardTask.DetailData.SpecialProductId)
            Wizard.PurchaseRewardTask.DetailData.goodsInfoDic[productId].current_times++;

        // Final cleanup: status back to LOGIN, counters reset, success listeners run, loading
        // closed and the my page info refreshed.
        this.gameStatus = GameStatus.LOGIN;
        orderCheckNum = 0;
        orderCheckTime = 0;
        Log("购买成功，已发货");
        EventDelegate.Execute(paySuccessListener);
        UIManager.GetInstance().closeInSceneCenterLoading(true, false);

        MyPageMenu.Instance.RefreshMyPageInfo();
    }

    private void OnNormalOrderSuccessed()
    {
        // Builds the result text in layers: first-purchase rewards, the base purchase line, then a
        // month-card or repeat-purchase bonus, then any gifts for this product. For goods flagged
        // is_ns, all of that is replaced by one fixed text chosen by crystal amount.
        DialogBase windowDialog = UIManager.GetInstance().CreateDialogClose(false);
        windowDialog.SetTitleLabel(Wizard.Data.SystemText.Get("Dia_BuyCrystal_004_Button"));

		NtProduct product = BrivoRix.Unity3d.NtOrderInfo.getProduct (curOrderInfo.productId);
		string desc = "";
		if (Wizard.PurchaseRewardTask.DetailData.is_first_purchase) {
            // The first-purchase text uses rewards 0 and 1. A third reward, if present, is looked
            // up as a character skin and adds that character's voice unlock line; otherwise an
            // empty string fills that slot.
            List<Wizard.Scripts.Network.Data.TaskData.Arena.Reward> rewardlist = Wizard.PurchaseRewardTask.DetailData.firstRewardGiftList;
            var reward = rewardlist[0];
            var reward2 = rewardlist[1];

            var desc2 = "";
            if (rewardlist.Count > 2)
            {
                var reward3 = rewardlist[2];
                var charaPrm = GameMgr.GetIns().GetDataMgr().GetCharaPrmBySkinId((int)reward3.UserGoodsData.Id);
                if (charaPrm != null)
                {
                    desc2 = charaPrm.chara_name + " - " + Wizard.Data.SystemText.Get("Nt_Shop_047");//商城音声解放
                }
            }
			desc = Wizard.Data.SystemText.Get ("Nt_Shop_042", new string[] { reward.num.ToString(), reward.UserGoodsData.Name, reward2.num.ToString(), reward2.UserGoodsData.Name , desc2});
		}
		desc += Wizard.Data.SystemText.Get ("Nt_Shop_043",new string[] { product.name,product.name });

        // The month card takes precedence over the repeat-purchase bonus. The bonus needs a
        // positive reward and a nonzero repeat value.
        if (Wizard.MonthCardInfoTask.monthCardInfo.goods_id == product.id)
        {
            desc += "\n" + Wizard.Data.SystemText.Get("Nt_Shop_044")  + Wizard.MonthCardInfoTask.monthCardInfo.gift_crystal + Wizard.Data.SystemText.Get("Common_0201") + "，" + Wizard.MonthCardInfoTask.monthCardInfo.gift_ether + Wizard.Data.SystemText.Get("Common_0205");
        } else if (Wizard.PurchaseRewardTask.DetailData.goodsInfoDic[product.id].purchase_reward > 0 && Wizard.PurchaseRewardTask.DetailData.goodsInfoDic[product.id].purchase_reward_repeat != 0
                ) {
			desc += "\n";
            desc += Wizard.Data.SystemText.Get("Nt_Shop_046") + Wizard.PurchaseRewardTask.DetailData.goodsInfoDic[product.id].purchase_reward + Wizard.Data.SystemText.Get("Common_0201");
		}
        if(Wizard.PurchaseRewardTask.DetailData != null && Wizard.PurchaseRewardTask.DetailData.goodsInfoDic.ContainsKey(product.id))
        {
            Wizard.PurchaseRewardTask.PurchaseDetail.goods_info currentGoodsInfo = Wizard.PurchaseRewardTask.DetailData.goodsInfoDic[product.id];
            List<Wizard.Scripts.Network.Data.TaskData.Arena.Reward> gift = currentGoodsInfo.reward;
            // Gifts are listed when purchases remain or the limit is negative. Example: limit 3
            // and current 1 leave 2; gifts A×10 and B×2 become the text A×10,B×2.
            int leftTimes = currentGoodsInfo.times_limit - currentGoodsInfo.current_times;
            if (gift.Count > 0)
            {
                if (leftTimes > 0 || currentGoodsInfo.times_limit < 0)
                {
                    desc += "\n";
                    Wizard.Scripts.Network.Data.TaskData.Arena.Reward reward = gift[0];
                    string rewardDesc = string.Format("{0}×{1}", reward.UserGoodsData.Name, reward.num);
                    for (int i = 1; i < gift.Count; ++i)
                    {
                        reward = gift[i];
                        rewardDesc = string.Format("{0},{1}×{2}", rewardDesc, reward.UserGoodsData.Name, reward.num);
                    }
                    desc += Wizard.Data.SystemText.Get("Nt_Shop_065", new string[] { rewardDesc });
                }
            }
        }
        if(Wizard.PurchaseRewardTask.DetailData.goodsInfoDic.ContainsKey(product.id) && Wizard.PurchaseRewardTask.DetailData.goodsInfoDic[product.id].is_ns == true)
        {
            // The threshold is parsed from a system text. Crystal amounts up to it select one
            // message, larger amounts the other.
            if(Wizard.PurchaseRewardTask.DetailData.goodsInfoDic[product.id].crystal_num <= int.Parse(Wizard.Data.SystemText.Get("Nt_Shop_107")))
            {
                desc = Wizard.Data.SystemText.Get("Nt_Shop_102");
            }
            else
            {
                desc = Wizard.Data.SystemText.Get("Nt_Shop_105");
            }
            windowDialog.SetTitleLabel( Wizard.Data.SystemText.Get( "Nt_Shop_096" ) );
        }
        windowDialog.SetText(desc, false);
        windowDialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        windowDialog.SetPanelDepth(4000);

        // On close: the crystal shop's ns dialog is closed and cleared, and colosseum entry info
        // is refreshed when the my page footer is on index 3 during the colosseum period. The app
        // rating prompt is then requested.
        windowDialog.OnClose = () => {
            if (NtShopCrystalBuy.GetInstance() != null && NtShopCrystalBuy.GetInstance().nsDialog != null)
            {
                NtShopCrystalBuy.GetInstance().nsDialog.Close();
                NtShopCrystalBuy.GetInstance().nsDialog = null;
            }
            if (UIManager.GetInstance() != null && UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.MyPage
                && UIManager.GetInstance()._Footer != null &&
                UIManager.GetInstance()._Footer.CurrentIndex == 3
                && Wizard.Data.ArenaData != null && Wizard.Data.ArenaData.ColosseumData != null
                && Wizard.Data.ArenaData.ColosseumData.IsColosseumPeriod)
            { // 如果购买之前查看过公告碗信息
                Wizard.ColosseumEntryInfoTask entryInfoTask = new Wizard.ColosseumEntryInfoTask();
                StartCoroutine(Cute.Toolbox.NetworkManager.Connect(entryInfoTask, null, null, null, true, false, true, true));
            }
            GameMgr.GetIns().GetAppRater().CallRater();
        };
    }

    private void OnSpecialOrderSuccessed()
    {
        // Same colosseum refresh and rating prompt as the normal close handler; then the special
        // crystal dialog is notified instead of a result dialog being shown.
        if (UIManager.GetInstance() != null && UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.MyPage
                && UIManager.GetInstance()._Footer != null &&
                UIManager.GetInstance()._Footer.CurrentIndex == 3
                && Wizard.Data.ArenaData != null && Wizard.Data.ArenaData.ColosseumData != null
                && Wizard.Data.ArenaData.ColosseumData.IsColosseumPeriod)
        { // 如果购买之前查看过公告碗信息
            Wizard.ColosseumEntryInfoTask entryInfoTask = new Wizard.ColosseumEntryInfoTask();
            StartCoroutine(Cute.Toolbox.NetworkManager.Connect(entryInfoTask, null, null, null, true, false, true, true));
        }
        GameMgr.GetIns().GetAppRater().CallRater();
        SpecialCrystalDialog.OnCunsumePurchageSuccess();

    }

    /// <summary>
    /// 进入区服
    /// </summary>
    public void OnEnterServer()
    {
        // Fills the full USERINFO set from the role accessors, with datatype 1 and the
        // enter-server stage, lets UnisdkExtension add its own values, then uploads. Role creation
        // time is added only for two channels.
        SdkU3d.setPropStr("USERINFO_UID", RoleId);
        SdkU3d.setPropStr("USERINFO_NAME", RoleName);
        SdkU3d.setPropStr("USERINFO_GRADE", RoleLevel);
        SdkU3d.setPropStr("USERINFO_HOSTID", ServerId);
        SdkU3d.setPropStr("USERINFO_HOSTNAME", ServerName);
        SdkU3d.setPropStr ("USERINFO_ROLE_TYPE_ID", RoleTypeId);
        SdkU3d.setPropStr ("USERINFO_ROLE_TYPE_NAME", RoleTypeName);
        SdkU3d.setPropStr("USERINFO_MENPAI_ID", JobID);
        SdkU3d.setPropStr("USERINFO_MENPAI_NAME", JobName);
        SdkU3d.setPropStr("USERINFO_CAPABILITY", Power);
        SdkU3d.setPropStr("USERINFO_VIP", Vip);
        SdkU3d.setPropStr("USERINFO_ORG", PartyName);
        SdkU3d.setPropStr("USERINFO_REGION_ID", ServerAreaID);
        SdkU3d.setPropStr("USERINFO_REGION_NAME", ServerAreaName);
        SdkU3d.setPropStr("USERINFO_BALANCE", Balance);

        SdkU3d.setPropStr("ROLE_LEVEL", RoleLevel);
        SdkU3d.setPropStr("SERVER_ID", ServerId);
        if (GetInstance().App_channel.Contains("yykj") || GetInstance().App_channel.Contains("uc_platform"))
        {
            SdkU3d.setPropStr("USERINFO_ROLE_CTIME", UserCreateTime);
        }

        SdkU3d.setPropInt("USERINFO_DATATYPE", 1);
        SdkU3d.setPropStr ("USERINFO_STAGE", "USERINFO_STAGE_ENTER_SERVER");
        UnisdkExtension.OnEnterServerEx(this);



        GetInstance().Log("--OnEnterServer-- start ntUpLoadUserInfo");
        SdkU3d.ntUpLoadUserInfo ();
        GetInstance().Log("--OnEnterServer-- start ntUpLoadUserInfo 2");
    }
    /// <summary>
    /// 创建角色
    /// </summary>
    public void OnCreateRole()
    {
        // Role creation report: a smaller USERINFO set that includes creation time, with datatype
        // 2 and the create-role stage.
        SdkU3d.setPropStr("USERINFO_HOSTID", ServerId);
        SdkU3d.setPropStr("USERINFO_HOSTNAME", ServerName);
        SdkU3d.setPropStr("USERINFO_UID", RoleId);
        SdkU3d.setPropStr("USERINFO_NAME", RoleName);
        SdkU3d.setPropStr("USERINFO_GRADE", RoleLevel);
        SdkU3d.setPropStr("USERINFO_BALANCE", Balance);
        SdkU3d.setPropStr("USERINFO_VIP", Vip);
        SdkU3d.setPropStr("USERINFO_ORG", PartyName);
        SdkU3d.setPropStr("USERINFO_ROLE_CTIME", UserCreateTime);

        SdkU3d.setPropInt("USERINFO_DATATYPE", 2);
        SdkU3d.setPropStr ("USERINFO_STAGE", "USERINFO_STAGE_CREATE_ROLE");
        SdkU3d.ntUpLoadUserInfo ();
    }
    public void OnLevelUp()
    {
        // Level-up report: the same set as role creation plus the current timestamp as
        // level-change time, with datatype 3 and the level-up stage.
        SdkU3d.setPropStr("USERINFO_HOSTID", ServerId);
        SdkU3d.setPropStr("USERINFO_HOSTNAME", ServerName);
        SdkU3d.setPropStr("USERINFO_UID", RoleId);
        SdkU3d.setPropStr("USERINFO_NAME", RoleName);
        SdkU3d.setPropStr("USERINFO_GRADE", RoleLevel);
        SdkU3d.setPropStr("USERINFO_BALANCE", Balance);
        SdkU3d.setPropStr("USERINFO_VIP", Vip);
        SdkU3d.setPropStr("USERINFO_ORG", PartyName);
        SdkU3d.setPropStr("USERINFO_ROLE_CTIME", UserCreateTime);
        SdkU3d.setPropStr("USERINFO_ROLE_LEVELMTIME", TimeUtil.GetTimeStamp(true).ToString());
        
        SdkU3d.setPropInt("USERINFO_DATATYPE", 3);
        SdkU3d.setPropStr ("USERINFO_STAGE", "USERINFO_STAGE_LEVEL_UP");
        SdkU3d.ntUpLoadUserInfo ();
    }
    public void OnOrderCheck()
    {
        // Only the stage and datatype are set here before the upload.
        SdkU3d.setPropStr("USERINFO_STAGE", "USERINFO_STAGE_PAY_SUCESS");
        SdkU3d.setPropInt("USERINFO_DATATYPE", 3);
        SdkU3d.ntUpLoadUserInfo ();
    }
    public void OnQuit()
    {
        // One channel skips the quit report entirely. For the others, role data is refreshed and
        // uploaded without setting a stage or datatype here.
        if (GetInstance().App_channel.Contains("uc_platform")){
            return;
        }

        SdkU3d.setPropStr("USERINFO_UID", RoleId);
        SdkU3d.setPropStr("USERINFO_NAME", RoleName);
        SdkU3d.setPropStr("USERINFO_GRADE", RoleLevel);
        SdkU3d.setPropStr("USERINFO_HOSTID", ServerId);
        SdkU3d.setPropStr("USERINFO_HOSTNAME", ServerName);
        SdkU3d.setPropStr("USERINFO_ROLE_TYPE_ID", RoleTypeId);
        SdkU3d.setPropStr("USERINFO_ROLE_TYPE_NAME", RoleTypeName);
        SdkU3d.setPropStr("USERINFO_MENPAI_ID", JobID);
        SdkU3d.setPropStr("USERINFO_MENPAI_NAME", JobName);
        SdkU3d.setPropStr("USERINFO_VIP", Vip);
        SdkU3d.setPropStr("USERINFO_ORG", PartyName);
        SdkU3d.setPropStr("USERINFO_REGION_ID", ServerAreaID);
        SdkU3d.setPropStr("USERINFO_REGION_NAME", ServerAreaName);
        SdkU3d.setPropStr("USERINFO_BALANCE", Balance);
        SdkU3d.setPropStr("USERINFO_ROLE_CTIME", UserCreateTime);

        UnisdkExtension.OnQuitEx(this);
        SdkU3d.ntUpLoadUserInfo ();
    }
}
