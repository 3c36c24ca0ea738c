/*
 * Logs entry to the main scene, choosing the call by the isLoaded flag given at construction.
 * False leads to onStartEnterMainScene and true to onEnterMainScene. Start completes at once, and
 * the step never reports cancellation.
 */
using UnityEngine;

namespace Wizard.Title
{
    public class NtLogEnterMainScenceProc : ITitleProc
    {
        private bool isOnStart = true;

        public NtLogEnterMainScenceProc(bool isLoaded)
        {
            isOnStart = !isLoaded;
        }

        public bool IsFinished { get; private set; }
        public bool IsCanceled
        {
            get
            {
                return false;
            }
        }

        public void Start()
        {
            if (isOnStart)
            {
                NtLogManager.GetInstance().onStartEnterMainScene();
            }
            else
            {
                NtLogManager.GetInstance().onEnterMainScene();
            }
            IsFinished = true;
        }
    }
}
