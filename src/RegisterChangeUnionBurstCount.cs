/*
 * Records a skill changing the union burst count of some cards. The base stores the card indices
 * and the skill, and the send data gains GainCount under the unionBurstCount key, sent under the
 * changeUnionBurstCount order name.
 */
using System.Collections.Generic;

/// <summary>Union burst counts a skill added to cards.</summary>
public class RegisterChangeUnionBurstCount : RegisterSkillActionBase
{
    public int GainCount { get; private set; }

    public RegisterChangeUnionBurstCount(List<BattleCardBase> cards, SkillBase skill, int gainCount)
        : base(cards, skill)
    {
        GainCount = gainCount;
    }

    public override Dictionary<string, object> MakeSendData()
    {
        Dictionary<string, object> result = base.MakeSendData();
        // Written after the base data, so it replaces any entry with the same key that the base
        // put there.
        result[ActionBaseParameter.unionBurstCount.ToString()] = GainCount;
        return result;
    }

    public override string GetUriMsg()
    {
        return RegisterTool.OrderListParameter.changeUnionBurstCount.ToString();
    }
}
