/*
 * Network version of the union-burst-count skill. Its constructor hooks a handler to skill end
 * that records a RegisterChangeUnionBurstCount on the given battle manager, holding the target
 * cards and the gain amount. Nothing is recorded for targets chosen through the owner's hand
 * filter, for targets NetworkBattleGenericTool counts as approved, or when there are no targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View.Vfx;

public class NetworkSkill_change_union_burst_count : Skill_change_union_burst_count
{
    public NetworkSkill_change_union_burst_count(NetworkBattleManagerBase battleManager, SkillParameter skillPrm, string option) : base(skillPrm, option)
    {
        Func<SkillBase, List<BattleCardBase>, SkillConditionCheckerOption, VfxBase> action = (localSkill, localCards, checkerOption) =>
        {
            // All three conditions must hold. A SkillTargetHandSelfFilter, an approved target or
            // an empty target list each skip the registration.
            if (!(localSkill.ApplyingTargetFilter is SkillTargetHandSelfFilter)
                    && NetworkBattleGenericTool.IsUnapprovedTarget(localSkill)
                    && localCards.Count() > 0)
            {
                // The gain is read from the skill passed to the handler, cast to the base
                // union-burst skill type.
                int gainUnionBurstCount = ((Skill_change_union_burst_count)localSkill).GetGainUnionBurstCount();

                RegisterChangeUnionBurstCount registerChangeUnionBurstCount = new RegisterChangeUnionBurstCount(localCards, localSkill, gainUnionBurstCount);
                battleManager.RegisterActionManager.Add(registerChangeUnionBurstCount);
            }

            // The handler never plays an effect of its own; on every path it returns the shared
            // NullVfx.
            return NullVfx.GetInstance();
        };

        OnSkillEnd -= action;
        OnSkillEnd += action;

    }
}
