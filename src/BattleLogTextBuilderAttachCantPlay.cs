/*
 * Builds the battle log text for attaching an unplayable state, with the skill's period filled
 * into one template.
 */
using UnityEngine;
using UnityEngine.Events;
using Wizard;

/// <summary>プレイ不可をつける時</summary>
public class BattleLogTextBuilderAttachCantPlay : BattleLogTextBuilderAttachSkill
{
	/// <summary>バフが付いた時の文章を作成。個別で実装する</summary>
	override public string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
	{
		// isBuffText is ignored; only the period, resolved with isNow, changes the output.
		string period = _GetSkillPeriod(attachedSkill, isNow);
		return SystemText.Get( "BattleLog_0104" , period);
	}
}
