using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Mulligan
{
    /// <summary>
    /// The user's side of the mulligan: the opening hand drawn, and the cards chosen to put back.
    /// </summary>
    public class PlayerMulliganCtrl
    {
        protected readonly BattlePlayerBase _player;
        protected readonly MulliganInfoControl _mulliganInfo;
        protected readonly IPlayerView _view;
        protected readonly List<BattleCardBase> _firstDrawList = new List<BattleCardBase>();
        protected readonly List<BattleCardBase> _abandonList = new List<BattleCardBase>();
        protected bool _isSetOnCard;

        public PlayerMulliganCtrl(BattlePlayerBase player, MulliganInfoControl mulliganInfo, IPlayerView view)
        {
            _player = player;
            _mulliganInfo = mulliganInfo;
            _view = view;
        }

        public MulliganInfoControl GetMulliganInfo()
        {
            return _mulliganInfo;
        }

        public List<BattleCardBase> GetFirstDrawList()
        {
            return _firstDrawList;
        }

        public IList<BattleCardBase> AbandonList { get { return _abandonList; } }

        /// <summary>The opening hand is what the side holds when the mulligan starts.</summary>
        protected VfxBase DrawFirstMulliganCard()
        {
            _firstDrawList.Clear();
            _firstDrawList.AddRange(_player.HandCardList);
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
            _isSetOnCard = true;
            return vfx;
        }

        /// <summary>Marks a card of the opening hand to be put back; a second call takes the mark off.</summary>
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

        /// <summary>The cards of the opening hand that stay.</summary>
        public IEnumerable<BattleCardBase> KeepList { get { return _firstDrawList.Where(c => !_abandonList.Contains(c)); } }
    }
}
