/*
 * Declares what a leader's figure must offer: its game object, its waiting and recovery state, its
 * motions and face, its voice and its message bubble. Loading, voice, message and state calls
 * return a VfxBase, so a caller can sequence them or wait on them with the battle's other effects.
 */
using UnityEngine;
using Wizard.Battle.View.Vfx;

namespace Wizard.Battle.Player.ClassCharacter
{
    /// <summary>A leader's figure: its motions, face, voice and the message it speaks.</summary>
    public interface IClassCharacter
    {
        GameObject GameObject { get; }
        bool IsWaiting { get; }
        bool IsRecovery { get; }
        VfxBase CreateLoadResouceVfx();
        void PlayMotion(ClassCharaPrm.MotionType motionType);
        void ChangeFace(ClassCharaPrm.FaceType faceType);
        void SetAnimationEnable(bool enable);
        VfxBase CreateLoadVoiceResource(string voiceId);
        VfxBase PlayVoice(string voiceId, bool forcePlay = false);
        VfxBase ShowVoiceMessage(string text);
        VfxBase HideVoiceMessage();
        VfxBase SetWaiting(bool flag);
        VfxBase SetRecovery(bool flag);
        VfxBase ResetStatusInfo();
        VfxBase UpdateEnviromentMessage();
    }
}
