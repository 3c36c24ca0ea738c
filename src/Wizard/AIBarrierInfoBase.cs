namespace Wizard
{
	/// <summary>
	/// A barrier on a card that changes the damage it takes of one kind.
	/// </summary>
	public abstract class AIBarrierInfoBase
	{
		public int BarrierAmount { get; protected set; }

		public AIDamageType DamageType { get; protected set; }

		public ulong Hash { get; private set; }

		public abstract AIBarrierType BarrierType { get; }

		protected AIBarrierInfoBase(int amount, AIDamageType damageType)
		{
			BarrierAmount = amount;
			DamageType = damageType;
		}

		public abstract AIBarrierInfoBase Clone();

		/// <summary>
		/// Whether the barrier is spent when it stops damage.
		/// </summary>
		public abstract bool IsShield();

		/// <summary>
		/// The damage left after the barrier.
		/// </summary>
		protected abstract int CalcDamage(AIVirtualCard owner, int damage);

		protected void UpdateHash()
		{
			Hash = (ulong)BarrierType * 1000003UL + (ulong)DamageType * 7919UL + (ulong)(BarrierAmount + 1000) * 31UL;
		}

		/// <summary>
		/// Whether the barrier works against damage of the kind.
		/// </summary>
		public bool IsTarget(AIDamageType damageType)
		{
			return DamageType == AIDamageType.All || DamageType == damageType;
		}

		/// <summary>
		/// The damage left after the barrier, for damage of the kind.
		/// </summary>
		public int ApplyDamage(AIVirtualCard owner, int damage, AIDamageType damageType)
		{
			return IsTarget(damageType) ? CalcDamage(owner, damage) : damage;
		}

		/// <summary>
		/// Weakens the barrier; true when nothing is left of it.
		/// </summary>
		public bool Deprive(int amount)
		{
			BarrierAmount -= amount;
			UpdateHash();
			return BarrierAmount <= 0;
		}
	}
}
