using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A card this side played, evolved or attacked with, by index, with the targets it chose; the
/// opponent replays it from these (see NetworkOperationCollectionBase).
/// </summary>
public class RegisterPlayCard : RegisterActionBase
{
    private readonly RegisterTool.OrderListParameter _order;
    private readonly BattleCardBase _card;
    private readonly List<BattleCardBase> _targets;

    public RegisterPlayCard(RegisterTool.OrderListParameter order, BattleCardBase card, IEnumerable<BattleCardBase> targets)
    {
        _order = order;
        _card = card;
        _targets = targets == null ? new List<BattleCardBase>() : targets.Where(t => t != null).ToList();
        IsSelf = card.IsPlayer;
        IndexList = null;
    }

    public override Dictionary<string, object> MakeSendData()
    {
        Dictionary<string, object> result = base.MakeSendData();
        result[NetworkBattleDefine.NetworkParameterNames[NetworkBattleDefine.NetworkParameter.idx]] = _card.Index;
        result["cardId"] = _card.CardId;
        if (_order == RegisterTool.OrderListParameter.attack)
        {
            result[NetworkOperationCollectionBase.KEY_TARGET] = _targets.Count > 0 ? _targets[0].Index : -1;
        }
        else
        {
            // A target is named by its side, from the sender's view ("self": 1 for its own cards).
            result[NetworkOperationCollectionBase.KEY_TARGETS] = _targets.Select(t => (object)new Dictionary<string, object>
            {
                { "self", t.IsPlayer == _card.IsPlayer ? 1 : 0 },
                { "idx", t.Index },
            }).ToList();
        }
        return result;
    }

    public override string GetUriMsg()
    {
        return _order.ToString();
    }

    public override bool IsUseLotCard(RegisterLotCardBase lot)
    {
        return lot != null && (lot.IsLotIndex(_card.Index) || _targets.Exists(t => lot.IsLotIndex(t.Index)));
    }
}
