using System.Collections.Generic;

/// <summary>Spellboosts a skill gave cards, with the part that came on top of what was expected.</summary>
public class RegisterSpellboost : RegisterSkillActionBase
{
    public int AddCount { get; private set; }
    public int DiffAddCount { get; private set; }

    public RegisterSpellboost(List<BattleCardBase> cards, SkillBase skill, int addCount, int diffAddCount)
        : base(cards, skill)
    {
        AddCount = addCount;
        DiffAddCount = diffAddCount;
    }

    public override Dictionary<string, object> MakeSendData()
    {
        Dictionary<string, object> result = base.MakeSendData();
        result[ActionBaseParameter.spellboost.ToString()] = AddCount;
        result["diff"] = DiffAddCount;
        return result;
    }

    public override string GetUriMsg()
    {
        return RegisterTool.OrderListParameter.spellboost.ToString();
    }
}
