/*
 * A debug scroll list of servers from the server list manager; clicking a row makes that server
 * current and reconnects. Start runs the base setup, then InitUI, which sets the title, draws
 * once, requests data and hooks the click callback. After that, OnEnable requests data again each
 * time the view is shown. RequestData either reuses the available current server or fetches the
 * list, and both paths end in RestList. RestList rebuilds the rows and the local snapshot that
 * OnChooseServer indexes with CurIndex.
 */
using Cute;
using System.Collections.Generic;
using UnityEngine;
using Wizard;

/// <summary>
/// 调试面板里的服务器列表控件
/// </summary>
public class DebugServerListView : DebugScrollViewBase {

    private List<ServerListInfo> useFullServerList = new List<ServerListInfo>();
    /// <summary>
    /// On first activation OnEnable runs before Start, so this flag keeps OnEnable from requesting
    /// data before InitUI has set the view up.
    /// </summary>
    private bool inited = false;

    //========================================
    // MonoBehaviour members
    //========================================
    private void Start() {
        base.Start();
        InitUI();
    }

    private void OnEnable() {
        if(inited) {
            RequestData();
        }
    }

    //========================================
    // public members
    //========================================
    /// <summary>
    /// 初始化UI
    /// </summary>
    public void InitUI() {
        titleStr = "服务器列表";
        UpdateUI();
        RequestData();
        OnClickItemCallback = OnChooseServer;
        inited = true;
    }

    /// <summary>
    /// 触发获取数据
    /// </summary>
    public void RequestData() {
        if(Toolbox.ServerListManager == null) {
            // The manager may not exist yet when the debug view opens first, so it is created
            // before any of its members are read.
            ServerListManager.CreateInstance();
        }

        if(Toolbox.ServerListManager.CurServerInfo != null && Toolbox.ServerListManager.ServerInfoAvailable(Toolbox.ServerListManager.CurServerInfo)) {
            // 已有当前服务器，就直接使用，不再重新获取
            RestList();
        }
        else {
            // The failure callback ignores its text, so on failure the rows stay as they were.
            Toolbox.ServerListManager.GetServerList(() => RestList(), (string text) => { });
        }
    }

    /// <summary>
    /// 重置数据
    /// </summary>
    public void RestList() {
        itemList.Clear();
        useFullServerList.Clear();
        // The rows and this snapshot are filled in the same order, so CurIndex from a clicked row
        // picks the matching entry in OnChooseServer even if the manager's list changes later.
        useFullServerList.AddRange(Toolbox.ServerListManager.UseFullServerList);
        for(int i = 0; i < Toolbox.ServerListManager.UseFullServerList.Count; ++i) {
            ServerListInfo info = useFullServerList[i];
            ItemData itemData = new ItemData();
            itemData.titleStr = info.ServerName;
            itemData.subTitleStr = info.URLAddress;
            itemData.otherStr = info.AppVer;
            itemData.desStr = "当前服务器：" + info.ServerName + "|" + info.URLAddress;
            itemList.Add(itemData);

            // This is a reference comparison; if the current server is not in the list, CurIndex
            // and curDesStr keep their previous values.
            if(Toolbox.ServerListManager.CurServerInfo == info) {
                CurIndex = i;
                curDesStr = "当前服务器：" + info.ServerName + "|" + info.URLAddress;
            }
        }

        UpdateUI();
    }

    /// <summary>
    /// 选择服务器
    /// </summary>
    public void OnChooseServer() {
        Toolbox.ServerListManager.SetCurServer(useFullServerList[CurIndex]);

        ChannelFunctionTask task = new ChannelFunctionTask();
        UnisdkMgr gse = UnisdkMgr.GetInstance();
        task.SetParameter(gse.Login_channel, gse.App_channel, gse.Platform);

        StartCoroutine(Toolbox.NetworkManager.Connect(task, null, null, null, true, false, true, true));

        // The stored viewer id is cleared whenever the server is switched, and then the list
        // closes.
        Certification.ViewerId = 0;
        Close(null);
    }
}
