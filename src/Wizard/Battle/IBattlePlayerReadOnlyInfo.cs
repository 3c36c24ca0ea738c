/*
 * Exposes one side of the battle read-only to skill conditions and filters: its PP, EP, turn,
 * evolution and resonance counts, its leader, and many card histories. Card groups are given as
 * IEnumerable of IReadOnlyBattleCardInfo, so readers can walk them and read each card without
 * changing the side's lists through this interface. Most counts are plain ints, while
 * CurrentEpCount and TurnPlayCardCount use ObscuredInt from the CodeStage anti-cheat library, so
 * callers receive that type.
 */
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

namespace Wizard.Battle
{
    /// <summary>
    /// What skill conditions and filters may read of one side of the battle.
    /// </summary>
    public interface IBattlePlayerReadOnlyInfo
    {
        bool IsPlayer { get; }
        bool IsSelfTurn { get; }
        int PpTotal { get; }
        int Pp { get; }
        int Turn { get; }
        ObscuredInt CurrentEpCount { get; }
        int EvolveWaitTurnCount { get; }
        int UsedEpCount { get; }
        bool IsShortageDeckLose { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoDeckCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoHandCards { get; }
        /// <summary>
        /// The leader and the cards in play as one sequence, while SkillInfoInPlayCards and
        /// SkillInfoClass below give them apart.
        /// </summary>
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoClassAndInPlayCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoCemeterys { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoBanishCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoNecromanceZoneCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoReturnCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoSkillDestroyedCards { get; }
        /// <summary>
        /// A sequence of target groups, one inner sequence per group, not a flat list of cards.
        /// </summary>
        IEnumerable<IEnumerable<IReadOnlyBattleCardInfo>> SkillInfoLastTargets { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoInHandCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoDiscards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoDiscardedCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoHealingCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoSkillSummonedCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoSummonedCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoEvolutionCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoEvolvedCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoDestroyedWhenDestroyCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoTurnPlayCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoTurnDrawCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoTurnSummonCards { get; }
        /// <summary>
        /// Each entry pairs a card with a turn, unlike the plain card sequences, so readers can
        /// select summons by turn.
        /// </summary>
        IEnumerable<BattlePlayerBase.TurnAndCard> SkillInfoPastSummonCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGamePlayCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoOkCardInProcess { get; }
        IEnumerable<BattlePlayerBase.TurnAndCard> SkillInfoTurnDestroyCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGameSummonCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoInplayMetamorphosedCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGameBurialRiteCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGameDrawCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGameLeftCards { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoGameSuperSkyboundArtCards { get; }
        ObscuredInt TurnPlayCardCount { get; }
        int TurnNecromanceCount { get; }
        int TurnEvolveCount { get; }
        int RallyCount { get; }
        int DeckBanishCount { get; }
        int GameResonanceStartCount { get; }
        int TurnResonanceStartCount { get; }
        IEnumerable<IReadOnlyBattleCardInfo> SkillInfoInPlayCards { get; }
        IReadOnlyBattleCardInfo SkillInfoClass { get; }
        List<int> TurnStartLifeList { get; }
        /// <summary>
        /// Selects destroyed cards by a target string and a turn offset from the current turn; the
        /// healing count below takes the same pair plus a keyword flag.
        /// </summary>
        IEnumerable<IReadOnlyBattleCardInfo> GetSpecificTurnDestroyCards(string target, int turnOffset);
        int GetSpecificTurnWhenHealingCount(string target, int turnOffset, bool isTextKeyword);
    }
}
