/*
 * Counts play time while the app has focus and, at a fixed interval, sends a keep-live network
 * task carrying the whole seconds counted. When the request succeeds, it runs the manager's info
 * handler. isKeepingLive keeps requests from overlapping and is cleared on success or on either
 * error. Disabling the component halts both counting and periodic pings, since both happen in
 * Update.
 */
using UnityEngine;
using UnityEngine.UI;
using Cute;

namespace NtAas
{
    public class NtAasKeepLiveComponent : MonoBehaviour
    {
        private NtAasManager manager;

        private bool isFocus = true;
        public float Ping_Interval = 60.0f;
        private float game_time;
        /// <summary>
        /// Compared with Time.time, so a reset to 0 makes the next focused Update ping at once.
        /// With a 60-second interval, a ping at time 100 schedules the next for 160 or later.
        /// </summary>
        private float last_pingTime = 0;
        private bool isKeepingLive = false;
        private bool isNeedCounting = true;

        public void Awake()
        {
            if(manager == null)
            {
                manager = NtAasManager.GetInstance();
            }
        }

        // Update is called once per frame
        public void Update ()
        {
            if (isFocus)
            {
                if (isNeedCounting)
                {
                    game_time += Time.deltaTime;
                }
                
                if(Ping_Interval > 0 && 
                    Time.time - last_pingTime >= Ping_Interval && 
                    !isKeepingLive)
                {
                    StartKeepLive();
                }
            }
        }

        public void ClearGameTime()
        {
            this.game_time = 0;
            this.last_pingTime = 0;
            this.isKeepingLive = false;
            this.isNeedCounting = true;
        }

        public void StartCounting()
        {
            this.isNeedCounting = true;
        }

        public void StopCounting()
        {
            this.isNeedCounting = false;
        }

        public void StartKeepLive()
        {
            this.enabled = true;
            this.last_pingTime = Time.time;
            this.isKeepingLive = true;

            Wizard.NtAasKeepLiveTask task = new Wizard.NtAasKeepLiveTask();
            // Truncates to whole seconds, so 59.9 seconds of play is sent as 59.
            task.SetParameter((int)game_time);
            task.SkipCuteTimeOutPopup();
            task.SkipCuteHttpStatusErrorPopup();
            StartCoroutine(Toolbox.NetworkManager.Connect(task, (result) => {
                this.isKeepingLive = false;
                manager.AASinfoReturnCallback.Call();
            },
            OnConnectFailureError, OnConnectResultError, true, false, true ,true));
        }

        public void StopKeepAlive()
        {
            // This only stops Update; a request already started by StartCoroutine still completes
            // and runs its callbacks.
            this.enabled = false;
        }

        private void OnConnectFailureError(NetworkTask.ResultCode code)
        {
            this.isKeepingLive = false;
        }

        private void OnConnectResultError(int error)
        {
            this.isKeepingLive = false;
        }

        private void OnApplicationFocus(bool focus)
        {
            this.isFocus = focus;
        }
    }
}
