/*
 * Runs the dialog where the player picks a text language and a voice language, then applies the
 * choice. Create puts the prefab inside a dialog, and CreateSwitchLanguageDialog loads the saved
 * choices into _selectTextLanguage and _selectVoiceLanguage and wires the confirm button. The two
 * drumroll dialogs edit those fields and reopen the main dialog. On confirm, an unchanged choice
 * only runs the same-choice callback unless a confirmation is forced. Otherwise a second dialog
 * confirms, the choice is saved, framework settings, resource paths and data are reinitialised,
 * and decideCallback runs.
 */
using Cute;
using UnityEngine;
using Wizard;
using System;
using System.Collections.Generic;

public class SwitchLanguage : MonoBehaviour
{

#region constant
	private const int DEFAULT_INDEX = 0;
#endregion

#region field
	[SerializeField] private UILabel _labelSelectTextLanguage = null;
	[SerializeField] private UILabel _labelSelectVoiceLanguage = null;

    private readonly List<string> _languageTextList = new List<string>();
	private readonly List<string> _languageKeyList = new List<string>();
	private readonly List<string> _languageTextListVoice = new List<string>();
	private int _currentTextIndex = 0;
	private int _currentVoiceIndex = 0;
	private string _selectTextLanguage = "";
	private string _selectVoiceLanguage = "";

	/// <summary>
	/// Voice choices for each text language, with the first entry as the default; each text
	/// language listed offers only the Chs voice.
	/// </summary>
	private static readonly Dictionary<string, string[]> _dictTableVoiceLanguage = new Dictionary<string, string[]> {
		{ Global.LANG_TYPE.Chs.ToString(), new string[] { Global.LANG_TYPE.Chs.ToString() } },
		{ Global.LANG_TYPE.Cht.ToString(), new string[] { Global.LANG_TYPE.Chs.ToString() } },
		{ Global.LANG_TYPE.Kor.ToString(), new string[] { Global.LANG_TYPE.Chs.ToString() } }
	};
	/// <summary>
	/// SystemText key that labels each text/voice pair, read by GetVoiceLanguageViewText.
	/// </summary>
	private readonly Dictionary<string, Dictionary<string, string>> _dictTableVoiceLanguageViewText = new Dictionary<string, Dictionary<string, string>> {
		{ Global.LANG_TYPE.Kor.ToString(), new Dictionary<string, string> { { Global.LANG_TYPE.Chs.ToString(), "System_Chs_Jpn" } } },
		{ Global.LANG_TYPE.Chs.ToString(), new Dictionary<string, string> { { Global.LANG_TYPE.Chs.ToString(), "System_Chs_Jpn" } } },
		{ Global.LANG_TYPE.Cht.ToString(), new Dictionary<string, string> { { Global.LANG_TYPE.Chs.ToString(), "System_Cht_Jpn" } } }
	};

	private DialogBase _switchLanguageDialog;
#endregion

	public static void Create(bool isForceConfirmDialog, Action decideCallback, Action decideCallbackWhenSameChoice = null)
	{
		var switchLanguage = Instantiate(UIManager.GetInstance().SwitchLanguagePrefab);
		var dialogBase = UIManager.GetInstance().CreateDialogClose(false);
		dialogBase.SetObj(switchLanguage.gameObject);
		switchLanguage.CreateSwitchLanguageDialog(dialogBase, isForceConfirmDialog, decideCallback, decideCallbackWhenSameChoice);
	}

	/// <summary>
	/// "Cht" gives "Chs"; a text language missing from the table falls back to
	/// SystemDefine._languagePref.
	/// </summary>
	public static string GetDefaultVoiceLanguage(string languageKey)
	{
		if (_dictTableVoiceLanguage.ContainsKey(languageKey)) {
				return _dictTableVoiceLanguage[languageKey][DEFAULT_INDEX];
		}
		else {
			return Wizard.SystemDefine._languagePref;
		}
	}

