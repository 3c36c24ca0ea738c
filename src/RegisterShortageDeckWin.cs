/*
 * Describes a win by deck shortage for one side. It sends only the base class data under the
 * reverseDeckOut order, and it reports no lot card use.
 */
using System.Collections.Generic;
using UnityEngine;

///デッキ不足勝利
public class RegisterShortageDeckWin : RegisterActionBase
{
    public int ExtraTurnNum{ get; private set; }

    public RegisterShortageDeckWin(bool isSelf) {
        IsSelf = isSelf;
        IndexList = null;
    }

    public override Dictionary<string, object> MakeSendData() {

        return base.MakeSendData();
    }

    public override string GetUriMsg() {
        return RegisterTool.OrderListParameter.reverseDeckOut.ToString();
    }

    public override bool IsUseLotCard(RegisterLotCardBase lot) {
        return false;
    }
}
