using System;
using System.Collections.Generic;
using System.Linq;
using Wizard;
using Wizard.RoomMatch;

/// <summary>
/// Takes the realtime messages of a battle, in the order the agent plays them, and hands each to
/// the battle manager: the opponent's opening, turns and operations, the judgement and the end.
/// </summary>
public class NetworkBattleReceiver
{
    /// <summary>How a battle ended, as the server's JudgeResult or this side's judgement says.</summary>
    public enum RESULT_CODE
    {
        NotFinish = 0,
        LifeWin = 1,
        LifeLose = 2,
        DeckoutWin = 3,
        DeckoutLose = 4,
        RetireWin = 5,
        RetireLose = 6,
        SpecialWin = 7,
        SpecialLose = 8,
        DisconnectWin = 9,
        DisconnectLose = 10,
        FirstcardWin = 11,
        FirstcardLose = 12,
        MaxTurnLose = 13,
        TurnendWin = 14,
        TurnendLose = 15,
        TurnstartWin = 16,
        TurnstartLose = 17,
        Consistency = 18,
        Invalid = 19,
        NoContest = 20,
        NotStatus = 99,
    }

    /// <summary>One received message, its URI and sender, and the values the operations read.</summary>
    public class ReceiveData
    {
        public NetworkBattleDefine.NetworkBattleURI Uri { get; private set; }
        public bool IsPlayer { get; private set; }
        public Dictionary<string, object> Data { get; private set; }

        public int playCardIndex = -1;
        public NetworkBattleDefine.PlayActionType actionType = NetworkBattleDefine.PlayActionType.None;
        public int mutationAfterCardId;
        public int turn;
        public List<Dictionary<string, object>> actions = new List<Dictionary<string, object>>();
        public List<CardDataModel> cards = new List<CardDataModel>();
        /// <summary>The indexes of the cards given back in a mulligan (Swap).</summary>
        public List<int> swapIndexes = new List<int>();

