/*
 * Voice picker for the SkyboundArt skill. It sets voice indices 11 to 19 for the base lookup and
 * checks activation against the card's HasSkyboundArt flag and SkyboundArtCount.
 */
namespace Wizard.Battle.View.Vfx
{
    public class SkyboundArtVoice : PlaySkillVoiceBase
    {
        public SkyboundArtVoice(IBattleCardView cardView) : base(cardView)
        {
            _playVoiceIndex = 19;
            _shortVoiceIndex60 = 14;
            _normalVoiceIndex60 = 13;
            _shortVoiceIndex = 12;
            _normalVoiceIndex = 11;
            _shortVoiceIndex60Directly = 18;
            _normalVoiceIndex60Directly = 17;
            _shortVoiceIndexDirectly = 16;
            _normalVoiceIndexDirectly = 15;
        }

        public bool CheckSkillActivation()
        {
            // Becomes true once the owner's turn reaches SkyboundArtCount, provided the card has
            // the skill and fanfare is not blocked.
            return CheckSkillActivation(_cardView.CardInfo.HasSkyboundArt, _cardView.CardInfo.SkillApplyInformation.SkyboundArtCount);
        }
    }
}
