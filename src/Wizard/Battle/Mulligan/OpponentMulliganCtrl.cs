using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Mulligan
{
    /// <summary>
    /// The other side's mulligan as the user sees it: its opening hand and, once it has swapped,
    /// the indexes of the cards it holds after.
    /// </summary>
    public class OpponentMulliganCtrl
    {
        protected readonly BattlePlayerBase _opponent;
        protected readonly List<BattleCardBase> _firstDrawList = new List<BattleCardBase>();

        public OpponentMulliganCtrl(BattlePlayerBase opponent)
        {
            _opponent = opponent;
        }

        public List<BattleCardBase> GetFirstDrawList()
        {
            return _firstDrawList;
        }

        public virtual VfxBase StartMulliganVfx(SkillProcessor skillProcessor)
        {
            _firstDrawList.Clear();
            _firstDrawList.AddRange(_opponent.HandCardList);
            return NullVfx.GetInstance();
        }

        /// <summary>The indexes of the cards the side holds now, after its swap.</summary>
        public int[] GetMulliganAfterCardIndexList()
        {
            return _opponent.HandCardList.Select(c => c.Index).ToArray();
        }
    }
}
