/*
 * Drives the new-deck menu. A row of class buttons opens a detail panel for picking a class, and
 * there are routes to build an empty deck, copy an existing deck, import a deck by code or start a
 * QR scan. Callers run InitResourcesPath and LoadResources to fill and preload the class lists and
 * asset paths before Start builds the buttons from them, and unloadTextures later releases that
 * asset group. The selected class id, where 0 means none, is shared by the buttons, the arrow
 * buttons, the swipe handlers and the create-new route. Finished selections and failed code
 * lookups invoke the static OnSelectFinally callback.
 */
using Cute;
using System;
using System.Collections.Generic;
using System.Linq;
using Wizard;
using Wizard.DeckCardEdit;
using Wizard.RoomMatch;
using UnityEngine;
using Tutorial;

public class NtDeckCreateMenuUI : MonoBehaviour
{
	/// <summary>
	/// Entered deck codes shorter than this are rejected with a message before any request is sent,
	/// while the input dialog itself accepts up to 16 characters.
	/// </summary>
	private const int DECK_CODE_LENGTH_MIN = 4;

	[SerializeField]
	private UIButton m_btnCreateNew;

	[SerializeField]
	private UIButton m_btnCopy;

	[SerializeField]
	private UIButton m_btnDeckCode;

	[SerializeField]
	private UIButton m_btnDeckQRCode;

	[SerializeField]
	private UILabel m_LabelDeckCodeBtn;
	[SerializeField]
	private UILabel m_LabelDeckQRCodeBtn;
	[SerializeField]
	private UISprite m_IconDeckQRCodeBtn;
	
	[SerializeField, Header("キャラボタン周り")]
	UIGrid _classButtonGrid;
	[SerializeField]
	ClassSelectionButton _classButtonParts;

	/// <summary>
	/// This list and the master-data list below are parallel, so index i of both describes the same
	/// class; InitResourcesPath fills them together with ids 1 to 8.
	/// </summary>
	private List<int> _classIdList = new List<int>();
	private List<ClassCharacterMasterData> _classCharacterMasterDatas = new List<ClassCharacterMasterData>();
	/// <summary>
	/// Three paths per class are preloaded as one group by LoadResources and removed by
	/// unloadTextures.
	/// </summary>
	private List<string> _loadPathList = new List<string>();
	/// <summary>
	/// Holds the buttons in the same order as _classIdList, so an index found with IndexOf on the
	/// id list addresses the matching button.
	/// </summary>
	List<ClassSelectionButton> ClassButtonList = new List<ClassSelectionButton>();
    /// <summary>
    /// Static, so the list of disabled classes is shared by every instance and outlives this
    /// object; the property below reads or replaces it, and unloadTextures clears it.
    /// </summary>
    private static List<int> _usedClassIdList = new List<int>();
    public static System.Action OnSelectFinally { get; set; }
    public List<int> UsedClassIdList
    {
        get { return _usedClassIdList; }
        set { _usedClassIdList = value; }
    }

	/// <summary>
	/// Class shown in the detail panel. 0 means nothing is selected, which SelectClass uses both to
	/// detect a first pick and to choose its animation.
	/// </summary>
	int _selectClassId;
	int _selectSkinId;
	TweenAlpha _selectMarkTweenAlpha;
	[SerializeField, Header("キャラ選択概要周り")]
	GameObject _selectMarkSprite;
	[SerializeField]
	GameObject CharaDetail;
	[SerializeField]
	UILabel _selectClassDescriptionLabel;
	[SerializeField]
	ClassInfoParts _selectClassInfo;
	[SerializeField]
	TweenPosition TweenPosProfile;
	[SerializeField]
	TweenAlpha TweenAlphaProfile;
	[SerializeField]
	UIButton m_BtnLeftChara;
	[SerializeField]
	UIButton m_BtnRightChara;
	[SerializeField]
	UIButton m_BtnCloseCharaDetail;
	[SerializeField]
	UIButton m_BtnSwipeCharaDetail;
	[SerializeField]
	TweenPosition TweenPosChara;

