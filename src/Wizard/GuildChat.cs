/*
 * Guild chat page. OpenCategory instantiates the chat prefab under _rootObj and initializes it
 * with the guild chat settings, four chat action panels and the guild's stamp list. Completion is
 * reported when the chat's init callback fires. Both close steps forward to that Chat, so
 * OpenCategory must run first.
 */
using Cute;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
  public class GuildChat : GuildCategoryBase
  {
    [SerializeField]
    private GameObject _rootObj;
    [SerializeField]
    private Chat _chatPrefab;
    private Chat _chat;

    [SerializeField]
    private GuildChatSettings _chatSettings;

    [SerializeField]
    private ChatSendDeckUI _sendDeckUI;
    [SerializeField]
    private ChatSendReplayUI _sendReplayUI;
    [SerializeField]
    private GuildChatSendRoomMatchUI _sendRoomMatchUI;
    [SerializeField]
    private ChatShareDeckUI _shareDeckUI;

    public override void OpenCategory(System.Action onOpenFinCallBack)
    {
      List<IChatActionUI> chatActionUIList = new List<IChatActionUI>()
      {
        _sendDeckUI,
        _sendReplayUI,
        _sendRoomMatchUI,
        _shareDeckUI,
      };

      // A new Chat is created on every OpenCategory and replaces the reference the close steps
      // use.
      _chat = NGUITools.AddChild(_rootObj, _chatPrefab.gameObject).GetComponent<Chat>();
      _chat.Init(_chatSettings, chatActionUIList, _guildManager.GuildInfo.StampList, chatInfo =>
      {
          onOpenFinCallBack.Call();
      });
    }

    public override void ReadyCloseCategory()
    {
      _chat.ReadyClose();
    }

    public override void CloseCategory()
    {
      _chat.ExecuteClose();
    }
  }
}
