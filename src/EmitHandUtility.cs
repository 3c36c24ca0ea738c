using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Sends this side's steps of choosing a skill's targets as hand data, for the opponent's and the
/// watchers' screens: the step, whether the card acts evolved, the card by index and the cards
/// chosen (by side and index).
/// </summary>
public static class EmitHandUtility
{
    public static void SendSelectSkill(NetworkBattleSender.SELECT_SKILL_OPERATION operation, NetworkBattleManagerBase battleMgr, BattleCardBase card, bool isEvolve, List<BattleCardBase> skillTargetList = null)
    {
        if (battleMgr == null || battleMgr.NetworkSender == null)
        {
            return;
        }
        List<object> selected = skillTargetList == null ? null : skillTargetList.Where(t => t != null).Select(t => (object)new Dictionary<string, object>
        {
            { "self", t.IsPlayer ? 1 : 0 },
            { "idx", t.Index },
        }).ToList();
        battleMgr.NetworkSender.SendSelectSkill(operation, isEvolve ? 1 : 0, card != null ? card.Index : -1, selected);
    }
}
