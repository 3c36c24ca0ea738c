/*
 * Keeps damage from taking its owner's life below the barrier amount. It never counts as a shield,
 * and Clone rebuilds it from the amount and damage type.
 */
using UnityEngine;

namespace Wizard
{
	public class AIDamageClippingLifeLowerLimitInfo : AIBarrierInfoBase
	{
		public override AIBarrierType BarrierType => AIBarrierType.DamageClippingLifeLowerLimit;

		public AIDamageClippingLifeLowerLimitInfo(int amount, AIDamageType damageType)
			: base(amount, damageType)
		{
			this.UpdateHash();
		}

		public override AIBarrierInfoBase Clone()
		{
			return new AIDamageClippingLifeLowerLimitInfo(base.BarrierAmount, base.DamageType);
		}

		public override bool IsShield()
		{
			return false;
		}

		protected override int CalcDamage(AIVirtualCard owner, int damage)
		{
			// Caps damage at life minus the floor, then clamps at zero: with life 10 and floor 3,
			// 9 damage becomes 7; with life 2, the same hit becomes 0.
			return Mathf.Max(Mathf.Min(damage, owner.Life - base.BarrierAmount), 0);
		}
	}
}
