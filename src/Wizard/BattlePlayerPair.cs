namespace Wizard
{
	/// <summary>
	/// One side of the battle as "self" and the other as "opponent", for the skills and the AI.
	/// </summary>
	public class BattlePlayerPair : BattlePlayerReadOnlyInfoPair
	{
		public BattlePlayerBase Self { get; private set; }
		public BattlePlayerBase Opponent { get; private set; }

		public BattlePlayerPair(BattlePlayerBase self, BattlePlayerBase opponent)
			: base(self, opponent)
		{
			Self = self;
			Opponent = opponent;
		}

		/// <summary>
		/// The pair a simulation starts from. The battle sides are shared: simulations act on the
		/// virtual field built from them and never on the sides themselves.
		/// </summary>
		public BattlePlayerPair VirtualClone(CloneActualFlags flags)
		{
			return new BattlePlayerPair(Self, Opponent);
		}
	}
}
