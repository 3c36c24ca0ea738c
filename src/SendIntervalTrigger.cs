/// <summary>
/// Decides, each time the server acknowledges a sent message, whether what this side registered
/// meanwhile goes out now: actions wait while the opponent has not answered the last ones.
/// </summary>
public class SendIntervalTrigger
{
    public virtual void SendDataCheck(NetworkBattleManagerBase networkBattleManager, NetworkBattleDefine.NetworkBattleURI sendUri)
    {
        if (networkBattleManager == null || networkBattleManager.IsBattleEnd || networkBattleManager.IsRecovery)
        {
            return;
        }
        switch (sendUri)
        {
            case NetworkBattleDefine.NetworkBattleURI.PlayActions:
            case NetworkBattleDefine.NetworkBattleURI.Echo:
            case NetworkBattleDefine.NetworkBattleURI.TurnStart:
                if (networkBattleManager.RegisterActionManager.Count > 0 && !networkBattleManager.IsEchoWait())
                {
                    networkBattleManager.SendPlayAction();
                }
                break;
        }
    }
}
