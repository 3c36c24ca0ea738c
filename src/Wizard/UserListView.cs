/*
 * A user list in a scroll view, created either inside a dialog with a close button or as a child
 * of a given object. Initialize shows a loading indicator and runs a coroutine over every user's
 * asset paths. Paths for the first ScrollObjectNum users load as one awaited batch; the rest go
 * into a LoadQueue that starts afterwards. Then the scroll view is built, and each plate is filled
 * by InitializeInviteFriendPlate. That method wires the plate's button to OnSelect and applies
 * PlateCustomize. Loaded paths gather in _loadedResourceList and are released as a group on
 * destroy.
 */
using System.Collections.Generic;
using UnityEngine;
using Cute;
using Wizard;
using System;
using System.Linq;
using System.Collections;

namespace Wizard
{
    using static Cute.Toolbox;
    //ユーザーリスト
    public class UserListView : MonoBehaviour
    {
        [SerializeField]
        private SimpleScrollViewUI _scrollView;
        [SerializeField]
        private UIPanel _panel;//ScrollView depth上書き用
        /// <summary>
        /// Maps a user index, as a string, to the paths queued for that user, so the queue callback
        /// can look them up by id.
        /// </summary>
        private Dictionary<string, List<string>> _loadQueueDict = new Dictionary<string, List<string>>();
        private LoadQueue _loadQueue = new LoadQueue();
        /// <summary>
        /// Paths known to be loaded; UnloadImages releases exactly these.
        /// </summary>
        private List<string> _loadedResourceList = new List<string>();

        private List<UserInfoBase> _userList;
        public Action<UserListViewPlate, UserInfoBase> PlateCustomize { get; set; }//生成時のカスタマイズ用

        public int PanelDepth
        {
            set
            {
                _panel.depth = value;
            }
        }
        public Action<UserInfoBase> OnSelect { get; set; }//選択結果
        public DialogBase Dialog { get; private set; }

        string _actionButtonLabel;
        //ダイアログ生成
        public static UserListView CreateDialog(GameObject prefab, List<UserInfoBase> userList, Action<UserInfoBase> actionButtonEvent, string actionButtonLabel)
        {
            DialogBase dlg = UIManager.GetInstance().CreateDialogClose(false);
            var userListView = UnityEngine.Object.Instantiate(prefab).GetComponent<UserListView>();
            dlg.SetObj(userListView.gameObject);
            dlg.SetSize(DialogBase.Size.M);
            dlg.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
            userListView.Initialize(dlg, userList, actionButtonEvent, actionButtonLabel);
            return userListView;
        }

        //画面生成
        public static UserListView CreateView(GameObject prefab, GameObject parent, List<UserInfoBase> userList, Action<UserInfoBase> actionButtonEvent, string actionButtonLabel)
        {
            var userListView = NGUITools.AddChild(parent, prefab).GetComponent<UserListView>();
            // A view made this way has no dialog, so Dialog stays null.
            userListView.Initialize(null, userList, actionButtonEvent, actionButtonLabel);
            return userListView;
        }

        //初期化
        void Initialize(DialogBase dialog, List<UserInfoBase> userList, Action<UserInfoBase> actionButton, string actionButtonLabel)
        {
            _actionButtonLabel = actionButtonLabel;
            _userList = userList;
            OnSelect = actionButton;
            Dialog = dialog;
            // The indicator stays up until the image coroutine's callback closes it.
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
            StartCoroutine(LoadFriendUserImages(userList, () =>
            {
                // The scroll view is built only after the up-front batch has finished loading.
                _scrollView.CreateScrollView(userList.Count, InitializeInviteFriendPlate);
                UIManager.GetInstance().closeInSceneCenterLoading(true, false);
            }));
        }

        void OnDestroy()
        {
            UnloadImages();
        }

