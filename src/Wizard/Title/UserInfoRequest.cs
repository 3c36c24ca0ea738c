/*
 * Title step that loads user data from the server and then initializes the card master from it.
 * Start runs a LoadTask on the given MonoBehaviour's coroutine, and its success callback hands
 * Data.Load.data.CardMasterUpdateInfo to CardMaster.InitializeCardMaster. Only that initializer's
 * callback sets IsFinished. Failures go to the shared handlers on BaseTask, and IsCanceled is
 * always false.
 */
using UnityEngine;
using Cute;
using static Cute.Toolbox;

namespace Wizard.Title
{
    public class UserInfoRequest : ITitleProc
    {
        /// <summary>
        /// コルーチンを張るオブジェクト
        /// </summary>
        readonly MonoBehaviour m_coroutineObj;


        public bool IsFinished { get; private set; }
        public bool IsCanceled
        {
            get
            {
                return false;
            }
        }

        public UserInfoRequest(MonoBehaviour coroutineObj)
        {
            m_coroutineObj = coroutineObj;
        }
        
        public void Start()
        {
            LoadTask loadTask = new LoadTask();
            loadTask.SetParameter();
            m_coroutineObj.StartCoroutine(Toolbox.NetworkManager.Connect(
                loadTask, (result) =>
                {
                    // Runs only after the LoadTask succeeds, so CardMasterUpdateInfo has already
                    // been refreshed.
                    CardMaster.InitializeCardMaster(Data.Load.data.CardMasterUpdateInfo, () =>
                        {
                            IsFinished = true;
                        });
                },
                BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode,
                true, false, true, true));
        }
    }
}
