using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard
{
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
            bool isComplete = additonalWinCount >= task.MaxWinCount;
            _totalCountLabel.gameObject.SetActive(!isComplete);
            _completeMark.SetActive(isComplete);
            _titleLabel.text = task.ChallangeName;
            _timeLabel.text = systemText.Get("Arena_0132", task.BeginTime, task.EndTime);
            _2PickWinCountLabel.text = systemText.Get("Arena_0135", task.TwoPickWinCount.ToString());
            _sealedWinCountLabel.text = systemText.Get("Arena_0135", task.SealedWinCount.ToString());
            _totalCountLabel.text = systemText.Get("Arena_0137", additonalWinCount.ToString(), task.MaxWinCount.ToString());
            _rewardCountDownLabel.gameObject.SetActive(!isComplete);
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
            int gaugeWidth = _gaugeSprite.width;
            foreach (int rewardStep in task.RewardStep)
            {
                // The step equal to MaxWinCount is skipped because the gauge end already marks it.
                // Every other step gets its own marker cloned from the template.
                if (rewardStep != task.MaxWinCount)
                {
                    GameObject indicator = NGUITools.AddChild(_indicatorRoot, _indicatorOriginal);
                    Vector3 localPosition = indicator.transform.localPosition;
                    // Integer math: the gauge width is multiplied before dividing, so the fraction
                    // is not truncated to zero. For example, width 400, step 3 and max 10 give x =
                    // 1200 / 10 = 120. A MaxWinCount of zero throws here.
                    localPosition.x = gaugeWidth * rewardStep / task.MaxWinCount;
                    indicator.transform.localPosition = localPosition;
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
