/*
 * Puts a create-room button in the gathering chat. A tap first checks that the gathering's rule is
 * not under maintenance. It then connects as room owner using the gathering's battle parameters
 * and, on success, stops chat polling and moves to the room scene. StartCreateRoom runs the same
 * handler from code.
 */
using Cute;
using System;
using System.Collections;
using Wizard;
using Wizard.RoomMatch;

namespace Wizard
{
/// <summary>
/// ギャザリングのチャット用[部屋を作る]UI.
/// </summary>
public class GatheringChatSendRoomMatchUI : UnityEngine.MonoBehaviour, IChatActionUI
{
    [UnityEngine.SerializeField]
    private UIButton _buttonRoomMatch = null;

    private ChatConnectController _chatConnectCtr;

    public void Init(
        IChatSettings chatSettings,
        ChatConnectController chatConnectCtr,
        ChatLogUI chatLogUI,
        Action actionAddNewChatLogAfterSendChat)
    {
        _chatConnectCtr = chatConnectCtr;

        // Clearing first means that calling Init more than once leaves a single click handler, not
        // several.
        _buttonRoomMatch.onClick.Clear();
        _buttonRoomMatch.onClick.Add(new EventDelegate(() => 
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
            // Precondition: chatSettings must be a GatheringChatSettings whose GatheringInfo has
            // been set by the time of the click.
            GatheringInfo info = (chatSettings as GatheringChatSettings).GatheringInfo;
            if (GatheringChat.IsMaintenance(Data.MaintenanceCodeList, info.Rule))
            {
                //メンテナンスが始まってる
                ErrorDialog.Dialog.Create(2030);
                return;
            }
            // The owner creates a new room, so the room id is empty.
            RoomConnectController.InitializeParameter param = new RoomConnectController.InitializeParameter(RoomConnectController.PositionMode.OWNER, info.Rule.BattleParameterInstance, "");
            param.IsGathering = true;
            // The coroutine runs on the UIManager, so it keeps going after a scene change disables
            // or destroys this component.
            UIManager.GetInstance().StartCoroutine(CreateRoom(param));     
        }));
    }

    private IEnumerator CreateRoom(RoomConnectController.InitializeParameter param)
    {
        UIManager.GetInstance().createInSceneCenterLoading(true);

        RoomConnectController room = new RoomConnectController(param);
        yield return UIManager.GetInstance().StartCoroutine(room.StartConnect(""));

        // 処理成功
        if (room.ConnectRoomResultType == RoomConnectController.ConnectRoomResult.SUCCESS)
        {
            // ここでタイマー止めないと別ルームに入れられてしまう
            _chatConnectCtr.StopPolling();

            GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomBattle;
            // 招待を受けた時に変更した UIに、元に戻す。
            UIManager.GetInstance()._Footer.InviteIconDisp(false);
            UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Room, null, null);
        }

        // The loading indicator opened at the start closes whether or not the connection
        // succeeded.
        UIManager.GetInstance().closeInSceneCenterLoading(true, false);
    }

    public void StartCreateRoom()
    {
        // UIButton.current is set for the length of the call so handlers see this button as the
        // one clicked, as they would on a real tap. It is then reset.
        UIButton.current = _buttonRoomMatch;
        EventDelegate.Execute(_buttonRoomMatch.onClick);
        UIButton.current = null;
    }
}
}
