/*
 * Holds the gathering-specific configuration used by the shared chat UI. That covers the API
 * routes, the PlayerPrefs entry for the last read message, the prefabs, the replay return scene,
 * and callbacks for the join and watch buttons on room entries in the chat log. SetGatheringInfo
 * stores the current gathering and entry setting. The callbacks read that info when they run, so
 * it must be set before any room entry is built or clicked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Wizard.RoomMatch;

namespace Wizard
{
/// <summary>
/// ギャザリングのチャット専用の設定.
/// </summary>
public class GatheringChatSettings : UnityEngine.MonoBehaviour, IChatSettings
{
    /// <summary>
    /// The API settings object is created once for each instance and then reused for every access.
    /// </summary>
    public IChatApiSettings ApiSettings { get; } = new GatheringChatApiSettings();

    [SerializeField]
    private ChatLogPlate _prefabChatLogPlate = null;
    [SerializeField]
    private GatheringChatSendRoomMatchUI _sendRoomMatchUI = null;
    [SerializeField]
    private GatheringChatAutoJoinRoomMatch _autoJoinRoomMatchUI = null;

    public GatheringChatSendRoomMatchUI SendRoomMatchUI { get { return _sendRoomMatchUI; } }
    public GatheringChatAutoJoinRoomMatch AutoJoinRoomMatchUI { get { return _autoJoinRoomMatchUI; } }

    public KeyValuePair<string, int> PlayerPrefsKeyLatestReadChatMessageId
    {
        get
        {
            // The chat code reads and stores the last read gathering message id through this
            // PlayerPrefs entry.
            return PlayerPrefsWrapper.READ_LATEST_GATHERING_CHAT_MESSAGE_ID;
        }
    }

    public ChatLogPlate PrefabChatLogPlate { get { return _prefabChatLogPlate; } }

    public UIManager.ViewScene ReplayBackScene { get { return UIManager.ViewScene.Gathering; } }
    public UIManager.ChangeViewSceneParam ReplayBackSceneParam
    {
        get
        {
            // Each get builds a new parameter object, so changes a caller makes do not carry over
            // to the next replay return.
            return new UIManager.ChangeViewSceneParam()
            {
                IsUpdateFooterMenuTexture = true
            };
        }
    }

    public GatheringInfo GatheringInfo { get; private set; }
    public GatheringEntrySetting EntrySetting { get; private set; }

    /// <summary>
    /// Both the chat send UI and the callbacks below read these values, so this call must come
    /// before the chat is used.
    /// </summary>
    public void SetGatheringInfo(GatheringInfo info, GatheringEntrySetting entrySetting)
    {
        GatheringInfo = info;
        EntrySetting = entrySetting;
    }

    /// <summary>
    /// チャットログのRoomInfoView生成時に毎回呼び出される.
    /// </summary>
    public Action<GameObject> OnSetChatLogRoomInfoViewJoinButton
    {
        get
        {
            // The join button is hidden only when the player is the owner and the rule does not
            // let the owner enter battles. For example, an owner with IsOwnerEntryBattle false
            // gets no button, while a member always gets one.
            return joinVisitorBtn2 =>
            {
                // 自分がオーナーでオーナー先攻が有りかどうか
                bool visible = true;
                if (GatheringInfo.Role == GatheringRule.eRole.OWNER && !
                    GatheringInfo.Rule.IsOwnerEntryBattle)
                {
                    visible = false;
                }
                joinVisitorBtn2.gameObject.SetActive(visible);
            };
        }
    }

    public Action<string> OnClickBtnJoinRoomVisitor
    {
        get
        {
            // Joins as a visitor with the gathering's battle parameters. The flag marks the
            // connection as a gathering room.
            return roomId =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                RoomConnectController.InitializeParameter parameter = new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.VISITOR,
                    GatheringInfo.Rule.BattleParameterInstance, roomId);
                parameter.IsGathering = true;
                UIManager.GetInstance().StartCoroutine(GatheringUtility.JoinRoom(parameter, ""));
            };
        }
    }

    public Action<string> OnClickBtnJoinRoomWatcher
    {
        get
        {
            // Same as the visitor join but in watcher position, so the player joins the room as a
            // spectator.
            return roomId =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                RoomConnectController.InitializeParameter parameter = new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.WATCHER,
                    GatheringInfo.Rule.BattleParameterInstance, roomId);
                parameter.IsGathering = true;
                UIManager.GetInstance().StartCoroutine(GatheringUtility.JoinRoom(parameter, ""));
            };
        }
    }
}
}
