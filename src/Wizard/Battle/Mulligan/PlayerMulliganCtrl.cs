using Wizard.Battle.View;

namespace Wizard.Battle.Mulligan
{
    /// <summary>The user's side of the mulligan.</summary>
    public class PlayerMulliganCtrl : MulliganCtrlBase
    {
        protected readonly IPlayerView _view;
        /// <summary>True once the opening hand lies in place and cards can be picked.</summary>
        protected bool _isSetOnCard;

        public PlayerMulliganCtrl(BattlePlayerBase player, MulliganInfoControl mulliganInfo, IPlayerView view)
            : base(player, mulliganInfo)
        {
            _view = view;
            MulliganView = new MulliganViewBase(mulliganInfo != null ? mulliganInfo.GetKeepZonePlayer() : null, mulliganInfo);
        }

        /// <summary>How the opening hand lies on the mulligan screen.</summary>
        public MulliganViewBase MulliganView { get; private set; }

        public bool IsSetOnCard { get { return _isSetOnCard; } }

        public override View.Vfx.VfxBase StartMulliganVfx(SkillProcessor skillProcessor)
        {
            var vfx = base.StartMulliganVfx(skillProcessor);
            if (GetMulliganInfo() != null)
            {
                // the mulligan's screen opens once the opening hand is drawn
                vfx = View.Vfx.SequentialVfxPlayer.Create(vfx, View.Vfx.InstantVfx.Create(GetMulliganInfo().ShowMulliganUI));
            }
            if (MulliganView.KeepZone == null)
            {
                _isSetOnCard = true;
                return vfx;
            }
            return View.Vfx.SequentialVfxPlayer.Create(vfx, MulliganView.SortFirstDrawsToKeepZone(_firstDrawList), View.Vfx.InstantVfx.Create(() => _isSetOnCard = true));
        }
    }
}
