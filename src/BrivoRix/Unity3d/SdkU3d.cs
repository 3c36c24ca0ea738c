/*
 * Bridges the game to a native Windows library named windowsProject through P/Invoke, and routes
 * that library's callbacks back into game managers. SdkU3d exposes static lowercase wrappers over
 * the native exports and converts returned native string pointers into managed strings.
 * setCallbackModule registers two managed delegates with the library. init hands the library the
 * process command line and starts it, and from then on each Unity Update pumps the library's loop.
 * Results come back through the static SdkU3dCallbackMessage method, which forwards them to a
 * SdkU3dCallbackMessage component. That component dispatches by callback type name to login,
 * payment, exit, share, QR code and location handlers.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using UnityEngine.UI;

namespace BrivoRix.Unity3d
{
    public partial class SdkU3d : MonoBehaviour
    {
        public static bool isShowSdkLog = true;

        /// <summary>
        /// Set by init only after Init returns. Update checks it, so RunLoop is not pumped until
        /// init has run.
        /// </summary>
        public static bool isImportDll = false;

        [DllImport("windowsProject")] extern static private bool ImportDll();

        /// <summary>
        /// Native log callback. The string arrives as a UTF-16 pointer (LPWStr) and is marshalled
        /// to a managed string.
        /// </summary>
        public delegate void CSCallback([MarshalAs(UnmanagedType.LPWStr)] string msg);
        /// <summary>
        /// Kept in a static field so the delegate handed to SetCallback stays reachable. The native
        /// side holds only a function pointer, and a garbage-collected delegate would leave it
        /// calling freed code.
        /// </summary>
        private static CSCallback callback = null;
        [DllImport("windowsProject")] static extern private void SetCallback(CSCallback callback);


        //----------------unisdk------------------------
        public delegate void SDKCallback(int code, string callbackType, string data);
        /// <summary>
        /// Kept static for the same reason as callback: the native library keeps a function pointer
        /// to this delegate after SetUniSDKCallback returns.
        /// </summary>
        private static SDKCallback sdkCallback = null;
        [DllImport("windowsProject")] private static extern void SetUniSDKCallback(SDKCallback callback);

        [DllImport("windowsProject")] private static extern void Init();
        /// <summary>
        /// Marshalled as an ANSI (LPStr) string, unlike the UTF-16 log callback.
        /// </summary>
        [DllImport("windowsProject")] private static extern void SetCmdLine([MarshalAs(UnmanagedType.LPStr)]string cmdLine);
        /// <summary>
        /// Called once per frame from Update with that frame's delta time in seconds.
        /// </summary>
        [DllImport("windowsProject")] private static extern void RunLoop(float deltaTime);

        [DllImport("windowsProject")] private static extern void Login();
        [DllImport("windowsProject")] private static extern bool HasLogin();
        [DllImport("windowsProject")] private static extern void Logout();

        /// <summary>
        /// String-returning exports hand back a native pointer. The public wrappers read it with
        /// Marshal.PtrToStringAnsi, which yields null for a zero pointer.
        /// </summary>
        [DllImport("windowsProject")] private static extern IntPtr GetPropStr(string propStr, string defaultVal);
        [DllImport("windowsProject")] private static extern void SetPropStr(string prop, string val);
        [DllImport("windowsProject")] private static extern int GetPropInt(string prop, int defaultVal);
        [DllImport("windowsProject")] private static extern void SetPropInt(string prop, int val);

        [DllImport("windowsProject")] private static extern IntPtr GetAppChannel();
        [DllImport("windowsProject")] private static extern IntPtr GetChannel();
        [DllImport("windowsProject")] private static extern IntPtr GetUdid();
        [DllImport("windowsProject")] private static extern IntPtr GetSDKVersion(string channel);
        [DllImport("windowsProject")] private static extern IntPtr GetPayChannelByPid(string pid);
        [DllImport("windowsProject")] private static extern IntPtr GetPlatform();

        [DllImport("windowsProject")] private static extern void NtCheckOrder(string pid);
        [DllImport("windowsProject")] private static extern int DRPFWin(string strJson);
        [DllImport("windowsProject")] private static extern void NtGameLoginSuccess();

        /// <summary>
        /// Runs only while an SdkU3d component is active in the scene. Before init has set
        /// isImportDll, nothing is forwarded to the native loop.
        /// </summary>
        void Update()
        {
            if (isImportDll)
            {
                RunLoop(Time.deltaTime);
            }
        }

        /// <summary>
        /// Cached receiver for native SDK callbacks, looked up lazily on first use.
        /// </summary>
        static SdkU3dCallbackMessage callbackModule = null;
        /// <summary>
        /// Target of sdkCallback: the native library calls it with a status code, a callback type
        /// name and a data string. It finds the SdkU3dCallbackMessage component on the UnisdkMgr
        /// instance once and caches it. If no such component exists, the message is dropped and the
        /// lookup is retried on the next callback.
        /// </summary>
        private static void SdkU3dCallbackMessage(int code, string callbackType, string data)
        {
            if (callbackModule == null)
            {
                callbackModule = UnisdkMgr.GetInstance().GetComponent<SdkU3dCallbackMessage>();
            }
            if (callbackModule != null)
            {
                callbackModule.MySdkMsgCallback(code, callbackType, data);
            }
        }

        //-----------------------------------------
        // 获取广播的公告
        public static void ntGetAnnouncementInfo()
        { }

        //设置sdk回调模块
        public static void setCallbackModule(string module)
        {
            // Both delegates are stored in static fields before registration so that they outlive
            // this call.
            callback = log;
            SetCallback(callback);

            sdkCallback = SdkU3dCallbackMessage;
            SetUniSDKCallback(sdkCallback);
        }


        /// <summary>
        /// Passes the full process command line to the library first, then calls ImportDll and
        /// Init. Only after that does it set isImportDll, so Update starts calling RunLoop.
        /// </summary>
        public static void init()
        {
            SetCmdLine(System.Environment.CommandLine);
            ImportDll();
            Init();
            isImportDll = true;
        }
        /// <summary>
        /// 获取剪贴板内容
        /// </summary>
        /// <returns></returns>
        public static string GetStringFromClipboard()
        {
            // Reads the system clipboard through the NGUI helper property.
            return NGUITools.clipboard;
        }

        private static void log(string msg)
        {
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(msg);
            string UnicodeString = System.Text.Encoding.ASCII.GetString(bytes);
        }

        //----------------unisdk------------------------
        public static bool isCommonPackage()
        {
            return false;
        }

        //获取下载量
        public static long getDownloadByte(string packageName)
        {
            return 0;
        }

        /// <summary>
        /// Reports a debug environment exactly when isInstallPlugin finds the named process
        /// running.
        /// </summary>
        public static bool isDebugEnvironment()
        {
            return isInstallPlugin();
        }

        public static bool isInstallPlugin()
        {
            // GetProcessesByName matches the process name without the .exe extension and returns
            // an empty array when none is running. Any running instance therefore gives true.
            var array = System.Diagnostics.Process.GetProcessesByName("ma68PluginPC");
            if (array.Length != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static string getDeviceInfo()
        {
            return "";
        }

        public static void ntLogin()
        {
            Login();
        }

        public static void ntCheckOrder(NtOrderInfo order)
        {
            // Only the order's productId is passed to the native check.
            NtCheckOrder(order.productId);
        }

        public static void ntLogout()
        {
            Logout();
        }

        public static void ntOpenManager()
        {
        }

        public static string getPropStr(string prop, string defaultVal = "")
        {
            // A missing property falls back to defaultVal, which itself defaults to an empty
            // string. The native result pointer is read as an ANSI string.
            return Marshal.PtrToStringAnsi(GetPropStr(prop, defaultVal));
        }

        public static void setPropStr(string prop, string val)
        {
            SetPropStr(prop, val);
        }

        public static int getPropInt(string prop, int defaultVal)
        {
            return GetPropInt(prop, defaultVal);
        }

        public static void setPropInt(string prop, int val)
        {
            SetPropInt(prop, val);
        }

        public static bool hasFeature(string feature)
        {
            return false;
        }

        public static bool hasLogin()
        {
            return HasLogin();
        }

        public static string getChannel()
        {
            return Marshal.PtrToStringAnsi(GetChannel());
        }

        public static string getPlatform()
        {
            return Marshal.PtrToStringAnsi(GetPlatform());
        }

        public static string getAppChannel()
        {
            return Marshal.PtrToStringAnsi(GetAppChannel());
        }

        public static string getUdid()
        {
            return Marshal.PtrToStringAnsi(GetUdid());
        }

        public static string getSDKVersion(string channel)
        {
            return Marshal.PtrToStringAnsi(GetSDKVersion(channel));
        }

        public static void exit()
        {
        }

        public static void ntUpLoadUserInfo()
        {
        }

        public static void setUserInfo(string prop, string val)
        {
        }

        public static void ntGameLoginSuccess()
        {
            NtGameLoginSuccess();
        }

        //获取渠道业务支持
        public static string getPayChannelByPid(string pid)
        {
            return Marshal.PtrToStringAnsi(GetPayChannelByPid(pid));
        }

        public static void ntIsDarenUpdated()
        {
        }

        public static int getAuthType()
        {
            // A fixed value of 1, regardless of login state.
            return 1;
        }

        //查询iTunes可用的内购商品
        public static void GetSkuDetails(string str)
        {

        }

        // ==========Performance Report============

        // 是否支持连续录制
        public static bool ntCCisSupportRecord()
        {
            // True only when the returned code equals ConstProp.CC_PERFORMANCE_GOOD or
            // CC_PERFORMANCE_SOSO. Any other code gives false.
            int resultCode = callSdkApiReturnInt("getCCPerformance");
            if (resultCode == ConstProp.CC_PERFORMANCE_GOOD || resultCode == ConstProp.CC_PERFORMANCE_SOSO)
            {
                return true;
            }
            return false;
        }

        // 获取CC的窗口状态，用于判断游戏是否在录制
        public static int getCCWindowState()
        {
            return callSdkApiReturnInt("getCCWindowState");
        }

        public static void ntInitCC()
        {
        }

        // 开始录制
        public static void ntCCStartService(string path = null)
        {
            // Recording start and stop go through callSdkApi by name rather than through a native
            // export.
            callSdkApi("ntCCStartService");
        }

        // 停止录制
        public static void ntCCStopService()
        {
            callSdkApi("ntCCStopService");
        }

        public static int callSdkApiReturnInt(string func)
        {
            // Returns 0 for every function name, so ntCCisSupportRecord and getCCWindowState both
            // receive 0.
            return 0;
        }

        public static void callSdkApi(string name)
        {
        }

        // 发起二维码扫描请求（IOS专用）
        public static void ntScannerQRCode(string imagePath = "")
        {
            log("ntScannerQRCode");
            // A null or empty imagePath takes the else branch.
            if (!string.IsNullOrEmpty(imagePath))
            {
                log("ntScannerQRCode ImagePath:" + imagePath);
            }
            else
            {
                log(" ImagePath is null");
            }
        }

        public static void ShowInitAgreement()
        {
        }

        public static int DRPF(string jsonstring)
        {
            // Passes the JSON text straight to the native DRPFWin export and returns its integer
            // result unchanged.
            return DRPFWin(jsonstring);
        }
    }

    /// <summary>
    /// SdkU3d.SdkU3dCallbackMessage finds this component through
    /// UnisdkMgr.GetInstance().GetComponent. It must therefore sit on that same GameObject to
    /// receive native callbacks.
    /// </summary>
    public class SdkU3dCallbackMessage : MonoBehaviour 
    {
        /// <summary>
        /// Raised for OnProtocolFinish with the status code converted to text. When no handler is
        /// attached, it is skipped.
        /// </summary>
        public static Action<string> OnProtocolFinishCallback;
        private void Start()
        {

        }
        /// <summary>
        /// Dispatches on the exact, case-sensitive callbackType. "onLogoutDone" and
        /// "onRealNameVerifyCallback" must arrive with a lowercase first letter, while the other
        /// names are capitalised. Types with no case, and the cases with empty bodies, are ignored.
        /// jsonData arrives as raw text, and only some handlers parse it.
        /// </summary>
        public void MySdkMsgCallback(int code, string callbackType, string jsonData = "")
        {
            log("CallbackMessage - OnGameSdkCallback message: code=" + code + "callbackType=" + callbackType + "jsonData=" + jsonData);
            switch (callbackType)
            {
                case "OnFinishInit":
                    {
                        UnisdkMgr.GetInstance().OnFinishInit(code, jsonData);
                        break;
                    }
                case "OnLoginDone":
                    {
                        UnisdkMgr.GetInstance().OnLoginDone(code, jsonData);
                        break;
                    }
                case "onLogoutDone":
                    {
                        UnisdkMgr.GetInstance().OnLogoutDone(code, jsonData);
                        break;
                    }
                case "OnLeaveSdk":
                    {
                        OnLeaveSdk(code, jsonData);
                        break;
                    }
                case "OnOrderCheck":
                    {
                        // jsonData must be valid JSON text here, since it is parsed before
                        // OnOrderCheck runs.
                        OnOrderCheck(code, LitJson.JsonMapper.ToObject(jsonData));
                        break;
                    }
                case "OnContinue":
                    {
                        OnContinue(code, jsonData);
                        break;
                    }
                case "OnExitView":
                    {
                        OnExitView(code, jsonData);
                        break;
                    }
                // A failed exit view is handled exactly like a shown one, so the game quits in
                // both cases.
                case "OnExitViewFailed":
                    {
                        OnExitView(code, jsonData);
                        break;
                    }
                case "OnQueryFriendList":
                    {
                        break;
                    }

                case "OnQueryAvailablesInvitees":
                    {
                        break;
                    }
                case "OnQueryMyAccount":
                    {
                        break;
                    }
                case "OnApplyFriend":
                    {
                        break;
                    }
                case "OnIsDarenUpdated":
                    {
                        // bool.Parse accepts only "true" or "false" (any letter case, surrounding
                        // whitespace allowed) and throws a FormatException for anything else.
                        OnIsDarenUpdated(code, bool.Parse(jsonData));
                        break;
                    }
                case "OnQueryRank":
                    {
                        break;
                    }
                case "OnShare":
                    {
                        NgShareMgr.getInstance().OnShareCallBack(code, jsonData.ToString());
                        break;
                    }
                case "OnExtendFuncCall":
                    {
                        OnExtendFuncCall(code, jsonData);
                        // Extension calls go both to this class's logger and to the location
                        // manager, which parses getNearby and getLocation payloads.
                        Location.ZenvalorLocationMgr.GetInstance().OnExtendFuncCall(code, jsonData);
                        break;
                    }
                case "OnReceivedNotification":
                    {
                        break;
                    }
                case "OnProtocolFinish":
                    {
                        if (OnProtocolFinishCallback != null)
                        {
                            OnProtocolFinishCallback(code.ToString());
                        }
                        break;
                    }
                case "OnCodeScannerFinish":
                    {
                        OnCodeScannerFinish(code, jsonData);
                        break;
                    }
                case "OnCreateQRCodeDone":
                    {
                        OnCreateQRCodeDone(code, jsonData);
                        break;
                    }
                case "onRealNameVerifyCallback":
                    {
                        onRealNameVerifyCallback(jsonData);
                        break;
                    }
                case "IOSGetLocation":
                    {
                        Location.ZenvalorLocationMgr.GetInstance().OnIOSGetLocation(code, jsonData);
                        break;
                    }
                case "IOSGetNearyBy":
                    {
                        Location.ZenvalorLocationMgr.GetInstance().OnIOSGetNearby(code, jsonData);
                        break;
                    }
                case "OnQuerySkuDetails":
                    {
                        onOrderDetailCallback(jsonData);
                        break;
                    }
            }
        }

        /// <summary>
        /// Unpacks a single JSON envelope holding callbackType, code and data into the three
        /// arguments MySdkMsgCallback takes. A string data field is passed as its own text;
        /// anything else is re-serialised. For example,
        /// {"callbackType":"OnShare","code":0,"data":{"a":1}} calls MySdkMsgCallback(0, "OnShare",
        /// "{\"a\":1}").
        /// </summary>
        public void OnSdkMsgCallback(string jsonstr)
        {
            log("CallbackMessage - OnGameSdkCallback message: jsonstr=" + jsonstr);

            var jsonData = LitJson.JsonMapper.ToObject(jsonstr);
            string callbackType = (string)jsonData["callbackType"];
            // The explicit cast requires code to be a JSON integer; LitJson throws
            // InvalidCastException otherwise.
            int code = (int)jsonData["code"];
            LitJson.JsonData dataJson = jsonData["data"];
            string content;
            if (dataJson.IsString)
            {
                content = dataJson.ToString();
            }
            else
            {
                content = dataJson.ToJson();
            }

            MySdkMsgCallback(code, callbackType, content);
        }

        public void NtWebviewCallBack(string jsonstr)
        {
            log("NtWebviewCallBack----" + jsonstr);
            // Stops the HOME background music, passing 0.5f as the last argument.
            GameMgr.GetIns().GetSoundMgr().Stop_Play_BGM(Bgm.BGM_TYPE.HOME, null, 0.5f);
        }

        public void onOrderDetailCallback(string msg)
        {
            log("onOrderDetailCallback----" + msg);
            UnisdkMgr.GetInstance().OnSkuDetailCallback(msg);
        }

        void onRealNameVerifyCallback(string msg)
        {
            log(string.Format("CallbackMessage - onRealNameVerifyCallback: msg={0}", msg));
            // Runs the real-name verification request as a coroutine on this component, so it
            // stops if the component's GameObject is destroyed or deactivated.
            StartCoroutine(Cute.Toolbox.NetworkManager.Connect(new RealNameVerifyTask(), null, null, null, true, false, true, true));
        }

        void OnLeaveSdk(int code, string msg)
        {
            log(string.Format("CallbackMessage - OnLeaveSdk: code={0}, msg={1}", code, msg));
        }

        /// <summary>
        /// Decides the payment outcome from the order status in the callback. The two SDK statuses
        /// and the two GS statuses listed below, each either checking or check-ok, count as
        /// success; every other status counts as failure. Either way the result is reported through
        /// brivoRixPay. If gameStatus is no longer BEFORE_PAY, nothing else happens, so a callback
        /// arriving outside a pending purchase is only reported.
        /// </summary>
        void OnOrderCheck(int code, LitJson.JsonData jsonOrder)
        {
            NtOrderInfo order = NtOrderInfo.FromJsonData(jsonOrder);
            string strLog = string.Format("CallbackMessage - OnOrderCheck: code={0} order={1} status={2}v", code, order.orderId, order.orderStatus);
            log(strLog);
            bool bOrderOk = (order.orderStatus == OrderStatus.OS_SDK_CHECK_OK
                            || order.orderStatus == OrderStatus.OS_SDK_CHECKING
                            || order.orderStatus == OrderStatus.OS_GS_CHECKING
                            || order.orderStatus == OrderStatus.OS_GS_CHECK_OK);

            if (bOrderOk)
            {
                if (UnisdkMgr.GetInstance().gameStatus != UnisdkMgr.GameStatus.BEFORE_PAY)
                {
                    UniSDK.Dctool.DCToolManager.GetInstance().brivoRixPay(true, strLog + "  gameStatus != UnisdkMgr.GameStatus.BEFORE_PAY::" + jsonOrder.ToJson());
                    return;
                }
                UniSDK.Dctool.DCToolManager.GetInstance().brivoRixPay(true, strLog + "  OnOrderCheck::" + jsonOrder.ToJson());
                UnisdkMgr.GetInstance().OnOrderCheck();
                // On success, UnisdkMgr is notified and then follows the order through its
                // CheckOrderStatus coroutine, which is hosted on this component.
                StartCoroutine(UnisdkMgr.GetInstance().CheckOrderStatus(order));
            }
            else
            {
                if (UnisdkMgr.GetInstance().gameStatus != UnisdkMgr.GameStatus.BEFORE_PAY)
                {
                    UniSDK.Dctool.DCToolManager.GetInstance().brivoRixPay(false, strLog + "  gameStatus != UnisdkMgr.GameStatus.BEFORE_PAY::" + jsonOrder.ToJson());
                    return;
                }
                UniSDK.Dctool.DCToolManager.GetInstance().brivoRixPay(false, strLog + "  payFail::" + jsonOrder.ToJson());
                if (UnisdkMgr.GetInstance().gameStatus == UnisdkMgr.GameStatus.BEFORE_PAY)
                {
                    // On failure, the purchase state is reset to LOGIN before payFailListener is
                    // executed.
                    UnisdkMgr.GetInstance().gameStatus = UnisdkMgr.GameStatus.LOGIN;
                    EventDelegate.Execute(UnisdkMgr.GetInstance().payFailListener);
                }

                // Removes the loading indicator and shows a closable dialog with two buttons at
                // panel depth 4000. The first delegate opens the web page whose URL comes from the
                // Nt_Url_021 text entry; the second does nothing.
                UIManager.GetInstance().closeInSceneCenterLoading();
                DialogBase dlg = UIManager.GetInstance().CreateDialogClose();
                dlg.SetText(Wizard.Data.SystemText.Get("Nt_Shop_057"));
                dlg.AddButton(DialogBase.ButtonType.Blue, true, Wizard.Data.SystemText.Get("Nt_Shop_058"));
                dlg.AddButton(DialogBase.ButtonType.Blue, true, Wizard.Data.SystemText.Get("Common_0003"));
                dlg.SetPanelDepth(4000);
                dlg.SetButtonDelegate(() =>
                {
                    string strUrl = Wizard.Data.SystemText.Get("Nt_Url_021");
                    UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(strUrl);
                }, () =>
                {
                }
                , null, null, null);
                log("支付失败");
            }

        }

        void OnContinue(int code, string msg)
        {
            log(string.Format("CallbackMessage - OnContinue: code={0}, msg={1}", code, msg));
        }

        void OnExitView(int code, string msg)
        {
            log(string.Format("CallbackMessage - OnExitView: code={0}, msg={1}", code, msg));
            // Notifies UnisdkMgr of the quit before asking it to exit.
            UnisdkMgr.GetInstance().OnQuit();
            UnisdkMgr.GetInstance().Exit();
        }

        private void OnQueryFriendList(int code, LitJson.JsonData data)
        {
        }

        private void OnQueryAvailablesInvitees(int code, LitJson.JsonData data)
        {
        }

        private void OnQueryMyAccount(int code, LitJson.JsonData data)
        {
        }

        void OnApplyFriend(int code, bool result)
        {
            log(string.Format("CallbackMessage - OnApplyFriend: code={0}, msg={1}", code, result));
        }

        void OnIsDarenUpdated(int code, bool result)
        {
            log(string.Format("CallbackMessage - OnIsDarenUpdated: code={0}, msg={1}", code, result));
            UnisdkMgr.GetInstance().OnIsDarenUpdated(code, result);
        }
        void OnReceivedNotification(int code, bool result)
        {
            log(string.Format("CallbackMessage - OnReceivedNotification: code={0}, msg={1}", code, result));
        }

        void OnShare(int code, bool result)
        {
            log(string.Format("CallbackMessage - OnShare: code={0}, msg={1}", code, result));
        }
        void OnExtendFuncCall(int code, string jsonStr)
        {
            log(string.Format("CallbackMessage - OnExtendFuncCall: code={0}, msg={1}", code, jsonStr));
        }

        private void OnQueryRank(int code, LitJson.JsonData data)
        {
        }

        void OnCodeScannerFinish(int code, string data)
        {
            LitJson.JsonData tempData = LitJson.JsonMapper.ToObject(data);
            // The outer code is ignored here. The result code and the extra text are read from the
            // inner JSON, which must contain both.
            Zenvalor.QRCodeMgr.OnCodeScannerFinish((int)tempData["code"], (string)tempData["extra"]);
        }

        void OnCreateQRCodeDone(int code, string data)
        {
            Zenvalor.QRCodeMgr.OnCreateQRCodeDone(code, data);
        }

        private void log(string msg)
        {
        }
    }
}
