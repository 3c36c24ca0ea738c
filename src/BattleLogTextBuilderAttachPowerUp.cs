/*
 * Describes an attached power-up skill. If either additive offense or life is non-zero, both are
 * formatted as buff values and shown with the condition, random phrase and card cost detail.
 * Otherwise the multiply options are shown together with the period text.
 */
using UnityEngine;
using Wizard.Battle.UI;
using Wizard;

public class BattleLogTextBuilderAttachPowerUp : BattleLogTextBuilderAttachSkill
{
	public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
	{
		string period = _GetSkillPeriod(attachedSkill, isNow);
		string _timing = _GetSkillTiming(attachedSkill, isBuffText);
		string _target = _GetSkillTarget(attachedSkill, isBuffText);
		string _offense = _GetSkillOptionAddOffense(attachedSkill);
		string _life = _GetSkillOptionAddLife(attachedSkill);
        string random = attachedSkill.ApplySelectFilter is SkillRandomSelectFilter ? SystemText.Get("BattleLog_0151") : "";
        // The helpers return text, so "0" for both values means there is no additive change to
        // report.
        if (_offense != "0" || _life != "0")
        {
            var _condition = _GetSkillCondition(attachedSkill, isBuffText);
            // The parsed numbers are formatted and written back into _offense and _life through
            // the ref arguments.
            BattleLogUtility.GetBuffValueStringFormatted(int.Parse(_offense), int.Parse(_life), ref _offense, ref _life, false, false);
            var cardSpecificInformation = _GetSpecificCardCostInformation(attachedSkill, true);
            // ログがデバッグ文字列のように表示されるため削除
            if (cardSpecificInformation != string.Empty && false == isBuffText)
            {
                cardSpecificInformation = SystemText.Get("BattleLog_0225");
            }
            return SystemText.Get("BattleLog_0119", _timing, _target, _offense, _life, _condition, random, cardSpecificInformation);
		}
		_offense = _GetSkillOptionMultiplyOffense(attachedSkill);
		_life = _GetSkillOptionMultiplyLife(attachedSkill);
		return SystemText.Get("BattleLog_0090", period, _timing, _target, _offense, _life);
	}
}
