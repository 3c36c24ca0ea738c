/*
 * Changes each target card's union burst count through a modifier holding the negated option. On
 * cards that have a union burst and belong to the player, or that an admin is watching, it then
 * queues a cost-down effect and sound.
 */
using UnityEngine;
using Wizard.Battle.View.Vfx;

public class Skill_change_union_burst_count : SkillBase
{
    const string EFFECT_FILE_NAME = "stt_act_costdown_1";
    const string SE_FILE_NAME = "se_stt_act_costdown_1";

    public const int DEFAULT_UNION_BURST_COUNT = 10;

    public Skill_change_union_burst_count(SkillParameter skillPrm, string option) : base(skillPrm, option) { }

    public override VfxWithLoading Start(CallParameter parameter)
    {
        int gain_union_burst_count = this.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.gain_union_burst_count, -1);
        var vfx = VfxWithLoadingSequential.Create();
        foreach (BattleCardBase card in parameter.targetCards)
        {
            // This is applied even in virtual battles. A missing option gives -1, so the modifier
            // receives 1.
            card.SkillApplyInformation.GiveUnionBurstCount(new UnionBurstCountAddModifier(-gain_union_burst_count));

            if (card.HasUnionBurst)
            {
                if (card.IsPlayer || GameMgr.GetIns().IsAdminWatch)
                {
                    // Each card gets its own captured variable, so effects loaded for different
                    // cards stay separate.
                    GameObject effectGameObject = null;
                    vfx.RegisterToLoadingVfx(
                        new WaitLoadEffectAndSetSeVfx(EFFECT_FILE_NAME, SE_FILE_NAME,
                            (e) => { effectGameObject = e; }));
                    vfx.RegisterToMainVfx(new PlayEffectAndSeVfx(() => effectGameObject, card.BattleCardView.Transform));
                }
            }
        }
        return vfx;
    }

    public int GetGainUnionBurstCount()
    {
        // A missing option reads as 0 here.
        int gain_union_burst_count = this.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.gain_union_burst_count, 0);
        return gain_union_burst_count;
    }
}
