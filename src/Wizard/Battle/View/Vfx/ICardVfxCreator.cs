using UnityEngine;
using System.Collections.Generic;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// Factory for the effects of card actions and status changes. CreateBanishHand and
    /// CreateFusionHand are the only ones declared to return VfxWithLoading, so changing either
    /// return type affects every caller that relies on it. Several methods take adjacent bools
    /// passed by position, such as isReflectedDamage then IsSkillDamage in CreateDamage, or
    /// isAttacker then isDead in CreateAttackFloatDown. Swapping them at a call site still
    /// compiles. The optional arguments are copied into each call site at compile time: useWait
    /// defaults to true, and isDead, isEvolve and isDebuff default to false. C# applies the
    /// defaults of the declared type of the reference, so a call through this interface uses these
    /// values even if an implementation declares others. Defaults therefore have to be changed
    /// here, and callers rebuilt.
    /// </summary>
    public interface ICardVfxCreator
    {
        /// <summary>
        /// Battle Vfx Draw.
        /// </summary>
        VfxBase CreateDraw(Vector3 pos, bool isCardRare);

        /// <summary>
        /// Battle Vfx Pick.
        /// </summary>
        VfxBase CreatePick();

        /// <summary>
        /// Battle Vfx Destroy.
        /// </summary>
        VfxBase CreateDestroy(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase);

        /// <summary>
        /// Battle Vfx Destroy(Hand).
        /// </summary>
        VfxBase CreateDestroyHand(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase);

        /// <summary>
        /// Battle Vfx Banish.
        /// </summary>
        VfxBase CreateBanish(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase);

        /// <summary>
        /// Battle Vfx Banish(Hand).
        /// </summary>
        VfxWithLoading CreateBanishHand(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase);

        /// <summary>
        /// Battle Vfx Geton.
        /// </summary>
        VfxBase CreateGeton(Transform vehicleCardPosition, IBattleCardView vehicleCardView, BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase);

        /// <summary>
        /// Battle Vfx Fusion(Hand).
        /// </summary>
        VfxWithLoading CreateFusionHand(BattlePlayerBase battlePlayerBase, IBattleCardView fusionCard);

        /// <summary>
        /// Battle Vfx ParameterChange.
        /// </summary>
        VfxBase CreateParameterChange(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool isDead = false, bool isEvolve = false);

        /// <summary>
        /// Battle Vfx BuffStart.
        /// </summary>
        VfxBase CreateBuffStart(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool useWait = true);

        /// <summary>
        /// Battle Vfx BuffStop.
        /// </summary>
        VfxBase CreateBuffStop(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool useWait = true);

        /// <summary>
        /// Battle Vfx DebuffStart.
        /// </summary>
        VfxBase CreateDebuffStart(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool useWait = true);

        /// <summary>
        /// Battle Vfx DebuffStop.
        /// </summary>
        VfxBase CreateDebuffStop(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool useWait = true);

        /// <summary>
        /// Battle Vfx BuffStart(Hand).
        /// </summary>
        VfxBase CreateBuffStartInHand(BattleCardBase.ParameterChangeInformation parameterChangeInfo, bool useWait = true, bool isDebuff = false);

        /// <summary>
        /// Battle Vfx GuardStart.
        /// </summary>
        VfxBase CreateGuardStart();

        /// <summary>
        /// Battle Vfx GuardStop.
        /// </summary>
        VfxBase CreateGuardStop();

        /// <summary>
        /// Battle Vfx KillerStart.
        /// </summary>
        VfxBase CreateKillerStart();

        /// <summary>
        /// Battle Vfx KillerStop.
        /// </summary>
        VfxBase CreateKillerStop();

        /// <summary>
        /// Battle Vfx ProtectionStart.
        /// </summary>
        VfxBase CreateProtectionStart(ProtectionColorType tyep);

        /// <summary>
        /// Battle Vfx ProtectionStop.
        /// </summary>
        VfxBase CreateProtectionStop();

        /// <summary>
        /// Battle Vfx NotBeAttackedStart.
        /// </summary>
        VfxBase CreateNotBeAttackedStart();

        /// <summary>
        /// Battle Vfx NotBeAttackedStop.
        /// </summary>
        VfxBase CreateNotBeAttackedStop();

        /// <summary>
        /// Battle Vfx UntouchableStart.
        /// </summary>
        VfxBase CreateUntouchableStart();

        /// <summary>
        /// Battle Vfx UntouchableStop.
        /// </summary>
        VfxBase CreateUntouchableStop();

        /// <summary>
        /// Battle Vfx Quick.
        /// </summary>
        VfxBase CreateQuick(bool hasAttacksRemaining, bool isCardUnableToAttackClass);

        /// <summary>
        /// Battle Vfx SneakStart.
        /// </summary>
        VfxBase CreateSneakStart();

        /// <summary>
        /// Battle Vfx SneakStop.
        /// </summary>
        VfxBase CreateSneakStop();

        /// <summary>
        /// Battle Vfx ForceCantAttackStart.
        /// </summary>
        VfxBase CreateForceCantAttackStart();

        /// <summary>
        /// Battle Vfx ForceCantAttackStop.
        /// </summary>
        VfxBase CreateForceCantAttackStop();

        /// <summary>
        /// Battle Vfx DrainStart.
        /// </summary>
        VfxBase CreateDrainStart();

        /// <summary>
        /// Battle Vfx DrainStop.
        /// </summary>
        VfxBase CreateDrainStop();

        /// <summary>
        /// Battle Vfx Attack.
        /// </summary>
        VfxBase CreateAttack(IBattleCardView attackCardView, IBattleCardView attackTargetCardView);

        /// <summary>
        /// Battle Vfx AttackFloatUp.
        /// </summary>
        VfxBase CreateAttackFloatUp();

        /// <summary>
        /// Battle Vfx AttackFloatDown.
        /// </summary>
        VfxBase CreateAttackFloatDown(bool isAttacker, bool isDead, int attackableCount);

        /// <summary>
        /// Battle Vfx Moving.
        /// </summary>
        VfxBase CreateMoving(Vector3 pos);

        /// <summary>
        /// Battle Vfx Damage.
        /// </summary>
        VfxBase CreateDamage(int damage, int currentHealth, int maxHealth, int baseHealth, bool isReflectedDamage,bool IsSkillDamage);

        /// <summary>
        /// Battle Vfx Healing.
        /// </summary>
        VfxBase CreateHealing(int healAmount, int currentHealth, int maxHealth, int baseHealth);

        /// <summary>
        /// Battle Vfx MaskCardInPlay.
        /// </summary>
        VfxBase CreateMaskCardInPlay();

        /// <summary>
        /// Battle Vfx ReflectionStart.
        /// </summary>
        VfxBase CreateReflectionStart();

        /// <summary>
        /// Battle Vfx ReflectionStop.
        /// </summary>
        VfxBase CreateReflectionStop();

        /// <summary>
        /// Battle Vfx HeavenlyAegisStart.
        /// </summary>
        VfxBase CreateHeavenlyAegisStart();

        /// <summary>
        /// Battle Vfx HeavenlyAegisStop.
        /// </summary>
        VfxBase CreateHeavenlyAegisStop();
        /// <summary>
        /// The only creator that takes the card model, BattleCardBase, instead of a view or change
        /// information. It also receives the target clan and the whole tribe list. None of its
        /// parameters is optional, so every call site passes all three. Adding a parameter breaks
        /// each implementation as well as each caller.
        /// </summary>
        VfxBase CreateChangeAffiliation(BattleCardBase card, CardBasePrm.ClanType clan, List<CardBasePrm.TribeType> tribe);
    }
}
