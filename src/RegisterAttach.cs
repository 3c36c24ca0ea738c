using System.Collections.Generic;

/// <summary>A skill attached to cards (or, as the change of affiliation does, taken away).</summary>
public class RegisterAttach : RegisterSkillActionBase
{
    public bool IsStop { get; private set; }

    public RegisterAttach(List<BattleCardBase> cards, SkillBase skill, bool isStop)
        : base(cards, skill)
    {
        IsStop = isStop;
    }

    public override Dictionary<string, object> MakeSendData()
    {
        Dictionary<string, object> result = base.MakeSendData();
        result["isStop"] = IsStop ? 1 : 0;
        return result;
    }

    public override string GetUriMsg()
    {
        return RegisterTool.OrderListParameter.attach.ToString();
    }
}
