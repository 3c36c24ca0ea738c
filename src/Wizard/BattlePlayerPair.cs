namespace Wizard
{
    /// <summary>A side together with the other side, as the battle passes them to its steps.</summary>
    public class BattlePlayerPair : BattlePlayerReadOnlyInfoPair
    {
        public BattlePlayerBase Self { get; private set; }
        public BattlePlayerBase Opponent { get; private set; }

        public BattlePlayerPair(BattlePlayerBase self, BattlePlayerBase opponent) : base(self, opponent)
        {
            Self = self;
            Opponent = opponent;
        }
    }
}
