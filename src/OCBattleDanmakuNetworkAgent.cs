/*
 * Socket.IO agent for the danmaku connection, built on ZenvalorNetworkAgent. Each incoming "msg"
 * packet is unpacked from MessagePack, decrypted and parsed as JSON, and a few control uris are
 * handled before the data reaches the base sequencing logic. Outgoing data is packed the same way
 * as in the base class.
 */
using BestHTTP.SocketIO;
using Cute;
using LitJson;
using MessagePack;
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Debug = UnityEngine.Debug;

/// <summary>
/// Class for Socket.IO that performs network processing
/// ネットワーク処理を行うSocket.IO用のクラス
/// </summary>
public class OCBattleDanmakuNetworkAgent : ZenvalorNetworkAgent
{
    #region public

    /// <summary>
    /// Reports the OC_BATTLE_DANMAKU type instead of basic.
    /// </summary>
    public override ZenvalorSocketType socketType { get { return ZenvalorSocketType.OC_BATTLE_DANMAKU; } }
    #endregion

    #region Unity Lifecycle
    protected override void Awake()
    {
        base.Awake();
    }
    #endregion

    #region Event Listener
    protected override void OnReceived(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        // Once _notEmit is set, incoming packets are dropped entirely.
        if (this._notEmit)
        {
            return;
        }
        // The payload is read from the first binary attachment, not from args.
        var attackData = packet.Attachments[0];
        Dictionary<string, object> receiveData = null;
        string UnpackReceiveData = "";
        try
        {
            // If MessagePack decoding fails, the packet is logged and dropped.
            UnpackReceiveData = MessagePackSerializer.Deserialize<string>(attackData);
        }
        catch
        {
            LocalLog.AccumulateTraceLog("Unpack Error");
            Debug.LogError("Unpack Error");
            return;
        }

        receiveData = Json.Deserialize(CryptAES.decryptForNode(UnpackReceiveData)) as Dictionary<string, object>;

        string uri = "";
        // Unlike the base class, a missing "uri" falls back to "" and the message goes on to
        // ProcessingReceivedData.
        if (receiveData.ContainsKey("uri")) { uri = receiveData["uri"].ToString(); }

        // Resume batches are stocked by sequence number, not played directly.
        if (uri == "Resume")
        {
            // Reconnectで受信
            this.StockReceive(receiveData);
            return;
        }
        else if (uri == "Maintenance")
        {
            this.ShowMaintenanceError();
            this.DestroyObj();
            return;
        }
        else if (uri == "NodeError")
        {
            // Maintenance and NodeError tear the agent down with DestroyObj after notifying the
            // user.
            Wizard.ErrorDialog.Dialog.Create(Convert.ToInt32(receiveData["errorType"]));
            this.DestroyObj();
            return;
        }

        // This path has no Watch or create_room branch, so every other uri goes to base
        // sequencing.
        this.ProcessingReceivedData(receiveData);
    }
    #endregion

    protected override byte[] CreatePackEmitData(Dictionary<string, object> info)
    {
        // Same pipeline as the base implementation: JSON, then encryptForNode, then MessagePack.
        return MessagePackSerializer.Serialize(CryptAES.encryptForNode(JsonMapper.ToJson(info)));
    }
}
