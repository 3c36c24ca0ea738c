using Wizard.Battle;

namespace Wizard
{
    /// <summary>
    /// One side's read-only view together with the other side's, as skill conditions see them.
    /// </summary>
    public class BattlePlayerReadOnlyInfoPair
    {
        public IBattlePlayerReadOnlyInfo ReadOnlySelf { get; private set; }
        public IBattlePlayerReadOnlyInfo ReadOnlyOpponent { get; private set; }

        public BattlePlayerReadOnlyInfoPair(IBattlePlayerReadOnlyInfo self, IBattlePlayerReadOnlyInfo opponent)
        {
            ReadOnlySelf = self;
            ReadOnlyOpponent = opponent;
        }
    }
}
