namespace Wizard.Battle.Mulligan
{
    /// <summary>The other side's mulligan, as the user sees it.</summary>
    public class OpponentMulliganCtrl : MulliganCtrlBase
    {
        /// <summary>Whether a mark shows on the cards the other side puts back.</summary>
        protected readonly bool _isUseExchangeMark;
        /// <summary>Whether the other side's opening hand is shown face down.</summary>
        protected bool _isHideCard = true;

        public OpponentMulliganCtrl(BattlePlayerBase opponent, MulliganInfoControl mulliganInfo, bool isUseExchangeMark)
            : base(opponent, mulliganInfo)
        {
            _isUseExchangeMark = isUseExchangeMark;
        }
    }
}
