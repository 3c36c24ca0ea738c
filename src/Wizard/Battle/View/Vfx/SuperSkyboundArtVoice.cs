/*
 * Voice picker for the SuperSkyboundArt skill. It mirrors SkyboundArtVoice with every index ten
 * higher (21 to 29) and checks activation against HasSuperSkyboundArt and SuperSkyboundArtCount.
 */
namespace Wizard.Battle.View.Vfx
{
    public class SuperSkyboundArtVoice : PlaySkillVoiceBase
    {
        public SuperSkyboundArtVoice(IBattleCardView cardView) : base(cardView)
        {
            _playVoiceIndex = 29;
            _shortVoiceIndex60 = 24;
            _normalVoiceIndex60 = 23;
            _shortVoiceIndex = 22;
            _normalVoiceIndex = 21;
            _shortVoiceIndex60Directly = 28;
            _normalVoiceIndex60Directly = 27;
            _shortVoiceIndexDirectly = 26;
            _normalVoiceIndexDirectly = 25;
        }

        public bool CheckSkillActivation()
        {
            return CheckSkillActivation(_cardView.CardInfo.HasSuperSkyboundArt, _cardView.CardInfo.SkillApplyInformation.SuperSkyboundArtCount);
        }
    }
}
