/*
 * Changes each target card's super skybound art count through a negated modifier. For cards that
 * have a super skybound art and belong to the player, or that an admin is watching, it also queues
 * a cost-down effect and sound.
 */
using UnityEngine;
using Wizard.Battle.View.Vfx;

public class Skill_change_super_skybound_art_count : SkillBase
{
    const string EFFECT_FILE_NAME = "stt_act_costdown_1";
    const string SE_FILE_NAME = "se_stt_act_costdown_1";
    public const int DEFAULT_SUPER_SKYBOUND_ART_COUNT = 15;

    public Skill_change_super_skybound_art_count(SkillParameter skillPrm, string option) : base(skillPrm, option) { }

    public override VfxWithLoading Start(CallParameter parameter)
    {
        int gain_super_skybound_art_count = this.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.gain_super_skybound_art_count, -1);
        var vfx = VfxWithLoadingSequential.Create();
        foreach (BattleCardBase card in parameter.targetCards)
        {

            // Only the modifier is skipped in virtual battles; the effect below is still queued.
            if (!BattleManagerBase.GetIns().IsVirtualBattle)
            {
                card.SkillApplyInformation.GiveSuperSkyboundArtCount(new SuperSkyboundArtCountAddModifier(-gain_super_skybound_art_count));
            }

            if (card.HasSuperSkyboundArt)
            {
                if (card.IsPlayer || GameMgr.GetIns().IsAdminWatch)
                {
                    GameObject effectGameObject = null;
                    // The loading step stores the loaded object in the captured variable, and the
                    // main step reads it later through its lambda, so loading must finish before
                    // playback.
                    vfx.RegisterToLoadingVfx(
                        new WaitLoadEffectAndSetSeVfx(EFFECT_FILE_NAME, SE_FILE_NAME,
                            (e) => { effectGameObject = e; }));
                    vfx.RegisterToMainVfx(new PlayEffectAndSeVfx(() => effectGameObject, card.BattleCardView.Transform));
                }
            }
        }
        return vfx;
    }

    public int GetGainSkyboundArtCount()
    {
        // A missing option reads as 0 here but as -1 in Start.
        int gain_super_skybound_art_count = this.OptionValue.GetInt(SkillFilterCreator.ContentKeyword.gain_super_skybound_art_count, 0);
        return gain_super_skybound_art_count;
    }
}
