using System;
using System.Collections.Generic;
using System.Linq;
using Wizard;

/// <summary>
/// Sends this side's battle operations to the realtime server through the agent: the opening
/// (Loaded, Deal, Swap), each turn (TurnStart, PlayActions, TurnEndActions, TurnEnd), the
/// judgement of a finished battle and the hand data (touches, selections, slides).
/// </summary>
public class NetworkBattleSender
{
    /// <summary>The number a hand message starts with; the server passes it on as it is.</summary>
    public enum HAND_URI_TYPE
    {
        SELECT_OBJECT_URI = 1,
        SELECT_SKILL_URI = 2,
        TOUCH_URI = 3,
        CHAT_STAMP_URI = 4,
        SLIDE_OBJECT_URI = 5,
    }

    /// <summary>A step of a skill's target selection, as the opponent's screen replays it.</summary>
    public enum SELECT_SKILL_OPERATION
    {
        StartSelect,
        SelectCard,
        CancelSelect,
        CompleteSelect,
        StartChoiceSelect,
        SelectChoiceCard,
        CancelChoiceSelect,
        CompleteChoiceSelect,
        StartFusionSelect,
        SelectFusionIngredient,
        CompleteFusionSelect,
    }

    /// <summary>What a card being dragged on the field is doing.</summary>
    public enum SLIDE_OBJECT_TYPE
    {
        Attack,
        Evolution,
        Cancel,
    }

    /// <summary>Why this side judged the battle over, sent with JudgeResult.</summary>
    public enum JUDGE_RESULT_STATUS
    {
        Normal = 0,
        Win = 1,
        Lose = 2,
        Retire = 3,
        SpecialWin = 4,
        Disconnect = 5,
        SwapTimeoutError = 10,
        RecoveryError = 11,
        ReplayRetireDiff = 12,
        NodeError = 13,
        RecoveryBattleFinishToJudge = 14,
    }

    /// <summary>A message as it was sent, kept so that it can be sent again.</summary>
    public class EmitData
    {
        public string Uri { get; private set; }
        public Dictionary<string, object> Data { get; private set; }
        public int SeqNumber { get; private set; }

        public EmitData(string uri, Dictionary<string, object> data, int seqNumber)
        {
            Uri = uri;
            Data = data;
            SeqNumber = seqNumber;
        }
    }

    /// <summary>A trace of the last play actions, written to the battle log on a mismatch.</summary>
    public static string PlayActionLogMsg = "";

    private readonly NetworkBattleManagerBase _battleMgr;
    private readonly RegisterActionManager _registerActionManager;
    private readonly List<RegisterUnapproved> _registerUnapprovedList;
    private readonly NetworkConsistency _networkConsistency;

    public NetworkBattleSender(NetworkBattleManagerBase battleMgr, RegisterActionManager registerActionManager, List<RegisterUnapproved> registerUnapprovedList, NetworkConsistency networkConsistency)
    {
        _battleMgr = battleMgr;
        _registerActionManager = registerActionManager;
        _registerUnapprovedList = registerUnapprovedList;
        _networkConsistency = networkConsistency;
    }

    private static RealTimeNetworkAgent Agent
    {
        get { return ToolboxGame.RealTimeNetworkAgent; }
    }

    private static string Key(NetworkBattleDefine.NetworkParameter parameter)
    {
        return NetworkBattleDefine.NetworkParameterNames[parameter];
    }

    private void Emit(NetworkBattleDefine.NetworkBattleURI uri, Dictionary<string, object> info = null, Action onFinished = null, bool isNotActionSeq = false)
    {
        if (Agent == null || GameMgr.GetIns().IsWatchBattle)
        {
            return;
        }
        Agent.EmitMsgPack(uri, info, onFinished, true, -1, true, isNotActionSeq);
    }

    /// <summary>This side has loaded the battle scene; the server starts the battle once both have.</summary>
    public void SendLoaded()
    {
        Emit(NetworkBattleDefine.NetworkBattleURI.Loaded);
    }

    /// <summary>This side's opening hand is drawn.</summary>
    public void SendDeal()
    {
        Emit(NetworkBattleDefine.NetworkBattleURI.Deal, new Dictionary<string, object>
        {
            { Key(NetworkBattleDefine.NetworkParameter.cards), HandIndexes(_battleMgr.BattlePlayer) },
        });
    }

    /// <summary>The cards this side gives back in the mulligan, by index.</summary>
    public void SendSwap(IEnumerable<int> swapIndexes)
    {
        Emit(NetworkBattleDefine.NetworkBattleURI.Swap, new Dictionary<string, object>
        {
            { Key(NetworkBattleDefine.NetworkParameter.swap), swapIndexes.Cast<object>().ToList() },
        });
    }

    public void SendTurnStart()
    {
        Emit(NetworkBattleDefine.NetworkBattleURI.TurnStart, new Dictionary<string, object>
        {
            { Key(NetworkBattleDefine.NetworkParameter.turn), _battleMgr.BattlePlayer.Turn },
        });
    }

    /// <summary>
    /// Sends what this side did since the last send (the registered actions) as one message; the
    /// opponent replays it. Nothing is sent while nothing was registered.
    /// </summary>
    public void SendPlayActions(bool isTurnEnd = false)
    {
        List<object> actions = _registerActionManager.MakeSendDataList();
        _registerActionManager.Clear();
        if (actions.Count == 0 && !isTurnEnd)
        {
            return;
        }
        PlayActionLogMsg = "";
        Emit(isTurnEnd ? NetworkBattleDefine.NetworkBattleURI.TurnEndActions : NetworkBattleDefine.NetworkBattleURI.PlayActions, new Dictionary<string, object>
        {
            { Key(NetworkBattleDefine.NetworkParameter.actions), actions },
        });
    }

