namespace Wizard
{
	/// <summary>
	/// A barrier that stops damage of at least its amount (up to the range) entirely.
	/// </summary>
	public class AIDamageClippingInfo : AIBarrierInfoBase
	{
		public int ClippingRange { get; private set; }

		public override AIBarrierType BarrierType => AIBarrierType.DamageClipping;

		public AIDamageClippingInfo(int amount, int range, AIDamageType damageType)
			: base(amount, damageType)
		{
			ClippingRange = range;
			UpdateHash();
		}

		public override AIBarrierInfoBase Clone()
		{
			return new AIDamageClippingInfo(BarrierAmount, ClippingRange, DamageType);
		}

		public override bool IsShield()
		{
			return true;
		}

		protected override int CalcDamage(AIVirtualCard owner, int damage)
		{
			return (damage >= BarrierAmount && damage <= ClippingRange) ? 0 : damage;
		}
	}
}
