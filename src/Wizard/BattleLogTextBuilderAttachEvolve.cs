/*
 * Returns one fixed localized battle log text for an attached evolve skill, ignoring the skill and
 * both flags.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Wizard
{
	public class BattleLogTextBuilderAttachEvolve : BattleLogTextBuilderAttachSkill
	{
		public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
		{
			return SystemText.Get("BattleLog_0258");
		}
	}

}
