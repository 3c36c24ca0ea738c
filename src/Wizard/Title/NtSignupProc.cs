/*
 * Asks the SDK manager to sign up and log in. Success sets IsFinished, while cancellation and any
 * error code both set IsCanceled.
 */
using UnityEngine;

namespace Wizard.Title
{
    public class NtSignupProc : ITitleProc
    {
        public NtSignupProc()
        {
        }

        public bool IsFinished { get; private set; }
        public bool IsCanceled { get; private set; }

        public void Start()
        {
            UnisdkMgr.GetInstance().SignUpLogin(
                () => IsFinished = true,
                () => IsCanceled = true,
                (int error) => IsCanceled = true);
        }
    }
}
