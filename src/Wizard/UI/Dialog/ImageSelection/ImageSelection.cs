/*
 * Shows registered image items as pages in a looping picker, which the user flips with drags or
 * with held or tapped prev/next buttons, and on which one item can be selected. AddItem groups
 * items by category into pages of at most _mainItemMaxNumPerPage, keeping each category's pages
 * next to each other. Each Page loads its textures through one queue shared by every instance and
 * tracks a small load state machine, so unloads asked for mid-load are applied when the load ends.
 * Two PageDisplayFrame objects take turns: on each page change the shown frame tweens out while
 * the other waits for the new page to load and then tweens in. Create must run before Open, and
 * Reset is a coroutine that empties everything for reuse.
 */
namespace Wizard.UI.Dialog.ImageSelection
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Cute;
	using static Cute.Toolbox;
	using UnityEngine;

	/// <summary>
	/// 画像選択共通処理
	/// </summary>
	public class ImageSelection : MonoBehaviour
	{
		/// <summary>
		/// ページ読込み事前数
		/// </summary>
		[SerializeField]
		private int _loadPageNumInAdvance = 3;

		/// <summary>
		/// ページ読込み中に読み込めるページの最大数
		/// </summary>
		[SerializeField]
		private int _loadPageMaxNum = 15;

		/// <summary>
		/// メインアイテムの1ページあたりの最大数
		/// </summary>
		[SerializeField]
		private int _mainItemMaxNumPerPage = 8;

		/// <summary>
		/// アイテム新規取得判定デリゲート
		/// </summary>
		/// <returns>新規取得か</returns>
		public delegate bool IsNewItemDelegate();
		/// <summary>
		/// Gets the item under the clicked widget (null when nothing is attached) and the frame
		/// that shows it, so the handler can ignore clicks on a frame that isn't fully shown.
		/// </summary>
		private delegate void OnClickPageItemDelegate(PageItem pageItem, PageDisplayFrame frame);

		/// <summary>
		/// ページ内のアイテム
		/// </summary>
		private class PageItem
		{
			/// <summary>
			/// Identifies the item for FindItemWithKey; the first match in page order wins, so
			/// duplicate keys leave later items unreachable by key.
			/// </summary>
			public readonly string _key;
			public readonly bool _isSelectable;
			public readonly IsNewItemDelegate _isNewItemMethod;
			/// <summary>
			/// Path in the page's asset group; null leaves the item out of GetLoadPathList, so an
			/// item without it adds nothing to its page's load.
			/// </summary>
			public readonly string _loadTexPath;
			/// <summary>
			/// Read only after the page load ends, to fetch the texture shown in the frame; null
			/// leaves Texture null.
			/// </summary>
			private readonly string _fetchTexPath;
			public readonly bool _isDisplaySprite;
			public readonly string _name;
			public readonly string[] _texts;
			public readonly Action _onDisplay;
			/// <summary>
			/// Stays false when no delegate was given, because UpdateIsNewItem then leaves it
			/// untouched.
			/// </summary>
			public bool IsNewItem { get; private set; }
			/// <summary>
			/// Null until the owning page finishes loading and null again after it is unloaded, so
			/// a frame shows a texture only if the page was loaded when attached.
			/// </summary>
			public Texture Texture { get; private set; }
			public Action OnClick { get; private set; }

			public PageItem(string key, bool isSelectable, IsNewItemDelegate isNewItemMethod, string loadTexPath, string fetchTexPath, bool isDisplaySprite, string name, string[] texts, Action onDisplay, Action onClick = null)
			{
				// Empty paths become null so the null checks in GetLoadPathList and OnEndLoad
				// treat "" the same as no path.
				if (loadTexPath == string.Empty)
					loadTexPath = null;
				if (fetchTexPath == string.Empty)
					fetchTexPath = null;

				_key = key;
				_isSelectable = isSelectable;
				_isNewItemMethod = isNewItemMethod;
				_loadTexPath = loadTexPath;
				_fetchTexPath = fetchTexPath;
				_isDisplaySprite = isDisplaySprite;
				_name = name;
				_texts = texts;
				_onDisplay = onDisplay;

				OnClick = onClick;

				// Takes the new-item flag once at build time; Open refreshes it for every item
				// through UpdateIsNewItem.
				UpdateIsNewItem();
				Texture = null;
			}
			public bool IsMatchKey(string key)
			{
				return _key == key;
			}
			public void UpdateIsNewItem()
			{
				if (_isNewItemMethod != null)
					IsNewItem = _isNewItemMethod();
			}
			/// <summary>
			/// Runs from Page.OnEndLoad after the page's asset group has loaded, so the texture
			/// lookup happens only once the page's load has ended.
			/// </summary>
			public void OnEndLoad()
			{
				if (_fetchTexPath != null)
					Texture = Toolbox.ResourcesManager.LoadObject(_fetchTexPath, true, false) as Texture;
			}
			public void OnUnload()
			{
				Texture = null;
			}
		}

		/// <summary>
		/// 画面表示用ページ
		/// </summary>
		private class Page
		{
			/// <summary>
			/// WAITING means queued, LOADING means the queue started it, CANCELING means an unload
			/// was asked for during LOADING and is to be applied when the load ends.
			/// </summary>
			private enum LOAD_STATE
			{
				WAITING,
				LOADING,
				LOADED,
				UNLOADED,
				CANCELING,
			}

			/// <summary>
			/// Static, so all pages of every instance share one load order.
			/// </summary>
			private static LoadQueue s_loadQueue = new LoadQueue();

			/// <summary>
			/// Key this page uses in the shared queue, needed so Unload can remove a page that is
			/// still waiting.
			/// </summary>
			private readonly string _loadId;
			public readonly string _category;
			public List<PageItem> PageItemList { get; private set; }
			private LOAD_STATE _loadState = LOAD_STATE.UNLOADED;

			public Page(string category = null)
			{
				PageItemList = new List<PageItem>();
				_loadId = GetHashCode().ToString();
				_category = category;
			}
			public void AddItem(PageItem item)
			{
				PageItemList.Add(item);
			}
			/// <summary>
			/// Does nothing unless the page is UNLOADED, with one exception: a CANCELING page goes
			/// back to LOADING, which drops the pending unload. A page already WAITING is not
			/// re-queued, so a later preferential request does not move it.
			/// </summary>
			public void Load(bool isPreferential)
			{
				if (!IsLoadState(LOAD_STATE.UNLOADED))
				{
					if (IsLoadState(LOAD_STATE.CANCELING))
						SetLoadState(LOAD_STATE.LOADING);
					return;
				}

				SetLoadState(LOAD_STATE.WAITING);

				// The queue is handed OnStartLoad and OnEndLoad, which move the state to LOADING
				// and then LOADED.
				s_loadQueue.Add(isPreferential, _loadId, GetLoadPathList(), OnStartLoad, OnEndLoad);
				s_loadQueue.StartLoad();
			}
			private void OnStartLoad(string id)
			{
				SetLoadState(LOAD_STATE.LOADING);
			}
			private void OnEndLoad(string id)
			{
				// 読込中にUnloadが要求されていた場合は、読込完了後に解放する
				var prevState = _loadState;
				// LOADED is set first because Unload only releases a page in that state; for a
				// cancelled page the release then runs at once.
				SetLoadState(LOAD_STATE.LOADED);
				if (prevState == LOAD_STATE.CANCELING)
				{
					Unload();
				}
				else
				{
					for (var i = 0; i < PageItemList.Count; ++i)
						PageItemList[i].OnEndLoad();
				}
			}
			/// <summary>
			/// Frees assets only from LOADED. From LOADING it defers through CANCELING, and from
			/// WAITING it leaves the queue without loading, so the call is valid in any state and
			/// ignored when already UNLOADED.
			/// </summary>
			public void Unload()
			{
				if (IsLoadState(LOAD_STATE.LOADED))
				{
					SetLoadState(LOAD_STATE.UNLOADED);
					// Passes the path list built from the current items, the same way Load built
					// it.
					Toolbox.ResourcesManager.RemoveAssetGroup(GetLoadPathList());
					for (var i = 0; i < PageItemList.Count; ++i)
						PageItemList[i].OnUnload();
				}
				else if (IsLoadState(LOAD_STATE.LOADING))
				{
					// 読込中の場合は、読込完了処理でのUnload処理を有効にする
					SetLoadState(LOAD_STATE.CANCELING);
					return;
				}
				else if (IsLoadState(LOAD_STATE.WAITING))
				{
					// ロード待ちなら待ち状態から抜ける
					s_loadQueue.Remove(_loadId);
					SetLoadState(LOAD_STATE.UNLOADED);
				}
			}
			public bool IsLoaded()
			{
				return IsLoadState(LOAD_STATE.LOADED);
			}
			public bool IsLoading()
			{
				// Counts queued pages too, so LoadDisplayPage's limit covers pages not yet
				// started.
				return IsLoadState(LOAD_STATE.WAITING) || IsLoadState(LOAD_STATE.LOADING);
			}
			public bool IsUnloaded()
			{
				return IsLoadState(LOAD_STATE.UNLOADED);
			}
			public List<string> GetLoadPathList()
			{
				var list = new List<string>();
				for (var i = 0; i < PageItemList.Count; ++i)
				{
					var path = PageItemList[i]._loadTexPath;
					if (path != null)
						list.Add(path);
				}
				return list;
			}
			public void UpdateIsNewItem()
			{
				for (var i = 0; i < PageItemList.Count; ++i)
					PageItemList[i].UpdateIsNewItem();
			}
			private void SetLoadState(LOAD_STATE state)
			{
				_loadState = state;
			}
			private bool IsLoadState(LOAD_STATE state)
			{
				return _loadState == state;
			}
		}

		/// <summary>
		/// 画面に表示されているページのアイテム
		/// </summary>
		private class PageDisplayFrameItem
		{
			/// <summary>
			/// Handed back with the clicked item so OnClickPageItem can check whether that frame is
			/// displayed.
			/// </summary>
			private readonly PageDisplayFrame _parent;
			private readonly ImageSelectionMainItem _mainItem;
			private PageItem _attachedPageItem;
			public Action OnDisplay { get; private set; }

			public PageDisplayFrameItem(PageDisplayFrame parent, ImageSelectionMainItem mainItem, OnClickPageItemDelegate onClick, UIEventListener.VoidDelegate onDragStart, UIEventListener.VectorDelegate onDrag)
			{
				_parent = parent;
				_mainItem = mainItem;
				// The lambda reads _attachedPageItem when clicked rather than when built, so one
				// widget reports whichever item is attached at that moment, or null after
				// DetachPageItem.
				_mainItem.SetColliderCallback(_ => onClick(_attachedPageItem, _parent), onDragStart, onDrag);
				DetachPageItem();
			}
			public void AttachPageItem(PageItem pageItem)
			{
				_attachedPageItem = pageItem;
				_mainItem.SetActiveMainSprite(pageItem._isDisplaySprite);
				// Copies the texture at attach time; ChangeDisplayPage attaches only after the
				// page is LOADED, so fetched textures are in place by then.
				_mainItem.SetMainTexture(pageItem.Texture);
				_mainItem.SetName(pageItem._name);
				_mainItem.SetTexts(pageItem._texts);
				_mainItem.SetActiveNewMark(pageItem.IsNewItem);
				// Kept to be run once the frame reaches full alpha, through
				// PageDisplayFrame.OnDisplay.
				OnDisplay = pageItem._onDisplay;
			}
			public void DetachPageItem()
			{
				_attachedPageItem = null;
				_mainItem.SetMainTexture(null);
				_mainItem.SetActiveMainSprite(false);
				_mainItem.SetActiveNewMark(false);
				_mainItem.SetName(string.Empty);
				_mainItem.SetTexts(null);
				OnDisplay = null;
			}
			public void UpdateSelectMark(PageItem selectedPageItem)
			{
				// The null check keeps empty widgets from showing the mark when nothing is
				// selected, since a detached widget also holds null.
				_mainItem.SetActiveSelectMark(selectedPageItem != null && _attachedPageItem == selectedPageItem);
			}
		}

		/// <summary>
		/// 表示フレーム
		/// </summary>
		private class PageDisplayFrame
		{
			private enum STATE
			{
				NONE,
				APPEAR,
				DISPLAY,
				DISAPPEAR,
			}

			private STATE _state;
			private readonly UIPanel _panel;
			private readonly TweenPosition _tweenPos;
			private readonly TweenAlpha _tweenAlpha;
			private readonly Vector3 _defaultDisplayPos;
			/// <summary>
			/// The depth offset is added here because Appear and Disappear overwrite panel.depth
			/// from this value, so the offset Create later adds to every panel would otherwise be
			/// lost at the first tween.
			/// </summary>
			private readonly int _defaultDisplayPanelDepth;
			private readonly PageDisplayFrameItem[] _frameItemList;
			private Page _attachedPage;

			public PageDisplayFrame(GameObject pageGrid, GameObject partsMainItem, int addItemNum, int panelDepthAddValue, OnClickPageItemDelegate onClick, UIEventListener.VoidDelegate onDragStart, UIEventListener.VectorDelegate onDrag)
			{
				_state = STATE.NONE;
				_panel = pageGrid.GetComponent<UIPanel>();
				_tweenPos = pageGrid.GetComponent<TweenPosition>();
				_tweenAlpha = pageGrid.GetComponent<TweenAlpha>();
				_defaultDisplayPos = pageGrid.transform.localPosition;
				_defaultDisplayPanelDepth = _panel.depth + panelDepthAddValue;
				// Sized to the per-page maximum; AddItem starts a new page once a page holds that
				// many items, so AttachPage never indexes past this array.
				_frameItemList = new PageDisplayFrameItem[addItemNum];

				for (var i = 0; i < addItemNum; ++i)
				{
					var obj = NGUITools.AddChild(pageGrid, partsMainItem).GetComponent<ImageSelectionMainItem>();
					obj.gameObject.SetActive(true);
					// Widgets are named by index, e.g. "0(Clone)" to "7(Clone)" for eight per
					// page.
					obj.name = i + "(Clone)";
					_frameItemList[i] = new PageDisplayFrameItem(this, obj, onClick, onDragStart, onDrag);
				}	
				_attachedPage = null;
			}
			/// <summary>
			/// Fills the first pageItemList.Count widgets in order and clears the rest, e.g. a page
			/// of 3 with 8 widgets fills 0 to 2 and detaches 3 to 7.
			/// </summary>
			public void AttachPage(Page page)
			{
				_attachedPage = page;
				var pageItemList = _attachedPage.PageItemList;

				// ページが持つアイテム数をフレーム上に登録
				for (var i = 0; i < pageItemList.Count; ++i)
					_frameItemList[i].AttachPageItem(pageItemList[i]);

				// あふれてたMainItemは非活性に
				for (var i = pageItemList.Count; i < _frameItemList.Length; ++i)
					_frameItemList[i].DetachPageItem();
			}
			public void DetachPage()
			{
				for (var i = 0; i < _frameItemList.Length; ++i)
					_frameItemList[i].DetachPageItem();
				_attachedPage = null;
			}
			public bool IsDisplay()
			{
				return IsState(STATE.DISPLAY);
			}
			private bool IsState(STATE state)
			{
				return _state == state;
			}
			public void Appear(float moveX, float posDuration, float alphaDuration)
			{
				_state = STATE.APPEAR;
				// The incoming frame gets the default depth and the outgoing one a depth one
				// lower, so the page moving in is drawn over the page moving out.
				_panel.depth = _defaultDisplayPanelDepth;
				StartTween(true, moveX, posDuration, alphaDuration);
			}
			public void Disappear(float moveX, float posDuration, float alphaDuration)
			{
				_state = STATE.DISAPPEAR;
				_panel.depth = _defaultDisplayPanelDepth - 1;
				StartTween(false, moveX, posDuration, alphaDuration);
			}
			private void StartTween(bool isAppear, float moveX, float posDuration, float alphaDuration)
			{
				// Runs when the alpha tween ends: full alpha means the frame is shown and its
				// items' display callbacks fire, zero alpha means it has faded out and its page is
				// detached.
				EventDelegate.Callback onState = () =>
				{
					var value = _tweenAlpha.value;
					if (value >= 1f)
					{
						_state = STATE.DISPLAY;
						OnDisplay();
					}
					else if (value <= 0f)
					{
						_state = STATE.NONE;
						DetachPage();
					}
				};
				// Appearing moves from defaultPos + moveX to the default position, disappearing
				// moves the other way; e.g. moveX 100 from x 0 appears from x 100 back to 0.
				var appearPos = _defaultDisplayPos;
				appearPos.x += moveX;
				_tweenPos.from = isAppear ? appearPos : _defaultDisplayPos;
				_tweenPos.to = isAppear ? _defaultDisplayPos : appearPos;
				_tweenPos.duration = posDuration;
				_tweenPos.ResetToBeginning();
				_tweenPos.PlayForward();

				_tweenAlpha.from = isAppear ? 0f : 1f;
				_tweenAlpha.to = isAppear ? 1f : 0f;
				_tweenAlpha.duration = alphaDuration;
				_tweenAlpha.ResetToBeginning();
				_tweenAlpha.PlayForward();
				_tweenAlpha.SetOnFinished(onState);

				// With a zero duration the state change is applied at once instead of waiting for
				// the finish callback, which is then swapped for an empty one so it cannot run a
				// second time.
				if (alphaDuration <= 0f)
				{
					onState();
					_tweenAlpha.SetOnFinished(() => { });
				}
			}
			public void UpdateSelectMark(PageItem selectedPageItem)
			{
				for (var i = 0; i < _frameItemList.Length; ++i)
					_frameItemList[i].UpdateSelectMark(selectedPageItem);
			}
			/// <summary>
			/// Called only when the frame reaches full alpha; detached widgets have null callbacks
			/// and are skipped.
			/// </summary>
			private void OnDisplay()
			{
				for (var i = 0; i < _frameItemList.Length; ++i)
				{
					var onDisplay = _frameItemList[i].OnDisplay;
					if (onDisplay != null)
						onDisplay();
				}
			}
		}

		/// <summary>
		/// カテゴリ情報
		/// </summary>
		private class CategoryInfo
		{
			public readonly string _category;
			/// <summary>
			/// Page that receives the category's next item; a full one makes AddCategoryPage insert
			/// a new page right after it.
			/// </summary>
			public Page LastPage { get; set; }
			/// <summary>
			/// Count of items in LastPage, compared with _mainItemMaxNumPerPage by AddItem.
			/// </summary>
			public int LastPageItemNum { get; set; }

			public CategoryInfo(string category)
			{
				_category = category;
			}
		}

		[SerializeField]
		private GameObject _partsBaseUI;
		[SerializeField]
		private GameObject _partsPageGrid;
		[SerializeField]
		private GameObject _partsMainItem;

		/// <summary>
		/// ベースUIのコンポーネント
		/// </summary>
		private ImageSelectionBaseUI _baseUI;

		/// <summary>
		/// ページ表示用枠リスト
		/// </summary>
		private PageDisplayFrame[] _pageDisplayFrameList;

		/// <summary>
		/// メイン表示切替用ページフレーム
		/// </summary>
		private PageDisplayFrame _pageDisplayFrame_Main;

		/// <summary>
		/// サブ表示切替用ページフレーム
		/// </summary>
		private PageDisplayFrame _pageDisplayFrame_Sub;

		/// <summary>
		/// ページリスト
		/// </summary>
		private List<Page> _pageList = new List<Page>();

		/// <summary>
		/// カテゴリ情報リスト
		/// </summary>
		private List<CategoryInfo> _categoryInfoList = new List<CategoryInfo>();

		/// <summary>
		/// ページ数が0だった場合に挿入するダミーページ
		/// </summary>
		private Page _dummyPage;

		/// <summary>
		/// 現在表示しているページ番号
		/// </summary>
		private int _displayPageNo;

		/// <summary>
		/// 選択中のアイテム情報
		/// </summary>
		private PageItem _selectedPageItem;

		/// <summary>
		/// ページ変更中かどうか
		/// </summary>
		private bool _isChangingDisplayPage;

		/// <summary>
		/// ページ切替を中断するかどうか
		/// </summary>
		private bool _isInterruptChangeDisplayPage;

		/// <summary>
		/// ドラッグ中にページが切り替わったかどうか
		/// </summary>
		private bool _isChangedPrevPageOnDrag;

		/// <summary>
		/// ドラッグ中にページが切り替わったかどうか
		/// </summary>
		private bool _isChangedNextPageOnDrag;

		/// <summary>
		/// プレスボタン中にページが切り替わったかどうか
		/// </summary>
		private bool _isChangedPrevPageOnPressBtn;

		/// <summary>
		/// プレスボタン中にページが切り替わったかどうか
		/// </summary>
		private bool _isChangedNextPageOnPressBtn;

		/// <summary>
		/// ページ切り替えボタンを押してるかどうか
		/// </summary>
		private bool _isPressingPrevPageBtn;

		/// <summary>
		/// ページ切り替えボタンを押してるかどうか
		/// </summary>
		private bool _isPressingNextPageBtn;

		/// <summary>
		/// ページ切り替えボタンを押している時間
		/// </summary>
		private float _timePressingPrevPageBtn;

		/// <summary>
		/// ページ切り替えボタンを押している時間
		/// </summary>
		private float _timePressingNextPageBtn;

		/// <summary>
		/// リセット中かどうか
		/// </summary>
		public bool IsDuringReset { get; private set; }

		/// <summary>
		/// 開始時に部品を非表示状態にしておく
		/// </summary>
		private void Awake()
		{
			// The templates are only cloned, so they are hidden to keep just the copies on screen.
			_partsPageGrid.SetActive(false);
			_partsMainItem.SetActive(false);
		}

		/// <summary>
		/// 生成
		/// </summary>
		/// <param name="allPanelDepthAddValue">全パネルのdepthに足す値</param>
		public void Create(int allPanelDepthAddValue = 0)
		{
			// ベースUI作成
			_baseUI = NGUITools.AddChild(gameObject, _partsBaseUI).GetComponent<ImageSelectionBaseUI>();
			_baseUI.gameObject.SetActive(true);
			_baseUI.transform.localPosition = _partsBaseUI.transform.localPosition;
			_baseUI.SetPanelCallback(OnDragStart, OnDrag);
			_baseUI.SetPrevPageBtnCallback(OnPressToPrevBtn);
			_baseUI.SetNextPageBtnCallback(OnPressToNextBtn);

			// 表示フレーム作成
			_pageDisplayFrameList = new PageDisplayFrame[2];
			var localPos = _partsPageGrid.transform.localPosition;
			for (var i = 0; i < _pageDisplayFrameList.Length; ++i)
			{
				var frameObj = _baseUI.AddChildToPanel(_partsPageGrid);
				frameObj.SetActive(true);
				frameObj.name = "Frame" + i + "(Clone)";
				frameObj.transform.localPosition = localPos;
				_pageDisplayFrameList[i] = new PageDisplayFrame(frameObj, _partsMainItem, _mainItemMaxNumPerPage, allPanelDepthAddValue, OnClickPageItem, OnDragStart, OnDrag);
			}

			_pageDisplayFrame_Main = _pageDisplayFrameList[0];
			_pageDisplayFrame_Sub = _pageDisplayFrameList[1];

			// 項目追加前はページが0になるためダミーページを入れる
			AddDummyPage();

			// Applied after building so it reaches every UIPanel under this object, inactive ones
			// included, just once.
			if (allPanelDepthAddValue > 0)
			{
				var panelComponentList = gameObject.GetComponentsInChildren<UIPanel>(true);
				for (var i = 0; i < panelComponentList.Length; ++i)
					panelComponentList[i].depth += allPanelDepthAddValue;
			}
		}

		/// <summary>
		/// 追加したアイテムの削除
		// 複数回使う用途のみ使用可能(再初期化ではない)
		/// </summary>
		public IEnumerator Reset()
		{
			IsDuringReset = true;

			// ページ切り替え中なら途中で切り替え
			InterruptChangeDisplayPage();
			// Waits until the running ChangeDisplayPage sees the interrupt and clears the flag; if
			// no change is running the flag is false and this passes at once.
			while (_isInterruptChangeDisplayPage)
				yield return null;

			// 表示フレームを初期化
			for (var i = 0; i < _pageDisplayFrameList.Length; ++i)
				_pageDisplayFrameList[i].DetachPage();

			// ページリストの解放処理を流す
			for (var i = 0; i < _pageList.Count; ++i)
				_pageList[i].Unload();

			// 解放されていないページごとに1フレーム待つ
			for (var i = 0; i < _pageList.Count; ++i)
			{
				// Yields at most once per page still not unloaded when checked, giving pending
				// loads frames to finish before the list is cleared.
				if (!_pageList[i].IsUnloaded())
					yield return null;
			}

			// データの初期化
			_dummyPage = null;
			_pageList.Clear();
			_categoryInfoList.Clear();
			_displayPageNo = 0;
			AddDummyPage();

			IsDuringReset = false;
		}
		/// <summary>
		/// Must be called before Open; the new item goes on its category's last page, and a new
		/// category adds a page at the end.
		/// </summary>
		public void AddItem(string key, string category, bool isSelectable, IsNewItemDelegate isNewItemMethod, string loadTexPath, string fetchTexPath, bool isDisplaySprite, string name, string[] texts, Action onDisplay, Action onClick = null)
		{
			// 項目追加時点で削除する
			RemoveDummyPage();

			var item = new PageItem(key, isSelectable, isNewItemMethod, loadTexPath, fetchTexPath, isDisplaySprite, name, texts, onDisplay, onClick);

			var index = _categoryInfoList.FindIndex(info => info._category == category);
			CategoryInfo categoryInfo;
			if (index >= 0)
			{
				categoryInfo = _categoryInfoList[index];
			}
			else
			{
				categoryInfo = new CategoryInfo(category);
				_categoryInfoList.Add(categoryInfo);
				// A new category gets its first page here, so LastPage is never null by the time
				// an item is added below.
				AddCategoryPage(categoryInfo);
			}
			// Trace with 8 per page: items A1 to A8 fill page P1; A9 finds 8 items and gets P2
			// right after P1; a later B1 appends P3, and A17 is placed in a page inserted before
			// P3.
			if (categoryInfo.LastPageItemNum >= _mainItemMaxNumPerPage)
				AddCategoryPage(categoryInfo);

			categoryInfo.LastPage.AddItem(item);
			// Unloads the page the item went into, so its load state is reset and the next Load
			// builds the path list again including the new item; a loading page is unloaded when
			// its load ends.
			categoryInfo.LastPage.Unload();
			++categoryInfo.LastPageItemNum;
		}

		/// <summary>
		/// アイテム登録前に呼び出される
		/// </summary>
		private void AddDummyPage()
		{
			_dummyPage = new Page();
			_pageList.Add(_dummyPage);
		}

		/// <summary>
		/// アイテム登録後に呼び出される
		/// </summary>
		private void RemoveDummyPage()
		{
			if (_dummyPage != null)
			{
				_pageList.Remove(_dummyPage);
				_dummyPage = null;
			}
		}

		/// <summary>
		/// カテゴリページ作成
		/// </summary>
		/// <param name="categoryInfo">カテゴリ情報</param>
		private void AddCategoryPage(CategoryInfo categoryInfo)
		{
			// The page carries the category name so ChangeDisplayPage can show it in the category
			// label.
			var page = new Page(categoryInfo._category);
			if (categoryInfo.LastPage == null)
			{
				_pageList.Add(page);
			}
			else
			{
				var index = _pageList.IndexOf(categoryInfo.LastPage);
				// Inserting right after the category's last page keeps all its pages together even
				// when other categories were added in between.
				_pageList.Insert(index + 1, page);
			}
			categoryInfo.LastPage = page;
			categoryInfo.LastPageItemNum = 0;
		}

		/// <summary>
		/// オープン
		/// </summary>
		public void Open()
		{
			_isChangingDisplayPage = false;
			_isInterruptChangeDisplayPage = false;
			_isChangedPrevPageOnDrag = false;
			_isChangedNextPageOnDrag = false;
			_isChangedPrevPageOnPressBtn = false;
			_isChangedNextPageOnPressBtn = false;
			_isPressingPrevPageBtn = false;
			_isPressingNextPageBtn = false;
			_timePressingPrevPageBtn = 0f;
			_timePressingNextPageBtn = 0f;

			// With one page the buttons are hidden, and OnDrag also ignores drags.
			_baseUI.SetActivePrevPageBtn(!IsOnlyOnePage());
			_baseUI.SetActiveNextPageBtn(!IsOnlyOnePage());

			UpdateIsNewItem();

			// Started without animation, so both tweens take zero time and the first page appears
			// at once after it loads.
			UIManager.GetInstance().StartCoroutine(ChangeDisplayPage(false));
		}

		/// <summary>
		/// クローズ
		/// </summary>
		public void Close()
		{
			InterruptChangeDisplayPage();
		}

		/// <summary>
		/// 表示するページ番号を指定する
		/// </summary>
		/// <param name="pageNo">ページ番号</param>
		public void SetDisplayPage(int pageNo)
		{
			// Not range-checked: the value must be a valid index into the current page list before
			// LoadDisplayPage or Open use it.
			_displayPageNo = pageNo;
		}

		/// <summary>
		/// 表示ページの読み込み
		/// </summary>
		public void LoadDisplayPage()
		{
			// 表示中のページ読み込み
			_pageList[_displayPageNo].Load(true);

			// 表示中ページの前後のページを先読みする
			for (var i = 1; i <= _loadPageNumInAdvance / 2; ++i)
			{
				// With the default of 3 this loads one page each side, wrapping around; e.g. page
				// 0 of 5 also loads pages 1 and 4.
				_pageList[GetNormalizedPageNo(_displayPageNo + i)].Load(false);
				_pageList[GetNormalizedPageNo(_displayPageNo - i)].Load(false);
			}

			// 読込済み・読込中のページ数を数える
			var count = 0;
			for (var i = 0; i < _pageList.Count; ++i)
			{
				var page = _pageList[i];
				if (page.IsLoaded() || page.IsLoading())
					++count;
			}

			// 最大数を超えた場合、表示中のページ周辺以外を解放する
			if (count > _loadPageMaxNum)
			{
				// When the loaded and queued pages exceed the limit, all but the shown page and
				// limit/2 pages on each side are freed; with the default 15 that keeps 7 on each
				// side.
				UnloadAllPageExceptBasePage(_displayPageNo, _loadPageMaxNum / 2);
			}
		}

		/// <summary>
		/// 表示ページ以外のUnload処理
		/// </summary>
		public void UnloadAllPageExceptDisplayPage()
		{
			UnloadAllPageExceptBasePage(_displayPageNo, _loadPageNumInAdvance / 2);
		}

		/// <summary>
		/// 指定ページ番号以外を解放する
		/// </summary>
		/// <param name="basePageNo">基準とするページ番号</param>
		/// <param name="aroundOffset">周囲にあるページを解放しないオフセット</param>
		private void UnloadAllPageExceptBasePage(int basePageNo, int aroundOffset)
		{
			// Marks pages to keep; offsets wrap, so with fewer pages than 2 × aroundOffset + 1
			// every page is marked and nothing is freed.
			var valid = new bool[_pageList.Count];
			valid[basePageNo] = true;

			// 基準ページ前後の読込対象はtrue
			for (int i = 1; i <= aroundOffset; ++i)
			{
				valid[GetNormalizedPageNo(basePageNo - i)] = true;
				valid[GetNormalizedPageNo(basePageNo + i)] = true;
			}

			// 非アクティブ時はUnload処理
			for (var i = 0; i < _pageList.Count; ++i)
			{
				if (!valid[i])
					_pageList[i].Unload();
			}
		}

		/// <summary>
		/// 前のページへ
		/// </summary>
		private void ToPrevPage(bool isPlaySe = false)
		{
			// Wraps before the first page, e.g. page 0 of 4 goes to page 3.
			_displayPageNo = GetNormalizedPageNo(--_displayPageNo);
			UIManager.GetInstance().StartCoroutine(ChangeDisplayPage(true, false, isPlaySe));
		}

		/// <summary>
		/// 次のページへ
		/// </summary>
		private void ToNextPage(bool isPlaySe = false)
		{
			_displayPageNo = GetNormalizedPageNo(++_displayPageNo);
			UIManager.GetInstance().StartCoroutine(ChangeDisplayPage(true, true, isPlaySe));
		}

		/// <summary>
		/// ページ変更
		/// </summary>
		/// <param name="isAnimate">演出ありで移動するかどうか</param>
		/// <param name="isToNext">next側へのページ変更か</param>
		/// <param name="isPlaySe">SEを再生するかどうか</param>
		private IEnumerator ChangeDisplayPage(bool isAnimate, bool isToNext = false, bool isPlaySe = false)
		{
			// Labels and loading are refreshed even when a change is already running, so rapid
			// flips update the labels at once, e.g. page index 2 of 5 shows "3 / 5".
			_baseUI.SetCategoryLabel(_pageList[_displayPageNo]._category);
			_baseUI.SetPageLabel((_displayPageNo + 1) + " / " + _pageList.Count);

			LoadDisplayPage();

			// Only one change runs at a time; the running one re-reads _displayPageNo in its wait
			// loop, so later flips are picked up as long as the target page is not yet loaded.
			if (_isChangingDisplayPage)
				yield break;
			_isChangingDisplayPage = true;
			UIManager.GetInstance().createInSceneCenterLoading(false, true, true);

			// フレーム入れ替え 移動してから元ページを非表示へ
			SwapPageDisplayFrame();
			var moveDist = _baseUI._pageDisappearMovingDist;
			var duration = _baseUI._pageDisappearTime;
			// Going to the next page moves the old page by -moveDist while the new one comes in
			// from +moveDist, so both slide the same way.
			_pageDisplayFrame_Sub.Disappear(isToNext ? -moveDist : moveDist, isAnimate ? duration : 0f, isAnimate ? duration : 0f);

			// 表示ページの読込待ち
			while (!_pageList[_displayPageNo].IsLoaded())
			{
				// Close and Reset set this flag; the frame that faded out is not restored and the
				// loading indicator is closed before stopping.
				if (_isInterruptChangeDisplayPage)
				{
					// 中断
					UIManager.GetInstance().closeInSceneCenterLoading(true);
					_isChangingDisplayPage = false;
					_isInterruptChangeDisplayPage = false;
					yield break;
				}
				yield return null;
			}

			// メインページ表示 移動しながらフレームに表示
			_pageDisplayFrame_Main.AttachPage(_pageList[_displayPageNo]);
			UpdateSelectMark();
			moveDist = _baseUI._pageAppearMovingDist;
			duration = _baseUI._pageAppearTime;
			_pageDisplayFrame_Main.Appear(isToNext ? moveDist : -moveDist, isAnimate ? duration : 0f, isAnimate ? duration : 0f);

			if (isPlaySe)
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
			UIManager.GetInstance().closeInSceneCenterLoading(true);
			_isChangingDisplayPage = false;
			// Cleared here too, so an interrupt asked for just as the change ends does not affect
			// the next change.
			_isInterruptChangeDisplayPage = false;
		}

		/// <summary>
		/// ページ変更を中断する
		/// </summary>
		private void InterruptChangeDisplayPage()
		{
			// Only sets the flag while a change is running, because only ChangeDisplayPage clears
			// it; otherwise Reset would wait forever.
			if (_isChangingDisplayPage)
				_isInterruptChangeDisplayPage = true;
		}

		/// <summary>
		/// 表示フレームのメインとサブを入れ替える
		/// </summary>
		private void SwapPageDisplayFrame()
		{
			var tmp = _pageDisplayFrame_Main;
			_pageDisplayFrame_Main = _pageDisplayFrame_Sub;
			_pageDisplayFrame_Sub = tmp;
		}

		/// <summary>
		/// ページのアイテムが押された契機で呼ばれるハンドラ(GUIアイテム側)
		/// </summary>
		/// <param name="pageItem">選択されたページアイテム</param>
		/// <param name="frame">そのページアイテムが描画されているフレーム</param>
		private void OnClickPageItem(PageItem pageItem, PageDisplayFrame frame)
		{
			// 選択不可
			if (pageItem == null || !pageItem._isSelectable || !frame.IsDisplay())
				return;

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
			ChangeSelectItem(pageItem);
			pageItem.OnClick.Call();
		}

		/// <summary>
		/// ドラッグが開始された契機で呼ばれるハンドラ
		/// </summary>
		/// <param name="g">上パネル</param>
		private void OnDragStart(GameObject g)
		{
			// Resets the one-flip-per-direction guards so each new drag can flip pages again.
			_isChangedPrevPageOnDrag = false;
			_isChangedNextPageOnDrag = false;
		}

		/// <summary>
		/// ドラッグされた契機で呼ばれるハンドラ
		/// </summary>
		/// <param name="g">上パネル</param>
		/// <param name="delta">移動量</param>
		private void OnDrag(GameObject g, Vector2 delta)
		{
			// ページが1つの場合は、ページをめくらない
			if (IsOnlyOnePage())
				return;

			// ボタン操作中は処理しない
			if (_isPressingPrevPageBtn || _isPressingNextPageBtn)
				return;

			// Compares the movement of a single drag event with the threshold, not a running
			// total, so only a fast enough move flips a page.
			if (delta.x >= _baseUI._dragDistForChangePage)
			{
				if (!_isChangedPrevPageOnDrag)
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
					ToPrevPage();
					_isChangedPrevPageOnDrag = true;
					// Allows one flip per direction per drag: dragging right and then left within
					// one drag flips back once, but further right moves do nothing until the
					// direction changes.
					_isChangedNextPageOnDrag = false;
				}
			}
			else if (delta.x <= -_baseUI._dragDistForChangePage)
			{
				if (!_isChangedNextPageOnDrag)
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
					ToNextPage();
					_isChangedPrevPageOnDrag = false;
					_isChangedNextPageOnDrag = true;
				}
			}
		}

		/// <summary>
		/// 前ページ移動ボタンをプレスした契機で呼ばれるハンドラ
		/// </summary>
		/// <param name="g">ボタン</param>
		/// <param name="state">押されているかどうか</param>
		private void OnPressToPrevBtn(GameObject g, bool state)
		{
			// プレス状態を記録
			_isPressingPrevPageBtn = state;

			// プレス解除時はクリック判定
			if (state)
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
				// If the other button is already held, this press is marked as used so its release
				// does not flip a page.
				_isChangedPrevPageOnPressBtn = _isPressingNextPageBtn;
				_timePressingPrevPageBtn = 0f;
			}
			else
			{
				// A tap flips one page on release, unless held long enough for Update to flip
				// already, or while the other button is held.
				if (!_isChangedPrevPageOnPressBtn && !_isPressingNextPageBtn)
					ToPrevPage();
				_isChangedPrevPageOnPressBtn = false;
			}
		}

		/// <summary>
		/// 次ページ移動ボタンをプレスした契機で呼ばれるハンドラ
		/// </summary>
		/// <param name="g">ボタン</param>
		/// <param name="state">押されているかどうか</param>
		private void OnPressToNextBtn(GameObject g, bool state)
		{
			// プレス状態を記録
			_isPressingNextPageBtn = state;

			// プレス解除時はクリック判定
			if (state)
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
				// Same as the prev button: a press while prev is held is marked used so the
				// release does not flip.
				_isChangedNextPageOnPressBtn = _isPressingPrevPageBtn;
				_timePressingNextPageBtn = 0f;
			}
			else
			{
				// Flips on release only if Update did not already flip during this press and the
				// prev button is not held.
				if (!_isChangedNextPageOnPressBtn && !_isPressingPrevPageBtn)
					ToNextPage();
				_isChangedNextPageOnPressBtn = false;
			}
		}

		/// <summary>
		/// 更新
		/// </summary>
		private void Update()
		{
			// 次と前で一緒に押している場合は無視
			if (_isPressingPrevPageBtn ^ _isPressingNextPageBtn)
			{
				// Exactly one button is held here; the timer repeats, e.g. with a threshold of 0.5
				// s, holding for 1.6 s flips pages at 0.5, 1.0 and 1.5 s.
				if (_isPressingPrevPageBtn)
				{
					_timePressingPrevPageBtn += Time.deltaTime;

					// 続けて押すとページをめくる
					if (_timePressingPrevPageBtn >= _baseUI._pressTimeForChangePage)
					{
						_timePressingPrevPageBtn = 0f;
						// Marks the press as used so letting go after a repeat does not flip one
						// extra page.
						_isChangedPrevPageOnPressBtn = true;
						ToPrevPage(true);
					}
				}
				else
				{
					_timePressingNextPageBtn += Time.deltaTime;

					// 続けて押すとページをめくる
					if (_timePressingNextPageBtn >= _baseUI._pressTimeForChangePage)
					{
						_timePressingNextPageBtn = 0f;
						_isChangedNextPageOnPressBtn = true;
						ToNextPage(true);
					}
				}
			}
			else
			{
				// With both or neither held, both timers go back to zero so a later hold starts
				// counting from scratch.
				_timePressingPrevPageBtn = 0f;
				_timePressingNextPageBtn = 0f;
			}
		}

		/// <summary>
		/// 選択中のアイテムキーを取得する
		/// </summary>
		/// <returns>選択中のアイテムがいれば、そのキー</returns>
		public string GetSelectedItemKey()
		{
			if (_selectedPageItem == null)
				return null;
			return _selectedPageItem._key;
		}

		/// <summary>
		/// 指定アイテムキーを選択状態にする
		/// </summary>
		/// <param name="key">選択状態にするアイテムキー</param>
		/// <returns>アイテムが見つかったページ番号</returns>
		public int SelectItemWithKey(string key)
		{
			var pageNo = 0;
			// The initial 0 is overwritten, since FindItemWithKey always assigns its out
			// parameter.
			var targetPageItem = FindItemWithKey(key, out pageNo);

			if (targetPageItem != null)
			{
				ChangeSelectItem(targetPageItem);
				return pageNo;
			}
			else
			{
				// An unknown key clears the selection, and the current page number is returned so
				// a caller can use the result with SetDisplayPage either way.
				ChangeSelectItem(null);
				return _displayPageNo;
			}
		}
		/// <summary>
		/// 指定したアイテムキーを検索する
		/// </summary>
		/// <param name="key">検索するアイテムキー</param>
		/// <param name="pageNo">キーが見つかったページ番号(見つかってなければ0)</param>
		/// <returns>見つかったアイテム(見つからなければnull)</returns>
		private PageItem FindItemWithKey(string key, out int pageNo)
		{
			// Searches pages in list order and returns the first match; an empty dummy page is
			// passed over.
			for (var i = 0; i < _pageList.Count; ++i)
			{
				var page = _pageList[i];
				for (var j = 0; j < page.PageItemList.Count; ++j)
				{
					var item = page.PageItemList[j];
					if (item.IsMatchKey(key))
					{
						pageNo = i;
						return item;
					}
				}
			}
			pageNo = 0;
			return null;
		}
		/// <summary>
		/// アイテム選択を切り替える
		/// </summary>
		/// <param name="item">選択状態にするアイテム</param>
		private void ChangeSelectItem(PageItem item)
		{
			_selectedPageItem = item;
			// Updates both frames, so the mark is also right on the frame that is fading out.
			UpdateSelectMark();
		}

		/// <summary>
		/// 選択中のアイテムの表示を更新
		/// </summary>
		private void UpdateSelectMark()
		{
			for (var i = 0; i < _pageDisplayFrameList.Length; ++i)
				_pageDisplayFrameList[i].UpdateSelectMark(_selectedPageItem);
		}

		/// <summary>
		/// 新規取得判定更新
		/// </summary>
		private void UpdateIsNewItem()
		{
			// Refreshes every item on every page, whether it is loaded or not, so new marks are up
			// to date when pages are attached.
			for (var i = 0; i < _pageList.Count; ++i)
				_pageList[i].UpdateIsNewItem();
		}

		/// <summary>
		/// 指定ページ番号をページ数の範囲内の値に補正する
		/// </summary>
		/// <param name="pageNo">指定ページ番号</param>
		/// <returns>ページ数の範囲内の値に補正したページ番号</returns>
		private int GetNormalizedPageNo(int pageNo)
		{
			var pageCount = _pageList.Count;
			// Wraps by repeated add or subtract of the page count, e.g. with 5 pages, 6 becomes 1
			// and -1 becomes 4; it relies on the list being non-empty, which the dummy page
			// ensures.
			while (pageNo >= pageCount)
				pageNo -= pageCount;
			while (pageNo < 0)
				pageNo += pageCount;
			return pageNo;
		}

		/// <summary>
		/// ページが1つかどうか
		/// </summary>
		/// <returns>ページが1つかどうか</returns>
		private bool IsOnlyOnePage()
		{
			// True both for the dummy page alone and for a single real page, so with one category
			// of up to 8 items page flips stay disabled.
			return _pageList.Count == 1;
		}
	}
}
