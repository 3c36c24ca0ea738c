/*
 * Socket.IO agent of type OC_SERVER, built on ZenvalorNetworkAgent. It decodes each "msg" packet
 * with MessagePack, decrypts and parses it, and dispatches on its "uri". Resume, Maintenance,
 * NodeError and Watch/ReqWatch are handled as in the base class, while room events (create_room,
 * leave_room, receive_invite) return early. Only the remaining uris reach ProcessingReceivedData.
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
public class OCServerZenvalorNetworkAgent : ZenvalorNetworkAgent
{
    #region public

    public override ZenvalorSocketType socketType { get { return ZenvalorSocketType.OC_SERVER; } }

    /// <summary>
    /// Overrides the base url property with a socket.io endpoint path.
    /// </summary>
    public override string url { get { return "http://203.0.113.10:23562/socket.io/"; } }
    #endregion

    #region Unity Lifecycle
    protected override void Awake()
    {
        base.Awake();
    }
    #endregion

    #region Event Listener
    /// <summary>
    /// Mirrors the base OnReceived but adds leave_room and receive_invite handling. It also
    /// tolerates a missing "uri" key.
    /// </summary>
    protected override void OnReceived(BestHTTP.SocketIO.Socket socket, BestHTTP.SocketIO.Packet packet, params object[] args)
    {
        if (this._notEmit)
        {
            return;
        }
        var attackData = packet.Attachments[0];
        Dictionary<string, object> receiveData = null;
        string UnpackReceiveData = "";
        try
        {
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
        // A missing "uri" key leaves uri as "", which skips every branch below and falls through
        // to sequencing.
        if (receiveData.ContainsKey("uri")) { uri = receiveData["uri"].ToString(); }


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
            Wizard.ErrorDialog.Dialog.Create(Convert.ToInt32(receiveData["errorType"]));
            this.DestroyObj();
            return;
        }
        else if (uri == "Watch" || uri == "ReqWatch")
        {
            // Watch data is played at once, with no sequence ordering or stocking.
            this.PlayReceiveData(receiveData);
            return;
        }

        // Each room event reads "operator", "room_id" and, where present, "members_info" by
        // indexer, so a missing key throws KeyNotFoundException. All three return before
        // ProcessingReceivedData.
        if (uri == "create_room")
        {
            var operate = receiveData["operator"].ToString();
            var childRoomID = receiveData["room_id"].ToString();
            return;
        }
        else if (uri == "leave_room")
        {
            var operate = receiveData["operator"].ToString();
            var childRoomID = receiveData["room_id"].ToString();
            var members = receiveData["members_info"];
            return;
        }
        else if (uri == "receive_invite")
        {
            var operate = receiveData["operator"].ToString();
            var childRoomID = receiveData["room_id"].ToString();
            var members = receiveData["members_info"];
            return;
        }
        // ここまで上は通常処理

        this.ProcessingReceivedData(receiveData);
    }
    #endregion
    /// <summary>
    /// The names match the uri strings handled in OnReceived, but OnReceived compares against
    /// string literals, not these values.
    /// </summary>
    public enum NetworkDataURI
    {
        create_room,
        leave_room,
        receive_invite
    }
}
