/*
 * Collects every card of each given player into one flat list, player by player in input order:
 * the class card first, then the hand, deck, in-play, cemetery, banished and necromance-zone
 * cards.
 */
using Wizard.Battle;
using System.Collections.Generic;

public static class BattlePlayersExtension
{
    public static IEnumerable<IReadOnlyBattleCardInfo> AllCards(this IEnumerable<IBattlePlayerReadOnlyInfo> battlePlayerInfos)
    {
        // The list is filled eagerly, so the result is built at call time rather than read lazily;
        // an empty input gives an empty list.
        var list = new List<IReadOnlyBattleCardInfo>();
        foreach (var battlePlayerInfo in battlePlayerInfos)
        {
            list.Add(battlePlayerInfo.SkillInfoClass);

            // 手札にあるカード
            list.AddRange(battlePlayerInfo.SkillInfoHandCards);
            // 使用していないデッキにあるカード
            list.AddRange(battlePlayerInfo.SkillInfoDeckCards);
            // 盤面にあるカード
            list.AddRange(battlePlayerInfo.SkillInfoInPlayCards);
            // 墓地にあるカード
            list.AddRange(battlePlayerInfo.SkillInfoCemeterys);
            // 除外にあるカード
            list.AddRange(battlePlayerInfo.SkillInfoBanishCards);
            // リアニメイトゾーンにあるカード
            list.AddRange(battlePlayerInfo.SkillInfoNecromanceZoneCards);
        }
        return list;
    }
}
