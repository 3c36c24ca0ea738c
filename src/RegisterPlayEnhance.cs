/*
 * Describes playing an enhance card from the hand. The constructor stores the side and the hand
 * index, MakeSendData adds that index to the base payload, and GetUriMsg names the playEnhance
 * order.
 */
using System.Collections.Generic;
using UnityEngine;

///手札の拡張カードをプレイなどを送る
public class RegisterPlayEnhance : RegisterActionBase
{
    public int CardIndex;

    public RegisterPlayEnhance(bool isSelf, int idx) {
        IsSelf = isSelf;
        CardIndex = idx;
    }

    public override Dictionary<string, object> MakeSendData() {
        Dictionary<string, object> result = base.MakeSendData();

        // The hand index is sent under the idx parameter name.
        result.Add(NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.idx], CardIndex);

        return result;
    }

    public override string GetUriMsg() {
        return RegisterTool.OrderListParameter.playEnhance.ToString();
    }

    public override bool IsUseLotCard(RegisterLotCardBase lot) {
        return false;
    }
}
