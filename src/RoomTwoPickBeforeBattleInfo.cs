/*
 * Builds the Deck used before a room two-pick battle. The deck starts with an empty card id array,
 * and setters then fill in card ids, skin id and class id. The Self methods copy these values from
 * the network user info reached through GameMgr.
 */
using System;
using System.Collections.Generic;
using Wizard;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;

public class RoomTwoPickBeforeBattleInfo
{
    public Deck receiveDeck { get; private set; }
    public RoomTwoPickBeforeBattleInfo()
    {
        receiveDeck = new Deck();
        receiveDeck.cardIds = new int[0];
    }

    public void ReceiveBackDraftCardIdList(List<int> list)
    {
        // ToArray makes a new array, so later edits to the list do not change the deck.
        receiveDeck.cardIds = list.ToArray();
    }

    public void ReceiveBackDraftCharaId(int id)
    {
        receiveDeck.skinId = id;
    }
    
    public void SetClassId(int classId)
    {
        receiveDeck.classId = classId;
    }

    public void SelfInfoClasIdCopyTwoPickDraftData()
    {
        // Reads the class id from network user info rather than taking it as a parameter.
        SetClassId(GameMgr.GetIns().GetNetworkUserInfoData().GetSelfClassId());
    }

    public void SetSelfClassIdTwoPickDraftData(int classId)
    {
        SetClassId(classId);
    }

    public void SelfInfoDeckCopyTwoPickDraftData()
    {
        List<CardDataModel> cardDataModelList = GameMgr.GetIns().GetNetworkUserInfoData().GetSelfDeck();
        // Capacity is set to the deck size up front, and only the card id is kept from each model.
        List<int> changedList = new List<int>(cardDataModelList.Count);
        foreach (CardDataModel cardDataModel in cardDataModelList)
        {
            changedList.Add(cardDataModel.CardId);
        }
        
        ReceiveBackDraftCardIdList(changedList);
        ReceiveBackDraftCharaId(GameMgr.GetIns().GetNetworkUserInfoData().GetSelfCharaId());
    }
}
