/*
 * Changes the skybound art count of each target card by attaching a modifier, which is skipped in
 * virtual battles, and returns a sequential effect with nothing registered.
 */
using UnityEngine;
using Wizard.Battle.View.Vfx;

public class Skill_change_skybound_art_count : SkillBase
{
    const string EFFECT_FILE_NAME = "stt_act_costdown_1";
    const string SE_FILE_NAME = "se_stt_act_costdown_1";

    public const int DEFAULT_SKYBOUND_ART_COUNT = 10;


    public Skill_change_skybound_art_count(SkillParameter skillPrm, string option) : base(skillPrm, option) { }

    public override VfxWithLoading Start(CallParameter parameter)
    {
        int gain_skybound_art_count = this.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.gain_skybound_art_count, -1);
        var vfx = VfxWithLoadingSequential.Create();
        foreach (BattleCardBase card in parameter.targetCards)
        {
            if (!BattleManagerBase.GetIns().IsVirtualBattle)
            {
                // The modifier receives the negated option, so a gain of 2 becomes -2. With the
                // option missing, Start uses -1 and passes 1.
                card.SkillApplyInformation.GiveSkyboundArtCount(new SkyboundArtCountAddModifier(-gain_skybound_art_count));
            }
        }
        return vfx;
    }

    public int GetGainSkyboundArtCount()
    {
        // Unlike Start, this reads a missing option as 0.
        int gain_skybound_art_count = this.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.gain_skybound_art_count, 0);
        return gain_skybound_art_count;
    }
}
