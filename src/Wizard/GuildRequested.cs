/*
 * Shows the join requests pending for the guild as a scrolling list, with a reject and an accept
 * button on each row. OpenCategory fetches the list from the server, and UpdateRequestedList then
 * runs LoadImages before it builds the scroll view, whose rows InitializePlate fills. Accepting or
 * rejecting first shows a user-data dialog, then sends the matching task and fetches the list
 * again, so the view and the notification count are rebuilt from the server's data. Assets for the
 * first visible rows load before the list appears, and later rows go to a LoadQueue; every loaded
 * path is recorded so CloseCategory can release them.
 */
namespace Wizard
{
    using Cute;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Wizard.Scripts.Network.Data;
    using Wizard.Scripts.Network.Data.TaskData.Guild;

    public class GuildRequested : GuildCategoryBase
    {
        [SerializeField]
        private UILabel _labelNoRequest;
        [SerializeField]
        private SimpleScrollViewUI _requestUserScrollView;
        [SerializeField]
        private GameObject _guildUserDataDialog;
        /// <summary>
        /// Last list from the server; scroll-view row indexes index straight into it.
        /// </summary>
        private List<GuildJoinRequestListTask.RequestUserInfo> _requestUserList;
        /// <summary>
        /// Loads the asset groups of rows past the first ScrollObjectNum in the background, after
        /// the visible batch has loaded.
        /// </summary>
        private LoadQueue _loadQueue = new LoadQueue();
        /// <summary>
        /// Maps a queue entry id (the row index as a string) to the paths that entry loads, so its
        /// completion callback can record exactly those paths.
        /// </summary>
        private Dictionary<string, List<string>> _loadQueueDict = new Dictionary<string, List<string>>();
        /// <summary>
        /// Every asset path known to be loaded. It is handed to each plate, used to skip paths
        /// loaded earlier, and released as one group by UnloadImages.
        /// </summary>
        private List<string> _loadedResourceList = new List<string>();

        private void AcceptRequest(int viewerId)
        {
            GuildJoinRequestAcceptTask task = new GuildJoinRequestAcceptTask();
            task.SetParameter(viewerId);
            // The result code is not examined. The callback shows the confirmation text and
            // refetches, so the list and the notification count come from the server's current
            // data.
            base.StartCoroutine(Toolbox.NetworkManager.Connect(task, delegate (NetworkTask.ResultCode code) {
                UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Guild_Join_Agree_0010"), "", null, "");
                this.GetRequestedList(null);
            }, null, null, true, false, true, true));
        }

        public override void CloseCategory()
        {
            // Assets are released while the list that records them still exists, before the object
            // goes away.
            this.UnloadImages();
            UnityEngine.Object.Destroy(base.gameObject);
        }

        private IEnumerator ClearLoadQueue()
        {
            // A centered loading overlay covers the wait. After Clear, the loop yields one frame
            // per check until IsClearing turns false, and only then closes the overlay.
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
            this._loadQueue.Clear();
            while (this._loadQueue.IsClearing)
            {
                yield return null;
            }
            UIManager.GetInstance().closeInSceneCenterLoading(true, false);
        }

        private void GetRequestedList(Action onFinish = null)
        {
            GuildJoinRequestListTask task = new GuildJoinRequestListTask();
            task.SetParameter();
            base.StartCoroutine(Toolbox.NetworkManager.Connect(task, delegate (NetworkTask.ResultCode code) {
                // The cached list is replaced before rebuilding. onFinish is passed on, so
                // OpenCategory's callback runs only after the view is built.
                this._requestUserList = task.RequestUserInfoList;
                this.UpdateRequestedList(onFinish);
            }, null, null, true, false, true, true));
        }

