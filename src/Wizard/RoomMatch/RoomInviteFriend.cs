/*
 * Runs the room's friend-invite flow: fetching friends, preloading their icon assets and opening
 * the invite list. It also shows the invited friend grayed as the opponent and cancels an invite.
 * GetFriendList copies friend data into _FrinedList and starts InitCoroutine. InitCoroutine loads
 * the first LOAD_MIN friends' assets directly and waits for them, then queues the rest in
 * _loadQueue. Finished paths go into _loadedList, which the dialog rows read and InviteDialogClose
 * releases. DialogList tracks every open dialog of the flow: its count sets panel depth and
 * DialogAllClose empties it, while IsWaitingAPI is true from sending a cancel request until its
 * success callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Wizard.UIFriend;

namespace Wizard.RoomMatch
{
    public class RoomInviteFriend : MonoBehaviour
    {

        /// <summary>対戦時のルール：通常戦</summary>
        public const int SERVER_ROOM_RULE_NORMAL = 1;
        /// <summary>対戦時のルール：TWOPICK</summary>
        public const int SERVER_ROOM_RULE_TWOPICK = 2;

        [SerializeField]
        private RoomBase _roomUI;

        [SerializeField]
        private GameObject _FriendDialogPrefab;

        [SerializeField]
        private GameObject _GlayOutRootObject;

        protected List<Wizard.UIFriend.Friend.PlayerData> _FrinedList = new List<Wizard.UIFriend.Friend.PlayerData>();

        /// <summary>
        /// Maps a friend's index to the paths queued for that friend. The queue callback gets the
        /// index back as its string id and adds those paths to _loadedList.
        /// </summary>
        protected Dictionary<int, List<string>> _loadQueueDict = new Dictionary<int, List<string>>();
        /// <summary>
        /// Paths for the first LOAD_MIN friends, loaded as one group before the dialog opens.
        /// </summary>
        protected List<string> _loadBookingList = new List<string>();

        protected List<string> _loadedList = new List<string>();
        protected LoadQueue _loadQueue = new LoadQueue();

        /// <summary>
        /// Step between panel depths of stacked dialogs, multiplied by the current DialogList
        /// count.
        /// </summary>
        public const int DIALOG_DEPTH_INTERVAL = 100;

        public List<DialogBase> DialogList { get; set; }

        public bool IsWaitingAPI { get; private set; }

        /// <summary>招待する相手</summary>
        public Wizard.UIFriend.Friend.PlayerData InviteFriend { get; set; }

        /// <summary>
        /// 初期化
        /// </summary>
        protected void Start()
        {
            // DialogList is created here, so it exists only after Start has run.
            DialogList = new List<DialogBase>();
            SetGrayEnemyInfo(new Wizard.UIFriend.Friend.PlayerData(), false);

        }

        /// <summary>
        /// 一度にロードする数(これ以降はキューでロードする)
        /// </summary>
        private const int LOAD_MIN = 6;

        /// <summary>
        /// 友だち招待ダイアログのボタン
        /// </summary>
        public void OnInviteFriendButton()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            InviteGetFriendListTask task = new InviteGetFriendListTask();
            task.SetParameter();
            // GetFriendList is the success callback; no failure callback is passed.
            StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, GetFriendList, null, null, true, false, true, true));
        }

        private void GetFriendList(Cute.NetworkTask.ResultCode in_ResultCode)
        {
            // This loading indicator is closed at the end of InitCoroutine.
            UIManager.GetInstance().createInSceneCenterLoading(false, false, true);



            //一旦リセット
            _FrinedList.Clear();


            Wizard.UIFriend.Friend.PlayerData player = new Wizard.UIFriend.Friend.PlayerData();
            foreach (UserFriend user in Data.FriendInfo.data.friendList)
            {
                player.Copy(user);
                player.TaskTime = Wizard.UIFriend.Friend.UnixTimeToDateTime(Data.FriendInfo.servertime);
                _FrinedList.Add(player);
            }
            StartCoroutine(InitCoroutine());

        }

        private const float GLAY_SCALE = 0.33f;

        /// <summary>
        /// ロードするコルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator InitCoroutine()
        {
            DialogBase dialog;
            _loadedList.Clear();
            _loadBookingList.Clear();
            _loadQueueDict.Clear();

            // Paths already scheduled in this pass, so an asset shared by several friends is
            // requested once. For example, two friends with the same rank share one rank path.
            List<string> tmp_list = new List<string>();

            //load
            for (int i = 0; i < _FrinedList.Count; i++)
            {
                string emblemPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(_FrinedList[i].EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_S);
                string degreePath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(_FrinedList[i].DegreeId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_S);
                // Rank is formatted to two digits, so rank 7 becomes "07".
                string rankPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(_FrinedList[i].Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S);
                string countryPath;
                if (string.IsNullOrEmpty(_FrinedList[i].Country) == false)
                {
                    countryPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(_FrinedList[i].Country, Cute.ResourcesManager.AssetLoadPathType.Country_S);
                }
                else
                {
                    // A friend with no country gets no country asset.
                    countryPath = null;
                }

                List<string> loadPath = new List<string>();
                if (_loadedList.Contains(emblemPath) == false && tmp_list.Contains(emblemPath) == false)
                {
                    tmp_list.Add(emblemPath);
                    loadPath.Add(emblemPath);
                    // Premium emblem material and mask are queued once per emblem id. An id
                    // already in emblem_id_list, including one from an earlier opening, is not
                    // queued again.
                    if (Data.Master.EmblemMgr.IsPremium(_FrinedList[i].EmblemId) && (emblem_id_list.Contains(_FrinedList[i].EmblemId) == false))
                    {
                        //プレミアム称号用のぶっといのを読んでおく
                        emblem_tmp_list.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(_FrinedList[i].EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.EmblemMaterial));
                        emblem_tmp_list.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(_FrinedList[i].EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.EmblemMask));
                        
                        emblem_id_list.Add(_FrinedList[i].EmblemId);
                    }
                }

                if (_loadedList.Contains(degreePath) == false && tmp_list.Contains(degreePath) == false)
                {
                    tmp_list.Add(degreePath);
                    loadPath.Add(degreePath);

                    // Same rule as for emblems: premium degree material and mask are queued once
                    // per degree id listed in degree_id_list.
                    if (Data.Master.DegreeMgr.IsPremium(_FrinedList[i].DegreeId) && (degree_id_list.Contains(_FrinedList[i].DegreeId) == false))
                    {
                        //プレミアム階級用のぶっといのを最初に作っておく

                        degree_tmp_list.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(_FrinedList[i].DegreeId.ToString(), Cute.ResourcesManager.AssetLoadPathType.DegreeMaterial));
                        degree_tmp_list.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(_FrinedList[i].DegreeId.ToString(), Cute.ResourcesManager.AssetLoadPathType.DegreeMask));

                        degree_id_list.Add(_FrinedList[i].DegreeId);
                    }
                }
                if (_loadedList.Contains(rankPath) == false && tmp_list.Contains(rankPath) == false)
                {
                    tmp_list.Add(rankPath);
                    loadPath.Add(rankPath);
                }
                if (countryPath != null && _loadedList.Contains(countryPath) == false && tmp_list.Contains(countryPath) == false)
                {
                    tmp_list.Add(countryPath);
                    loadPath.Add(countryPath);
                }

                //一度に６キャラ以上はキューで読み込むためにためる
                if (LOAD_MIN > i)
                {
                    // Friends with index below LOAD_MIN (0 to 5) are loaded up front. With 10
                    // friends, indices 6 to 9 go to the queue instead.
                    _loadBookingList.AddRange(loadPath);
                }
                else
                {
                    LoadQueue.Callback queueCallback = null;

                    _loadQueueDict.Add(i, loadPath);

                    queueCallback = (string id) =>
                    {

                        _loadedList.AddRange(_loadQueueDict[int.Parse(id)]);
                    };

                    // The queue id is the friend index as a string, which the callback parses back
                    // to find the entry in _loadQueueDict.
                    _loadQueue.AddToLast(i.ToString(), loadPath, null, queueCallback);
                }
            }
            bool loadEndFlg = false;
            // The premium material and mask groups are started but not waited on; only the booking
            // list gates the dialog.
            StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(degree_tmp_list, null, true));
            StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(emblem_tmp_list, null, true));
            StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(_loadBookingList, () =>
            {

                loadEndFlg = true;
            }, true));
            // Waits only for the booking-list load callback before going on.
            while (loadEndFlg == false)
            {
                yield return null;
            }

            //ロードが終わったらリストに登録


            _loadedList.AddRange(_loadBookingList);

            // Queued friends start loading only after the first group is done and registered, and
            // their paths join _loadedList one by one as each finishes.
            _loadQueue.StartLoad();


            // With no friends, a plain message dialog is shown instead of the list.
            if (_FrinedList.Count == 0)
            {

                //誘える友だちがいないとき
                dialog = UIManager.GetInstance().CreateDialogClose(isBlur: false);
                dialog.SetTitleLabel(Data.SystemText.Get("RoomBattle_0122"));
                dialog.SetText(Data.SystemText.Get("RoomBattle_0059"));
                dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
                dialog.SetPanelDepth(DialogList.Count * RoomInviteFriend.DIALOG_DEPTH_INTERVAL);

                //クローズしたら自分のリストから消す
                dialog.OnClose = () =>
                {
                    DialogList.Remove(dialog);
                };

            }
            else
            {


                RoomInviteDialog instanceDialog = GameObject.Instantiate<GameObject>(this._FriendDialogPrefab).GetComponent<RoomInviteDialog>();

                dialog = UIManager.GetInstance().CreateDialogClose(isBlur: false);
                dialog.SetTitleLabel(Data.SystemText.Get("RoomBattle_0122"));

                //こいつを指定する
                dialog.SetObj(instanceDialog.gameObject);
                dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
                dialog.SetPanelDepth(DialogList.Count * RoomInviteFriend.DIALOG_DEPTH_INTERVAL);
                dialog.SetSize(DialogBase.Size.M);

                // Init runs after the list is placed into the dialog.
                instanceDialog.Init(this._FrinedList, _loadedList, _roomUI, this);

                // OnCloseStart turns off row taps, starts releasing the loaded assets and drops
                // the dialog from DialogList.
                dialog.OnCloseStart = () =>
                {
                    instanceDialog.DisableTouch();//中からのタッチを無効にする

                    //読み込んだアセットを削除する
                    StartCoroutine(InviteDialogClose());


                    DialogList.Remove(dialog);
                };
            }
            // Sets the SystemUI layer on the dialog and its children.
            dialog.gameObject.SetLayer(LayerMask.NameToLayer("SystemUI"), true);

            DialogList.Add(dialog);

            // Closes the loading indicator opened in GetFriendList.
            UIManager.GetInstance().closeInSceneCenterLoading(immediate: true);
        }



        /// <summary>
        /// Clears the load queue, waits until the queue no longer reports clearing, then removes
        /// every path in _loadedList. Releasing happens only after clearing ends.
        /// </summary>
        protected IEnumerator InviteDialogClose()
        {

            UIManager.GetInstance().createInSceneCenterLoading(false, false, true);

            _loadQueue.Clear();
            //ローダークリアー待ち
            while (_loadQueue.IsClearing == true)
            {
                yield return null;
            }

            Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadedList);


            UIManager.GetInstance().closeInSceneCenterLoading(immediate: true);
        }

        /// <summary>
        /// ダイアログを全部閉じちゃう
        /// </summary>
        public void DialogAllClose()
        {

            // Closing a dialog runs its OnClose or OnCloseStart handler, and those remove it from
            // DialogList. Iterating a copy keeps that removal from shifting indices mid-loop, and
            // the list is emptied afterwards.
            List<DialogBase> tmpDialogList = new List<DialogBase>(DialogList.Count);
            for (int i = 0; i < DialogList.Count; i++)
            {
                tmpDialogList.Add(DialogList[i]);
            }
            //全部閉じる
            for (int i = 0; i < tmpDialogList.Count; i++)
            {
                tmpDialogList[i].Close();
            }
            DialogList.Clear();

        }


        public void SetGrayEnemyInfo(Wizard.UIFriend.Friend.PlayerData inFriendData, bool inIsGray)
        {
            // Only a true inIsGray does anything. The friend's data is copied into a RoomVisitor
            // and shown through the room UI.
            if (inIsGray)
            {
                RoomVisitor roomVisit = new RoomVisitor();

                roomVisit.ViewerId = inFriendData.ViewerId;
                roomVisit.Name = inFriendData.Name;
                roomVisit.Emblem = inFriendData.EmblemId;
                roomVisit.Degree = inFriendData.DegreeId;
                roomVisit.Country = inFriendData.Country;
                roomVisit.Rank = inFriendData.Rank;
                roomVisit.IsFriend = inFriendData.isFriend;
                roomVisit.IsSameGuildMember = inFriendData.IsSameGuildMember;
                StartCoroutine(LoadAndSetEnemyInfo(roomVisit));
            }
        }

        /// <summary>
        /// 遅延ロードして相手情報を表示してもらおう
        /// </summary>
        /// <returns></returns>
        protected IEnumerator LoadAndSetEnemyInfo(RoomVisitor playerData)
        {
            // Yields the room UI's display routine, so it runs as part of this coroutine.
            yield return _roomUI.DisplayInviteFriendInfo(playerData);
        }


        /// <summary>
        /// 招待を取り消す
        /// </summary>
        public void OnClickInviteCancel()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            // The inviting flag is cleared before the cancel request is sent.
            RoomBase.ConnectController.OppoCtrl.Target.IsFriendInviting = false;
            InviteCancelTask task = new InviteCancelTask();
            // InviteFriend must already be set, which RoomInviteDialog does when an invite
            // succeeds.
            task.SetParameter(InviteFriend.ViewerId, Cute.Certification.ViewerId);
            IsWaitingAPI = true;
            StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, InviteCancelSucess, null, null, true, false, true, true));

        }

        /// <summary>
        /// 招待がキャンセルされたよ
        /// </summary>
        protected void InviteCancelSucess(Cute.NetworkTask.ResultCode in_ResultCode)
        {
            // Only the success callback resets the flag; no failure callback is passed on the
            // request above.
            IsWaitingAPI = false; //キャンセル後はfalse

            _roomUI.OnInviteCancel();
        }

        /// <summary>
        /// Paths and ids for premium degree and emblem assets, filled by InitCoroutine. The id
        /// lists stop the same premium assets from being queued twice.
        /// </summary>
        public List<string> degree_tmp_list = new List<string>();
        public List<int> degree_id_list = new List<int>();


        public List<string> emblem_tmp_list = new List<string>();
        public List<long> emblem_id_list = new List<long>();
    }
}
