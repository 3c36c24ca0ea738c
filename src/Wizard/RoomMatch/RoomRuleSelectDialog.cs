/*
 * Builds and drives the room match rule dialog, where the host picks the base rule (normal or two
 * pick), the win type, the deck format or two-pick format, and whether friends and guild members
 * may watch. Create builds a generic dialog around the prefab and calls Initialize, which switches
 * to two-pick mode when asked, corrects the setting against the server's allowed lists and
 * maintenance codes, and fills the labels; Start then wires the buttons and toggles. Each change
 * button copies the live setting into static _settingTemp, keeps the live object in static
 * _settingSave, closes this dialog and opens a drum roll picker. Drum selections edit
 * _settingTemp; deciding copies it into _settingSave and rebuilds the dialog through Create, while
 * cancelling rebuilds it from the untouched _settingSave. Static fields carry the state because
 * each rebuild is a new instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BattleRule = Wizard.RoomMatch.RoomConnectController.BattleRule;

namespace Wizard.RoomMatch
{
    public class RoomRuleSelectDialog : MonoBehaviour
    {
        //****Staticメンバー****//
        public const string ROOM_PREFAB_PATH_BASE_RULE = "UI/layoutParts/RoomRuleSelectWindow";

        /// <summary>
        /// Each value doubles as a row index in the base rule drum and as the int stored under
        /// LAST_ROOM_MATCH_BASE_RULE: NORMAL is row 0 and TWO_PICK is row 1. MAX is the loop bound,
        /// so a new rule must go before MAX and needs its own case in OnPushBaseRuluButton.
        /// </summary>
        public enum eRoomBaseRule
        {
            NORMAL,
            TWO_PICK,

            MAX
        }

        /// <summary>
        /// Static so that ReCreateDialog can reopen the dialog with the base rule row shown or
        /// hidden as before, even though it gets no instance to read from.
        /// </summary>
        static bool _isSelectBaseRule = false;

        /// <summary>
        /// Indexed directly by IsMaintenanceBattleRule in normal mode, so every rule
        /// GetRuleListNormal can return must have a key here or the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<BattleRule, NetworkDefine.MAINTENANCE_TYPE> MaintenanceDataNormal = new Dictionary<BattleRule, NetworkDefine.MAINTENANCE_TYPE>()
        {
            {BattleRule.Bo1, NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_BO1},
            {BattleRule.Bo3, NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_BO3},
            {BattleRule.Bo5, NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_BO5},
            {BattleRule.Bo3Ban, NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_BO3_BAN1},
            {BattleRule.Bo5Ban, NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_BO5_BAN1},
        };

        /// <summary>
        /// Holds only Bo1, Bo3 and Bo5, which matches GetRuleListTwoPick. CheckDefaultSetting tests
        /// list membership before it asks about maintenance, so a leftover ban rule is never looked
        /// up here.
        /// </summary>
        private static readonly Dictionary<BattleRule, NetworkDefine.MAINTENANCE_TYPE> MaintenanceDataTwoPick = new Dictionary<BattleRule, NetworkDefine.MAINTENANCE_TYPE>()
        {
            {BattleRule.Bo1, NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_TWO_PICK},
            {BattleRule.Bo3, NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_TWO_PICK_BO3},
            {BattleRule.Bo5, NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_TWO_PICK_BO5},
        };

        /// <summary>
        /// Read with TryGetValue in IsMaintenanceFormat, so a format with no entry, such as the
        /// fixed TwoPick format, counts as never under maintenance.
        /// </summary>
        private static readonly Dictionary<Format, NetworkDefine.MAINTENANCE_TYPE> FormatMaintenanceDataList = new Dictionary<Format, NetworkDefine.MAINTENANCE_TYPE>()
        {
            {Format.Rotation,       NetworkDefine.MAINTENANCE_TYPE.ROOM_ROTATION},
            {Format.Unlimited,      NetworkDefine.MAINTENANCE_TYPE.ROOM_UNLIMITED},
            { Format.PreRotation, NetworkDefine.MAINTENANCE_TYPE.ROOM_PRE_ROTATION},
            {Format.Hof,            NetworkDefine.MAINTENANCE_TYPE.ROOM_FORMAT_HOF},
            {Format.Windfall,       NetworkDefine.MAINTENANCE_TYPE.ROOM_FORMAT_WINDFALL},
        };

        /// <summary>
        /// Indexed directly by IsMaintenanceTwoPickFormat, so a two-pick format that has no entry
        /// here (None, for example) throws if it is checked.
        /// </summary>
        private static readonly Dictionary<TwoPickFormat, NetworkDefine.MAINTENANCE_TYPE> TwoPickFormatMaintenanceDataList = new Dictionary<TwoPickFormat, NetworkDefine.MAINTENANCE_TYPE>()
        {
            {TwoPickFormat.Normal,      NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_TWO_PICK},
            {TwoPickFormat.Backdraft,   NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_TWO_PICK_BACKDRAFT },
            {TwoPickFormat.Cube,        NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_TWO_PICK_QUBE },
            {TwoPickFormat.Chaos,       NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_TWO_PICK_CHAOS },
        };

        /// <summary>
        /// Bo1 is always offered, and only the Normal two-pick format adds Bo3 and Bo5. For
        /// example, Backdraft gives [Bo1], so IsOnlyOneWinType is true and the rule button is
        /// greyed out.
        /// </summary>
        private static List<BattleRule> GetRuleListTwoPick(TwoPickFormat twoPickFormat)
        {
            var ruleData = new List<BattleRule>();
            ruleData.Add(BattleRule.Bo1);
            if(twoPickFormat == TwoPickFormat.Normal)
            {
                ruleData.Add(BattleRule.Bo3);
                ruleData.Add(BattleRule.Bo5);
            }
            return ruleData;
        }

        /// <summary>
        /// Only Rotation, Unlimited and PreRotation get the full five win types; every other
        /// format, such as Hof or Windfall, gets Bo1 alone. The list order is the drum order and
        /// also the fallback order in CheckDefaultSetting.
        /// </summary>
        private static List<BattleRule> GetRuleListNormal(Format format)
        {
            var ruleData = new List<BattleRule>();
            ruleData.Add(BattleRule.Bo1);
            if (format == Format.Rotation || format == Format.Unlimited || format == Format.PreRotation)
            {
                ruleData.Add(BattleRule.Bo3);
                ruleData.Add(BattleRule.Bo5);
                ruleData.Add(BattleRule.Bo3Ban);
                ruleData.Add(BattleRule.Bo5Ban);
            }
            return ruleData;
        }

        /// <summary>
        /// Picks the rule list for the current mode: two pick uses the two-pick format, normal uses
        /// the deck format.
        /// </summary>
        private List<BattleRule> GetCurrentRuleData()
        {
            if (_is2pick)
            {
                return GetRuleListTwoPick(_setting.BattleParameterInstance.TwoPickFormat);
            }
            return GetRuleListNormal(_setting.BattleParameterInstance.DeckFormat);
        }

        /// <summary>
        /// A format counts as enabled only when the server's room rule data lists it among the
        /// normal rule formats.
        /// </summary>
        private static bool IsEnableFormat(Format format)
        {
            return Data.MyPage.data.RoomRule.NormalRuleFormatList.Contains(format);
        }
        
        //****インスペクタ設定メンバー****//
        [SerializeField]
        private GameObject _roomDialogPrefab;
        [SerializeField]
        private UIGrid _gridRuleCategory;

        [SerializeField]
        private GameObject _baseRuleRoot;
        [SerializeField]
        private UIButton _baseRuluChangeButton;
        [SerializeField]
        private UILabel _baseRuluLabel;

        [SerializeField]
        private UIButton _twoPickRuleChangeButton;
        [SerializeField]
        private UIButton _normalRuleChangeButton;
        [SerializeField]
        private GameObject _twoPickRoot;
        [SerializeField]
        private GameObject _normalRuleRoot;
        [SerializeField]
        private UILabel _normalRuleLabel;
        [SerializeField]
        private UILabel _twoPickLabel;

        [SerializeField]
        private GameObject _formatRoot;
        [SerializeField]
        private UILabel _formatLabel;
        [SerializeField]
        private UIButton _formatChangeButton;

        [SerializeField]
        private UIToggle _friendWatchToggle;
        [SerializeField]
        private UIToggle _guildWatchToggle;

        //****クラスメンバー****//
        RoomRuleSetting _setting;
        /// <summary>
        /// The live setting object handed to Create. Decisions copy into it with CopyFrom, so the
        /// caller's object and its OnDecide and OnCancel callbacks carry over into every rebuilt
        /// dialog.
        /// </summary>
        private static RoomRuleSetting _settingSave;
        /// <summary>
        /// The working copy that drum callbacks edit. It is created once and reused, and it is
        /// refilled from the live setting before each picker.
        /// </summary>
        private static RoomRuleSetting _settingTemp;

        private static GameObject _roomDialogPrefabSave;

        /// <summary>
        /// Set only by Set2PickMode and never reset, so each instance is either normal or two pick
        /// for its whole life.
        /// </summary>
        bool _is2pick = false;

        //自分自身のDialog
        DialogBase _dialogSelf;

        /// <summary>
        /// Stores isSelectBaseRule statically before anything else so later rebuilds keep it. The
        /// main button is wired to OnPushCreateButton before Initialize runs. The new component is
        /// returned through roomDialog, and the wrapping DialogBase is the return value.
        /// </summary>
        public static DialogBase Create(RoomRuleSetting ruleSetting, out RoomRuleSelectDialog roomDialog, bool isTwoPick, bool isSelectBaseRule = false)
        {
            var dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetSize(DialogBase.Size.M);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetButtonText(Data.SystemText.Get("RoomBattle_0074"), null, null, null);

            _isSelectBaseRule = isSelectBaseRule;

            // Loads the RoomRuleSelectDialog component from the prefab resource and clones it,
            // then puts the clone's GameObject inside the generic dialog.
            var dialogBase = GameObject.Instantiate<RoomRuleSelectDialog>(Cute.Toolbox.ResourcesManager.LoadObject<RoomRuleSelectDialog>(ROOM_PREFAB_PATH_BASE_RULE, false, false));
            dialog.SetObj(dialogBase.gameObject);
            dialog.onPushButton1 = dialogBase.OnPushCreateButton;
            dialogBase.Initialize(ruleSetting, dialog, isTwoPick, isSelectBaseRule);

            roomDialog = dialogBase;

            return dialog;
        }

        public void Initialize(RoomRuleSetting setting, DialogBase dialog, bool isTwoPick, bool isSelectBaseRule)
        {
            // Saves the base rule on every open, rebuilds included, so the mode shown last is the
            // one remembered.
            var baseRule = isTwoPick ? eRoomBaseRule.TWO_PICK : eRoomBaseRule.NORMAL;

            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_ROOM_MATCH_BASE_RULE, (int)baseRule);

            // The base rule row is only shown when the caller allows switching between normal and
            // two pick.
            this._baseRuleRoot.gameObject.SetActive(isSelectBaseRule);
            _dialogSelf = dialog;
            _setting = setting;
            // Must run before CheckDefaultSetting, because _is2pick decides which format lists and
            // maintenance tables are checked, and because Set2PickMode forces DeckFormat to
            // TwoPick.
            if (isTwoPick)
            {
                Set2PickMode();
            }
            //メンテチェック、直前まで残っていたら切り戻す
            CheckDefaultSetting();
            //初期設定
            RefreshSetting();
        }

        /// <summary>
        /// Moves a stored format or rule that is not allowed, or is under maintenance, onto the
        /// first usable choice. Example in normal mode: DeckFormat Hof, with Hof under maintenance
        /// and the list [Rotation, Unlimited, Hof], becomes Rotation; a Bo3 rule then stays,
        /// because Rotation offers Bo3. When every listed format is under maintenance, the format
        /// is left as it was.
        /// </summary>
        private void CheckDefaultSetting()
        {
            // PreRotation falls back to Rotation outside the pre-rotation period or while
            // PreRotation is under maintenance, before the general format check below runs.
            if(_setting.BattleParameterInstance.DeckFormat == Format.PreRotation)
            {
                if(!IsEnablePreRotationFormat())
                {
                    _setting.BattleParameterInstance.DeckFormat = Format.Rotation;
                }
                else if(Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_PRE_ROTATION))
                {
                    _setting.BattleParameterInstance.DeckFormat = Format.Rotation;
                }
            }

            // Two pick keeps its format only if the server lists it and it is not under
            // maintenance; otherwise it takes the first listed format that is not under
            // maintenance.
            if (_is2pick)
            {
                if (!Data.MyPage.data.RoomRule.TwoPickRuleFormatList.Contains(_setting.BattleParameterInstance.TwoPickFormat) || IsMaintenanceTwoPickFormat(_setting.BattleParameterInstance.TwoPickFormat))
                {
                    foreach (var twoPickFormat in Data.MyPage.data.RoomRule.TwoPickRuleFormatList)
                    {
                        if (!IsMaintenanceTwoPickFormat(twoPickFormat))
                        {
                            _setting.BattleParameterInstance.TwoPickFormat = twoPickFormat;
                            break;
                        }
                    }
                }
            }
            else if (!Data.MyPage.data.RoomRule.NormalRuleFormatList.Contains(_setting.BattleParameterInstance.DeckFormat) || IsMaintenanceFormat(_setting.BattleParameterInstance.DeckFormat))
            {
                foreach (var format in Data.MyPage.data.RoomRule.NormalRuleFormatList)
                {
                    if (!IsMaintenanceFormat(format))
                    {
                        _setting.BattleParameterInstance.DeckFormat = format;
                        break;
                    }
                }
            }

            // A rule is kept only if the current mode and format offer it and it is not under
            // maintenance. Example: format Hof with rule Bo3 gives the list [Bo1], so the rule
            // becomes Bo1.
            var ruleList = GetCurrentRuleData();
            var overIndex = true;
            if (ruleList.Contains(_setting.BattleParameterInstance.Rule) && !IsMaintenanceBattleRule(_setting.BattleParameterInstance.Rule))
            {
                overIndex = false;
            }

            if (overIndex)
            {
                // Bo1 is written first so that, if every rule in the list is under maintenance,
                // the loop changes nothing and Bo1 stays.
                _setting.BattleParameterInstance.Rule = BattleRule.Bo1;
                foreach (var rule in ruleList)
                {
                    if (!IsMaintenanceBattleRule(rule))
                    {
                        _setting.BattleParameterInstance.Rule = rule;
                        break;
                    }
                }
            }
        }

        private bool IsMaintenanceBattleRule(BattleRule rule)
        {
            // A null maintenance list is treated as empty, so with no data nothing counts as under
            // maintenance.
            var maintenanceData = Data.MaintenanceCodeList ?? new List<NetworkDefine.MAINTENANCE_TYPE>();
            if (_is2pick)
            {
                return maintenanceData.Contains(MaintenanceDataTwoPick[rule]);
            }
            return maintenanceData.Contains(MaintenanceDataNormal[rule]);
        }

        /// <summary>
        /// Returns false both for formats missing from the table and when there is no maintenance
        /// list at all.
        /// </summary>
        private bool IsMaintenanceFormat(Format format)
        {
            if (!FormatMaintenanceDataList.TryGetValue(format, out var maintenanceType) || Data.MaintenanceCodeList == null)
            {
                return false;
            }
            return Data.MaintenanceCodeList.Contains(maintenanceType);
        }

        private bool IsMaintenanceTwoPickFormat(TwoPickFormat format)
        {
            var maintenanceData = Data.MaintenanceCodeList ?? new List<NetworkDefine.MAINTENANCE_TYPE>();

            return maintenanceData.Contains(TwoPickFormatMaintenanceDataList[format]);
        }

        /// <summary>
        /// True when the current mode and format offer a single win type, which RefreshSetting uses
        /// to grey out the rule button.
        /// </summary>
        private bool IsOnlyOneWinType()
        {
            return GetCurrentRuleData().Count == 1;
        }

        /// <summary>
        /// 設定されている情報を使って表示する
        /// </summary>
        private void RefreshSetting()
        {
            _baseRuluLabel.text = _is2pick ? Data.SystemText.Get("RoomBattle_0057") : Data.SystemText.Get("RoomBattle_0056");
            // The win type and the two-pick battle type labels are both filled in either mode;
            // Start and Set2PickMode decide which roots are visible.
            _normalRuleLabel.text = RoomRuleSetting.GetWinTypeString(_setting.BattleParameterInstance.Rule);
            _twoPickLabel.text = RoomRuleSetting.GetBattleTypeString(_setting.BattleParameterInstance);
            _formatLabel.text = FormatBehaviorManager.GetFormatName(_setting.BattleParameterInstance.DeckFormat);
            // Greyed out when there is only one win type, for example in Hof, Windfall or
            // non-Normal two-pick formats.
            UIManager.SetObjectToGrey(_normalRuleChangeButton.gameObject, IsOnlyOneWinType());
            // Visible rows can change between modes, so the grid is laid out again after the
            // labels are set.
            _gridRuleCategory.Reposition();
        }

        /// <summary>
        /// Runs after Initialize, which Create calls straight after instantiation, so _is2pick and
        /// _setting are already set when the roots and titles are chosen here.
        /// </summary>
        void Start()
        {
            if (!_is2pick)
            {
                _twoPickRoot.SetActive(false);
                _dialogSelf.SetTitleLabel(Data.SystemText.Get("RoomBattle_0071"));
            }
            else
            {
                _dialogSelf.SetTitleLabel(Data.SystemText.Get("RoomBattle_0090"));
            }

            // The deck format row is only for normal mode, since two pick has a fixed format.
            _formatRoot.SetActive(!_is2pick);
            

            _baseRuluChangeButton.onClick.Add(new EventDelegate(OnPushBaseRuluButton));
            _normalRuleChangeButton.onClick.Add(new EventDelegate(OnChangeNormalRuleButton));
            _twoPickRuleChangeButton.onClick.Add(new EventDelegate(OnPushBattleTypeButton));
            _formatChangeButton.onClick.Add(new EventDelegate(OnClickFormatChangeButton));

            _friendWatchToggle.onChange.Add(new EventDelegate(OnClickFriendWatchButton));
            // Both toggles get their saved values from PlayerPrefs after their listeners are
            // added.
            _friendWatchToggle.value = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.ROOM_MATCH_FRIEND_WATCH_PERMIT);

            _guildWatchToggle.onChange.Add(new EventDelegate(OnClickGuildWatchButton));
            _guildWatchToggle.value = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.ROOM_MATCH_GUILD_WATCH_PERMIT);

            // Guards against a null setting passed to Create. Initialize has already read the
            // setting by this point, so this only covers what happens from here on.
            if (_setting == null)
            {
                _setting = new RoomRuleSetting();
            }

            // Only friend watch is copied into the setting and written back here; guild watch
            // reaches the setting only through its own change handler.
            _setting.EnableFriendWatch = _friendWatchToggle.value;
            PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.ROOM_MATCH_FRIEND_WATCH_PERMIT, _friendWatchToggle.value);

            //初期値反映
            RefreshSetting();
        }

        /// <summary>
        /// 2pick専用モードへ移行する
        /// </summary>
        void Set2PickMode()
        {
            // Shows both the two-pick and the win type rows and marks the setting as a two-pick
            // room with the fixed TwoPick deck format.
            _twoPickRoot.SetActive(true);
            _normalRuleRoot.SetActive(true);
            _is2pick = true;
            _setting.BattleParameterInstance.BattleType = NetworkDefine.ServerBattleType.RoomTwoPick;
            //2Pick固定フォーマット
            _setting.BattleParameterInstance.DeckFormat = Format.TwoPick;
        }

        /// <summary>
        /// 観戦許可ボタン押下
        /// </summary>
        void OnClickFriendWatchButton()
        {
            // Keeps the setting and PlayerPrefs in step with the toggle, and plays the select or
            // cancel sound only while the dialog reports the WAIT scene.
            _setting.EnableFriendWatch = _friendWatchToggle.value;
            PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.ROOM_MATCH_FRIEND_WATCH_PERMIT, _friendWatchToggle.value);
            {
                if (_dialogSelf.GetNowScene() == DialogBase.DialogScene.WAIT)
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(_friendWatchToggle.value ? Se.TYPE.SYS_COMMON_SELECT : Se.TYPE.SYS_COMMON_CANCEL);
                }
            }
        }

        void OnClickGuildWatchButton()
        {
            // Same as friend watch, but for guild watch, with its own PlayerPrefs key and setting
            // field.
            _setting.EnableGuildWatch = _guildWatchToggle.value;
            PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.ROOM_MATCH_GUILD_WATCH_PERMIT, _guildWatchToggle.value);
            {
                if (_dialogSelf.GetNowScene() == DialogBase.DialogScene.WAIT)
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(_guildWatchToggle.value ? Se.TYPE.SYS_COMMON_SELECT : Se.TYPE.SYS_COMMON_CANCEL);
                }
            }
        }

        /// <summary>
        /// ルールボタン押下
        /// </summary>
        void OnChangeNormalRuleButton()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
            //どれか一つ
            var drumRuleData = GetCurrentRuleData();
            // The array keeps the same order as the drum rows CreateDrumUI builds, so the drum
            // index maps straight back to a rule.
            var winTypeList = drumRuleData.ToArray();
            string title = Data.SystemText.Get("RoomBattle_0095");
            Action<int> onSelect = (selectIdx) =>
            {
                // Writes to the working copy, not the live setting, so cancelling leaves the live
                // setting unchanged.
                _settingTemp.BattleParameterInstance.Rule = winTypeList[selectIdx];
            };
            Func<BattleRule, string> onDisplay = (battleRule) => RoomRuleSetting.GetWinTypeString(battleRule);

            // Decide goes through OnRuleChangeDecideBOAny, which saves the chosen rule under the
            // current mode's key before rebuilding.
            CreateDrumUI(title, onSelect, OnRuleChangeDecideBOAny, OnRuleChangeCancel, winTypeList, onDisplay);

            //一時設定を保存してからドラムのコールバック実行
            SaveCurrentSetting();
        }

        /// <summary>
        /// 2pick形式選択UI
        /// </summary>
        /// <param name="title"></param>
        /// <param name="onSelected"></param>
        /// <param name="onDecide"></param>
        /// <param name="onCancel"></param>
        /// <param name="formatList"></param>
        /// <param name="onDisplay"></param>
        private void CreateTwoPickFormatDrumUI(
            string title,
            Action<int> onSelected,
            Action onDecide, Action onCancel,
            TwoPickFormat[] formatList,
            Func<TwoPickFormat, string> onDisplay)
        {
            // Declared before the wrapper so the lambda can capture it; it is assigned after
            // DrumrollDialog.Create returns, before the user can move the drum.
            DialogBase ruleChangeDrumDialog = null;
            var maintenanceList = new List<bool>();
            Action<int> onSelectedWrapper = (selectIdx) =>
            {
                //サウンドは呼び出し側で再生する
                onSelected(selectIdx);

                // Greys out the decision button whenever the highlighted format is under
                // maintenance, using maintenanceList, which runs in step with formatList.
                UIManager.SetObjectToGrey(ruleChangeDrumDialog.button1.gameObject, maintenanceList[selectIdx]);
            };

            List<string> displayStrList = new List<string>();
            // Stays 0, the first row, if the current two-pick format is not in the list.
            int selectIndex = 0;
            int minIndex = -1;
            for (int i = 0; i < formatList.Length; i++)
            {
                var displayStr = onDisplay(formatList[i]);
                if (IsMaintenanceTwoPickFormat(formatList[i]))
                {
                    // Rows under maintenance stay in the list but get the text RoomBattle_0099
                    // appended.
                    displayStr += Data.SystemText.Get("RoomBattle_0099");
                    maintenanceList.Add(true);
                }
                else
                {
                    maintenanceList.Add(false);
                    if (minIndex < 0)
                    {
                        minIndex = i;
                    }
                }

                displayStrList.Add(displayStr);

                if (this._setting.BattleParameterInstance.TwoPickFormat == formatList[i])
                {
                    selectIndex = i;
                }
            }

            // The caller's decide or cancel runs first and the drum is hidden afterwards; both
            // callers' handlers rebuild the main dialog.
            Action decideAction = () =>
            {
                onDecide();
                ruleChangeDrumDialog.SetDisp(false);
            };
            Action cancelAction = () =>
            {
                onCancel();
                ruleChangeDrumDialog.SetDisp(false);
            };

            ruleChangeDrumDialog = DrumrollDialog.Create(displayStrList, selectIndex, onSelectedWrapper);

            SetDrumUICommon(title, ruleChangeDrumDialog, decideAction, cancelAction);

            // Hides the main dialog while the drum is up; the caller's following
            // SaveCurrentSetting call closes it.
            _dialogSelf.SetDisp(false);
        }

        /// <summary>
        /// 選択UI
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="onSelected">選択時</param>
        /// <param name="onDecide">決定押下時</param>
        /// <param name="onCancel">キャンセル時</param>
        /// <param name="ruleData">表示する選択肢</param>
        /// <param name="onDisplay">選択肢表示名取得</param>
        private void CreateDrumUI(
            string title,
            Action<int> onSelected,
            Action onDecide, Action onCancel,
            BattleRule[] ruleData,
            Func<BattleRule, string> onDisplay)
        {
            // Same drum flow as the two-pick format picker, but over win types, using the rule
            // maintenance tables and the current Rule for the starting row.
            DialogBase ruleChangeDrumDialog = null;
            var maintenanceList = new List<bool>();
            Action<int> onSelectedWrapper = (selectIdx) =>
            {
                //サウンドは呼び出し側で再生する
                onSelected(selectIdx);

                UIManager.SetObjectToGrey(ruleChangeDrumDialog.button1.gameObject, maintenanceList[selectIdx]);
            };

            List<string> displayStrList = new List<string>();
            // Falls back to the first row when the current rule is not among the choices.
            int selectIndex = 0;
            int minIndex = -1;
            for (int i = 0; i < ruleData.Length; i++)
            {
                var displayStr = onDisplay(ruleData[i]);
                if (IsMaintenanceBattleRule(ruleData[i]))
                {
                    displayStr += Data.SystemText.Get("RoomBattle_0099");
                    maintenanceList.Add(true);
                }
                else
                {
                    maintenanceList.Add(false);
                    if(minIndex < 0)
                    {
                        minIndex = i;
                    }
                }

                displayStrList.Add(displayStr);

                if (this._setting.BattleParameterInstance.Rule == ruleData[i])
                {
                    selectIndex = i;
                }
            }

            Action decideAction = () =>
            {
                onDecide();
                ruleChangeDrumDialog.SetDisp(false);
            };
            Action cancelAction = () =>
            {
                onCancel();
                ruleChangeDrumDialog.SetDisp(false);
            };
            
            ruleChangeDrumDialog = DrumrollDialog.Create(displayStrList, selectIndex, onSelectedWrapper);

            SetDrumUICommon(title, ruleChangeDrumDialog, decideAction, cancelAction);

            _dialogSelf.SetDisp(false);
        }

        /// <summary>
        /// Rotation and Unlimited are always offered; Hof, Windfall and PreRotation are appended
        /// only when enabled. messageList runs in step with formatList and gives each row's
        /// maintenance code.
        /// </summary>
        private void CreateFormatDrumUI(Action<Format> onDecide, Action onCancel)
        {
            string title = Data.SystemText.Get("RoomBattle_0107");
            DialogBase ruleChangeDrumDialog = null;

            var formatList = new List<Format>() { Format.Rotation, Format.Unlimited};
            var messageList = new List<NetworkDefine.MAINTENANCE_TYPE>() { NetworkDefine.MAINTENANCE_TYPE.ROOM_ROTATION, NetworkDefine.MAINTENANCE_TYPE.ROOM_UNLIMITED};

            if (IsEnableFormat(Format.Hof))
            {
                formatList.Add(Format.Hof);
                messageList.Add(NetworkDefine.MAINTENANCE_TYPE.ROOM_FORMAT_HOF);
            }
            if(IsEnableFormat(Format.Windfall))
            {
                formatList.Add(Format.Windfall);
                messageList.Add(NetworkDefine.MAINTENANCE_TYPE.ROOM_FORMAT_WINDFALL);
            }
            if(IsEnablePreRotationFormat())
            {
                formatList.Add(Format.PreRotation);
                messageList.Add(NetworkDefine.MAINTENANCE_TYPE.ROOM_PRE_ROTATION);
            }

            var isMaintenanceList = new List<bool>();

            List<string> displayStrList = new List<string>();
            int selectIndex = -1;
            int minIndex = -1;
            for (int i = 0; i < formatList.Count; i++)
            { 
                var displayStr = FormatBehaviorManager.GetFormatName(formatList[i]);
                if (Data.MaintenanceCodeList.Contains(messageList[i]))
                {
                    displayStr += Data.SystemText.Get("RoomBattle_0099");
                    isMaintenanceList.Add(true);
                }
                else
                {
                    if (minIndex < 0)
                    {
                        minIndex = i;
                    }
                    isMaintenanceList.Add(false);
                }

                displayStrList.Add(displayStr);

                // The current format is preselected only when it is not under maintenance.
                if (!Data.MaintenanceCodeList.Contains(messageList[i]) && (this._setting.BattleParameterInstance.DeckFormat == formatList[i]))
                {
                    selectIndex = i;
                }
            }

            // Example: list [Rotation, Unlimited, Hof] with Rotation under maintenance and
            // Rotation current leaves selectIndex at -1, so the drum opens on Unlimited at index
            // 1.
            if(selectIndex < 0)
            {
                //メンテ中の形式は選択できない
                selectIndex = minIndex;
            }

            // Captured and updated by the select callback, so decide passes the last highlighted
            // format even if the drum never moves.
            Format selectFormat = formatList[selectIndex];
            Action<int> onSelectAction = (index) =>
            {
                selectFormat = formatList[index];
                UIManager.SetObjectToGrey(ruleChangeDrumDialog.button1.gameObject, isMaintenanceList[index]);
            };

            Action decideAction = () =>
            {
                onDecide(selectFormat);
                ruleChangeDrumDialog.SetDisp(false);
            };
            Action cancelAction = () =>
            {
                onCancel();
                ruleChangeDrumDialog.SetDisp(false);
            };

            ruleChangeDrumDialog = DrumrollDialog.Create(displayStrList, selectIndex, onSelectAction);

            SetDrumUICommon(title, ruleChangeDrumDialog, decideAction, cancelAction);

            _dialogSelf.SetDisp(false);
        }

        /// <summary>
        /// The decision button runs decideAction, and closing the drum without choosing runs
        /// cancelAction, so either way the main dialog gets rebuilt.
        /// </summary>
        private void SetDrumUICommon(string title, DialogBase ruleChangeDrumDialog, Action decideAction, Action cancelAction)
        {
            ruleChangeDrumDialog.SetTitleLabel(title);
            ruleChangeDrumDialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
            ruleChangeDrumDialog.onPushButton1 = decideAction;
            ruleChangeDrumDialog.onCloseWithoutSelect = cancelAction;
            ruleChangeDrumDialog.ResetBackViewAlpha();
        }

        /// <summary>
        /// The working copy is allocated once and refilled with CopyFrom on every use.
        /// </summary>
        private void SaveCurrentSetting()
        {
            if(_settingTemp == null)
            {
                _settingTemp = new RoomRuleSetting();
            }

            _settingTemp.CopyFrom(_setting);

            //あとで戻せるように、クローンだとダメ
            _settingSave = _setting;

            // Closes the main dialog; it is opened again only through ReCreateDialog.
            _dialogSelf.Close();
        }

        void OnPushBattleTypeButton()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
            string title = Data.SystemText.Get("RoomBattle_0094");
            var twoPickFormatList = Data.MyPage.data.RoomRule.TwoPickRuleFormatList;
            var formatList = twoPickFormatList.ToArray();
            // Drum rows follow TwoPickRuleFormatList, so the index picks that list's format.
            // Example: with a temp rule of Bo5, choosing Backdraft resets the rule to Bo1, because
            // Backdraft offers only Bo1.
            Action<int> onSelect = (selectIdx) =>
            {
                var format = twoPickFormatList[selectIdx];
                if (!GetRuleListTwoPick(format).Contains(_settingTemp.BattleParameterInstance.Rule))
                {
                    _settingTemp.BattleParameterInstance.Rule = BattleRule.Bo1;
                }
                _settingTemp.BattleParameterInstance.DeckFormat = Format.TwoPick;
                _settingTemp.BattleParameterInstance.TwoPickFormat = format;
            };
            // Each row label is built from a temporary BattleParameter that uses the candidate
            // two-pick format with the current rule and deck settings.
            Func<TwoPickFormat, string> onDisplay = (twoPickFormat) => RoomRuleSetting.GetBattleTypeString(new BattleParameter(NetworkDefine.ServerBattleType.RoomTwoPick, _setting.BattleParameterInstance.DeckFormat, twoPickFormat, _setting.BattleParameterInstance.Rule, _setting.BattleParameterInstance.IsOpenDeckRoom));

            CreateTwoPickFormatDrumUI(title, onSelect, OnRuleChangeDecide2Pick, OnRuleChangeCancel, formatList, onDisplay);

            SaveCurrentSetting();
        }

        void OnPushBaseRuluButton()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

            var maintenanceList = new List<bool>();

            DialogBase ruleChangeDrumDialog = null;
            List<string> strList = new List<string>();            
            // Builds one row per eRoomBaseRule value below MAX. Each row is checked against its
            // own base-mode maintenance code, and maintenanceList runs in step with the rows.
            for (int i = 0; (int)i < (int)eRoomBaseRule.MAX; i++)
            {
                var baseRule = (eRoomBaseRule)i;

                string dispName;
                switch (baseRule)
                { 
                    case eRoomBaseRule.NORMAL:
                        dispName = Data.SystemText.Get("RoomBattle_0056");
                        if (Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_BATTLE_MAINTENANCE))
                        {
                            maintenanceList.Add(true);
                            dispName += Data.SystemText.Get("RoomBattle_0099");
                        }
                        else
                        {
                            maintenanceList.Add(false);
                        }
                        strList.Add(dispName);
                        break;
                    case eRoomBaseRule.TWO_PICK:
                        dispName = Data.SystemText.Get("RoomBattle_0057");
                        if (Data.MaintenanceCodeList.Contains(NetworkDefine.MAINTENANCE_TYPE.ROOM_TWOPICK_MAINTENANCE))
                        {
                            maintenanceList.Add(true);
                            dispName += Data.SystemText.Get("RoomBattle_0099");
                        }
                        else
                        {
                            maintenanceList.Add(false);
                        }

                        strList.Add(dispName);
                        break;
                }
            }
            // Row index 1 is TWO_PICK and 0 is NORMAL, matching the enum order.
            var selectedMatchingType = (eRoomBaseRule)(_is2pick ? 1 : 0);

            int selectIndex = (int)selectedMatchingType;
            Action<int> onSelect = (selectIdx) =>
                {
                    selectedMatchingType = (eRoomBaseRule)selectIdx;                    
                    UIManager.SetObjectToGrey(ruleChangeDrumDialog.button1.gameObject, maintenanceList[selectIdx]);
                };
            ruleChangeDrumDialog = DrumrollDialog.Create(strList, selectIndex, onSelect);

            Action decide = () =>
            {
                // Saves the new base rule, then fills the working copy with that mode's last saved
                // choices.
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_ROOM_MATCH_BASE_RULE, (int)selectedMatchingType);
                switch (selectedMatchingType)
                {
                    case eRoomBaseRule.NORMAL:
                        _settingTemp.BattleParameterInstance.BattleType = NetworkDefine.ServerBattleType.OpenRoom;
                        // Restores the last normal rule and deck format from PlayerPrefs and
                        // clears the two-pick format. CheckDefaultSetting in the rebuilt dialog
                        // corrects any saved value that is no longer allowed.
                        _settingTemp.BattleParameterInstance.Rule = GetLastRule(PlayerPrefsWrapper.LAST_ROOM_MATCH_RULE, BattleRule.Bo1);
                        _settingTemp.BattleParameterInstance.DeckFormat = (Format)PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.ROOM_MATCH_FORMAT);
                        _settingTemp.BattleParameterInstance.TwoPickFormat = TwoPickFormat.None;
                        break;
                    case eRoomBaseRule.TWO_PICK:
                        _settingTemp.BattleParameterInstance.BattleType = NetworkDefine.ServerBattleType.RoomTwoPick;
                        // DeckFormat is not set here; if the rebuilt dialog enters two-pick mode,
                        // Set2PickMode fixes it to TwoPick.
                        _settingTemp.BattleParameterInstance.Rule = GetLastRule(PlayerPrefsWrapper.LAST_ROOM_MATCH_RULE_2PICK, BattleRule.Bo1);
                        _settingTemp.BattleParameterInstance.TwoPickFormat = GetLastTwoPickFormat(PlayerPrefsWrapper.LAST_ROOM_MATCH_FORMAT_2PICK, TwoPickFormat.Normal);
                        break;
                }
                ruleChangeDrumDialog.SetDisp(false);
                // Rebuilds through the shared path. The rebuilt dialog's mode comes from
                // setting.Is2Pick, not from _is2pick.
                OnRuleChangeDecideCommon();
            };
            Action cancel = () =>
            {
                ruleChangeDrumDialog.SetDisp(false);
                OnRuleChangeCancel();
            };

            string title = Data.SystemText.Get("Guild_Chat_0029");
            SetDrumUICommon(title, ruleChangeDrumDialog, decide, cancel);

            _dialogSelf.SetDisp(false);
            
            // Unlike the other pickers, the drum here is created directly in this method, and the
            // save and close step comes last.
            SaveCurrentSetting();
        }

        /// <summary>
        /// PlayerPrefsWrapperから、BattleRuleを取得する。
        /// 問題があるようだったらdefaultRuleを返す
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultRule"></param>
        /// <returns></returns>
        public static BattleRule GetLastRule(KeyValuePair<string, int> key, BattleRule defaultRule)
        {
            var lastRule = (BattleRule)PlayerPrefsWrapper.GetValue(key);
            if (lastRule == BattleRule.Bo1)
            {
                //最後に選んだのがBo1だった場合はdefaultRuleを返す
                return defaultRule;
            }
            return lastRule;
        }

        /// <summary>
        /// PlayerPrefsWrapperから、TwoPickFormatを取得する。
        /// 問題があるようだったらdefaultTwoPickFormatTypeを返す
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultTwoPickFormatType"></param>
        /// <returns></returns>
        public static TwoPickFormat GetLastTwoPickFormat(KeyValuePair<string, int> key, TwoPickFormat defaultTwoPickFormatType)
        {
            var twoPickFormat = (TwoPickFormat)PlayerPrefsWrapper.GetValue(key);
            if (twoPickFormat == TwoPickFormat.None)
            {
                //フォーマットタイプがNoneだったらデフォルトを返す
                return defaultTwoPickFormatType;
            }
            return twoPickFormat;
        }

        /// <summary>
        /// Wired as the main dialog's first button in Create; it calls the owner's OnDecide, if one
        /// is set, before closing.
        /// </summary>
        void OnPushCreateButton()
        {
            if (_setting.OnDecide != null)
            {
                _setting.OnDecide();
            }
            _dialogSelf.Close();
        }

        /// <summary>
        /// Calls the owner's OnCancel callback, if one is set, and then closes the dialog.
        /// </summary>
        void OnPushCancelButton()
        {
            if (_setting.OnCancel != null)
            {
                _setting.OnCancel();
            }

            _dialogSelf.Close();
        }

        void OnClickFormatChangeButton()
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
            // Hof and Windfall offer only Bo1, so the rule is forced to match. The format is also
            // saved under ROOM_MATCH_FORMAT, which the base rule picker reads back when switching
            // to normal.
            Action<Format> onDecide = (format) =>
            {
                _settingTemp.BattleParameterInstance.DeckFormat = format;
                if(format == Format.Hof || format == Format.Windfall)
                {
                    _settingTemp.BattleParameterInstance.Rule = BattleRule.Bo1;
                }

                // Copies straight into the live setting instead of going through
                // OnRuleChangeDecideCommon, because a format change needs the PlayerPrefs write
                // below.
                _settingSave.CopyFrom(_settingTemp);
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.ROOM_MATCH_FORMAT, (int)format);
                ReCreateDialog(_settingSave);
            };
            Action onCancel = () =>
            {
                ReCreateDialog(_settingSave);
            };

            // Saves and closes before building the drum, the reverse of the other pickers.
            // CreateFormatDrumUI reads _setting directly, which is still set after the close.
            SaveCurrentSetting();
            CreateFormatDrumUI(onDecide, onCancel);
        }

        /// <summary>
        /// Saves the chosen rule under the current mode's key; two pick also saves its format so a
        /// later base rule switch can restore both.
        /// </summary>
        private void OnRuleChangeDecideBOAny()
        {
            if (_is2pick)
            {
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_ROOM_MATCH_RULE_2PICK, (int)_settingTemp.BattleParameterInstance.Rule);
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_ROOM_MATCH_FORMAT_2PICK, (int)_settingTemp.BattleParameterInstance.TwoPickFormat);
            }
            else
            {
                PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_ROOM_MATCH_RULE, (int)_settingTemp.BattleParameterInstance.Rule);
            }

            OnRuleChangeDecideCommon();
        }

        /// <summary>
        /// Static because it only touches static state; the instance that opened the picker has
        /// already been closed.
        /// </summary>
        private static void OnRuleChangeDecide2Pick()
        {
            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_ROOM_MATCH_RULE_2PICK, (int)_settingTemp.BattleParameterInstance.Rule);
            PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.LAST_ROOM_MATCH_FORMAT_2PICK, (int)_settingTemp.BattleParameterInstance.TwoPickFormat);

            OnRuleChangeDecideCommon();
        }

        /// <summary>
        /// Shared end of every decide path: the working copy goes into the live setting and the
        /// dialog is rebuilt from it.
        /// </summary>
        private static void OnRuleChangeDecideCommon()
        {
            _settingSave.CopyFrom(_settingTemp);
            ReCreateDialog(_settingSave);
        }

        /// <summary>
        /// The working copy is dropped, and the dialog is rebuilt from the live setting, which no
        /// picker changed.
        /// </summary>
        private static void OnRuleChangeCancel()
        {
            ReCreateDialog(_settingSave);
        }

        /// <summary>
        /// Builds a fresh dialog through Create with the stored base rule visibility; the returned
        /// component is not needed here.
        /// </summary>
        private static void ReCreateDialog(RoomRuleSetting setting)
        {
            RoomRuleSelectDialog roomDialog;
            var dialog = RoomRuleSelectDialog.Create(setting, out roomDialog, setting.Is2Pick, _isSelectBaseRule);
            dialog.ResetBackViewAlpha();
        }

        /// <summary>
        /// The pre-rotation format is only offered and kept while the prerelease status is
        /// PRE_ROTATION.
        /// </summary>
        private bool IsEnablePreRotationFormat()
        {
            return Prerelease.Status == Prerelease.eStatus.PRE_ROTATION;
        }
    }
}
