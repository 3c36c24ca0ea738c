using Wizard.BattleMgr;

/// <summary>A realtime battle of two players (rank, free, room and arena battles alike).</summary>
public class NetworkStandardBattleMgr : NetworkBattleManagerBase
{
    public NetworkStandardBattleMgr(IBattleMgrContentsCreator contentsCreator) : base(contentsCreator)
    {
    }
}
