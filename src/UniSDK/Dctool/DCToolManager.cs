/*
 * Builds client telemetry reports and forwards them through the static calls of DCToolSdkU3d.
 * GetInstance returns one instance that survives scene loads. Each public report method first runs
 * setConfig, which calls ntResetDocument and fills the common fields from UnisdkMgr and the server
 * list. It then sets its own properties, a start type and a DCToolConstant scene code, and calls
 * ntStart last. Update samples frame time every frame and triggers ntGameQuality itself when a
 * window average drops to the threshold in a new UI scene, and also every five minutes of play.
 */
using UnityEngine;
using SimpleJson;

namespace UniSDK.Dctool
{
    public class DCToolManager : MonoBehaviour
    {
        /// <summary>
        /// The cached singleton, set on the first GetInstance call.
        /// </summary>
        private static DCToolManager instance;
        /// <summary>
        /// Public fields are serialized by Unity, so a value set on a scene object overrides these
        /// defaults.
        /// </summary>
        public string ProdectName = "ma68";//ma68、pd
        //游戏群ID    1：官方   2：pd
        public string GroupId = "1";

        /// <summary>
        /// ave is the window length and must equal the 120-element length of f_; a larger ave would
        /// index past the end of the array in Update.
        /// </summary>
        int ave = 120;
        float[] f_ = new float[120];

        /// <summary>
        /// fps_count is both the next write index into f_ and the number of samples in the current
        /// window. fps holds the last window average, which ntGameQuality reports.
        /// </summary>
        int fps_count;
        float fps = 0;

        /// <summary>
        /// A window average at or below minFps counts as lag. totalTime is the period in seconds of
        /// the unconditional quality report, measured by curTime.
        /// </summary>
        float minFps =20;
        float totalTime = 300f;//最小帧率5分钟
        float curTime;

        /// <summary>
        /// Holds the name of the UI scene last reported for low frame rate; starting empty lets the
        /// first lag window in any scene report.
        /// </summary>
        string uploadScene = "";

        public static DCToolManager GetInstance()
        {
            // Unity's overloaded == makes a destroyed instance compare equal to null, so setup
            // runs again in that case; otherwise later calls return the cached instance.
            if (instance == null)
            {
                // An existing component in the loaded scenes is reused before a new GameObject is
                // created.
                instance = (DCToolManager)FindObjectOfType(typeof(DCToolManager));
                GameObject go;
                // Object not found, we create one
                if (instance == null)
                {
                    go = new GameObject();
                    instance = go.AddComponent<DCToolManager>();
                }
                else
                {
                    go = instance.gameObject;
                }
                // The object is renamed DCToolManager whether it was found or created, and the
                // same string is passed to setCallbackModule below.
                go.name = "DCToolManager";
                // The callback component is added only when absent, so repeated setup does not
                // stack duplicates.
                if (go.GetComponent<DCToolCallbackMessage>() == null)
                {
                    go.AddComponent<DCToolCallbackMessage>();
                }
                DCToolSdkU3d.setCallbackModule("DCToolManager");
                GameObject.DontDestroyOnLoad(go);
            }
            return instance;
        }

        /// <summary>
        /// Log has an empty body, so the strings each report builds for it are discarded.
        /// </summary>
        public void Log(string msg)
        {
        }

