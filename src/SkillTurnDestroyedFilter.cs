/*
 * Turn target filter that asks each given player for the cards destroyed in a specific turn,
 * chosen by a target string and a turn offset. Both are parsed once from the value string at
 * construction. Filtering joins all players' results in input order and uses neither the checker
 * option nor the option value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle;

public class SkillTurnDestroyedFilter : ISkillTurnTargetFilter
{
    public const string TARGET_ME = "me";

    private int _turnOffset = 0;

    protected readonly string _target = string.Empty;

    /// <summary>
    /// Turn+target:number_of_times
    /// </summary>
    public SkillTurnDestroyedFilter(string valueStr, string operateStr)
    {
        // For "me:1" the split gives the target "me" and the offset 1. Text without exactly one
        // colon leaves the target empty and the offset 0.
        string[] optionPram = valueStr.Split(':');
        if (optionPram.Count() == 2)
        {
            _target = optionPram[0];
            // A non-numeric count makes TryParse write 0 into the offset, so "me:x" behaves like
            // "me:0".
            int.TryParse(optionPram[1], out _turnOffset);
        }
    }

    /// <summary>
    /// ターン情報を取得する
    /// </summary>
    public IEnumerable<IReadOnlyBattleCardInfo> Filtering(IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos, SkillConditionCheckerOption checkerOption, SkillOptionValue optionValue)
    {
        return GetTurnCard(battlePlayerInfos);
    }

    /// <summary>
    /// ターンカードを取得.
    /// </summary>
    /// <param name="playerInfo"></param>
    /// <returns></returns>
    private IEnumerable<IReadOnlyBattleCardInfo> GetTurnCard(IEnumerable<IBattlePlayerReadOnlyInfo> playerInfo)
    {
        List<IReadOnlyBattleCardInfo> cards = new List<IReadOnlyBattleCardInfo>();
        foreach (var info in playerInfo)
        {
            // Each player's destroyed cards are copied one by one into the shared result list.
            foreach (var card in info.GetSpecificTurnDestroyCards(_target, _turnOffset))
            {
                cards.Add(card);
            }
        }

        return cards;
    }
}
