/*
 * Shows a confirmation dialog with one user's profile and sends a guild invite to that user when
 * confirmed. ShowInviteUserDialog builds the dialog, embeds the profile prefab, loads the user's
 * image assets, and fills the profile once they are in. When the dialog closes, UnloadImages waits
 * for that load to finish, releases the assets and destroys this host object. The invite request's
 * success and error go straight to the caller's callbacks.
 */
using Cute;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.Guild;

namespace Wizard
{
    using static Cute.Toolbox;
    public class GuildInviteUserDialog : MonoBehaviour
    {
        [SerializeField] private GameObject _guildUserDataDialog;

        private const int DEPTH_USER_DATA_DIALOG = 29;

        List<string> _loadedResourceList = new List<string>();

        /// <summary>
        /// False while the user's assets are loading; UnloadImages waits on it so the assets are
        /// released only after their load has ended.
        /// </summary>
        bool _isFinishLoadResource;

        /// <summary>
        /// Returns the dialog to the caller; isSkipErrorPopup true suppresses the invite task's
        /// error popups, leaving failure handling to OnErrorInviteCallback.
        /// </summary>
        public DialogBase Create(GuildUserInfo userInfo, Action<Cute.NetworkTask.ResultCode> OnSuccessInviteCallback, Action<int> OnErrorInviteCallback = null, bool isSkipErrorPopup = false)
        {
            return ShowInviteUserDialog(userInfo, OnSuccessInviteCallback, OnErrorInviteCallback, isSkipErrorPopup);
        }

        private DialogBase ShowInviteUserDialog(GuildUserInfo userInfo, Action<Cute.NetworkTask.ResultCode> OnSuccessInviteCallback, Action<int> OnErrorInviteCallback, bool isSkipErrorPopup)
        {
            UIManager uiManager = UIManager.GetInstance();
            DialogBase userDataDialog = uiManager.CreateDialogClose();

            userDataDialog.SetTitleLabel(Data.SystemText.Get("Guild_List_0009"));
            userDataDialog.SetSize(DialogBase.Size.S);
            userDataDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            userDataDialog.SetPanelDepth(DEPTH_USER_DATA_DIALOG);
            userDataDialog.SetButtonText(Data.SystemText.Get("Guild_List_0011"));
            userDataDialog.onPushButton1 = () =>
            {
                InviteUser(userInfo.ViewerId, OnSuccessInviteCallback, OnErrorInviteCallback, isSkipErrorPopup);
            };

            GameObject userDataObj = Instantiate(_guildUserDataDialog);
            userDataDialog.SetObj(userDataObj);

            // Started on UIManager rather than this component, so the coroutine does not depend on
            // this object staying alive.
            uiManager.StartCoroutine(LoadUserImage(userInfo, () =>
            {
                // userDataObj can already be destroyed by the time loading finishes; Unity's null
                // check then skips filling it.
                if (userDataObj != null)
                {
                    GuildUserDataDialog userDataComponent = userDataObj.GetComponent<GuildUserDataDialog>();
                    userDataComponent.SetUserData(userInfo);
                    userDataComponent.SetDiscriptionLabel(Data.SystemText.Get("Guild_List_0010"));
                }
            }));

            userDataDialog.OnClose += () =>
            {
                uiManager.StartCoroutine(UnloadImages(() =>
                {
                    // Uses Unity's overloaded null check so an already destroyed component is not
                    // destroyed again.
                    if (this != null)
                        Destroy(gameObject);
                }));
            };

            return userDataDialog;
        }

        IEnumerator LoadUserImage(GuildUserInfo userData, Action callBack)
        {
            _isFinishLoadResource = false;

            List<string> resourcePathList = userData.GetUserAssetPathList();

            // The completion flag is set from the load's own callback.
            yield return UIManager.GetInstance().StartCoroutine(ResourcesManager.LoadAssetGroupAsync(resourcePathList, () => { _isFinishLoadResource = true; }));

            // Paths recorded here are released by UnloadImages when the dialog closes.
            _loadedResourceList.AddRange(resourcePathList);
            callBack.Call();
        }

        IEnumerator UnloadImages(Action callBack)
        {
            // Waiting here prevents releasing a group whose load is still running.
            while (!_isFinishLoadResource)
            {
                yield return null;
            }
            ResourcesManager.RemoveAssetGroup(_loadedResourceList);
            _loadedResourceList.Clear();
            callBack.Call();
        }

        private void InviteUser(int viewerId, Action<Cute.NetworkTask.ResultCode> OnSuccessInvite, Action<int> OnErrorInvite, bool isSkipErrorPopup)
        {
            GuildInviteTask task = new GuildInviteTask();
            task.SetParameter(viewerId);
            if (isSkipErrorPopup) task.SkipAllCuteResultCodeCheckErrorPopup();
            StartCoroutine(NetworkManager.Connect(
                task,
                OnSuccessInvite, 
                null, 
                OnErrorInvite));
        }
    }
}
