using UnityEngine;

/// <summary>
/// アドミンは送信データを作る必要がない
/// </summary>
public class AISendIntervalTrigger : SendIntervalTrigger
{
    /// <summary>
    /// 送信すべきかどうか判定
    /// </summary>
    public override void SendDataCheck(NetworkBattleManagerBase networkBattleManager, NetworkBattleDefine.NetworkBattleURI sendUri)
    {
    }
}
