/*
 * Refreshes a card's attack labels in three places: the field label with colour, the hand label
 * and the hand parameter label. One refresher is built per place in the constructor, and Play runs
 * all three in enum order. The static colour pickers are shared with RefreshHealthVfx.
 */
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.View.Vfx
{

    /// <summary>
    /// 攻撃力のリフレッシュ演出はページ分割してここで実装する
    /// </summary>
    public class RefreshAttackVfx : VfxBase
    {
        /// <summary>
        /// Max counts the targets and sizes _refresh; a new target must go before it.
        /// </summary>
        private enum RefreshTarget
        {
            InField,
            InHand,
            InHandParam,
            Max
        }

        /// <summary>
        /// One slot per RefreshTarget value, filled by the constructor.
        /// </summary>
        RefreshCardParamBase[] _refresh = new RefreshCardParamBase[(int)RefreshTarget.Max];

        /// <summary>
        /// 事前条件
        /// </summary>
        /// <param name="targetCardView">対象カード</param>
        /// <param name="currentAtk">現在の攻撃力</param>
        /// <param name="baseAtk">基礎攻撃力</param>
        /// <param name="forceUpdate">強制更新</param>
        public RefreshAttackVfx(IBattleCardView targetCardView, int currentAtk,int baseAtk,  bool forceUpdate = false)
        {
            // Each lambda resolves its label when the refresher runs and returns null when the
            // template or hand parameter is missing. currentAtk is passed in the slot where
            // RefreshHealthVfx passes the max value.
            _refresh[(int)RefreshTarget.InField] = new RefreshCardParamScaleColor( 
                () => targetCardView.CardTemplate != null ? targetCardView.CardTemplate.AtkLabelTemp : null,
                currentAtk, currentAtk, baseAtk, forceUpdate, GetParameterTextColor, GetParameterAttackFrameColor);
            _refresh[(int)RefreshTarget.InHand] = new RefreshCardParamScale(
                () => targetCardView.CardTemplate != null ? targetCardView.CardTemplate.NormalAtkLabelTemp : null,
                currentAtk, forceUpdate);
            _refresh[(int) RefreshTarget.InHandParam] = new RefreshCardParamScale(
                () => targetCardView.HandParam != null ? targetCardView.HandParam._attackLabel : null,
                currentAtk, forceUpdate);
        }

        /// <summary>
        /// リフレッシュ実行
        /// </summary>
        public override void Play()
        {
            for (var i = 0;i < (int)RefreshTarget.Max; i++)
            {
                // Runs in order InField, InHand, InHandParam.
                _refresh[i].Exec();
            }
            IsEnd = true;
        }

        /// <summary>
        /// Checks run in order, so below max wins: base 3, current 5, max 5 gives the bless colour,
        /// while current 2, max 5 gives the passive colour even though it is also below base. Equal
        /// to base and max gives the default.
        /// </summary>
        public static UnityEngine.Color GetParameterTextColor(int baseValue, int currentValue, int maxValue)
        {
            if (currentValue < maxValue)
            {
                return Global.CARD_PASSIVE_COLOR;
            }

            if (currentValue > baseValue)
            {
                return Global.CARD_BLESS_EFFECT_COLOR;
            }

            if (currentValue < baseValue)
            {
                return Global.CARD_POWERDOWN_EFFECT_COLOR;
            }

            return Global.CARD_DEFAULT_COLOR;
        }

        /// <summary>
        /// Below max takes priority over below base; for example base 4, current 3, max 3 gives the
        /// less-than-base frame, and otherwise the attack frame.
        /// </summary>
        public static UnityEngine.Color GetParameterAttackFrameColor(int baseValue, int currentValue, int maxValue)
        {
            if (currentValue < maxValue)
            {
                return Global.CARD_LABEL_FRAME_LESS_THAN_MAX_COLOR;
            }

            if (currentValue < baseValue)
            {
                return Global.CARD_LABEL_FRAME_LESS_THAN_BASE_COLOR;
            }

            return Global.CARD_LABEL_FRAME_ATTACK_COLOR;
        }
    }
}
