/*
 * Runs the story scenario screen. It waits for global loading, may download temporary voice files,
 * builds a Scenario and a ScenarioSummary from the current AreaSelectUI selection, and then
 * forwards per-frame updates and background clicks to the Scenario. Static helpers scan the
 * before-battle and after-battle scenario parameter CSVs for voice IDs, keep the ones whose assets
 * need re-download in a shared static list with a total size, and download them later when voice
 * playback is on. While it plays, the Scenario calls back into this class to add character, effect
 * and 3D objects, fade the screen, update the message window and report that it has finished. When
 * the scenario ends or is skipped, ChangeNextScene chooses one of four outcomes: a story clear
 * with a result animation, a reload of this same view for the after-battle part, a battle, or
 * another view. On the way out it stops sounds and disposes the scenario.
 */
using Cute;
using DG.Tweening;
using Extensions;
using TelreVan;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard.Battle;
using Wizard.Battle.Recovery;
using Wizard.Battle.Tutorial;
using Wizard.BattleMgr;
using Wizard.Dialog.Setting;
using Wizard.Title;

//----------------------------------------------------------

namespace Wizard
{
    /// <summary>
    /// View opened through UIBase, whose onOpen starts Init. m_scenario stays null until
    /// CreateScenario has built it, so Update and the auto-mode setter do nothing for the scenario
    /// before then.
    /// </summary>
    public class ScenarioUI : UIBase
    {
        #region Inspector
        [SerializeField]
        private GameObject m_objRoot;
        [SerializeField]
        private Camera m_cameraBackUi;
        [SerializeField]
        private Camera _camera3d;
        [SerializeField]
        private Camera _cameraChara;
        [SerializeField]
        public ScenarioBackground Background;
        [SerializeField]
        private GameObject m_objCharaRoot;
        [SerializeField]
        private GameObject m_objCharaEffectRoot;
        [SerializeField]
        private GameObject _obj3dObjectRoot;
        [SerializeField]
        private GameObject m_objEndingRoot;

        /// <summary>
        /// The world positions of this anchor and of m_transAnchorTR bound the area that
        /// ConvAbsolutePos and GetAbsoluteSize use, so moving either anchor rescales every scenario
        /// position.
        /// </summary>
        [SerializeField]
        private Transform m_transAnchorBL;
        [SerializeField]
        private Transform m_transAnchorTR;

        [SerializeField]
        private GameObject m_objFadeBlack;
        [SerializeField]
        private GameObject m_objFadeWhite;

        /// <summary>
        /// SetHideUiMode toggles every entry. On iPhone X, onFirstStart expects the entry at index
        /// 1 to have a child named MessageArea that carries a UISprite.
        /// </summary>
        [SerializeField]
        private GameObject[] m_objHideUiList;
        /// <summary>
        /// Deactivated while the display type is エンディング and reactivated when the type leaves it.
        /// See SetActiveEndingUi.
        /// </summary>
        [SerializeField]
        private GameObject[] m_objHideUiListOnEnding;
        /// <summary>
        /// Deactivated while the display type is 動画, when the skip-movie button is shown instead.
        /// See SetActiveMovieUi.
        /// </summary>
        [SerializeField]
        private GameObject[] m_objHideUiListOnPlayMovie;
        [SerializeField]
        private ScenarioMessageWindow _messageWindow;
        [SerializeField]
        private GameObject m_objSettingBtn;
        [SerializeField]
        private GameObject m_objLogBtn;
        [SerializeField]
        private GameObject m_objSkipBtn;
        [SerializeField]
        private GameObject m_objSkipMovieBtn;
        [SerializeField]
        private GameObject m_objHideUiBtn;
        [SerializeField]
        private UILabel m_labelSettingBtn;
        [SerializeField]
        private UILabel m_labelLogBtn;
        [SerializeField]
        private UILabel m_labelSkipBtn;
        [SerializeField]
        private GameObject m_partsEnding;
        [SerializeField]
        private ScenarioLogsManager _logsManager;
        [SerializeField]
        private ScenarioChoicesManager _choicesManager;

        /// <summary>
        /// Only handed to the scenario through GetIntervalOnAutoMessageMode; this class does not
        /// apply it itself.
        /// </summary>
        [SerializeField]
        private float m_autoModeWaitTime = 1f;
        /// <summary>
        /// Delay passed to Timer.DelayMethod in OnAllEnd before the end icon appears and background
        /// clicks start leaving the scene.
        /// </summary>
        [SerializeField]
        private float m_endIconWaitTime = 0.4f;

        [SerializeField]
        public float m_thresholdPeakLevelOpenMouth = 0.03f;

        [SerializeField]
        public float m_thresholdVoiceVolOpenMouth = 0.3f;
        #endregion

        public ScenarioLogsManager LogsManager { get { return _logsManager; } }
        public ScenarioChoicesManager ChoicesManager { get { return _choicesManager; } }

        /// <summary>
        /// Static, so the value outlives the view. NtAddPartWithToggle syncs it from player prefs,
        /// and its toggle updates it. While it is false, DownloadTemporaryVoice returns at once and
        /// downloads nothing.
        /// </summary>
        public static bool IsPlayVoice = true;

        /// <summary>
        /// Separates section, class, chapter, story type and the subchapter suffix in
        /// GetScenarioFileBaseName.
        /// </summary>
        private const char SCENARIO_ID_DELIMITER = '_';

        private const string SCENARIO_ID_SUBCHAPTER = "subchapter";

        /// <summary>
        /// Reference size of a character still. CHARA_STILL_ASPECT works out to 1170 / 720 = 1.625,
        /// and GetCharaStillScale compares the screen aspect against it.
        /// </summary>
        private const float CHARA_STILL_WIDTH = 1170f;
        private const float CHARA_STILL_HEIGHT = 720f;
        private const float CHARA_STILL_ASPECT = CHARA_STILL_WIDTH / CHARA_STILL_HEIGHT;

        /// <summary>
        /// Fade-out durations for voices and sound effects when leaving the scenario through
        /// StopSoundOnChangeNextScene.
        /// </summary>
        private const float VOICE_FADEOUT_TIME = 1f;
        private const float SE_FADEOUT_TIME = 1f;

        private ScenarioSummary m_scenarioSummary;
        private Scenario m_scenario;

        /// <summary>
        /// While true, the next background click only restores the UI and unpauses the scenario
        /// instead of advancing it.
        /// </summary>
        private bool m_isHideUiMode;
        /// <summary>
        /// Set only by the delayed callback in OnAllEnd. Once it is true, a background click calls
        /// ChangeNextScene instead of advancing the message.
        /// </summary>
        private bool m_isPossibleTransitNextScene;

        private EndingTitleUI m_endingObject;

        /// <summary>
        /// Current display type. ChangeDispUiType undoes the effect of this value before it applies
        /// the new one.
        /// </summary>
        private ScenarioFormat.DISP_UI_TYPE m_dispUiType;

        /// <summary>
        /// Handle of the pending OnAllEnd delay, kept so DisposeScenario can stop it before it
        /// fires on a torn-down scenario.
        /// </summary>
        private Coroutine m_allEndCoroutine;
        /// <summary>
        /// Re-entry guard for ChangeNextScene. It is set once a scene change is committed and reset
        /// only by InitVariable when Init runs again.
        /// </summary>
        private bool _isChangingNextViewScene;

        /// <summary>
        /// Shared between the static download helpers. CreateTemporaryVoiceDownloadList fills it,
        /// and DownloadTemporaryVoice empties it after a download.
        /// </summary>
        private static List<string> _temporaryVoiceDownloadList = new List<string>();
        private static float _temporaryVoiceDownloadSize = 0;

        /// <summary>
        /// Static and never reset here, so the quality first-setting in ChangeNextScene happens at
        /// most once while the process runs.
        /// </summary>
        private static bool _isFinishFirstSetting = false;
        /// <summary>
        /// True after InitVariable. It is cleared just before ClearStory starts, so the clear and
        /// reward branches of ChangeNextScene run at most once per opening. The call that
        /// ClearStory makes back into ChangeNextScene then falls through to the normal scene
        /// change.
        /// </summary>
        private bool _notRecievedReward;

