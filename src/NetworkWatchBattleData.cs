/// <summary>
/// Realtime state for a watched battle: both sides' operations are received, so who goes first is
/// taken from the server's turn state before the first operation.
/// </summary>
public class NetworkWatchBattleData : NetworkBattleData
{
    public NetworkWatchBattleData(NetworkBattleManagerBase battleMgr) : base(battleMgr)
    {
    }

    public override void BeforeSettingReceiveData()
    {
        if (GetReceiveData() == null)
        {
            SetEnemyFirstTurn();
        }
        base.BeforeSettingReceiveData();
    }
}