	[SerializeField, Header("画像周り")]
	UITexture _selectCharaTexture;
	[SerializeField]
	UITexture _selectCharaBackground;
	private DialogBase _parentDialog;

	public void SetParentDialog(DialogBase dialog)
	{
		_parentDialog = dialog;
	}
	
	[SerializeField]
	private DeckCopyDialog _deckCopyDialogPrefab;

	private ConventionDeckList _conventionDeckList;
	/// <summary>
	/// Raised only while unloadTextures is running.
	/// </summary>
	public static bool IsLoading = false;

	private UIInput _deckCodeInput;
	
	/// <summary>
	/// Enables or disables the owning panel rather than the widget, so everything drawn by that
	/// panel is affected; does nothing without a UIWidget or panel.
	/// </summary>
	private bool Visible
	{
		set
		{
			UIWidget widget = GetComponent<UIWidget>();
			if( widget != null )
			{
				if( widget.panel != null )
				{
					widget.panel.enabled = value;
				}
			}
		}
	}

	/// <summary>
	/// Wires the click and drag handlers, then builds the buttons. InitClass shows _parentDialog,
	/// so SetParentDialog must be called first, and InitResourcesPath must already have filled the
	/// class lists.
	/// </summary>
	void Start()
	{
		UIEventListener.Get(m_btnCreateNew.gameObject).onClick = OnClickCreateNew;
		UIEventListener.Get(m_btnCopy.gameObject).onClick = OnClickCopy;
		UIEventListener.Get(m_btnDeckCode.gameObject).onClick = OnClickDeckCode;
		UIEventListener.Get(m_btnDeckQRCode.gameObject).onClick = OnClickDeckQRCode;

		UIEventListener.Get(m_BtnLeftChara.gameObject).onClick = OnClickCharaLeft;
		UIEventListener.Get(m_BtnRightChara.gameObject).onClick = OnClickCharaRight;
		UIEventListener.Get(m_BtnCloseCharaDetail.gameObject).onClick = OnClickCharaDetailBgClose;

		UIEventListener.Get(m_BtnSwipeCharaDetail.gameObject).onDragStart = OnDragStartCharaDetailBg;
		UIEventListener.Get(m_BtnSwipeCharaDetail.gameObject).onDragEnd = OnDragEndCharaDetailBg;
		UIEventListener.Get(m_BtnSwipeCharaDetail.gameObject).onDrag = OnDraggingCharaDetailBg;

		InitClass();
		NtTutorialMgr.Instance.OpenTutorialByPageId(NtTutorialPageId.NewDeckGroupPage, this);
	}

	void InitClass()
	{
		// 親のボタンを非表示に
		_classButtonParts.gameObject.SetActive(false);

		// 選択マーク周りを初期化しておく
		_selectMarkTweenAlpha = _selectMarkSprite.GetComponent<TweenAlpha>();

		// キャラボタンの作成
		CreateClassButton();
		// The menu starts with the detail panel and the mark hidden and no class selected.
		SetEnableSelectMode(false);
		_parentDialog.gameObject.SetActive(true);
	}

	// クラスからスキンIDを取得
	ClassCharacterMasterData GetCharaPrmByClassId(int classId)
	{
		return GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId((int)classId,true);
	}

	/// <summary>
	/// The skin id is used both for asset paths and for initialising class info parts.
	/// </summary>
	int GetSkinId(int classId)
	{
		return GetCharaPrmByClassId(classId).skin_id;
	}

