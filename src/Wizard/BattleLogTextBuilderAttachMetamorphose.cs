/*
 * Returns an empty string when the metamorphosis state is attached, so no log text is built for
 * it.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Wizard
{
	/// <summary>変容状態の時</summary>
	public class BattleLogTextBuilderAttachMetamorphose : BattleLogTextBuilderAttachSkill
	{
		public override string BuildTextAttachSkill(SkillBase attachedSkill, bool isBuffText, bool isNow)
		{
			return string.Empty;
		}

	}

}
