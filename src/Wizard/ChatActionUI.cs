/*
 * Declares the contracts a chat screen depends on. IChatSettings supplies values chosen per
 * display position: API types through IChatApiSettings, the log plate prefab, the scene to return
 * to from a replay, and room-join callbacks. IChatActionUI receives those settings in a single
 * Init call, together with a connection controller, a log UI and a callback.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Wizard
{
    public interface IChatActionUI
    {
        void Init(IChatSettings chatSettings, ChatConnectController chatConnectCtr, ChatLogUI _chatLogUI, Action actionAddNewChatLogAfterSendChat);
    }

    /// <summary>
    /// Each property gives one ApiType.Type for a chat operation, so different display positions
    /// can supply different API types for the same operation.
    /// </summary>
    public interface IChatApiSettings
    {
        ApiType.Type ApiChatMessages { get; }
        ApiType.Type ApiChatPost { get; }
        ApiType.Type ApiChatAddReplay { get; }
        ApiType.Type ApiChatReplayDetail { get; }
        ApiType.Type ApiChatAddDeck { get; }
        ApiType.Type ApiChatDeleteDeck { get; }
        ApiType.Type ApiChatDeckLog { get; }
    }

    public interface IChatSettings
    {
        /// <summary>
        /// Stored as a pair of a PlayerPrefs key string and an int rather than as a bare key.
        /// </summary>
        KeyValuePair<string, int> PlayerPrefsKeyLatestReadChatMessageId { get; }

        /// <summary>
        /// 表示位置に応じてapiを返却
        /// </summary>
        /// <returns></returns>
        IChatApiSettings ApiSettings { get; }

        /// <summary>
        /// 表示位置に応じたプレハブ
        /// </summary>
        ChatLogPlate PrefabChatLogPlate { get; }

        /// <summary>
        /// リプレイ画面に遷移する際の戻り先
        /// </summary>
        UIManager.ViewScene ReplayBackScene { get; }

        /// <summary>
        /// リプレイ画面に遷移する際の戻り先
        /// </summary>
        UIManager.ChangeViewSceneParam ReplayBackSceneParam { get; }

        /// <summary>
        /// 表示位置に応じたぜんたいかいのJoinボタン表示処理
        /// </summary>
        Action<GameObject> OnSetChatLogRoomInfoViewJoinButton { get; }

        /// <summary>
        /// 表示位置に応じた全体会のビジター参加処理
        /// </summary>
        Action<string> OnClickBtnJoinRoomVisitor { get; }

        /// <summary>
        /// 表示位置に応じた全体会へのウォッチャー参加処理
        /// </summary>
        Action<string> OnClickBtnJoinRoomWatcher { get; }
    }
}
