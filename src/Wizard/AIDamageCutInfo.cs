/*
 * Subtracts a fixed amount from each hit of damage; it is not counted as a shield.
 */
using UnityEngine;

namespace Wizard
{
	public class AIDamageCutInfo : AIBarrierInfoBase
	{
		public override AIBarrierType BarrierType => AIBarrierType.DamageCut;

		public AIDamageCutInfo(int amount, AIDamageType damageType)
			: base(amount, damageType)
		{
			this.UpdateHash();
		}

		public override AIBarrierInfoBase Clone()
		{
			return new AIDamageCutInfo(base.BarrierAmount, base.DamageType);
		}

		public override bool IsShield()
		{
			return false;
		}

		protected override int CalcDamage(AIVirtualCard owner, int damage)
		{
			// This is a flat reduction floored at zero: amount 3 turns 5 damage into 2 and 2
			// damage into 0.
			return Mathf.Max(0, damage - base.BarrierAmount);
		}
	}
}