	// アイコンをコードから作成
	void CreateClassButton()
	{
		Cute.ResourcesManager rm = (Cute.ResourcesManager)Cute.Toolbox.ResourcesManager;
		// One button is cloned from the hidden template for each class id and named by its index.
		for(int i=0, li=_classIdList.Count; i<li; i++)
		{
			// クラス用のIDを取得
			int classId = _classIdList[i];
			// Classes already in UsedClassIdList are created disabled.
			bool IsDisnable = UsedClassIdList.Contains(classId);
			
			ClassCharacterMasterData dataMaster = _classCharacterMasterDatas[i];

			// ボタンの作成
			GameObject buttonObj = NGUITools.AddChild(_classButtonGrid.gameObject, _classButtonParts.gameObject);
			buttonObj.name = i.ToString();

			buttonObj.SetActive(true);
			ClassSelectionButton button = buttonObj.GetComponent<ClassSelectionButton>();
			// The button texture is looked up by skin id under the class-button asset type, the
			// same kind of path InitResourcesPath queues for preloading. The click lambda captures
			// this iteration's classId.
			button.Init(dataMaster,
			            rm.LoadObject<Texture>(rm.GetAssetTypePath(GetSkinId(classId).ToString(), ResourcesManager.AssetLoadPathType.NtDeckClassCharaButton, true), true),
			            (ClassSelectionButton butt) => 
			            {
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
				SelectClass(butt.gameObject, classId);
			}, false, IsDisnable, false);

			ClassInfoParts classInfo = buttonObj.GetComponent<ClassInfoParts>();
			classInfo.InitBySkinId(GetSkinId(classId), 0);

			ClassButtonList.Add(button);
		}
		// The grid is laid out once, after all its children exist.
		_classButtonGrid.Reposition();
	}

	void SelectClass(GameObject classButton, int classId)
	{
		int beforeClassId = _selectClassId;
		int afterClassId = classId;
		// Tapping the class that is already selected closes the panel and clears the selection
		// instead of reselecting it.
		if (beforeClassId == afterClassId)
		{
			SetEnableSelectMode(false);
			return;
		}
		// キャラクタ選択へ
		_selectClassId = afterClassId;
		_selectSkinId = GetSkinId(_selectClassId);
		

		// キャラボタンの後ろにマークを移動させるする
		_selectMarkSprite.transform.position = classButton.transform.position;
		TweenAlphaExtension.PlayPingPong(_selectMarkTweenAlpha, false);

		_selectClassInfo.InitBySkinId(_selectSkinId, 0);

		// The description key uses the id padded to four digits, for example class 3 gives
		// Class_Selection_0003.
		_selectClassDescriptionLabel.SetWrapText(Data.SystemText.Get("Class_Selection_" + _selectClassId.ToString("D4")));

		Cute.ResourcesManager rm = (Cute.ResourcesManager)Cute.Toolbox.ResourcesManager;
		_selectCharaTexture.mainTexture = rm.LoadObject<Texture>(rm.GetAssetTypePath(_selectSkinId.ToString(), ResourcesManager.AssetLoadPathType.ClassCharaBase, true), true);
		_selectCharaBackground.mainTexture = rm.LoadObject<Texture>(rm.GetAssetTypePath(classId.ToString(), ResourcesManager.AssetLoadPathType.NtDeckClassCharaBackground, true), true);


		// With no previous selection the profile slides up from 300 units below while fading in
		// over 0.15 s. Switching between classes instead replays a 0.1 s slide of the character
		// from x 86 to 186.
		if (beforeClassId == 0)
		{
			TweenPosProfile.from = new Vector3(0, -300f, 0f);
			TweenPosProfile.to = new Vector3(0, 0f, 0f);
			TweenPosProfile.duration = 0.15f;
			TweenPosProfile.ResetToBeginning();
			TweenPosProfile.PlayForward();

			TweenAlphaProfile.from = 0.1f;
			TweenAlphaProfile.to = 1f;
			TweenAlphaProfile.duration = 0.15f;
			TweenAlphaProfile.ResetToBeginning();
			TweenAlphaProfile.PlayForward();
		}
		else
		{
			TweenPosChara.from = new Vector3(86f, 16f, 0f);
			TweenPosChara.to = new Vector3(186f, 16f, 0f);
			TweenPosChara.duration = 0.1f;
			TweenPosChara.ResetToBeginning();
			TweenPosChara.PlayForward();
		}

		// Passing true leaves the ids just set untouched; only false resets them.
		SetEnableSelectMode(true);

		// An arrow is shown only if an enabled class exists on that side, since the Check methods
		// return 0 when none does; for example, selecting class 1 hides the left arrow.
		MonoUtils.SetActive(m_BtnLeftChara, (CheckCharaLeft(classId) != 0));
		MonoUtils.SetActive(m_BtnRightChara, (CheckCharaRight(classId) != 0));

	}

