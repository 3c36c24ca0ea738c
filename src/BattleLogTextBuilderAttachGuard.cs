/*
 * Describes an attached guard skill. A guard on the owner's own card returns a fixed line early.
 * Otherwise, one template is filled with the timing, an optional random phrase, the player side
 * chosen by the battle-player filter, the specific cards and the in-play location.
 */
using UnityEngine;
using Wizard;
using Wizard.Battle.UI;

public class BattleLogTextBuilderAttachGuard : BattleLogTextBuilderAttachSkill
{
	public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
	{
		if(attachedSkill.ApplyingTargetFilter is SkillTargetSelfFilter) {
			return SystemText.Get("BattleLog_0007");
		}
		string timing = _GetSkillTiming(attachedSkill, isBuffText);
		var random = attachedSkill.ApplySelectFilter is SkillRandomSelectFilter ? SystemText.Get("BattleLog_0151") : string.Empty;
		// An opponent filter gives the op keyword, and anything else, including no filter, gives
		// me; the keyword is then converted into the character text.
		string character = _ConvertSkillConditionCharacter(attachedSkill.ApplyBattlePlayerFilter is OpponentBattlePlayerFilter ? ContentKeywordExt.ToStringCustom(SkillFilterCreator.ContentKeyword.op) :
		                                                                                      ContentKeywordExt.ToStringCustom(SkillFilterCreator.ContentKeyword.me));
		string card = _GetSpecificCard(attachedSkill, isBuffText, true);
		string location = BattleLogUtility.GetPlayerAndPlace(attachedSkill, SkillFilterCreator.ContentKeyword.inplay);
		return SystemText.Get("BattleLog_0233", timing, random, character, card, location);
	}
}