	public void CreateSwitchLanguageDialog(DialogBase dialog, bool isForceConfirmDialog, Action decideCallback, Action decideCallbackWhenSameChoice = null)
	{
		var systemText = Wizard.Data.SystemText;

 		_switchLanguageDialog = dialog;
		_switchLanguageDialog.SetSize(DialogBase.Size.M);
		_switchLanguageDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
		_switchLanguageDialog.SetButtonText(systemText.Get("Common_0004"));

		_switchLanguageDialog.SetTitleLabel(systemText.Get("Dia_Language_003_Title"));

		// 言語情報設定
		_languageKeyList.Clear();
		_languageTextList.Clear();

		foreach (var lang in Global.LanguagePropList) {
			_languageKeyList.Add(lang.LangType);
			_languageTextList.Add(lang.DisplayName);
		}
		_selectTextLanguage = Cute.Toolbox.SavedataManager.GetString("LANG_SETTING", Wizard.SystemDefine._languagePref);
		// With no saved voice, the default follows the saved text language.
		_selectVoiceLanguage = Cute.Toolbox.SavedataManager.GetString("LANG_SOUND_SETTING", GetDefaultVoiceLanguage(_selectTextLanguage));

		UpdateSelectLanguageLabel();

		_switchLanguageDialog.SetButtonDelegate(() =>
		{
			// Nothing changed and no forced confirmation: first setup is marked done and the
			// confirm dialog is skipped.
			if (IsSameCurrentLanguage() && !isForceConfirmDialog)
			{
				Cute.Toolbox.SavedataManager.SetString("LANG_FIRST_SET", "1");
				decideCallbackWhenSameChoice.Call();
				return;
			}

			var dialogBase = UIManager.GetInstance().CreateDialogClose(false);
			dialogBase.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialogBase.SetTitleLabel(systemText.Get("System_0040"));

			var textLanguageViewText = GetTextLanguageViewText(_selectTextLanguage);
			var voiceLanguageViewText = GetVoiceLanguageViewText(_selectTextLanguage, _selectVoiceLanguage);

			// System_0041 receives the text language name as {0} and the voice name as {1}.
			dialogBase.SetText(string.Format(systemText.Get("System_0041"), textLanguageViewText, voiceLanguageViewText));
			dialogBase.SetButtonText(systemText.Get("Common_0004"));
			dialogBase.SetButtonDelegate(() =>
			{
				// Every language setting is saved before the reinitialisation calls below run.
				Cute.Toolbox.SavedataManager.SetString("LANG_SETTING", _selectTextLanguage);
				// Set FONT
				var language = Global.GetFontLangType(_selectTextLanguage);
				Cute.Toolbox.SavedataManager.SetString("LANG_FONT", language);
				Cute.CustomPreference.SetTextLanguage(Cute.Toolbox.SavedataManager.GetString("LANG_SETTING", Wizard.SystemDefine._languagePref));

				Cute.Toolbox.SavedataManager.SetString("LANG_SOUND_SETTING", _selectVoiceLanguage);
				Cute.CustomPreference.SetSoundLanguage(Cute.Toolbox.SavedataManager.GetString("LANG_SOUND_SETTING", Wizard.SystemDefine._languagePref));

				Cute.Toolbox.SavedataManager.SetString("LANG_FIRST_SET", "1");

				Wizard.ToolboxGame.SetUp.InitFrameWorkSettings();
				Cute.CustomPreference.createResourcePath();

				Wizard.Data.Initialize();
				Wizard.Data.SystemText.Initialize();

				// 再生する際に必要な情報なので、先に変更を保存しておく
				if (_selectTextLanguage != _selectVoiceLanguage)
				{
					Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.MOVIE_SUBTITLES, true);
				}
				else
				{
					Wizard.PlayerPrefsWrapper.SetBool(Wizard.PlayerPrefsWrapper.MOVIE_SUBTITLES, false);
				}

				decideCallback.Call();
			});
		});
	}

	/// <summary>
	/// Hides the main dialog and opens a drumroll of display names, starting at index 0 when the
	/// current language isn't listed. Scrolling only updates _currentTextIndex, and confirm commits
	/// it. Confirm also resets the voice to the default for the new text language, because the
	/// voice choices depend on it; cancel reopens the main dialog with nothing changed.
	/// </summary>
	public void CreateSwitchTextLanguageDialog()
	{
		_switchLanguageDialog.SetDisp(false);

		_currentTextIndex = _languageKeyList.FindIndex(k => k == _selectTextLanguage);
		if (_currentTextIndex == -1)
		{
			_currentTextIndex = DEFAULT_INDEX;
		}

		var dia = Wizard.DrumrollDialog.Create(_languageTextList, _currentTextIndex, onSelectTextLanguage);

		var systemText = Wizard.Data.SystemText;
		dia.SetTitleLabel(systemText.Get("Dia_Language_001_Text_Title"));
		dia.SetButtonText(systemText.Get("Common_0004"));
		dia.ResetBackViewAlpha();
		dia.onPushButton1 = () => {
			_selectTextLanguage = _languageKeyList[_currentTextIndex];
			_selectVoiceLanguage = GetDefaultVoiceLanguage(_selectTextLanguage);
			UpdateSelectLanguageLabel();
			_switchLanguageDialog.ReOpen(true);
			dia.InactiveBackView();
		};
		dia.onCloseWithoutSelect = () => {
			_switchLanguageDialog.ReOpen(true);
			dia.InactiveBackView();
		};
	}

	private void onSelectTextLanguage(int index) {
		_currentTextIndex = index;
	}

	/// <summary>
	/// Lists the voices allowed for the selected text language and starts on the current voice, or
	/// on index 0 if it isn't listed. The table is indexed directly here, so the selected text
	/// language must be one of its keys.
	/// </summary>
	public void CreateSwitchVoiceLanguageDialog()
	{
		_switchLanguageDialog.SetDisp(false);

		var tableVoiceLanguage = _dictTableVoiceLanguage[_selectTextLanguage];
		_currentVoiceIndex = DEFAULT_INDEX;
		_languageTextListVoice.Clear();
		for (var i = 0; i < tableVoiceLanguage.Length; i++) {
				var voiceLanguage = tableVoiceLanguage[i];
				_languageTextListVoice.Add(GetVoiceLanguageViewText(_selectTextLanguage, voiceLanguage));
				if (_selectVoiceLanguage == voiceLanguage) {
						_currentVoiceIndex = i;
				}
		}

		var dia = Wizard.DrumrollDialog.Create(_languageTextListVoice, _currentVoiceIndex, onSelectVoiceLanguage);

		var systemText = Wizard.Data.SystemText;
		dia.SetTitleLabel(systemText.Get("Dia_Language_002_Voice_Title"));
		dia.SetButtonText(systemText.Get("Common_0004"));
		dia.ResetBackViewAlpha();
		dia.onPushButton1 = () => {
			_selectVoiceLanguage = _dictTableVoiceLanguage[_selectTextLanguage][_currentVoiceIndex];
			UpdateSelectLanguageLabel();
			_switchLanguageDialog.ReOpen(true);
			dia.InactiveBackView();
		};
		dia.onCloseWithoutSelect = () => {
			_switchLanguageDialog.ReOpen(true);
			dia.InactiveBackView();
		};
	}

	private void onSelectVoiceLanguage(int index) {
		_currentVoiceIndex = index;
	}

	private void UpdateSelectLanguageLabel()
	{
		_labelSelectTextLanguage.text = GetTextLanguageViewText(_selectTextLanguage);
		_labelSelectVoiceLanguage.text = GetVoiceLanguageViewText(_selectTextLanguage, _selectVoiceLanguage);
	}

	/// <summary>
	/// Returns an empty string for an unsupported key.
	/// </summary>
	private string GetTextLanguageViewText(string key)
	{
		var textLanguageViewText = string.Empty;
		if (Global.IsSupportedLanguageType(key))
		{
			textLanguageViewText = Global.GetDisplayLanguage(key);
		}

		return textLanguageViewText;
	}

	/// <summary>
	/// Returns empty when the pair has no entry, and the assert then reports the pair as
	/// "text:voice".
	/// </summary>
	private string GetVoiceLanguageViewText(string textKey, string voiceKey)
	{
		var voiceLanguageViewText = string.Empty;
		if (_dictTableVoiceLanguageViewText.ContainsKey(textKey) && _dictTableVoiceLanguageViewText[textKey].ContainsKey(voiceKey))
		{
			voiceLanguageViewText = Wizard.Data.SystemText.Get(_dictTableVoiceLanguageViewText[textKey][voiceKey]);
		}
		Debug.Assert(voiceLanguageViewText != string.Empty, textKey + ":" + voiceKey);
			
		return voiceLanguageViewText;
	}

	/// <summary>
	/// True only when both selections equal the saved values; each saved value defaults to
	/// SystemDefine._languagePref.
	/// </summary>
	private bool IsSameCurrentLanguage()
	{
		var textLanguage = Cute.Toolbox.SavedataManager.GetString("LANG_SETTING", Wizard.SystemDefine._languagePref);
		var voiceLanguage = Cute.Toolbox.SavedataManager.GetString("LANG_SOUND_SETTING", Wizard.SystemDefine._languagePref);
		if (_selectTextLanguage == textLanguage && _selectVoiceLanguage == voiceLanguage)
		{
			return true;
		}
		return false;
	}
}
