using System.Collections.Generic;
using System.Linq;
using Wizard;

/// <summary>What the realtime battle's classes share: finding a card by its index, reading a message's URI, telling a skill's kind.</summary>
public static class NetworkBattleGenericTool
{
    private const string URI_KEY = "uri";

    /// <summary>The card of a side with the given index, wherever it is (leader, hand, field, deck, cemetery, banished).</summary>
    public static BattleCardBase GetIndexToCardBase(BattleManagerBase battleMgr, BattlePlayerBase battlePlayer, int index)
    {
        if (battlePlayer.Class != null && battlePlayer.Class.Index == index)
        {
            return battlePlayer.Class;
        }
        return battlePlayer.HandCardList
            .Concat(battlePlayer.InPlayCards)
            .Concat(battlePlayer.DeckCardList)
            .Concat(battlePlayer.CemeteryList)
            .Concat(battlePlayer.BanishList)
            .FirstOrDefault(c => c != null && c.Index == index);
    }

    /// <summary>The URI a message names ("" when it names none).</summary>
    public static string FindDictionaryURI(Dictionary<string, object> data)
    {
        object uri;
        return data != null && data.TryGetValue(URI_KEY, out uri) && uri != null ? uri.ToString() : "";
    }

    /// <summary>Whether a skill puts away a unit of the hand first; with isPlayerOnly, only one of this side.</summary>
    public static bool IsBurialRite(SkillBase skill, bool isPlayerOnly)
    {
        return skill.IsBurialRite && (!isPlayerOnly || skill.SkillPrm.ownerCard.IsPlayer);
    }

    /// <summary>Whether the targets of a skill were chosen on the side that played it (picked or drawn at random), so the other side must be told them.</summary>
    public static bool IsUnapprovedTarget(SkillBase skill)
    {
        return skill.IsSelectType || skill.ApplySelectFilter is SkillRandomSelectFilter;
    }

    /// <summary>The state of the battle when received messages stopped being played, for the trace log.</summary>
    public static void CreateLoadAndPlayEffectVfxLastTurnLog()
    {
        BattleManagerBase battleMgr = BattleManagerBase.GetIns();
        if (battleMgr == null)
        {
            LocalLog.AccumulateTraceLog("receive wait: no battle");
            return;
        }
        BattlePlayerBase turnPlayer = battleMgr.TurnPlayer;
        LocalLog.AccumulateTraceLog(string.Format("receive wait: phase {0} turn {1} of {2} recovery {3} end {4}",
            battleMgr.GetCurrentPhase() != null ? battleMgr.GetCurrentPhase().GetType().Name : "none",
            turnPlayer.Turn, turnPlayer.IsPlayer ? "player" : "enemy", battleMgr.IsRecovery, battleMgr.IsBattleEnd));
    }
}
