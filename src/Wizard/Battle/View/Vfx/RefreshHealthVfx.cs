/*
 * Refreshes a card's life labels in three places: the field label with colour, the hand label and
 * the hand parameter label. A refresher is built per place, either from explicit values or from
 * the player's class card. Play runs all three in enum order. The text colour comes from
 * RefreshAttackVfx and the frame colour from GetParameterHealthFrameColor.
 */
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View.Vfx
{

    /// <summary>
    /// 体力パラメータのリフレッシュ演出はページ分割してここで実装する
    /// </summary>
    public class RefreshHealthVfx : VfxBase
    {
        /// <summary>
        /// Max counts the targets and sizes _refresh.
        /// </summary>
        private enum RefreshTarget
        {
            InField,
            InHand,
            InHandParam,
            Max
        }

        RefreshCardParamBase[] _refresh = new RefreshCardParamBase[(int)RefreshTarget.Max];

        /// <summary>
        /// 事前条件
        /// </summary>
        /// <param name="_targetCardView">対象カード</param>
        /// <param name="_currentHealth">現在の体力</param>
        /// <param name="_maxHealth">最大体力</param>
        /// <param name="_baseHealth">基底体力</param>
        public RefreshHealthVfx(IBattleCardView _targetCardView, int _currentHealth, int _maxHealth, int _baseHealth)
        {
            CreateRefresh(_targetCardView, _currentHealth, _maxHealth, _baseHealth);
        }

        /// <summary>
        /// Uses the player's class card: current Life, MaxLife and BaseMaxLife.
        /// </summary>
        public RefreshHealthVfx(BattlePlayerBase battlePlayer)
        {
            var classCard = battlePlayer.Class;

            CreateRefresh(
                classCard.BattleCardView,
                classCard.Life,
                classCard.MaxLife,
                classCard.BaseMaxLife);
        }

        private void CreateRefresh(IBattleCardView view,
            int newLife, int maxLife, int baseLife)
        {
            // The field label gets current, max and base life, no forced update, and the shared
            // text colour. Labels resolve when Exec runs and are null without a template or hand
            // parameter.
            _refresh[(int)RefreshTarget.InField] = new RefreshCardParamScaleColor(
                () => view.CardTemplate != null ? view.CardTemplate.LifeLabelTemp : null,
                newLife, maxLife, baseLife, false, RefreshAttackVfx.GetParameterTextColor, GetParameterHealthFrameColor);
            // The hand labels get only the new life, with no colour and no forced update.
            _refresh[(int)RefreshTarget.InHand] = new RefreshCardParamScale(
                () => view.CardTemplate != null ? view.CardTemplate.NormalLifeLabelTemp : null, newLife);
            _refresh[(int)RefreshTarget.InHandParam] = new RefreshCardParamScale(
                () => view.HandParam != null ? view.HandParam._lifeLabel : null, newLife);
        }

        /// <summary>
        /// リフレッシュ実行
        /// </summary>
        public override void Play()
        {
            for (var i = 0; i < (int)RefreshTarget.Max; i++)
            {
                // Runs in order InField, InHand, InHandParam.
                _refresh[i].Exec();
            }
            IsEnd = true;
        }

        /// <summary>
        /// Below max wins over below base: current 4, max 6, base 8 gives the less-than-max frame,
        /// current 6, max 6, base 8 gives the less-than-base frame, and otherwise the health frame.
        /// </summary>
        public static UnityEngine.Color GetParameterHealthFrameColor(int baseValue, int currentValue, int maxValue)
        {
            if (currentValue < maxValue)
            {
                return Global.CARD_LABEL_FRAME_LESS_THAN_MAX_COLOR;
            }

            if (currentValue < baseValue)
            {
                return Global.CARD_LABEL_FRAME_LESS_THAN_BASE_COLOR;
            }

            return Global.CARD_LABEL_FRAME_HEALTH_COLOR;
        }
    }
}
