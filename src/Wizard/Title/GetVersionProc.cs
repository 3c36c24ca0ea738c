/*
 * Sends a pre-signup check request carrying the SDK manager's login channel, app channel and
 * platform. The request runs as a coroutine on the MonoBehaviour given to the constructor. The
 * success callback sets IsFinished, and either failure callback sets IsCanceled.
 */
using UnityEngine;
using Cute;
using static Cute.Toolbox;

namespace Wizard.Title
{
    public class GetVersionProc : ITitleProc
    {
        private readonly MonoBehaviour m_coroutineObj;
        public bool IsFinished { get; private set; }
        public bool IsCanceled { get; private set; }

        public GetVersionProc(MonoBehaviour coroutineObj)
        {
            this.m_coroutineObj = coroutineObj;
        }

        public void Start()
        {
            var _base = UnisdkMgr.GetInstance();
            PreSignUpCheckTask task = new PreSignUpCheckTask();
            task.SetParameter(_base.Login_channel, _base.App_channel, _base.Platform);
            m_coroutineObj.StartCoroutine(Toolbox.NetworkManager.Connect(task, 
                (result) => IsFinished = true, 
                (a) => IsCanceled = true,
                (a) => IsCanceled = true,
                true, false, true, true));
        }
    }
}
