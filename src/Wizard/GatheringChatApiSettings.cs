/*
 * Routes the shared chat code to the gathering-specific server APIs: each chat operation property
 * returns the gathering variant of that API type.
 */
using System;
using UnityEngine;

namespace Wizard
{
/// <summary>
/// ギャザリングチャット用のAPI設定.
/// </summary>
public class GatheringChatApiSettings : IChatApiSettings
{
    /// <summary>
    /// Chat code that uses these settings calls these API types in place of its default endpoints.
    /// </summary>
    public ApiType.Type ApiChatMessages { get { return ApiType.Type.GatheringChatMessages; } }
    public ApiType.Type ApiChatPost { get { return ApiType.Type.GatheringChatPost; } }
    public ApiType.Type ApiChatAddReplay { get { return ApiType.Type.GatheringChatAddReplay; } }
    public ApiType.Type ApiChatReplayDetail { get { return ApiType.Type.GatheringChatReplayDetail; } }
    public ApiType.Type ApiChatAddDeck { get { return ApiType.Type.GatheringChatAddDeck; } }
    public ApiType.Type ApiChatDeleteDeck { get { return ApiType.Type.GatheringChatDeleteDeck; } }
    public ApiType.Type ApiChatDeckLog { get { return ApiType.Type.GatheringChatDeckLog; } }
}
}
