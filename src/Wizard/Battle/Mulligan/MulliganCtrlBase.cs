using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Mulligan
{
    /// <summary>
    /// One side's mulligan: the opening hand drawn, the cards marked to put back, and the swap that
    /// draws as many new cards and returns the marked ones to the deck. How it looks is left to
    /// the view's controls.
    /// </summary>
    public abstract class MulliganCtrlBase
    {
        protected readonly BattlePlayerBase _player;
        protected readonly MulliganInfoControl _mulliganInfo;
        protected readonly List<BattleCardBase> _firstDrawList = new List<BattleCardBase>();
        protected readonly List<BattleCardBase> _abandonList = new List<BattleCardBase>();
        private List<int> _mulliganAfterCardIndexList = new List<int>();

        protected MulliganCtrlBase(BattlePlayerBase player, MulliganInfoControl mulliganInfo)
        {
            _player = player;
            _mulliganInfo = mulliganInfo;
        }

        public MulliganInfoControl GetMulliganInfo()
        {
            return _mulliganInfo;
        }

        public List<BattleCardBase> GetFirstDrawList()
        {
            return _firstDrawList;
        }

        /// <summary>The cards marked to put back.</summary>
        public List<BattleCardBase> AbandonList { get { return _abandonList; } }

        /// <summary>Draws the opening hand from the top of the deck.</summary>
        public VfxBase DrawFirstMulliganCard()
        {
            if (_firstDrawList.Count == 0)
            {
                _firstDrawList.AddRange(_player.DrawCards(BattlePlayerBase.FIRST_HAND_COUNT));
            }
            foreach (var card in _firstDrawList)
            {
                card.SetOnDraw(true);
            }
            return NullVfx.GetInstance();
        }

        public virtual VfxBase StartMulliganVfx(SkillProcessor skillProcessor)
        {
            var vfx = DrawFirstMulliganCard();
            foreach (var card in _firstDrawList)
            {
                card.SetOnDraw(false);
            }
            return vfx;
        }

        /// <summary>Marks a card of the opening hand to put back; a second call takes the mark off.</summary>
        public void RegisterAbandonCard(BattleCardBase card)
        {
            if (!_firstDrawList.Contains(card))
            {
                return;
            }
            if (!_abandonList.Remove(card))
            {
                _abandonList.Add(card);
            }
        }

        /// <summary>The marked cards, and where each is in the opening hand.</summary>
        public void GetAbandonCardList(BattleManagerBase battleMgr, ref List<BattleCardBase> changeCardList, ref List<int> abandonPosIndex)
        {
            changeCardList = _firstDrawList.Where(c => _abandonList.Contains(c) && _player.HandCardList.Contains(c)).ToList();
            abandonPosIndex = changeCardList.Select(c => _firstDrawList.IndexOf(c)).ToList();
        }

        /// <summary>
        /// Swaps the marked cards: as many are drawn as are put back, each new card taking the place
        /// of the one it replaces; then the put-back cards go into the deck at random places, so
        /// none of them comes straight back.
        /// </summary>
        public VfxBase SubmitMulliganVfx(List<BattleCardBase> changeCardList)
        {
            var newList = new Dictionary<int, BattleCardBase>();
            var drawn = _player.DrawCards(changeCardList.Count);
            for (int i = 0; i < drawn.Count; i++)
            {
                int index = _firstDrawList.IndexOf(changeCardList[i]);
                newList[index] = drawn[i];
                _firstDrawList[index] = drawn[i];
            }
            _player.MoveToDeck(changeCardList);
            _abandonList.Clear();
            _mulliganAfterCardIndexList = _player.HandCardList.Select(c => c.Index).ToList();
            return _MulliganSwap(newList, changeCardList);
        }

        /// <summary>How the swap looks: the new cards come to the places of the old ones.</summary>
        protected virtual VfxBase _MulliganSwap(IDictionary<int, BattleCardBase> newList, IList<BattleCardBase> oldList)
        {
            return _CardSwapAndMoveToStaticPositionVfx(newList, oldList, _player.IsPlayer, false);
        }

        protected VfxBase _CardSwapAndMoveToStaticPositionVfx(IDictionary<int, BattleCardBase> newList, IList<BattleCardBase> oldList, bool isPlayer, bool isAbandon)
        {
            var sequence = SequentialVfxPlayer.Create();
            foreach (var pair in newList)
            {
                sequence.Register(MoveCardToStaticPosition(pair.Value, pair.Key, isAbandon));
            }
            return sequence;
        }

        /// <summary>Moves a card to its place in the keep row (or the put-back row).</summary>
        public virtual VfxBase MoveCardToStaticPosition(BattleCardBase card, int index, bool isAbandon)
        {
            return NullVfx.GetInstance();
        }

        public void SetMulliganAfterCardIndexList(List<int> list)
        {
            _mulliganAfterCardIndexList = new List<int>(list);
        }

        /// <summary>The indexes of the cards the side holds after its swap.</summary>
        public int[] GetMulliganAfterCardIndexList()
        {
            return _mulliganAfterCardIndexList.ToArray();
        }
    }
}
