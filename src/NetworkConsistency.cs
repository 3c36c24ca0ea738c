/// <summary>
/// The agreement of the two sides of a realtime battle, kept with the battle it belongs to; the
/// sender carries it with what it sends.
/// </summary>
public class NetworkConsistency
{
    private readonly NetworkBattleManagerBase _battleMgr;

    public NetworkConsistency(NetworkBattleManagerBase battleMgr)
    {
        _battleMgr = battleMgr;
    }
}
