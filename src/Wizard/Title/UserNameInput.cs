/*
 * Title step that makes sure the player has a user name. Start releases
 * NtAssetBundleDownloadHandler.GlobleByteData and initializes EnvSDK, then finishes at once if
 * PlayerStaticData.UserName is non-empty. Otherwise it creates the name view and waits. The view's
 * success callback runs UpdateName, which sends a NameUpdateTask on the coroutine object.
 * OnNameUpdateFinished stores the name locally and sets IsFinished, while either failure handler,
 * or the view's own cancel callback, sets IsCanceled.
 */
using System;
using UnityEngine;
using Cute;
using Wizard.Battle.Tutorial;

namespace Wizard.Title
{
    using static Cute.Toolbox;
    public class UserNameInput : ITitleProc
    {
        #region メンバ変数

        private DialogBase m_dialog;
        
        /// <summary>
        /// Runs the network coroutine, and its transform's parent becomes the parent of the name
        /// view.
        /// </summary>
        private MonoBehaviour m_coroutineBehaviour;
        
        /// <summary>
        /// Created in Start, read in UpdateName and closed in OnNameUpdateFinished.
        /// </summary>
        private CreateNameDynamicView newCreateNameView;
        
        /// <summary>
        /// The name taken at submit time, copied into PlayerStaticData only after the server
        /// accepts it.
        /// </summary>
        private string m_inputName = "";

        #endregion

        public UserNameInput(MonoBehaviour coroutineObj)
        {
            m_coroutineBehaviour = coroutineObj;
        }
        
        private UserNameInput()
        {
            
        }

        public bool IsFinished { get; private set; }
        
        public bool IsCanceled { get; private set; }


        public void Start()
        {
            // The array is zeroed with Array.Clear before the reference is dropped.
            if (NtAssetBundleDownloadHandler.GlobleByteData != null)
            {
                Array.Clear(NtAssetBundleDownloadHandler.GlobleByteData, 0, NtAssetBundleDownloadHandler.GlobleByteData.Length);
                NtAssetBundleDownloadHandler.GlobleByteData = null;
            }

            EnvSDK.instance.Init(!SystemDefine.isOverSea());
            BrivoRix.Unity3d.SdkU3dCallbackMessage.OnProtocolFinishCallback = null;

            // Any non-empty stored name skips the name entry.
            bool isDone = !string.IsNullOrEmpty(PlayerStaticData.UserName);
            bool isOverSea = SystemDefine.isOverSea();

            if (isDone)
            {
                IsFinished = true;
                return;
            }

            {
                newCreateNameView = UnityEngine.Object.Instantiate(ResourcesManager.LoadObject<GameObject>("UI/CreateNameView")).GetComponent<CreateNameDynamicView>();
                // The view's cancel callback sets IsCanceled, which ends the step without a name.
                newCreateNameView.Regist(m_coroutineBehaviour.gameObject, () =>
                    {
                        IsCanceled = true;
                    });
                // Placed beside the coroutine object under the same parent, at unit scale and zero
                // local position.
                newCreateNameView.transform.parent = m_coroutineBehaviour.transform.parent;
                newCreateNameView.transform.localScale = Vector3.one;
                newCreateNameView.transform.localPosition = Vector3.zero;
                


                newCreateNameView.OnCreateSuccessCallback = UpdateName;
                UIManager.GetInstance().closeInSceneLoading();
                UIManager.GetInstance().CreatFadeStop();

                // While the name is entered, the mask shows only when IsGrey equals 2; the result
                // handlers use IsGrey >= 1. So with IsGrey 1 it stays hidden here and shows once
                // the request returns. Without a server list or a current server it is hidden.
                if (Cute.Toolbox.ServerListManager != null && Cute.Toolbox.ServerListManager.CurServerInfo != null)
                {
                    UIManager.GetInstance().NtGreyMask.SetActive((Cute.Toolbox.ServerListManager.CurServerInfo.IsGrey == 2));
                }
                else
                {
                    UIManager.GetInstance().NtGreyMask.SetActive(false);
                }
            }
            
        }
        
        private void UpdateName()
        {
            // The loading screen opened here is closed in the finished handler and in both failure
            // handlers.
            UIManager.GetInstance().createInSceneLoading();
            if (newCreateNameView != null)
            {
                m_inputName = newCreateNameView.GetUserName();
            }
            
            // 名前を更新する
            // NetWorkManager.Connect〜の前に、ReportSuccessfulActionToServer() を呼ぶ
            TutorialBattleMgrBase.ReportSuccessfulActionToServer(0, 1);
            // If the view is gone, m_inputName keeps its previous value, which starts as an empty
            // string.
            NameUpdateTask task = new NameUpdateTask();
            task.SetParameter(m_inputName);
            m_coroutineBehaviour.StartCoroutine(NetworkManager.Connect(
                task, OnNameUpdateFinished, OnNameUpdateFailed, OnNameUpdateErrorCode,
                true, false, true, true));
        }
        
        
        /// <summary>
        /// The loading screen, web view and name view are closed before the name is stored and the
        /// step is finished; the new-account flag is then cleared.
        /// </summary>
        private void OnNameUpdateFinished(NetworkTask.ResultCode error)
        {
            UIManager.GetInstance().closeInSceneLoading();
            UIManager.GetInstance().WebViewHelper.DestroyWebView();
            newCreateNameView.CloseView();

            // 更新したんだから、ローカルの名前を書き換える
            PlayerStaticData.UserName = m_inputName;
            IsFinished = true;
            UnisdkMgr.GetInstance().IsCreateRole = true;

            //NTflgを下げる
            Cute.CustomPreference.SetIsNewAccount(false);
            if (Cute.Toolbox.ServerListManager != null && Cute.Toolbox.ServerListManager.CurServerInfo != null)
            {
                UIManager.GetInstance().NtGreyMask.SetActive((Cute.Toolbox.ServerListManager.CurServerInfo.IsGrey >= 1));
            }
            else
            {
                UIManager.GetInstance().NtGreyMask.SetActive(false);
            }                
        }

        /// <summary>
        /// Both failure paths do the same thing: they cancel the step, close loading and set the
        /// mask by the IsGrey &gt;= 1 rule.
        /// </summary>
        private void OnNameUpdateFailed(NetworkTask.ResultCode code)
        {
            IsCanceled = true;
            UIManager.GetInstance().closeInSceneLoading();

            if (Cute.Toolbox.ServerListManager != null && Cute.Toolbox.ServerListManager.CurServerInfo != null)
            {
                UIManager.GetInstance().NtGreyMask.SetActive((Cute.Toolbox.ServerListManager.CurServerInfo.IsGrey >= 1));
            }
            else
            {
                UIManager.GetInstance().NtGreyMask.SetActive(false);
            }           
            // 名前更新のリトライはサーバー処理では行えない	
        }

        private void OnNameUpdateErrorCode(int code)
        {
            IsCanceled = true;
            UIManager.GetInstance().closeInSceneLoading();
            
            if (Cute.Toolbox.ServerListManager != null && Cute.Toolbox.ServerListManager.CurServerInfo != null)
            {
                UIManager.GetInstance().NtGreyMask.SetActive((Cute.Toolbox.ServerListManager.CurServerInfo.IsGrey >= 1));
            }
            else
            {
                UIManager.GetInstance().NtGreyMask.SetActive(false);
            }           
            // 名前更新のリトライはサーバー処理では行えない
        }

        void OnGreyStatusReceived(string str)
        {
            if (str != "2")
            {
                IsFinished = true;
                return;
            }
        }

        
    }
}
