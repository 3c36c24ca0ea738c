/*
 * Builds the dialog where a player sets up a new gathering's rule and hands the finished rule to
 * OnDecideRule. Create wraps the prefab instance in a closable dialog, loads the last used rule
 * from PlayerPrefs and draws it. Start then wires each button to a drumroll picker. Each picker
 * hides this dialog and lists choices from one of the fixed arrays. Its decide handler writes the
 * chosen value into the shared _rule and saves it to PlayerPrefs. Closing the drumroll reopens the
 * dialog, and Refresh redraws every label from _rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;
using Wizard.RoomMatch;

namespace Wizard
{
public class GatheringCreateDialog : MonoBehaviour
{
	/// <summary>
	/// The order here is the order of the drumroll rows, and OnDecideBattleStyle uses the row index
	/// to look up the rule in this array.
	/// </summary>
	private Wizard.RoomMatch.RoomConnectController.BattleRule[] ALL_RULE = new[] {
		Wizard.RoomMatch.RoomConnectController.BattleRule.Bo1,
		Wizard.RoomMatch.RoomConnectController.BattleRule.Bo3,
		Wizard.RoomMatch.RoomConnectController.BattleRule.Bo5,
		Wizard.RoomMatch.RoomConnectController.BattleRule.Bo3Ban,
		Wizard.RoomMatch.RoomConnectController.BattleRule.Bo5Ban,
	};

	/// <summary>
	/// These are the formats that are always offered. PreRotation is added after them only during
	/// the pre-rotation period.
	/// </summary>
	private Format[] ALL_FORMAT = new[] {
		Format.Rotation,
		Format.Unlimited,
	};

	/// <summary>
	/// Picker choices for battle time in hours and for deck entry time in minutes. A chosen row
	/// index maps straight back into the matching array.
	/// </summary>
	private int[] BATTLE_HOUR_SETTING = new[] { 1, 2, 3, 4, 8, 12, 24, 48 };
	private int[] BATTLE_START_MINUTE_SETTING = new[] { 5, 15, 30, 60, 120, 240, 480, 1440 };

	[SerializeField]
	private UIButton _typeChangeButton = null;
	[SerializeField]
	private UILabel _typeLabel = null;
	[SerializeField]
	private UIButton _battleStyleChangeButton = null;
	[SerializeField]
	private UILabel _battleStyleLabel = null;
	[SerializeField]
    private UIButton _maxMemberChangeButton = null;
    [SerializeField]
	private UILabel _maxMemberLabel = null;
	[SerializeField]
	private UIButton _formatChangeButton = null;
	[SerializeField]
	private UILabel _formatLabel = null;
	[SerializeField]
	private UIButton _watchChangeButton = null;
	[SerializeField]
	private UILabel _watchLabel = null;
	[SerializeField]
	private UIButton _battleHourChangeButton = null;
	[SerializeField]
	private UILabel _battleHourLabel = null;
	[SerializeField]
	private UIButton _battleStartTimeChangeButton = null;
	[SerializeField]
	private UILabel _battleStartTimeLabel = null;

	[SerializeField]
	private UIToggle _isEntryDeckOnlyToggle = null;
	[SerializeField]
	private GameObject _isEntryDeckOnlyObjectRoot = null;
	[SerializeField]
	private GameObject _timeLimitObjectRoot = null;
	[SerializeField]
	private UIGrid _ruleCategoryGrid = null;

	[SerializeField]
	private UIToggle _ownerEntryBattleToggle = null;

    /// <summary>
    /// Called with the edited rule when the player confirms with the dialog's first button.
    /// </summary>
    public Action<GatheringRule> OnDecideRule;

	/// <summary>
	/// Kept in ascending order. The member picker stops at the first value above the type's limit,
	/// so the rows it shows are always a leading part of this array and a row index is also an
	/// index here.
	/// </summary>
	private int[] MAX_MEMBER_SETTING = new[] { 2, 4, 8, 16, 32, 64, 128 };

    /// <summary>
    /// The single rule object that every picker edits and Refresh reads.
    /// </summary>
    private GatheringRule _rule = new GatheringRule();

	/// <summary>
	/// These flags are true until each toggle's change handler has run once. That first run only
	/// copies the value, with no sound and no save.
	/// </summary>
	private bool _ownerEntryBattleToggleFirstCall = true;
	private bool _isEntryDeckOnlyToggleFirstCall = true;
	/// <summary>
	/// Rebuilt each time the format picker opens, so the drumroll row index maps to a format even
	/// when PreRotation is appended.
	/// </summary>
	private List<Format> _formatList = new List<Format>();

	private DialogBase _dialog;

	/// <summary>
	/// Instances must come from here: Start reads _dialog, and Create sets it right after
	/// instantiating, before Start runs.
	/// </summary>
	public static GatheringCreateDialog Create(GameObject prefab)
	{
		var dialog = UIManager.GetInstance().CreateDialogClose(false);
		var ins = Instantiate(prefab).GetComponent<GatheringCreateDialog>();
		ins._dialog = dialog;
		SystemText systemText = Data.SystemText;
		dialog.SetObj(ins.gameObject);
		dialog.SetSize(DialogBase.Size.M);
		dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
		dialog.SetButtonText(systemText.Get("Gathering_0020"));
		dialog.SetTitleLabel(systemText.Get("Gathering_0006"));
		// The rule is loaded before the first Refresh so the labels show the player's last used
		// settings.
		ins._rule.LoadFromPlayerPrefs();
		ins.Refresh();
		return ins;
	}

	private void Start()
	{
		_typeChangeButton.onClick.Add(new EventDelegate(() =>
		{
			OnClickGatheringTypeChangeButton();
		}));
		_maxMemberChangeButton.onClick.Add(new EventDelegate(() =>
		{
			OnClickMaxMemberChangeButton();
		}));
		_battleStyleChangeButton.onClick.Add(new EventDelegate(() =>
		{
			OnClickBattleStyleChangeButton();
		}));
		_formatChangeButton.onClick.Add(new EventDelegate(() =>
		{
			OnClickFormatChangeButton();
		}));

		_ownerEntryBattleToggle.onChange.Add(new EventDelegate(() =>
		{
			OnClickOwnerEntryBattle();
		}));

		_watchChangeButton.onClick.Add(new EventDelegate(() =>
		{
			OnClickWatchChangeButton();
		}));

		_battleHourChangeButton.onClick.Add(new EventDelegate(() =>
		{
			OnClickBattleHourChangeButton();
		}));

		_battleStartTimeChangeButton.onClick.Add(new EventDelegate(() =>
		{
			OnClickBattleStartHourChangeButton();
		}));
		_isEntryDeckOnlyToggle.onChange.Add(new EventDelegate(() =>
		{
			OnClickIsEntryDeckOnlyButton();
		}));

		// The dialog's first button confirms the setup and hands the rule on.
		_dialog.onPushButton1 = () =>
		{
			CreateGathering();
		};
	}

	/// <summary>
	/// ギャザのタイプの選択をクリック
	/// </summary>
	private void OnClickGatheringTypeChangeButton()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		var infoList = GatheringUtility.GetAllGatheringRule();
		// The current entry is the one whose type, tournament type and reset flag all match the
		// rule, and its position becomes the drumroll's starting row.
		GatheringUtility.RuleTypeInfo currentInfo = infoList.FirstOrDefault(x =>
			 x.Type == _rule.Type
			 && x.TournamentType == _rule.TournamentType
			 && x.IsReset == _rule.IsReset);
		List<string> textList = new List<string>();
		infoList.ForEach(rule => textList.Add(rule.Name));
        DialogBase dialog = DrumrollDialog.Create(
            textList,
            infoList.IndexOf(currentInfo),
            null,
            null,
            OnDecideGatheringType,
            Data.SystemText.Get("Gathering_0036"));
        OnDrumUICommonSetting(dialog);
	}

	private void OnDecideGatheringType(int index)
	{
		// The list is fetched again here, so its order must match the order shown by the picker
		// for the index to select the same entry.
		var info = GatheringUtility.GetAllGatheringRule()[index];
		_rule.Type = info.Type;
		_rule.TournamentType = info.TournamentType;
		_rule.IsReset = info.IsReset;
		_rule.SaveToPlayerPrefs();
		// Lowers the member count when it is above the new type's maximum. For example, with 64
		// members and a new type maximum of 16, 16 is found at index 3 and the member count
		// becomes 16. If the maximum is not one of the offered values, an error is logged and
		// index 0, which is 2 members, is used.
		if (info.MaxMember < _rule.MaxMember)
		{
			int index2 = MAX_MEMBER_SETTING.ToList().IndexOf(info.MaxMember);
			if (index2 == -1)
			{
				Debug.LogError("選択肢に含まれていない最大人数です");
				OnSelectMember(0);
			}
			else
			{
				OnSelectMember(index2);
			}
		}
	}

	/// <summary>
	/// 対戦スタイルクリック
	/// </summary>
	private void OnClickBattleStyleChangeButton()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		int selectIndex = 0;
		List<string> textList = new List<string>();
		// The starting row is the one whose rule matches the current rule. With no match it stays
		// at row 0.
		for (int index = 0; index < ALL_RULE.Length; ++index)
		{
			if (_rule.BattleParameterInstance.Rule == ALL_RULE[index])
			{
				selectIndex = index;
			}
			textList.Add(RoomRuleSetting.GetWinTypeString(ALL_RULE[index]));
		}
        DialogBase dialog = DrumrollDialog.Create(
            textList,
            selectIndex,
            null,
            null,
            OnDecideBattleStyle,
            Data.SystemText.Get("Gathering_0037"));
        OnDrumUICommonSetting(dialog);
    }

	private void OnDecideBattleStyle(int index)
	{
		_rule.BattleParameterInstance.Rule = ALL_RULE[index];
		_rule.SaveToPlayerPrefs();
	}

	private void OnClickFormatChangeButton()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		int selectIndex = 0;
		List<string> textList = new List<string>();
		_formatList.Clear();
		for (int index = 0; index < ALL_FORMAT.Length; ++index)
		{
			if (_rule.BattleParameterInstance.DeckFormat == ALL_FORMAT[index])
			{
				selectIndex = index;
			}
			textList.Add(FormatBehaviorManager.GetFormatName(ALL_FORMAT[index]));
			_formatList.Add(ALL_FORMAT[index]);
		}
        //プレローテーション期間はプレローテを追加
        if (Prerelease.Status == Prerelease.eStatus.PRE_ROTATION)
        {
            if (_rule.BattleParameterInstance.DeckFormat == Format.PreRotation)
            {
                selectIndex = _formatList.Count;
            }
            _formatList.Add(Format.PreRotation);
            textList.Add(FormatBehaviorManager.GetFormatName(Format.PreRotation));
        }
        DialogBase dialog = DrumrollDialog.Create(
			textList,
			selectIndex,
			null,
			null,
			OnDecideFormat,
			Data.SystemText.Get("Gathering_0038"));
        OnDrumUICommonSetting(dialog);
    }

	private void OnDecideFormat(int index)
	{
		_rule.BattleParameterInstance.DeckFormat = _formatList[index];
		_rule.SaveToPlayerPrefs();
	}

	private void OnClickMaxMemberChangeButton()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		int selectIndex = 0;
		List<string> textList = new List<string>();
		//ギャザのタイプ毎に選択できる上限の数値を変更する
		for (int index = 0; index < MAX_MEMBER_SETTING.Length; ++index)
		{
			if (_rule.MaxMember == MAX_MEMBER_SETTING[index])
			{
				selectIndex = index;
			}
			//ギャザのタイプで選択できる上限より大きくなったら抜ける
			if (GatheringUtility.GetMaxMemberNumber(_rule.Type) < MAX_MEMBER_SETTING[index])
			{
				break;
			}
			textList.Add(Data.SystemText.Get("Gathering_0008", MAX_MEMBER_SETTING[index].ToString()));
        }
        DialogBase dialog = DrumrollDialog.Create(
            textList, 
            selectIndex,
            null,
            null,
            OnSelectMember,
            Data.SystemText.Get("Gathering_0039"));
        OnDrumUICommonSetting(dialog);
    }

	private void OnSelectMember(int index)
	{
		_rule.MaxMember = MAX_MEMBER_SETTING[index];
		_rule.SaveToPlayerPrefs();
	}

    /// <summary>
    /// Hides the setup dialog while a drumroll is open. When the drumroll starts to close, the
    /// setup dialog comes back and Refresh redraws its labels from _rule.
    /// </summary>
    private void OnDrumUICommonSetting(DialogBase drumDialog)
    {
        _dialog.SetDisp(false);
        drumDialog.ResetBackViewAlpha();
        drumDialog.OnCloseStart = () =>
        {
            drumDialog.InactiveBackView();
            _dialog.ReOpen(true);
            Refresh();
        };
    }

    /// <summary>
    /// After the first run, each change plays the matching on or off sound and saves the rule.
    /// </summary>
    private void OnClickOwnerEntryBattle()
	{
		_rule.IsOwnerEntryBattle = _ownerEntryBattleToggle.value;
		if (!_ownerEntryBattleToggleFirstCall)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(_ownerEntryBattleToggle.value ? Se.TYPE.SYS_BTN_SWITCH_ON : Se.TYPE.SYS_BTN_SWITCH_OFF);
			_rule.SaveToPlayerPrefs();
		}
		_ownerEntryBattleToggleFirstCall = false;
	}

	private void OnClickIsEntryDeckOnlyButton()
	{
		_rule.IsEntryDeckOnly = _isEntryDeckOnlyToggle.value;
		if (!_isEntryDeckOnlyToggleFirstCall)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(_isEntryDeckOnlyToggle.value ? Se.TYPE.SYS_BTN_SWITCH_ON : Se.TYPE.SYS_BTN_SWITCH_OFF);
			_rule.SaveToPlayerPrefs();
		}
		_isEntryDeckOnlyToggleFirstCall = false;
	}

	/// <summary>
	/// 観戦設定
	/// </summary>
	void OnClickWatchChangeButton()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        List<string> textList = new List<string>();
        SystemText systemText = Data.SystemText;
        // Row i matches WatchSetting value i + 1, so these three texts must stay in the enum's
        // numeric order. Refresh shows the same text for each value.
        textList.Add(systemText.Get("Gathering_0015"));
        textList.Add(systemText.Get("Gathering_0016"));
        textList.Add(systemText.Get("Gathering_0017"));
        DialogBase dialog = DrumrollDialog.Create(
            textList,
            (int)_rule.WatchSetting - 1,
            null,
            null,
            OnDecideWatchSetting,
            Data.SystemText.Get("Gathering_0042"));
        OnDrumUICommonSetting(dialog);
    }
	private void OnDecideWatchSetting(int index)
	{
		_rule.WatchSetting = (GatheringRule.eWatchSetting)(index + 1);
		_rule.SaveToPlayerPrefs();
	}

	/// <summary>
	/// ギャザの指定時間クリック
	/// </summary>
	private void OnClickBattleHourChangeButton()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		List<string> textList = new List<string>();
		int index = 0;
		int count = 0;
		foreach (var value in BATTLE_HOUR_SETTING)
		{
			textList.Add(Data.SystemText.Get("Gathering_0013", value.ToString()));
			// If no value matches the current hours, the picker starts at row 0.
			if (value == _rule.BattleTimeHour)
			{
				index = count;
			}
			count++;
		}

        DialogBase dialog = DrumrollDialog.Create(
            textList, 
            index,
            null,
            null,
            OnDecideBattleHour,
            Data.SystemText.Get("Gathering_0041"));
        OnDrumUICommonSetting(dialog);
    }

	private void OnDecideBattleHour(int index)
	{
		_rule.BattleTimeHour = BATTLE_HOUR_SETTING[index];
		_rule.SaveToPlayerPrefs();
	}

	/// <summary>
	/// Under 60 the text shows minutes. Otherwise it shows whole hours by integer division, so 120
	/// gives 2 and 1440 gives 24.
	/// </summary>
	private static string GetDeckEntryTimeText(int minute)
	{
		if (minute < 60)
		{
			return Data.SystemText.Get("Gathering_0010", minute.ToString());
		}
		else
		{
			return Data.SystemText.Get("Gathering_0011", (minute / 60).ToString());
		}
	}

	/// <summary>
	/// ギャザの開始時間クリック
	/// </summary>
	private void OnClickBattleStartHourChangeButton()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		List<string> textList = new List<string>();
		int index = 0;
		int count = 0;
		foreach (var value in BATTLE_START_MINUTE_SETTING)
		{
			textList.Add(GetDeckEntryTimeText(value));
			// If no value matches the current entry time, the picker starts at row 0.
			if (value == _rule.DeckEntryTimeMinute)
			{
				index = count;
			}
			count++;
		}

        DialogBase dialog = DrumrollDialog.Create(
            textList, 
            index,
            null,
            null,
            OnDecideBattleStartHour,
            Data.SystemText.Get("Gathering_0040"));
        OnDrumUICommonSetting(dialog);
    }

	private void OnDecideBattleStartHour(int index)
	{
		_rule.DeckEntryTimeMinute = BATTLE_START_MINUTE_SETTING[index];
		_rule.SaveToPlayerPrefs();
	}

	private void Refresh()
	{
		SystemText systemText = Data.SystemText;
		_typeLabel.text = _rule.GetGatheringTypeString();
		_maxMemberLabel.text = systemText.Get("Gathering_0008", _rule.MaxMember.ToString());
		_battleStyleLabel.text = RoomRuleSetting.GetWinTypeString(_rule.BattleParameterInstance.Rule);
		_formatLabel.text = FormatBehaviorManager.GetFormatName(_rule.BattleParameterInstance.DeckFormat);
		_ownerEntryBattleToggle.value = _rule.IsOwnerEntryBattle;
		_battleHourLabel.text = systemText.Get("Gathering_0013", _rule.BattleTimeHour.ToString());
        _isEntryDeckOnlyToggle.value = _rule.IsEntryDeckOnly;
		_battleStartTimeLabel.text = GetDeckEntryTimeText(_rule.DeckEntryTimeMinute);
		// Tournaments hide the entry-deck-only and time-limit sections. Reposition runs after
		// those changes so the grid closes the gaps they leave.
		_isEntryDeckOnlyObjectRoot.SetActive(!_rule.IsTournament);
		_timeLimitObjectRoot.SetActive(!_rule.IsTournament);
		_ruleCategoryGrid.Reposition();

		// A value outside these three cases leaves the watch label unchanged.
		switch (_rule.WatchSetting)
		{
		case GatheringRule.eWatchSetting.ALL_MEMBER:
			_watchLabel.text = systemText.Get("Gathering_0016");
			break;

		case GatheringRule.eWatchSetting.NONE:
			_watchLabel.text = systemText.Get("Gathering_0017");
			break;

		case GatheringRule.eWatchSetting.OWNER_ONLY:
			_watchLabel.text = systemText.Get("Gathering_0015");
			break;
		}
	}

	private void CreateGathering()
	{
		// トーナメントの場合はこの値を必ず1にする
		// 1でのみJoin可能
		if (_rule.IsTournament)
		{
			_rule.IsEntryDeckOnly = true;
		}

		OnDecideRule.Call(_rule);
	}
}
}
