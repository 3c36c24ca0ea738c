/*
 * Supplies guild-specific values to the shared chat through IChatSettings. These cover the
 * PlayerPrefs key for the last read message, the log plate prefab, the scene to return to after a
 * replay, room join actions and the guild chat API types. Join buttons in chat logs start JoinRoom
 * in visitor or watcher mode, switching to the Room scene when the connection succeeds.
 */
using Cute;
using static Cute.Toolbox;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
  public class GuildChatSettings : MonoBehaviour, IChatSettings
  {
    [SerializeField]
    private ChatLogPlate _prefabChatLogPlate;

    public KeyValuePair<string, int> PlayerPrefsKeyLatestReadChatMessageId
    {
      get
      {
        return PlayerPrefsWrapper.READ_LATEST_GUILD_CHAT_MESSAGE_ID;
      }
    }
    public ChatLogPlate PrefabChatLogPlate
    {
      get
      {
        return _prefabChatLogPlate;
      }
    }
    public UIManager.ViewScene ReplayBackScene
    {
      get
      {
        // After a replay the chat returns to the Guild scene, with no scene parameters.
        return UIManager.ViewScene.Guild;
      }
    }
    public UIManager.ChangeViewSceneParam ReplayBackSceneParam
    {
      get
      {
        return null;
      }
    }
    public System.Action<GameObject> OnSetChatLogRoomInfoViewJoinButton
    {
      get
      {
        // No-op: the join button passed in is left unchanged.
        return joinVisitorBtn =>
        {
        };
      }
    }

    public System.Action<string> OnClickBtnJoinRoomVisitor
    {
      get
      {
        // Every read of the property returns a new delegate. It joins with OpenRoom, Format.Max,
        // no two-pick format and Bo1, and takes the room id from the chat log.
        return new System.Action<string>(roomId =>
        {
          // パラメータ生成
          var param = new RoomMatch.RoomConnectController.InitializeParameter(
              RoomMatch.RoomConnectController.PositionMode.VISITOR,
              new BattleParameter(NetworkDefine.ServerBattleType.OpenRoom, Format.Max, TwoPickFormat.None, RoomMatch.RoomConnectController.BattleRule.Bo1, false),
              roomId);

          UIManager.GetInstance().StartCoroutine(JoinRoom(param));
        });
      }
    }

    public System.Action<string> OnClickBtnJoinRoomWatcher
    {
      get
      {
        // Same as the visitor join, but in WATCHER mode.
        return new System.Action<string>(roomId =>
        {
          // パラメータ生成
          var param = new RoomMatch.RoomConnectController.InitializeParameter(
              RoomMatch.RoomConnectController.PositionMode.WATCHER,
              new BattleParameter(NetworkDefine.ServerBattleType.OpenRoom, Format.Max, TwoPickFormat.None, RoomMatch.RoomConnectController.BattleRule.Bo1, false),
              roomId);

          UIManager.GetInstance().StartCoroutine(JoinRoom(param));
        });
      }
    }

    private System.Collections.IEnumerator JoinRoom(Wizard.RoomMatch.RoomConnectController.InitializeParameter param)
    {
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
      UIManager.GetInstance().createInSceneCenterLoading(true, false, true, null);

      // Set before connecting, so the battle type stays RoomBattle even when the connection fails.
      GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.RoomBattle;

      // ルームコネクト生成
      var room = new Wizard.RoomMatch.RoomConnectController(param);

      // ルーム接続
      yield return UIManager.GetInstance().StartCoroutine(room.StartConnect(""));

      // 成功かどうか
      if (room.ConnectRoomResultType == Wizard.RoomMatch.RoomConnectController.ConnectRoomResult.SUCCESS)
      {
        //招待フラグの解除
        UIManager.GetInstance()._Footer.InviteIconDisp(false);
        // ロビーからオープン対戦に切り替わる
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Room, null);
      }

      // The loading indicator is closed in both outcomes.
      UIManager.GetInstance().closeInSceneCenterLoading(true, false);
    }

    /// <summary>
    /// One instance per settings component, returned by ApiSettings on every read.
    /// </summary>
    IChatApiSettings _guildChatApiSettings = new GuildChatApiSettings();

    public IChatApiSettings ApiSettings
    {
      get
      {
        return _guildChatApiSettings;
      }
    }
  }

  public class GuildChatApiSettings : IChatApiSettings
  {
    /// <summary>
    /// Each property names the guild chat variant of one chat API type.
    /// </summary>
    public ApiType.Type ApiChatMessages
    {
      get
      {
        return ApiType.Type.GuildChatMessages;
      }
    }

    public ApiType.Type ApiChatPost
    {
      get
      {
        return ApiType.Type.GuildChatPost;
      }
    }

    public ApiType.Type ApiChatAddReplay
    {
      get
      {
        return ApiType.Type.GuildChatAddReplay;
      }
    }

    public ApiType.Type ApiChatReplayDetail
    {
      get
      {
        return ApiType.Type.GuildChatReplayDetail;
      }
    }

    public ApiType.Type ApiChatAddDeck
    {
      get
      {
        return ApiType.Type.GuildChatAddDeck;
      }
    }

    public ApiType.Type ApiChatDeleteDeck
    {
      get
      {
        return ApiType.Type.GuildChatDeleteDeck;
      }
    }

    public ApiType.Type ApiChatDeckLog
    {
        get
        {
            return ApiType.Type.GuildChatDeckLog;
        }
    }

	};
}
