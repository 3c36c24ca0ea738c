using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard
{
    public class LoadingViewManager
    {
        private LoadingInScene _lodingInSceneObj = null;

        private bool _loadingInSceneForce = false;

        private bool _loadingInSceneCenterForce = false;

        private LoadingInScene _lodingInSceneCenterObj = null;

        private LoadingInScene _lodingInSceneMatchingObj = null;

        private LoadingInScene _lodingInSceneBattleObj = null;

        private LoadingBase _loadingInDownLoad;

        private LoadingInScene _loadingInNetworkOffline;

        private GameObject _bgDownloadInfo;

        private int _loadingCnt = 0;

        private static readonly float LOADINGINSCENE_ALPHA = 1f;

        private static readonly float LOADINGINSCENE_PANELFADEINDUR = 0.1f;

        public void CreateResourceDownload()
        {
            if (!(UIManager.GetInstance().isNoAvailMemory))
            {
                // The count starts again from zero each time, so the first progress tween starts
                // from 0.
                _loadingCnt = 0;
                LoadingBase loadingBase = UIManager.GetInstance().LoadingInDownLoadPrefab;
                if ((UnityEngine.Object)loadingBase == (UnityEngine.Object)null)
                {
                    // If UIManager has no prefab, it falls back to loading one from Resources.
                    loadingBase = (Resources.Load("UI/layoutParts/LoadingInDownload", typeof(LoadingBase)) as LoadingBase);
                }
                if ((UnityEngine.Object)_loadingInDownLoad == (UnityEngine.Object)null)
                {
                    _loadingInDownLoad = (UnityEngine.Object.Instantiate(loadingBase) as LoadingBase);
                    _loadingInDownLoad.transform.parent = UIManager.GetInstance().LoadingLayerObject.transform;
                    _loadingInDownLoad.transform.localPosition = Vector3.zero;
                    _loadingInDownLoad.transform.localScale = Vector3.one;
                    UIManager.GetInstance().CreatFadeObj();
                }
            }
        }

        public void FadeOutResourceDownload()
        {
            if ((UnityEngine.Object)_loadingInDownLoad != (UnityEngine.Object)null)
            {
                _loadingInDownLoad.fadeOutLoading();
            }
        }

        public void CloseResourceDownload()
        {
            if ((UnityEngine.Object)_loadingInDownLoad != (UnityEngine.Object)null)
            {
                _loadingInDownLoad.closeLoading();
            }
        }

        /// <summary>
        /// This is true if any overlay's own GameObject is active. The network-offline overlay is
        /// not checked.
        /// </summary>
        public bool IsOpenAny()
        {
            if ((UnityEngine.Object)_loadingInDownLoad != (UnityEngine.Object)null && _loadingInDownLoad.gameObject.activeSelf)
            {
                return true;
            }
            if ((UnityEngine.Object)_lodingInSceneObj != (UnityEngine.Object)null && _lodingInSceneObj.gameObject.activeSelf)
            {
                return true;
            }
            if ((UnityEngine.Object)_lodingInSceneCenterObj != (UnityEngine.Object)null && _lodingInSceneCenterObj.gameObject.activeSelf)
            {
                return true;
            }
            if ((UnityEngine.Object)_lodingInSceneMatchingObj != (UnityEngine.Object)null && _lodingInSceneMatchingObj.gameObject.activeSelf)
            {
                return true;
            }
            if ((UnityEngine.Object)_lodingInSceneBattleObj != (UnityEngine.Object)null && _lodingInSceneBattleObj.gameObject.activeSelf)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This uses activeInHierarchy, unlike IsOpenAny, so an inactive parent layer counts as not
        /// shown.
        /// </summary>
        public bool IsEnableInSceneCenterObj()
        {
            if ((UnityEngine.Object)_lodingInSceneCenterObj != (UnityEngine.Object)null && _lodingInSceneCenterObj.gameObject.activeInHierarchy)
            {
                return true;
            }
            return false;
        }

        public void CreateInScene(bool notBlack = false, bool notCollider = false, bool force = true, int playIndex = -1)
        {
            if (UIManager.GetInstance().isNoAvailMemory)
            {
                return;
            }
            // The force flag is OR-ed in and stays set until a close call clears it. While it is
            // set, a close with force false does nothing, so only a forced close can hide an
            // overlay that a forced create opened.
            _loadingInSceneForce |= force;
            if ((UnityEngine.Object)_lodingInSceneObj == (UnityEngine.Object)null)
            {
                _lodingInSceneObj = UnityEngine.Object.Instantiate(UIManager.GetInstance().LoadingInScenePrefab);
                _lodingInSceneObj.transform.parent = UIManager.GetInstance().LoadingLayerObject.transform;
                _lodingInSceneObj.transform.localScale = Vector3.one;
                _lodingInSceneObj.FadeIn(notBlack, notCollider, LOADINGINSCENE_ALPHA, LOADINGINSCENE_PANELFADEINDUR);
            }
            else if (!_lodingInSceneObj.isActiveAndEnabled || _lodingInSceneObj.IsFadeout)
            {
                _lodingInSceneObj.gameObject.SetActive(value: true);
                _lodingInSceneObj.FadeIn(notBlack, notCollider, LOADINGINSCENE_ALPHA, LOADINGINSCENE_PANELFADEINDUR);
            }
        }

        public void CloseInScene(bool force = true)
        {
            // When memory is flagged as unavailable, the create calls make nothing, so close is
            // skipped as well.
            if (!UIManager.GetInstance().isNoAvailMemory && (UnityEngine.Object)_lodingInSceneObj != (UnityEngine.Object)null && (force || !_loadingInSceneForce))
            {
                _lodingInSceneObj.FadeOut();
                _loadingInSceneForce = false;
            }
        }

        public LoadingInScene CreateInSceneMatching(bool notBlack = false, bool notCollider = false)
        {
            if (UIManager.GetInstance().isNoAvailMemory)
            {
                return null;
            }
            if ((UnityEngine.Object)_lodingInSceneMatchingObj == (UnityEngine.Object)null)
            {
                _lodingInSceneMatchingObj = UnityEngine.Object.Instantiate(UIManager.GetInstance().LoadingInSceneMatchingPrefab);
                _lodingInSceneMatchingObj.transform.parent = UIManager.GetInstance().LoadingLayerObject.transform;
                _lodingInSceneMatchingObj.transform.localScale = Vector3.one;
                _lodingInSceneMatchingObj.FadeIn(notBlack, notCollider, LOADINGINSCENE_ALPHA, 0.5f);
            }
            else if (!_lodingInSceneMatchingObj.isActiveAndEnabled || _lodingInSceneMatchingObj.IsFadeout)
            {
                _lodingInSceneMatchingObj.gameObject.SetActive(value: true);
                _lodingInSceneMatchingObj.FadeIn(notBlack, notCollider, LOADINGINSCENE_ALPHA, 0.5f);
            }
            // The matching head is shown on every call, including when the overlay was already
            // visible.
            isShowMatchingHead(isShow: true);
            return _lodingInSceneMatchingObj;
        }

        public LoadingInScene CloseInSceneMatching()
        {
            if (UIManager.GetInstance().isNoAvailMemory)
            {
                return null;
            }
            if ((UnityEngine.Object)_lodingInSceneMatchingObj != (UnityEngine.Object)null)
            {
                _lodingInSceneMatchingObj.FadeOut();
            }
            return _lodingInSceneMatchingObj;
        }

        public LoadingInScene CreateInSceneBattle(bool notBlack = false, bool notCollider = false)
        {
            // The mini-size button is hidden before the memory check, so it changes even when no
            // overlay is made. CloseInSceneBattle mirrors this.
            NtCustomPlugin.HideMiniSizeBtn(enable: true);
            if (UIManager.GetInstance().isNoAvailMemory)
            {
                return null;
            }
            // The flag is set only when the overlay really opens. The asset counter reset and the
            // progress setup then run once per showing, not on every call.
            bool flag = false;
            if ((UnityEngine.Object)_lodingInSceneBattleObj == (UnityEngine.Object)null)
            {
                _lodingInSceneBattleObj = UnityEngine.Object.Instantiate(UIManager.GetInstance().LoadingInSceneBattlePrefab);
                _lodingInSceneBattleObj.transform.parent = UIManager.GetInstance().LoadingLayerObject.transform;
                _lodingInSceneBattleObj.transform.localScale = Vector3.one;
                _lodingInSceneBattleObj.FadeIn(notBlack, notCollider, LOADINGINSCENE_ALPHA, 0.5f);
                flag = true;
            }
            else if (!_lodingInSceneBattleObj.isActiveAndEnabled || _lodingInSceneBattleObj.IsFadeout)
            {
                _lodingInSceneBattleObj.gameObject.SetActive(value: true);
                _lodingInSceneBattleObj.FadeIn(notBlack, notCollider, LOADINGINSCENE_ALPHA, 0.5f);
                flag = true;
            }
            if (flag)
            {
                Cute.Toolbox.AssetManager.ResetLoadCount();
                _lodingInSceneBattleObj.SetShowProgress(true, true);
                if ((bool)_lodingInSceneBattleObj.ProgressObj)
                {
                    _lodingInSceneBattleObj.ProgressObj.setLoadingComment(Data.SystemText.Get("System_0001"));
                    _lodingInSceneBattleObj.ProgressObj.setMaxAssetsNum(true, 145f);
                }
            }
            return _lodingInSceneBattleObj;
        }

        public LoadingInScene CloseInSceneBattle()
        {
            NtCustomPlugin.HideMiniSizeBtn(enable: false);
            if (UIManager.GetInstance().isNoAvailMemory)
            {
                return null;
            }
            if ((UnityEngine.Object)_lodingInSceneBattleObj != (UnityEngine.Object)null)
            {
                _lodingInSceneBattleObj.FadeOut();
            }
            return _lodingInSceneBattleObj;
        }

        public void CreateInSceneCenter(bool notBlack = false, bool notCollider = false, bool force = true, string overrideText = null)
        {
            if (!UIManager.GetInstance().isNoAvailMemory)
            {
                // The center overlay always gets its black background; the caller's notBlack is
                // ignored.
                notBlack = false;
                if ((UnityEngine.Object)_lodingInSceneCenterObj == (UnityEngine.Object)null)
                {
                    _lodingInSceneCenterObj = UnityEngine.Object.Instantiate(UIManager.GetInstance().LoadingInSceneCenterPrefab);
                    _lodingInSceneCenterObj.transform.parent = UIManager.GetInstance().LoadingLayerObject.transform;
                    _lodingInSceneCenterObj.transform.localScale = Vector3.one;
                }
                // Unlike the plain in-scene overlay, this one is activated and faded in on every
                // call, even while it is already visible.
                _loadingInSceneCenterForce |= force;
                _lodingInSceneCenterObj.gameObject.SetActive(value: true);
                _lodingInSceneCenterObj.FadeIn(notBlack, notCollider, LOADINGINSCENE_ALPHA, 0.5f, overrideText);
            }
        }

        public void CloseInSceneCenter(bool force = true, bool disableCollider = false)
        {
            if (!UIManager.GetInstance().isNoAvailMemory && (UnityEngine.Object)_lodingInSceneCenterObj != (UnityEngine.Object)null && (force || !_loadingInSceneCenterForce))
            {
                _lodingInSceneCenterObj.FadeOut(disableCollider);
                _loadingInSceneCenterForce = false;
            }
        }

        public void CreateInSceneNetworkOffline()
        {
            if (!UIManager.GetInstance().isNoAvailMemory)
            {
                if ((UnityEngine.Object)_loadingInNetworkOffline == (UnityEngine.Object)null)
                {
                    _loadingInNetworkOffline = UnityEngine.Object.Instantiate(UIManager.GetInstance().LoadingForNetworkOfflinePrefab);
                    _loadingInNetworkOffline.transform.parent = UIManager.GetInstance().LoadingLayerObject.transform;
                    _loadingInNetworkOffline.transform.localScale = Vector3.one;
                }
                _loadingInNetworkOffline.gameObject.SetActive(value: true);
                // The offline overlay never blocks input behind it, since notCollider is true, and
                // it uses a half alpha instead of the full one.
                _loadingInNetworkOffline.FadeIn(false, true, 0.5f, 0.5f);
            }
        }

        public void CloseInSceneNotNetwork()
        {
            if (!UIManager.GetInstance().isNoAvailMemory && (UnityEngine.Object)_loadingInNetworkOffline != (UnityEngine.Object)null)
            {
                _loadingInNetworkOffline.FadeOut();
            }
        }

        public void CreateBackgroundDownloadInfo()
        {
            if (!((UnityEngine.Object)_bgDownloadInfo != (UnityEngine.Object)null))
            {
                _bgDownloadInfo = (UnityEngine.Object.Instantiate(Resources.Load("UI/layoutParts/BgDownloadInfo")) as GameObject);
                _bgDownloadInfo.transform.parent = UIManager.GetInstance().LoadingLayerObject.transform;
                _bgDownloadInfo.transform.localPosition = Vector3.zero;
                _bgDownloadInfo.transform.localScale = Vector3.one;
            }
        }

        public void DestroyBackgroundDownloadInfo()
        {
            if ((UnityEngine.Object)_bgDownloadInfo != (UnityEngine.Object)null)
            {
                UnityEngine.Object.Destroy(_bgDownloadInfo);
                _bgDownloadInfo = null;
            }
        }

        public void UpdateLoadingNum(int percent)
        {
            // The tween runs from the last reported value to the new one over 0.25 s and calls
            // UpdateHandler on the UIManager object each step. The counter is reset to 0 when the
            // download overlay is created.
            int loadingCnt = _loadingCnt;
            _loadingCnt = percent;
            iTween.ValueTo(UIManager.GetInstance().gameObject, iTween.Hash("from", loadingCnt, "to", _loadingCnt, "time", 0.25f, "onupdate", "UpdateHandler"));
        }

        public void setMatcingCharaIdNt(int charaId)
        {
            if ((UnityEngine.Object)_lodingInSceneMatchingObj != (UnityEngine.Object)null)
            {
                _lodingInSceneMatchingObj.setHeadTexture(charaId);
            }
        }

        public void isShowMatchingHead(bool isShow)
        {
            if ((UnityEngine.Object)_lodingInSceneMatchingObj != (UnityEngine.Object)null)
            {
                _lodingInSceneMatchingObj.isShowMatchingHead(isShow);
            }
        }
    }
    public class MovieSubtitles : MonoBehaviour
    {
        private class SubtitlesData
        {
            public string Text { get; private set; }

            public int StartPositionTime { get; private set; }

            public int EndPositionTime { get; private set; }

            public SubtitlesData(string text, int startPositionTime, int endPositionTime)
            {
                Text = text;
                StartPositionTime = startPositionTime;
                EndPositionTime = endPositionTime;
            }
        }

        private enum eStateSubtitles
        {
            READY,
            WAIT_DISPLAY_START,
            WAIT_DISPLAY_END,
            FINISH
        }

        [SerializeField]
        private UILabel _labelMovieSubtitles;

        /// <summary>
        /// When subtitles are turned off in player prefs, the component destroys itself right away
        /// instead of playing.
        /// </summary>
        public void PlaySubtitles(string subtitlesCSV)
        {
            if (!PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.MOVIE_SUBTITLES))
            {
                Finish();
            }
            else
            {
                List<SubtitlesData> subtitlesDataList = ParseSubtitlesData(subtitlesCSV);
                gameObject.SetLayer(LayerMask.NameToLayer("SystemUI"), true);
                _labelMovieSubtitles.gameObject.SetActive(value: true);
                StartCoroutine(ISubtitlesOnPlayMovie(subtitlesDataList));
            }
        }

        public void Finish()
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }

        /// <summary>
        /// The CSV is read with its header row handled by the flag passed in. Each row needs text,
        /// start and end as integer seek positions. A short row or a non-numeric time throws here.
        /// </summary>
        private List<SubtitlesData> ParseSubtitlesData(string subtitlesCSV)
        {
            List<SubtitlesData> list = new List<SubtitlesData>();
            foreach (ArrayList row in Cute.Utility.ConvertCSV(subtitlesCSV, true))
            {
                string[] item = (string[])row.ToArray(typeof(string));
                string text = item[0];
                int startPositionTime = int.Parse(item[1]);
                int endPositionTime = int.Parse(item[2]);
                list.Add(new SubtitlesData(text, startPositionTime, endPositionTime));
            }
            return list;
        }

        /// <summary>
        /// This state machine steps through the entries in order, one per frame at most while
        /// waiting. It shows an entry's text once the seek position passes its start and clears it
        /// once the position passes its end. Entries must be sorted by time: a seek past several
        /// entries shows each of them for a single frame. After the last entry the component
        /// destroys itself.
        /// </summary>
        private IEnumerator ISubtitlesOnPlayMovie(List<SubtitlesData> subtitlesDataList)
        {
            int index = 0;
            SubtitlesData data = null;
            eStateSubtitles state = eStateSubtitles.READY;
            _labelMovieSubtitles.text = string.Empty;
            while (true)
            {
                switch (state)
                {
                    case eStateSubtitles.READY:
                        if (index < subtitlesDataList.Count)
                        {
                            data = subtitlesDataList[index];
                            state = eStateSubtitles.WAIT_DISPLAY_START;
                        }
                        else
                        {
                            state = eStateSubtitles.FINISH;
                        }
                        // Continue re-runs the switch in the same frame, so a finished entry can
                        // move to the next one without waiting a frame.
                        continue;
                    case eStateSubtitles.WAIT_DISPLAY_START:
                        if (Cute.Toolbox.MovieManager.GetSeekPosition() > data.StartPositionTime)
                        {
                            _labelMovieSubtitles.text = data.Text;
                            state = eStateSubtitles.WAIT_DISPLAY_END;
                            continue;
                        }
                        break;
                    case eStateSubtitles.WAIT_DISPLAY_END:
                        if (Cute.Toolbox.MovieManager.GetSeekPosition() > data.EndPositionTime)
                        {
                            _labelMovieSubtitles.text = string.Empty;
                            state = eStateSubtitles.READY;
                            index++;
                            continue;
                        }
                        break;
                    case eStateSubtitles.FINISH:
                        break;
                }
                if (state == eStateSubtitles.FINISH)
                {
                    break;
                }
                yield return null;
            }
            Finish();
        }
    }
    public class AdjustSendSettingDialog : MonoBehaviour
    {
        [SerializeField]
        private UIToggle _toggle;

        public Action<bool> OnChange;

        /// <summary>
        /// UIToggle fires onChange once when the toggle is first set up. That first call is
        /// swallowed so no sound or callback fires just from opening the dialog.
        /// </summary>
        private bool _firstToggleCall = true;

        public static AdjustSendSettingDialog Create(GameObject prefab)
        {
            DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
            SystemText systemText = Data.SystemText;
            dialogBase.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialogBase.SetTitleLabel(systemText.Get("MyPage_0072"));
            dialogBase.SetText(systemText.Get("MyPage_0073"), false);
            dialogBase.SetSize(DialogBase.Size.M);
            AdjustSendSettingDialog component = UnityEngine.Object.Instantiate(prefab).GetComponent<AdjustSendSettingDialog>();
            dialogBase.SetObj(component.gameObject);
            return component;
        }

        private void Start()
        {
            // The toggle starts from the saved config. Storing the change is left to the OnChange
            // subscriber.
            _toggle.value = Data.Load.data._userConfig.ArrowAdjustSend;
            _toggle.onChange.Add(new EventDelegate(delegate
            {
                OnChangeToggle();
            }));
        }

        private void OnChangeToggle()
        {
            if (!_firstToggleCall)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe((!_toggle.value) ? Se.TYPE.SYS_BTN_BACK_BATTLE_FIELD : Se.TYPE.SYS_BTN_DECIDE_BATTLE_FIELD);
                Cute.EventExtension.Call(OnChange, _toggle.value);
            }
            _firstToggleCall = false;
        }
    }
    public class ChallangeHistroyDialog : MonoBehaviour
    {
        [SerializeField]
        private UILabel _titleLabel;

        [SerializeField]
        private UITable _timeLabelTable;

        [SerializeField]
        private UILabel _timeLabel;

        [SerializeField]
        private UILabel _2PickWinCountLabel;

        [SerializeField]
        private UILabel _sealedWinCountLabel;

        [SerializeField]
        private UITable _winCountLabelTable;

        [SerializeField]
        private UILabel _totalCountLabel;

        [SerializeField]
        private GameObject _completeMark;

        [SerializeField]
        private UILabel _rewardCountDownLabel;

        [SerializeField]
        private UIGauge _winCountGauge;

        [SerializeField]
        private UIButton _rankingButton;

        [SerializeField]
        private GameObject _indicatorRoot;

        [SerializeField]
        private GameObject _indicatorOriginal;

        [SerializeField]
        private UISprite _gaugeSprite;

        [SerializeField]
        private GameObject _rankingPrefab;

        private List<string> _loadResource = new List<string>();

        public static void Create(GameObject prefab)
        {
            ChallangeHistoryInfoTask task = new ChallangeHistoryInfoTask();
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, delegate (Cute.NetworkTask.ResultCode result)
            {
                // The dialog is built whatever result code comes back, so OnReceive sees the task
                // even after a failed request.
                OnReceive(task, prefab);
            }, null, null, true, false, true, true));
        }

        public static void OnReceive(ChallangeHistoryInfoTask task, GameObject prefab)
        {
            ChallangeHistroyDialog component = UnityEngine.Object.Instantiate(prefab).GetComponent<ChallangeHistroyDialog>();
            // The dialog stays inactive until its atlas is loaded and its fields are filled, so it
            // never shows half built.
            component.gameObject.SetActive(value: false);
            UIManager.GetInstance().StartCoroutine(component.Initialize(task));
        }

        private IEnumerator Initialize(ChallangeHistoryInfoTask task)
        {
            string profileAtlasName = UIManager.GetInstance().GetSceneAssetPath(UIAtlasManager.AssetBundleNames.Profile);
            yield return UIManager.GetInstance().StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetAsync(profileAtlasName));
            // The path is recorded only after the load finishes, so OnDestroy releases exactly
            // what was loaded.
            _loadResource.Add(profileAtlasName);
            // After the load, the path is built again for the upper-case asset name. The residency
            // call below uses the bundle enum, not this string.
            profileAtlasName = UIManager.GetInstance().GetSceneAssetPath(UIAtlasManager.AssetBundleNames.Profile, null, isUpper: true);
            UIManager.GetInstance().AddResidentAtlas(UIAtlasManager.AssetBundleNames.Profile);
            base.gameObject.SetActive(value: true);
            DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
            dialogBase.SetObj(base.gameObject);
            SystemText systemText = Data.SystemText;
            dialogBase.SetSize(DialogBase.Size.XL);
            dialogBase.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
            dialogBase.SetTitleLabel(systemText.Get("Arena_0131"));
            int additonalWinCount = task.TwoPickWinCount + task.SealedWinCount;
            // The combined 2Pick and Sealed wins decide completion. Once reached, the total label
            // gives way to the complete mark.
            bool flag = additonalWinCount >= task.MaxWinCount;
            _totalCountLabel.gameObject.SetActive(!flag);
            _completeMark.SetActive(flag);
            _titleLabel.text = task.ChallangeName;
            _timeLabel.text = systemText.Get("Arena_0132", task.BeginTime, task.EndTime);
            _2PickWinCountLabel.text = systemText.Get("Arena_0135", task.TwoPickWinCount.ToString());
            _sealedWinCountLabel.text = systemText.Get("Arena_0135", task.SealedWinCount.ToString());
            _totalCountLabel.text = systemText.Get("Arena_0137", additonalWinCount.ToString(), task.MaxWinCount.ToString());
            _rewardCountDownLabel.gameObject.SetActive(!flag);
            // This label is hidden once the goal is reached, so the count only shows while it
            // stays positive.
            _rewardCountDownLabel.text = systemText.Get("Arena_0134", (task.MaxWinCount - additonalWinCount).ToString());
            // This is the float ratio for the gauge, for example 3 wins of 10 give 0.3. It is not
            // clamped, so wins past the maximum give a value above 1. A MaxWinCount of zero gives
            // infinity or NaN here instead of throwing.
            float value = (float)additonalWinCount / (float)task.MaxWinCount;
            _winCountGauge.Value = value;
            InitializeRewardIndicator(task);
            UIManager.GetInstance().AttachAtlas(base.gameObject);
            // Waiting one frame lets the labels settle their sizes before the tables lay them out.
            // Repositioning in the same frame would use stale bounds.
            yield return null;
            _winCountLabelTable.Reposition();
            _timeLabelTable.Reposition();
        }

        private void OnDestroy()
        {
            // This undoes the resident atlas and the asset group set up in Initialize. It runs
            // even if Initialize never reached that point.
            UIManager.GetInstance().RemoveResidentAtlas(UIAtlasManager.AssetBundleNames.Profile);
            Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadResource);
            _loadResource.Clear();
        }

        private void InitializeRewardIndicator(ChallangeHistoryInfoTask task)
        {
            int num = _gaugeSprite.width;
            foreach (int item in task.RewardStep)
            {
                // The step equal to MaxWinCount is skipped because the gauge end already marks it.
                // Every other step gets its own marker cloned from the template.
                if (item != task.MaxWinCount)
                {
                    GameObject gameObject = NGUITools.AddChild(_indicatorRoot, _indicatorOriginal);
                    Vector3 localPosition = gameObject.transform.localPosition;
                    // Integer math: the gauge width is multiplied before dividing, so the fraction
                    // is not truncated to zero. For example, width 400, step 3 and max 10 give x =
                    // 1200 / 10 = 120. A MaxWinCount of zero throws here.
                    localPosition.x = num * item / task.MaxWinCount;
                    gameObject.transform.localPosition = localPosition;
                }
            }
            // The template is hidden only after all clones are made, so each clone keeps the
            // template's active state.
            _indicatorOriginal.SetActive(value: false);
        }

        private void Start()
        {
            _rankingButton.onClick.Add(new EventDelegate(delegate
            {
                OnClickRankingButton();
            }));
        }

        private void OnClickRankingButton()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            ChallangeMasterRankingDialog.Create(_rankingPrefab);
        }
    }
}