        public ReceiveData(NetworkBattleDefine.NetworkBattleURI uri, Dictionary<string, object> data, bool isPlayer)
        {
            Uri = uri;
            IsPlayer = isPlayer;
            Data = data ?? new Dictionary<string, object>();
            playCardIndex = GetInt(NetworkBattleDefine.NetworkParameter.idx, -1);
            actionType = (NetworkBattleDefine.PlayActionType)GetInt(NetworkBattleDefine.NetworkParameter.status, 0);
            turn = GetInt(NetworkBattleDefine.NetworkParameter.turn, 0);
            mutationAfterCardId = GetInt("mutationAfterCardId", 0);
            object value;
            if (Data.TryGetValue(NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.actions], out value) && value is IEnumerable<object>)
            {
                actions = ((IEnumerable<object>)value).OfType<Dictionary<string, object>>().ToList();
                Dictionary<string, object> first = actions.FirstOrDefault(a => a.ContainsKey("idx"));
                if (first != null && playCardIndex < 0)
                {
                    playCardIndex = Convert.ToInt32(first["idx"]);
                }
            }
            if (Data.TryGetValue(NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.swap], out value) && value is IEnumerable<object>)
            {
                swapIndexes = ((IEnumerable<object>)value).Select(v => Convert.ToInt32(v)).ToList();
            }
            if (Data.TryGetValue(NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.cards], out value) && value is IEnumerable<object>)
            {
                int index = 0;
                foreach (object entry in (IEnumerable<object>)value)
                {
                    cards.Add(CardDataModel.Parse(entry, index++));
                }
            }
        }

        public int GetInt(NetworkBattleDefine.NetworkParameter parameter, int fallback)
        {
            return GetInt(NetworkBattleDefine.NetworkParameterNames[parameter], fallback);
        }

        public int GetInt(string key, int fallback)
        {
            object value;
            int result;
            if (Data.TryGetValue(key, out value) && value != null && int.TryParse(value.ToString(), out result))
            {
                return result;
            }
            return fallback;
        }
    }

    protected readonly NetworkBattleManagerBase _battleMgr;
    protected bool _isStop;

    public NetworkBattleReceiver(NetworkBattleManagerBase battleMgr)
    {
        _battleMgr = battleMgr;
    }

    /// <summary>Received messages are dropped from now on (the battle has ended).</summary>
    public void Stop()
    {
        _isStop = true;
    }

    /// <summary>
    /// A message of the battle. In a live battle every message comes from the opponent; while a
    /// battle is rebuilt or watched, isPlayer says whose it was.
    /// </summary>
    /// <param name="handler">The stream of a watched or replayed battle the message came from, if any.</param>
    public virtual void ReceivedMessage(NetworkBattleDefine.NetworkBattleURI uri, bool isSequence, Dictionary<string, object> data, bool isPlayer = false, WatchDataHandler handler = null)
    {
        if (_isStop)
        {
            return;
        }
        ReceiveData receiveData = new ReceiveData(uri, data, isPlayer);
        _battleMgr._lastReceivedData = receiveData;
        switch (uri)
        {
            case NetworkBattleDefine.NetworkBattleURI.BattleStart:
                _battleMgr.ReceiveBattleStart(receiveData);
                break;
            case NetworkBattleDefine.NetworkBattleURI.Deal:
                _battleMgr.ReceiveDeal(receiveData);
                break;
            case NetworkBattleDefine.NetworkBattleURI.Swap:
                _battleMgr.ReceiveSwap(receiveData);
                break;
            case NetworkBattleDefine.NetworkBattleURI.TurnStart:
                _battleMgr.ReceiveTurnStart(receiveData);
                break;
            case NetworkBattleDefine.NetworkBattleURI.PlayActions:
            case NetworkBattleDefine.NetworkBattleURI.TurnEndActions:
                _battleMgr.ReceiveOperation(receiveData);
                break;
            case NetworkBattleDefine.NetworkBattleURI.TurnEnd:
            case NetworkBattleDefine.NetworkBattleURI.TurnEndFinal:
                _battleMgr.ReceiveTurnEnd(receiveData);
                break;
            case NetworkBattleDefine.NetworkBattleURI.TurnEndReady:
                _battleMgr.ReceiveTurnEndReady(receiveData);
                break;
            case NetworkBattleDefine.NetworkBattleURI.Echo:
                _battleMgr.ReceiveEcho(receiveData);
                break;
            case NetworkBattleDefine.NetworkBattleURI.Judge:
                _battleMgr.ReceiveJudge(receiveData);
                break;
            case NetworkBattleDefine.NetworkBattleURI.JudgeResult:
                _battleMgr.ReceiveJudgeResult(receiveData);
                break;
            case NetworkBattleDefine.NetworkBattleURI.Retire:
                // The side that retired loses.
                _battleMgr.ReceiveRetire(!isPlayer);
                break;
            case NetworkBattleDefine.NetworkBattleURI.SpecialWin:
                _battleMgr.ReceiveSpecialWin(receiveData.GetInt(NetworkBattleDefine.NetworkParameter.isWin, 0) != 0 ? isPlayer : !isPlayer);
                break;
            case NetworkBattleDefine.NetworkBattleURI.BattleFinish:
                _battleMgr.ReceiveBattleFinish(receiveData);
                break;
            case NetworkBattleDefine.NetworkBattleURI.ChatStamp:
                _battleMgr.ReceiveChatStamp(receiveData);
                break;
            case NetworkBattleDefine.NetworkBattleURI.OppoDisconnect:
                _battleMgr.ReceiveOpponentDisconnect();
                break;
            case NetworkBattleDefine.NetworkBattleURI.Touch:
            case NetworkBattleDefine.NetworkBattleURI.SelectObject:
            case NetworkBattleDefine.NetworkBattleURI.SelectSkill:
            case NetworkBattleDefine.NetworkBattleURI.SlideObject:
                _battleMgr.ReceiveTouch(receiveData);
                break;
        }
    }

    /// <summary>A watched side's touch, selection or slide, shown as it happened.</summary>
    public virtual void ReceivedTouchData(NetworkBattleDefine.NetworkBattleURI uri, bool isSequence, Dictionary<string, object> data, bool isPlayer, WatchDataHandler handler)
    {
        if (_isStop)
        {
            return;
        }
        _battleMgr.ReceiveTouch(new ReceiveData(uri, data, isPlayer));
    }
}

/// <summary>Messages of a watched battle: both sides' operations, sent by neither; nothing is answered.</summary>
public class NetworkWatchBattleReceiver : NetworkBattleReceiver
{
    public NetworkWatchBattleReceiver(NetworkBattleManagerBase battleMgr) : base(battleMgr)
    {
    }

    public override void ReceivedMessage(NetworkBattleDefine.NetworkBattleURI uri, bool isSequence, Dictionary<string, object> data, bool isPlayer = false, WatchDataHandler handler = null)
    {
        // A watcher answers no judgement; the players' own JudgeResult decides.
        if (uri == NetworkBattleDefine.NetworkBattleURI.Judge || uri == NetworkBattleDefine.NetworkBattleURI.Echo)
        {
            return;
        }
        base.ReceivedMessage(uri, isSequence, data, isPlayer, handler);
    }
}

/// <summary>Messages replayed from a record (a replay, or an AI battle rebuilt after a reconnect).</summary>
public class NetworkReplayBattleReceiver : NetworkWatchBattleReceiver
{
    public NetworkReplayBattleReceiver(NetworkBattleManagerBase battleMgr) : base(battleMgr)
    {
    }

    public override void ReceivedMessage(NetworkBattleDefine.NetworkBattleURI uri, bool isSequence, Dictionary<string, object> data, bool isPlayer = false, WatchDataHandler handler = null)
    {
        // A record has no live connection to lose.
        if (uri == NetworkBattleDefine.NetworkBattleURI.OppoDisconnect)
        {
            return;
        }
        base.ReceivedMessage(uri, isSequence, data, isPlayer, handler);
    }
}
