/*
 * Restores a battle joined partway through, reusing the watch-data setup but adjusting turn order
 * first and replacing received cards through the recovery variant.
 */
using UnityEngine;

/// <summary>
/// バトル途中からのデータ
/// </summary>
public class NetworkRecoveryBattleData : NetworkWatchBattleData
{
    public NetworkRecoveryBattleData(NetworkBattleManagerBase battleMgr) : base(battleMgr)
    {

    }

    /// <summary>
    /// 破棄されていたカードを設定する前の前座
    /// </summary>
    public override void BeforeSettingReceiveData()
    {
        // 後攻を調整しているメソッド。これはコールしなくてはならない
        SetEnemyFirstTurn();

        // The base setup runs only after the turn order has been adjusted.
        base.BeforeSettingReceiveData();
    }

    protected override ReplaceReceivedCard CreateReplaceReceivedCard(CardDataModel cardData)
    {
        return new RecoveryReplaceReceivedCard(_battleMgr, cardData);
    }
}
