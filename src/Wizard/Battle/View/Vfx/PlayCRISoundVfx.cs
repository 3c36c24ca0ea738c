/*
 * Plays the card voice cue "vo_" plus the given name on the card view, stopping any current voice
 * first. It does nothing in recovery, and ends at once when the given name is empty.
 */
using UnityEngine;

namespace Wizard.Battle.View.Vfx
{
    public class PlayCRISoundVfx : VfxBase
    {
        private readonly IBattleCardView _view;
        private readonly string _cueName;
        private const string VOICE_HEAD_NAME = "vo_";

        public PlayCRISoundVfx(IBattleCardView view, string cueName)
        {
            if (BattleManagerBase.GetIns().IsRecovery) return;

            _view = view;
            _cueName = VOICE_HEAD_NAME + cueName;
        }


        public override void Play()
        {
            if (BattleManagerBase.GetIns().IsRecovery) return;

            if (_cueName == VOICE_HEAD_NAME) { IsEnd = true; return;}

            base.Play();
            _view.StopVoice();
            _view.PlayVoice(_cueName);
            IsEnd = true;
        }
    }
}
