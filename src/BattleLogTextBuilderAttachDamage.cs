/*
 * Describes an attached damage skill. A damage option that mentions returned cards yields a fixed
 * line. Otherwise condition, timing, random phrase, target, damage, call count and, for buff text
 * only, pre-process text fill one template. Two exact placeholders swap the numeric damage for
 * fixed wording.
 */
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

public class BattleLogTextBuilderAttachDamage : BattleLogTextBuilderAttachSkill
{
    private const string OFFENCE_OF_ATTACKED_ENEMY = "{op.be_attacked.offense}";
    private const string OFFENSE_OF_DESTROYED_ALLY = "{me.destroyed_card.offense}";
    private const string RETURN_CARD_MULTIPLE      = "{both.return_card.count}";

	public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
	{
        // This is a substring match, so the placeholder selects the fixed line even inside a
        // longer damage expression.
        if (attachedSkill.OptionValue.GetOption(SkillFilterCreator.ContentKeyword.damage, null).Contains(RETURN_CARD_MULTIPLE))
            return SystemText.Get("BattleLog_0263");

        string _condition = _GetSkillCondition(attachedSkill, isBuffText);

        string _timing = _GetSkillTiming(attachedSkill, isBuffText);
        string _target = _GetSkillTarget(attachedSkill, isBuffText);
        var random = attachedSkill.ApplySelectFilter is SkillRandomSelectFilter ? SystemText.Get("BattleLog_0151") : string.Empty;

        string _damage = GetDamageValue(attachedSkill);
        string _count  = _GetSkillCallCount(attachedSkill);

        string _pre = isBuffText ? _GetSkillPreProcessText(attachedSkill) : string.Empty;

        return SystemText.Get("BattleLog_0089", _condition, _timing, random, _target, _damage, _count, _pre);
	}

    /// <summary>
    /// Uses exact equality, unlike the substring check above, so a damage option that embeds either
    /// placeholder in a longer expression falls through to the generic formatting.
    /// </summary>
    private string GetDamageValue(SkillBase attachedSkill)
    {
        string _damage = attachedSkill.OptionValue.GetOption(SkillFilterCreator.ContentKeyword.damage, null);

        if (_damage == OFFENCE_OF_ATTACKED_ENEMY)
            return SystemText.Get("BattleLog_0255");


        if (_damage == OFFENSE_OF_DESTROYED_ALLY)
            return SystemText.Get("BattleLog_0256");

        return _GetSkillOptionDamage(attachedSkill);

    }
}