        public void Update()
        {
            // A full window is averaged before the new sample is written, which keeps fps_count
            // within 0..119 at the write below. For example, 120 frames at 15 fps average 15,
            // which is <= 20, so a report goes out if the current scene differs from uploadScene.
            if(fps_count == ave)
            {
                fps = 0;
				for (int i = 0; i < ave; i++)
				{
					fps += f_[i];
				}

				fps /= ave;
				fps_count = 0;
                // Without a UIManager the low-frame-rate report is skipped, but the window is
                // still reset.
                if (UIManager.GetInstance() != null)
                {
                    string uiname = UIManager.GetInstance().GetCurrentScene().ToString();
                    // Reports once per scene: after scene A is reported, a slow window in A again
                    // is not reported until a slow window in another scene has been reported.
                    if (fps <= minFps && !uploadScene.Equals(uiname))
                    {
                        uploadScene = uiname;
                        ntGameQuality();
                        // Resetting curTime restarts the five-minute clock, so a lag report
                        // postpones the next periodic report.
                        curTime = 0;
                    }
                }
                
			}
            float delta = Time.deltaTime;
            // Each sample is the instantaneous rate 1/deltaTime; a frame of 0.02 s gives 50.
            f_[fps_count] = 1 / delta;
			fps_count++;
            curTime += delta;
            // The periodic report sends the fps from the last full window, or 0 before the first
            // window completes.
            if(curTime >= totalTime)
            {
                ntGameQuality();
                curTime = 0;
            }
        }

        public string Channel
        {
            // Channel and UserName are read from UnisdkMgr on every access, so setConfig picks up
            // their values at report time.
            get { return UnisdkMgr.GetInstance().App_channel; }
        }

        public string UserName
        {
            get { return UnisdkMgr.GetInstance().Username; }
        }

        public string ServerName
        {
            get
            {
                // Each server property falls back to an empty string while the server list manager
                // or its current server is unset, so early reports carry empty server fields.
                if (Cute.Toolbox.ServerListManager != null && Cute.Toolbox.ServerListManager.CurServerInfo != null)
                {
                    return Cute.Toolbox.ServerListManager.CurServerInfo.ServerName;
                }
                return string.Empty;
            }
        }

        public string ServerUrl
        {
            get
            {
                if (Cute.Toolbox.ServerListManager != null && Cute.Toolbox.ServerListManager.CurServerInfo != null)
                {
                    return Cute.Toolbox.ServerListManager.CurServerInfo.URLAddress;
                }
                return string.Empty;
            }
        }

        //查看服务器列表地址
        public string ServerListUrl
        {
            // A fixed address, the same for every server.
            get { return "https://ma68.update.example/serverlist_pc"; }
        }

        //查看补丁文件地址
        public string PatchUrl
        {
            get
            {
                if (Cute.Toolbox.ServerListManager != null && Cute.Toolbox.ServerListManager.CurServerInfo != null)
                {
                    // Returns the current server's ResourceURL; setConfig uses it for both the
                    // patch-list URL and the patch URL.
                    return Cute.Toolbox.ServerListManager.CurServerInfo.ResourceURL;
                }
                return string.Empty;
            }
        }

        //初始化SDK成功
        public void brivoRixInit(bool isSuccess)
        {
            // setConfig runs first in every report method, so the shared fields are set before the
            // report's own values.
            setConfig();

            DCToolSdkU3d.ntSetChannelSDKInitial(isSuccess);

            int sceneType = 0;
            // Success sends scene 37 and failure sends scene 7; the same bool also goes to
            // ntSetChannelSDKInitial.
            if (isSuccess)
            {
                sceneType = DCToolConstant.SceneType_NtSceneInitial_Success;
                DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneInitial_Success);
            }
            else
            {
                sceneType = DCToolConstant.SceneType_NtSceneInitial;
                DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneInitial);
            }

