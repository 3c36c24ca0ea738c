/*
 * Shows the friend-room rule dialog. The player picks a room kind (normal or 2Pick), a win rule, a
 * deck format for normal rooms, and whether friends may watch; the create button then runs the
 * setting's OnDecide callback. Each drum-roll choice closes this dialog, opens a picker, and on
 * decide or cancel builds a fresh dialog through ReCreateDialog, so edits are carried between
 * instances in static fields. _settingSave references the setting being edited and _settingTemp is
 * a working copy the picker writes into; a decide copies _settingTemp back, while a cancel
 * rebuilds from _settingSave unchanged. Rules under maintenance are marked in the pickers and grey
 * out the decide button, and choices are remembered in PlayerPrefs.
 */
#pragma warning disable 0649
using System;
using UnityEngine;
using System.Collections.Generic;
using Wizard.RoomMatch;
using Wizard;
using static Cute.Toolbox;
using Wizard.Network;

/// <summary>
/// Unity runs Awake during Instantiate in Create, Initialize runs right after, ReCreateDialog may
/// then call Set2PickMode, and Start runs later, so Start already sees the setting, the parent
/// dialog and the 2Pick flag.
/// </summary>
public class NtRoomRuleSelectDialog : MonoBehaviour
{
    /// <summary>
    /// Resources path of the prefab that Create instantiates; the prefab's root object must carry
    /// this component.
    /// </summary>
    public const string ROOM_PREFAB_PATH = "UI/layoutParts/NtRoomRuleSelectWindow";

    [SerializeField] GameObject _roomDialogPrefab;
    [SerializeField] UIButton _twoPickRuleChangeButton;
    [SerializeField] UIButton _normalRuleChangeButton;
    [SerializeField] GameObject _twoPickRoot;
    [SerializeField] GameObject _normalRuleRoot;
    [SerializeField] UILabel _normalRuleLabel;
    [SerializeField] UILabel _twoPickLabel;

    [SerializeField] GameObject _formatRoot;
    [SerializeField] UILabel _formatLabel;
    [SerializeField] UIButton _formatChangeButton;
    [SerializeField] UIToggle _friendWatchToggle;

    [SerializeField] UIButton _typeRuleChangeButton;
    [SerializeField] UILabel _typeRuleLabel;
    [SerializeField] GameObject _typeRuleRoot;

    /// <summary>
    /// Starts false so the first friend-watch callback plays no sound; every later callback does.
    /// </summary>
    bool _enableToggleSE = false;
    /// <summary>
    /// The setting this instance edits; Initialize sets it and Start creates an empty one if it is
    /// still null.
    /// </summary>
    RoomRuleSetting _setting;

    /// <summary>
    /// Reference to the live setting, taken by SaveCurrentSetting before this dialog closes and
    /// passed to ReCreateDialog when a picker is decided or cancelled.
    /// </summary>
    private static RoomRuleSetting _settingSave;
    /// <summary>
    /// Edit buffer copied from the live setting; pickers write into it and only a decide copies it
    /// back into _settingSave, so a cancel leaves the setting untouched.
    /// </summary>
    private static RoomRuleSetting _settingTemp;
    private static GameObject _roomDialogPrefabSave;
    // 定義された別ルールのリスト
    private List<RoomRuleData> _normalRuleList = new List<RoomRuleData>();
    /// <summary>
    /// Picker row indexes map straight into these lists, because CreateDrumUI builds one row per
    /// entry in list order.
    /// </summary>
    private List<RoomRuleData> _twoPickRuleList = new List<RoomRuleData>();
    /// <summary>
    /// Set only by Set2PickMode; it picks the starting row of the type picker and decides which
    /// rows Start shows.
    /// </summary>
    private bool _is2pick = false;
    /// <summary>
    /// The DialogBase frame built in Create that hosts this component; closing it closes the whole
    /// rule window.
    /// </summary>
    private DialogBase _dialogSelf;
    // ルール情報
    private static readonly RoomRuleData[] ROOM_RULE_DATA =
    {
        new RoomRuleData(new BattleParameter(NetworkDefine.ServerBattleType.OpenRoom,Format.Rotation,TwoPickFormat.None,RoomConnectController.BattleRule.Bo1,false),NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_BO1,false),
        new RoomRuleData(new BattleParameter(NetworkDefine.ServerBattleType.OpenRoom,Format.Rotation,TwoPickFormat.None,RoomConnectController.BattleRule.Bo3,false),NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_BO3,false),
        new RoomRuleData(new BattleParameter(NetworkDefine.ServerBattleType.OpenRoom,Format.Rotation,TwoPickFormat.None,RoomConnectController.BattleRule.Bo5,false),NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_BO5,false),
        new RoomRuleData(new BattleParameter(NetworkDefine.ServerBattleType.OpenRoom,Format.TwoPick,TwoPickFormat.Normal,RoomConnectController.BattleRule.Bo1,false),NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_TWO_PICK,true),
        new RoomRuleData(new BattleParameter(NetworkDefine.ServerBattleType.OpenRoom,Format.TwoPick,TwoPickFormat.Backdraft,RoomConnectController.BattleRule.Bo1,false),NetworkDefine.MAINTENANCE_TYPE.ROOM_RULE_TWO_PICK_BACKDRAFT,true)
    };

