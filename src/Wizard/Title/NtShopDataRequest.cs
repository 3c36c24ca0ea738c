/*
 * Requests month-card information and then purchase rewards, one after the other, as coroutines on
 * the given MonoBehaviour. The second request starts only from the first one's callback.
 * IsFinished is set from the second callback whatever result code either request returned, and
 * IsCanceled is always false.
 */
using UnityEngine;
using Cute;
using static Cute.Toolbox;

namespace Wizard.Title
{
    public class NtShopDataRequest : ITitleProc
    {
        private MonoBehaviour m_coroutineBehaviour;

        public bool IsFinished { get; private set; }
        public bool IsCanceled
        {
            get
            {
                return false;
            }
        }

        public NtShopDataRequest(MonoBehaviour coroutineObj)
        {
            this.m_coroutineBehaviour = coroutineObj;
        }

        public void Start()
        {
            this.m_coroutineBehaviour.StartCoroutine(Toolbox.NetworkManager.Connect(new MonthCardInfoTask(), (Cute.NetworkTask.ResultCode resultCode) =>
            {
                m_coroutineBehaviour.StartCoroutine(Toolbox.NetworkManager.Connect(new PurchaseRewardTask(), (Cute.NetworkTask.ResultCode resultCode1) =>
                {
                    IsFinished = true;
                }));
            }));
        }
    }
}