            Log("SceneType:" + sceneType);
            DCToolSdkU3d.ntStart();
        }

        //登录SDK成功
        public void brivoRixSignIn(bool isSuccess)
        {
            setConfig();

            DCToolSdkU3d.ntSetChannelSDKSignIn(isSuccess);

            // Follows the same pattern as brivoRixInit, with sign-in codes 38 and 8.
            int sceneType = 0;
            if (isSuccess)
            {
                sceneType = DCToolConstant.SceneType_NtSceneSigin_Success;
                DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneSigin_Success);
            }
            else
            {
                sceneType = DCToolConstant.SceneType_NtSceneSigin;
                DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneSigin);
            }

            Log("SceneType:" + sceneType);
            DCToolSdkU3d.ntStart();
        }

        //SDK支付发货情况
        public void brivoRixPay(bool isSuccess, string error_log)
        {
            setConfig();

            int sceneType = 0;
            if (!isSuccess)
            {
                // A failed payment reports the failure scene, and ntSetChannelSDKPayment
                // receives false.
                sceneType = DCToolConstant.SceneType_NtScenePayment;
                DCToolSdkU3d.ntSetChannelSDKPayment(false);
                DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtScenePayment);
            }
            else
            {
                sceneType = DCToolConstant.SceneType_NtScenePayment_Success;
                DCToolSdkU3d.ntSetChannelSDKPayment(true);
                DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtScenePayment_Success);
            }

            // error_log is sent on success as well as on failure, even when it is empty.
            DCToolSdkU3d.ntSetProp("error_log", error_log);

            Log("SceneType:" + sceneType + " error_log:" + error_log);
            DCToolSdkU3d.ntStart();
        }

        /** SceneType_NtSceneDownloadServerListFailed *************************** */
        public void ntGameDownServerList(string http_code = "-1", string error_log = "")
        {
            setConfig();

            // http_code defaults to -1 when the caller has no response code.
            DCToolSdkU3d.ntSetProp("http_code", http_code);
            DCToolSdkU3d.ntSetProp("error_log", error_log);

            DCToolSdkU3d.ntSetStartType(DCToolConstant.StartType_DownLoading_ServerList);
            DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneDownloadServerListFailed);
            Log("SceneType:" + DCToolConstant.SceneType_NtSceneDownloadServerListFailed + " http_code:" + http_code + " error_log:" + error_log);
            DCToolSdkU3d.ntStart();
        }

        /** SceneType_NtSceneDownloadPatchListFailed *************************** */
        public void ntGameDownPatchList(string url = "", string http_code = "-1", string error_log = "")
        {
            setConfig();

            // This runs after setConfig, so url replaces the PatchUrl value that setConfig set,
            // even when url is the empty default.
            DCToolSdkU3d.ntSetPatchListURL(url);

            DCToolSdkU3d.ntSetProp("http_code", http_code);
            DCToolSdkU3d.ntSetProp("error_log", error_log);

            DCToolSdkU3d.ntSetStartType(DCToolConstant.StartType_DownLoading_PatchList);
            DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneDownloadPatchListFailed);
            Log("SceneType:" + DCToolConstant.SceneType_NtSceneDownloadPatchListFailed + " url:" + url + " http_code:" + http_code + " error_log:" + error_log);
            DCToolSdkU3d.ntStart();
        }

        /** SceneType_NtSceneDownloadPatchFailed *************************** */
        public void ntGameDownPatch(string url = "", string http_code = "-1", string error_log = "", string file_num = "", string patch_version = "",bool isUnzipCause = false)
        {
            setConfig();

            // Replaces the patch URL set by setConfig with the given url, as in
            // ntGameDownPatchList.
            DCToolSdkU3d.ntSetPatchURL(url);

            DCToolSdkU3d.ntSetProp("http_code", http_code);
            DCToolSdkU3d.ntSetProp("error_log", error_log);
            DCToolSdkU3d.ntSetProp("file_num", file_num);
            DCToolSdkU3d.ntSetProp("patch_version", patch_version);
            // bool.ToString gives True or False, and lowering it yields true or false. The
            // ConnectToServer report, by contrast, sends the capitalized form.
            DCToolSdkU3d.ntSetProp("unzip", isUnzipCause.ToString().ToLower());

            DCToolSdkU3d.ntSetStartType(DCToolConstant.StartType_DownLoading_Patch);
            DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneDownloadPatchFailed);
            Log("SceneType:" + DCToolConstant.SceneType_NtSceneDownloadPatchFailed + " url:" + url + " http_code:" + http_code + " error_log:" + error_log + " file_num:" + file_num + " patch_version:" + patch_version +" unzip:"+ isUnzipCause.ToString().ToLower());
            DCToolSdkU3d.ntStart();
        }

        /** SceneType_NtSceneConnectToServerFailed *************************** */
        public void ntGameConnectToServer(string errorLog,float timeCost,bool gasResult = true,bool loginServer = true,bool gameServerResult = true)
        {
            setConfig();

            DCToolSdkU3d.ntSetStartType(DCToolConstant.StartType_Connecting_Server);
            DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneConnectToServerFailed);
            DCToolSdkU3d.ntSetProp("error_log", errorLog);
            // These three flags are sent as True or False. All three default to true, so a caller
            // that passes only errorLog and timeCost reports all three as True.
            DCToolSdkU3d.ntSetProp("loginserver_result", loginServer.ToString());
            DCToolSdkU3d.ntSetProp("gameserver_result", gameServerResult.ToString());
            DCToolSdkU3d.ntSetProp("gas_result", gasResult.ToString());
            DCToolSdkU3d.ntSetProp("time_cost", timeCost.ToString());
            Log("SceneType:" + DCToolConstant.SceneType_NtSceneConnectToServerFailed + "error_log:" + errorLog + 
                " loginserver_result:" + loginServer.ToString() + " gameserver_result:" + gameServerResult.ToString() +
                " gas_result:" + gasResult.ToString() + " time_cost:" + timeCost.ToString());
            DCToolSdkU3d.ntStart();
        }

        /** SceneType_NtSceneUnexpextOffline *************************** */
        public void ntGameOffline(string errorLog)
        {
            setConfig();

            DCToolSdkU3d.ntSetStartType(DCToolConstant.StartType_DisConnected);
            DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneUnexpextOffline);

            DCToolSdkU3d.ntSetProp("error_log", errorLog);

            Log("SceneType:" + DCToolConstant.SceneType_NtSceneUnexpextOffline + "error_log:" + errorLog);
            DCToolSdkU3d.ntStart();
        }

        /** SceneType_NtSceneDelay *************************** */
        //gameStatus 默认值为3
        public void ntGameDelay(string gameStatus)
        {
            setConfig();

            // A null or empty gameStatus falls back to start type 3 (StartType_Connecting_Server).
            if (string.IsNullOrEmpty(gameStatus))
            {
                gameStatus = DCToolConstant.StartType_Connecting_Server;
            }

            DCToolSdkU3d.ntSetStartType(gameStatus);
            DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneDelay);
            Log("SceneType:" + DCToolConstant.SceneType_NtSceneDelay);
            DCToolSdkU3d.ntStart();
        }

        /** SceneType_NtSceneLostPackets *************************** */
        //gameStatus 默认值为3
        public void ntGameLostPackets(string gameStatus)
        {
            setConfig();

            // Uses the same fallback to 3 as ntGameDelay.
            if (string.IsNullOrEmpty(gameStatus))
            {
                gameStatus = DCToolConstant.StartType_Connecting_Server;
            }

            DCToolSdkU3d.ntSetStartType(gameStatus);
            DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneLostPackets);
            Log("SceneType:" + DCToolConstant.SceneType_NtSceneLostPackets);
            DCToolSdkU3d.ntStart();
        }

        /** SceneType_NtSceneCollectionNormal *************************** */
        //errorCode 进入游戏错误码
        public void ntGameNormal(string errorCode)
        {
            setConfig();

            // errorCode is sent as the start type, not as a property.
            DCToolSdkU3d.ntSetStartType(errorCode);
            DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneCollectionNormal);
            Log("SceneType:" + DCToolConstant.SceneType_NtSceneCollectionNormal);
            DCToolSdkU3d.ntStart();
        }

        /** SceneType_NtSceneClientQuality *************************** */
        public void ntGameQuality()
        {
            setConfig();

            // scene_id is the numeric value of the UI scene times 1000, so scene value 4 is
            // reported as 4000.
            int scendid = ((int)UIManager.GetInstance().GetCurrentScene()) * 1000;
            DCToolSdkU3d.ntSetProp("scene_id", scendid.ToString());
            //暂无移动地址
            DCToolSdkU3d.ntSetProp("scene_location", "0,0");//String	值为m,n

            // lagframerate is the threshold (20), not a measured rate. framerateavg truncates the
            // last window average, so 17.8 becomes 17.
            DCToolSdkU3d.ntSetProp("lagframerate", ((int)minFps).ToString());
            int _fps = (int)fps;
            DCToolSdkU3d.ntSetProp("framerateavg", _fps.ToString());
            // play_stage combines the scene name, Time.time in seconds since startup, and the
            // truncated average into one readable string.
            string playStage = string.Format("当前场景:{0}，当前游戏时间:{1}，帧率{2}", UIManager.GetInstance().GetCurrentScene().ToString(), Time.time.ToString(),_fps.ToString());
            DCToolSdkU3d.ntSetProp("play_stage", playStage);

            DCToolSdkU3d.ntSetStartType(DCToolConstant.StartType_Playing);
            DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneClientQuality);
            Log("SceneType:" + DCToolConstant.SceneType_NtSceneClientQuality+ playStage + "fps:" + _fps);
            DCToolSdkU3d.ntStart();
        }

        /** SceneType_NtSceneDownloadPatchListSuccess *************************** */
        public void ntGamePathListSuccess(string url = "", string dl_speed = "", string time_cost = "", string http_code = "200", string file_size = "")
        {
            setConfig();

            // The url replaces the patch-list URL that setConfig set.
            DCToolSdkU3d.ntSetPatchListURL(url);
            DCToolSdkU3d.ntSetProp("dl_speed", dl_speed);
            DCToolSdkU3d.ntSetProp("time_cost", time_cost);
            DCToolSdkU3d.ntSetProp("http_code", http_code);
            DCToolSdkU3d.ntSetProp("file_size", file_size);

            DCToolSdkU3d.ntSetStartType(DCToolConstant.StartType_DownLoading_PatchList);
            DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneDownloadPatchListSuccess);
            Log("SceneType:" + DCToolConstant.SceneType_NtSceneDownloadPatchListSuccess + " dl_speed:" + dl_speed + " time_cost:" + time_cost + " http_code:" + http_code + " file_size:" + file_size);
            DCToolSdkU3d.ntStart();
        }

        /** SceneType_NtSceneDownloadServerListSuccess *************************** */
        public void ntGameServerListSuccess(string dl_speed = "", string time_cost = "", string http_code = "200", string file_size = "")
        {
            setConfig();

            DCToolSdkU3d.ntSetProp("dl_speed", dl_speed);
            DCToolSdkU3d.ntSetProp("time_cost", time_cost);
            DCToolSdkU3d.ntSetProp("http_code", http_code);
            DCToolSdkU3d.ntSetProp("file_size", file_size);

            DCToolSdkU3d.ntSetStartType(DCToolConstant.StartType_DownLoading_PatchList);
            DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneDownloadServerListSuccess);
            Log("SceneType:" + DCToolConstant.SceneType_NtSceneDownloadServerListSuccess + " dl_speed:" + dl_speed + " time_cost:" + time_cost + " http_code:" + http_code + " file_size:" + file_size);
            DCToolSdkU3d.ntStart();
        }

        /** SceneType_NtSceneConnectToServerSuccess *************************** */
        public void ntGameLoginSuccess()
        {
            setConfig();

            DCToolSdkU3d.ntSetStartType(DCToolConstant.StartType_Connecting_Server);
            DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneConnectToServerSuccess);
            Log("SceneType:" + DCToolConstant.SceneType_NtSceneConnectToServerSuccess);
            DCToolSdkU3d.ntStart();
        }

        /** SceneType_NtSceneDownloadPatchSuccess *************************** */
        public void ntGamePatchSuccess(string url = "", string dl_speed = "", string time_cost = "", string http_code = "200", string file_num = "", string patch_version = "", string file_size = "")
        {
            setConfig();

            DCToolSdkU3d.ntSetPatchURL(url);
            DCToolSdkU3d.ntSetProp("dl_speed", dl_speed);
            DCToolSdkU3d.ntSetProp("time_cost", time_cost);
            DCToolSdkU3d.ntSetProp("http_code", http_code);
            DCToolSdkU3d.ntSetProp("file_num", file_num);
            DCToolSdkU3d.ntSetProp("patch_version", patch_version);
            DCToolSdkU3d.ntSetProp("file_size", file_size);

            DCToolSdkU3d.ntSetStartType(DCToolConstant.StartType_DownLoading_Patch);
            DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneDownloadPatchSuccess);
            Log("SceneType:" + DCToolConstant.SceneType_NtSceneDownloadPatchSuccess + " dl_speed:" + dl_speed + " time_cost:" + time_cost + " http_code:" + http_code + " file_size:" + file_size + " file_num:" + file_num + " patch_version:" + patch_version);
            DCToolSdkU3d.ntStart();
        }

        /** SceneType_NtSceneInitial_Success *************************** */
        //初始化本地SDK
        public void ntSDKConnectSuccess()
        {
            setConfig();

            // Reports scene 37 like a successful brivoRixInit, but with start type 12 and without
            // calling ntSetChannelSDKInitial.
            DCToolSdkU3d.ntSetStartType(DCToolConstant.StartType_Network_Init);
            DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneInitial_Success);
            Log("SceneType:" + DCToolConstant.SceneType_NtSceneInitial_Success);
            DCToolSdkU3d.ntStart();
        }

        /** SceneType_NtSceneDownloadPatchStart *************************** */
        public void ntGamePatchStart(string url = "", string patch_ver = "", string file_size = "")
        {
            setConfig();
            // The url replaces the patch URL that setConfig set.
            DCToolSdkU3d.ntSetPatchURL(url);
            DCToolSdkU3d.ntSetProp("patch_version", patch_ver);
            DCToolSdkU3d.ntSetProp("file_size", file_size);

            DCToolSdkU3d.ntSetStartType(DCToolConstant.StartType_DownLoading_Patch);
            DCToolSdkU3d.ntSetScene(DCToolConstant.SceneType_NtSceneDownloadPatchStart);
            Log("SceneType:" + DCToolConstant.SceneType_NtSceneDownloadPatchStart + " patch_version:" + patch_ver + " file_size:" + file_size);
            DCToolSdkU3d.ntStart();
        }

        void setConfig()
        {
            // ntResetDocument comes first, so every field below is set after the reset.
            DCToolSdkU3d.ntResetDocument();

            // SDK logging is switched off on every report.
            DCToolSdkU3d.ntSetLogOpen(false);
            DCToolSdkU3d.ntSetProduct(ProdectName);
            DCToolSdkU3d.ntSetGroupId(GroupId);//游戏群
            DCToolSdkU3d.ntSetChannelName(Channel);//渠道号
            DCToolSdkU3d.ntSetUserName(UserName);//用户名
            DCToolSdkU3d.ntSetServerName(ServerName);
            // The server IP slot receives ServerUrl, and the port is fixed at 80 whatever that URL
            // contains.
            DCToolSdkU3d.ntSetServerIP(ServerUrl);
            DCToolSdkU3d.ntSetServerPort(80);//Int	默认80

            DCToolSdkU3d.ntSetServerListURL(ServerListUrl);
            // The patch-list URL and the patch URL both start as the current server's ResourceURL;
            // report methods that take a url overwrite one of them afterwards.
            DCToolSdkU3d.ntSetPatchListURL(PatchUrl);
            DCToolSdkU3d.ntSetPatchURL(PatchUrl);
            Log("setConfig: ProdectName" + ProdectName + " GroupId:" + GroupId + " Channel:" + Channel + " UserName:" + UserName + " ServerName:" + ServerName + 
                " ServerUrl:" + ServerUrl + " ServerListUrl:" + ServerListUrl + " PatchUrl:" + PatchUrl);
        }
    }
}