    /// <summary>
    /// Ends this side's turn: the actions still registered go first (TurnEndActions), then TurnEnd,
    /// or TurnEndFinal when the battle ends with it.
    /// </summary>
    public void SendTurnEnd(bool isFinal, bool isNotSendActions, bool isRecovery = false)
    {
        if (!isNotSendActions)
        {
            SendPlayActions(true);
        }
        Dictionary<string, object> info = new Dictionary<string, object>
        {
            { Key(NetworkBattleDefine.NetworkParameter.turn), _battleMgr.BattlePlayer.Turn },
        };
        Emit(isFinal ? NetworkBattleDefine.NetworkBattleURI.TurnEndFinal : NetworkBattleDefine.NetworkBattleURI.TurnEnd, info, null, isRecovery);
    }

    public void SendTurnEndReady()
    {
        Emit(NetworkBattleDefine.NetworkBattleURI.TurnEndReady);
    }

    /// <summary>Answers a received operation once it has been replayed here.</summary>
    public void SendEcho(int playCardIndex, NetworkBattleDefine.PlayActionType actionType, bool isTurnEnd, bool isRecovery)
    {
        Emit(NetworkBattleDefine.NetworkBattleURI.Echo, new Dictionary<string, object>
        {
            { Key(NetworkBattleDefine.NetworkParameter.idx), playCardIndex },
            { Key(NetworkBattleDefine.NetworkParameter.status), (int)actionType },
            { Key(NetworkBattleDefine.NetworkParameter.turn), isTurnEnd ? 1 : 0 },
        }, null, isRecovery);
    }

    /// <summary>Asks the server to judge the battle (after a turn end that may have decided it).</summary>
    public void SendJudge()
    {
        Emit(NetworkBattleDefine.NetworkBattleURI.Judge, new Dictionary<string, object>
        {
            { Key(NetworkBattleDefine.NetworkParameter.result), (int)_battleMgr.JudgeCurrentFinishStatus() },
        });
    }

    public void SendJudgeResult(JUDGE_RESULT_STATUS status)
    {
        Emit(NetworkBattleDefine.NetworkBattleURI.JudgeResult, new Dictionary<string, object>
        {
            { Key(NetworkBattleDefine.NetworkParameter.result), (int)_battleMgr.JudgeCurrentFinishStatus() },
            { Key(NetworkBattleDefine.NetworkParameter.status), (int)status },
        });
    }

    public void SendRetire()
    {
        Emit(NetworkBattleDefine.NetworkBattleURI.Retire);
    }

    public void SendSpecialWin(bool isWin)
    {
        Emit(NetworkBattleDefine.NetworkBattleURI.SpecialWin, new Dictionary<string, object>
        {
            { Key(NetworkBattleDefine.NetworkParameter.isWin), isWin ? 1 : 0 },
        });
    }

    public void SendBattleFinish(bool isWin, Action onFinished = null)
    {
        Emit(NetworkBattleDefine.NetworkBattleURI.BattleFinish, new Dictionary<string, object>
        {
            { Key(NetworkBattleDefine.NetworkParameter.isWin), isWin ? 1 : 0 },
        }, onFinished);
    }

    public void SendRecoveryStart()
    {
        Emit(NetworkBattleDefine.NetworkBattleURI.RecoveryStart, null, null, true);
    }

    public void SendRecoveryEnd()
    {
        Emit(NetworkBattleDefine.NetworkBattleURI.RecoveryEnd, null, null, true);
    }

    public void SendChatStamp(int stampId)
    {
        Emit(NetworkBattleDefine.NetworkBattleURI.ChatStamp, new Dictionary<string, object>
        {
            { Key(NetworkBattleDefine.NetworkParameter.stampId), stampId },
        });
    }

    /// <summary>Hand data: which card this side is touching, for the opponent's screen.</summary>
    public void SendSelectObject(int cardIndex, bool isPlayerCard)
    {
        EmitHand(HAND_URI_TYPE.SELECT_OBJECT_URI, new List<object> { cardIndex, isPlayerCard ? 1 : 0 });
    }

    public void SendSelectSkill(SELECT_SKILL_OPERATION operation, int instanceType, int cardId, List<object> selected, bool isSkipDuplicateCheck = false)
    {
        List<object> parameters = new List<object> { operation.ToString(), instanceType, cardId };
        if (selected != null)
        {
            parameters.Add(selected);
        }
        EmitHand(HAND_URI_TYPE.SELECT_SKILL_URI, parameters, isSkipDuplicateCheck);
    }

    public void SendSlideObject(SLIDE_OBJECT_TYPE type, int cardIndex, int targetIndex)
    {
        EmitHand(HAND_URI_TYPE.SLIDE_OBJECT_URI, new List<object> { type.ToString(), cardIndex, targetIndex });
    }

    private static void EmitHand(HAND_URI_TYPE uri, List<object> parameters, bool isSkipDuplicateCheck = false)
    {
        if (Agent == null)
        {
            return;
        }
        Agent.EmitHandData(parameters, uri, isSkipDuplicateCheck);
    }

    private static List<object> HandIndexes(BattlePlayerBase player)
    {
        return player.HandCardList.Select(c => (object)new Dictionary<string, object>
        {
            { "idx", c.Index },
            { "cardId", c.CardId },
        }).ToList();
    }
}