	// 静的リソース削減
	public void unloadTextures()
	{
		// The back key is blocked and IsLoading is raised while the asset group is removed, then
		// both are restored. Clearing the shared used-class list means the next menu starts with
		// no disabled classes unless a caller fills it again.
		GameMgr.GetIns().GetInputMgr().isBackKeyEnable = false;
		IsLoading = true;
		
		ResourcesManager rm = (ResourcesManager)Cute.Toolbox.ResourcesManager;
		rm.RemoveAssetGroup(_loadPathList);

		_selectCharaTexture = null;
		_selectCharaBackground = null;

		_parentDialog = null;
        UsedClassIdList.Clear();
		IsLoading = false;
		GameMgr.GetIns().GetInputMgr().isBackKeyEnable = true;
	}

	public List<string> InitResourcesPath()
	{
		// The loop stops before 9, giving class ids 1 to 8. Each id yields a base image and a
		// button image keyed by skin id plus a background keyed by class id, so 24 paths. The
		// returned list is the field itself.
		int i = 1;
		for(int li=9; i<li; i++)
		{
			_classIdList.Add(i);
			_classCharacterMasterDatas.Add(GameMgr.GetIns().GetDataMgr().GetCharaPrmByClassId(i, true));
		}

		foreach (var item in _classIdList)
		{
			var skinId = GetSkinId(item).ToString();
			
			_loadPathList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(skinId, ResourcesManager.AssetLoadPathType.ClassCharaBase, false));
			_loadPathList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(skinId, ResourcesManager.AssetLoadPathType.NtDeckClassCharaButton, false));
			_loadPathList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(item.ToString(), ResourcesManager.AssetLoadPathType.NtDeckClassCharaBackground, false));
		}

		return _loadPathList;
	}

	public void LoadResources(System.Action callback)
	{
		ResourcesManager rm = (ResourcesManager)Cute.Toolbox.ResourcesManager;
		// Loads every queued path asynchronously and calls callback when finished, so it must
		// follow InitResourcesPath.
		rm.LoadAssetGroupAsync(_loadPathList, callback, true);
	}

	/// <summary>
	/// Shows or hides the detail panel and the mark together. Disabling also resets both ids to 0,
	/// which lets the next SelectClass treat its choice as a first pick.
	/// </summary>
	void SetEnableSelectMode(bool bEnable)
	{
		CharaDetail.SetActive(bEnable);

		// 選択マークは消す
		_selectMarkSprite.SetActive(bEnable);

		if (bEnable == false)
		{
			_selectClassId = 0;
			_selectSkinId = 0;
		}
	}

	// 協定のみ使用可能クラスリスト返却
	private List<int> GetConventionUsedClassIdList()
	{
		// Returns an empty list when no convention deck list is set. Otherwise it returns the
		// class of each deck slot the rule uses, skipping decks with no cards and keeping
		// duplicates.
		List<int> returnList = new List<int>();
		if (_conventionDeckList == null)
		{
			return returnList;
		}

		for (int i = 0; i < RoomConnectController.RuleSelectDeckCount(_conventionDeckList.Conventioninfo.BattleParameterInstance.Rule); ++i)
		{
			DeckData deck = _conventionDeckList.GetDeckUsingOffset(i);
			if( deck.IsNoCard() == false )
			{
				returnList.Add(deck.GetDeckClassID());
			}
		}
		return returnList;
	}

	private void OnClickCreateNew(GameObject g)
	{
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE_TRANS);
        // Clearing the copy source, the flags and the name makes the edit screen start an empty
        // deck.
        DeckCardEditUI.CopySrcDeckData = null;
		DeckCardEditUI.IsCreatedByBuilder = false;
		DeckCardEditUI.IsCreateAuto = false;
		DeckCardEditUI.CurrentDeckName = null;

		EventExtension.Call(OnSelectFinally);

		// The selected class id is cast directly to the clan type, so with no selection it is 0.
		DeckCardEditUI.CurrentClassType = (CardBasePrm.ClanType)_selectClassId;

		UIManager.ChangeViewSceneParam prm = new UIManager.ChangeViewSceneParam();
		
		// 協定はスルー
		if( !Convention.Offline.IsConventionMode )
		{
			// 現在のフッターメニュー状態で、新規デッキ作成画面に戻るためにUIのシーン情報を更新する必要がある
			prm.IsUpdateFooterMenuTexture = true;
		}
		UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.DeckCardEdit, prm);
	}

	/// <summary>
	/// Fetches deck info for all formats, then opens a deck list in which choosing a deck leads to
	/// returnDeckSelect. The parent dialog is closed from the success callback after the list
	/// exists.
	/// </summary>
	public void OnClickCopy(GameObject g)
	{
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
		
		Wizard.DeckInfoTask task = new Wizard.DeckInfoTask();
		task.SetParameter(Wizard.Format.All);
		
		UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (result) => 
		{
			// With a convention deck list set, DeckSelectHandler is passed so that decks of
			// convention classes are marked unselectable.
			if (_conventionDeckList != null)
			{

				// フラグ系適当なので、変数名などわかりにくいところあるかもしれないから修正する場合は気をつけて
				var dialog = Wizard.DeckListDialog.CreateDeckDialogAllFormat
					(task.DisplayDeckListParamData,
					                                                       (dialogDeckList, deck) =>
					                                                       {
						returnDeckSelect(dialogDeckList, deck);
					}, Data.SystemText.Get("Card_0109"), null, DeckSelectHandler, true, false, false, true)
					.Dialog;
				
				dialog.SetPanelDepth(12);
			}
			else
			{
				var dialog = Wizard.DeckListDialog.CreateDeckDialogAllFormat
					(task.DisplayDeckListParamData,
					                                                       (dialogDeckList, deck) =>
					                                                       {
						returnDeckSelect(dialogDeckList, deck);
					}, Data.SystemText.Get("Card_0109"), null, null, true, false, false, true)
					.Dialog;
				
				dialog.SetPanelDepth(12);
			}

			_parentDialog.Close();
		}, null, null, true, false, true, true));
	}

	/// <summary>
	/// Returns a blank customisation unless the deck's class is in the convention class list; in
	/// that case the frame gets a label and _notSelect. It reads _conventionDeckList directly, and
	/// OnClickCopy only passes this handler when that list is set.
	/// </summary>
	public DeckListMenuUI.DeckFrameCustomise DeckSelectHandler(DeckData deck)
	{
		DeckListMenuUI.DeckFrameCustomise customise = new DeckListMenuUI.DeckFrameCustomise();
		bool IsContains = false;
		List<int> conventionList = _conventionDeckList.GetConventionDeckClassList();
		for(int i=0; i<conventionList.Count;i++) 
		{
			if(conventionList[i] == deck.GetDeckClassID()) 
			{
				IsContains = true;
				break;
			}
		}
		
		if (IsContains)
		{
			customise.SetText(Data.SystemText.Get("RoomBattle_0085"), LabelDefine.TEXT_COLOR_NORMAL);
			customise._notSelect = true;
			return customise;
		}
		else
		{
			return customise;
		}
	}

	private void OnClickDeckCode(GameObject g)
	{
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

		// The input dialog is limited to 16 characters.
		DialogBase nameEditDialog = InputDialog.Create(16, 16
                                                       , UIInput.KeyboardType.EmailAddress);

		// 常設している入力エリアではないため対処
		nameEditDialog.InputAreaObjs.labels[2].text = Data.SystemText.Get("Card_0110");	// 入力エリアのプレースホルダー的立ち位置
		nameEditDialog.InputAreaObjs.labels[3].text = "";	// こっちはすでに入力されたときに上にくっきり見えてるべつなやつ

		nameEditDialog.SetTitleLabel(Data.SystemText.Get("Card_0111"));

		nameEditDialog.SetButtonDelegate(delegate ()
		{

			// The entered code is read from label 0 of the input area.
			string deckName = nameEditDialog.InsideObject.GetComponent<InputDialog>().InputAreaObjs.labels[0].text;
			
			// A code that fails the SDK nickname check, or one that is too short, shows a message
			// whose OK reopens this input dialog, and no request is made.
			if( EnvSDK.instance.ReviewNickname( deckName, null, 0 ) == false )
			{
				var reName = (DialogBase)UIManager.GetInstance().CreateDialogClose(false);
				reName.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
				reName.SetTitleLabel(Data.SystemText.Get("Nt_ChangeName_001"));
				reName.SetText(Data.SystemText.Get("Nt_ChangeName_002"), false);
				reName.SetTextAlignment(NGUIText.Alignment.Center);
				reName.SetPanelDepth(3000);
				reName.SetSize(DialogBase.Size.S);
				reName.SetButtonDelegate(delegate ()
				{
					OnClickDeckCode(null);
				});
				return;
			}

			if (deckName.Length < DECK_CODE_LENGTH_MIN)
			{
				var reName = (DialogBase)UIManager.GetInstance().CreateDialogClose(false);

				reName.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
				reName.SetTitleLabel(Data.SystemText.Get("Nt_ChangeName_001"));
				reName.SetText(string.Format(Data.SystemText.Get("Nt_CardEdit_001"), DECK_CODE_LENGTH_MIN.ToString()), false);
				reName.SetTextAlignment(NGUIText.Alignment.Center);
				reName.SetPanelDepth(3000);
				reName.SetSize(DialogBase.Size.S);
				reName.SetButtonDelegate(delegate ()
				{
					OnClickDeckCode(null);
				});
				return;
			}
			
			GetDeckDataFromCodeTask task = new GetDeckDataFromCodeTask();
			task.SetParameter(deckName);
			
			// The success callback reads the decoded deck, and both failure overloads only invoke
			// OnSelectFinally.
			UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, OnSuccessDeckCodeInfo, OnFailedDeckCodeInfo, OnFailedDeckCodeInfo, false, false, true, true));
		}
		, null
		, null, null
		, null);

		nameEditDialog.SetPanelDepth(2000);

		// Confirm starts disabled, and the onChange handler enables it once the text is non-empty,
		// so an empty code cannot be submitted.
		nameEditDialog.SetButtonDisable(true);
		var input = nameEditDialog.GetComponentInChildren<UIInput>();

		if (input != null) {
			input.onChange.Add (new EventDelegate (() =>
			{
				nameEditDialog.SetButtonDisable(input.value.Length == 0);
			}));
		}

		// 先にデッキ選択を閉じる
		if (_parentDialog != null)
		{
			_parentDialog.Close();
		}
	}

	// 使ってない
	private void OnClickAutoDeck(GameObject g)
	{
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
        DeckCardEditUI.CopySrcDeckData = null;
        DeckCardEditUI.IsCreatedByBuilder = false;
		// Sets IsCreateAuto and goes to the class selection page instead of the edit screen.
		DeckCardEditUI.IsCreateAuto = true;

		UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.ClassSelectionPage);
		
		EventExtension.Call(OnSelectFinally);
	}

	/// <summary>
	/// Asks for confirmation before copying. Only the blue button's handler commits: it stores the
	/// chosen deck as the copy source, reads the saved preference for copying sleeve and skin,
	/// closes the deck list without a selection and opens the edit screen.
	/// </summary>
	private void returnDeckSelect(DialogBase dialogDeckList, DeckData deck)
	{
		SystemText stringMaster = Data.SystemText;
		
		DeckCopyDialog dialog = GameObject.Instantiate(_deckCopyDialogPrefab.gameObject).GetComponent<DeckCopyDialog>();
		dialog.SetText(stringMaster.Get("Card_0112", deck.GetDeckName()));

		DialogBase createNewDialog = UIManager.GetInstance().CreateDialogClose(false);
		createNewDialog.SetTitleLabel(stringMaster.Get("Card_0121"));
		createNewDialog.SetObj(dialog.gameObject);
		createNewDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
		createNewDialog.SetButtonText(stringMaster.Get("Card_0122"));
		createNewDialog.onPushButton1 = delegate ()
		{
			DeckCardEditUI.CopySrcDeckData = deck;
			DeckCardEditUI.IsCopySkinAndSleeve = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.IS_COPY_SLEEVE_AND_SKIN);
			DeckCardEditUI.IsCreatedByBuilder = false;
			DeckCardEditUI.IsCreateAuto = false;

			dialogDeckList.CloseWithoutSelect();
			UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.DeckCardEdit);
			
			EventExtension.Call(OnSelectFinally);
		};
		createNewDialog.SetPanelDepth(100);
		createNewDialog.gameObject.name = "CopyTutorialDialog";
		// The copy-confirmation tutorial page is opened against this dialog after the dialog is
		// fully set up.
		NtTutorialMgr.Instance.OpenTutorialByPageId(NtTutorialPageId.CopyDialongConfirm, createNewDialog);
	}

	/// <summary>
	/// The result code is not used, and the decoded deck is read from Data.DeckDataFromDeckCode. If
	/// a convention deck list is set and its class list contains the deck's clan, an error dialog
	/// is shown and closing it only invokes OnSelectFinally. Otherwise a confirmation dialog
	/// proceeds to ChangeViewFromDeckCode when it starts closing.
	/// </summary>
	private void OnSuccessDeckCodeInfo(Cute.NetworkTask.ResultCode errorcode)
	{
		var dialog =(DialogBase)UIManager.GetInstance().CreateDialogClose(false);

		// 協定モードならフラグチェックする
		bool IsContains = false;
		if (_conventionDeckList != null)
		{
			List<int> conventionList = _conventionDeckList.GetConventionDeckClassList();
			for(int i=0; i<conventionList.Count;i++) 
			{
				if(conventionList[i] == Data.DeckDataFromDeckCode.clan_id) 
				{
					IsContains = true;
					break;
				}
			}
		}
		if (IsContains)
		{
			dialog.SetTitleLabel(Data.SystemText.Get("ErrorHeader_10002"));
			dialog.SetText(Data.SystemText.Get("Arena_0067"), false);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			dialog.SetPanelDepth(2000);
			dialog.SetSize(DialogBase.Size.M);

			dialog.OnClose = delegate ()
			{
				EventExtension.Call(OnSelectFinally);
			};
		}
		else {
			dialog.SetTitleLabel(Data.SystemText.Get("Card_0142"));
			dialog.SetText(Data.SystemText.Get("Card_0115"), false);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			dialog.SetPanelDepth(2000);
			dialog.OnCloseStart = ChangeViewFromDeckCode;
		}
	}

	private void OnFailedDeckCodeInfo(Cute.NetworkTask.ResultCode errorcode)
    {
        EventExtension.Call(OnSelectFinally);
    }

	/// <summary>
	/// This overload has the int signature that the network failure callback slot needs, and it
	/// does the same as the one above.
	/// </summary>
	private void OnFailedDeckCodeInfo(int errorcode)
	{
		EventExtension.Call(OnSelectFinally);
	}

	private void ChangeViewFromDeckCode()
	{	
		// Builds a complete deck from the decoded clan and card ids, with a blank name and a fixed
		// sleeve id. IsCreatedByBuilder set to true marks this route apart from the copy and
		// new-deck routes.
		DeckData deck = new DeckData(Wizard.Format.Max);
		deck.SetDeckClassID(Data.DeckDataFromDeckCode.clan_id);
		deck.SetDeckName("");
		deck.SetDeckSleeveID(3000011);
		deck.SetDeckIsComplete(true);
		deck.SetCardIdList(Data.DeckDataFromDeckCode.card_ids.ToList(), false);
		
		DeckCardEditUI.CopySrcDeckData = deck;
		DeckCardEditUI.IsCreatedByBuilder = true;
		DeckCardEditUI.IsCreateAuto = false;

		UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.DeckCardEdit);
		
		EventExtension.Call(OnSelectFinally);
	}

	private void OnClickDeckQRCode(GameObject g)
	{
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        // Starts the SDK QR scanner with an empty argument and closes the parent dialog;
        // OnSelectFinally is not called here.
        BrivoRix.Unity3d.SdkU3d.ntScannerQRCode("");
		_parentDialog.Close();
	}


	void OnClickCharaLeft(GameObject g)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

		// Sending OnClick to the target button runs the same callback as a tap, sound and
		// SelectClass included. If no class is found, the result 0 is not in the list, IndexOf
		// gives -1 and nothing happens.
		int nextClassId = CheckCharaLeft(_selectClassId);

		int nextClassNo = _classIdList.IndexOf(nextClassId);
		if (nextClassNo != -1)
		{
			ClassButtonList[nextClassNo].GetComponent<UIButton>().SendMessage("OnClick");
		}
	}

	int CheckCharaLeft(int classId)
	{
		// Scans leftward from the position just before classId and skips used classes; for
		// example, with classId 4 and class 3 used, it returns 2. A classId that is not in the
		// list makes FindIndex return -1, so the scan starts at -2 and the result is 0.
		for(int i=_classIdList.FindIndex(s => { return s == classId; })-1; i >= 0; i--)
		{
			int targetId = _classIdList[i];
			if (!UsedClassIdList.Contains(targetId))
			{
				return targetId;
			}
		}

		return 0;
	}

	void OnClickCharaRight(GameObject g)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

		int nextClassId = CheckCharaRight(_selectClassId);

		int nextClassNo = _classIdList.IndexOf(nextClassId);
		if (nextClassNo != -1)
		{
			ClassButtonList[nextClassNo].GetComponent<UIButton>().SendMessage("OnClick");
		}
	}

	int CheckCharaRight(int classId)
	{
		// This is the mirror scan to the right. For a classId that is not in the list, such as 0,
		// FindIndex gives -1, so the scan starts at index 0 and returns the first enabled class.
		for(int i=_classIdList.FindIndex(s => { return s == classId; })+1; i < _classIdList.Count; i++)
		{
			int targetId = _classIdList[i];
			if (!UsedClassIdList.Contains(targetId))
			{
				return targetId;
			}
		}

		return 0;
	}

	void OnClickCharaDetailBgClose(GameObject g)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

		SetEnableSelectMode(false);
	}

	/// <summary>
	/// m_IsDrag stays true only while each delta keeps the horizontal direction of the running sum
	/// in m_DragDetail.
	/// </summary>
	bool m_IsDrag = false;
	private const float DRAG_MODE_DIST = 35f;
	Vector2 m_DragDetail = Vector2.zero;

	void OnDragStartCharaDetailBg(GameObject g)
	{
		m_IsDrag = true;
		m_DragDetail = Vector2.zero;
	}

	void OnDragEndCharaDetailBg(GameObject g)
	{
		if (m_IsDrag)
		{
			double dist = m_DragDetail.magnitude;

			// A swipe counts only when the summed vector is mostly horizontal, with the absolute
			// normalized x at least 0.7, and at least 35 units long. A leftward swipe selects the
			// next class to the right. For example, (-40, 10) has normalized x about -0.97 and
			// length about 41, so it goes right.
			if (Math.Abs(m_DragDetail.normalized.x) >= 0.7f && dist >= DRAG_MODE_DIST)
			{
				if (m_DragDetail.x < 0) OnClickCharaRight(g);
				if (m_DragDetail.x > 0) OnClickCharaLeft(g);
			}
		}
		
		m_IsDrag = false;
		m_DragDetail = Vector2.zero;
	}

	void OnDraggingCharaDetailBg(GameObject g, Vector2 delta)
	{
		if (m_IsDrag)
		{
			// A delta whose x sign opposes the sum cancels the swipe for the rest of this drag,
			// and a zero x on either side counts as matching.
			if ((m_DragDetail.x >= 0 && delta.x >= 0) || (m_DragDetail.x <= 0 && delta.x <= 0))
			{
				m_DragDetail += delta;
				return;
			}
		}

		m_IsDrag = false;
		m_DragDetail = Vector2.zero;
	}
}
