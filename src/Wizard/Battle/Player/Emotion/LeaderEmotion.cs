using System.Collections.Generic;
using System.Linq;
using Wizard.Battle.View;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Player.Emotion
{
    /// <summary>
    /// A leader's emotes, from its skin's emote table: the leader speaks the emotion's voice and
    /// shows its line for a while.
    /// </summary>
    public class LeaderEmotion : IEmotion
    {
        protected readonly IClassBattleCardView _classCardView;

        public LeaderEmotion(IClassBattleCardView classCardView)
        {
            _classCardView = classCardView;
            Enable = true;
        }

        public bool Enable { get; set; }

        /// <summary>The emotions of the leader's skin by their kind (none when the table is missing).</summary>
        protected IDictionary<ClassCharaPrm.EmotionType, Wizard.Emotion> GetEmotions()
        {
            var classCard = _classCardView.CardInfo as ClassBattleCardBase;
            var dic = Data.Master._emotionDic;
            if (classCard == null || dic == null)
            {
                return new Dictionary<ClassCharaPrm.EmotionType, Wizard.Emotion>();
            }
            var chara = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(classCard.CharaId);
            Dictionary<ClassCharaPrm.EmotionType, Wizard.Emotion> emotions;
            if (chara == null || !dic.TryGetValue(chara.skin_id.ToString(), out emotions))
            {
                return new Dictionary<ClassCharaPrm.EmotionType, Wizard.Emotion>();
            }
            return emotions;
        }

        public VfxBase PlayEmotion(ClassCharaPrm.EmotionType emotionType, float showTime)
        {
            Wizard.Emotion emotion;
            var character = _classCardView.ClassCharacter;
            if (!Enable || character == null || !GetEmotions().TryGetValue(emotionType, out emotion))
            {
                return NullVfx.GetInstance();
            }
            return SequentialVfxPlayer.Create(
                ParallelVfxPlayer.Create(
                    character.PlayVoice(emotion.voice_id),
                    character.ShowVoiceMessage(Data.Master.GetEmoteWordText(emotion.voice_id))),
                WaitVfx.Create(showTime),
                character.HideVoiceMessage());
        }

        /// <summary>Loads the voices of every emotion of the leader's skin.</summary>
        public VfxBase LoadResource()
        {
            var character = _classCardView.ClassCharacter;
            if (character == null)
            {
                return NullVfx.GetInstance();
            }
            return ParallelVfxPlayer.Create(GetEmotions().Values.Select(e => character.CreateLoadVoiceResource(e.voice_id)).ToArray());
        }
    }
}