    /// <summary>
    /// One selectable rule: the battle parameters it applies, the maintenance code that disables
    /// it, and whether it belongs to the 2Pick list.
    /// </summary>
    private struct RoomRuleData
    {
        public BattleParameter _battleParameter;
        public NetworkDefine.MAINTENANCE_TYPE _maintenanceType;
        public bool _isTwoPick;

        public RoomRuleData(BattleParameter battleFormatBase,NetworkDefine.MAINTENANCE_TYPE maintenanceType,bool isTwoPick)
        {
            _battleParameter = battleFormatBase;
            _maintenanceType = maintenanceType;
            _isTwoPick = isTwoPick;
        }
    }
    //-------------------------------------------

    /// <summary>
    /// 生成
    /// </summary>
    public static DialogBase Create(RoomRuleSetting ruleSetting, out NtRoomRuleSelectDialog roomDialog, bool isCreateFirst = true)
	{
		DialogBase d = UIManager.GetInstance().CreateDialogClose(
			closeByBackKey : false
		);

		d.SetSize( DialogBase.Size.M );
        d.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
        d.SetButtonText(Data.SystemText.Get("RoomBattle_0074"));

        // Dialog生成
        NtRoomRuleSelectDialog result = Instantiate<NtRoomRuleSelectDialog>(ResourcesManager.LoadObject<NtRoomRuleSelectDialog>(ROOM_PREFAB_PATH));
        d.SetObj(result.gameObject);

        // Button 1 is the blue create button; the cancel button is left to the frame.
        d.onPushButton1 = result.OnPushCreateButton;
        // Awake has already split the rule lists during Instantiate; Initialize now stores the
        // frame and setting, checks maintenance and fills the labels.
        result.Initialize(ruleSetting,d);

        // The out parameter lets ReCreateDialog call Set2PickMode on the new instance before its
        // Start runs.
        roomDialog = result;
        return d;    
    }

    /// <summary>
    /// 定義されているルールを種別毎にリストへ分ける
    /// </summary>
    private void Awake()
    {
        for(int i =0;i < ROOM_RULE_DATA.Length;++i)
        {
            // With the current table the normal list gets Bo1, Bo3 and Bo5 and the 2Pick list gets
            // the Normal and Backdraft drafts, both Bo1.
            if (ROOM_RULE_DATA[i]._isTwoPick)
            {
                _twoPickRuleList.Add(ROOM_RULE_DATA[i]);
            }
            else
            {
                _normalRuleList.Add(ROOM_RULE_DATA[i]);
            }
        }
    }

    void OnClickBackSprite( GameObject obj )
    {
        _dialogSelf.Close();
    }


    //-------------------------------------

    public void Initialize( RoomRuleSetting setting ,DialogBase dialog)
    {
        _dialogSelf = dialog;
        _setting = setting;
        CheckDefaultSetting();
        RefreshSetting();
    }

