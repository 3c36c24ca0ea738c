/// <summary>
/// Tells whether a received operation may be played now: the battle goes on, and the operations
/// of a side come in its own turn (a turn end's actions also right after it).
/// </summary>
public class OperateReceiveChecker
{
    private readonly NetworkBattleManagerBase _battleMgr;
    private readonly NetworkBattleData _networkBattleData;

    public OperateReceiveChecker(NetworkBattleManagerBase battleMgr, NetworkBattleData networkBattleData)
    {
        _battleMgr = battleMgr;
        _networkBattleData = networkBattleData;
    }

    public bool IsReceivable(NetworkBattleReceiver.ReceiveData receiveData)
    {
        if (receiveData == null || _battleMgr.IsBattleEnd)
        {
            return false;
        }
        if (_networkBattleData.isReceiveTurnEndAction)
        {
            return true;
        }
        return _battleMgr.GetBattlePlayer(receiveData.IsPlayer).IsSelfTurn;
    }
}
