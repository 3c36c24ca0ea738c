/*
 * Chooses and plays a card's skill voice. Subclasses fill in the voice index sets.
 * UpdateSkillVoiceIndex or UpdateDirectlySkillVoiceIndex picks one index from the battle effect
 * and frame rate settings. CreatePlayVoice looks up the voice for that index and stores it in
 * Voice, and CreateSkillVoice reads that stored Voice. CreatePlayVoice must therefore run before
 * CreateSkillVoice, or the latter returns an empty effect.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
    public class PlaySkillVoiceBase
    {
        // 渡されるカードの情報
        protected IBattleCardView _cardView;
        // 再生を開始出来る場合に再生させるボイスの引数
        protected int _skillVoiceIndex = 0;
        /// <summary>
        /// Index of the voice that is played immediately when the chosen skill voice has a nonzero
        /// wait time.
        /// </summary>
        protected int _playVoiceIndex = 0;
        protected int _shortVoiceIndex60 = 0;
        protected int _normalVoiceIndex60 = 0;
        protected int _shortVoiceIndex = 0;
        protected int _normalVoiceIndex = 0;
        protected int _shortVoiceIndex60Directly = 0;
        protected int _normalVoiceIndex60Directly = 0;
        protected int _shortVoiceIndexDirectly = 0;
        protected int _normalVoiceIndexDirectly = 0;
        public VoiceAndWaitTime Voice { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cardView"></param>
        public PlaySkillVoiceBase(IBattleCardView cardView)
        {
            Voice = null;
            _cardView = cardView;
        }

        protected bool CheckSkillActivation(bool HasTargetSkill, int targetCount)
        {
            if (HasTargetSkill)
            {
                // Returns true only when the card has the skill, the required count is no more
                // than the owner's current turn, and fanfare activation is not blocked. Example: a
                // count of 5 on turn 4 gives false.
                var battlePlayer = BattleManagerBase.GetIns().GetBattlePlayer(_cardView.CardInfo.IsPlayer);
                var isRunCry = !_cardView.CardInfo.IsCantActivateFanfare;
                return targetCount <= battlePlayer.Turn && isRunCry;
            }

            return false;
        }

        protected void UpdateSkillVoiceIndex(int shortVoiceIndex60, int normalVoiceIndex60, int shortVoiceIndex, int normalVoiceIndex)
        {
            // With SHOW_BATTLE_EFFECT on, the short index is used, otherwise the normal one. A
            // stored FRAMERATE of 1 switches to the 60 variants. Example: with effects on and
            // FRAMERATE 1, shortVoiceIndex60 is chosen.
            var isShowEffect = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SHOW_BATTLE_EFFECT);

            _skillVoiceIndex = isShowEffect ? shortVoiceIndex : normalVoiceIndex;

            if (PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.FRAMERATE) == 1)
            {
                _skillVoiceIndex = isShowEffect ? shortVoiceIndex60 : normalVoiceIndex60;
            }
            else
            {
                _skillVoiceIndex = isShowEffect ? shortVoiceIndex : normalVoiceIndex;
            }
        }

        public void UpdateSkillVoiceIndex()
        {
            UpdateSkillVoiceIndex(_shortVoiceIndex60, _normalVoiceIndex60, _shortVoiceIndex, _normalVoiceIndex);
        }

        public void UpdateDirectlySkillVoiceIndex()
        {
            UpdateSkillVoiceIndex(_shortVoiceIndex60Directly, _normalVoiceIndex60Directly, _shortVoiceIndexDirectly, _normalVoiceIndexDirectly);
        }

        // 再生部分の演出処理のキューを作成
        public VfxBase CreatePlayVoice()
        {
            this.Voice = _cardView.VoiceInfo.GetPlayVoice(_cardView.CardInfo, _cardView.PlayerInfoPair, _cardView.CardInfo.ExecutedFixedUseCostIndex, _skillVoiceIndex);
            if (this.Voice == null)
            {
                return NullVfx.GetInstance();
            }
            // A zero wait time means the voice plays now and CreateSkillVoice will do nothing.
            // Otherwise the voice at _playVoiceIndex plays now, and the stored voice follows
            // later.
            if (this.Voice.WaitTime == 0f)
            {
                return new PlayCRISoundVfx(_cardView, this.Voice.Voice);
            }
            var replayVoice = _cardView.VoiceInfo.GetPlayVoice(_cardView.CardInfo, _cardView.PlayerInfoPair, _cardView.CardInfo.ExecutedFixedUseCostIndex, _playVoiceIndex).Voice;
            return new PlayCRISoundVfx(_cardView, replayVoice);
        }

        // スキルボイスの演出処理のキューを作成
        public VfxBase CreateSkillVoice()
        {
            if (this.Voice == null || this.Voice.WaitTime == 0f)
            {
                return NullVfx.GetInstance();
            }

            var skillVoicePlayer = SequentialVfxPlayer.Create();
            // The wait-then-play sequence is built here but only handed to the immediate effect
            // queue when the instant effect runs. The caller's sequence therefore does not wait
            // out the delay.
            skillVoicePlayer.Register<WaitVfx>(WaitVfx.Create(this.Voice.WaitTime));
            skillVoicePlayer.Register<PlayCRISoundVfx>(new PlayCRISoundVfx(_cardView, this.Voice.Voice));

            return InstantVfx.Create(() =>
            {
                BattleManagerBase.GetIns().VfxMgr.RegisterImmediateVfx<SequentialVfxPlayer>(skillVoicePlayer);
            });
        }
    }
}