    /// <summary>
    /// メンテナンスチェック
    /// 端末に保存されていたバトルルールがメンテされていたら設定しない
    /// </summary>
    private void CheckDefaultSetting()
    {
        RoomConnectController.BattleRule defaultBattleRule = RoomConnectController.BattleRule.None;
        bool isSetMaintenanceChange = false;

        // Only entries of the setting's room kind are checked, so a 2Pick setting uses the draft
        // entries even before Set2PickMode repeats the check.
        for (int i = 0; i < ROOM_RULE_DATA.Length; ++i)
        {
            if (ROOM_RULE_DATA[i]._isTwoPick == _setting.Is2Pick)
            {
                // Maintenance codes are only consulted once MyPage data is loaded; before that
                // every rule counts as open.
                if (Data.MyPage.data != null && Data.MaintenanceCodeList.Contains(ROOM_RULE_DATA[i]._maintenanceType))
                {
                    // Example: a normal room saved as Bo3 with Bo3 under maintenance and Bo1 open
                    // sets the flag here, Bo1 becomes the default, and the rule switches to Bo1.
                    if (ROOM_RULE_DATA[i]._battleParameter.Rule == _setting.BattleParameterInstance.Rule)
                    {
                        isSetMaintenanceChange = true;
                    }
               }
                else
                {
                    // Only the first open rule in table order is kept, so with Bo1 and a saved Bo3
                    // both under maintenance the fallback is Bo5.
                    if (defaultBattleRule == RoomConnectController.BattleRule.None)
                    {
                        defaultBattleRule = ROOM_RULE_DATA[i]._battleParameter.Rule;
                    }
                }
            }
        }

        if(isSetMaintenanceChange)
        {
            // If every rule of this kind is under maintenance, defaultBattleRule is still None and
            // the rule is set to None.
            _setting.BattleParameterInstance.Rule = defaultBattleRule;
        }
    }

    private string GetRoomTypeString(RoomRuleSetting setting)
    {
        SystemText st = Data.SystemText;
        if (setting.Is2Pick)
        {
            return st.Get( "Nt_Friend_046" );
        }
        else
        {
            return st.Get( "Nt_Friend_045" );
        }
    }

    private void RefreshSetting()
    {
        // Called from Initialize and again from Start, after Start may have replaced a null
        // setting.
        _typeRuleLabel.text = GetRoomTypeString(_setting);
        _normalRuleLabel.text = RoomRuleSetting.GetWinTypeString(_setting.BattleParameterInstance.Rule);
        _twoPickLabel.text = RoomRuleSetting.GetBattleTypeString(_setting.BattleParameterInstance);
        _formatLabel.text = FormatBehaviorManager.GetFormatName(_setting.BattleParameterInstance.DeckFormat);
    }

