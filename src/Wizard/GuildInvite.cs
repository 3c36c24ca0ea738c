/*
 * Runs the guild invite category screen. On open it fetches the pending invites from the server,
 * preloads each invited user's image assets, and then either fills a scroll view with plates or
 * shows a no-invite label. From a plate the player can cancel an invite. From the two buttons the
 * player can invite by a typed viewer ID or pick from a friend list, and each successful invite or
 * cancel refetches the invite list. _loadedResourceList is the shared state: every path loaded
 * here, directly or through the load queue, is recorded there, handed to plates so they can wait
 * for their images, and released together in CloseCategory.
 */
using Cute;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.Guild;

namespace Wizard
{
    using static Cute.Toolbox;
    public class GuildInvite : GuildCategoryBase
    {
        [SerializeField] private UIButton _btnInviteFromIdAll;
        [SerializeField] private UIButton _btnInviteFromFriendAll;
        [SerializeField] private SimpleScrollViewUI _inviteUserScrollView;
        [SerializeField] private UILabel _labelNoInvite;
        [SerializeField] private GameObject _prefabInputViewerIdDialog;
        [SerializeField] private GameObject _guildInviteUserDialog;
        [SerializeField] private GameObject _prefabInvieFriendDialog;

        /// <summary>
        /// Set when a non-empty friend dialog is shown, so the invite callbacks on friend plates
        /// can close it; stays null until then.
        /// </summary>
        DialogBase _inviteFriendDialog = null;

        List<GuildInviteUserListTask.InviteUserInfo> _inviteUserList = new List<GuildInviteUserListTask.InviteUserInfo>();
        List<GuildFriendListTask.InviteFriendData> _friendList = new List<GuildFriendListTask.InviteFriendData>();

        /// <summary>
        /// Loads friend asset paths beyond the first rows in the background; cleared when the
        /// friend dialog starts closing.
        /// </summary>
        LoadQueue _loadQueue = new LoadQueue();

        /// <summary>
        /// Maps a queue id (the friend's index as a string) to the paths queued for that friend, so
        /// the finish callback can record them as loaded; rebuilt on each friend list load.
        /// </summary>
        Dictionary<string, List<string>> _loadQueueDict = new Dictionary<string, List<string>>();

        /// <summary>
        /// Asset paths this screen has loaded and not yet released; the loaders skip paths already
        /// here, and plates poll this list to know when their textures are ready.
        /// </summary>
        List<string> _loadedResourceList = new List<string>();

        /// <summary>
        /// Wires the buttons, then requests the invite list; onOpenFinCallBack runs only after the
        /// list and its images are ready and the view is drawn.
        /// </summary>
        public override void OpenCategory(Action onOpenFinCallBack)
        {
            InitButton();
            GetInviteList(onOpenFinCallBack);
        }

        public override void ReadyCloseCategory()
        {

        }

        /// <summary>
        /// Releases the tracked assets before destroying the category object, so assets loaded here
        /// are not left behind.
        /// </summary>
        public override void CloseCategory()
        {
            UnloadImages();
            Destroy(gameObject);
        }

        private void InitButton()
        {
            // Clearing first keeps a repeated OpenCategory from stacking a second handler on the
            // button.
            _btnInviteFromIdAll.onClick.Clear();
            _btnInviteFromIdAll.onClick.Add(new EventDelegate(() => { OnClickInviteFromId(); }));

            _btnInviteFromFriendAll.onClick.Clear();
            _btnInviteFromFriendAll.onClick.Add(new EventDelegate(() => { OnClickInviteFromFriend(); }));
        }

        private void OnClickInviteFromId()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            ShowInputViewerIdDialog();
        }

