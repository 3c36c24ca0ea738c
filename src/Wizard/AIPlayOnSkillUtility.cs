/*
 * Adds up the damage that a card's when-played damage skills deal to the card's own leader. A
 * skill counts when its target text contains both "character=me" and "class". The result is 0 when
 * the card, its skills, its player or the player's leader is missing.
 */
namespace Wizard
{
	public static class AIPlayOnSkillUtility
	{
		/// <summary>
		/// The life the card's fanfare takes from its own leader.
		/// </summary>
		public static int GetLifePenaltyOnPlay(BattleCardBase card, EnemyAI ai)
		{
			if (card == null || card.Skills == null || card.SelfBattlePlayer == null || card.SelfBattlePlayer.Class == null)
			{
				return 0;
			}
			int penalty = 0;
			foreach (SkillBase skill in card.Skills)
			{
				var damage = skill as Skill_damage;
				if (damage == null || !skill.IsWhenPlaySkill || skill.SkillPrm.buildInfo == null)
				{
					continue;
				}
				// A null target text is read as empty, so such a skill never counts.
				string target = skill.SkillPrm.buildInfo._target ?? string.Empty;
				if (target.Contains("character=me") && target.Contains("class"))
				{
					penalty += damage.CalcDamage(card.SelfBattlePlayer.Class);
				}
			}
			return penalty;
		}
	}
}
