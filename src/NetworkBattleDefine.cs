using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Names shared by the client and the realtime server: the message URIs, the keys of their
/// parameters and the result codes the server answers with.
/// </summary>
public static class NetworkBattleDefine
{
    /// <summary>The "uri" of a realtime message; the name itself goes over the wire.</summary>
    public enum NetworkBattleURI
    {
        None,
        InitNetwork,
        InitBattle,
        InitRoomBattle,
        Matched,
        Loaded,
        Ready,
        BattleStart,
        Deal,
        Swap,
        PlayActions,
        TurnStart,
        TurnEndActions,
        TurnEnd,
        TurnEndReady,
        TurnEndFinal,
        Judge,
        JudgeResult,
        Retire,
        SpecialWin,
        BattleFinish,
        Echo,
        Touch,
        SelectObject,
        SelectSkill,
        SlideObject,
        ChatStamp,
        OppoDisconnect,
        RecoveryStart,
        RecoveryEnd,
        Resume,
        Retry,
        Watch,
        ReplayFinish,
        Kill,
        Maintenance,
        Gungnir,
    }

    /// <summary>The keys of a message's parameters; the name itself goes over the wire.</summary>
    public enum NetworkParameter
    {
        uri,
        viewerId,
        bid,
        seq,
        turnState,
        selfInfo,
        oppoInfo,
        selfDeck,
        battleStartDate,
        idx,
        isSelf,
        result,
        resultCode,
        targetUri,
        cards,
        swap,
        actions,
        turn,
        isWin,
        status,
        stampId,
        time,
    }

    /// <summary>Where a card was when a received operation names it.</summary>
    public enum NetworkCardPlaceState
    {
        None,
        Deck,
        Hand,
        Field,
        Cemetery,
        Banish,
        Chosen,
    }

    /// <summary>What an echoed play action was.</summary>
    public enum PlayActionType
    {
        None,
        PlayCard,
        Evolution,
        Attack,
        Skill,
    }

    /// <summary>Codes the server itself raises (keep-alive answers).</summary>
    public enum NodeResultCode
    {
        SUCCESS = 1,
        OPPONENT_DISCONNECT = 5101,
    }

    /// <summary>The "resultCode" a realtime message may carry.</summary>
    public enum ReceiveNodeResultCode
    {
        None = 0,
        Success = 1,
        MatchingTimeOut = 5001,
        UnmatchedError = 5002,
        SwapTimeoutError = 5003,
        RoomSetupLock = 5004,
        Different_UUID = 5201,
        RedisReplyError = 5202,
        CurrentBattleError = 5203,
        UnexpectedPhaseError = 5204,
        WatchError = 5205,
        FoundRemovedUserErrorSelf = 5304,
        FoundRemovedUserErrorOppo = 5305,
        FoundRemovedUserErrorWatcher = 5306,
        WatcherInRemovedOwnerRoomError = 5307,
        RoomTimeEndError = 5311,
        RoomTornamentOwnTimeEndError = 5312,
        RoomTornamentOppoTimeEndError = 5313,
        BattleFinishTimeEnd = 5314,
    }

    public static readonly Dictionary<NetworkBattleURI, string> NetworkURINames =
        Enum.GetValues(typeof(NetworkBattleURI)).Cast<NetworkBattleURI>().ToDictionary(u => u, u => u.ToString());

    public static readonly Dictionary<NetworkParameter, string> NetworkParameterNames =
        Enum.GetValues(typeof(NetworkParameter)).Cast<NetworkParameter>().ToDictionary(p => p, p => p.ToString());
}
