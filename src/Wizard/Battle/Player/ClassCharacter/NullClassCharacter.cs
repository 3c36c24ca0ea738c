/*
 * A do-nothing IClassCharacter: GameObject is null, IsWaiting and IsRecovery are false, and the
 * void methods have empty bodies. Every method that returns a VfxBase hands back
 * NullVfx.GetInstance() whatever its arguments, so callers can play the result without checking
 * which implementation they hold.
 */
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Player.ClassCharacter
{
    public class NullClassCharacter : IClassCharacter
    {
        /// <summary>
        /// Callers that reach into GameObject must allow for null here.
        /// </summary>
        public GameObject GameObject => null;

        public VfxBase CreateLoadResouceVfx()
        {
            return NullVfx.GetInstance();
        }

        public bool IsWaiting => false;

        public bool IsRecovery => false;

        public void PlayMotion(ClassCharaPrm.MotionType motionType)
        {
        }

        public void ChangeFace(ClassCharaPrm.FaceType faceType)
        {
        }

        public void SetAnimationEnable(bool enable)
        {
        }


        /// <summary>
        /// 音声の再生リソースを作成する。
        /// </summary>
        public VfxBase CreateLoadVoiceResource(string voiceId)
        {
            return NullVfx.GetInstance();
        }
        /// <summary>
        /// 音声を再生する。
        /// </summary>
        public VfxBase PlayVoice(string voiceId, bool forcePlay = false)
        {
            // voiceId and forcePlay are ignored, and nothing is loaded or played.
            return NullVfx.GetInstance();
        }

        public VfxBase ShowVoiceMessage(string text)
        {
            return NullVfx.GetInstance();
        }
        public VfxBase HideVoiceMessage()
        {
            return NullVfx.GetInstance();
        }

        public VfxBase SetWaiting(bool flag)
        {
            return NullVfx.GetInstance();
        }

        public VfxBase SetRecovery(bool flag)
        {
            return NullVfx.GetInstance();
        }

        public VfxBase ResetStatusInfo()
        {
            return NullVfx.GetInstance();
        }

        public VfxBase UpdateEnviromentMessage()
        {
            return NullVfx.GetInstance();
        }
    }
}
