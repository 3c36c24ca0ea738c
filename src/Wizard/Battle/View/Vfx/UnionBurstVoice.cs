/*
 * Sets the voice index fields inherited from PlaySkillVoiceBase to the nine values used for union
 * burst. It checks activation by passing the card's HasUnionBurst flag and UnionBurstCount to the
 * base CheckSkillActivation.
 */
using System;

namespace Wizard.Battle.View.Vfx
{
    /// <summary>
    /// ユニオンバーストのボイス
    /// </summary>
    public class UnionBurstVoice : PlaySkillVoiceBase
    {
        public UnionBurstVoice(IBattleCardView cardView) : base(cardView)
        {
            //ユニオンバーストで使用するボイスのインデックスを初期化
            _playVoiceIndex = 9;
            _shortVoiceIndex60 = 4;
            _normalVoiceIndex60 = 3;
            _shortVoiceIndex = 2;
            _normalVoiceIndex = 1;
            _shortVoiceIndex60Directly = 8;
            _normalVoiceIndex60Directly = 7;
            _shortVoiceIndexDirectly = 6;
            _normalVoiceIndexDirectly = 5;
        }

        /// <summary>
        /// スキルが発動するかチェック
        /// </summary>
        /// <returns></returns>
        public Boolean CheckSkillActivation()
        {
            // Reads both values from the card view's current CardInfo at call time.
            return CheckSkillActivation(_cardView.CardInfo.HasUnionBurst, _cardView.CardInfo.SkillApplyInformation.UnionBurstCount);
        }
    }
}