        /// <summary>
        /// Coroutine that collects the temporary voices used by the selected story. It loads the
        /// diff list, picks a diff or regular parameter CSV for each story part, gathers voice IDs
        /// from VOICE rows, and keeps the IDs whose asset handle reports a re-download, summing
        /// their manifest sizes. It relies on the current AreaSelectUI selection for every file
        /// name.
        /// </summary>
        public static IEnumerator CreateTemporaryVoiceDownloadList(Action onFinish = null)
        {
            // Clearing first makes a repeated call rebuild the list rather than add to it.
            _temporaryVoiceDownloadList.Clear();
            _temporaryVoiceDownloadSize = 0;

            UIManager uiMgr = UIManager.GetInstance();
            uiMgr.createInSceneCenterLoading(true, false);

            ResourcesManager resMgr = Toolbox.ResourcesManager;

            Tuple<string, ResourcesManager.AssetLoadPathType> paramDiffListLoadInfo = new Tuple<string, ResourcesManager.AssetLoadPathType>("scenario_param_diff_list", ResourcesManager.AssetLoadPathType.StoryParamDiff);
            string path = resMgr.GetAssetTypePath(paramDiffListLoadInfo.first, paramDiffListLoadInfo.second);
            yield return uiMgr.StartCoroutine(resMgr.LoadAssetAsync(path));
            // Only the text of the diff list is kept. The asset is removed right away, and the
            // lambda below searches that string.
            string paramDiffListText = (resMgr.LoadObject(resMgr.GetAssetTypePath(paramDiffListLoadInfo.first, paramDiffListLoadInfo.second, true)) as TextAsset).text;
            resMgr.RemoveAsset(path);

            // Builds the file name and load path type for one story part. For example, with base
            // name 1_2_3_0, a diff list that contains scenario_param_diff_1_2_3_0.csv anywhere in
            // its text selects scenario_param_diff_1_2_3_0 with StoryParamDiff. Otherwise it
            // selects scenario_param_1_2_3_0 with StoryParam.
            Func<AreaSelectUI.StoryType, Tuple<string, ResourcesManager.AssetLoadPathType>> getLoadInfo = (storyType) =>
            {
                string paramFileBaseName = GetScenarioFileBaseName(
                    AreaSelectUI._selectSectionId,
                    AreaSelectUI.SelectStoryClassId,
                    AreaSelectUI._selectChapter,
                    AreaSelectUI.SelectSubChapter,
                    storyType);
                string paramFileName = "scenario_param_" + paramFileBaseName;
                string paramDiffFileName = "scenario_param_diff_" + paramFileBaseName;
                bool isExistDiffFile = paramDiffListText.IndexOf(paramDiffFileName + ".csv") >= 0;
                string loadFileName = isExistDiffFile ? paramDiffFileName : paramFileName;
                ResourcesManager.AssetLoadPathType loadPathType = isExistDiffFile ? ResourcesManager.AssetLoadPathType.StoryParamDiff : ResourcesManager.AssetLoadPathType.StoryParam;

                return new Tuple<string, ResourcesManager.AssetLoadPathType>(loadFileName, loadPathType);
            };

            List<Tuple<string, ResourcesManager.AssetLoadPathType>> loadInfoList = new List<Tuple<string, ResourcesManager.AssetLoadPathType>>();
            // The before-battle file is always scanned. The after-battle file is scanned only
            // outside section 0 and only when the selection has a story battle.
            loadInfoList.Add(getLoadInfo(AreaSelectUI.StoryType.BeforeBattle));

            if (AreaSelectUI._selectSectionId != 0 && AreaSelectUI._isExistStoryBattle)
            {
                loadInfoList.Add(getLoadInfo(AreaSelectUI.StoryType.AfterBattle));
            }

            List<string> pathList = loadInfoList
                .Select((loadInfo) => resMgr.GetAssetTypePath(loadInfo.first, loadInfo.second))
                .ToList();
            // Both CSVs are loaded as one group and released together by RemoveAssetGroup after
            // parsing.
            yield return uiMgr.StartCoroutine(resMgr.LoadAssetGroupAsync(pathList));

            List<string> voiceIdList = new List<string>();
            for (int i = 0; i < loadInfoList.Count; ++i)
            {
                Tuple<string, ResourcesManager.AssetLoadPathType> loadInfo = loadInfoList[i];
                string convertPath = resMgr.GetAssetTypePath(loadInfo.first, loadInfo.second, true);
                string csvText = ((TextAsset)resMgr.LoadObject(convertPath)).ToString();
                ArrayList dataList = Utility.ConvertCSV(csvText, true);

                foreach (ArrayList row in dataList)
                {
                    // Row layout: column 0 holds the parameter code. For VOICE rows, column 1
                    // holds a count N, followed by N voice IDs. int.Parse throws if column 0 or
                    // the count is not a number.
                    string[] data = (string[])row.ToArray(typeof(string));
                    int paramIndex = 0;
                    int paramCode = int.Parse(data[paramIndex]);
                    if (paramCode == (int)ScenarioFormat.PARAM_TYPE.VOICE)
                    {
                        // Example: a VOICE row whose count is 2 reads data[2] and data[3] as voice
                        // IDs. The pre-increment keeps paramIndex on the last column read.
                        int sheetNum = int.Parse(data[++paramIndex]);

                        for (int j = 0; j < sheetNum; ++j)
                        {
                            string voiceId = data[++paramIndex];
                            if (Toolbox.AssetManager.IsTemporaryVoice(voiceId))
                            {
                                voiceIdList.Add(voiceId);
                            }
                        }
                    }
                }
            }

            // Removes duplicates, so a voice used in both CSVs or in several rows is counted once
            // in the download size.
            voiceIdList = voiceIdList.Distinct().ToList();

            resMgr.RemoveAssetGroup(pathList);

            for (int i = 0; i < voiceIdList.Count; ++i)
            {
                string assetName = "v/t/" + voiceIdList[i] + ".acb";

                Cute.AssetHandle assetHandle = Toolbox.AssetManager.GetAssetHandle(assetName, true);
                // IDs with no asset handle are skipped silently and never reach the download list.
                if (assetHandle == null)
                {
                    continue;
                }

                // Only assets flagged for re-download are queued, and their manifest sizes are
                // summed for GetTemporaryVoiceDownloadSizeText.
                if (assetHandle.isReDownloadAsset)
                {
                    _temporaryVoiceDownloadList.Add(assetName);
                    _temporaryVoiceDownloadSize += assetHandle.manifestDataSize;
                }
            }

            // onFinish runs while the loading indicator is still shown, and the indicator closes
            // afterwards.
            onFinish.Call();

            uiMgr.closeInSceneCenterLoading();
        }

        /// <summary>
        /// True while CreateTemporaryVoiceDownloadList has queued assets that
        /// DownloadTemporaryVoice has not yet fetched.
        /// </summary>
        public static bool IsNeedTemporaryVoiceDownload()
        {
            return _temporaryVoiceDownloadList.Count > 0;
        }

        public static string GetTemporaryVoiceDownloadSizeText()
        {
            return AssetManager.GetSuffixByDigit(_temporaryVoiceDownloadSize);
        }

        /// <summary>
        /// Adds a voice on/off toggle part to a dialog and does nothing for a null dialog. Size M
        /// uses the M prefab at the origin. Size S uses the default prefab 12 units lower. Any
        /// other size uses the default prefab at the origin. The prefab must carry NguiObjs with at
        /// least two labels, one toggle and one sprite.
        /// </summary>
        public static void NtAddPartWithToggle(DialogBase dialog, string desc, DialogBase.Size dialogSize = DialogBase.Size.S)
        {
            if (dialog != null)
            {
                Vector3 partPos = new Vector3(0, 0, 0);
                string prefabPath = "UI/NtLabelToggleDialogPart";
                if (dialogSize == DialogBase.Size.M)
                {
                    prefabPath = "UI/NtLabelToggleDialogPartM";
                }
                else if (dialogSize == DialogBase.Size.S)
                {
                    partPos = new Vector3(0, -12, 0);
                }
                GameObject parts = (GameObject)GameObject.Instantiate(Toolbox.ResourcesManager.LoadObject<GameObject>(prefabPath));
                NguiObjs comp = parts.GetComponent<NguiObjs>();
                if (comp != null)
                {

                    comp.labels[0].text = desc;
                    comp.labels[1].text = Data.SystemText.Get("Nt_Story_008");
                    // The toggle and IsPlayVoice both start from the stored preference, so the
                    // static value matches what the player sees.
                    comp.toggles[0].value = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.IS_PLAY_STORY_VOICE);
                    IsPlayVoice = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.IS_PLAY_STORY_VOICE);
                    comp.toggles[0].setNtIsFirstStartUseOnChange(false);
                    // Clearing before adding keeps a single handler on the toggle. Each change
                    // writes the preference, updates IsPlayVoice and plays the matching on or off
                    // sound.
                    comp.toggles[0].onChange.Clear();
                    comp.toggles[0].onChange.Add(new EventDelegate(() =>
                    {
                        IsPlayVoice = comp.toggles[0].value;
                        PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.IS_PLAY_STORY_VOICE, IsPlayVoice);
                        GameMgr.GetIns().GetSoundMgr().PlaySe((comp.toggles[0].value) ? Se.TYPE.SYS_SCENARIO_VOICE_ON : Se.TYPE.SYS_SCENARIO_VOICE_OFF);
                    }));
                    comp.sprites[0].gameObject.SetActive(true);
                }

