/*
 * Loads a scenario's CSV parameter, definition and text assets asynchronously, then plays its
 * commands one page at a time through a per-frame state machine. The constructor first reads a
 * diff list, chooses a base or diff variant of each CSV, and parses them into lookup tables and a
 * flat list of command delegates in which null entries mark page ends. _loadingNum counts
 * outstanding loads, so IsValid reports when everything is ready. After Start, each Update
 * advances timers, checks voice playback and calls the handler for the current STATE; Update_Exec
 * runs commands up to the next null and then picks a wait state. OnClick, OnEndMessage,
 * OnEndPlayMovie and the auto-message timer return it to EXEC, while ENDWAIT is final because
 * SetState ignores any later change.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Cute;

namespace Wizard
{
    /// <summary>
    /// One instance owns the loaded assets, lookup tables and playback state of a single scenario,
    /// and Dispose releases them.
    /// </summary>
    public class Scenario
    {
        /// <summary>
        /// Commands choose this while a page runs, and Update_Exec resets it to Tapped at the start
        /// of every page. UpdateState maps Tapped to TRANSWAIT_END_MSG, MovieFinished to
        /// TRANSWAIT_END_PLAYMOVIE and TimeElapsed to TRANSWAIT_END_TIMER.
        /// </summary>
        public enum TransitionCondition
        {
            /// <summary>タップ待ち</summary>
            Tapped,
            /// <summary>ムービー終了待ち</summary>
            MovieFinished,
            /// <summary>時間経過待ち</summary>
            TimeElapsed,
        }

        /// <summary>
        /// The values index _updateTable, so MAX must stay after ENDWAIT and equal the number of
        /// real states. The two aliases after MAX reuse the values of EXEC and ALL_END, so IsState
        /// and the update table treat them exactly like those states.
        /// </summary>
        public enum STATE : int
        {
            STARTWAIT,              // シーン開始待ち

            EXEC,                   // 命令実行

            /// <summary>
            /// Left through OnEndMessage, which moves to TRANSWAIT_TAP, or to ALL_END when no
            /// commands remain; a click here only finishes the typewriter effect.
            /// </summary>
            TRANSWAIT_END_MSG,      // メッセージ表示完了待ち
            /// <summary>
            /// The only waiting state with a working update handler, which drives auto-message
            /// mode.
            /// </summary>
            TRANSWAIT_TAP,          // タップ待ち
            /// <summary>
            /// Its update handler does nothing, so leaving this state takes an explicit SetState
            /// call.
            /// </summary>
            TRANSWAIT_END_TIMER,    // 指定時間経過待ち
            /// <summary>
            /// Left through OnEndPlayMovie, which is also what SkipMovie calls.
            /// </summary>
            TRANSWAIT_END_PLAYMOVIE, // ムービー再生終了待ち
            /// <summary>
            /// Chosen ahead of any TransCondition whenever the choices manager reports choices; its
            /// handler does nothing.
            /// </summary>
            TRANSWAIT_CHOICES_CHOSEN, // 選択肢から選択されるまでの待ち

            /// <summary>
            /// Entering this state calls _scenarioUI.OnAllEnd once, because SetState ignores a
            /// repeat of the current state.
            /// </summary>
            ALL_END,                // シーナリオ終了

            /// <summary>
            /// Once set, SetState refuses every further change, including back to EXEC.
            /// </summary>
            ENDWAIT,                // シーン終了待ち

            /// <summary>
            /// Sizes _updateTable; it is not a state the scenario ever enters.
            /// </summary>
            MAX,

            // What the timed transition asks for: the next command, or the end of this scenario.
            Exec_Next_Command = EXEC,
            Waiting_For_Next_Scnenario = ALL_END,
        }





        public const int SCENARIO_DEF_KEY_INTERVAL = 2;

        /// <summary>
        /// CheckVoiceEnd reads the bus analyzer on this bus to get the voice peak level that drives
        /// mouth movement.
        /// </summary>
        private const string VOICE_BUS_NAME = "BUS3";

        /// <summary>
        /// Set to null in Dispose, so no method that uses the UI may run after disposal.
        /// </summary>
        private ScenarioUI _scenarioUI;

        /// <summary>
        /// Collects every asset path and sound handle this scenario loads, including those returned
        /// by the sound and effect managers, so Dispose can release them in a single
        /// RemoveAssetGroup call.
        /// </summary>
        private List<string> _unloadList = new List<string>();

        /// <summary>
        /// Each async load raises this before it starts and lowers it in its completion callback.
        /// Nested loads raise it inside the outer callback before the outer decrement, so it cannot
        /// touch zero while work is still pending.
        /// </summary>
        private int _loadingNum;

        /// <summary>
        /// Defaults to STARTWAIT, whose handler does nothing, so no commands run until Start
        /// switches to EXEC.
        /// </summary>
        private STATE _state;
        public TransitionCondition TransCondition { get; set; }

        /// <summary>
        /// Invoked once by OnEndMessage and then cleared, so each registration fires a single time.
        /// </summary>
        public System.Action OnEndMessageCallback;
        /// <summary>
        /// Invoked at the start of the next page, before its commands run, and then cleared, so a
        /// command can register a new one for the page after.
        /// </summary>
        public System.Action OnTransNextCallback;
        /// <summary>
        /// Invoked once from OnStopVoice, whether the voice finished, was stopped, or voice
        /// playback is disabled, and then cleared.
        /// </summary>
        public System.Action OnEndVoiceCallback;

        /// <summary>
        /// Taken from the common parameter CSV and passed to every voice play and stop call,
        /// including the log variants.
        /// </summary>
        private float _voiceStop_FadeOutTime;

        /// <summary>
        /// While set, Update_TransWaitTap counts _autoMessageIntervalTimer down and advances the
        /// page by itself when it runs out.
        /// </summary>
        private bool _isAutoMessageMode;
        /// <summary>
        /// Refilled from the UI's auto-mode interval whenever auto mode turns on, the pause state
        /// changes or an auto advance fires.
        /// </summary>
        private float _autoMessageIntervalTimer;

        /// <summary>
        /// While true, Update_Exec returns at once and stays in EXEC, and the auto-message
        /// countdown stops.
        /// </summary>
        private bool _isPausing;

        #region コマンドパラメーター

        /// <summary>
        /// Stays 0 unless the common CSV provides it, like the fade times below, which keep 0 when
        /// their key is missing.
        /// </summary>
        public int MessageSpeed { get; private set; }

        public float BgmPlayTop_FadeInTime { get; private set; }
        public float BgmPlayMiddle_FadeInTime { get; private set; }
        public float BgmStop_FadeOutTime { get; private set; }
        public float BgmCrossFade_FadeOutTime { get; private set; }
        public float BgmCrossFade_FadeInTime { get; private set; }

        public float EnvSoundPlay_FadeInTime { get; private set; }
        public float EnvSoundStop_FadeOutTime { get; private set; }

        public float SeStop_FadeOutTime { get; private set; }

        #endregion

        // タイマー

        public readonly TimerMgr TimerMgr = new TimerMgr();
        /// <summary>
        /// Timers registered through Exec with isCancelDelayExec set; the next page start cancels
        /// every one of them and empties the list.
        /// </summary>
        private readonly List<Timer> _cancelDelayExecTimerList = new List<Timer>();

        // データリスト

        public readonly Dictionary<string, string> NameTextList = new Dictionary<string, string>();

        /// <summary>
        /// Keyed by the first CSV column; Dictionary.Add throws on a duplicate id, so ids must be
        /// unique within the file.
        /// </summary>
        public readonly Dictionary<string, string> IndividualTextList = new Dictionary<string, string>();

        /// <summary>
        /// Filled from the swing background CSV and keyed by its first column.
        /// </summary>
        public readonly Dictionary<string, ScenarioData.SwingBgData> SwingBgDataList = new Dictionary<string, ScenarioData.SwingBgData>();

        public readonly Dictionary<string, string> BgmList = new Dictionary<string, string>();

        public readonly Dictionary<string, string> EnvSoundList = new Dictionary<string, string>();

        /// <summary>
        /// Entries appear only after all background textures of a BG_LOAD row have loaded.
        /// </summary>
        public readonly Dictionary<string, ScenarioData.BgData> BgList = new Dictionary<string, ScenarioData.BgData>();

        /// <summary>
        /// Cleared at the start of every page and filled by commands; CheckVoiceEnd animates these
        /// characters' mouths and OnStopVoice closes them.
        /// </summary>
        public List<ScenarioData.CharaData> SpeakingCharaList { get; set; } = new List<ScenarioData.CharaData>();

        /// <summary>
        /// Filled once character prefabs load; character effects look up their follow target here
        /// by id.
        /// </summary>
        public readonly Dictionary<string, ScenarioData.CharaData> CharaList = new Dictionary<string, ScenarioData.CharaData>();

        public readonly Dictionary<string, ScenarioData.PrefabData> BgEffectList = new Dictionary<string, ScenarioData.PrefabData>();

        /// <summary>
        /// Scanned by the three OnChangeChara handlers whenever a character's position, layer or
        /// direction changes.
        /// </summary>
        public readonly Dictionary<string, ScenarioData.PrefabData> CharaEffectList = new Dictionary<string, ScenarioData.PrefabData>();

        public readonly Dictionary<string, ScenarioData.MessageData> MessageList = new Dictionary<string, ScenarioData.MessageData>();

        public readonly Dictionary<string, ScenarioData._3dObjectData> _3dObjectList = new Dictionary<string, ScenarioData._3dObjectData>();

        /// <summary>
        /// Keyed by the bare movie file name and holding the raw subtitle CSV text, which is not
        /// parsed here.
        /// </summary>
        public readonly Dictionary<string, string> MovieSubtitlesList = new Dictionary<string, string>();

        /// <summary>
        /// Replaced with a new instance at the start of each page; commands fill it and UpdateUI
        /// hands it to the message window.
        /// </summary>
        public ScenarioMessageWindowData MessageWindowData { get; private set; }

        /// <summary>
        /// Also replaced at every page start; UpdateUI adds it to the log unless the page ends in
        /// choices.
        /// </summary>
        public ScenarioLogData LogData { get; private set; }

        // コマンド

        private readonly List<System.Action> _commandExecList = new List<System.Action>();
        /// <summary>
        /// Update_Exec pre-increments before reading, so the first entry run is 0. JumpToTag sets
        /// this to a tag's index, so execution resumes at the entry after it: a tag stored at 5
        /// continues at 6.
        /// </summary>
        private int _commandExecListIndex = -1;

        private readonly ScenarioTagsManager _tagsManager = new ScenarioTagsManager();

        /// <summary>
        /// True when the entry just run is the last one in the list: with 10 entries, index 9 gives
        /// 9 + 1 &gt;= 10. When the list ends with a page terminator, this means the final page has
        /// been reached.
        /// </summary>
        public bool IsExecutedAllCommand => _commandExecListIndex + 1 >= _commandExecList.Count;

        // コマンドオブジェクトテーブル

        private readonly ScenarioCommand.CommandBase[] _commandTable = new ScenarioCommand.CommandBase[37];

        // 状態別更新メソッドテーブル
        private readonly System.Action[] _updateTable = new System.Action[(int)STATE.MAX];

        // 再生状態管理用

        private bool _isPlayingVoice;
        /// <summary>
        /// Kept apart from _isPlayingVoice, so log playback neither drives mouth movement nor holds
        /// back auto-message advance.
        /// </summary>
        private bool _isPlayingVoice_Log;

        /// <summary>
        /// 初期化
        /// </summary>
        public Scenario(ScenarioUI scenarioUI, string fileNameBase)
        {
            _scenarioUI = scenarioUI;

            // Pages begin waiting for a tap until a command picks another condition.
            TransCondition = TransitionCondition.Tapped;

            // Default scale, which a background scale row in the common CSV overrides later.
            scenarioUI.Background.SetScale(1.0f);

            // Both tables must exist before loading, because Setup_ScenarioDef reads _commandTable
            // while parsing and Update indexes _updateTable.
            InitCommandTable();

            InitUpdateTable();

            // シナリオで使用する共通パラメーターデータファイル名

            ResourcesManager resMgr = Toolbox.ResourcesManager;

            ResourcesManager.AssetLoadPathType paramDiffListType = ResourcesManager.AssetLoadPathType.StoryParamDiff;
            string paramDiffListAssetPath = resMgr.GetAssetTypePath("scenario_param_diff_list", paramDiffListType);
            // Raised before the first load, so IsValid stays false through both loading stages
            // until the matching decrement at the end of the inner callback.
            _loadingNum++;
            _unloadList.Add(paramDiffListAssetPath);
            resMgr.StartCoroutine_LoadAssetGroupAsync(paramDiffListAssetPath, () =>
            {
                string paramDiffListCsv = (resMgr.LoadObject(resMgr.GetAssetTypePath("scenario_param_diff_list", paramDiffListType, true), onlyLastPath: true) as TextAsset).text;
                // When the text language is not Chs but the sound and movie language is Chs, the
                // diff list is emptied, so every file below falls back to its base variant.
                if (CustomPreference.GetTextLanguage() != Global.LANG_TYPE.Chs.ToString())
                {
                    if (CustomPreference.GetSoundMovieLanguage() == Global.LANG_TYPE.Chs.ToString())
                    {
                        paramDiffListCsv = string.Empty;
                    }
                }

                string commonName = "common";
                string baseCommonParamName = "scenario_param_" + commonName;
                string baseCommonParamDiffName = "scenario_param_diff_" + commonName;
                // A substring test on the diff list text: if it contains
                // scenario_param_diff_common.csv, the diff file is read from the StoryParamDiff
                // location; otherwise scenario_param_common is read from StoryParamBase. The swing
                // and individual files are chosen the same way.
                bool commonIsDiff = paramDiffListCsv.IndexOf(baseCommonParamDiffName + ".csv") >= 0;
                string commonParamName = commonIsDiff ? baseCommonParamDiffName : baseCommonParamName;
                ResourcesManager.AssetLoadPathType commonParamType = commonIsDiff ? ResourcesManager.AssetLoadPathType.StoryParamDiff
                                                                                    : ResourcesManager.AssetLoadPathType.StoryParamBase;

                string swingBgName = "swing_bg";
                string baseSwingBgParamName = "scenario_param_" + swingBgName;
                string baseSwingBgParamDiffName = "scenario_param_diff_" + swingBgName;
                bool swingBgIsDiff = paramDiffListCsv.IndexOf(baseSwingBgParamDiffName + ".csv") >= 0;
                string swingBgParamName = swingBgIsDiff ? baseSwingBgParamDiffName : baseSwingBgParamName;
                ResourcesManager.AssetLoadPathType swingBgParamType = swingBgIsDiff ? ResourcesManager.AssetLoadPathType.StoryParamDiff
                                                                                    : ResourcesManager.AssetLoadPathType.StoryParamBase;

                // スキンを見に行ったときに正しくシーナリオ再生しなかったので、ファイル名格納時にインスタンス作成時の引数を使うようにした
                string baseIndividualParamName = "scenario_param_" + fileNameBase;
                string baseIndividualParamDiffdName = "scenario_param_diff_" + fileNameBase;
                bool individualIsDiff = paramDiffListCsv.IndexOf(baseIndividualParamDiffdName + ".csv") >= 0;
                string individualParamName = individualIsDiff ? baseIndividualParamDiffdName : baseIndividualParamName;
                // The individual file's base variant comes from the StoryParam location, not
                // StoryParamBase as the common and swing files do.
                ResourcesManager.AssetLoadPathType individualParamType = individualIsDiff ? ResourcesManager.AssetLoadPathType.StoryParamDiff
                                                                                            : ResourcesManager.AssetLoadPathType.StoryParam;

                string nameTextName = "scenario_text_name";
                ResourcesManager.AssetLoadPathType nameTextType = ResourcesManager.AssetLoadPathType.StoryText;
                string individualTextName = "scenario_text_" + fileNameBase;
                ResourcesManager.AssetLoadPathType individualTextType = ResourcesManager.AssetLoadPathType.StoryText;
                // All five CSVs load as one group, and the callback below parses them in a fixed
                // order once the whole group is ready.
                var assetPaths = new List<string>
                {
                    resMgr.GetAssetTypePath(commonParamName, commonParamType),
                    resMgr.GetAssetTypePath(swingBgParamName, swingBgParamType),
                    resMgr.GetAssetTypePath(individualParamName, individualParamType),
                    resMgr.GetAssetTypePath(nameTextName, nameTextType),
                    resMgr.GetAssetTypePath(individualTextName, individualTextType)
                };
                _unloadList.AddRange(assetPaths);

                resMgr.StartCoroutine_LoadAssetGroupAsync(assetPaths, () =>
                {
                    // 共通
                    TextAsset csvAsset = resMgr.LoadObject(resMgr.GetAssetTypePath(commonParamName, commonParamType, true), onlyLastPath: true) as TextAsset;
                    // Common parameters are applied before Setup, so scale, volumes, fade times
                    // and camera settings are in place before any definition row is parsed.
                    SetCommonParam(csvAsset.ToString().ConvertCSV());

                    // 背景揺れ
                    csvAsset = resMgr.LoadObject(resMgr.GetAssetTypePath(swingBgParamName, swingBgParamType, true), onlyLastPath: true) as TextAsset;
                    SetSwingBgParam(csvAsset.ToString().ConvertCSV());

                    // 個別シナリオ
                    csvAsset = resMgr.LoadObject(resMgr.GetAssetTypePath(individualParamName, individualParamType, true), onlyLastPath: true) as TextAsset;
                    // Setup starts more loads, and each raises _loadingNum before the decrement at
                    // the end of this callback, so readiness waits for them too.
                    Setup(csvAsset.ToString().ConvertCSV());

                    // 名前テキスト
                    csvAsset = resMgr.LoadObject(resMgr.GetAssetTypePath(nameTextName, nameTextType, true), onlyLastPath: true) as TextAsset;
                    // Name and individual texts are registered after Setup, so they exist only by
                    // the time commands execute, not while commands are being set up.
                    RegisterNameText(csvAsset.ToString().ConvertCSV());

                    // 個別テキスト
                    csvAsset = resMgr.LoadObject(resMgr.GetAssetTypePath(individualTextName, individualTextType, true), onlyLastPath: true) as TextAsset;
                    RegisterIndividualText(csvAsset.ToString().ConvertCSV());

                    // Releases the count raised before the diff list load.
                    _loadingNum--;
                });
            });

            // Turns on bus analysis, which CheckVoiceEnd needs to read voice peak levels; Dispose
            // turns it off again.
            CriAtom.SetBusAnalyzer(true);
        }

        /// <summary>
        /// 後始末
        /// </summary>
        public void Dispose()
        {
            // Unloads movies started by Setup_MovieDef before the asset groups are released.
            Toolbox.MovieManager.Unload();

            // Releases every asset group and sound handle gathered in _unloadList during loading.
            Toolbox.ResourcesManager.RemoveAssetGroup(_unloadList);
            _unloadList.Clear();

            _scenarioUI = null;

            TimerMgr.Dispose();

            _cancelDelayExecTimerList.Clear();

            NameTextList.Clear();

            IndividualTextList.Clear();

            SwingBgDataList.Clear();

            BgmList.Clear();
            EnvSoundList.Clear();
            BgList.Clear();
            // Runs before CharaList.Clear, since the entries are still needed to call
            // ClearCallback on each character.
            foreach (var key in CharaList)
            {
                key.Value.ClearCallback();
            }
            CharaList.Clear();
            BgEffectList.Clear();
            CharaEffectList.Clear();
            MessageList.Clear();
            _3dObjectList.Clear();
            MovieSubtitlesList.Clear();

            _commandExecList.Clear();

            _tagsManager.Clear();

            // Dropping the command objects and update delegates releases the references they hold
            // to this scenario and its UI.
            for (int index = 0; index < _commandTable.Length; ++index)
            {
                _commandTable[index] = null;
            }
            for (int index = 0; index < _updateTable.Length; ++index)
            {
                _updateTable[index] = null;
            }

            OnEndMessageCallback = null;
            OnTransNextCallback = null;
            OnEndVoiceCallback = null;

            CriAtom.SetBusAnalyzer(false);

            // Runs last, after the tables and references above are dropped, so Unity can unload
            // the assets they held.
            Resources.UnloadUnusedAssets();
        }

        public bool IsValid()
        {
            // Becomes true once every load counted in _loadingNum, including movie readiness and
            // particle shader setup, has reported back.
            return _loadingNum <= 0;
        }

        /// <summary>
        /// シナリオ開始
        /// </summary>
        public void Start()
        {
            // The next Update then runs the first page; the call has no effect once the scenario
            // has reached ENDWAIT.
            SetState(STATE.EXEC);
        }

        /// <summary>
        /// シナリオ終了
        /// </summary>
        public void End()
        {
            // After this, SetState ignores every request, so clicks, message ends and movie ends
            // no longer move the scenario.
            SetState(STATE.ENDWAIT);
        }

        /// <summary>
        /// 共通パラメーター設定
        /// </summary>
        private void SetCommonParam(ArrayList csvData)
        {
            // Each row holds an integer key in column 0 and a value in column 1; int.Parse and
            // float.Parse throw on malformed text, which aborts the rest of the parse.
            foreach (ArrayList line in csvData)
            {
                string[] items = (string[])line.ToArray(typeof(string));

                ScenarioFormat.COMMON_KEY key = (ScenarioFormat.COMMON_KEY)int.Parse(items[0]);
                // UNKNOWN rows are skipped before items[1] is read, so they may have no value
                // column.
                if (key == ScenarioFormat.COMMON_KEY.UNKNOWN)
                {
                    continue;
                }
                string value = items[1];

                switch (key)
                {
                    case ScenarioFormat.COMMON_KEY.背景のスケール値:
                        _scenarioUI.Background.SetScale(float.Parse(value));
                        break;
                    case ScenarioFormat.COMMON_KEY.メッセージ_スピード:
                        MessageSpeed = int.Parse(value);
                        break;
                    case ScenarioFormat.COMMON_KEY.BGM_音量:
                        // Volumes go straight to the CRI categories through SetBgmVolume and
                        // SetEnvSoundVolume instead of being stored.
                        SetBgmVolume(float.Parse(value));
                        break;
                    case ScenarioFormat.COMMON_KEY.環境音_音量:
                        SetEnvSoundVolume(float.Parse(value));
                        break;
                    case ScenarioFormat.COMMON_KEY.動画_音量:
                        GameMgr.GetIns().GetSoundMgr().SetMovieVolume(float.Parse(value));
                        break;
                    case ScenarioFormat.COMMON_KEY.BGM_最初から再生_フェードイン時間:
                        BgmPlayTop_FadeInTime = float.Parse(value);
                        break;
                    case ScenarioFormat.COMMON_KEY.BGM_途中から再生_フェードイン時間:
                        BgmPlayMiddle_FadeInTime = float.Parse(value);
                        break;
                    case ScenarioFormat.COMMON_KEY.BGM_停止_フェードアウト時間:
                        BgmStop_FadeOutTime = float.Parse(value);
                        break;
                    case ScenarioFormat.COMMON_KEY.BGM_クロスフェード_フェードアウト時間:
                        BgmCrossFade_FadeOutTime = float.Parse(value);
                        break;
                    case ScenarioFormat.COMMON_KEY.BGM_クロスフェード_フェードイン時間:
                        BgmCrossFade_FadeInTime = float.Parse(value);
                        break;
                    case ScenarioFormat.COMMON_KEY.環境音_再生_フェードイン時間:
                        EnvSoundPlay_FadeInTime = float.Parse(value);
                        break;
                    case ScenarioFormat.COMMON_KEY.環境音_停止_フェードアウト時間:
                        EnvSoundStop_FadeOutTime = float.Parse(value);
                        break;
                    case ScenarioFormat.COMMON_KEY.ボイス_停止_フェードアウト時間:
                        _voiceStop_FadeOutTime = float.Parse(value);
                        break;
                    case ScenarioFormat.COMMON_KEY.SE_停止_フェードアウト時間:
                        SeStop_FadeOutTime = float.Parse(value);
                        break;
                    case ScenarioFormat.COMMON_KEY._3Dカメラ_視野:
                        // Camera settings are written directly to the UI's 3D camera.
                        _scenarioUI.Get3dCamera().fieldOfView = float.Parse(value);
                        break;
                    case ScenarioFormat.COMMON_KEY._3Dカメラ_ニアクリップ:
                        _scenarioUI.Get3dCamera().nearClipPlane = float.Parse(value);
                        break;
                    case ScenarioFormat.COMMON_KEY._3Dカメラ_ファークリップ:
                        _scenarioUI.Get3dCamera().farClipPlane = float.Parse(value);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 背景揺れパラメーターを登録
        /// </summary>
        private void SetSwingBgParam(ArrayList csvData)
        {
            int index = 0;
            foreach (ArrayList line in csvData)
            {
                string[] items = (string[])line.ToArray(typeof(string));
                // The first row is a header and is skipped.
                if (++index == 1)
                {
                    continue;
                }

                string szIterationNum = items[1];
                // A "-" iteration count stands for no limit and is stored as int.MaxValue;
                // anything else must parse as an integer.
                int iterationNum = szIterationNum != "-" ? int.Parse(szIterationNum) : int.MaxValue;

                // Columns 2 to 4 are parsed as floats in order; Dictionary.Add throws if an id
                // repeats.
                SwingBgDataList.Add(items[0], new ScenarioData.SwingBgData(iterationNum, float.Parse(items[2]), float.Parse(items[3]), float.Parse(items[4])));
            }
        }

        /// <summary>
        /// 名前テキスト登録
        /// </summary>
        private void RegisterNameText(ArrayList csvData)
        {
            foreach (ArrayList line in csvData)
            {
                string[] items = (string[])line.ToArray(typeof(string));
                // Column 0 is the id and column 1 the text; further columns are ignored, and a
                // repeated id throws.
                NameTextList.Add(items[0], items[1]);
            }
        }

        /// <summary>
        /// 個別テキスト登録
        /// </summary>
        private void RegisterIndividualText(ArrayList csvData)
        {
            foreach (ArrayList line in csvData)
            {
                string[] items = (string[])line.ToArray(typeof(string));
                IndividualTextList.Add(items[0], items[1]);
            }
        }

        /// <summary>
        /// シナリオに関するセットアップ処理
        /// </summary>
        private void Setup(ArrayList csvData)
        {
            // セットアップ処理呼び出しテーブル

            Dictionary<ScenarioFormat.DEF_KEY, System.Action<string[]>> setupTable = new Dictionary<ScenarioFormat.DEF_KEY, System.Action<string[]>>
            {
                [ScenarioFormat.DEF_KEY.HEADER] = Setup_Header,
                [ScenarioFormat.DEF_KEY.BGM_LOAD] = Setup_BgmDef,
                [ScenarioFormat.DEF_KEY.ENV_SOUND_LOAD] = Setup_EnvSoundDef,
                [ScenarioFormat.DEF_KEY.VOICE_CUESHEET_LOAD] = Setup_VoiceCueSheetDef,
                [ScenarioFormat.DEF_KEY.SE_LOAD] = Setup_SeCueSheetDef,
                [ScenarioFormat.DEF_KEY.BG_LOAD] = Setup_BgDef,
                [ScenarioFormat.DEF_KEY.CHARA_LOAD] = Setup_CharaDef,
                [ScenarioFormat.DEF_KEY.PREFAB_LOAD] = Setup_PrefabDef,
                [ScenarioFormat.DEF_KEY.UNUSED_0] = null,
                [ScenarioFormat.DEF_KEY.UNUSED_1] = null,
                [ScenarioFormat.DEF_KEY.MESSAGE_DEF] = Setup_MessageDef,
                [ScenarioFormat.DEF_KEY.SCENARIO_DEF] = Setup_ScenarioDef,
                [ScenarioFormat.DEF_KEY.SCENARIO_DEF_END] = Setup_ScenarioDefEnd,
                [ScenarioFormat.DEF_KEY.ENDING_DEF] = Setup_EndingDef,
                [ScenarioFormat.DEF_KEY.MOVIE_DEF] = Setup_MovieDef,
                [ScenarioFormat.DEF_KEY._3D_OBJECT_DEF] = Setup_3dObjectDef,
            };

            // The first column of every row must name a DEF_KEY present in setupTable. UNUSED_0
            // and UNUSED_1 map to null, so rows with those keys must not appear; each handler
            // receives the whole row, key included.
            foreach (ArrayList line in csvData)
            {
                string[] items = (string[])line.ToArray(typeof(string));

                setupTable[(ScenarioFormat.DEF_KEY)int.Parse(items[0])](items);
            }
        }

        /// <summary>
        /// Header rows are accepted and ignored.
        /// </summary>
        private void Setup_Header(string[] items)
        {

        }

        private void Setup_BgmDef(string[] items)
        {
            // Row layout is key, count, then one id and asset name pair per BGM: [key, 2, b1,
            // bgm_a, b2, bgm_b] reads items 2 and 3, then 4 and 5.
            int i = 1;

            int bgmNum = int.Parse(items[i]);
            SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();
            for (int bgmIndex = 0; bgmIndex < bgmNum; ++bgmIndex)
            {
                string id = items[++i];
                string assetName = items[++i];

                BgmList.Add(id, assetName);

                _loadingNum++;
                // One count per BGM, released in the loader's callback; LoadBGM returns the paths
                // to add for unloading.
                _unloadList.AddRange(soundMgr.LoadBGM(assetName, () =>
                {
                    _loadingNum--;
                }));
            }
        }

        private void Setup_EnvSoundDef(string[] items)
        {
            int i = 1;

            int envSoundNum = int.Parse(items[i]);
            SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();
            for (int envSoundIndex = 0; envSoundIndex < envSoundNum; ++envSoundIndex)
            {
                string id = items[++i];
                string assetName = items[++i];

                EnvSoundList.Add(id, assetName);

                _loadingNum++;
                _unloadList.AddRange(soundMgr.LoadEnvSound(assetName, () =>
                {
                    _loadingNum--;
                }));
            }
        }
        /// <summary>
        /// Row layout is key, count, then one cue sheet name per entry.
        /// </summary>
        private void Setup_VoiceCueSheetDef(string[] items)
        {
            // 音声再生無効時はキューシートを読み込まない
            if (!ScenarioUI.IsPlayVoice)
            {
                // Nothing is loaded or counted when voice playback is disabled, so this row does
                // not delay readiness.
                return;
            }

            int i = 1;
            int voiceCueSheNum = int.Parse(items[i]);
            SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();
            for (int voiceCueSheIndex = 0; voiceCueSheIndex < voiceCueSheNum; ++voiceCueSheIndex)
            {
                string assetName = items[++i];
                _loadingNum++;

                System.Func<string, System.Action, string> loadFunc = null;
                // Temporary voices and normal voices go through different loaders that share one
                // signature, and each returns a single handle for unloading.
                if (Toolbox.AssetManager.IsTemporaryVoice(assetName))
                {   // 仮音声
                    loadFunc = soundMgr.LoadTemporaryVoice;
                }
                else
                {
                    loadFunc = soundMgr.LoadVoice;
                }

                _unloadList.Add(loadFunc(assetName, () =>
                {
                    _loadingNum--;
                }));
            }
        }

        /// <summary>
        /// Row layout is key, count, then one SE cue sheet name per entry, each counted until its
        /// load callback runs.
        /// </summary>
        private void Setup_SeCueSheetDef(string[] items)
        {
            int i = 1;

            int seCueSheNum = int.Parse(items[i]);
            SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();
            for (int seCueSheIndex = 0; seCueSheIndex < seCueSheNum; ++seCueSheIndex)
            {
                string assetName = items[++i];

                _loadingNum++;
                _unloadList.Add(soundMgr.LoadSe(assetName, () =>
                {
                    _loadingNum--;
                }));
            }
        }

        /// <summary>
        /// Row layout is key, count, then four fields per background: id, back, front and filter
        /// file names.
        /// </summary>
        private void Setup_BgDef(string[] items)
        {
            int i = 1;

            int bgNum = int.Parse(items[i]);

            ResourcesManager resMgr = Toolbox.ResourcesManager;

            Action onAllLoaded = null;
            var assetPaths = new List<string>();
            var spriteList = new Dictionary<string, Sprite>();
            // Pre-seeding "-" with a null sprite means a layer written as "-" is never loaded and
            // ends up null in its BgData.
            spriteList.Add("-", null);
            for (int bgIndex = 0; bgIndex < bgNum; ++bgIndex)
            {
                string id = items[++i];

                // The inner loop covers the three file names just read: for [key, 1, bgA, sky, -,
                // fog], spriteStartIndex is 3 and i reaches 5, so sky and fog are queued while "-"
                // is already present.
                int spriteStartIndex = i + 1;

                string backFileName = items[++i];
                string frontFileName = items[++i];
                string filterFileName = items[++i];

                for (int addSpriteIndex = spriteStartIndex, max = i; addSpriteIndex <= max; ++addSpriteIndex)
                {
                    string spriteName = items[addSpriteIndex];
                    if (!spriteList.ContainsKey(spriteName))
                    {
                        spriteList.Add(spriteName, null);
                        assetPaths.Add(resMgr.GetAssetTypePath(spriteName, ResourcesManager.AssetLoadPathType.StoryBackground));
                    }
                }

                // BgData is built only after the textures exist; each closure captures its own id
                // and file names from this iteration.
                onAllLoaded += () =>
                {
                    BgList.Add(id, new ScenarioData.BgData(spriteList[backFileName], spriteList[frontFileName], spriteList[filterFileName]));
                };
            }
            _unloadList.AddRange(assetPaths);

            _loadingNum++;
            resMgr.StartCoroutine_LoadAssetGroupAsync(assetPaths, () =>
            {
                // Iterating a copy of the keys lets the loop assign values into spriteList without
                // enumerating the dictionary it is writing.
                foreach (var key in new List<string>(spriteList.Keys))
                {
                    if (key != "-")
                    {
                        Texture2D texture = resMgr.LoadObject<Texture2D>(resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.StoryBackground, true), onlyLastPath: true);
                        // The sprite covers the whole texture, and Vector2.one / 2 puts its pivot
                        // at the centre.
                        spriteList[key] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one / 2);
                        spriteList[key].name = texture.name;
                    }
                }
                onAllLoaded();
                _loadingNum--;
            });
        }

        /// <summary>
        /// Row layout is key, count, then three fields per character: id, prefab file name and
        /// group.
        /// </summary>
        private void Setup_CharaDef(string[] items)
        {
            int i = 1;

            int charaNum = int.Parse(items[i]);

            ResourcesManager resMgr = Toolbox.ResourcesManager;

            Action onAllLoaded = null;
            var assetPaths = new List<string>();
            var prefabObjList = new Dictionary<string, GameObject>();
            for (int charaIndex = 0; charaIndex < charaNum; ++charaIndex)
            {
                string id = items[++i];
                string fileName = items[++i];
                string group = items[++i];

                // Several ids can share one prefab file, which is loaded once while each id still
                // gets its own CharaData built through AddCharaPrefab.
                if(!prefabObjList.ContainsKey(fileName))
                {
                    prefabObjList.Add(fileName, null);
                    assetPaths.Add(resMgr.GetAssetTypePath(fileName, ResourcesManager.AssetLoadPathType.StoryCharacter));
                }

                onAllLoaded += () =>
                {
                    ScenarioData.CharaData charaData = new ScenarioData.CharaData(_scenarioUI, id, _scenarioUI.AddCharaPrefab(prefabObjList[fileName]), group);
                    // These hooks let effects that follow a character update when that character
                    // moves, changes layer or turns.
                    charaData.OnChangePosCallback += OnChangeCharaPos;
                    charaData.OnChangeLayerCallback += OnChangeCharaLayer;
                    charaData.OnChangeDirCallback += OnChangeCharaDir;
                    CharaList.Add(id, charaData);
                };
            }
            _unloadList.AddRange(assetPaths);

            _loadingNum++;
            resMgr.StartCoroutine_LoadAssetGroupAsync(assetPaths, () =>
            {
                foreach (var key in new List<string>(prefabObjList.Keys))
                {
                    prefabObjList[key] = resMgr.LoadObject(resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.StoryCharacter, true), onlyLastPath: true) as GameObject;
                }
                onAllLoaded();
                _loadingNum--;
            });
        }

        /// <summary>
        /// Row layout is key, prefab type, count, then per prefab id, file name and fade-out time,
        /// with a fourth field holding the followed character id only when the type is a character
        /// effect.
        /// </summary>
        private void Setup_PrefabDef(string[] items)
        {
            int i = 1;

            ScenarioFormat.PREFAB_TYPE type = (ScenarioFormat.PREFAB_TYPE)int.Parse(items[i]);
            bool isCharaEffect = type == ScenarioFormat.PREFAB_TYPE.キャラエフェクト;

            int prefabNum = int.Parse(items[++i]);

            ResourcesManager resMgr = Toolbox.ResourcesManager;

            Action onAllLoaded = null;
            var assetPaths = new List<string>();
            var prefabObjList = new Dictionary<string, GameObject>();
            for (int prefabIndex = 0; prefabIndex < prefabNum; ++prefabIndex)
            {
                string id = items[++i];
                string fileName = items[++i];
                float fadeoutTime = float.Parse(items[++i]);
                string charaId = isCharaEffect ? items[++i] : null;

                if (!prefabObjList.ContainsKey(fileName))
                {
                    prefabObjList.Add(fileName, null);
                    // Files are deduplicated as in Setup_CharaDef and resolved through the
                    // Effect2D path type.
                    assetPaths.Add(resMgr.GetAssetTypePath(fileName, ResourcesManager.AssetLoadPathType.Effect2D));
                }

                onAllLoaded += () =>
                {
                    // Character effects are added to the character effect layer, and every other
                    // type is instantiated on the background.
                    GameObject gameObj = isCharaEffect ? _scenarioUI.AddCharaEffectPrefab(prefabObjList[fileName]) : _scenarioUI.Background.InstantiateEffect(prefabObjList[fileName]);

                    // Raised inside the group callback and before the decrement there, so
                    // readiness also waits for each particle shader setup to finish.
                    _loadingNum++;
                    _unloadList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(gameObj, () =>
                    {
                        ScenarioData.PrefabData prefabData = new ScenarioData.PrefabData(_scenarioUI, id, gameObj, type, fadeoutTime);
                        (isCharaEffect ? CharaEffectList : BgEffectList).Add(id, prefabData);

                        // A "-" or missing character id means no follow target; otherwise
                        // CharaList must already hold that id when this callback runs.
                        if (charaId != null && charaId != "-")
                        {
                            prefabData.SetFollowTargetChara(CharaList[charaId]);
                        }

                        _loadingNum--;
                    }));
                };
            }
            _unloadList.AddRange(assetPaths);

            _loadingNum++;
            resMgr.StartCoroutine_LoadAssetGroupAsync(assetPaths, () =>
            {
                foreach (var key in new List<string>(prefabObjList.Keys))
                {
                    prefabObjList[key] = resMgr.LoadObject(resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.Effect2D, true), onlyLastPath: true) as GameObject;
                }
                onAllLoaded();
                _loadingNum--;
            });
        }

        /// <summary>
        /// Row layout is key, count, then four fields per message: id, name display position as an
        /// integer, display name and message text.
        /// </summary>
        private void Setup_MessageDef(string[] items)
        {
            int i = 1;

            int messageNum = int.Parse(items[i]);
            for (int messageIndex = 0; messageIndex < messageNum; ++messageIndex)
            {
                string id = items[++i];
                ScenarioFormat.NAME_DISP_POS nameDispPos = (ScenarioFormat.NAME_DISP_POS)int.Parse(items[++i]);
                string displayName = items[++i];
                string messageText = items[++i];

                MessageList.Add(id, new ScenarioData.MessageData(nameDispPos, displayName, messageText));
            }
        }

        /// <summary>
        /// Like Setup_PrefabDef without the type and character columns: key, count, then id, file
        /// name and fade-out time, with files resolved through the Effect2D path type.
        /// </summary>
        private void Setup_3dObjectDef(string[] items)
        {
            int i = 1;

            int prefabNum = int.Parse(items[i]);

            ResourcesManager resMgr = Toolbox.ResourcesManager;

            Action onAllLoaded = null;
            var assetPaths = new List<string>();
            var prefabObjList = new Dictionary<string, GameObject>();
            for (int prefabIndex = 0; prefabIndex < prefabNum; ++prefabIndex)
            {
                string id = items[++i];
                string fileName = items[++i];
                float fadeoutTime = float.Parse(items[++i]);

                if (!prefabObjList.ContainsKey(fileName))
                {
                    prefabObjList.Add(fileName, null);
                    assetPaths.Add(resMgr.GetAssetTypePath(fileName, ResourcesManager.AssetLoadPathType.Effect2D));
                }

                onAllLoaded += () =>
                {
                    GameObject gameObj = _scenarioUI.Add3dObjectPrefab(prefabObjList[fileName]);

                    _loadingNum++;
                    // Each object stays counted until its particle shader setup completes, and
                    // only then is it added to _3dObjectList.
                    _unloadList.AddRange(GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(gameObj, () =>
                    {
                        ScenarioData._3dObjectData prefabData = new ScenarioData._3dObjectData(_scenarioUI, id, gameObj, fadeoutTime);
                        _3dObjectList.Add(id, prefabData);

                        _loadingNum--;
                    }));
                };
            }
            _unloadList.AddRange(assetPaths);

            _loadingNum++;
            resMgr.StartCoroutine_LoadAssetGroupAsync(assetPaths, () =>
            {
                foreach (var key in new List<string>(prefabObjList.Keys))
                {
                    prefabObjList[key] = resMgr.LoadObject(resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.Effect2D, true), onlyLastPath: true) as GameObject;
                }
                onAllLoaded();
                _loadingNum--;
            });
        }

        private void Setup_ScenarioDef(string[] items)
        {
            // Column 1 is the COMMAND_TYPE index into _commandTable; the slot must not be null, so
            // UNKNOWN_1 and UNKNOWN_2 must not appear.
            int comType = int.Parse(items[1]);

            ScenarioCommand.CommandBase command = _commandTable[comType];
            // Everything after the key and command type becomes the command's data, shared by
            // Setup now and Exec later.
            List<string> comDataList = items.Skip(2).ToList();
            // The last argument is the index this command's delegate will occupy; with 4 entries
            // already listed it is 4.
            command.Setup(this, _scenarioUI, comDataList, _commandExecList.Count);
            // The same command object serves every row of its type, so per-row data lives in the
            // captured comDataList.
            _commandExecList.Add(() =>
            {
                command.Exec(this, _scenarioUI, comDataList);
            });
        }

        private void Setup_ScenarioDefEnd(string[] items)
        {
            // A null entry ends a page: Update_Exec stops running commands when it reaches one.
            _commandExecList.Add(null);
        }

        private void Setup_EndingDef(string[] items)
        {
            _scenarioUI.CreateEnding();
        }

        private void Setup_MovieDef(string[] items)
        {
            // Row layout is key, count, then one movie file name per entry.
            int i = 1;

            int moveNum = int.Parse(items[i]);

            ResourcesManager resMgr = Toolbox.ResourcesManager;
            MovieManager movieMgr = Toolbox.MovieManager;

            Action onAllLoaded = null;

            var assetPaths = new List<string>();
            for (int moveIndex = 0; moveIndex < moveNum; ++moveIndex)
            {
                string movieFileName = items[++i];

                // The movie path is built directly from the name, while subtitles are resolved
                // through the StoryMovieSubtitles path type, so each movie adds two paths to the
                // group.
                string movieFilePath = "m/" + movieFileName + ".usm";
                assetPaths.Add(movieFilePath);

                string movieSubtitlesFileName = "movie_subtitles_" + movieFileName;
                assetPaths.Add(resMgr.GetAssetTypePath(movieSubtitlesFileName, ResourcesManager.AssetLoadPathType.StoryMovieSubtitles));

                // One count per movie, released by WaitUntilMovieReady; the group load itself
                // carries a separate count.
                _loadingNum++;
                onAllLoaded += () =>
                {
                    // Movie loading starts only after the group is loaded, and readiness is polled
                    // by a coroutine on the UI object.
                    movieMgr.Load(movieFilePath);
                    _scenarioUI.StartCoroutine(WaitUntilMovieReady(movieMgr));

                    TextAsset csvAsset = resMgr.LoadObject(resMgr.GetAssetTypePath(movieSubtitlesFileName, ResourcesManager.AssetLoadPathType.StoryMovieSubtitles, true), onlyLastPath: true) as TextAsset;
                    MovieSubtitlesList.Add(movieFileName, csvAsset.ToString());
                };
            }
            _unloadList.AddRange(assetPaths);

            _loadingNum++;
            resMgr.StartCoroutine_LoadAssetGroupAsync(assetPaths, () =>
            {
                onAllLoaded();
                _loadingNum--;
            });
        }

        /// <summary>
        /// Runs as a coroutine on the UI object and polls once per frame.
        /// </summary>
        private IEnumerator WaitUntilMovieReady(MovieManager movieMgr)
        {
            // Keeps waiting while the movie is neither ready nor in error. It releases the
            // count once the movie is ready or reports an error.
            while (!movieMgr.IsReady() && !movieMgr.IsError())
            {
                yield return null;
            }

            // Releasing on error as well as on success keeps a failed movie from holding IsValid
            // false forever.
            _loadingNum--;
        }

        /// <summary>
        /// コマンド管理テーブルを初期化
        /// </summary>
        private void InitCommandTable()
        {
            // Slots are indexed by each COMMAND_TYPE's integer value, so the array size of 37 must
            // exceed the largest value used.
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.BGM_VOLUME] = new ScenarioCommand.BgmVolumeCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.BGM_PLAY] = new ScenarioCommand.BgmPlayCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.BGM_STOP] = new ScenarioCommand.BgmStopCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.BGM_CROSSFADE] = new ScenarioCommand.BgmCrossFadeCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.ENV_SOUND_VOLUME] = new ScenarioCommand.EnvSoundVolumeCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.ENV_SOUND_PLAY] = new ScenarioCommand.EnvSoundPlayCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.ENV_SOUND_STOP] = new ScenarioCommand.EnvSoundStopCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.VOICE] = new ScenarioCommand.VoiceCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.SE_PLAY] = new ScenarioCommand.SePlayCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.SE_STOP] = new ScenarioCommand.SeStopCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.BG] = new ScenarioCommand.BgCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.BG_SWING] = new ScenarioCommand.BgSwingCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.CHARA] = new ScenarioCommand.CharaCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.PREFAB] = new ScenarioCommand.PrefabCommand();
            // These slots stay null, so scenario rows must never use these two types.
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.UNKNOWN_1] = null;
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.UNKNOWN_2] = null;
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.MESSAGE] = new ScenarioCommand.MessageCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.TEXTBOX_SHOW] = new ScenarioCommand.TextboxShowCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.TRANS_CONDITION] = new ScenarioCommand.TransConditionCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.FORCED_TERMINATION] = new ScenarioCommand.ForcedTerminationCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.FADEIN_BLACK] = new ScenarioCommand.FadeInBlackCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.FADEOUT_BLACK] = new ScenarioCommand.FadeOutBlackCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.FADEIN_WHITE] = new ScenarioCommand.FadeInWhiteCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.FADEOUT_WHITE] = new ScenarioCommand.FadeOutWhiteCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.UI_CHANGE] = new ScenarioCommand.UiChangeCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.ENDING_PLAY] = new ScenarioCommand.EndingPlayCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.MOVIE_VOLUME] = new ScenarioCommand.MovieVolumeCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.MOVIE_PLAY] = new ScenarioCommand.MoviePlayCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE._3DCAMERA] = new ScenarioCommand._3dCameraCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE._3DOBJECT] = new ScenarioCommand._3dObjectCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.TAGREGISTER] = new ScenarioCommand.TagRegisterCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.TAGJUMP] = new ScenarioCommand.TagJumpCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.CHOICES] = new ScenarioCommand.ChoicesCommand();
            _commandTable[(int)ScenarioFormat.COMMAND_TYPE.NARRATION] = new ScenarioCommand.NarrationCommand();
        }

        /// <summary>
        /// コマンド実行
        /// </summary>
        public void Exec(float delayTime, Timer.OnEndDelegate execFunc, bool isCancelDelayExec = false)
        {
            // A positive delay defers execFunc to a timer that fires during TimerMgr.Update in a
            // later Update, while zero or a negative delay runs it at once.
            if (delayTime > 0.0f)
            {
                Timer timer = new Timer(delayTime, execFunc);
                TimerMgr.Add(timer);
                // Cancellable timers are cancelled when the next page starts: Exec(1.5f, f, true)
                // followed by a tap after 0.5 seconds has Cancel called on that timer.
                if (isCancelDelayExec)
                {
                    _cancelDelayExecTimerList.Add(timer);
                }
            }
            else
            {
                execFunc();
            }
        }

        /// <summary>
        /// 状態別更新テーブルを初期化
        /// </summary>
        private void InitUpdateTable()
        {
            // One shared no-op serves every state that only waits for an outside event.
            System.Action dummy = () => { };

            _updateTable[(int)STATE.STARTWAIT] = dummy;
            _updateTable[(int)STATE.EXEC] = Update_Exec;
            _updateTable[(int)STATE.TRANSWAIT_END_MSG] = dummy;
            _updateTable[(int)STATE.TRANSWAIT_TAP] = Update_TransWaitTap;
            _updateTable[(int)STATE.TRANSWAIT_END_TIMER] = dummy;
            _updateTable[(int)STATE.TRANSWAIT_END_PLAYMOVIE] = dummy;
            _updateTable[(int)STATE.TRANSWAIT_CHOICES_CHOSEN] = dummy;
            _updateTable[(int)STATE.ALL_END] = dummy;
            _updateTable[(int)STATE.ENDWAIT] = dummy;
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void Update()
        {
            // Timers run first, so delayed commands fire before the state handler; CheckVoiceEnd
            // runs next, so _isPlayingVoice is current when auto mode checks it.
            TimerMgr.Update();

            CheckVoiceEnd();

            // Each state from STARTWAIT to ENDWAIT has a handler, and only EXEC and TRANSWAIT_TAP
            // do any work.
            _updateTable[(int)_state]();
        }

        /// <summary>
        /// 更新(実行)
        /// </summary>
        private void Update_Exec()
        {
            // While paused the state stays EXEC, so the page runs on the first Update after the
            // pause ends.
            if (_isPausing)
            {
                return;
            }

            TransCondition = TransitionCondition.Tapped;

            // Voice, background swing and pending cancellable timers from the previous page are
            // stopped before any new command runs.
            StopVoice();

            _scenarioUI.Background.StopSwing();

            // 遅延実行待機中の命令があればキャンセル

            if (_cancelDelayExecTimerList.Count > 0)
            {
                for (int index = 0; index < _cancelDelayExecTimerList.Count; ++index)
                {
                    _cancelDelayExecTimerList[index].Cancel();
                }
                _cancelDelayExecTimerList.Clear();
            }

            SpeakingCharaList.Clear();

            if (OnTransNextCallback != null)
            {
                // Fires before the new page's commands, which may register a fresh callback for
                // the page after.
                OnTransNextCallback();
                OnTransNextCallback = null;
            }

            MessageWindowData = new ScenarioMessageWindowData();

            LogData = new ScenarioLogData();

            // 命令がなくなるまで命令を取得し、実行する。

            while (true)
            {
                // Commands run synchronously in one frame, from the entry after the current index
                // up to the next null terminator.
                System.Action command = _commandExecList[++_commandExecListIndex];
                if (command == null)
                {
                    // The state is chosen first, then the UI is updated, both reading the choices
                    // manager that this page's commands may have filled.
                    UpdateState();
                    UpdateUI();
                    break;
                }
                command();
            }
        }

        private void UpdateState()
        {
            // Pending choices take priority over whatever TransCondition the commands set.
            if (_scenarioUI.ChoicesManager.ExistsChoices)
            {
                SetState(STATE.TRANSWAIT_CHOICES_CHOSEN);
                return;
            }

            STATE nextState;
            switch (TransCondition)
            {
                // A tap page first waits for the message to finish; the tap wait itself begins in
                // OnEndMessage.
                case TransitionCondition.Tapped:        nextState = STATE.TRANSWAIT_END_MSG;        break;
                case TransitionCondition.MovieFinished: nextState = STATE.TRANSWAIT_END_PLAYMOVIE;  break;
                case TransitionCondition.TimeElapsed:   nextState = STATE.TRANSWAIT_END_TIMER;      break;

                default:                                nextState = STATE.TRANSWAIT_END_TIMER;      break;
            }
            SetState(nextState);
        }

        private void UpdateUI()
        {
            if (_scenarioUI.ChoicesManager.ExistsChoices)
            {
                // For a choice page, the log entry is built when a choice is made and records
                // every choice text with the chosen index, so this page's LogData is never added.
                _scenarioUI.ChoicesManager.CreateChoicesUI((ScenarioChoicesChosenResult result) =>
                {
                    List<string> texts = result.ChoiceDataList.Select(data => data.Text).ToList();
                    ScenarioLogData logData = new ScenarioLogData();
                    string tapId = result.ChoiceDataList[result.ChosenIndex].TextId;
                    logData.SetChoices(tapId, texts, result.ChosenIndex);
                    _scenarioUI.LogsManager.AddLogData(logData);
                });
                // The end icon is hidden because the page advances through a choice, not a tap.
                _scenarioUI.SetActiveMessageEndIcon(false);
                return;
            }

            _scenarioUI.UpdateMessageWindow(MessageWindowData);
            _scenarioUI.LogsManager.AddLogData(LogData);
        }

        /// <summary>
        /// 更新(タップ待ち)
        /// </summary>
        private void Update_TransWaitTap()
        {
            // Auto advance counts down only in auto mode, with no scenario voice playing, while
            // not paused and while the timer is positive. With a 2-second interval and a 3-second
            // voice, the countdown starts when the voice ends, and the page advances about 2
            // seconds later.
            if (!_isAutoMessageMode || _isPlayingVoice || _isPausing || _autoMessageIntervalTimer <= 0f)
            {
                return;
            }

            _autoMessageIntervalTimer -= Time.deltaTime;
            if (_autoMessageIntervalTimer <= 0f)
            {
                // The timer is refilled before returning to EXEC, so the next page counts down
                // from the full interval.
                SetAutoMessageIntervalTimer();
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_FEED_TEXT);
                SetState(STATE.EXEC);
            }
        }

        /// <summary>
        /// メッセージ終了時の処理
        /// </summary>
        public void OnEndMessage()
        {
            // The state changes only when waiting for the message; in other states this call just
            // runs the one-shot callback and voice handling below.
            if (IsState(STATE.TRANSWAIT_END_MSG))
            {
                if (!IsExecutedAllCommand)
                {
                    // The end icon appears only if commands remain, since the last page goes to
                    // ALL_END instead of waiting for a tap.
                    _scenarioUI.SetActiveMessageEndIcon(true);
                }
                SetState(IsExecutedAllCommand ? STATE.ALL_END : STATE.TRANSWAIT_TAP);
            }

            if (OnEndMessageCallback != null)
            {
                OnEndMessageCallback();
                OnEndMessageCallback = null;
            }

            // 音声再生無効時は読まれませんを送っているので、サウンド終了コールバック相当の処理を送る
            if (!ScenarioUI.IsPlayVoice)
            {
                OnStopVoice();
            }
        }

        /// <summary>
        /// クリック時の処理
        /// </summary>
        public void OnClick()
        {
            // A tap in TRANSWAIT_TAP plays the feed sound and runs the next page; a tap while the
            // message is still typing only finishes it; taps in any other state are ignored.
            if (IsState(STATE.TRANSWAIT_TAP))
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_FEED_TEXT);
                SetState(STATE.EXEC);
            }
            else if (IsState(STATE.TRANSWAIT_END_MSG))
            {
                _scenarioUI.FinishMessageTypewriter();
            }
        }

        private void OnStopVoice()
        {
            // Clears the playing flag, closes the mouths of the speaking characters and fires the
            // one-shot voice-end callback.
            _isPlayingVoice = false;
            foreach (ScenarioData.CharaData chara in SpeakingCharaList)
            {
                chara.SetSpeakFace(false);
            }

            if (OnEndVoiceCallback != null)
            {
                OnEndVoiceCallback();
                OnEndVoiceCallback = null;
            }
        }

        private void OnChangeCharaPos(ScenarioData.CharaData chara)
        {
            // Position, layer and direction each have their own follow target on an effect, so one
            // effect can follow different characters for each.
            foreach (string Id in CharaEffectList.Keys)
            {
                ScenarioData.PrefabData prefabData = CharaEffectList[Id];
                if (prefabData.PosFollowTargetChara == chara)
                {
                    prefabData.UpdatePos();
                }
            }
        }

        private void OnChangeCharaLayer(ScenarioData.CharaData chara)
        {
            foreach (string Id in CharaEffectList.Keys)
            {
                ScenarioData.PrefabData prefabData = CharaEffectList[Id];
                if (prefabData.LayerFollowTargetChara == chara)
                {
                    prefabData.UpdateLayerFollow();
                }
            }
        }

        private void OnChangeCharaDir(ScenarioData.CharaData chara)
        {
            foreach (string Id in CharaEffectList.Keys)
            {
                ScenarioData.PrefabData prefabData = CharaEffectList[Id];
                if (prefabData.DirFollowTargetChara == chara)
                {
                    prefabData.UpdateDirFollow();
                }
            }
        }

        /// <summary>
        /// 動画再生終了時の処理
        /// </summary>
        public void OnEndPlayMovie()
        {
            // The movie is stopped in every state, but the scenario advances only when it was
            // waiting for the movie to finish.
            Toolbox.MovieManager.Stop();

            if (IsState(STATE.TRANSWAIT_END_PLAYMOVIE))
            {
                SetState(STATE.EXEC);
            }

            // Restores the system's sleep timeout setting once the movie ends.
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        /// <summary>
        /// 状態を設定
        /// </summary>
        public void SetState(STATE state)
        {
            // Repeating the current state does nothing, so entering ALL_END twice notifies the UI
            // only once.
            if (IsState(state))
            {
                return;
            }

            // ENDWAIT is final; no later request changes the state.
            if (IsState(STATE.ENDWAIT))
            {
                return;
            }

            _state = state;

            if (IsState(STATE.ALL_END))
            {
                _scenarioUI.OnAllEnd();
            }
        }

        /// <summary>
        /// 状態か
        /// </summary>
        private bool IsState(STATE state)
        {
            return _state == state;
        }

        /// <summary>
        /// オートメッセージモードの設定
        /// </summary>
        public void SetAutoMessageMode(bool isAuto)
        {
            // Setting the same mode again is ignored; turning it on refills the timer, while
            // turning it off leaves the timer as it is.
            if (_isAutoMessageMode == isAuto)
            {
                return;
            }

            _isAutoMessageMode = isAuto;

            if (_isAutoMessageMode)
            {
                SetAutoMessageIntervalTimer();
            }
        }

        /// <summary>
        /// オートメッセージモードの次へ遷移インターバルタイマーを設定
        /// </summary>
        private void SetAutoMessageIntervalTimer()
        {
            _autoMessageIntervalTimer = _scenarioUI.GetIntervalOnAutoMessageMode();
        }

        public void SetPause(bool isPause)
        {
            // The timer is refilled both on pause and on resume, so the countdown restarts from
            // the full interval.
            _isPausing = isPause;
            SetAutoMessageIntervalTimer();
        }

        public void SkipMovie()
        {
            // Skipping goes through the same path as a natural movie end.
            OnEndPlayMovie();
        }

        public void PlayVoice(string id)
        {
            // With voice disabled nothing plays and _isPlayingVoice stays false, so auto mode is
            // never held back waiting for a voice.
            if (!ScenarioUI.IsPlayVoice)
            {
                return;
            }

            GameMgr.GetIns().GetSoundMgr().PlayVoiceScenario(id, _voiceStop_FadeOutTime);
            _isPlayingVoice = true;
        }

        public void StopVoice()
        {
            // Only a voice started through PlayVoice is stopped here, with the common fade-out
            // time; OnStopVoice then resets the mouths and callbacks.
            if (_isPlayingVoice)
            {
                GameMgr.GetIns().GetSoundMgr().StopVoiceAll(_voiceStop_FadeOutTime);
                OnStopVoice();
            }
        }

        private void CheckVoiceEnd()
        {
            if (!_isPlayingVoice)
            {
                return;
            }

            // A voice that finished on its own is handled like a stop, closing mouths and firing
            // the voice-end callback.
            if (!GameMgr.GetIns().GetSoundMgr().IsVoicePlaying())
            {
                OnStopVoice();
            }
            else
            {
                // 音声再生中なら話しているキャラの口パクを更新

                if (SpeakingCharaList.Count > 0)
                {
                    // The peak level of the first channel on the voice bus is read each frame
                    // while characters are speaking.
                    float peakLevel = CriAtom.GetBusAnalyzerInfo(VOICE_BUS_NAME).peakLevels[0];

                    SoundMgr soundMgr = GameMgr.GetIns().GetSoundMgr();
                    // The effective volume is 0 when muted, and it is forced to 0 below the UI
                    // threshold or when voice playback is disabled.
                    float volume = soundMgr.IsVoiceMuted() ? 0f : soundMgr.GetVoiceVolume();
                    if (volume < _scenarioUI.m_thresholdVoiceVolOpenMouth || !ScenarioUI.IsPlayVoice)
                    {
                        volume = 0.0f;
                    }
                    // The mouth opens when the peak reaches the peak threshold scaled by volume: a
                    // threshold of 0.1 at volume 0.8 opens it at a peak of 0.08 or more.
                    bool doOpenMouth = peakLevel >= _scenarioUI.m_thresholdPeakLevelOpenMouth * volume;

                    foreach (ScenarioData.CharaData chara in SpeakingCharaList)
                    {
                        chara.SetSpeakFace(doOpenMouth);
                    }
                }
            }
        }

        /// <summary>
        /// 音声再生(ログ用)
        /// フェードインムービーだけの再生ではログの音声再生ボタンが初回だけ機能しなかったので、対策
        /// </summary>
        /// <param name="id"></param>
        public void PlayLogVoice(string id)
        {
            // Plays even when voice playback is disabled and sets only the log flag, so lip sync
            // and auto advance ignore this playback.
            GameMgr.GetIns().GetSoundMgr().PlayVoiceScenario(id, _voiceStop_FadeOutTime);
            _isPlayingVoice_Log = true;
        }

        /// <summary>
        /// 音声停止(ログ用)
        /// フェードインムービーだけの再生ではログの音声再生ボタンが初回だけ機能しなかったので、対策
        /// </summary>
        public void StopLogVoice()
        {
            // Stops only when a log voice was started through PlayLogVoice, using the same
            // fade-out time as scenario voices.
            if (_isPlayingVoice_Log)
            {
                GameMgr.GetIns().GetSoundMgr().StopVoiceAll(_voiceStop_FadeOutTime);
                _isPlayingVoice_Log = false;
            }
        }

        public void SetBgmVolume(float vol)
        {
            // Applies the volume to the Sub_bgm CRI category; SetEnvSoundVolume below uses Sub_se
            // in the same way.
            CriAtom.SetCategoryVolume("Sub_bgm", vol);
        }

        public void SetEnvSoundVolume(float vol)
        {
            CriAtom.SetCategoryVolume("Sub_se", vol);
        }

        public void RegisterTagData(string tagId, int commandExecListIndex)
        {
            // Stores the tag with the command list index it refers to, so JumpToTag can return
            // there.
            ScenarioTagData tagData = new ScenarioTagData(tagId, commandExecListIndex);
            _tagsManager.RegisterTagData(tagData);
        }

        public void JumpToTag(string tagId)
        {
            ScenarioTagData tagData = _tagsManager.FindTagData(tagId);
            // The next pre-increment in Update_Exec runs the entry after this index; calling this
            // while commands are running redirects the loop that is already in progress.
            _commandExecListIndex = tagData.CommandExecListIndex;
        }
    }
}
