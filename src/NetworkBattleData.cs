using System.Collections.Generic;

/// <summary>
/// The state of the realtime exchange within one battle: the last operation received, whether each
/// side has finished its mulligan, who goes first, and the opening cards the server named.
/// </summary>
public class NetworkBattleData
{
    protected readonly NetworkBattleManagerBase _battleMgr;
    private NetworkBattleReceiver.ReceiveData _receiveData;

    public bool isPlayerMulliganEnd;
    public bool isOppoMulliganEnd;
    public bool isEnemyFirstTurn;
    /// <summary>Set while the received operation is the turn end's (TurnEndActions).</summary>
    public bool isReceiveTurnEndAction;
    /// <summary>The indexes of the cards each side gave back in its mulligan, once known.</summary>
    public List<int> playerSwapIndexes;
    public List<int> oppoSwapIndexes;

    public NetworkBattleData(NetworkBattleManagerBase battleMgr)
    {
        _battleMgr = battleMgr;
    }

    public NetworkBattleReceiver.ReceiveData GetReceiveData()
    {
        return _receiveData;
    }

    public void SetReceiveData(NetworkBattleReceiver.ReceiveData receiveData)
    {
        _receiveData = receiveData;
    }

    /// <summary>Called before a received operation is stored; the watch and recovery kinds prepare here.</summary>
    public virtual void BeforeSettingReceiveData()
    {
    }

    /// <summary>Stores a received operation.</summary>
    public void SettingReceiveData(NetworkBattleReceiver.ReceiveData receiveData)
    {
        BeforeSettingReceiveData();
        SetReceiveData(receiveData);
        isReceiveTurnEndAction = receiveData != null && receiveData.Uri == NetworkBattleDefine.NetworkBattleURI.TurnEndActions;
    }

    /// <summary>Who goes first comes from the server's turnState: not 0 means the opponent does.</summary>
    protected void SetEnemyFirstTurn()
    {
        NetworkUserInfoData userInfo = GameMgr.GetIns().GetNetworkUserInfoData();
        isEnemyFirstTurn = userInfo != null && userInfo.TurnState != 0;
    }

    /// <summary>Checks the received cards of one side against those held here; differing ones are kept.</summary>
    public void CheckReceivedCards(IEnumerable<CardDataModel> cards, bool isPlayer, List<ReplaceReceivedCard.CardIdAndIndex> notReplaceList)
    {
        if (cards == null)
        {
            return;
        }
        foreach (CardDataModel card in cards)
        {
            CreateReplaceReceivedCard(card).CheckAndAdd(isPlayer, notReplaceList);
        }
    }

    protected virtual ReplaceReceivedCard CreateReplaceReceivedCard(CardDataModel cardData)
    {
        return new ReplaceReceivedCard(_battleMgr, cardData);
    }
}
