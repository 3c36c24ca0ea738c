/*
 * Records a skill changing one value of a side rather than of cards. The send data carries Value
 * under the parameter's own name, and IsSelf keeps the side the caller gave.
 */
using System.Collections.Generic;

/// <summary>A value of a side (its cemetery count and the like) changed by a skill.</summary>
public class RegisterPlayerParameter : RegisterActionBase
{
    public ActionBaseParameter Parameter { get; private set; }
    public int Value { get; private set; }

    public RegisterPlayerParameter(ActionBaseParameter parameter, int value, bool isSelf)
    {
        Parameter = parameter;
        Value = value;
        IsSelf = isSelf;
        // No cards are involved, so the index list is cleared.
        IndexList = null;
    }

    public override Dictionary<string, object> MakeSendData()
    {
        Dictionary<string, object> result = base.MakeSendData();
        result[Parameter.ToString()] = Value;
        return result;
    }

    public override string GetUriMsg()
    {
        return RegisterTool.OrderListParameter.playerParameter.ToString();
    }

    /// <summary>
    /// Never takes part in a lot, whatever lot is passed.
    /// </summary>
    public override bool IsUseLotCard(RegisterLotCardBase lot)
    {
        return false;
    }
}
