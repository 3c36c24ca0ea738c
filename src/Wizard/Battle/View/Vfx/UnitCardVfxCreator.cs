/*
 * Supplies unit-specific effects for one card view on top of CardVfxCreatorBase. These cover
 * destruction of an in-play card, the unit mask, and the Heavenly Aegis start and stop effects.
 * Damage runs the base damage effect followed by a pause.
 */
using Wizard.Battle.Resource;

namespace Wizard.Battle.View.Vfx
{
	public class UnitCardVfxCreator : CardVfxCreatorBase
	{
		public UnitCardVfxCreator(bool isPlayer, IBattleCardView battleCardView, IBattleResourceMgr resourceMgr) : base(isPlayer, battleCardView, resourceMgr)
		{
		}

		public override VfxBase CreateDestroy(BattleCardBase.DeathTypeInformation deathTypes, BattlePlayerBase battlePlayerBase)
		{
            return new DestroyInPlayCardVfx(_battleCardView,deathTypes, battlePlayerBase, _resourceMgr);
		}

		public override VfxBase CreateDamage(int damage, int currentHealth, int maxHealth, int baseHealth, bool isReflectedDamage, bool isSkillDamage)
		{
			var fallVfx = base.CreateDamage(damage, currentHealth, maxHealth, baseHealth, isReflectedDamage, isSkillDamage);
			// Combat damage waits 0.5 s after the base effect; skill damage waits 0 s, so with
			// isSkillDamage true the sequence moves straight on.
			var waitVfx = WaitVfx.Create(isSkillDamage ? 0 : 0.5f);

			return SequentialVfxPlayer.Create(fallVfx, waitVfx);
		}

		public override VfxBase CreateMaskCardInPlay()
		{
			return new NormalUnitMaskCardInPlayVfx(_battleCardView);
		}
		public override VfxBase CreateHeavenlyAegisStart()
		{
			return new HeavenlyAegisStartVfx(_battleCardView);
		}

		public override VfxBase CreateHeavenlyAegisStop()
		{
			return new HeavenlyAegisStopVfx(_battleCardView);
		}
	}
}
