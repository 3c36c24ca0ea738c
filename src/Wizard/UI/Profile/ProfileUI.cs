/*
 * Drives the profile screen. onFirstStart builds the nine tabs and the child parts once, and each
 * onOpen starts Init. Init waits for global loading and for any running Final, then runs the
 * monthly master reset. It fetches master ranking history when the player holds master rank in
 * either format, then fetches the profile, initialises the pages and shows page 0. A lock counter
 * makes Init wait on network callbacks and on other callers of Lock. Asset paths gathered in the
 * load list are unloaded together in Final, and each page change shows a touch-blocking object for
 * a short time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cute;
using Wizard.Protocol.Api;

namespace Wizard.UI.Profile
{
    using static Cute.Toolbox;
    /// <summary>
    /// Profile UI
    /// </summary>
    public class ProfileUI : UIBase
    {
        #region InspectorProperty
        [SerializeField]
        private GameObject _preventTouchObject;
        [SerializeField]
        private Common.TabList _tabList;
        [SerializeField]
        public ClassWinNumList _classWinNumList;
        [SerializeField]
        private Wizard.UI.Profile.MainPage _mainPage;
        [SerializeField]
        private Wizard.UI.Profile.ClassPage _classPage;
        [SerializeField]
        private NtProfileUI _profileUI;
        /// <summary>アクティブ時のパネルDepth</summary>
        [SerializeField]
        public int _activePanelDepth = 15;
        /// <summary>非アクティブ時のパネルDepth</summary>
        [SerializeField]
        public int _inactivePanelDepth = 13;
        /// <summary>出現アニメーション時間</summary>
        [SerializeField]
        private float _appearTime = 0.1f;
        /// <summary>消失アニメーション時間</summary>
        [SerializeField]
        private float _disappearTime = 0.05f;
        #endregion InspectorProperty

        /// <summary> メインページ番号</summary>
        private const int MAIN_PAGE_NO = 0;
        /// <summary>起動時ページ番号</summary>
        private const int PAGE_NO_ONSTART = 0;

        /// <summary> ロードリスト </summary>
        private List<string> _loadList = new List<string>();
        /// <summary> 全シーン終了フラグ</summary>
        private static bool s_isFinalizing;

        /// <summary> ロック中カウンタ </summary>
        private int _lockCnt;
        /// <summary>タッチブロック中カウンタ</summary>
        private int _preventTouchActiveCnt;

        /// <summary>マスターメニュー関連情報を取得したか</summary>
        public bool IsGotMasterMenuInfo { get; private set; }

        /// <summary>プロフィール取得タスク</summary>
        private ProfileTask _profileTask;

        // -------------------------------------------------
        // インタフェース
        // -------------------------------------------------
        /// <summary> 1つ前に表示していたページ番号 </summary>
        public int PrevPageNo { get; private set; }
        /// <summary> 表示ページ番号 </summary>
        public int DispPageNo { get; private set; }
        /// <summary>シーンインスタンス</summary>
        private static ProfileUI _instance;
        /// <summary>
        /// Set only in onFirstStart, so it is null until the first start and then refers to the
        /// latest instance started.
        /// </summary>
        public static ProfileUI Instance { get { return _instance; } }

        // -------------------------------------------------
        // override from UIBase
        // -------------------------------------------------
        /// <summary>
        /// 共通背景を使うか
        /// </summary>
        public override bool IsUseCommonBackground()
        {
            return true;
        }

        /// <summary>
        /// 初起動処理
        /// </summary>
        public override void onFirstStart()
        {
            IsShowFooterMenu = true;
            // The instance is set before the child Create calls, so any of them that read Instance
            // see this object.
            _instance = this;
            CreateTab();
            _classWinNumList.Create();
            _mainPage.Create(this);
            _profileUI.Create(this);
            base.onFirstStart();
        }

        /// <summary>
        /// 画面開始時イベント
        /// </summary>
        protected override void onOpen()
        {
            base.onOpen();
            StartCoroutine(Init());
        }

        /// <summary>
        /// 終了時処理
        /// </summary>
        protected override void onClose()
        {
            // Final runs on the UIManager's coroutine runner rather than this component, and
            // base.onClose is held back until Final has finished.
            UIManager.GetInstance().StartCoroutine(Final());
        }

        /// <summary> ロードリストに追加 </summary>
        public void AddToLoadList(string path)
        {
            _loadList.Add(path);
        }
        /// <summary> ロードリストに追加 </summary>
        public void AddToLoadList(List<string> pathList)
        {
            _loadList.AddRange(pathList);
        }
        /// <summary> ロードリストから削除 </summary>
        public void RemoveFromLoadList(string path)
        {
            // List.Remove drops only the first match, so a path added twice must be removed twice
            // before it leaves the list.
            _loadList.Remove(path);
        }
        /// <summary> ロードリストから削除 </summary>
        public void RemoveFromLoadList(List<string> pathList)
        {
            for (int i = 0; i < pathList.Count; ++i)
                RemoveFromLoadList(pathList[i]);
        }

        /// <summary> ロック </summary>
        public void Lock() { ++_lockCnt; }
        /// <summary> アンロック </summary>
        public void Unlock() { --_lockCnt; }
        /// <summary> ロック状態取得 </summary>
        private bool IsLocked() { return _lockCnt > 0; }

        /// <summary>
        /// マスターメニューを開いているかどうか
        /// </summary>
        public bool IsOpenMasterMenu()
        {
            // True when the player holds master rank in Rotation or in Unlimited; Init fetches
            // ranking history only in that case.
            return PlayerStaticData.IsMasterRank(Format.Rotation) || PlayerStaticData.IsMasterRank(Format.Unlimited);
        }

        // -------------------------------------------------
        // プライベート関数
        // -------------------------------------------------
        /// <summary>
        /// アルファトゥイーン開始
        /// </summary>
        /// <param name="ta">アルファトゥイーンコンポーネント</param>
        /// <param name="isAppear">表示使用のパーツか？(false：消失使用のパーツ)</param>
        /// <param name="isAnimate">表示アニメーションを使用する？(true:使用する)</param>
        public float StartTweenAlpha(TweenAlpha ta, bool isAppear, bool isAnimate)
        {
            // Example with the defaults: appearing animates alpha 0 to 1 over 0.1 and returns 0.1;
            // disappearing animates 1 to 0 over 0.05.
            if (isAnimate)
            {
                ta.from = isAppear ? 0.0f : 1.0f;
                ta.to = isAppear ? 1.0f : 0.0f;
                ta.duration = isAppear ? _appearTime : _disappearTime;
            }
            else
            {
                // Without animation, from and to are the same end value and duration is 0, so the
                // tween snaps straight to its final alpha.
                ta.from = ta.to = isAppear ? 1.0f : 0.0f;
                ta.duration = 0;
            }
            ta.ResetToBeginning();
            ta.PlayForward();
            return ta.duration;
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        IEnumerator Init()
        {
            while (!Global.IS_LOAD_ALLDONE) { yield return null; }
            // s_isFinalizing is static, so a new Init waits until the Final of an earlier screen
            // instance has unloaded its assets.
            while (s_isFinalizing) { yield return null; }
            // 月明け切り替わり処理
            yield return StartCoroutine(MasterResetMonthTask.MasterReset());

            // マスターメニュー関連情報を受信
            IsGotMasterMenuInfo = false;
            if (IsOpenMasterMenu())
            {
                RankingMasterMyHistoriesTask gmmrit = new RankingMasterMyHistoriesTask();
                gmmrit.SkipCuteTimeOutPopup();
                gmmrit.SkipCuteHttpStatusErrorPopup();
                gmmrit.SkipAllCuteResultCodeCheckErrorPopup();
                // Failures come back through OnFailure or OnError; both go to
                // CommonError_GetMasterMenuInfo, which clears IsGotMasterMenuInfo and calls
                // Unlock, so the wait below still ends.
                StartCoroutine(NetworkManager.Connect(gmmrit, OnSuccess_GetMasterMenuInfo, OnFailure_GetMasterMenuInfo, OnError_GetMasterMenuInfo, retryAllErrorFor1Min: true));
                // The lock is released by whichever master-menu callback runs, and the loop below
                // holds Init until the counter reaches zero.
                Lock();
                while (IsLocked()) { yield return null; }
            }

            // プロフィール取得
            bool finishProfileReceive = false;
            _profileTask = new ProfileTask();
            StartCoroutine(NetworkManager.Connect(_profileTask, (result) =>
            {
                // The flag is set from the single callback given to Connect, whatever its result,
                // and Init then uses _profileTask as it is.
                finishProfileReceive = true;
            }));
            while (finishProfileReceive == false) { yield return null; }

            _tabList.Reset();
            _classWinNumList.Init();
            _profileUI._masterMenu.LoadAndSet();
            _mainPage.Init(_profileTask);

            // A second wait covers any Lock taken by the initialisation calls above or by other
            // callers, so the first page is not shown while work is still pending.
            while (IsLocked()) { yield return null; }
            //ページの初期表示
            PrevPageNo = DispPageNo = -1;//起動時はnone
            ChangePage(PAGE_NO_ONSTART, isAnimate: false);

            //シーン準備完了
            UIManager.GetInstance().OnReadyViewScene();
        }
        /// <summary>
        /// 終了処理
        /// </summary>
        private IEnumerator Final()
        {
            // While this is true, a newly opened screen's Init stays in its waiting loop.
            s_isFinalizing = true;
            GameMgr.GetIns().GetSoundMgr().StopVoiceAll();

            // ロードリストにあるResourcesをアンロード
            ResourcesManager.RemoveAssetGroup(_loadList);
            // The list is cleared after unloading so that paths added during the next opening are
            // not unloaded twice.
            _loadList.Clear();

            yield return _mainPage.Final();

            s_isFinalizing = false;
            base.onClose();
        }

        /// <summary>
        /// 受信成功処理
        /// </summary>
        /// <param name="code">リザルトコード</param>
        private void OnSuccess_GetMasterMenuInfo(NetworkTask.ResultCode code)
        {
            // Reads entries 0 and 1, so the response must hold at least two history groups. The
            // flag is true only when either group has at least one ranking history.
            IsGotMasterMenuInfo = Data.RankingMasterMyHistories != null && (Data.RankingMasterMyHistories[0].rankingHistories.Count > 0 || Data.RankingMasterMyHistories[1].rankingHistories.Count > 0);
            Unlock();
        }
        /// <summary>
        /// 受信失敗処理
        /// </summary>
        /// <param name="code">リザルトコード</param>
        private void OnFailure_GetMasterMenuInfo(NetworkTask.ResultCode code)
        {
            CommonError_GetMasterMenuInfo();
        }
        /// <summary>
        /// エラー処理
        /// </summary>
        /// <param name="code">エラーコード</param>
        private void OnError_GetMasterMenuInfo(int code)
        {
            CommonError_GetMasterMenuInfo();
        }
        /// <summary>
        /// 共通エラー処理
        /// </summary>
        private void CommonError_GetMasterMenuInfo()
        {
            IsGotMasterMenuInfo = false;
            Unlock();
        }

        /// <summary> Info系受信成功時コールバック(暫定) </summary>
        private void OnSuccess_GetInfo(NetworkTask.ResultCode code)
        {
            Unlock();
        }
        /// <summary> Info系受信失敗時コールバック(暫定)</summary>
        private void OnFailure_GetInfo(NetworkTask.ResultCode code)
        {
            Unlock();
        }
        /// <summary> Info系エラー受信時コールバック(暫定)</summary>
        private void OnError_GetInfo(int code)
        {
            Unlock();
        }

        /// <summary>
        /// タブ生成
        /// </summary>
        private void CreateTab()
        {
            const int tabCnt = 9;
            for (int i = 0; i < tabCnt; ++i)
            {
                // Tab 0 is the main page and tabs 1 to 8 are class pages; their keys run from
                // class_tab_00 to class_tab_08.
                bool isMainPage = i == 0;
                // The loop variable is copied because a for loop shares one variable across
                // iterations; without the copy every tab would call ChangePage(9).
                int newIdx = i;
                //タブ番号0がメインページ
                var tab = _tabList.AddTab(_ => ChangePage(newIdx, isAnimate: true), string.Format("class_tab_{0:00}", i));
                // デバッグ用
                tab.name = (isMainPage ? "Main" : "Class_" + i.ToString()) + "(Clone)";
            }
        }

        /// <summary>
        /// ページ切り替え
        /// </summary>
        /// <param name="pageNo">表示したいページ番号</param>
        /// <param name="isAnimate">アニメーションさせる？</param>
        private void ChangePage(int pageNo, bool isAnimate)
        {
            // Pressing the tab of the page already shown does nothing and starts no touch block.
            if (DispPageNo == pageNo) { return; }//同じページはなにもしない

            PrevPageNo = DispPageNo;
            DispPageNo = pageNo;
            bool isMainPage = (pageNo == MAIN_PAGE_NO);

            // The main page receives both page numbers, so it can handle moves between class pages
            // as well as to and from the main page.
            _mainPage.SetActive(isMainPage, isAnimate, PrevPageNo, DispPageNo);
            // With the defaults this blocks touch for max(0.1, 0.05) = 0.1 seconds.
            ActivatePreventTouch(Mathf.Max(_appearTime, _disappearTime)); // 出現・消失の長い方の時間でタッチを止める
        }

        /// <summary>
        /// 一定時間タッチを止める
        /// </summary>
        /// <param name="time">activeにする時間</param>
        private void ActivatePreventTouch(float time)
        {
            // A zero or negative time schedules nothing, so the counter and the object are left as
            // they are.
            if (time <= 0f) { return; }
            // Each call schedules its own InactivatePreventTouch. With two page changes 0.05
            // apart, the count goes to 2, and the object hides only when the second timer brings
            // it back to 0.
            ++_preventTouchActiveCnt;
            Invoke("InactivatePreventTouch", time);
            if (!_preventTouchObject.activeSelf)
                _preventTouchObject.SetActive(true);
        }
        private void InactivatePreventTouch()
        {
            --_preventTouchActiveCnt;
            if (_preventTouchActiveCnt <= 0)
                if (_preventTouchObject.activeSelf)
                    _preventTouchObject.SetActive(false);
        }
        public void UpdateEmblem(long uid)
        {
            // UpdateEmblem, UpdateDegree and UpdateSkin only pass the call on to the profile part;
            // UpdateSkin calls its UpdateClassPage.
            _profileUI.UpdateEmblem(uid);
        }
        public void UpdateDegree(int uid)
        {
            _profileUI.UpdateDegree(uid);
        }
        public void UpdateSkin()
        {
            _profileUI.UpdateClassPage();
        }
    }
}
