/*
 * Reports the user to the SDK in a coroutine run on the given MonoBehaviour. Role creation is
 * reported first when the SDK manager's IsCreateRole flag is set. After a 0.4-second wait, server
 * entry is reported, the crash reporter's user info is set and IsFinished turns true. IsCanceled
 * is always false.
 */
using UnityEngine;
using System.Collections;
using BrivoRix.Unity3d;
using Illusion;

namespace Wizard.Title
{
    public class UpLoadUserInfoToSDK : ITitleProc
    {
        MonoBehaviour m_coroutineObj;

        public bool IsFinished { get; private set; }

        public UpLoadUserInfoToSDK(MonoBehaviour coroutineObj)
        {
            this.m_coroutineObj = coroutineObj;
        }

        public bool IsCanceled
        {
            get
            {
                return false;
            }
        }

        public void Start()
        {
            m_coroutineObj.StartCoroutine(StartCoroutine());
        }


        private IEnumerator StartCoroutine()
        {
            UnisdkMgr sdkInfo = UnisdkMgr.GetInstance();

            //role case
            if (sdkInfo.IsCreateRole)
            {
                sdkInfo.OnCreateRole();
            }

            // Server entry is reported only after this wait, so it always follows any
            // role-creation report by at least 0.4 seconds.
            yield return new WaitForSeconds(0.4f);
            sdkInfo.OnEnterServer();

            // クラッシュハンター用ユーザー情報をセット
            CrashHunterManager.GetInstance().SetUserInfo();

            IsFinished = true;
            yield return null;
        }
    }
}
