using System;
using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Mulligan
{
    /// <summary>
    /// The opening hand against the computer: three cards each; the player puts back the cards in
    /// AbandonList and draws as many, the computer keeps its hand.
    /// </summary>
    public class SingleMulliganMgr : IMulliganMgr
    {
        private MulliganInfoControl _mulliganInfo;
        private IPlayerView _view;
        private bool _isSubmitted;
        private readonly List<BattleCardBase> _firstDrawList = new List<BattleCardBase>();

        public Action OnSubmit { get; set; }
        public PlayerMulliganCtrl PlayerMlgCtrl { get; private set; }
        public OpponentMulliganCtrl OpponentMlgCtrl { get; private set; }

        /// <summary>Cards of the opening hand the player puts back.</summary>
        public List<BattleCardBase> AbandonList { get; private set; }

        public bool IsSubmitted { get { return _isSubmitted; } }
        public IList<BattleCardBase> FirstDrawList { get { return _firstDrawList; } }

        public SingleMulliganMgr()
        {
            AbandonList = new List<BattleCardBase>();
        }

        public VfxBase InitMulligan(MulliganInfoControl mulliganInfo, IPlayerView view)
        {
            _mulliganInfo = mulliganInfo;
            _view = view;
            var battleMgr = BattleManagerBase.GetIns();
            PlayerMlgCtrl = new PlayerMulliganCtrl(battleMgr.BattlePlayer, mulliganInfo, view);
            OpponentMlgCtrl = new OpponentMulliganCtrl(battleMgr.BattleEnemy);
            return NullVfx.GetInstance();
        }

        public MulliganInfoControl GetMulliganInfo()
        {
            return _mulliganInfo;
        }

        /// <summary>Both sides draw their opening hand from the top of their shuffled decks.</summary>
        public VfxBase MulliganStartDraw(bool firstAttack, SkillProcessor skillProcessor)
        {
            var battleMgr = BattleManagerBase.GetIns();
            _firstDrawList.Clear();
            _firstDrawList.AddRange(battleMgr.BattlePlayer.DrawCards(BattlePlayerBase.FIRST_HAND_COUNT));
            battleMgr.BattleEnemy.DrawCards(BattlePlayerBase.FIRST_HAND_COUNT);
            AbandonList.Clear();
            _isSubmitted = false;
            var sequence = SequentialVfxPlayer.Create(Array.Empty<VfxBase>());
            if (PlayerMlgCtrl != null)
            {
                sequence.Register(PlayerMlgCtrl.StartMulliganVfx(skillProcessor));
            }
            if (OpponentMlgCtrl != null)
            {
                sequence.Register(OpponentMlgCtrl.StartMulliganVfx(skillProcessor));
            }
            return sequence;
        }

        /// <summary>Deals the given deck positions to each side, as a replay or resume does.</summary>
        public VfxBase StartDeal(List<int> playerDealIdxList, List<int> oppoDealIdxList, SkillProcessor skillProcessor)
        {
            var battleMgr = BattleManagerBase.GetIns();
            Deal(battleMgr.BattlePlayer, playerDealIdxList);
            Deal(battleMgr.BattleEnemy, oppoDealIdxList);
            return NullVfx.GetInstance();
        }

        private static void Deal(BattlePlayerBase player, List<int> indexes)
        {
            var cards = indexes.Select(i => player.DeckCardList.FirstOrDefault(c => c.Index == i)).Where(c => c != null).ToList();
            player.MoveToHand(cards);
        }

        /// <summary>
        /// The player's choice is final: as many cards are drawn as are put back, then the put-back
        /// cards go into the deck at random places, so none of them comes straight back.
        /// </summary>
        public VfxBase Submit(BattleManagerBase m_BtlMgrIns)
        {
            if (_isSubmitted)
            {
                return NullVfx.GetInstance();
            }
            _isSubmitted = true;
            var player = m_BtlMgrIns.BattlePlayer;
            var chosen = PlayerMlgCtrl != null ? AbandonList.Union(PlayerMlgCtrl.AbandonList) : AbandonList;
            var abandon = chosen.Where(c => player.HandCardList.Contains(c)).Distinct().ToList();
            player.DrawCards(abandon.Count);
            player.MoveToDeck(abandon);
            AbandonList.Clear();
            player.CallRecordingMulligan(abandon, player.HandCardList.Select(c => c.Index).ToList());
            OnSubmit?.Invoke();
            return NullVfx.GetInstance();
        }

        public VfxBase EnemyChangeCardVfx(BattleManagerBase btlMgrIns)
        {
            return NullVfx.GetInstance();
        }

        public VfxBase CompleteMulligan(BattleManagerBase m_BtlMgrIns)
        {
            return m_BtlMgrIns.BattlePlayer.UpdateHandCardsCost(false);
        }

        public VfxBase RecoverMulligan(bool didPlayerSubmitMulligan, BattleManagerBase battleMgr)
        {
            _isSubmitted = didPlayerSubmitMulligan;
            return NullVfx.GetInstance();
        }
    }
}
