using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Takes the hand data of the other side (which card it touches, selects or drags) and keeps it
/// for the battle view, which shows the opponent's pointer on that card.
/// </summary>
public class OperateReceive
{
    protected readonly NetworkBattleManagerBase _battleMgr;
    protected readonly RegisterActionManager _registerActionManager;
    protected readonly OperateMgr _operateMgr;
    protected NetworkBattleData _networkBattleData;

    /// <summary>The card the other side touches now, or null.</summary>
    public BattleCardBase TouchedCard { get; private set; }
    /// <summary>What the other side last did with its touch (the message's URI).</summary>
    public NetworkBattleDefine.NetworkBattleURI LastTouchUri { get; private set; }

    public OperateReceive(NetworkBattleManagerBase battleMgr, RegisterActionManager registerActionManager, OperateMgr operateMgr, NetworkBattleData networkBattleData)
    {
        _battleMgr = battleMgr;
        _registerActionManager = registerActionManager;
        _operateMgr = operateMgr;
        _networkBattleData = networkBattleData;
    }

    /// <summary>The touch of the sending side: the card is named by index, on its own side unless "isSelf" is 0.</summary>
    public virtual void ReceiveTouch(NetworkBattleReceiver.ReceiveData receiveData)
    {
        LastTouchUri = receiveData.Uri;
        int index = receiveData.playCardIndex;
        if (index < 0)
        {
            TouchedCard = null;
            return;
        }
        bool onOwnSide = receiveData.GetInt(NetworkBattleDefine.NetworkParameter.isSelf, 1) != 0;
        BattlePlayerBase side = _battleMgr.GetBattlePlayer(onOwnSide ? receiveData.IsPlayer : !receiveData.IsPlayer);
        TouchedCard = side.HandCardList.Concat(side.InPlayCards).FirstOrDefault(c => c != null && c.Index == index);
        if (receiveData.Uri == NetworkBattleDefine.NetworkBattleURI.SlideObject)
        {
            NetworkBattleSender.SLIDE_OBJECT_TYPE type = NetworkBattleSender.SLIDE_OBJECT_TYPE.Cancel;
            object value;
            if (receiveData.Data.TryGetValue(NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.status], out value) && value != null)
            {
                System.Enum.TryParse(value.ToString(), out type);
            }
            SlideObjectReceiveCtrl.ReceiveSlide(TouchedCard, type);
        }
    }
}

/// <summary>Touches of a watched battle: both sides' are shown.</summary>
public class WatchOperateReceive : OperateReceive
{
    public WatchOperateReceive(NetworkBattleManagerBase battleMgr, RegisterActionManager registerActionManager, OperateMgr operateMgr, NetworkWatchBattleData networkBattleData)
        : base(battleMgr, registerActionManager, operateMgr, networkBattleData)
    {
    }
}

/// <summary>Touches of a replay: the record holds none worth showing, so they are dropped.</summary>
public class ReplayOperateReceive : OperateReceive
{
    public ReplayOperateReceive(NetworkBattleManagerBase battleMgr, RegisterActionManager registerActionManager, OperateMgr operateMgr, NetworkBattleData networkBattleData)
        : base(battleMgr, registerActionManager, operateMgr, networkBattleData)
    {
    }

    public override void ReceiveTouch(NetworkBattleReceiver.ReceiveData receiveData)
    {
    }
}

/// <summary>Touches while a battle is rebuilt: the recorded ones are past, so they are not shown.</summary>
public class RecoveryOperateReceive : OperateReceive
{
    public RecoveryOperateReceive(NetworkBattleManagerBase battleMgr, RegisterActionManager registerActionManager, OperateMgr operateMgr, NetworkBattleData networkBattleData)
        : base(battleMgr, registerActionManager, operateMgr, networkBattleData)
    {
    }

    public override void ReceiveTouch(NetworkBattleReceiver.ReceiveData receiveData)
    {
    }
}