    // Use this for initialization
    void Start ()
    {
        _dialogSelf.SetTitleLabel(Data.SystemText.Get("Nt_Friend_044"));
        if(!_is2pick)
        {
            _twoPickRoot.SetActive(false);
        }
        
        _formatRoot.SetActive(!_is2pick);

        // Handlers are added in Start, so each instance built by ReCreateDialog registers its own
        // set once.
        _normalRuleChangeButton.onClick.Add(new EventDelegate(() => { OnChangeNormalRuleButton(); }));
        _friendWatchToggle.onChange.Add(new EventDelegate(() => { OnClickFriendWatchButton(); }));
        _twoPickRuleChangeButton.onClick.Add(new EventDelegate(() => { OnPushBattleTypeButton(); }));
		_formatChangeButton.onClick.Add(new EventDelegate(() => { OnClickFormatChangeButton(); }));
        _typeRuleChangeButton.onClick.Add(new EventDelegate(() => { OnClickTypeChangeButton(); }));


        // Only reached when Initialize was given a null setting.
        if ( _setting == null )
        {
            _setting = new RoomRuleSetting();
        }

        // Friend watching starts from the choice saved in PlayerPrefs, which is written back.
        _friendWatchToggle.value = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.ROOM_MATCH_FRIEND_WATCH_PERMIT);
        _setting.EnableFriendWatch = _friendWatchToggle.value;
        PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.ROOM_MATCH_FRIEND_WATCH_PERMIT, _friendWatchToggle.value);

        RefreshSetting();
	}

    public void Set2PickMode()
    {
        _twoPickRoot.SetActive(true);
        _normalRuleRoot.SetActive(false);
        _is2pick = true;
        CheckDefaultSetting();
    }

    // 観戦チェックボタンひっと
    private void OnClickFriendWatchButton()
    {
        _setting.EnableFriendWatch = _friendWatchToggle.value;
        PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.ROOM_MATCH_FRIEND_WATCH_PERMIT, _friendWatchToggle.value);
        // _enableToggleSE is false until the first call finishes, so the first call is silent and
        // each later one plays the on or off sound.
        if (_enableToggleSE)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(_friendWatchToggle.value ? Se.TYPE.SE_POPUP_CHECK_ON : Se.TYPE.SE_POPUP_CHECK_OFF);
        }
        _enableToggleSE = true;
    }

    /// <summary>
    /// ルール変更ボタンをクリックしたらドラムロールUI生成する。
    /// </summary>
    void OnChangeNormalRuleButton()
	{
        // The lambda writes to whatever _settingTemp holds when a row changes; SaveCurrentSetting
        // below refreshes that buffer from _setting and closes this dialog.
        Action<int> onSelected = (selectIdx) =>
        {
            _settingTemp.BattleParameterInstance.Rule = _normalRuleList[selectIdx]._battleParameter.Rule;
        };
        string title = Data.SystemText.Get("RoomBattle_0095");
        CreateDrumUI(title,onSelected,OnRuleChangeDecideBOAny, OnRuleChangeCancel, _normalRuleList);
        SaveCurrentSetting();
    }

    /// <summary>
    /// Builds a rule picker from roomList; onSelected gets the row index, onDecide or onCancel runs
    /// when the picker is confirmed or closed, and this dialog is hidden while the picker is up.
    /// </summary>
    private void CreateDrumUI(string title,  Action<int> onSelected,Action onDecide, Action onCancel, List<RoomRuleData> roomList)
    {
        DialogBase ruleChangeDrumDialog = null;
        List<bool> maintenanceList = new List<bool>();
        // Each row change forwards the index and greys the decide button when that row is under
        // maintenance, so maintenanceList must stay index-aligned with the rows.
        Action<int> onChange = (selectIdx) =>
        {
            onSelected(selectIdx);
            UIManager.SetObjectToGrey(ruleChangeDrumDialog.button1.gameObject, maintenanceList[selectIdx]);
        };


        List<string> rooomListStrings = new List<string>();
        int defaultRoomIndex = 0;
        int firstSelectableIndex = -1;

        for (int i = 0; i < roomList.Count; ++i)
        {
            string str = RoomRuleSetting.GetWinTypeString(roomList[i]._battleParameter.Rule);
            if (Data.MyPage.data != null && Data.MaintenanceCodeList.Contains(roomList[i]._maintenanceType))
            {
                // A maintenance suffix is appended to the row label so the row stays visible but
                // marked.
                str += Data.SystemText.Get("RoomBattle_0099");
                maintenanceList.Add(true);
            }
            else
            {
                maintenanceList.Add(false);
                if (firstSelectableIndex<0)
                {
                    firstSelectableIndex = i;
                }
            }
            rooomListStrings.Add(str);
            // Every match overwrites defaultRoomIndex, so the last matching row wins and no match
            // leaves row 0; both 2Pick entries use Bo1, so a Bo1 2Pick setting starts on row 1.
            if (_setting.BattleParameterInstance.Rule == roomList[i]._battleParameter.Rule)
            {
                defaultRoomIndex = i;
            }
        }

        ruleChangeDrumDialog = DrumrollDialog.Create(rooomListStrings, defaultRoomIndex, onChange, null, null, "");
        ruleChangeDrumDialog.SetTitleLabel(title);
        ruleChangeDrumDialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
        Action decide = () =>
        {
            onDecide();
            // Decide and cancel both hide the picker; every caller's callbacks then rebuild the
            // rule dialog through ReCreateDialog.
            ruleChangeDrumDialog.SetDisp(false);
        };

        Action cancel = () =>
        {
            onCancel();
            ruleChangeDrumDialog.SetDisp(false);
        };

        ruleChangeDrumDialog.onPushButton1 = decide;
        ruleChangeDrumDialog.onCloseWithoutSelect = cancel;

        ruleChangeDrumDialog.ResetBackViewAlpha();
        // Hidden rather than closed here; the callers also close it through SaveCurrentSetting.
        _dialogSelf.SetDisp(false);
    }

    private void CreateTypeDrumUI(Action<int> onDecide, Action onCancel)
    {
        string title = Data.SystemText.Get("Nt_Friend_047");
        DialogBase ruleChangeDrumDialog = null;

        // Row 0 is the normal room and row 1 is 2Pick; OnClickTypeChangeButton relies on that
        // order. This picker greys nothing for maintenance.
        List<string> strList = new List<string>(){ Data.SystemText.Get("Nt_Friend_045"),Data.SystemText.Get("Nt_Friend_046")};
        int defaultTypeIndex = 0;
        if( _is2pick )
        {
            defaultTypeIndex = 1;
        }
        // selectIdx is captured by both lambdas, so decide reports the last row scrolled to, or
        // the starting row if none was.
        int selectIdx = defaultTypeIndex;

        Action<int> onChange = (index) =>
        {
            selectIdx = index;
        };

        ruleChangeDrumDialog = DrumrollDialog.Create(strList, defaultTypeIndex, onChange, null, null, "");
        ruleChangeDrumDialog.SetTitleLabel(title);
        ruleChangeDrumDialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
        Action decide = () =>
        {
            onDecide(selectIdx);
            ruleChangeDrumDialog.SetDisp(false);
        };

        Action cancel = () =>
        {
            onCancel();
            ruleChangeDrumDialog.SetDisp(false);
        };

        ruleChangeDrumDialog.onPushButton1 = decide;
        ruleChangeDrumDialog.onCloseWithoutSelect = cancel;

        ruleChangeDrumDialog.ResetBackViewAlpha();
        _dialogSelf.SetDisp(false);
    }

    /// <summary>
    /// ドラムロール生成（フォーマット）
    /// </summary>
    private void CreateFormatDrumUI(Action<Format> onDecide, Action onCancel)
	{
		string title = Data.SystemText.Get( "RoomBattle_0107" );
		Action<int> action = null;
		DialogBase drumDialog = null;
        List<string> itemList = new List<string>();
        List<bool> maintenaceList = new List<bool>();

		// formatList and maintenanceList are parallel, and the picker rows use the same indexes.
		Format [] formatList = new Format[] { Wizard.Format.Rotation, Wizard.Format.Unlimited };
        NetworkDefine.MAINTENANCE_TYPE[] maintenanceList = new NetworkDefine.MAINTENANCE_TYPE[] { NetworkDefine.MAINTENANCE_TYPE.ROOM_ROTATION, NetworkDefine.MAINTENANCE_TYPE.ROOM_UNLIMITED };
        int lastSelectIndex = -1;
		int firstSelectableIndex = -1;

		for ( int i = 0; i < formatList.Length; i++ )
		{
			string str = FormatBehaviorManager.GetFormatName( formatList[i] );
            if( Data.MyPage.data != null && Data.MaintenanceCodeList.Contains(maintenanceList[i]) )
            {
                str += Data.SystemText.Get("RoomBattle_0099");    
                maintenaceList.Add(true);
            }
            else
            {
                if (firstSelectableIndex < 0)
                {
                    firstSelectableIndex = i;
                }
                maintenaceList.Add(false);    
            }
            itemList.Add(str);

            // A stored format counts only if it is open; when it is under maintenance
            // lastSelectIndex stays -1 for the fallback below.
            if ( Data.MyPage.data == null || !Data.MaintenanceCodeList.Contains( maintenanceList[i] ) )
            {
                if ( _setting.BattleParameterInstance.DeckFormat == formatList[i] )
                {
                    lastSelectIndex = i;
                }   
            }       
        }
        // When the saved format is under maintenance, start on the first open format. If both
        // formats are under maintenance, start on the first row.
        if(lastSelectIndex < 0)
        {
            lastSelectIndex = Math.Max(firstSelectableIndex, 0);
        }
        // Example: stored Unlimited under maintenance and Rotation open gives firstSelectableIndex
        // 0, so the picker opens on Rotation and selectFormat starts as Rotation.
        Format selectFormat = formatList[lastSelectIndex];
		action = ( index ) =>
		{
			// selectFormat is captured, so a decide without scrolling passes the starting format.
			selectFormat = formatList[index];
            UIManager.SetObjectToGrey(drumDialog.button1.gameObject, maintenaceList[index]);
		};

		drumDialog = DrumrollDialog.Create( itemList, lastSelectIndex, action, null, null, "" );
		drumDialog.SetTitleLabel( title );
		drumDialog.SetButtonLayout( DialogBase.ButtonLayout.DecisionBtn );
		Action btnAction = () =>
		{
			onDecide( selectFormat );
			drumDialog.SetDisp( false );
		};

		Action elseAction = () =>
		{
			onCancel();
			drumDialog.SetDisp( false );
		};

		drumDialog.onPushButton1 = btnAction;
		drumDialog.onCloseWithoutSelect = elseAction;

		drumDialog.ResetBackViewAlpha();
		_dialogSelf.SetDisp( false );
	}

    private void SaveCurrentSetting()
    {
        // The buffer is allocated once and reused; CopyFrom overwrites it with the current values
        // each time.
        if(_settingTemp == null)
        {
            _settingTemp = new RoomRuleSetting();
        }
        _settingTemp.CopyFrom(_setting);
        // Only a reference is kept, so a later CopyFrom into _settingSave changes the setting
        // object that was passed to Create.
        _settingSave = _setting;
        // Closing here is why every picker callback has to create a new dialog.
        _dialogSelf.Close();
    }

    /// <summary>
    /// ルールドラムロールの生成
    /// </summary>
    void OnPushBattleTypeButton()
    {
        Action<int> onSelected = (selectIdx) =>
        {
            // Indexes _twoPickRuleList; both entries carry Bo1, so with the current table any row
            // sets Bo1.
            _settingTemp.BattleParameterInstance.Rule = _twoPickRuleList[selectIdx]._battleParameter.Rule;
        };
        string title = Data.SystemText.Get("RoomBattle_0094");
        CreateDrumUI(title, onSelected,OnRuleChangeDecide2Pick,OnRuleChangeCancel,_twoPickRuleList);
        SaveCurrentSetting();
    }

    void OnPushCreateButton()
    {
        // OnDecide is optional; with none set the button only closes the window.
        if( _setting.OnDecide != null )
        {
            _setting.OnDecide();
        }
        _dialogSelf.Close();
    }

    void OnPushCancelButton()
    {
        if( _setting.OnCancel != null )
        {
            _setting.OnCancel();
        }
        _dialogSelf.Close();
    }

	RoomConnectController.BattleRule GetLastRule( KeyValuePair<string,int> key, RoomConnectController.BattleRule defaultRule )
	{
		// The stored int is cast straight to BattleRule; a stored None falls back to defaultRule,
		// and any other value is returned as it is.
		RoomConnectController.BattleRule rule = (RoomConnectController.BattleRule)( PlayerPrefsWrapper.GetValue( key ) );
		if( rule == RoomConnectController.BattleRule.None ) return defaultRule;
		return rule;
	}

    // ルームタイプドラムロール生成
	// 選択に応じて設定を引き継ぐ
    void OnClickTypeChangeButton()
    {
		// type is the row index from CreateTypeDrumUI: 0 is normal, anything else is 2Pick.
		Action<int> onDecide = (type) =>
		{
			// 通常ルール
			if ( type == 0 )
			{
				// Each room kind sets its battle type. Only the normal room restores a remembered
				// deck format; switching to 2Pick sets the 2Pick format.
				_settingTemp.BattleParameterInstance.BattleType = NetworkDefine.ServerBattleType.OpenRoom;
				_settingTemp.BattleParameterInstance.DeckFormat = (Format)PlayerPrefsWrapper.GetValue( PlayerPrefsWrapper.ROOM_MATCH_FORMAT );
				// Each room kind reads its own remembered rule key, written by the matching rule
				// decide handler, with Bo1 when None is stored.
				_settingTemp.BattleParameterInstance.Rule = GetLastRule( PlayerPrefsWrapper.LAST_ROOM_MATCH_RULE, RoomConnectController.BattleRule.Bo1 );
			}
			// 2PICK
			else
			{
				_settingTemp.BattleParameterInstance.BattleType = NetworkDefine.ServerBattleType.RoomTwoPick;
				_settingTemp.BattleParameterInstance.DeckFormat = Format.TwoPick;
				_settingTemp.BattleParameterInstance.Rule = GetLastRule( PlayerPrefsWrapper.LAST_ROOM_MATCH_RULE_2PICK, RoomConnectController.BattleRule.Bo1 );
			}

			// Copies the buffer into the live setting, then rebuilds; ReCreateDialog applies 2Pick
			// mode when the new setting reports Is2Pick.
			_settingSave.CopyFrom( _settingTemp );
			ReCreateDialog( _settingSave );
		};

		Action onCancel = () =>
		{
			ReCreateDialog( _settingSave );
		};

        // Here the save and close come before the picker is created, the reverse of the rule
        // pickers.
        SaveCurrentSetting();
        CreateTypeDrumUI(onDecide, onCancel);
    }

    /// <summary>
    /// フォーマットドラムロールの生成
    /// </summary>
    void OnClickFormatChangeButton()
	{
		Action<Format> onDecide = ( format ) =>
		{
			_settingTemp.BattleParameterInstance.DeckFormat = format;
			_settingSave.CopyFrom( _settingTemp );
			// This key is what a switch back to the normal room type reads for its deck format.
			PlayerPrefsWrapper.SetValue( PlayerPrefsWrapper.ROOM_MATCH_FORMAT, (int)format );
			ReCreateDialog( _settingSave );
		};

		Action onCancel = () =>
		{
			ReCreateDialog( _settingSave );
		};
        SaveCurrentSetting();
        CreateFormatDrumUI( onDecide, onCancel );
	}

    /// <summary>
    /// BO1～Bo5かanyのルールが選択された
    /// セーブしてダイアログ再生成
    /// </summary>
    static void OnRuleChangeDecideBOAny()
    {
        // Read back by GetLastRule when the room type is switched to normal.
        PlayerPrefsWrapper.SetValue( PlayerPrefsWrapper.LAST_ROOM_MATCH_RULE, (int)_settingTemp.BattleParameterInstance.Rule );
        OnRuleChangeDecideCommon();
    }
    /// <summary>
    /// 2pick関連のルールが選択された
    /// セーブしてダイアログ再生成
    /// </summary>
    static void OnRuleChangeDecide2Pick()
    {
        // Read back by GetLastRule when the room type is switched to 2Pick.
        PlayerPrefsWrapper.SetValue( PlayerPrefsWrapper.LAST_ROOM_MATCH_RULE_2PICK, (int)_settingTemp.BattleParameterInstance.Rule );
        OnRuleChangeDecideCommon();
    }

    static void OnRuleChangeDecideCommon()
    {
        // Static because this instance is already closed when the picker is decided; only the
        // static fields carry the edit.
        _settingSave.CopyFrom(_settingTemp);
        ReCreateDialog(_settingSave);
    }

    /// <summary>
    /// ルール変更キャンセル
    /// </summary>
    static void OnRuleChangeCancel()
    {
        // _settingSave was not written, so the rebuilt dialog shows the values from before the
        // picker opened.
        ReCreateDialog(_settingSave);
    }

    /// <summary>
    /// ダイアログ再生成
    /// </summary>
    private static void ReCreateDialog(RoomRuleSetting setting)
    {
        NtRoomRuleSelectDialog ntdialog = null;
        DialogBase d = Create(setting, out ntdialog, false);
        if (setting.Is2Pick)
        {
            // Called before the new instance's Start, so Start hides the format row and leaves the
            // 2Pick rule row shown.
            ntdialog.Set2PickMode();
        }
        d.ResetBackViewAlpha();
    }
    //-----------------------------------------------
}