        /// <summary>
        /// Called by the scroll view once per created row with that row's index. The left button
        /// rejects and the right accepts; each lambda captures this row's userInfo.
        /// </summary>
        private void InitializePlate(int index, GameObject plate)
        {
            GuildUserListPlate userListPlate = plate.GetComponent<GuildUserListPlate>();
            GuildJoinRequestListTask.RequestUserInfo userInfo = this._requestUserList[index];
            SystemText systemText = Data.SystemText;
            userListPlate.SetUserInfo(userInfo.UserData, this._loadedResourceList);
            userListPlate.SetTimeLabel(systemText.Get("Guild_Join_Request_0006", new string[] { userInfo.RequestTimeText }));
            userListPlate.SetLayout(GuildUserListPlate.PlateLayout.TWO_BUTTON);
            userListPlate.SetLeftButton(systemText.Get("Guild_Join_Agree_0001"), delegate {
                this.OnClickRejectBtn(userInfo);
            }, false);
            userListPlate.SetRightButton(systemText.Get("Guild_Join_Agree_0006"), delegate {
                this.OnClickAcceptBtn(userInfo);
            }, false);
        }

        /// <summary>
        /// Each row's path list drops paths already gathered in this pass (loadedList) and paths
        /// loaded earlier (_loadedResourceList), so no path is requested twice. Rows below
        /// ScrollObjectNum are batched into loadPathList; later rows are queued one entry each.
        /// Example: with ScrollObjectNum 5 and 8 requests, rows 0–4 load as one batch and rows 5, 6
        /// and 7 are queued as "5", "6" and "7".
        /// </summary>
        private IEnumerator LoadImages(Action callBack = null)
        {
            List<string> loadPathList = new List<string>();
            List<string> loadedList = new List<string>();
            // Keys repeat on every refresh ("5", "6", …), and Dictionary.Add throws on a duplicate
            // key, so the map must be emptied first.
            this._loadQueueDict.Clear();
            for (int i = 0; i < this._requestUserList.Count; i++)
            {
                List<string> list2 = new List<string>(this._requestUserList[i].UserData.GetUserAssetPathList().Except<string>(loadedList).Except<string>(this._loadedResourceList));
                if (i < this._requestUserScrollView.ScrollObjectNum)
                {
                    loadPathList.AddRange(list2);
                }
                else
                {
                    string str = i.ToString();
                    this._loadQueueDict.Add(str, list2);
                    // When the queue finishes entry id, the paths stored for that id are added to
                    // _loadedResourceList.
                    LoadQueue.Callback loadCallback = id => this._loadedResourceList.AddRange(this._loadQueueDict[id]);
                    this._loadQueue.AddToLast(str, list2, null, loadCallback);
                }
                // Queued paths are counted too, so later rows don't request them again.
                loadedList.AddRange(list2);
            }
            if (loadPathList.Count > 0)
            {
                // The visible batch is awaited and only then recorded as loaded.
                yield return base.StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(loadPathList, null, true));
                this._loadedResourceList.AddRange(loadPathList);
            }
            // The queue starts after the visible batch, and callBack runs right away without
            // waiting for the queued rows.
            this._loadQueue.StartLoad();
            callBack.Call();
        }

        public override void OpenCategory(Action onOpenFinCallBack)
        {
            this.GetRequestedList(onOpenFinCallBack);
        }

        public override void ReadyCloseCategory()
        {
            UIManager.GetInstance().StartCoroutine(this.ClearLoadQueue());
        }

        private void RejectRequest(int viewerId)
        {
            GuildJoinRequestRejectTask task = new GuildJoinRequestRejectTask();
            task.SetParameter(viewerId);
            // Errors are routed to OnErrorJoinRequestRejectTask, which can treat one error id as a
            // success.
            task.SkipAllCuteResultCodeCheckErrorPopup();
            base.StartCoroutine(Toolbox.NetworkManager.Connect(task, new Action<NetworkTask.ResultCode>(this.OnSuccessJoinRequestRejectTask), null, new Action<int>(this.OnErrorJoinRequestRejectTask), true, false, true, true));
        }

        /// <summary>
        /// Nothing is sent here. AcceptRequest runs only when the dialog's first button is pressed.
        /// </summary>
        private void OnClickAcceptBtn(GuildJoinRequestListTask.RequestUserInfo userInfo)
        {
            SystemText systemText = Data.SystemText;
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            string titleText = systemText.Get("Guild_Join_Agree_0007");
            string descriptionText = systemText.Get("Guild_Join_Agree_0008");
            string btnText = systemText.Get("Guild_Join_Agree_0009");
            this.ShowUserDataDialog(userInfo, titleText, descriptionText, btnText, delegate {
                this.AcceptRequest(userInfo.UserData.ViewerId);
            });
        }

