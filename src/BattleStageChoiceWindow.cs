/*
 * Lets the player mark open battle stages as switched off, shown as pages of at most nine stage
 * frames. LoadResource preloads the stage assets as a group. Initialize then builds one grid per
 * page, restores the saved off flags, and wires paging, per-stage toggles and an all-on/all-off
 * button; SaveSetting writes the flags back. SettingOffStageIndexs is the shared state: slot i
 * belongs to the i-th entry of OpenBattleFieldIdList, and every view refresh walks the pages in
 * order to map frames onto slots. Paging exists only with more than nine stages, and OnDestroy
 * releases the asset group.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class BattleStageChoiceWindow : MonoBehaviour {

	/// <summary>
	/// One page: its root object, which paging shows, hides and slides, and its stage frames in
	/// display order.
	/// </summary>
	public class PageData {
		public readonly GameObject Obj;
		public BattleStageChoiceObject[] StageList;

		public PageData(BattleStageChoiceObject[] stageList, GameObject obj){
			StageList = stageList;
			Obj = obj;
		}
	}

	/// <summary>
	/// Stage frames per page; more open stages than this turns on paging, arrows and radio icons.
	/// </summary>
	private const int MAXNUM_STAGE_PER_TABLE = 9;

	[SerializeField] private UIButton _leftButton;
	[SerializeField] private UIButton _rightButton;
	[SerializeField] private UIButton _allOffButton;
	[SerializeField] private BoxCollider _flickCollider;

	[SerializeField] private UIGrid _radioIconsGrid;
	[SerializeField] private UIGrid _deckTableOriginal;
	[SerializeField] private GameObject _deckTableRoot;
	[SerializeField] private BattleStageChoiceObject _battleTageSelectOriginal;
	[SerializeField] private UISprite _radioIconOriginal;
	[SerializeField] private GameObject _allOnLabel;
	[SerializeField] private GameObject _allOffLabel;

	private List<UIGrid> _stagePageList = new List<UIGrid>();
	private List<PageData> _pageList = new List<PageData>();
	private int _currentPage;
	private bool _isScroll = true;
	private bool _isChangePage;
	private float _timeChangePage;
	private bool _initializeEnd = false;

	private List<UISprite> _radioIconClones;
	private List<string> _loadedResourceList = new List<string>();
	/// <summary>
	/// True means the stage at that position of OpenBattleFieldIdList is switched off; the length
	/// equals the open stage count.
	/// </summary>
	public bool[] SettingOffStageIndexs { get; private set; }
	private int _maxSelectStageNum;
	/// <summary>
	/// Receives true when every stage is off and false otherwise; it must be assigned before
	/// Initialize, because UpdateAllOnOffLabel invokes it directly.
	/// </summary>
	public Action<bool> OnAllOff { get;  set; } 

	/// <summary>
	/// Running position in OpenBattleFieldIdList while frames are created, so each new frame takes
	/// the next stage across page boundaries.
	/// </summary>
	private int _loadDoneStageTextureNum;

	public class StageData {
		public GameObject StageDataObject;
		public string TextureName;

		public StageData (GameObject obj, string textureName) {
			StageDataObject = obj;
			TextureName = textureName;
		}
	}

	/// <summary>
	/// Releases the page-change lock 0.2 s after a slide starts, matching the tween duration in
	/// ChangePage.
	/// </summary>
	void Update() {
		if (_isChangePage) {
			_timeChangePage += Time.deltaTime;
			if (_timeChangePage >= 0.2f) {
				_isChangePage = false;
				_timeChangePage = 0f;
			}
		}
	}

	/// <summary>
	/// Coroutine that shows the loading indicator, loads one asset per open stage as a group, then
	/// hides the indicator and calls onLoadEnd. Ids are padded to two digits, so "5" gives
	/// "BattleStage_05", and a non-numeric id makes int.Parse throw. The paths are kept so
	/// OnDestroy can release them.
	/// </summary>
	public IEnumerator LoadResource(Action onLoadEnd) {
		UIManager.GetInstance().createInSceneCenterLoading(false, false, true);

		var resMgr = Cute.Toolbox.ResourcesManager;
		for (var i = 0; i < Wizard.Data.Load.data.OpenBattleFieldIdList.Count; i++) {
			string battleStageName = "BattleStage_" + int.Parse(Wizard.Data.Load.data.OpenBattleFieldIdList[i]).ToString("00");
			_loadedResourceList.Add(resMgr.GetAssetTypePath(battleStageName, Cute.ResourcesManager.AssetLoadPathType.BattlePass));
		}
		yield return StartCoroutine(resMgr.LoadAssetGroupAsync(_loadedResourceList));
		UIManager.GetInstance().closeInSceneCenterLoading(true, false);
		Cute.EventExtension.Call(onLoadEnd);
	}

	public void Initialize() {
		// Keeps repeat calls from building the pages again or adding the click and drag handlers a
		// second time.
		if (_initializeEnd) {
			return;
		}
		_initializeEnd = true;
		Wizard.PlayerPrefsWrapper.TurnOnFirsStageIfStageIdListAllOff();

		_maxSelectStageNum = Wizard.Data.Load.data.OpenBattleFieldIdList.Count;

		if (_maxSelectStageNum <= MAXNUM_STAGE_PER_TABLE) {
			_isScroll = false;
		} else {
			_isScroll = true;
		}

		if (_isScroll) {
			UIEventListener.Get (_flickCollider.gameObject).onDrag += OnDragPanel;
			UIEventListener.Get (_rightButton.gameObject).onClick += delegate {
				NextPage ();
			};
			UIEventListener.Get (_leftButton.gameObject).onClick += delegate {
				PrevPage ();
			};
		}

		// If every stage is already off, all are turned on and the callback gets false; otherwise
		// all are turned off and it gets true.
		UIEventListener.Get (_allOffButton.gameObject).onClick += delegate {
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
			if (IsAllOff()) {
				for (int i = 0; i < SettingOffStageIndexs.Length; i++) {
					SettingOffStageIndexs[i] = false;
				}
				_allOnLabel.gameObject.SetActive(false);
				_allOffLabel.gameObject.SetActive(true);
				OnAllOff.Invoke(false);
			} else {
				for (int i = 0; i < SettingOffStageIndexs.Length; i++) {
					SettingOffStageIndexs[i] = true;
				}
				_allOnLabel.gameObject.SetActive(true);
				_allOffLabel.gameObject.SetActive(false);
				OnAllOff.Invoke(true);
			}
			UpdateStageOffView();
		};

		_radioIconClones = new List<UISprite>();
		this.SettingOffStageIndexs = new bool[_maxSelectStageNum];

		var numLeft = _maxSelectStageNum;
		_loadDoneStageTextureNum = 0;

		// With 20 stages pageCount is 3 and the pages hold 9, 9 and 2. With 18, numLeft reaches 0
		// after the second page, and the break prevents an empty third page. With zero stages one
		// empty page is still made, so _pageList[_currentPage] below has an entry.
		int pageCount = 1 + numLeft / MAXNUM_STAGE_PER_TABLE;
		for (int i = 0; i < pageCount; i++) {
			var createNum = numLeft;
			if (createNum >= MAXNUM_STAGE_PER_TABLE) {
				createNum = MAXNUM_STAGE_PER_TABLE;
			}
			AddStageTable(i, createNum);
			numLeft -= MAXNUM_STAGE_PER_TABLE;
			if (numLeft <= 0) {
				break;
			}
		}
		if (!_isScroll) {
			_leftButton.gameObject.SetActive(false);
			_rightButton.gameObject.SetActive(false);
		}

		_stagePageList.ForEach(p => p.Reposition());

		_pageList.ForEach(p => p.Obj.SetActive(false));
		_pageList[_currentPage].Obj.SetActive(true);

		// Replaces the array created above; the toggle handlers read the property on each click,
		// so they use this one.
		SettingOffStageIndexs = ConvertSaveDataToStageIndexList();
		UpdateStageOffView();
		UpdateAllOnOffLabel();
		UpdateRadioButtonView();
	}

	/// <summary>
	/// Splits the saved comma-separated ids and marks the position of each one found in
	/// OpenBattleFieldIdList. Matching is by exact string, and unknown ids are dropped: saved "3,7"
	/// against open ids "1","3","5" gives false, true, false.
	/// </summary>
	private bool[] ConvertSaveDataToStageIndexList() {
		var saveOffIndexArray = Wizard.PlayerPrefsWrapper.GetValue(Wizard.PlayerPrefsWrapper.OFF_STAGE_ID).Split(',');
		bool[] offList = new bool[_maxSelectStageNum];
		for (int i = 0; i < saveOffIndexArray.Length; i++) {
			for (int j = 0; j < _maxSelectStageNum; j++) {
				if (saveOffIndexArray[i] == Wizard.Data.Load.data.OpenBattleFieldIdList[j].ToString()) {
					offList[j] = true;
					break;
				}
			}
		}
		return offList;
	}

	public void SaveSetting() {
		Wizard.PlayerPrefsWrapper.SetValue(Wizard.PlayerPrefsWrapper.OFF_STAGE_ID, Wizard.PlayerPrefsWrapper.ConvertStageIdListToSaveData(SettingOffStageIndexs));
	}

	/// <summary>
	/// The running index assumes pages and their frames are in the same order as the flags.
	/// </summary>
	private void UpdateStageOffView() {
		int index = 0;
		foreach (var pageList in _pageList) {
			foreach (var stage in pageList.StageList) {
				if (SettingOffStageIndexs[index]) {
					stage.SettingOffSelect(true);
				} else {
					stage.SettingOffSelect(false);
				}
				index++;
			}
		}
	}

	private void UpdateAllOnOffLabel() {
		if (IsAllOff()) {
			_allOnLabel.gameObject.SetActive(true);
			_allOffLabel.gameObject.SetActive(false);
			OnAllOff.Invoke(true);
		} else {
			_allOnLabel.gameObject.SetActive(false);
			_allOffLabel.gameObject.SetActive(true);
			OnAllOff.Invoke(false);
		}
	}

	/// <summary>
	/// Also true when there are no stages at all.
	/// </summary>
	private bool IsAllOff() {
		var isAllOff = true;
		for (var i = 0; i < _maxSelectStageNum; i++) {
			if (!SettingOffStageIndexs[i]) {
				isAllOff = false;
				break;
			}
		}
		return isAllOff;
	}

	private void AddStageTable(int tableIndex, int createNum) {
		BattleStageChoiceObject[] stageFrameList = new BattleStageChoiceObject[createNum];
		var table = Instantiate(_deckTableOriginal);
		table.transform.parent = _deckTableRoot.transform;
		table.transform.localScale = Vector3.one;
		table.transform.localPosition = Vector3.zero;
		var i = 0;
		table.sorting = UIGrid.Sorting.Custom;

		_stagePageList.Add(table);
		for (var j = 0; j < createNum; j++) {
			var textureName = Wizard.Data.Load.data.OpenBattleFieldIdList[_loadDoneStageTextureNum];
			// tableIndex * 9 + j is the frame's slot in SettingOffStageIndexs; the third frame of
			// page 1 is slot 11.
			var stageFrame = CreateStageFrame(tableIndex * MAXNUM_STAGE_PER_TABLE + j, textureName);
			_loadDoneStageTextureNum++;
			table.AddChild(stageFrame.transform);
			stageFrame.transform.localScale = Vector3.one;
			stageFrame.gameObject.name = (i + j).ToString();
			stageFrameList[j] = stageFrame;
		}
		if (_isScroll) {
			var radioIconClone = Instantiate(_radioIconOriginal);
			_radioIconClones.Add(radioIconClone);

			_radioIconsGrid.AddChild(radioIconClone.transform);
			radioIconClone.transform.localScale = Vector3.one;
		}

		var pageData = new PageData(stageFrameList, table.gameObject);
		_pageList.Add(pageData);
	}

	/// <summary>
	/// A press plays a scale animation, the frame's button flips its own slot and refreshes the
	/// frames and labels, and dragging on the frame pages like the flick area.
	/// </summary>
	private BattleStageChoiceObject CreateStageFrame(int index, string textureId) {
		var stageFrame = Instantiate(_battleTageSelectOriginal);
		stageFrame.Init();
		UIEventListener.Get (stageFrame.gameObject).onPress += delegate(GameObject g, bool b) {
			StartCoroutine(PushedAnimation(g));
		};

		stageFrame._onButton += () => {
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
			SettingOffStageIndexs[index] = !SettingOffStageIndexs[index];
			UpdateStageOffView();
			UpdateAllOnOffLabel();
		};

		var rm = Cute.Toolbox.ResourcesManager;
		string battleStageName = "BattleStage_" + int.Parse(textureId).ToString("00");
		var texture = rm.LoadObject<Texture>(rm.GetAssetTypePath(battleStageName, Cute.ResourcesManager.AssetLoadPathType.BattleStage));
		stageFrame.SettingTexture(texture);

		UIEventListener.Get (stageFrame.gameObject).onDrag += OnDragPanel;

		return stageFrame;
	}

	/// <summary>
	/// A drag of 70 or more to the right goes back a page, and one of 70 or more to the left goes
	/// forward; smaller drags do nothing.
	/// </summary>
	private void OnDragPanel(GameObject obj, Vector2 dir) {
		if (!_isScroll) {
			return;
		}
		if (dir.x >= 70) {
			PrevPage();
		} else if (dir.x <= -70) {
			NextPage();
		}
	}

	private void NextPage () {
		if (ChangePage( _currentPage + 1 )) {
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
		}
	}

	private void PrevPage () {
		if (ChangePage( _currentPage - 1 )) {
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
		}
	}

	/// <summary>
	/// Returns false only while a slide is running. With 3 pages, moving forward from page 2 gives
	/// 3, which wraps to 0; since 0 &lt; 2 the distance is 1400, and the wrap flips it to -1400.
	/// The old page then leaves to the left and the new page enters from the right, the same as a
	/// plain forward move.
	/// </summary>
	private bool ChangePage(int newPage, bool isImmediate = false) {
		// 前ページ
		int old = _currentPage;
		// ページ送り中には実行しない
		if (_isChangePage) {
			return false;
		}
		int max = _radioIconClones.Count;
		// ページ送りした方向を調べるために使う
		bool isCircle = false;
		// ページ送りの結果、最初か最後になった場合（後でページ送り方向判定に使われる
		if (newPage < 0) {
			newPage = max - 1;
			isCircle = true;
		}
		// ページ送りの結果、最初か最後になった場合（後でページ送り方向判定に使われる
		if (newPage >= max) {
			newPage = 0;
			isCircle = true;
		}
		// 同じのだったら、アニメーション入れない処理になると思われる
		if (old == newPage) {
			// With a single page, forward and back both land on the same page, so the move takes
			// no time and sets no lock.
			isImmediate = true;
		}
		_currentPage = newPage;

		// All pages are hidden first, then both the new and the old page are shown so both stay
		// visible during the slide.
		_pageList.ForEach(p => p.Obj.SetActive(false));
		_pageList[_currentPage].Obj.SetActive(true);
		_pageList[old].Obj.SetActive(true);
		// ページの移動量
		float dis = (_currentPage < old ? 1400f : -1400f);
		// ページ送りした方向がループの場合は、進む・戻るのが逆になる
		if (isCircle) {
			dis = -dis;
		}
		// 移動ベクトルをつくる
		Vector3 oldPos = new Vector3(dis, 0, 0);
		Vector3 newPos = new Vector3(-dis, 0, 0);
		// 中心
		Vector3 centerPos = Vector3.zero;
		// 新しいページを移動位置に戻す
		_pageList[_currentPage].Obj.transform.localPosition = newPos;
		// oldは今のページ、移動方向に動く
		TweenPosition.Begin(_pageList[old].Obj, isImmediate ? 0f : 0.2f, oldPos);
		// newは新しいページ、中心位置に動く
		TweenPosition.Begin(_pageList[_currentPage].Obj, isImmediate ? 0f : 0.2f, centerPos);
		if (!isImmediate) {
			_isChangePage = true;
		}
		UpdateRadioButtonView();
		_radioIconsGrid.gameObject.SetActive(_pageList.Count >= 2);

		return true;
	}

	/// <summary>
	/// Swaps "_off" for "_on" in the sprite name of the current page's icon, and the reverse in all
	/// the others.
	/// </summary>
	private void UpdateRadioButtonView() {
		for (int i = 0; i < _radioIconClones.Count; i++) {
			if (i == _currentPage) {
				_radioIconClones[i].spriteName = _radioIconClones[i].spriteName.Replace("_off", "_on");
			} else {
				_radioIconClones[i].spriteName = _radioIconClones[i].spriteName.Replace("_on", "_off");
			}
		}
	}

	/// <summary>
	/// Scales the frame up while mouse button 0 stays down, then plays it back; a frame without a
	/// TweenScale is left unchanged.
	/// </summary>
	private IEnumerator PushedAnimation(GameObject obj){
		TweenScale scl = obj.GetComponent<TweenScale>();
		if(scl == null)
			yield break;
		scl.PlayForward();
		while (Input.GetMouseButton(0))
		{
			yield return null;
		}
		scl.PlayReverse();
	}

	void OnDestroy() {
		// Releases the group loaded in LoadResource.
		Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadedResourceList);
		_loadedResourceList = null;
	}
}
