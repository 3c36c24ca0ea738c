/*
 * Manages one real-time socket connection to a danmaku room and, outside an OC fast competition, a
 * periodic room-info poll. JoinDanmakuRoom is the entry point. When danmakuRoomID is positive it
 * runs initOcNetWork through JoinRoom, which replaces any existing agent, waits until the socket
 * opens or fails, and then wires the receive, reconnect and timeout handlers. Incoming comments go
 * to OCFastCompetitionManager. A finish event, a failed connection and a timeout all lead to
 * OnReturnHallEvent, which can clear the state and show a dialog that leads to the match-draw
 * scene. The class is a plain singleton, so its coroutines run on UIManager and the network
 * manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class OCBattleDanmakuSocketManager
{
    public enum OCFAST_NOTIFY
    {
        NONE,
        ENTERROOM, // enterRoom
        COMMENT, // comment
    }

    /// <summary>
    /// Indexed by the OCFAST_NOTIFY value, so its order must match the enum: COMMENT, with value 2,
    /// maps to "comment".
    /// </summary>
    static protected readonly string[] NOTIFY_TO_URI = new string[]{
        "",
        "enterRoom",
        "comment"
    };

    static private OCBattleDanmakuSocketManager instance;
    public OCBattleDanmakuNetworkAgent NetworkAgent { get; private set; }

    public int danmakuRoomID;

    public string danmakuUrl;

    /// <summary>
    /// Seconds waited between room-info polls in UpdateWatchData.
    /// </summary>
    float watchUpdateTime = 4f;

    /// <summary>
    /// Set by OnBattleLoadReady and cleared only by initOcNetWork, not by ClearData. It lets
    /// OnReturnHallEvent act even when the matching status is not Room.
    /// </summary>
    bool isBattleLoadReady;

    /// <summary>
    /// Set by a "finish" event. Together with isDisConnect, it decides whether OnReturnHallEvent
    /// shows a dialog and which text it uses.
    /// </summary>
    bool isOver;

    bool isDisConnect;

    /// <summary>
    /// Handle of the running UpdateWatchData loop, kept so that each path that restarts or ends
    /// polling can stop it first.
    /// </summary>
    Coroutine updateWatchCor;

    public bool showingDailog;

    public static OCBattleDanmakuSocketManager GetInstance()
    {
        if (instance == null)
        {
            instance = new OCBattleDanmakuSocketManager();
        }
        return instance;
    }

    /// <summary>
    /// True as soon as initOcNetWork has fetched the agent, before the socket has opened, and until
    /// ClearData drops it.
    /// </summary>
    public bool IsInOCDanmakuSocket()
    {
        bool resultFlag = false;
        if (NetworkAgent != null)
        {
            resultFlag = true;
        }
        return resultFlag;
    }

    public void JoinDanmakuRoom(System.Action successCallback)
    {
        // A room id of zero or less skips the socket and calls the callback at once.
        if (danmakuRoomID > 0)
        {
            Cute.Toolbox.NetworkManager.StartCoroutine(JoinRoom(successCallback));
        }
        else
        {
            Cute.EventExtension.Call(successCallback);
        }
        // The earlier poll is stopped first, so repeated joins do not stack poll loops.
        if (updateWatchCor != null)
        {
            UIManager.GetInstance().StopCoroutine(updateWatchCor);
            updateWatchCor = null;
        }
        if (!OCFastCompetitionManager.GetInstance().IsInOCFastCompetition())
        {
            updateWatchCor = UIManager.GetInstance().StartCoroutine(UpdateWatchData());
        }
    }

    public System.Collections.IEnumerator JoinRoom(System.Action successCallback)
    {
        // The callback runs after initOcNetWork whether the connection opened or failed. enterRoom
        // is sent only while the agent is still set, and the failure path can clear the agent
        // through ClearData.
        yield return Cute.Toolbox.NetworkManager.StartCoroutine(this.initOcNetWork());
        Cute.EventExtension.Call(successCallback);
        if (IsInOCDanmakuSocket())
        {
            EmitEnterRoomMsg();
        }
    }

    private System.Collections.IEnumerator UpdateWatchData()
    {
        while (true)
        {
            // Each request is started without being awaited, so the next four-second wait begins
            // right away and slow responses can overlap.
            yield return new WaitForSeconds(watchUpdateTime);
            OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();
            OCFastCompetitionRoomInfoTask task = new OCFastCompetitionRoomInfoTask();
            // With IsCompetior set, the task's Parse passes true to AddDanmakuFromJson for any
            // comment_list. The second argument, 0, is RoomInfoMode.Update.
            task.IsCompetior = true;
            task.SetParameter(manager.OCFastRoomId, 0);
            // Popups are suppressed and the error callbacks are empty, so a failed poll just waits
            // for the next round.
            task.SkipAllCuteResultCodeCheckErrorPopup();
            task.SkipCuteTimeOutPopup();
            task.SkipCuteHttpStatusErrorPopup();
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (Cute.NetworkTask.ResultCode resultCode) =>
            {
                // The loop stops itself from inside the success callback once the manager has at
                // least one finished-competitor entry and RoomState is 4.
                if (manager.OCFastCompetitorFinishDic.Keys.Count > 0 && manager.RoomState == 4)
                {
                    if (updateWatchCor != null)
                    {
                        UIManager.GetInstance().StopCoroutine(updateWatchCor);
                        updateWatchCor = null;
                    }
                }
            }, (Cute.NetworkTask.ResultCode errorResultCode) =>
            {
            }, (int errorResultCode) =>
            {
            }, true, false, false, true));
        }
    }

    public System.Collections.IEnumerator initOcNetWork()
    {
        showingDailog = false;
        isBattleLoadReady = false;
        isOver = false;
        isDisConnect = false;
        // Any existing agent of this socket type is destroyed first, so a second join replaces the
        // connection rather than adding one.
        Wizard.ToolboxGame.DestroyZenvalorNetworkAgent(ZenvalorNetworkAgent.ZenvalorSocketType.OC_BATTLE_DANMAKU);
        this.NetworkAgent = null;
        bool isConnectFail = false;
        yield return Wizard.ToolboxGame.CreateZenvalorRealTimeNetworkAgent(ZenvalorNetworkAgent.ZenvalorSocketType.OC_BATTLE_DANMAKU);
        this.NetworkAgent = Wizard.ToolboxGame.GetNetworkAgent<OCBattleDanmakuNetworkAgent>(ZenvalorNetworkAgent.ZenvalorSocketType.OC_BATTLE_DANMAKU);
        this.NetworkAgent.OnAck = this.OnTestAck;
        // The failure callback only raises a local flag, which the loop below checks each frame.
        this.NetworkAgent.ConnectDanmakuServer(Wizard.PlayerStaticData.UserViewerID, danmakuRoomID, danmakuUrl, () =>
        {
            isConnectFail = true;
        });
        // Waits one frame per pass until the socket opens or the failure flag is seen. If neither
        // happens, the loop keeps waiting.
        while (true)
        {
            if (this.NetworkAgent.isOpen())
            {
                break;
            }
            if (isConnectFail)
            {
                isDisConnect = true;
                OnReturnHallEvent();
                break;
            }
            yield return null;
        }
        // When the failure path reached ClearData, the agent is null and no handlers are attached.
        // Otherwise the handlers are attached even after a failure.
        if (this.NetworkAgent == null)
        {
            yield break;
        }
        this.NetworkAgent.OnReceivedEvent = this.OnReceivedEvent;
        this.NetworkAgent.OnReconnectedEvent = this.OnReconnectedEvent;
        this.NetworkAgent.OnConnectTimeoutEvent = this.OnConnectTimeoutEvent;
        yield break;
    }

    public void OnTestAck(Dictionary<string, object> inObject)
    {
        // A message without "uri" throws KeyNotFoundException from the dictionary indexer.
        string action = inObject["uri"].ToString();
        if (action == "InitRoom")
        {
        }
    }

    void OnReceivedEvent(Dictionary<string, object> received)
    {
        // The dictionary is serialised and parsed back so its nested values can be read as LitJson
        // JsonData.
        LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject(LitJson.JsonMapper.ToJson(received));
        string uri = received["uri"].ToString();
        // Unlisted uri values are ignored.
        switch (uri)
        {
            case "comment":
                if (jsonData.Keys.Contains("commentList"))
                {
                    Wizard.ToolboxGame.UIManager.StartCoroutine(OCFastCompetitionManager.GetInstance().AddDanmakuFromJson(jsonData["commentList"], false));
                }
                break;
            case "replace":
                OnReplaceEvent();
                break;
            case "finish":
                isOver = true;
                OnReturnHallEvent();
                break;
            case "close":
                string reason;
                if (jsonData.Keys.Contains("reason")) reason = jsonData["reason"].ToString();
                break;
        }
    }

    void OnReconnectedEvent(Dictionary<string, object> reconnectData)
    {
        // Each reconnect sends enterRoom again, as JoinRoom does after the first connection.
        EmitEnterRoomMsg();
    }

    void OnConnectTimeoutEvent(Dictionary<string, object> reconnectData)
    {
        isDisConnect = true;
        OnReturnHallEvent();
    }

    public void EmitCommentMsg(string msg, int colorIndex)
    {
        Dictionary<string, object> sendData = new Dictionary<string, object>();
        sendData.Add("msg", msg);
        sendData.Add("color", colorIndex);
        this.EmitMsg(OCFAST_NOTIFY.COMMENT, sendData);
    }


    private void EmitEnterRoomMsg()
    {
        this.EmitMsg(OCFAST_NOTIFY.ENTERROOM);
    }

    void EmitMsg(OCFAST_NOTIFY notify, Dictionary<string, object> sendData = null)
    {
        // The enum value picks the uri: ENTERROOM, value 1, sends "enterRoom". NetworkAgent must
        // be set for the call below.
        string uri = NOTIFY_TO_URI[(int)notify];

        this.NetworkAgent.EmitMsgPack(uri, RealTimeNetworkAgent.EmitCategory.room, sendData, null, false, true, -1);
    }

    void OnReturnHallEvent()
    {
        // Returns early while showingDailog is set.
        if (showingDailog)
        {
            return;
        }
        // Nothing happens unless the shared real-time agent is in the Room matching status or the
        // battle has finished loading. OnBattleLoadReady repeats this check later.
        if ((Wizard.ToolboxGame.RealTimeNetworkAgent != null && Wizard.ToolboxGame.RealTimeNetworkAgent.CurrentMatchingStatus == RealTimeNetworkAgent.MatchingStatus.Room) || isBattleLoadReady)
        {
            // A dialog appears only for a finish while IsWatchRecovery is true, or for any failed
            // connection or timeout.
            if ((isOver && OCFastCompetitionManager.GetInstance().IsWatchRecovery) || isDisConnect)
            {
                showingDailog = true;
                // isOver is captured first because ClearData resets it to false, which would
                // otherwise always select the disconnect text.
                bool wasOver = isOver;
                ClearData();
                DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
                dialog.SetSize(DialogBase.Size.S);
                if (wasOver)
                {
                    dialog.SetText(Wizard.Data.SystemText.Get("Nt_Offline_151"), false);
                }
                else
                {
                    dialog.SetText(Wizard.Data.SystemText.Get("Nt_Offline_150"), false);
                }
                dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                dialog.OnClose = () =>
                {
                    showingDailog = false;
                    Wizard.ToolboxGame.UIManager.CloseOCLoadingBattle();
                    // Inside a battle, the scene change waits for BattleEndCoroutin to finish;
                    // elsewhere it happens at once.
                    if (UIManager.GetInstance().IsCurrentScene(UIManager.ViewScene.Battle))
                    {
                        UIManager.GetInstance().StartCoroutine(OCFastCompetitionManager.GetInstance().BattleEndCoroutin(() =>
                        {
                            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus, null, null);
                        }));
                    }
                    else
                    {
                        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.OCFastCompetitionMatchDraw16Plus, null, null);
                    }
                };
            }
        }
    }

    /// <summary>
    /// Shown for a "replace" event. Closing the dialog clears the stored UID, sets the game status
    /// back to INIT and runs a software reset.
    /// </summary>
    void OnReplaceEvent()
    {
        DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
        dialog.SetSize(DialogBase.Size.S);
        dialog.SetText(Wizard.Data.SystemText.Get("Nt_Offline_149"), false);
        dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
        dialog.OnClose = () =>
        {
            UnisdkMgr.GetInstance().UID = string.Empty;
            UnisdkMgr.GetInstance().gameStatus = UnisdkMgr.GameStatus.INIT;
            Wizard.SoftwareReset.exec(null);
        };
    }

    /// <summary>
    /// A finish or disconnect that was held back by the Room-status check gets its dialog here once
    /// the flag is set.
    /// </summary>
    public void OnBattleLoadReady()
    {
        isBattleLoadReady = true;
        OnReturnHallEvent();
    }

    /// <summary>
    /// Leaves isBattleLoadReady as it is; initOcNetWork resets it on the next connection.
    /// </summary>
    public void ClearData()
    {
        Wizard.ToolboxGame.UIManager.CloseOCLoadingBattle();
        Wizard.ToolboxGame.DestroyZenvalorNetworkAgent(ZenvalorNetworkAgent.ZenvalorSocketType.OC_BATTLE_DANMAKU);
        NetworkAgent = null;
        danmakuRoomID = 0;
        danmakuUrl = "";
        isOver = false;
        isDisConnect = false;
        showingDailog = false;
        if (updateWatchCor != null)
        {
            UIManager.GetInstance().StopCoroutine(updateWatchCor);
            updateWatchCor = null;
        }
    }
}
