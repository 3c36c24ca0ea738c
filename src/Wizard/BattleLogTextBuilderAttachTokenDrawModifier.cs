/*
 * Builds a token draw modifier from the skill, then logs the target card's name together with the
 * modifier's multiply count.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;


namespace Wizard
{
	public class BattleLogTextBuilderAttachTokenDrawModifier : BattleLogTextBuilderAttachSkill
	{
		public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
		{
			TokenDrawModifier tokenDrawModifier = (attachedSkill as Skill_token_draw_modifier).CreateTokenDrawModifier();
			string cardName = CardMaster.GetInstanceForBattle().GetCardParameterFromId(tokenDrawModifier.CardId).CardName;
			// The count goes through its own template first, and that result is the second
			// argument of the outer template.
			return SystemText.Get("BattleLog_0253", cardName, SystemText.Get("BattleLog_0041", tokenDrawModifier.MultiplyCount.ToString()));
		}
	}
}
