/// <summary>
/// Records a damage amount together with the skill that caused it, and classifies the source. A
/// null skill means battle damage; otherwise the kind of the skill's owner card decides the result.
/// </summary>
public class DamageInfo
	{
		public const string DAMAGE_BATTLE = "battle";
		public const string DAMAGE_UNIT = "unit";
		public const string DAMAGE_SPELL = "spell";
		public const string DAMAGE_FIELD = "field";

		public SkillBase Skill { get; private set; }
		public int Damage { get; private set; }

		public DamageInfo(SkillBase skill, int damage)
		{
			Skill = skill;
			Damage = damage;
		}

		public string DamageKind
		{
			get 
			{
				if (Skill == null) 
				{
					return DAMAGE_BATTLE;
				}

				// The checks run in order unit, spell, field, so a card that reports more than one
				// kind gets the first match.
				if (Skill.SkillPrm.ownerCard.IsUnit)
				{
					return DAMAGE_UNIT;
				}
				if (Skill.SkillPrm.ownerCard.IsSpell)
				{
					return DAMAGE_SPELL;
				}
				if (Skill.SkillPrm.ownerCard.IsField)
				{
					return DAMAGE_FIELD;
				}

				// An owner card that is none of unit, spell or field yields an empty string.
				return "";
			}
		}
	}
