/*
 * Lets skills, filters and views read a battle card's identity, kind, stats, keywords, costs and
 * histories without a writable reference. It carries the same members that AIVirtualCard reads
 * from battle cards, such as Atk, Life, Tribe, DamagedCounter, TransformBaseCard and
 * SkillApplyInformation.
 */
using System.Collections.Generic;

namespace Wizard.Battle
{
    /// <summary>
    /// What skills, filters and views may read of a battle card without changing it.
    /// </summary>
    public interface IReadOnlyBattleCardInfo
    {
        CardParameter BaseParameter { get; }
        int CardId { get; }
        bool IsPlayer { get; }
        bool IsSelfTurn { get; }
        bool IsClass { get; }
        bool IsUnit { get; }
        bool IsSpell { get; }
        bool IsField { get; }
        bool IsDead { get; }
        int DestroyedTurn { get; }
        bool IsDestroySelfTurn { get; }
        bool IsExecutedEarthRite { get; }
        bool IsCantActivateFanfare { get; }
        bool HasSkyboundArt { get; }
        bool HasSuperSkyboundArt { get; }
        bool HasUnionBurst { get; }
        bool IsChantField { get; }
        /// <summary>
        /// Tribes come as a List, and a card's tribe may appear in it more than once, as
        /// AIVirtualCard removes repeats when it reads them.
        /// </summary>
        List<CardBasePrm.TribeType> Tribe { get; }
        bool IsEvolution { get; }
        bool IsInHand { get; }
        int Cost { get; }
        int Atk { get; }
        int Life { get; }
        int MaxLife { get; }
        int AttackableCount { get; }
        int MaxAttackableCount { get; }
        int ChantCount { get; }
        bool HasSpellCharge { get; }
        int SpellChargeCount { get; }
        List<int> UseCostList { get; }
        BattleCardBase TransformBaseCard { get; }
        DamagedCounter DamagedCounter { get; }
        int ExecutedFixedUseCostIndex { get; }
        SkillApplyInformation SkillApplyInformation { get; }
    }
}
