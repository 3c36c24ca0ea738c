/*
 * Drives the main view of the profile page. It shows the player's emblem, degree, country and
 * name, and lets the player change each one through a selection or input dialog. Each dialog
 * starts a network task, and only the success callback writes the new value into PlayerStaticData
 * and redraws the widget. Create must run before Init, because Init ends up calling Unlock on the
 * owner that Create stores. Each of the three selection modules is cloned from a serialized prefab
 * and filled from master data. An _isChanging flag decides whether closing the dialog resyncs the
 * selection or leaves that to the pending request's callback.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Cute;
using Wizard.UI.Dialog.ImageSelection;

namespace Wizard.UI.Profile
{
	/// <summary>
	/// Page whose visibility is driven by the owning ProfileUI: ActivatePage and DeactivatePage
	/// only swap the panel depth and fade the alpha tween.
	/// </summary>
	public class MainPage : Page
	{
		/// <summary>
		/// ランキングリストのテクスチャ名
		/// </summary>
		private const string RANK_LIST_TEX_NAME = "list_rank";

		/// <summary>パネル</summary>
		[SerializeField]
		private UIPanel _panel;
		/// <summary>Alpha Tween</summary>
		[SerializeField]
		private TweenAlpha _tweenAlpha;
		/// <summary>称号の画像</summary>
		[SerializeField]
		private UITexture _tex_emblem;
		/// <summary>国の画像</summary>
		[SerializeField]
		private UITexture _tex_country;
		/// <summary>公式印の画像</summary>
		[SerializeField]
		private UISprite _officialUserIconSprite;
		/// <summary>プレイヤー名見出し</summary>
		[SerializeField]
		private UILabel _label_headline_userName;
		/// <summary>プレイヤー名</summary>
		[SerializeField]
		private UILabel _label_userName;
		/// <summary>称号見出し</summary>
		[SerializeField]
		private UILabel _label_headline_degree;
		/// <summary>称号の画像</summary>
		[SerializeField]
		private UITexture _tex_degree;
		/// <summary>総勝利数見出し</summary>
		[SerializeField]
		private UILabel _label_headline_winNum;
		/// <summary>総勝利数</summary>
		[SerializeField]
		private UILabel _label_winNum;
		/// <summary>ランキングを見るボタン</summary>
		[SerializeField]
		private GameObject _obj_rankingBtn;
		/// <summary>ランキングを見るボタン ラベル</summary>
		[SerializeField]
		private UILabel _label_rankingBtn;
		/// <summary>UID見出し</summary>
		[SerializeField]
		private UILabel _label_headline_userId;
		/// <summary>UID</summary>
		[SerializeField]
		private UILabel _label_userId;
		/// <summary>UIDコピーボタン</summary>
		[SerializeField]
		private GameObject _obj_userIdCopyBtn;
		/// <summary>UIDコピーボタン ラベル</summary>
		[SerializeField]
		private UILabel _label_userIdCopyBtn;
		/// <summary>ネーム編集ボタン</summary>
		[SerializeField]
		private GameObject _obj_userNameChangeBtn;
		/// <summary>ネーム編集ボタン ラベル</summary>
		[SerializeField]
		private UILabel _label_userNameChangeBtn;
		/// <summary>称号編集ボタン</summary>
		[SerializeField]
		private GameObject _obj_degreeChangeBtn;
		/// <summary>称号編集ボタン ラベル</summary>
		[SerializeField]
		private UILabel _label_degreeChangeBtn;
		/// <summary>称号編集ボタン</summary>
		[SerializeField]
		private GameObject _obj_emblemChangeBtn;
		/// <summary>称号編集ボタン ラベル</summary>
		[SerializeField]
		private UILabel _label_emblemChangeBtn;
		/// <summary>国編集ボタン</summary>
		[SerializeField]
		private GameObject _obj_countryChangeBtn;
		/// <summary>国編集ボタン ラベル</summary>
		[SerializeField]
		private UILabel _label_countryChangeBtn;
		/// <summary>ランキングリストボタン</summary>
		[SerializeField]
		private GameObject _obj_rankListBtn;
		/// <summary>ランキングリストボタン ラベル</summary>
		[SerializeField]
		private UILabel _label_rankListBtn;
		/// <summary>マスターメニューボタン Near</summary>
		[SerializeField]
		private GameObject _obj_masterMenuBtn_notOpened;
		/// <summary>マスターメニューボタン ラベル Near</summary>
		[SerializeField]
		private UILabel _label_masterMenuBtn_notOpened;
		/// <summary>マスターメニューボタン Far</summary>
		[SerializeField]
		private GameObject _obj_masterMenuBtn;
		/// <summary>マスターメニューボタン ラベル Far</summary>
		[SerializeField]
		private UILabel _label_masterMenuBtn;
		/// <summary>フォーマットメニュー</summary>
		[SerializeField]
		private FormatMenu[] _formatMenu = new FormatMenu[2];
		/// <summary>ランキングリストのテクスチャ</summary>
		[SerializeField]
		private UITexture _texRankList;
		/// <summary>
		/// Prefab for the emblem picker; CreateEmblemSelection clones it as a child and works on
		/// the clone, never on this instance.
		/// </summary>
		[SerializeField]
		private FilteringImageSelection _partsEmblemSelection;
		/// <summary>
		/// Prefab for the degree picker, cloned by CreateDegreeSelection.
		/// </summary>
		[SerializeField]
		private FilteringImageSelection _partsDegreeSelection;
		/// <summary>
		/// Prefab for the country picker, cloned by CreateCountrySelection.
		/// </summary>
		[SerializeField]
		private ImageSelection _partsCountrySelection;
		/// <summary>
		/// Master menu sub-view; it receives the owner in Create and is opened by
		/// OnClickMasterMenuBtn.
		/// </summary>
		[SerializeField]
		private MasterMenu _masterMenu;

		/// <summary>
		/// Owning ProfileUI, null until Create runs; Init, the page activation methods and the
		/// master menu button all dereference it.
		/// </summary>
		private ProfileUI _mainScript;
		/// <summary>
		/// Live emblem picker clone, null until CreateEmblemSelection; ResetImageSelection and
		/// IsDuringResetImageSelection touch all three clones, so all three must exist first.
		/// </summary>
		private FilteringImageSelection _emblemSelection;
		private FilteringImageSelection _degreeSelection;
		private ImageSelection _countrySelection;
		/// <summary>
		/// Name typed in the name dialog, kept after the OK press so the asynchronous success
		/// callbacks can commit and display it.
		/// </summary>
		private string _tmpUserName;
		/// <summary>
		/// Name before the current edit; OnOfficialUserDisplaySuccess compares it with the stored
		/// name to pick its message.
		/// </summary>
		private string _oldUserName;
		/// <summary>
		/// Toggle state from the name dialog, captured only for official users;
		/// CheckOfficialDisplayUpdate ignores it for everyone else.
		/// </summary>
		private bool _tmpOfficialFlgDisplay;
		/// <summary>
		/// True from the moment an update request is started until its success or error callback
		/// runs, so the dialog's close handler skips its own resync.
		/// </summary>
		private bool _isChangingEmblem = false;
		private bool _isChangingDegree = false;
		private bool _isChangingCountry = false;

		/// <summary>
		/// 作成
		/// </summary>
		public void Create(ProfileUI mainScript)
		{
			// The owner is stored before the master menu gets it, and before Init can call Unlock
			// on it.
			_mainScript = mainScript;
			_masterMenu.Create(_mainScript);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init(ProfileTask profileTask)
		{
			// Loads the rank list texture, unlocks the owner and initialises the format menus
			// before the master menu is initialised.
			ApplyRankListTextureAndFormatMenu();
			_masterMenu.Init();
		}

		/// <summary>
		/// 最終処理
		/// </summary>
		/// <returns></returns>
		public IEnumerator Final()
		{
			// Yields a single frame and does nothing else.
			yield return null;
		}

		/// <summary>
		/// 各種ImageSelectionを初期化
		/// </summary>
		private void ResetImageSelection()
		{
			// The three resets run as coroutines on the UIManager rather than on this page, so
			// they proceed side by side; poll IsDuringResetImageSelection to learn when all have
			// finished.
			var mgr = UIManager.GetInstance();
			mgr.StartCoroutine(_emblemSelection.Reset());
			mgr.StartCoroutine(_degreeSelection.Reset());
			mgr.StartCoroutine(_countrySelection.Reset());
		}

		/// <summary>
		/// 各種ImageSelectionを初期化中かどうかを判別
		/// </summary>
		private bool IsDuringResetImageSelection()
		{
			// True while at least one of the three pickers is still resetting.
			return _emblemSelection.IsDuringReset || _degreeSelection.IsDuringReset || _countrySelection.IsDuringReset;
		}

		/// <summary>
		/// 称号の画像を変更するボタンを表示するために必要な称号選択モジュールを作成する
		/// </summary>
		private void CreateEmblemSelection()
		{
			// Cloned under this page and hidden at once; the picker stays hidden until a dialog
			// hosts it.
			_emblemSelection = NGUITools.AddChild(gameObject, _partsEmblemSelection.gameObject).GetComponent<FilteringImageSelection>();
			_emblemSelection.gameObject.SetActive(false);
		}

		/// <summary>
		/// 称号の画像を変更するボタンを表示するために必要な称号選択モジュールを初期化する
		/// </summary>
		private void InitEmblemSelection()
		{
			var resMgr = Toolbox.ResourcesManager;
			// Only acquired emblems are listed, so an unacquired emblem can never be picked here.
			var acquiredEmblemList = Data.Master.EmblemMgr.GetList().Where(emblem => emblem.IsAcquired).ToList();
			// Categories are sorted by Id so the series appear in a stable order.
			var emblemCategoryList = Data.Master.EmblemCategoryIdDic.Values.OrderBy(category => category.Id).ToList();

			// Capacities come from the item and category counts computed above.
			_emblemSelection.Initialize(acquiredEmblemList.Count, emblemCategoryList.Count);
			for (int i = 0, max = emblemCategoryList.Count; i < max; i++)
			{
				var emblemCategory = emblemCategoryList[i];
				// Registers each category as a series; the items added below carry these category
				// ids.
				_emblemSelection.AddSeries(emblemCategory.Id, emblemCategory.Name);
			}

			for (int i = 0, max = acquiredEmblemList.Count; i < max; i++)
			{
				var emblem = acquiredEmblemList[i];
				var key = emblem._id.ToString();
				// The two asset paths differ only in their final flag. The closures capture the
				// loop-local emblem, so each item reads its own IsNew flag and clears its own id.
				_emblemSelection.AddItem(key, emblem._categoryId, true, resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.Emblem_M, false), resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.Emblem_M, true), false, emblem._name, null, () => emblem.IsNew, () => { Data.Master.EmblemMgr.UnsetNew(emblem._id); }, false, false);
			}
			// Preselects the emblem currently stored for the player.
			_emblemSelection.SelectItemWithKey(PlayerStaticData.UserEmblemID.ToString());
		}

		/// <summary>
		/// 称号の画像を変更するボタンを表示するために必要な称号選択モジュールを作成する
		/// </summary>
		private void CreateDegreeSelection()
		{
			_degreeSelection = NGUITools.AddChild(gameObject, _partsDegreeSelection.gameObject).GetComponent<FilteringImageSelection>();
			_degreeSelection.gameObject.SetActive(false);
		}

		/// <summary>
		/// 称号の画像を変更するボタンを表示するために必要な称号選択モジュールを初期化する
		/// </summary>
		private void InitDegreeSelection()
		{
			var resMgr = Toolbox.ResourcesManager;
			// Capacity below uses the full degree count; skipped degrees only leave it partly
			// used.
			var allList = Data.Master.DegreeMgr.GetList();
			var degreeCategoryList = Data.Master.DegreeCategoryIdDic.Values.OrderBy(category => category.Id).ToList();

			_degreeSelection.Initialize(allList.Count, degreeCategoryList.Count);
			for (int i = 0, max = degreeCategoryList.Count; i < max; i++)
			{
				var degreeCategory = degreeCategoryList[i];
				_degreeSelection.AddSeries(degreeCategory.Id, degreeCategory.Name);
			}

			for (int i = 0, max = allList.Count; i < max; i++)
			{
				var degree = allList[i];
				var isAcquired = degree.IsAcquired;
				// A special degree is listed only once acquired. An unacquired normal degree still
				// appears, but locked, through the else branch below.
				if (degree._isSpecial && !isAcquired)
					continue;
				// Degrees not enabled in the current language are never listed, whether acquired
				// or not.
				if (!degree.IsEnableInCurrentLanguage)
					continue;
				var key = degree._id.ToString();
				// Built once per degree and shared by both AddItem branches.
				var getIsNewFunc = new Func<bool>(() => degree.IsNew);
				var unsetNewAction = new Action(() => { Data.Master.DegreeMgr.UnsetNew(degree._id); });
				if (isAcquired)
				{
					_degreeSelection.AddItem(key, degree._categoryId, true, resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.Degree_S, false), resMgr.GetAssetTypePath(key, ResourcesManager.AssetLoadPathType.Degree_S, true), false, degree._name, null, getIsNewFunc, unsetNewAction, true, false);
				}
				else
				{
					// Locked entry: no image paths, the flag before the name is true, and the
					// entry carries the Profile_0030 text as its description line.
					_degreeSelection.AddItem(key, degree._categoryId, false, null, null, true, degree._name, new string[] { Data.SystemText.Get("Profile_0030") }, getIsNewFunc, unsetNewAction, true, false);
				}
			}
			// Preselects the player's current degree; OnCloseDegreeSelection repeats this to
			// discard unconfirmed picks.
			_degreeSelection.SelectItemWithKey(PlayerStaticData.UserDegreeID.ToString());
		}

		/// <summary>
		/// 国の画像を変更するボタンを表示するために必要な称号選択モジュールを作成する
		/// </summary>
		private void CreateCountrySelection()
		{
			_countrySelection = NGUITools.AddChild(gameObject, _partsCountrySelection.gameObject).GetComponent<ImageSelection>();
			_countrySelection.Create(0);//0は1ページ固定であることを示す
			_countrySelection.gameObject.SetActive(false);
		}

		/// <summary>
		/// 国の画像を変更するボタンを表示するために必要な称号選択モジュールを初期化する
		/// </summary>
		private void InitCountrySelection()
		{
			var resMgr = Toolbox.ResourcesManager;
			// Before the loop, an entry with an empty key is added as the first item. It is
			// grouped under the first country's category text, or under null when the list is
			// empty, and it stands for having no country set.
			var countryList = Data.Master.CountryList;

			//リストは1ページに収める
			_countrySelection.AddItem("", countryList.Count > 0 ? countryList[0]._categoryText : null, true, null, null, null, true, "", new string[] { Data.SystemText.Get("Profile_0017") }, null, null);

			for (int i = 0; i < countryList.Count; i++)
			{
				var country = countryList[i];
				var key = country._countryId;
				var assetType = ResourcesManager.AssetLoadPathType.Country_M;
				// The country id serves as both the selection key and the asset name.
				_countrySelection.AddItem(key, country._categoryText, true, null, resMgr.GetAssetTypePath(key, assetType, false), resMgr.GetAssetTypePath(key, assetType, true), false, "", null, null, null);
			}

			// SelectItemWithKey returns the page holding the stored country; that page is then
			// shown and loaded.
			var pageNum = _countrySelection.SelectItemWithKey(PlayerStaticData.UserCountryCode);
			_countrySelection.SetDisplayPage(pageNum);
			_countrySelection.LoadDisplayPage();
		}

		/// <summary>
		/// ファイルから称号の画像を読み込んで表示する
		/// </summary>
		private void SetUserEmblem()
		{
			PlayerStaticData.AttachUserEmblemTexture(_tex_emblem, PlayerStaticData.EmblemTexSize.M);
		}

		/// <summary>
		/// ファイルから称号の画像を読み込んで表示する
		/// </summary>
		private void SetUserDegree()
		{
			PlayerStaticData.AttachUserDegreeTexture(_tex_degree, PlayerStaticData.DegreeTexSize.S);
		}

		/// <summary>
		/// ファイルから国の画像を読み込んで表示する
		/// </summary>
		private void SetUserCountry()
		{
			PlayerStaticData.AttachUserCountryTexture(_tex_country, PlayerStaticData.CountryTexSize.M);
		}

		/// <summary>
		/// ユーザー名を画面表示に更新する
		/// </summary>
		private void SetUserName()
		{
			_label_userName.text = PlayerStaticData.UserName;
		}

		/// <summary>
		/// ランキングを見るボタンを押したときの処理
		/// </summary>
		private void OnClickRankingBtn(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.Ranking, null, null);
		}

		/// <summary>
		/// 称号編集ボタンを押したときの処理
		/// </summary>
		private void OnClickChangeEmblemBtn(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			// Cleared on every open so that a flag left from an earlier dialog cannot suppress
			// this dialog's close resync.
			_isChangingEmblem = false;
			var selectionDialog = DialogBase.CreateFilteringImageSelectionDialog(_emblemSelection, "Profile_0004", DialogBase.Size.XL, false, false);
			// On OK, a key that does not parse as a long makes the handler return without a
			// request. A request is sent only when the key differs from the stored id in string
			// form.
			selectionDialog.onPushButton1 += () =>
			{
				long newEmblemId;
				var selectedItemStr = _emblemSelection.GetSelectedItemKey();
				if (!long.TryParse(selectedItemStr, out newEmblemId))
					return;
				if (PlayerStaticData.UserEmblemID.ToString() != selectedItemStr)
				{
					var task = new EmblemUpdateTask();
					task.SetParameter(newEmblemId);
					// The request runs as a coroutine on this page; the success and error
					// callbacks each clear the flag and resync the picker.
					StartCoroutine(Toolbox.NetworkManager.Connect(task, OnSuccess_ChangeEmblem, null, OnError_ChangeEmblem, true, false, true, true));
					_isChangingEmblem = true;
				}
			};
			// If no request was started, closing resyncs the picker to the stored emblem;
			// otherwise the request's callback does it.
			selectionDialog.OnClose += () =>
			{
				if (!_isChangingEmblem)
					OnCloseEmblemSelection();
			};
		}

		/// <summary>
		/// 称号変更ダイアログを閉じたときの処理
		/// </summary>
		private void OnCloseEmblemSelection()
		{
			// Reselects the stored emblem, throwing away any pick that was not confirmed.
			_emblemSelection.SelectItemWithKey(PlayerStaticData.UserEmblemID.ToString());
		}

		/// <summary>
		/// 称号編集に成功したときの処理
		/// </summary>
		private void OnSuccess_ChangeEmblem(NetworkTask.ResultCode code)
		{
			_isChangingEmblem = false;
			long newEmblemId;
			// The new id is read back from the picker's current selection, not from the task; if
			// that key is not numeric, only the resync happens.
			if (!long.TryParse(_emblemSelection.GetSelectedItemKey(), out newEmblemId))
			{
				OnCloseEmblemSelection();
				return;
			}
			PlayerStaticData.UserEmblemID = newEmblemId;
			SetUserEmblem();
			OnCloseEmblemSelection();
		}

		/// <summary>
		/// 称号編集に失敗したときの処理
		/// </summary>
		private void OnError_ChangeEmblem(int code)
		{
			// On failure the stored id is unchanged, so the resync puts the picker back on the old
			// emblem.
			_isChangingEmblem = false;
			OnCloseEmblemSelection();
		}

		/// <summary>
		/// 国編集ボタンを押したときの処理
		/// </summary>
		private void OnClickChangeCountryBtn(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			_isChangingCountry = false;
			var selectionDialog = DialogBase.CreateImageSelectionDialog(_countrySelection, "Profile_0005", DialogBase.Size.M);
			selectionDialog.onPushButton1 += () =>
			{
				var selectedItemStr = _countrySelection.GetSelectedItemKey();
				// Keys are compared as strings. The inner check skips the request when both values
				// are null or empty, for example a stored null against the empty-key entry.
				if (PlayerStaticData.UserCountryCode != selectedItemStr)
				{
					if (!string.IsNullOrEmpty(PlayerStaticData.UserCountryCode) || !string.IsNullOrEmpty(selectedItemStr))
					{
						var task = new CountryCodeSetTask();
						task.SetParameter(selectedItemStr);
						StartCoroutine(Toolbox.NetworkManager.Connect(task, OnSuccess_ChangeCountry, null, OnError_ChangeCountry, true, false, true, true));
						_isChangingCountry = true;
					}
				}
			};
			selectionDialog.OnClose += () =>
			{
				if (!_isChangingCountry)
					OnCloseCountrySelection();
			};
		}

		/// <summary>
		/// 国変更ダイアログを閉じたときの処理
		/// </summary>
		private void OnCloseCountrySelection()
		{
			// Selects the stored country, shows its page and unloads every other page before
			// reloading the shown one.
			var ip = _countrySelection.SelectItemWithKey(PlayerStaticData.UserCountryCode);
			_countrySelection.SetDisplayPage(ip);
			_countrySelection.UnloadAllPageExceptDisplayPage();
			_countrySelection.LoadDisplayPage();
		}

		/// <summary>
		/// 国編集に成功したときの処理
		/// </summary>
		private void OnSuccess_ChangeCountry(NetworkTask.ResultCode code)
		{
			_isChangingCountry = false;
			// Stores the selected key as is, which is an empty string when the no-country entry
			// was chosen.
			PlayerStaticData.UserCountryCode = _countrySelection.GetSelectedItemKey();
			SetUserCountry();
			OnCloseCountrySelection();
		}

		/// <summary>
		/// 国編集に失敗したときの処理
		/// </summary>
		private void OnError_ChangeCountry(int code)
		{
			_isChangingCountry = false;
			OnCloseCountrySelection();
		}

		/// <summary>
		/// 称号編集ボタンを押したときの処理
		/// </summary>
		private void OnClickChangeDegreeBtn(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			_isChangingDegree = false;
			var selectionDialog = DialogBase.CreateFilteringImageSelectionDialog(_degreeSelection, "Profile_0006", DialogBase.Size.XL, false, false);
			selectionDialog.onPushButton1 += () =>
			{
				// The degree key is parsed as an int; a non-numeric key ends the handler without a
				// request.
				int newEmblemId;
				var selectedItemKey = _degreeSelection.GetSelectedItemKey();
				if (!int.TryParse(selectedItemKey, out newEmblemId))
					return;
				if (PlayerStaticData.UserDegreeID.ToString() != selectedItemKey)
				{
					var task = new DegreeUpdateTask();
					task.SetParameter(newEmblemId);
					StartCoroutine(Toolbox.NetworkManager.Connect(task, OnSuccess_ChangeDegree, null, OnError_ChangeDegree, true, false, true, true));
					_isChangingDegree = true;
				}
			};
			// Same close rule as the emblem dialog: the resync happens here only when no degree
			// request is pending.
			selectionDialog.OnClose += () =>
			{
				if (!_isChangingDegree)
					OnCloseDegreeSelection();
			};
		}

		/// <summary>
		/// 称号変更ダイアログを閉じたときの処理
		/// </summary>
		private void OnCloseDegreeSelection()
		{
			_degreeSelection.SelectItemWithKey(PlayerStaticData.UserDegreeID.ToString());
		}

		/// <summary>
		/// 称号編集に成功したときの処理
		/// </summary>
		private void OnSuccess_ChangeDegree(NetworkTask.ResultCode code)
		{
			_isChangingDegree = false;
			int newEmblemId;
			// As with emblems, the id is read back from the picker's current selection.
			if (!int.TryParse(_degreeSelection.GetSelectedItemKey(), out newEmblemId))
			{
				OnCloseDegreeSelection();
				return;
			}
			PlayerStaticData.UserDegreeID = newEmblemId;
			SetUserDegree();
			OnCloseDegreeSelection();
		}

		/// <summary>
		/// 称号編集に失敗したときの処理
		/// </summary>
		private void OnError_ChangeDegree(int code)
		{
			_isChangingDegree = false;
			OnCloseDegreeSelection();
		}

		private void OnClickChangeUserNameBtn(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			SystemText systemText = Data.SystemText;

			// The 12 passed here is the same number substituted into the Title_0024 bottom label.
			var dialog = InputDialog.Create(24, 12, UIInput.KeyboardType.Default);
			dialog.SetTitleLabel(systemText.Get("Profile_0007"));
			var inputDialog = dialog.InputDialog;
			inputDialog.InputAreaLabel = PlayerStaticData.UserName;
			inputDialog.TopLabelText = systemText.Get("Title_0002");
			inputDialog.BottomLabelText = systemText.Get("Title_0024", new string[] { 12.ToString() });
			// Official users also get the display toggle, seeded from the stored flag, and their
			// bottom label is replaced by Profile_0035.
			if (PlayerStaticData.IsOfficialUser)
			{
				inputDialog.EnableToggleDisplay = true;
				inputDialog.ToggleChecked = PlayerStaticData.IsOfficialUserDisplay;
				inputDialog.BottomLabelText = systemText.Get("Profile_0035");
			}

			dialog.onPushButton1 = (() =>
				{
					// The old name is recorded before any request so the official display callback
					// can tell whether the name changed in this edit.
					_oldUserName = PlayerStaticData.UserName;
					_tmpUserName = inputDialog.InputAreaLabel;

					if (PlayerStaticData.IsOfficialUser)
					{
						_tmpOfficialFlgDisplay = dialog.InputDialog.ToggleChecked;
					}

					// When the name changed, the nickname review runs first. A rejection shows an
					// OK dialog and returns, so neither the name request nor any official display
					// change is sent.
					if (PlayerStaticData.UserName != _tmpUserName)
					{

						if (!EnvSDK.instance.ReviewNickname(_tmpUserName, null, 0))
						{
							DialogBase confirm = UIManager.GetInstance().CreateDialogClose(false);
							confirm.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
							confirm.SetTitleLabel(Data.SystemText.Get("Nt_ChangeName_001"));
							confirm.SetText(Data.SystemText.Get("Nt_ChangeName_002"), false);
							confirm.SetTextAlignment(NGUIText.Alignment.Center);
							confirm.SetSize(DialogBase.Size.S);
							return;
						}

						NameUpdateTask task = new NameUpdateTask();
						task.SetParameter(_tmpUserName);
						// No error callback is passed, so on failure _tmpUserName stays unset in
						// PlayerStaticData.
						StartCoroutine(Toolbox.NetworkManager.Connect(task, OnSuccess_ChangeName, null, null, true, false, true, true));
					}
					else
					{
						//再取得しない
						CheckOfficialDisplayUpdate();
					}
				});
		}

		/// <summary>
		/// Returns true when it started an official mark display request. That request's success
		/// callback then shows the final message, so callers show their own only on false.
		/// </summary>
		private bool CheckOfficialDisplayUpdate()
		{
			if (PlayerStaticData.IsOfficialUser && PlayerStaticData.IsOfficialUserDisplay != _tmpOfficialFlgDisplay)
			{
				var task = new OfficialMarkDisplayTask();
				task.SetParameter(_tmpOfficialFlgDisplay);
				StartCoroutine(Toolbox.NetworkManager.Connect(task,
				                                              OnOfficialUserDisplaySuccess, null, null, true, false, true, true));

				return true;
			}

			return false;
		}

		private void OnSuccess_ChangeName(NetworkTask.ResultCode code)
		{
			// The name is committed only after the server accepts it.
			PlayerStaticData.UserName = _tmpUserName;

			SetUserName();

			// Example: an official user renames and flips the toggle. The name is saved, the
			// display request starts and returns true, and OnOfficialUserDisplaySuccess shows
			// Profile_0014 instead of this call.
			if (!CheckOfficialDisplayUpdate())
			{
				UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Profile_0014", new string[] { _tmpUserName }), "", null, "");
			}
		}

		private void OnOfficialUserDisplaySuccess(NetworkTask.ResultCode code)
		{
			// The flag is committed only on success, and the mark sprite follows it.
			PlayerStaticData.IsOfficialUserDisplay = _tmpOfficialFlgDisplay;

			_officialUserIconSprite.gameObject.SetActive(PlayerStaticData.IsOfficialUserDisplay);

			// After a successful rename the stored name no longer equals _oldUserName, so
			// Profile_0014 is shown; a toggle-only change shows Profile_0036.
			if (_oldUserName != PlayerStaticData.UserName)
			{
				UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Profile_0014", new string[] { _tmpUserName }), "", null, "");
			}
			else
			{
				UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Profile_0036"), "", null, "");
			}
		}

		/// <summary>
		/// ユーザーIDのCopyボタンを押したときの処理
		/// </summary>
		private void OnClickCopyUserIdBtn(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			// Copies the viewer id as decimal text, then confirms with Profile_0015.
			NativePluginWrapper.SetStringToClipboard(PlayerStaticData.UserViewerID.ToString());
			UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Profile_0015"), "", null, "");
		}

		/// <summary>
		/// ランキングリストボタンを押したときの処理
		/// </summary>
		private void OnClickRankListBtn(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			var rankListTexObj = _texRankList.gameObject;
			var rankListTexTrans = _texRankList.transform;
			// The texture's transform is saved before the dialog takes the object, and restored on
			// close so the next open starts from the same placement.
			TransformBackup backup = new TransformBackup();
			backup.Save(rankListTexTrans);

			SystemText systemText = Data.SystemText;
			var dialog = UIManager.GetInstance().CreateDialogClose(false);//ランキング表示時はダイアログを閉じられないように
			dialog.SetSize(DialogBase.Size.M);
			dialog.SetTitleLabel(systemText.Get("Profile_0012"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			// On close the texture object is restored and hidden again; the closure keeps the
			// backup alive until then.
			dialog.OnClose = new Action(() =>
				{
					backup.Restore(rankListTexTrans);
					rankListTexObj.SetActive(false);
				});
			dialog.SetObj(rankListTexObj, rankListTexTrans.localPosition);
			rankListTexObj.SetActive(true);
		}

		/// <summary>
		/// マスターメニューボタンを押したときの処理
		/// </summary>
		private void OnClickMasterMenuBtn(GameObject g)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

			// The menu opens only after the owner has fetched its info; otherwise only the
			// Profile_0024 notice is shown.
			if (_mainScript.IsGotMasterMenuInfo)
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_DIALOG_OPEN);

				StartCoroutine(_masterMenu.Open());
			}
			else
			{
				UIManager.GetInstance().CreateConfirmationDialog(Data.SystemText.Get("Profile_0024"), "", null, "");
			}
		}

		private void ActivatePage(bool isAnimate, int beforeClassId, int afterClassId)
		{
			// Activation also reactivates the owner's class win count list before raising this
			// panel to the active depth and fading in.
			_mainScript._classWinNumList.ActivateAll();

			_panel.depth = _mainScript._activePanelDepth;
			_mainScript.StartTweenAlpha(_tweenAlpha, true, isAnimate);
		}

		private void DeactivatePage(bool isAnimate, int beforeClassId, int afterClassId)
		{
			// Deactivation lowers the panel to the inactive depth and fades out; the class id
			// parameters are not read here.
			_panel.depth = _mainScript._inactivePanelDepth;
			_mainScript.StartTweenAlpha(_tweenAlpha, false, isAnimate);
		}

		private void ApplyRankListTextureAndFormatMenu()
		{
			var resMgr = Toolbox.ResourcesManager;
			// The loaded object is cast with "as", so anything that is not a Texture leaves
			// mainTexture null.
			_texRankList.mainTexture = resMgr.LoadObject(resMgr.GetAssetTypePath(RANK_LIST_TEX_NAME, ResourcesManager.AssetLoadPathType.UilangOtherTexture, true), true, false) as Texture;

			// The owner is unlocked once the rank list texture has been assigned.
			_mainScript.Unlock();

			// Each array index is cast to Format, so slot 0 gets Format value 0, slot 1 gets value
			// 1, and so on.
			for (int i = 0; i < _formatMenu.Length; i++)
			{
				_formatMenu[i].Init((Format)i);
			}
		}
	}
}