        /// <summary>
        /// Same flow as accept, with reject texts and RejectRequest as the button action.
        /// </summary>
        private void OnClickRejectBtn(GuildJoinRequestListTask.RequestUserInfo userInfo)
        {
            SystemText systemText = Data.SystemText;
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            string titleText = systemText.Get("Guild_Join_Agree_0002");
            string descriptionText = systemText.Get("Guild_Join_Agree_0003");
            string btnText = systemText.Get("Guild_Join_Agree_0004");
            this.ShowUserDataDialog(userInfo, titleText, descriptionText, btnText, delegate {
                this.RejectRequest(userInfo.UserData.ViewerId);
            });
        }

        private void OnErrorJoinRequestRejectTask(int errorId)
        {
            // This one error id is handled like a successful reject (confirmation plus refetch);
            // any other id opens the standard error dialog.
            if (errorId == 0x117e)
            {
                this.OnSuccessJoinRequestRejectTask(NetworkTask.ResultCode.Success);
            }
            else
            {
                ErrorDialog.Dialog.Create(errorId);
            }
        }

        private void OnSuccessJoinRequestRejectTask(NetworkTask.ResultCode code)
        {
            UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Guild_Join_Agree_0005"), "", null, "");
            this.GetRequestedList(null);
        }

        /// <summary>
        /// Builds a small dialog with a blue button and a cancel button. Only button 1 is bound to
        /// onClickBtn. The user-data prefab is instantiated, attached with SetObj, and then filled
        /// with the user and the description.
        /// </summary>
        private void ShowUserDataDialog(GuildJoinRequestListTask.RequestUserInfo userInfo, string titleText, string descriptionText, string btnText, Action onClickBtn)
        {
            DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
            dialogBase.SetTitleLabel(titleText);
            dialogBase.SetSize(DialogBase.Size.S);
            dialogBase.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialogBase.SetButtonText(btnText, null, null, null);
            dialogBase.onPushButton1 = onClickBtn;
            GameObject userDataDialogObj = UnityEngine.Object.Instantiate(this._guildUserDataDialog);
            dialogBase.SetObj(userDataDialogObj);
            GuildUserDataDialog userDataDialog = userDataDialogObj.GetComponent<GuildUserDataDialog>();
            userDataDialog.SetUserData(userInfo.UserData);
            userDataDialog.SetDiscriptionLabel(descriptionText);
        }

        /// <summary>
        /// Releases all recorded paths as one group and empties the list, so a second call does
        /// nothing.
        /// </summary>
        private void UnloadImages()
        {
            if (this._loadedResourceList.Count > 0)
            {
                Toolbox.ResourcesManager.RemoveAssetGroup(this._loadedResourceList);
                this._loadedResourceList.Clear();
            }
        }

        /// <summary>
        /// The overlay stays up while assets load. The completion callback sets the notification
        /// count, shows either the list or the no-request label, closes the overlay and runs
        /// onFinish.
        /// </summary>
        private void UpdateRequestedList(Action onFinish = null)
        {
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
            base.StartCoroutine(this.LoadImages(delegate {
                // The count is the list length, e.g. 3 pending requests sets 3, and an empty list
                // sets 0.
                this._guildManager.UpdateApplyNotificationNum(this._requestUserList.Count);
                if (this._requestUserList.Count > 0)
                {
                    this._requestUserScrollView.SetVisiable(true);
                    this._requestUserScrollView.CreateScrollView(this._requestUserList.Count, new Action<int, GameObject>(this.InitializePlate));
                    this._labelNoRequest.gameObject.SetActive(false);
                }
                else
                {
                    this._requestUserScrollView.SetVisiable(false);
                    this._labelNoRequest.gameObject.SetActive(true);
                }
                UIManager.GetInstance().closeInSceneCenterLoading(true, false);
                onFinish.Call();
            }));
        }
    }
}