                dialog.SetObj(parts, partPos);
            }
        }

        /// <summary>
        /// Coroutine that downloads the queued temporary voices. It returns early, without calling
        /// onFinish, when voice playback is off or nothing is queued. So callers cannot rely on
        /// onFinish to continue their flow.
        /// </summary>
        public static IEnumerator DownloadTemporaryVoice(Action onFinish = null)
        {
            if (!IsPlayVoice)
            {
                yield break;
            }

            if (!IsNeedTemporaryVoiceDownload())
            {
                yield break;
            }

            yield return UIManager.GetInstance().StartCoroutine(Toolbox.ResourcesManager.DownloadAssetGroup(_temporaryVoiceDownloadList));

            // The list and size are cleared only after the download coroutine completes, so a
            // later call does not fetch the same assets again.
            _temporaryVoiceDownloadList.Clear();
            _temporaryVoiceDownloadSize = 0;

            onFinish.Call();
        }
        #region UIBase method

        /// <summary>
        /// One-time wiring. Each onClick is assigned rather than added, so it replaces any earlier
        /// handler on these buttons.
        /// </summary>
        public override void onFirstStart()
        {
            base.onFirstStart();

            Background.GetColliderEventListener().onClick = OnClickBg;

            UIEventListener.Get(m_objSettingBtn).onClick = OnClickSettingBtn;
            UIEventListener.Get(m_objLogBtn).onClick = OnClickLogBtn;
            UIEventListener.Get(m_objSkipBtn).onClick = OnClickSkipBtn;
            UIEventListener.Get(m_objSkipMovieBtn).onClick = OnClickSkipMovieBtn;
            UIEventListener.Get(m_objHideUiBtn).onClick = OnClickHideUiBtn;

            _messageWindow.SetMessageTypewriterEffectFinishCallback(new EventDelegate(OnEndMessage));

            SystemText textCont = Data.SystemText;
            m_labelSettingBtn.text = textCont.Get("Scenario_0001");
            m_labelLogBtn.text = textCont.Get("Scenario_0002");
            m_labelSkipBtn.text = textCont.Get("Scenario_0003");

            // On iPhone X, both fade overlays are enlarged by 1.2 times. The MessageArea sprite of
            // the second hide-UI object is widened to 1600, but only when the list has at least
            // two entries.
            if (UIManager.IsIphoneX)
            {
                m_objFadeBlack.transform.localScale = m_objFadeWhite.transform.localScale = Vector3.one * 1.2f;
                if (m_objHideUiList != null && m_objHideUiList.Length > 1)
                {
                    m_objHideUiList[1].transform.Find("MessageArea").GetComponent<UISprite>().width = 1600;
                }
            }
        }

        /// <summary>
        /// Starts Init on every opening. ChangeNextScene also calls this directly after
        /// DisposeScenario to replay this view for the next scenario part.
        /// </summary>
        protected override void onOpen()
        {
            base.onOpen();
            StartCoroutine(Init());
        }

        protected override void onClose()
        {
            base.onClose();

        }
        #endregion

        /// <summary>
        /// Set-up order matters. The view waits for global loading and voice downloads, resets its
        /// state, hides the 3D and character cameras, and forces the normal UI. It then clears both
        /// fades, builds the scenario, initialises the background from the scenario's BgList,
        /// applies auto mode and logs the earlier summary. The scenario starts only once UIManager
        /// reports the view ready.
        /// </summary>
        private IEnumerator Init()
        {
            while (!Global.IS_LOAD_ALLDONE)
            {
                yield return null;
            }

            // Voice downloads finish before the scenario is built, so its voice assets are present
            // when it starts.
            yield return StartCoroutine(DownloadTemporaryVoice());

            InitVariable();

            // The 3D camera is reset to local origin and identity rotation, so a replay does not
            // inherit the previous scenario's camera pose.
            _camera3d.gameObject.SetActive(false);
            _camera3d.transform.localPosition = Vector3.zero;
            _camera3d.transform.localRotation = Quaternion.Euler(Vector3.zero);

            _cameraChara.gameObject.SetActive(false);

            _messageWindow.Init();

            SetHideUiMode(false, false);
            // Forced so the switch in ChangeDispUiType runs even when the stored type already
            // matches. On a replay, m_dispUiType still holds the last scenario's type, and that
            // type's UI change is undone here.
            ChangeDispUiType(ScenarioFormat.DISP_UI_TYPE.通常, true);

            SetCameraBgColor(Color.black);
            // A zero duration puts both overlays at full alpha and then immediately at zero, so
            // the scenario opens with no fade covering it.
            FadeIn_Black(0f);
            FadeIn_White(0f);

            yield return StartCoroutine(CreateScenario());

            // Must follow CreateScenario, because BgList comes from m_scenario.
            Background.Init(m_cameraBackUi, m_scenario.BgList);

            // Called after the scenario exists so the stored auto message setting reaches the
            // scenario as well as the label.
            ChangeAutoMessageMode();
            AddBeforeSummaryToMessageLog();

            // Deferring Start to this callback keeps the scenario from running before the view
            // transition has finished.
            UIManager.GetInstance().OnReadyViewScene(true, () =>
            {
                m_scenario.Start();
            });
        }

        /// <summary>
        /// m_dispUiType is deliberately left out, because Init restores it through the forced
        /// ChangeDispUiType.
        /// </summary>
        private void InitVariable()
        {
            m_scenario = null;
            m_scenarioSummary = null;
            m_isHideUiMode = false;
            m_isPossibleTransitNextScene = false;

            m_endingObject = null;

            m_allEndCoroutine = null;

            _isChangingNextViewScene = false;
            _notRecievedReward = true;
        }

        /// <summary>
        /// Builds the summary and the scenario, then waits a frame at a time until both report
        /// valid. There is no timeout, so Init stays here until loading succeeds.
        /// </summary>
        private IEnumerator CreateScenario()
        {
            string scenarioFileBaseName = GetScenarioFileBaseName(
                AreaSelectUI._selectSectionId,
                AreaSelectUI.SelectStoryClassId,
                AreaSelectUI._selectChapter,
                AreaSelectUI.SelectSubChapter,
                AreaSelectUI._selectStoryType);

            m_scenarioSummary = new ScenarioSummary(AreaSelectUI._selectSectionId);
            m_scenario = new Scenario(this, scenarioFileBaseName);
            while (!m_scenarioSummary.IsValid || !m_scenario.IsValid())
            {
                yield return null;
            }
        }

        /// <summary>
        /// Example: section 2, class 0 with _selectClassDeckId 3, chapter 5 and a story type whose
        /// value is 1 gives 2_3_5_1. With subChapter 4 it gives 2_3_5_1_subchapter4, with no
        /// delimiter between the word and the number. A null subChapter or int.MaxValue means there
        /// is no subchapter.
        /// </summary>
        public static string GetScenarioFileBaseName(int sectionId, int classId, int chapter, int? subChapter, AreaSelectUI.StoryType storyType)
        {
            // A class ID of 0 falls back to the selected deck class, so the file name always
            // carries a concrete class.
            if (classId == 0)
            {
                classId = AreaSelectUI._selectClassDeckId;
            }
            string baseName = string.Format("{0}{1}{2}{3}{4}{5}{6}"
                , sectionId
                , SCENARIO_ID_DELIMITER
                , classId
                , SCENARIO_ID_DELIMITER
                , chapter
                , SCENARIO_ID_DELIMITER
                , (int)storyType);
            if (subChapter == null || subChapter == int.MaxValue)
            {
                return baseName;
            }

            return string.Format("{0}{1}{2}{3}"
                , baseName, SCENARIO_ID_DELIMITER, SCENARIO_ID_SUBCHAPTER, subChapter);
        }

        /// <summary>
        /// Tears down everything one scenario built: summary, scenario, all spawned children,
        /// background, logs and choices. It expects both m_scenarioSummary and m_scenario to be
        /// set. Once they are nulled, Update stops forwarding frames.
        /// </summary>
        private void DisposeScenario()
        {
            m_scenarioSummary.Dispose();
            m_scenarioSummary = null;

            m_scenario.Dispose();
            m_scenario = null;

            NGUITools.DestroyChildren(m_objCharaRoot.transform);
            NGUITools.DestroyChildren(m_objCharaEffectRoot.transform);
            NGUITools.DestroyChildren(_obj3dObjectRoot.transform);
            NGUITools.DestroyChildren(m_objEndingRoot.transform);

            Background.Destroy();

            _logsManager.Dispose();
            _choicesManager.Dispose();

            // Stops a pending OnAllEnd delay so it cannot show the end icon or enable scene
            // transit after teardown.
            if (m_allEndCoroutine != null)
            {
                StopCoroutine(m_allEndCoroutine);
                m_allEndCoroutine = null;
            }
        }

        /// <summary>
        /// Forwards each frame to the scenario, but only after CreateScenario and before
        /// DisposeScenario.
        /// </summary>
        private void Update()
        {
            if (m_scenario == null)
            {
                return;
            }

            m_scenario.Update();
        }

        /// <summary>
        /// Section 0 marks a tutorial scenario, and that choice changes the settings buttons, the
        /// summary logging and the next-scene choice.
        /// </summary>
        private bool IsTutorialScenario()
        {
            return AreaSelectUI._selectSectionId == 0;
        }

        private bool IsBeforeScenario()
        {
            return AreaSelectUI._selectStoryType == AreaSelectUI.StoryType.BeforeBattle;
        }

        private bool IsAfterScenario()
        {
            return AreaSelectUI._selectStoryType == AreaSelectUI.StoryType.AfterBattle;
        }

        /// <summary>
        /// Click priority: hide-UI mode is handled first, then a finished scenario leaving the
        /// scene, and only otherwise does the click advance the scenario.
        /// </summary>
        private void OnClickBg(GameObject g)
        {
            if (m_isHideUiMode)
            {
                SetHideUiMode(false);
                m_scenario.SetPause(false);
                return;
            }

            if (m_isPossibleTransitNextScene)
            {
                ChangeNextScene(Se.TYPE.SYS_BTN_DECIDE_TRANS);
                return;
            }

            m_scenario.OnClick();
        }

        /// <summary>
        /// Typewriter-finished callback from the message window. The null check covers calls that
        /// arrive while no scenario exists.
        /// </summary>
        private void OnEndMessage()
        {
            if (m_scenario != null)
            {
                m_scenario.OnEndMessage();
            }
        }

        private void OnClickSettingBtn(GameObject g)
        {
            ShowSettingDialog();
        }

        /// <summary>
        /// Pauses the scenario behind a settings dialog and resumes it when the dialog closes.
        /// Story scenarios and tutorial replays get a second button that returns to AreaSelect. A
        /// first-time tutorial gets only a close button.
        /// </summary>
        private void ShowSettingDialog()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            SystemText textCont = Data.SystemText;

            DialogBase settingDialog = Wizard.Dialog.Setting.SettingBase.CreateDialog(Wizard.Dialog.Setting.SettingBase.Type.SCENARIO, "OtherTop_0003");
            settingDialog.SetTitleLabel(textCont.Get("Scenario_0001"));

            if (IsTutorialScenario() == false || AreaSelectUI.AREASELECT_MODE == AreaSelectUI.AreaSelectMode.TutorialReplay)
            {
                settingDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_RedBtn);
                settingDialog.SetButtonText(textCont.Get("Scenario_0008"), textCont.Get("Scenario_0007"));

                settingDialog.onPushButton2 += () =>
                {
                    // The pre-built deck flag is cleared only while the story battle is not yet
                    // done, and then the special battle state and story BGM are reset before
                    // leaving.
                    if (Data.StoryInfo.IsStoryBattleDone == false)
                    {
                        Data.StoryInfo.IsPreBuildDeck = false;
                    }
                    GameMgr.GetIns().GetDataMgr().ClearSpecialBattleSettingInfo();
                    GameMgr.GetIns().GetDataMgr().ResetStorySpecialBattleResultSkipFlag();
                    GameMgr.GetIns().GetDataMgr().SetStoryBgmID("NONE");
                    ChangeNextScene(Se.TYPE.SYS_BTN_CANCEL_TRANS, UIManager.ViewScene.AreaSelect);
                };
            }
            else
            {
                settingDialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
            }
            settingDialog.OnClose += () =>
            {
                m_scenario.SetPause(false);
            };
            // Assumes the dialog holds a SettingBase with an AUTO_MESSAGE item. Changing that item
            // re-applies auto mode to the running scenario at once.
            settingDialog.GetComponentInChildren<SettingBase>().FindItem(SettingBase.ID.AUTO_MESSAGE).AddChangeCallback(() =>
            {
                ChangeAutoMessageMode();
            });

            m_scenario.SetPause(true);
        }

        /// <summary>
        /// Shows the message log in a size M dialog with its scroll position, pausing the scenario
        /// meanwhile.
        /// </summary>
        private void OnClickLogBtn(GameObject g)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            ScenarioLogsUI uiLogs = _logsManager.CreateLogsUI();

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetTitleLabel(Data.SystemText.Get("Scenario_0002"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
            dialog.SetObj(uiLogs.gameObject);
            dialog.AttachScrollView(uiLogs.ScrollView, uiLogs.ScrollStartValue);

            // On close, any voice replayed from the log is stopped before the scenario resumes.
            dialog.OnClose += () =>
            {
                m_scenario.StopLogVoice();
                m_scenario.SetPause(false);
            };

            m_scenario.SetPause(true);
        }

        /// <summary>
        /// Shows the chapter summary, before-battle or after-battle to match the current story
        /// type, with a confirm button that calls ChangeNextScene with its default sound.
        /// </summary>
        private void OnClickSkipBtn(GameObject g)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            ScenarioSummary.Data data = m_scenarioSummary.GetData(
                AreaSelectUI.SelectStoryClassId, AreaSelectUI._selectChapter, AreaSelectUI.SelectSubChapter);

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);

            dialog.SetTitleLabel(data.Title);
            dialog.SetText(IsBeforeScenario() ? data.BeforeSummary : data.AfterSummary);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(Data.SystemText.Get("Scenario_0004"));
            // The button's own click sound is turned off because ChangeNextScene plays the
            // transition sound through StopSoundOnChangeNextScene.
            dialog.ClickSe_Btn1 = Se.TYPE.NONE;
            dialog.onPushButton1 += () =>
            {
                ChangeNextScene();
            };

            dialog.OnClose += () =>
            {
                m_scenario.SetPause(false);
            };
            m_scenario.SetPause(true);
        }

        //次のシーンへ遷移
        public void ChangeNextScene(Se.TYPE se = Se.TYPE.SYS_BTN_DECIDE_TRANS, UIManager.ViewScene nextScene = UIManager.ViewScene.None)
        {
            // スペシャルバトルをスキップしたかどうか
            bool isSkippedStorySpecialBattleResult = GameMgr.GetIns().GetDataMgr().SkipStorySpecialBatlleResult;

            // The skip flag read above has already been captured, so resetting it here does not
            // change this call. The reset also happens on calls that the guard below rejects.
            if (IsAfterScenario())
            {
                GameMgr.GetIns().GetDataMgr().ResetStorySpecialBattleResultSkipFlag();
            }

            // Rejects repeated calls once a scene change has been committed further down.
            if (_isChangingNextViewScene)
            {
                return;
            }
            // Ends the scenario on every pass that gets past the guard, including the recursive
            // tutorial pass and the pass made at the end of ClearStory.
            m_scenario.End();

            UIManager uiMgr = UIManager.GetInstance();


            // At tutorial step 1, the first call applies the automatic quality setting, sets the
            // static flag and calls itself again. The second pass sees the flag and goes on with
            // the normal logic.
            if (IsTutorialScenario() && Data.Load.data._userTutorial.tutorial_step == 1 && _isFinishFirstSetting == false)
            {
                Toolbox.QualityManager.SetFirstSetting();
                _isFinishFirstSetting = true;

                // チュートリアル序盤のみ画質設定の自動設定に変更したため、もう一度 ChangeNextScene を呼び出す
                ChangeNextScene(se, nextScene);
                return;
            }

            if (IsTutorialScenario() == false)
            {
                // The chapter result decides whether the clear and reward branches below can run.
                bool isClear = AreaSelectUtility.IsCrearStatusUpdate(AreaSelectUI.SelectStoryClassId, AreaSelectUI._selectChapter,
                    AreaSelectUI.SelectSubChapter);

                bool existsBattleResultAnimation = AreaSelectUI._isExistStoryBattle;
                bool notExistsBattleResultAnimation = !existsBattleResultAnimation;

                // ストーリー戦闘をスキップした場合
                bool isStoryBattleSkipped = (existsBattleResultAnimation) && (AreaSelectUI._isUsingBattleSkip) && IsAfterScenario();

                // バトルスキップしたバトルにアフターシナリオストーリーBGMが設定されているため、
                // それを上書きする
                if (isStoryBattleSkipped)
                {
                    GameMgr.GetIns().GetDataMgr().SetStoryBgmID("NONE");
                }

                // 「α+」専用バトルリザルトに移動しなかった場合
                bool descendClassSpecialBattleResultHasNotBenSkipped = isSkippedStorySpecialBattleResult && IsAfterScenario();

                // Grants the clear here, once per opening. All of these must hold: the clear
                // status updates, the reward has not been processed, there is no battle result
                // animation or the battle was skipped, and the caller asked for no specific scene.
                // The settings dialog passes AreaSelect, so it never reaches this branch.
                if (isClear && _notRecievedReward && (notExistsBattleResultAnimation | isStoryBattleSkipped) && nextScene == UIManager.ViewScene.None)
                {
                    Data.StoryInfo.IsPreBuildDeck = false;
                    GameMgr.GetIns().GetDataMgr().SetIsPreBuildDeck(false);
                    _notRecievedReward = false;
                    StartCoroutine(ClearStory(isStoryBattleSkipped, false));
                    return;
                }

                // After an after-battle scenario whose special battle result was skipped,
                // ClearStory runs without a new clear report, but only when the chapter data or
                // StoryFinish holds rewards.
                if (descendClassSpecialBattleResultHasNotBenSkipped && _notRecievedReward && !isStoryBattleSkipped)
                {
                    if (AreaSelectUI.GetSelectChapterData().Reward.Length != 0 || Data.StoryFinish.data.Rewards.Count > 0)
                    {
                        _notRecievedReward = false;
                        StartCoroutine(ClearStory(false, true));
                        return;
                    }
                }
            }

            // From here the change is committed and later calls are rejected.
            _isChangingNextViewScene = true;
            UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
            object sceneParam = null;
            // GetNextScene can change AreaSelectUI state, such as switching the story type to
            // AfterBattle, so it runs only when no explicit scene was given.
            if (nextScene == UIManager.ViewScene.None)
            {
                nextScene = GetNextScene(param, out sceneParam);
            }

            // At the end of the first-time tutorial, step 31, background downloads are stopped and
            // the predownload list is calculated before leaving. The scene change then happens
            // inside the callback.
            if (IsTutorialScenario() && Data.Load.data._userTutorial.tutorial_step == 31 && (AreaSelectUI.AREASELECT_MODE != AreaSelectUI.AreaSelectMode.TutorialReplay))
            {
                UIManager.GetInstance().LoadingViewManager.DestroyBackgroundDownloadInfo();

                // アセットダウンロードリストストップ
                Toolbox.ResourcesManager.RequestDownloadStopForMainDownload();

                // When no new download can start, the background state is reset either way.
                // Without zip patches, the download lock is also released and pending asset jobs
                // are cancelled.
                if (!Toolbox.ResourcesManager.CanStartDownload())
                {
                    if (ResourceDownloader.mZipPactchList != null 
                        && ResourceDownloader.mZipPactchList.Count > 0)
                    {
                        // 序盤バックグラウンドダウンロードリスト破棄
                        Toolbox.ResourcesManager.BgDownloadState = ResourcesManager.BackgroundDownloadState.None;
                    }
                    else
                    {
                        Debug.LogError($"scenariui Toolbox.ResourcesManager.BgDownloadState = {Toolbox.ResourcesManager.BgDownloadState}");
                        Cute.Toolbox.ResourcesManager.BgDownloadState = Cute.ResourcesManager.BackgroundDownloadState.None;

                        // 序盤バックグラウンドダウンロードリストロック解放
                        Toolbox.ResourcesManager.SetDownloadProcessLock(false);
                        Toolbox.AssetManager.CancelDownloadAsyncJob();
                    }
                }
                else
                {
                    Toolbox.ResourcesManager.BgDownloadState = ResourcesManager.BackgroundDownloadState.None;
                }

                TelreVanMgr.GetInstance().StopDownload();

                ResourceDownloader assetDownloader = new ResourceDownloader(uiMgr);

                UIManager.GetInstance().createInSceneCenterLoading(false, false, true, Data.SystemText.Get("System_0057"));
                // The callback closes the loading indicator and decides between the downloader and
                // a direct scene change. Sounds are stopped inside it, after the calculation.
                assetDownloader.CalculatePredownloadList((List<string> downloadList) =>
                {
                    UIManager.GetInstance().closeInSceneCenterLoading();
                    if (downloadList != null)
                    {
                        Debug.LogError("CalculatePredownloadList ---- downloadList = " + downloadList.Count);
                    }
                    else
                    {
                        Debug.LogError("CalculatePredownloadList ---- downloadList = null");
                    }

                    // Any pending list entries, zip patches or new background size send the flow
                    // through the downloader. The downloader receives nextScene, and this view is
                    // hidden behind a fade.
                    if ((downloadList != null && downloadList.Count > 0)
                    || (ResourceDownloader.mZipPactchList != null && ResourceDownloader.mZipPactchList.Count > 0)
                    || (ResourceDownloader.mFileTotalSizeNewBackground > 0))
                    {
                        ResourceDownloader.needSkipTutorialZip = true;

                        uiMgr.CreatFadeClose(() =>
                        {
                            this.gameObject.SetActive(false);
                            assetDownloader.DownloadAssetList(nextScene);
                        });
                    }
                    else
                    {
                        // Nothing to download, so this follows the same direct change as the
                        // non-tutorial path below.
                        param.IsDestroy_CurrentView = false;
                        uiMgr.ChangeViewScene(nextScene, param, sceneParam);
                        uiMgr.Force_Increment_LockCountChangeView();
                    }

                    StopSoundOnChangeNextScene(se, nextScene);
                });
                return;
            }

            // Replaying this view, for example for the after-battle part, disposes the old
            // scenario behind a fade and calls onOpen again. Init then resets the guard.
            if (nextScene == UIManager.ViewScene.Scenario)
            {
                uiMgr.CreatFadeClose(() =>
                {
                    DisposeScenario();
                    onOpen();
                });
            }
            else
            {
                // The current view is kept alive and the change lock is incremented.
                // StopSoundOnChangeNextScene later destroys this view and decrements the lock once
                // the BGM has stopped.
                param.IsDestroy_CurrentView = false;
                uiMgr.ChangeViewScene(nextScene, param, sceneParam);
                uiMgr.Force_Increment_LockCountChangeView();
            }

            StopSoundOnChangeNextScene(se, nextScene);
        }

        /// <summary>
        /// Stops sounds and finishes teardown for a scene change. Leaving for another scene defers
        /// DisposeScenario, view destruction, asset release and the lock decrement until the
        /// 2-second BGM stop completes. Replaying this view only stops the BGM, because the
        /// fade-close callback already disposes the scenario.
        /// </summary>
        private void StopSoundOnChangeNextScene(Se.TYPE se, UIManager.ViewScene nextScene)
        {
            UIManager uiMrg = UIManager.GetInstance();
            SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();
            if (nextScene != UIManager.ViewScene.Scenario)
            {
                soundMgr.StopBGM(() =>
                {
                    DisposeScenario();
                    uiMrg.DestroyView(UIManager.ViewScene.Scenario);
                    uiMrg.AssetBundleLeaveRemove(nextScene);
                    uiMrg.Force_Decrement_LockCountChangeView();
                }, 2f);
            }
            else
            {
                soundMgr.StopBGM(null, 2f);
            }

            // Voices and sound effects fade over one second each, independently of the BGM.
            soundMgr.StopVoiceAll(VOICE_FADEOUT_TIME);
            soundMgr.StopSeAll(SE_FADEOUT_TIME);

            // The transition sound is played last and skipped for NONE, which the ending path
            // uses.
            if (se != Se.TYPE.NONE)
            {
                soundMgr.PlaySe(se);
            }
        }

        /// <summary>
        /// Steps 1 and 11 set up their tutorial battle managers and go to Battle, or to AreaSelect
        /// when battle skip is on. Step 21 goes to AreaSelect only in replay mode. Step 31 resets
        /// story state and goes to LoginBonus or MyPage. Any other step leaves nextScene as it was.
        /// </summary>
        private void GetNextSceneByTutorialStep(int tutorialStep, ref UIManager.ChangeViewSceneParam param, ref UIManager.ViewScene nextScene)
        {
            UIManager uiMrg = UIManager.GetInstance();
            switch (tutorialStep)
            {
                case 1:
                    if (AreaSelectUI._isUsingBattleSkip)
                    {
                        nextScene = UIManager.ViewScene.AreaSelect;
                        break;
                    }

                    param.IsShow_CardIntroduction = true;
                    GameMgr.GetIns().SetBattleMgr(new Tutorial1BattleMgr(new StandardTutorialBattleMgrContentsCreator(new NullRecoveryRecordManager())));
                    nextScene = UIManager.ViewScene.Battle;

                    break;
                case 11:
                    if (AreaSelectUI._isUsingBattleSkip)
                    {
                        nextScene = UIManager.ViewScene.AreaSelect;
                        break;
                    }

                    param.IsShow_CardIntroduction = true;
                    GameMgr.GetIns().SetBattleMgr(new Tutorial2BattleMgr(new MidBattleTutorialBattleMgrContentsCreator(new NullRecoveryRecordManager())));
                    nextScene = UIManager.ViewScene.Battle;

                    break;
                // Outside replay mode, step 21 leaves nextScene as given, which is None when
                // GetNextScene calls it.
                case 21:
                    if (AreaSelectUI.AREASELECT_MODE == AreaSelectUI.AreaSelectMode.TutorialReplay)
                    {
                        nextScene = UIManager.ViewScene.AreaSelect;
                    }
                    break;

                // Story parameters and the AreaSelect view are cleared before leaving, and
                // LoginBonus is chosen only when login bonus data exists.
                case 31:
                    AreaSelectUI.ResetStoryParameters();
                    uiMrg.DestroyView(UIManager.ViewScene.AreaSelect);
                    uiMrg.setAssetBundleEnd(false);

                    nextScene = Data.Load.data.IsExistLoginBonusData()
                        ? UIManager.ViewScene.LoginBonus
                        : UIManager.ViewScene.MyPage;
                    break;
            }
        }

        /// <summary>
        /// Tutorial scenarios pick by tutorial step, using the replay step in replay mode.
        /// After-battle scenarios, and before-battle scenarios without a story battle, use the
        /// after-battle logic. A before-battle scenario with battle skip switches to AfterBattle
        /// and replays this view. Otherwise the story battle starts.
        /// </summary>
        private UIManager.ViewScene GetNextScene(UIManager.ChangeViewSceneParam param, out object sceneParam)
        {
            UIManager.ViewScene nextScene = UIManager.ViewScene.None;
            sceneParam = null;

            if (IsTutorialScenario())
            {
                if (AreaSelectUI.AREASELECT_MODE == AreaSelectUI.AreaSelectMode.TutorialReplay)
                {
                    GetNextSceneByTutorialStep(Data.Load.data._userTutorial.tutorial_replay_step, ref param, ref nextScene);
                }
                else
                {
                    GetNextSceneByTutorialStep(Data.Load.data._userTutorial.tutorial_step, ref param, ref nextScene);
                }
            }
            else if (IsBeforeScenario())
            {
                // Without a story battle, the before-battle scenario also ends the chapter, so it
                // shares the after-battle exit.
                if (!AreaSelectUI._isExistStoryBattle)
                {
                    nextScene = GetNextScene_ScenarioAfterBattle(out sceneParam);
                }
                else if (AreaSelectUI._isUsingBattleSkip)
                {
                    // Changing the story type here makes the replayed Init load the after-battle
                    // scenario file.
                    AreaSelectUI._selectStoryType = AreaSelectUI.StoryType.AfterBattle;
                    nextScene = UIManager.ViewScene.Scenario;
                }
                else
                {
                    // Class tutorials install a clan-specific story tutorial battle manager before
                    // the Battle scene loads. Other battles keep whatever manager is already set.
                    param.IsShow_CardIntroduction = true;
                    nextScene = UIManager.ViewScene.Battle;

                    if (AreaSelectUI.IsClassTutorial)
                    {
                        BattleManagerBase battleMgr = null;
                        MidBattleTutorialBattleMgrContentsCreator contentsCreator = new MidBattleTutorialBattleMgrContentsCreator(new NullRecoveryRecordManager());
                        // The class ID is cast to a clan type. MIN selects the elf manager.
                        switch ((CardBasePrm.ClanType)AreaSelectUI.SelectStoryClassId)
                        {
                            case CardBasePrm.ClanType.MIN:
                                battleMgr = new StoryTutorialElfBattleMgr(contentsCreator);
                                break;
                            case CardBasePrm.ClanType.ROYAL:
                                battleMgr = new StoryTutorialRoyalBattleMgr(contentsCreator);
                                break;
                            case CardBasePrm.ClanType.WITCH:
                                battleMgr = new StoryTutorialWitchBattleMgr(contentsCreator);
                                break;
                            case CardBasePrm.ClanType.DRAGON:
                                battleMgr = new StoryTutorialDragonBattleMgr(contentsCreator);
                                break;
                            case CardBasePrm.ClanType.NECRO:
                                battleMgr = new StoryTutorialNecromancerBattleMgr(contentsCreator);
                                break;
                            case CardBasePrm.ClanType.VAMPIRE:
                                battleMgr = new StoryTutorialVampireBattleMgr(contentsCreator);
                                break;
                            case CardBasePrm.ClanType.BISHOP:
                                battleMgr = new StoryTutorialBishopBattleMgr(contentsCreator);
                                break;
                            case CardBasePrm.ClanType.NEMESIS:
                                battleMgr = new StoryTutorialNemesisBattleMgr(contentsCreator);
                                break;
                        }
                        GameMgr.GetIns().SetBattleMgr(battleMgr);
                    }
                }
            }
            else
            {
                nextScene = GetNextScene_ScenarioAfterBattle(out sceneParam);
            }

            // Going to class selection always drops the pre-built deck flag.
            if (nextScene == UIManager.ViewScene.ClassSelectionPage)
            {
                Data.StoryInfo.IsPreBuildDeck = false;
            }

            return nextScene;
        }

        /// <summary>
        /// Ends a chapter or returns to area select. With a valid clear text ID or no next chapter,
        /// it goes to StorySelectPage when no character is selected, and to ClassSelectionPage
        /// otherwise. In all other cases the selected character ID survives the parameter reset and
        /// the flow returns to AreaSelect.
        /// </summary>
        private UIManager.ViewScene GetNextScene_ScenarioAfterBattle(out object sceneParam)
        {
            UIManager.ViewScene nextScene = UIManager.ViewScene.None;
            sceneParam = null;
            if (AreaSelectUI.CheckValidClearTextID() || AreaSelectUI._nextChapter == 0)
            {
                if (AreaSelectUI._selectCharaId == 0)
                {
                    nextScene = UIManager.ViewScene.StorySelectPage;
                }
                else
                {
                    sceneParam = ClassSelectionPageParam.CreateStorySelect();
                    nextScene = UIManager.ViewScene.ClassSelectionPage;
                }
                // The clear popup request is recorded from CheckValidClearTextID before
                // ResetStoryParameters runs.
                AreaSelectUI._isReqChapterClearPopup = AreaSelectUI.CheckValidClearTextID();
                AreaSelectUI.ResetStoryParameters();
                AreaSelectUI.ClearClassChapterNum();
            }
            else
            {
                // The character ID is saved and restored around the reset so AreaSelect reopens on
                // the same character.
                var charaId = AreaSelectUI._selectCharaId;
                AreaSelectUI.ResetStoryParameters();
                AreaSelectUI._selectCharaId = charaId;
                nextScene = UIManager.ViewScene.AreaSelect;
            }

            return nextScene;
        }

        /// <summary>
        /// Fades all sounds over one second, reports the clear unless this is the skipped special
        /// result case, then plays a result animation unless the story battle was skipped. Finally
        /// it calls ChangeNextScene again. With _notRecievedReward now false, that call skips both
        /// clear branches.
        /// </summary>
        private IEnumerator ClearStory(bool hasSkippedBattleInStory, bool hasSkippedResultInSpecialBattle)
        {
            var soundManager = GameMgr.GetIns().GetSoundMgr();
            float stopTime = 1f;
            soundManager.StopBGM(null, stopTime);
            soundManager.StopVoiceAll(stopTime);
            soundManager.StopSeAll(stopTime);
            soundManager.PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            // ストーリークリアをダブり防止のために一時的にスキップの場合
            if (hasSkippedResultInSpecialBattle == false)
            {
                // Skipped for the special result case, so the same clear is not reported twice.
                yield return StartCoroutine(ReportStoryClear());
            }

            // バトルをスキップしない場合（戦闘リザルトを表示する場合）
            if (!hasSkippedBattleInStory)
            {
                var resultUiController = new BattleResultUIController();
                ResultAnimationAgent resultAnimationAgent;

                // 通常リザルトへの遷移処理
                if (hasSkippedResultInSpecialBattle == false)
                {
                    // The normal story result is used when no special battle result was skipped.
                    resultAnimationAgent = new NoBattleStoryResultAnimationAgent();
                }
                // 本来は専用リザルトに移動する状況だが、スキップにより戻ってきた最初の通常戦闘リザルトに表示するリザルト演出アクター
                else
                {
                    // This agent is used when a special result was skipped and the flow came back
                    // here.
                    resultAnimationAgent = new NoResultStoryResultAnimationAgent();
                }

                // The result UI finishes before the scene changes.
                yield return StartCoroutine(resultAnimationAgent.RunUI(resultUiController, null, true, hasSkippedResultInSpecialBattle));
            }

            // 次のシーンに遷移する
            ChangeNextScene();
        }

        /// <summary>
        /// Sends the clear report and polls once per frame until the reporter finishes, then
        /// destroys it.
        /// </summary>
        private IEnumerator ReportStoryClear()
        {
            StoryResultReporter resultReporter = new StoryResultReporter();
            resultReporter.Report(true);

            while (resultReporter.IsEnd == false)
            {
                yield return null;
            }

            resultReporter.Destroy();
        }

        /// <summary>
        /// Only reachable while the skip-movie button is active, which SetActiveMovieUi allows only
        /// in 動画 mode.
        /// </summary>
        private void OnClickSkipMovieBtn(GameObject g)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            m_scenario.SkipMovie();
        }

        /// <summary>
        /// Hides the UI and pauses. OnClickBg undoes both on the next background click.
        /// </summary>
        private void OnClickHideUiBtn(GameObject g)
        {
            SetHideUiMode(true);
            m_scenario.SetPause(true);
        }

        /// <summary>
        /// Reads the stored auto message preference and always updates the label. The scenario is
        /// updated only when it exists, since the settings dialog can call this too.
        /// </summary>
        private void ChangeAutoMessageMode()
        {
            bool isAutoMessageMode = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.AUTO_MESSAGE);
            _messageWindow.SetActiveAutoPlayingLabel(isAutoMessageMode);

            if (m_scenario != null)
            {
                m_scenario.SetAutoMessageMode(isAutoMessageMode);
            }
        }

        /// <summary>
        /// Updates the hide flag, the hide-UI objects and the message window together.
        /// ChangeDispUiType and Init pass isPlaySe false so display type changes are silent.
        /// </summary>
        private void SetHideUiMode(bool isHideUiMode, bool isPlaySe = true)
        {
            if (isPlaySe)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(isHideUiMode ? Se.TYPE.SYS_SCENARIO_UI_INVISI : Se.TYPE.SYS_SCENARIO_UI_VISI);
            }

            m_isHideUiMode = isHideUiMode;

            bool isActive = !isHideUiMode;

            for (int i = 0; i < m_objHideUiList.Length; ++i)
            {
                m_objHideUiList[i].SetActive(isActive);
            }

            // The message window is toggled along with the list, so hiding leaves only the
            // background clickable.
            _messageWindow.SetActive(isActive);
        }

        public GameObject GetRootObj()
        {
            return m_objRoot;
        }

        /// <summary>
        /// Characters go under the character root, so SetCharaLayer and DisposeScenario reach them.
        /// </summary>
        public GameObject AddCharaPrefab(GameObject prefab)
        {
            return NGUITools.AddChild(m_objCharaRoot, prefab);
        }

        /// <summary>
        /// When scenario effects are turned off, callers still get an object, but it is a new empty
        /// GameObject in the scene root rather than under the effect root. SetCharaEffectLayer and
        /// DisposeScenario therefore do not reach it.
        /// </summary>
        public GameObject AddCharaEffectPrefab(GameObject prefab)
        {
            if(!PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.NT_SCENARIO_EFFECT))
            {
                return new GameObject();
            }
            return NGUITools.AddChild(m_objCharaEffectRoot, prefab);
        }

        /// <summary>
        /// The instance takes the 3D camera's layer so that camera renders it.
        /// </summary>
        public GameObject Add3dObjectPrefab(GameObject prefab)
        {
            GameObject ins = NGUITools.AddChild(_obj3dObjectRoot, prefab);
            ins.SetLayer(_camera3d.gameObject.layer);
            return ins;
        }

        /// <summary>
        /// Each direct child of the character root is passed to SetLayer.
        /// </summary>
        public void SetCharaLayer(int layer)
        {
            foreach (Transform trans in m_objCharaRoot.transform)
            {
                trans.gameObject.SetLayer(layer);
            }
        }

        /// <summary>
        /// Each direct child of the effect root is passed to SetLayer.
        /// </summary>
        public void SetCharaEffectLayer(int layer)
        {
            foreach (Transform trans in m_objCharaEffectRoot.transform)
            {
                trans.gameObject.SetLayer(layer);
            }
        }

        /// <summary>
        /// Background colour of the back UI camera. Init sets it to black before the scenario
        /// starts.
        /// </summary>
        public void SetCameraBgColor(Color color)
        {
            m_cameraBackUi.backgroundColor = color;
        }

        public Color GetCamraBgColor()
        {
            return m_cameraBackUi.backgroundColor;
        }

        public Camera GetBackUiCamera()
        {
            return m_cameraBackUi;
        }

        public Camera Get3dCamera()
        {
            return _camera3d;
        }

        public Camera GetCharaCamera()
        {
            return _cameraChara;
        }

        /// <summary>
        /// Scales a 1170 by 720 still to fill the screen. With manualHeight 720, a 1024 by 768
        /// screen (aspect 1.33 &lt; 1.625) gives 720 / 720 = 1.0, fitting the height. A 1920 by
        /// 1080 screen (aspect 1.78) gives 720 × 1.78 / 1170 ≈ 1.09, fitting the width.
        /// </summary>
        public float GetCharaStillScale()
        {
            float aspect = (float)Screen.width / Screen.height;
            if (aspect < CHARA_STILL_ASPECT)
            {
                return UIManager.GetInstance().UIManagerRoot.manualHeight / CHARA_STILL_HEIGHT;
            }
            return UIManager.GetInstance().UIManagerRoot.manualHeight * aspect / CHARA_STILL_WIDTH;
        }

        /// <summary>
        /// The zero-duration tween puts the black overlay at full alpha first, so the fade always
        /// starts from opaque, whatever its current alpha.
        /// </summary>
        public void FadeIn_Black(float time)
        {
            TweenAlpha.Begin(m_objFadeBlack, 0f, 1f);
            TweenAlpha.Begin(m_objFadeBlack, time, 0f);
        }

        /// <summary>
        /// Starts the black overlay from transparent and tweens it to opaque over the given time.
        /// </summary>
        public void FadeOut_Black(float time)
        {
            TweenAlpha.Begin(m_objFadeBlack, 0f, 0f);
            TweenAlpha.Begin(m_objFadeBlack, time, 1f);
        }

        /// <summary>
        /// Same pattern as FadeIn_Black for the white overlay.
        /// </summary>
        public void FadeIn_White(float time)
        {
            TweenAlpha.Begin(m_objFadeWhite, 0f, 1f);
            TweenAlpha.Begin(m_objFadeWhite, time, 0f);
        }

        /// <summary>
        /// Same pattern as FadeOut_Black for the white overlay.
        /// </summary>
        public void FadeOut_White(float time)
        {
            TweenAlpha.Begin(m_objFadeWhite, 0f, 0f);
            TweenAlpha.Begin(m_objFadeWhite, time, 1f);
        }

        /// <summary>
        /// Read by the scenario while it runs in auto message mode.
        /// </summary>
        public float GetIntervalOnAutoMessageMode()
        {
            return m_autoModeWaitTime;
        }

        /// <summary>
        /// Adds a summary entry to the message log so the log opens with earlier context. Tutorial
        /// chapter 3 adds chapter 2's before-battle summary, and tutorial chapter 1 adds nothing.
        /// Outside the tutorial, only after-battle scenarios add the current chapter's
        /// before-battle summary.
        /// </summary>
        private void AddBeforeSummaryToMessageLog()
        {
            int chapter;

            // Tutorial chapters log the previous chapter's summary, and the first chapter has
            // none.
            if (IsTutorialScenario())
            {
                if (AreaSelectUI._selectChapter == 1)
                {
                    return;
                }

                chapter = AreaSelectUI._selectChapter - 1;
            }
            else
            {
                // Before-battle story scenarios have no earlier summary to log.
                if (IsBeforeScenario())
                {
                    return;
                }

                chapter = AreaSelectUI._selectChapter;
            }

            // Uses the summary loaded in CreateScenario, so this must run after that coroutine.
            ScenarioSummary.Data data = m_scenarioSummary.GetData(
                AreaSelectUI.SelectStoryClassId, chapter, AreaSelectUI.SelectSubChapter);

            string beforeSummary = data.BeforeSummary;

            ScenarioLogData logData = new ScenarioLogData();
            logData.SetName(Data.SystemText.Get("Scenario_0006"));
            logData.SetMessage("BeforeSummary_TextId", beforeSummary);
            _logsManager.AddLogData(logData);
        }

        /// <summary>
        /// Sets the text and starts the typewriter. When the effect finishes, the window calls
        /// OnEndMessage, which forwards to the scenario.
        /// </summary>
        public void UpdateMessageWindow(ScenarioMessageWindowData data)
        {
            _messageWindow.UpdateMessageWindow(data);
            _messageWindow.BeginMessageTypewriterEffect();
        }

        /// <summary>
        /// Completes the current typewriter effect at once.
        /// </summary>
        public void FinishMessageTypewriter()
        {
            _messageWindow.FinishMessageTypewriterEffect();
        }

        /// <summary>
        /// Shows or hides the icon marking the end of the current message.
        /// </summary>
        public void SetActiveMessageEndIcon(bool flag)
        {
            _messageWindow.SetActiveMessageEndIcon(flag);
        }

        /// <summary>
        /// Called when the scenario finishes. After m_endIconWaitTime the end icon shows and
        /// background clicks start leaving the scene. The handle is cleared when the delay fires.
        /// </summary>
        public void OnAllEnd()
        {
            m_allEndCoroutine = StartCoroutine(Timer.DelayMethod((float)m_endIconWaitTime, () =>
            {
                _messageWindow.SetActiveScenarioEndIcon(true);
                m_isPossibleTransitNextScene = true;
                m_allEndCoroutine = null;
            }));
        }

        /// <summary>
        /// Maps relative coordinates, where 0 is the centre and ±1 are the anchor edges, to world
        /// space. Example: BL at (-2, -1) and TR at (2, 1) give a centre of (0, 0), and relative
        /// (0.5, -1) maps to (1, -1, posZ).
        /// </summary>
        public Vector3 ConvAbsolutePos(float relativePosX, float relativePosY, float posZ)
        {
            float blx = m_transAnchorBL.position.x;
            float brx = m_transAnchorTR.position.x;
            float bly = m_transAnchorBL.position.y;
            float bry = m_transAnchorTR.position.y;
            float centerX = (blx + brx) * 0.5f;
            float centerY = (bly + bry) * 0.5f;
            return new Vector3(centerX + (brx - centerX) * relativePosX, centerY + (bry - centerY) * relativePosY, posZ);
        }

        /// <summary>
        /// Half the anchor span on each axis, so the anchors in the ConvAbsolutePos example give
        /// (2, 1).
        /// </summary>
        public Vector2 GetAbsoluteSize()
        {
            return new Vector2(Mathf.Abs(m_transAnchorBL.position.x - m_transAnchorTR.position.x) * 0.5f
                , Mathf.Abs(m_transAnchorBL.position.y - m_transAnchorTR.position.y) * 0.5f);
        }

        /// <summary>
        /// Hides a prefab when its fade-out ends, so it is no longer shown.
        /// </summary>
        public void OnEndFadeoutPrefab(GameObject prefab)
        {
            prefab.SetActive(false);
        }

        /// <summary>
        /// Instantiates the ending under the ending root. PlayEnding needs this to have run first.
        /// When the ending reports its end, the scene changes without a transition sound.
        /// </summary>
        public void CreateEnding()
        {
            m_endingObject = NGUITools.AddChild(m_objEndingRoot, m_partsEnding).GetComponent<EndingTitleUI>();
            m_endingObject.m_onAllEnd += () =>
            {
                ChangeNextScene(Se.TYPE.NONE);
            };
        }

        /// <summary>
        /// Plays the ending object created by CreateEnding.
        /// </summary>
        public void PlayEnding()
        {
            m_endingObject.PlayEnding();
        }

        /// <summary>
        /// Applies a display type by first undoing the previous type's change and then applying the
        /// new one. Example: going from 動画 to 非表示 restores the movie-hidden objects, hides the
        /// skip-movie button and then silently enters hide mode. Types with no case below, such as
        /// 通常, neither undo nor apply anything.
        /// </summary>
        public void ChangeDispUiType(ScenarioFormat.DISP_UI_TYPE type, bool isForceChange = false)
        {
            // Repeating the same type is a no-op unless forced, which Init does on every opening.
            if (m_dispUiType == type && isForceChange == false)
            {
                return;
            }

            ScenarioFormat.DISP_UI_TYPE prevDispUiType = m_dispUiType;
            ScenarioFormat.DISP_UI_TYPE nextDispUiType = m_dispUiType = type;
            // m_dispUiType is already updated, so the previous value is used here only to undo its
            // change.
            switch (prevDispUiType)
            {
                case ScenarioFormat.DISP_UI_TYPE.非表示:
                    SetHideUiMode(false, false);
                    break;
                case ScenarioFormat.DISP_UI_TYPE.エンディング:
                    SetActiveEndingUi(false);
                    break;
                case ScenarioFormat.DISP_UI_TYPE.動画:
                    SetActiveMovieUi(false);
                    break;
            }
            // Hide mode entered through this path is silent, but a background click still leaves
            // it with a sound.
            switch (nextDispUiType)
            {
                case ScenarioFormat.DISP_UI_TYPE.非表示:
                    SetHideUiMode(true, false);
                    break;
                case ScenarioFormat.DISP_UI_TYPE.エンディング:
                    SetActiveEndingUi(true);
                    break;
                case ScenarioFormat.DISP_UI_TYPE.動画:
                    SetActiveMovieUi(true);
                    break;
            }
        }

        /// <summary>
        /// The ending hides these objects while active and shows them again when it ends.
        /// </summary>
        private void SetActiveEndingUi(bool isActive)
        {
            for (int i = 0; i < m_objHideUiListOnEnding.Length; ++i)
            {
                m_objHideUiListOnEnding[i].SetActive(!isActive);
            }
        }

        /// <summary>
        /// Movie mode hides these objects and shows the skip-movie button, and leaving movie mode
        /// reverses both.
        /// </summary>
        private void SetActiveMovieUi(bool isActive)
        {
            for (int i = 0; i < m_objHideUiListOnPlayMovie.Length; ++i)
            {
                m_objHideUiListOnPlayMovie[i].SetActive(!isActive);
            }

            m_objSkipMovieBtn.SetActive(isActive);
        }

        /// <summary>
        /// Toggles only the message window and leaves the hide flag and the hide-UI objects
        /// unchanged.
        /// </summary>
        public void SetActiveMessageWindow(bool isActive)
        {
            _messageWindow.SetActive(isActive);
        }

        void Awake()
        {
        }
    }
}
