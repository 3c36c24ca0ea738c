/*
 * Maps script token arguments onto damage and barrier types. Any argument not listed falls back to
 * AIDamageType.All, which Deprive treats as matching every barrier, or to AIBarrierType.None.
 */
namespace Wizard
{
	/// <summary>
	/// Reads the keywords of barrier tags.
	/// </summary>
	public static class AIDamageCutAndClippingUtility
	{
		public static AIDamageType ConvertDamageTypeArgument(AIScriptTokenArgType argType)
		{
			switch (argType)
			{
			case AIScriptTokenArgType.SKILL_DAMAGE:
				return AIDamageType.Skill;
			case AIScriptTokenArgType.SPELL:
				return AIDamageType.Spell;
			case AIScriptTokenArgType.ATTACKER:
				return AIDamageType.Attack;
			default:
				return AIDamageType.All;
			}
		}

		public static AIBarrierType ConvertBarrierTypeArgument(AIScriptTokenArgType argType)
		{
			switch (argType)
			{
			case AIScriptTokenArgType.DAMAGE_CUT:
				return AIBarrierType.DamageCut;
			case AIScriptTokenArgType.DAMAGE_CLIP:
				return AIBarrierType.DamageClipping;
			default:
				return AIBarrierType.None;
			}
		}
	}
}