        private void OnClickInviteFromFriend()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            GetFriendList();
        }

        /// <summary>
        /// Fetches pending invites, replaces _inviteUserList with the result, and redraws; also
        /// called after each successful invite or cancel to keep the list current.
        /// </summary>
        private void GetInviteList(Action onFinish = null)
        {
            GuildInviteUserListTask task = new GuildInviteUserListTask();
            task.SetParameter();

            StartCoroutine(NetworkManager.Connect(
                task,
                (code) =>
                {
                    _inviteUserList = task.InviteUserInfoList;
                    UpdateInviteList(onFinish);
                }));
        }

        private void UpdateInviteList(Action onFinish = null)
        {
            // The loading overlay stays up until LoadImages finishes, so plates are built only
            // after their assets are loaded.
            UIManager.GetInstance().createInSceneCenterLoading();
            StartCoroutine(LoadImages(() =>
            {
                if (_inviteUserList.Count > 0)
                {
                    _inviteUserScrollView.SetVisiable(true);
                    // CreateScrollView calls InitializePlate for each index from 0 to Count - 1.
                    _inviteUserScrollView.CreateScrollView(_inviteUserList.Count, InitializePlate);
                    _labelNoInvite.gameObject.SetActive(false);
                }
                else
                {
                    _inviteUserScrollView.SetVisiable(false);
                    _labelNoInvite.gameObject.SetActive(true);
                }

                UIManager.GetInstance().closeInSceneCenterLoading();
                onFinish.Call();
            }));
        }

        private void InitializePlate(int index, GameObject plate)
        {
            GuildUserListPlate plateComponent = plate.GetComponent<GuildUserListPlate>();

            // Captured per plate, so the cancel confirmation targets this plate's invite even if
            // _inviteUserList is replaced later.
            var userInfo = _inviteUserList[index];
            var systemText = Data.SystemText;
            plateComponent.SetLayout(GuildUserListPlate.PlateLayout.ONE_BUTTON);
            plateComponent.SetRightButton(
                systemText.Get("Guild_List_0014"),
                () =>
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
                    DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
                    dialog.SetTitleLabel(systemText.Get("Guild_List_0009"));
                    dialog.SetSize(DialogBase.Size.S);
                    dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
                    dialog.SetText(systemText.Get("Guild_List_0015"));
                    dialog.SetButtonText(systemText.Get("Guild_List_0016"));
                    dialog.onPushButton1 = () =>
                    {
                        CancelInvite(userInfo.InviteId);
                    };
                });

            plateComponent.SetUserInfo(userInfo.UserData, _loadedResourceList);
            plateComponent.SetTimeLabel(systemText.Get("Guild_Invite_List_0013", userInfo.InviteTimeText));
        }

        private void CancelInvite(int inviteId)
        {

            GuildCancelInviteTask task = new GuildCancelInviteTask();
            task.SetParameter(inviteId);
            // Error popups are suppressed so OnErrorCancelInviteTask decides how each failure code
            // is shown.
            task.SkipAllCuteResultCodeCheckErrorPopup();
            StartCoroutine(NetworkManager.Connect(task, OnSuccessCancelInviteTask, null, OnErrorCancelInviteTask));
        }

        private void OnSuccessCancelInviteTask(Cute.NetworkTask.ResultCode code)
        {
            UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Guild_List_0017"));
            GetInviteList();
        }

        private void OnErrorCancelInviteTask(int errorId)
        {
            // Error 4475 is handled exactly like success (confirmation shown, list refetched);
            // every other code gets the standard error dialog.
            if(errorId == 4475)
                OnSuccessCancelInviteTask(Cute.NetworkTask.ResultCode.Success);
            else
                ErrorDialog.Dialog.Create(errorId);
        }

        /// <summary>
        /// Collects asset paths from every invited user, removes duplicates and already loaded
        /// paths, loads the rest as one group, and records them. For example, users needing {a,b}
        /// and {b,c} with a already loaded give loadPathList {b,c}.
        /// </summary>
        IEnumerator LoadImages(Action callBack = null)
        {
            List<string> totalPathList = new List<string>();
            for (int i = 0; i < _inviteUserList.Count; i++)
            {
                var userData = _inviteUserList[i].UserData;

                totalPathList.AddRange(userData.GetUserAssetPathList());
            }

            List<string> loadPathList = totalPathList.Distinct().Except(_loadedResourceList).ToList();
            // When nothing new is needed, the load is skipped, but the callback still runs.
            if (0 < loadPathList.Count)
            {
                yield return StartCoroutine(ResourcesManager.LoadAssetGroupAsync(loadPathList));
                // Recorded after the group load completes, so the list holds only finished paths.
                _loadedResourceList.AddRange(loadPathList);
            }

            callBack.Call();
        }

        private void UnloadImages()
        {
            if (0 < _loadedResourceList.Count)
            {
                ResourcesManager.RemoveAssetGroup(_loadedResourceList);
                _loadedResourceList.Clear();
            }
        }

        /// <summary>
        /// Builds a generic dialog and embeds the viewer ID input prefab in it; the confirm button
        /// searches for the typed ID.
        /// </summary>
        private void ShowInputViewerIdDialog()
        {
            DialogBase inputDialog = UIManager.GetInstance().CreateDialogClose();
            inputDialog.SetTitleLabel(Data.SystemText.Get("Guild_List_0002"));
            inputDialog.SetSize(DialogBase.Size.S);

            GameObject inputDialogObj = Instantiate(_prefabInputViewerIdDialog);
            GuildInputViewerIdDialog inputDialogComponent = inputDialogObj.GetComponent<GuildInputViewerIdDialog>();
            inputDialogComponent.InitializeDialog(inputDialog);
            inputDialog.SetObj(inputDialogObj);

            inputDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            inputDialog.SetButtonText(Data.SystemText.Get("Guild_List_0005"));
            inputDialog.onPushButton1 = () =>
            {
                // InputValue is read when the button is pressed, not when the dialog is built.
                FindViewerIdUser(inputDialogComponent.InputValue);
            };
        }

        /// <summary>
        /// Searches for a user by viewer ID, converts the result into a GuildUserInfo, and opens
        /// the invite confirmation for that user; a successful invite refetches the invite list.
        /// </summary>
        private void FindViewerIdUser(int search_viewer_id)
        {
            var task = new FriendUserSearchTask();
            task.SetParameter(search_viewer_id);

            StartCoroutine(NetworkManager.Connect(
            task,
            (code) =>
            {
                // The search result is read from the shared Data store rather than from the task
                // object.
                var user = Data.SearchUserInfo.data.user;
                GuildUserInfo guildUserInfo = new GuildUserInfo(user.viewerId, user.name, user.emblemId, user.countryCode, user.rank, user.degreeId, user.IsFriend, user.NtHonourId);

                GameObject inviteUserDialog = NGUITools.AddChild(this.gameObject, _guildInviteUserDialog);
                GuildInviteUserDialog inviteUserDialogComponent = inviteUserDialog.GetComponent<GuildInviteUserDialog>();

                // No error callback and false for isSkipErrorPopup, so the invite task's error
                // popups are not suppressed here.
                inviteUserDialogComponent.Create(
                    guildUserInfo,
                    (resultCode) =>
                    {
                        UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Guild_List_0012"));

                        GetInviteList();
                    },
                    null,
                    false);
            }));
        }

        /// <summary>
        /// Fetches the friend list, loads the first rows' images immediately and queues the rest,
        /// then shows the friend dialog; the overlay is held until the immediate batch is ready.
        /// </summary>
        private void GetFriendList()
        {
            GuildFriendListTask task = new GuildFriendListTask();

            StartCoroutine(NetworkManager.Connect(
                task,
                (code) =>
                {
                    _friendList = task._inviteFriendList;

                    UIManager.GetInstance().createInSceneCenterLoading();
                    StartCoroutine(LoadFriendUserImages(() =>
                    {
                        ShowInviteFriendDialog();
                        UIManager.GetInstance().closeInSceneCenterLoading();
                    }));
                }));
        }

        /// <summary>
        /// Splits the friends' asset paths into an immediate batch and per-friend queue entries,
        /// loads the batch, records it, then starts the queue. Paths already loading or loaded are
        /// never requested twice.
        /// </summary>
        IEnumerator LoadFriendUserImages(Action callBack = null)
        {
            List<string> loadPathList = new List<string>();
            List<string> loadingPathList = new List<string>();
            // Cleared because queue ids are friend indices, and Add would throw on ids left from
            // the previous run.
            _loadQueueDict.Clear();
            for (int i = 0; i < _friendList.Count; i++)
            {
                // Excluding loadingPathList puts a path shared by several friends into only one
                // request; Except also drops duplicates within this friend's own list.
                List<string> pathList = _friendList[i].UserInfo.GetUserAssetPathList().Except(loadingPathList).Except(_loadedResourceList).ToList();
                // Friends whose index is below the invite scroll view's ScrollObjectNum are loaded
                // before the dialog opens, and the rest are queued. For example, ScrollObjectNum 6
                // with 10 friends loads indices 0-5 now and queues ids "6" to "9".
                if (i < _inviteUserScrollView.ScrollObjectNum)
                {
                    loadPathList.AddRange(pathList);
                }
                else
                {
                    //ロード予約を入れる
                    string loadQueueId = i.ToString();
                    _loadQueueDict.Add(loadQueueId, pathList);
                    // When a queued entry finishes, its paths are added to _loadedResourceList,
                    // which releases any plate polling for them.
                    LoadQueue.Callback loadFinishCallback = (id) => { _loadedResourceList.AddRange(_loadQueueDict[id]); };
                    _loadQueue.AddToLast(loadQueueId, pathList, null, loadFinishCallback);
                }
                loadingPathList.AddRange(pathList);
            }

            if (0 < loadPathList.Count)
            {
                yield return StartCoroutine(ResourcesManager.LoadAssetGroupAsync(loadPathList));
                _loadedResourceList.AddRange(loadPathList);
            }
            // The queue starts only after the immediate batch has finished.
            _loadQueue.StartLoad();

            callBack.Call();
        }

        private void ShowInviteFriendDialog()
        {
            // An empty friend list gets a message dialog instead of the scroll view.
            if (0 < _friendList.Count)
            {
                DialogBase inviteDialog = UIManager.GetInstance().CreateDialogClose();
                inviteDialog.SetSize(DialogBase.Size.M);
                inviteDialog.SetTitleLabel(Data.SystemText.Get("Guild_List_0006"));
                inviteDialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);

                GameObject scrollViewObj = Instantiate(_prefabInvieFriendDialog);
                inviteDialog.SetObj(scrollViewObj);

                SimpleScrollViewUI inviteView = scrollViewObj.GetComponent<SimpleScrollViewUI>();
                inviteView.CreateScrollView(_friendList.Count, InitializeInviteFriendPlate);

                _inviteFriendDialog = inviteDialog;

                // Closing stops the background loading of friend images, with the overlay held
                // until the queue has cleared.
                inviteDialog.OnCloseStart = () =>
                {
                    StartCoroutine(CloseInviteFriendDialog());
                };
            }
            else
            {
                DialogBase confirmationDialog = UIManager.GetInstance().CreateDialogClose();
                confirmationDialog.SetSize(DialogBase.Size.S);
                confirmationDialog.SetTitleLabel(Data.SystemText.Get("Guild_List_0009"));
                confirmationDialog.SetText(Data.SystemText.Get("Guild_List_0008"));
                confirmationDialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
            }
        }

        /// <summary>
        /// Binds one friend row; the invite button opens the shared invite confirmation for that
        /// friend.
        /// </summary>
        private void InitializeInviteFriendPlate(int index, GameObject plate)
        {
            GuildInviteFriendPlate plateComponent = plate.GetComponent<GuildInviteFriendPlate>();
            plateComponent.SetFriendData(_friendList[index], _loadedResourceList, () =>
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

                GameObject inviteUserDialog = NGUITools.AddChild(this.gameObject, _guildInviteUserDialog);
                GuildInviteUserDialog inviteUserDialogComponent = inviteUserDialog.GetComponent<GuildInviteUserDialog>();

                inviteUserDialogComponent.Create(
                    _friendList[index].UserInfo, 
                    (resultCode) =>
                    {
                        // Success and failure both close the friend dialog; only success shows the
                        // confirmation and refetches the invite list.
                        _inviteFriendDialog.Close();
                        UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Guild_List_0012"));
                        GetInviteList();
                    },
                    (errorId) =>
                    {
                        _inviteFriendDialog.Close();
                    },
                    false);
            });
            // Every plate but the last gets a separator line: with 3 friends, indices 0 and 1 show
            // it and index 2 does not.
            plateComponent.SetUnderLine(index < _friendList.Count - 1);
        }

        /// <summary>
        /// Polls IsClearing once per frame after Clear, keeping the overlay up until the queue
        /// reports it is done.
        /// </summary>
        private IEnumerator CloseInviteFriendDialog()
        {
            UIManager.GetInstance().createInSceneCenterLoading();
            _loadQueue.Clear();
            while(_loadQueue.IsClearing)
            {
                yield return null;
            }
            UIManager.GetInstance().closeInSceneCenterLoading();
        }
    }
}
