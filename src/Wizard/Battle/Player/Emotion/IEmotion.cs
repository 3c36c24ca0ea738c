using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Player.Emotion
{
    /// <summary>A leader's emotes: a line and a motion shown for a while.</summary>
    public interface IEmotion
    {
        /// <summary>While false no emote is shown.</summary>
        bool Enable { get; set; }

        VfxBase PlayEmotion(ClassCharaPrm.EmotionType emotionType, float showTime);

        VfxBase LoadResource();
    }
}