        private void UnloadImages()
        {
            // Nothing is released when nothing loaded, and clearing the list prevents releasing
            // the same paths twice.
            if(_loadedResourceList.Count > 0)
            {
                ResourcesManager.RemoveAssetGroup(_loadedResourceList);
                _loadedResourceList.Clear();
            }
        }

        //表示要素のセット
        void InitializeInviteFriendPlate(int index, GameObject plateObject)
        {
            var plate = plateObject.GetComponent<UserListViewPlate>();
            plate.Initialize(_userList[index], _actionButtonLabel);
            // Every row except the last gets an underline; for 3 users, rows 0 and 1 show it.
            plate.SetUnderLine(index < _userList.Count - 1);

            //コールバックのセット
            plate.OnAction = (userInfo) =>
            {
                OnSelect.Call(userInfo);
            };

            //追加のカスタマイズ
            PlateCustomize.Call(plate, _userList[index]);
        }

        IEnumerator LoadFriendUserImages(List<UserInfoBase> userList, Action callBack = null)
        {
            List<string> loadPathList = new List<string>();
            // Holds paths already assigned earlier in this pass, so an asset shared by several
            // users is loaded only once.
            List<string> loadedList = new List<string>();
            _loadQueueDict.Clear();
            for (int i = 0; i < userList.Count; ++i)
            {
                // Except also removes duplicates within one user's list, besides paths taken by
                // earlier users or already loaded.
                var pathList = new List<string>(userList[i].GetUserAssetPathList().Except(loadedList).Except(_loadedResourceList));
                // With ScrollObjectNum 5 and 8 users, users 0–4 go into the up-front batch, and
                // users 5–7 are queued under keys "5", "6" and "7".
                if (i < _scrollView.ScrollObjectNum)
                {
                    loadPathList.AddRange(pathList);
                }
                else
                {
                    var key = i.ToString();
                    // Add would throw on a repeated key, but the dictionary was cleared above and
                    // each index is used once.
                    _loadQueueDict.Add(key, pathList);
                    LoadQueue.Callback loadQueueCallback = (id) =>
                    {
                        // Queued paths are recorded as loaded only when the queue reports that
                        // key, so unloading covers only finished items.
                        _loadedResourceList.AddRange(_loadQueueDict[id]);
                    };
                    _loadQueue.AddToLast(key, pathList, null, loadQueueCallback);
                }
                loadedList.AddRange(pathList);
            }

            if(loadPathList.Count > 0)
            {
                yield return StartCoroutine(ResourcesManager.LoadAssetGroupAsync(loadPathList, null, true));
                // The batch is recorded only after the awaited load returns.
                _loadedResourceList.AddRange(loadPathList);
            }
            // Queued loads start only after the up-front batch, and callBack is called straight
            // after StartLoad.
            _loadQueue.StartLoad();
            callBack.Call();
        }
    }

    //ユーザーをリスト表示する際の要素
    public class UserListViewPlate : UserPlateBase
    {
        [SerializeField]
        private UIButton _actionButton;
        [SerializeField]
        private UILabel _actionButtonLabel;
        [SerializeField]
        GameObject _underLine;

        public Action<Wizard.UserInfoBase> OnAction { get; set; }

        //初期化
        public void Initialize(UserInfoBase userInfo, string actionButtonLabel)
        {
            InitializeBase(userInfo);
            _actionButtonLabel.text = actionButtonLabel;

            // Clearing first means repeated Initialize calls on one plate leave a single click
            // handler.
            _actionButton.onClick.Clear();
            // The handler captures userInfo but reads OnAction at click time, so setting OnAction
            // after Initialize, as UserListView does, still works.
            _actionButton.onClick.Add(new EventDelegate(() => { OnAction.Call(userInfo); }));
        }

        public void SetUnderLine(bool visible)
        {
            // The underline object is optional; without it this does nothing.
            if(_underLine != null)
            {
                _underLine.SetActive(visible);
            }
        }

        public void SetButtonVisible(bool visible)
        {
            _actionButton.gameObject.SetActive(visible);
        }
    }
}
