/*
 * Base for one kind of chat log content. Init stores the shared chat settings, the connection
 * controller and the plate parts, then calls OnInit. Subclasses list the message types they
 * display and provide data setting and size calculation for a message.
 */
using System.Collections.Generic;
using NetworkHandler.Chat;
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// チャットログが保有する表示の基盤となるクラス
    /// </summary>
    public abstract class ChatLogContentBase : MonoBehaviour
    {
	    protected IChatSettings _chatSettings;
	    protected ChatConnectController _chatConnectCtr;

        protected ChatLogUI.PartsForPlate _partsForPlate;

        /// <summary> チャットメッセージの各種ログ向けの表示物を作成する </summary>
        public void Init(
                        IChatSettings chatSettings,
                        ChatConnectController chatConnectCtr,
                        ChatLogUI.PartsForPlate partsForPlate
                        )
        {
            _chatSettings = chatSettings;
            _chatConnectCtr = chatConnectCtr;

            _partsForPlate = partsForPlate;

            // OnInit runs last, so overrides can already use every stored reference.
            OnInit();
        }

		protected virtual void OnInit()
		{

		}

        /// <summary> このコンテンツの表示メッセージ種類 </summary>
        abstract public List<ChatMessageInfo.eMessageType> ListMessagetType { get; }

        /// <summary> チャットメッセージの各種ログ向けのデータセット </summary>
        abstract public void SetData(ChatMessageInfo messageInfo);

        /// <summary> 表示する物の大きさを求める </summary>
        abstract public Vector2 GetSize(ChatMessageInfo messageInfo);
    }
}
