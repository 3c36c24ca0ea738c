using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;

namespace Wizard
{
    /// <summary>
    /// 画像選択（シリーズ絞り込みあり）: pages of images filtered by series, one of them selected.
    /// </summary>
    public class FilteringImageSelection : MonoBehaviour
    {
        #region 定数

        private const int LOAD_GENERATION_MAX = 1 << 10;
        private const int LOAD_GENERATION_MIN = -(1 << 10);

        private const float FLICK_MARGIN = 70.0f;

        private const int SERIES_DIALOG_DEPTH = 500;
        private const int SERIES_ALL_INDEX = -1;

        #endregion
        #region SerializeField

        [Header("Objects")]
        [SerializeField]
        protected UITexture _selectedItemTexture = null;

        [SerializeField]
        protected UILabel _selectedItemNameLabel = null;

        [SerializeField]
        private UIButton _seriesButton = null;

        [SerializeField]
        private UILabel _selectedSeriesLabel = null;

        [SerializeField]
        private UIButton _nextPageButton = null;

        [SerializeField]
        private UIButton _prevPageButton = null;

        [SerializeField]
        private UILabel _pageHeadlineLabel = null;

        [SerializeField]
        private UILabel _pageNumberLabel = null;

        [SerializeField]
        private FilteringImageSelectionItem _itemTemplate = null;

        [SerializeField]
        private GameObject _itemParent = null;

        [SerializeField]
        private GameObject _dragArea = null;

        [SerializeField]
        private GameObject _noItemText = null;

        /// <summary>選択を決定するボタン（画面によって使わないものは非表示にする）</summary>
        public GameObject changeBtn = null;

        [Header("Settings")]
        [SerializeField]
        private float _pageAppearMoveDistance = 700.0f;

        [SerializeField]
        private float _pageDisappearMoveDistance = 700.0f;

        [SerializeField]
        private float _pageAppearTime = 0.4f;

        [SerializeField]
        private float _pageDisappearTime = 0.15f;

        [SerializeField]
        private int _loadMax = 80;

        [SerializeField]
        private int _itemNumPerPage = 10;

        #endregion
        #region 変数

        private List<FilteringImageSelectionItem> _itemList = null;

        /// <summary>表示中のページで使われているアイテム</summary>
        protected List<FilteringImageSelectionItem> activeItemList = new List<FilteringImageSelectionItem>();
        private List<ItemData> _dataList = null;
        private List<ItemData> _nextDataList = new List<ItemData>();

        private ItemData _selectedItemData = null;

        private int _pageIndexMax = 0;
        private int _pageIndex = 0;

        private bool _isLoading = false;
        private int _currentLoadGeneration = 0;

        private bool _canUpdateItems = false;
        private bool _isPaging = false;

        private Vector3 _pageCenterPosition = Vector3.zero;

        private TweenPosition _pageMoveTweenPosition = null;
        private TweenAlpha _pageMoveTweenAlpha = null;

        private List<SeriesData> _seriesList = null;
        private int _selectedSeriesIndex = SERIES_ALL_INDEX;
        private int _selectedSeriesDrumIndex = 0;

        protected UIManager _uiManager = null;
        protected SoundMgr _soundManager = null;

        #endregion
        #region プロパティ

        private bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                if (_isLoading)
                {
                    _uiManager.createInSceneCenterLoading(true, false, true, null);
                }
                else
                {
                    _uiManager.closeInSceneCenterLoading(true, false);
                }
            }
        }

        public bool IsDuringReset { get; private set; }

        #endregion
        #region 初期化

        public virtual void Initialize(int itemMax, int seriesMax)
        {
            _uiManager = UIManager.GetInstance();
            _soundManager = GameMgr.GetIns().GetSoundMgr();

            _itemList = new List<FilteringImageSelectionItem>(_itemNumPerPage);
            _dataList = new List<ItemData>(_itemNumPerPage);

            for (int i = 0; i < _itemNumPerPage; i++)
            {
                var item = NGUITools.AddChild(_itemParent.gameObject, _itemTemplate.gameObject)
                    .GetComponent<FilteringImageSelectionItem>();
                _itemList.Add(item);
            }

            _itemTemplate.gameObject.SetActive(false);

            _pageMoveTweenPosition = _itemParent.GetComponent<TweenPosition>();
            _pageMoveTweenAlpha = _itemParent.GetComponent<TweenAlpha>();

            _pageCenterPosition = _itemParent.transform.localPosition;

            _seriesList = new List<SeriesData>(seriesMax);

            _pageHeadlineLabel.text = SystemText.Get("Profile_0016");

            SetObjectAsFlicker(_dragArea);

            // シリーズ絞り込みのセットアップ
            EventDelegate.Add(_seriesButton.onClick, () => CreateSeriesSelectionDialog());
            _selectedSeriesLabel.text = SystemText.Get("Card_0186");

            // ページ送りのセットアップ
            EventDelegate.Add(_nextPageButton.onClick, () => OnNextPage());
            EventDelegate.Add(_prevPageButton.onClick, () => OnPreviousPage());
        }

        public void AddSeries(int seriesId, string seriesName)
        {
            if (_seriesList == null)
            {
                return;
            }

            var data = new SeriesData(seriesId, seriesName);
            _seriesList.Add(data);
        }

        /// <summary>
        /// The paths of the textures an item loads: one path, a list of them, or none (null).
        /// </summary>
        public class TexturePaths
        {
            public readonly List<string> _paths;

            private TexturePaths(List<string> paths)
            {
                _paths = paths;
            }

            public static implicit operator TexturePaths(string path)
            {
                return new TexturePaths(path != null ? new List<string>() { path } : null);
            }

            public static implicit operator TexturePaths(List<string> paths)
            {
                return new TexturePaths(paths);
            }
        }

        public void AddItem(
            string key,
            int seriesId,
            bool isOwned,
            TexturePaths tmpPath,
            string path,
            bool isUseMaterial,
            string getNameStr,
            string[] getDescriptionStrList,
            Func<bool> isNewFunc,
            Action onShow,
            bool isTimeLimit,
            bool isPremium)
        {
            if (_dataList == null)
            {
                return;
            }

            var data = new ItemData(
                key,
                seriesId,
                isOwned,
                tmpPath != null ? tmpPath._paths : null,
                path,
                isUseMaterial,
                getNameStr,
                getDescriptionStrList,
                isNewFunc,
                onShow,
                isTimeLimit,
                isPremium);
            _dataList.Add(data);
        }

        public void SelectItemWithKey(string key)
        {
            if (_dataList == null)
            {
                return;
            }

            var index = _dataList.FindIndex(data => data.IsMatchKey(key));
            if (index < 0)
            {
                return;
            }

            var data = _dataList[index];

            _selectedItemData = data;
            SetSelectedDisplay(data);
        }

        #endregion
        #region 開始と終了

        /// <summary>
        /// Opens on the page that holds targetData within the current filter. A null or missing
        /// target falls back to page 0. After the load finishes, the grid is filled and the loading
        /// indicator is cleared.
        /// </summary>
        public void SetTargetPage(ItemData targetData)
        {
            int pageIndex = 0;

            if (targetData != null)
            {
                int dataIndex = GetFilteringDataList().FindIndex(data => data.IsMatchKey(targetData._key));
                if (dataIndex >= 0)
                {
                    pageIndex = dataIndex / _itemNumPerPage;
                }
            }

            _pageIndex = pageIndex;
            SetPage(_pageIndex, PreloadType.Both, () =>
            {
                _canUpdateItems = true;
                _uiManager.StartCoroutine(UpdateItems());

                IsLoading = false;
            });
        }

        public string GetSelectedItemKey()
        {
            if (_selectedItemData == null)
            {
                return string.Empty;
            }

            return _selectedItemData._key;
        }

        /// <summary>
        /// isShowAll opens on every series; otherwise the series chosen last time stays.
        /// notDisplay opens on the first page instead of the page of the selected item.
        /// </summary>
        public void Open(bool isShowAll = false, bool notDisplay = false)
        {
            UpdateIsNewItem();
            if (isShowAll || _selectedSeriesIndex >= _seriesList.Count)
            {
                SetSeries(SERIES_ALL_INDEX);
            }
            else
            {
                SetSeries(_selectedSeriesIndex);
            }
            SetTargetPage(notDisplay ? null : _selectedItemData);
        }

        /// <summary>
        /// Requests unload of every item, then yields while any is not yet Unloaded. An item that
        /// was Canceling becomes Unloaded only after its load completes.
        /// </summary>
        public IEnumerator Reset()
        {
            IsDuringReset = true;

            foreach (var data in _dataList)
            {
                // The check is per index and waits until that item is unloaded before moving
                // on to the next one.
                data.Unload();
            }

            for (int i = 0, count = _dataList.Count; i < count; i++)
            {
                while (_dataList[i].IsUnloaded() == false)
                {
                    yield return null;
                }
            }

            IsDuringReset = false;
        }

        private void OnDestroy()
        {
            UnloadAllTexture();
        }

        #endregion
        #region ページング

        private void OnNextPage()
        {
            Paging(true);
        }

        private void OnPreviousPage()
        {
            Paging(false);
        }

        /// <summary>
        /// Blocked while a tween or a load is in progress, so that rapid flicks and wheel ticks
        /// cannot stack page changes.
        /// </summary>
        private void Paging(bool isNext)
        {
            if (_isPaging || IsLoading || IsOnlyOnePage())
            {
                return;
            }

            _pageIndex = GetLoopPageIndex(isNext ? _pageIndex + 1 : _pageIndex - 1, _pageIndexMax);

            _soundManager.PlaySe(Se.TYPE.SYS_SLIDE_BTN);

            // The outgoing tween's UpdateItems waits on this flag, so the new page is not drawn
            // into the grid until SetPage's load has finished.
            _canUpdateItems = false;

            _isPaging = true;

            // Order matters: slide out, then fill items once loaded, then slide in, then allow
            // paging again. SetPage below can call back synchronously when nothing needs loading.
            StartPageMoveTween(false, isNext, () =>
            {
                _uiManager.StartCoroutine(UpdateItems(() =>
                {
                    StartPageMoveTween(true, isNext, () =>
                    {
                        _isPaging = false;
                    });
                }));
            });

            var preloadType = isNext ? PreloadType.Next : PreloadType.Prev;
            SetPage(_pageIndex, preloadType, () =>
            {
                _canUpdateItems = true;
                IsLoading = false;
            });
        }

        private void StartPageMoveTween(bool isAppear, bool isNext, Action onFinish = null)
        {
            if (isAppear)
            {
                Vector3 appearPosition = _pageCenterPosition;
                appearPosition.x += (isNext ? _pageAppearMoveDistance : -_pageAppearMoveDistance);
                _pageMoveTweenPosition.from = appearPosition;
                _pageMoveTweenPosition.to = _pageCenterPosition;
                _pageMoveTweenPosition.duration = _pageAppearTime;

                _pageMoveTweenAlpha.from = 0.0f;
                _pageMoveTweenAlpha.to = 1.0f;
            }
            else
            {
                Vector3 disappearPosition = _pageCenterPosition;
                disappearPosition.x += (isNext ? -_pageDisappearMoveDistance : _pageDisappearMoveDistance);
                _pageMoveTweenPosition.from = _pageCenterPosition;
                _pageMoveTweenPosition.to = disappearPosition;
                _pageMoveTweenPosition.duration = _pageDisappearTime;

                _pageMoveTweenAlpha.from = 1.0f;
                _pageMoveTweenAlpha.to = 0.0f;
            }

            if (onFinish != null)
            {
                _pageMoveTweenPosition.SetOnFinished(new EventDelegate(() =>
                {
                    onFinish();
                }));
            }

            _pageMoveTweenPosition.ResetToBeginning();
            _pageMoveTweenPosition.PlayForward();
            _pageMoveTweenAlpha.ResetToBeginning();
            _pageMoveTweenAlpha.PlayForward();
        }

        #endregion
        #region データの設定

        /// <summary>
        /// Recomputes the page range from the filtered list, then clamps pageIndex to it. For
        /// example, 23 items with 10 per page gives a max index of (23-1)/10 = 2. With no items the
        /// max index is (0-1)/10 = 0, because integer division truncates toward zero, so one empty
        /// page is shown.
        /// </summary>
        private void SetPage(int pageIndex, PreloadType preloadType, Action onFinish = null)
        {
            var filteringDataList = GetFilteringDataList();

            // ページ番号修正
            _pageIndexMax = (filteringDataList.Count - 1) / _itemNumPerPage;
            _noItemText.SetActive(filteringDataList.Count == 0);

            // ページ送りボタンの設定
            bool enablePaging = !IsOnlyOnePage();
            _nextPageButton.gameObject.SetActive(enablePaging);
            _prevPageButton.gameObject.SetActive(enablePaging);

            _pageIndex = Mathf.Min(Mathf.Max(pageIndex, 0), _pageIndexMax);
            UpdatePageNumber();

            // This uses the pageIndex argument, not the clamped _pageIndex, so an out-of-range
            // argument yields an empty or mismatched page.
            _nextDataList = filteringDataList.Skip(pageIndex * _itemNumPerPage).Take(_itemNumPerPage).ToList();

            foreach (var data in _nextDataList)
            {
                data._onDisplayAction.Call();
            }

            var preloadDataList = new List<ItemData>(
                preloadType == PreloadType.Both ? _itemNumPerPage * 2 : _itemNumPerPage);
            if (preloadType == PreloadType.Prev || preloadType == PreloadType.Both)
            {
                var prevPageIndex = GetLoopPageIndex(_pageIndex - 1, _pageIndexMax);
                // With a single page the neighbour wraps back to the current page, so it is
                // skipped to avoid preloading the current page again.
                if (prevPageIndex != _pageIndex)
                {
                    preloadDataList.AddRange(
                        filteringDataList.Skip(prevPageIndex * _itemNumPerPage).Take(_itemNumPerPage));
                }
            }
            if (preloadType == PreloadType.Next || preloadType == PreloadType.Both)
            {
                var nextPageIndex = GetLoopPageIndex(_pageIndex + 1, _pageIndexMax);
                if (nextPageIndex != _pageIndex)
                {
                    preloadDataList.AddRange(
                        filteringDataList.Skip(nextPageIndex * _itemNumPerPage).Take(_itemNumPerPage));
                }
            }

            // The loading indicator is raised only when the visible page actually needs loading.
            // The finish callback passed in is what clears it.
            if (!IsAllTextureLoaded(_nextDataList))
            {
                IsLoading = true;
            }

            LoadTexture(_nextDataList, preloadDataList, () =>
            {
                onFinish.Call();
            });

            // テクスチャ削除
            int dataCount = _dataList.Count(data => !data.IsUnloaded());
            int unloadNum = dataCount - _loadMax;
            if (unloadNum > 0)
            {
                UnloadTexture(unloadNum);
            }
        }

        #endregion
        #region テクスチャの操作

        private void LoadTexture(
            List<ItemData> nextDataList, List<ItemData> exceptPreloadDataList, Action onFinishNext = null)
        {
            // The counter is rebased at its cap so that it stays bounded. After the increment,
            // every item touched here is newer than anything rebased.
            if (_currentLoadGeneration == LOAD_GENERATION_MAX)
            {
                ResetLoadGeneration();
            }

            _currentLoadGeneration++;

            // Visible, preloaded and selected items are all stamped with the newest generation.
            // UnloadTexture evicts the lowest generations first, so these are the last to be
            // freed.
            foreach (var data in nextDataList)
            {
                data._loadGeneration = _currentLoadGeneration;
            }
            foreach (var data in exceptPreloadDataList)
            {
                data._loadGeneration = _currentLoadGeneration;
            }
            if (_selectedItemData != null)
            {
                _selectedItemData._loadGeneration = _currentLoadGeneration;
            }

            var nextLoadDataList = nextDataList.Where(data => !data.IsLoaded()).ToList();
            var nextLoadDataCount = nextLoadDataList.Count;

            // 表示する分を読み込む
            if (nextLoadDataCount > 0)
            {
                foreach (var data in nextLoadDataList)
                {
                    data.OnStartLoad();
                }

                var nextLoadPathCollect = CollectLoadPaths(nextLoadDataList);

                _uiManager.StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(nextLoadPathCollect, () =>
                {
                    foreach (var data in nextLoadDataList)
                    {
                        data.OnEndLoad();
                        if (data == _selectedItemData)
                        {
                            SetSelectedDisplay(data);
                        }
                    }

                    onFinishNext.Call();
                }, true));
            }

            // 表示しない分を読み込む
            var preloadDataList = exceptPreloadDataList.Except(nextDataList).Where(data => !data.IsLoaded()).ToList();
            if (preloadDataList.Count > 0)
            {
                foreach (var data in preloadDataList)
                {
                    data.OnStartLoad();
                }

                var preloadPathCollect = CollectLoadPaths(preloadDataList);

                _uiManager.StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(preloadPathCollect, () =>
                {
                    foreach (var data in preloadDataList)
                    {
                        data.OnEndLoad();
                    }
                }, true));
            }

            // 全てがロードされていて読み込みが必要なかった場合はすぐに表示する
            if (nextLoadDataCount == 0)
            {
                onFinishNext.Call();
            }
        }

        private List<string> CollectLoadPaths(List<ItemData> dataList)
        {
            // Capacity treats a null path list as zero, but AddRange still throws on null. Items
            // without load paths therefore must not reach here; IsLoaded keeps items that use no
            // texture out of the load lists.
            var pathCollect = new List<string>(dataList.Sum(data => data._loadTexturePaths != null ? data._loadTexturePaths.Count : 0));
            foreach (var data in dataList)
            {
                pathCollect.AddRange(data._loadTexturePaths);
            }
            return pathCollect;
        }

        /// <summary>
        /// Frees the unloadNum live entries with the lowest generations. Because a Loading entry
        /// only moves to Canceling, it still counts as live until its load finishes, so the live
        /// count can stay above _loadMax for a while.
        /// </summary>
        private void UnloadTexture(int unloadNum)
        {
            var unloadDataList = _dataList.Where(data => !data.IsUnloaded()).OrderBy(data => data._loadGeneration).Take(unloadNum);
            foreach (var data in unloadDataList)
            {
                data.Unload();
            }
        }

        private void UnloadAllTexture()
        {
            // nothing was loaded by a selection destroyed before it was set up
            if (_dataList == null)
            {
                return;
            }
            foreach (var data in _dataList.Where(data => !data.IsUnloaded()))
            {
                data.Unload();
            }
        }

        /// <summary>
        /// Spins once per frame until the current page's textures are ready. Grid slots past the
        /// data count are hidden.
        /// </summary>
        private IEnumerator UpdateItems(Action onFinish = null)
        {
            while (_canUpdateItems == false)
            {
                yield return null;
            }

            activeItemList.Clear();
            for (int i = 0; i < _itemNumPerPage; i++)
            {
                var item = _itemList[i];
                var itemObj = item.gameObject;

                if (i >= _nextDataList.Count)
                {
                    itemObj.SetActive(false);
                    item.SetVisible(false);

                    continue;
                }

                activeItemList.Add(item);

                itemObj.SetActive(true);
                item.SetVisible(true);

                var data = _nextDataList[i];

                item.SetItemData(data);

                item.SetTexture(data.Texture);

                item.SetActiveSelectMark(data == _selectedItemData);

                item.SetActiveNewMark(data.IsNew);

                SetObjectAsFlicker(itemObj);

                var button = itemObj.GetComponent<UIButton>();
                // Each lambda captures its own data, and the old onClick is cleared first, so a
                // reused slot never fires for the previous item.
                button.name = data._key;

                button.onClick.Clear();
                button.onClick.Add(new EventDelegate(() =>
                {
                    _soundManager.PlaySe(Se.TYPE.SYS_TOGGLE_ON);

                    if (data._isSelectable)
                    {
                        OnClickSelectableItem(data);
                    }
                    else
                    {
                        OnClickNonSelectableItem(data);
                    }
                }));
            }

            OnFinish();

            if (onFinish != null)
            {
                // コルーチンが1フレーム待っても実際の更新が反映されていなかった場合が存在する
                yield return null;

                onFinish();
            }

            yield break;
        }

        #endregion
        #region 選択項目の更新と表示

        protected virtual void OnClickSelectableItem(ItemData data)
        {
            _selectedItemData = data;
            SetSelectedDisplay(data);
            UpdateSelectMark();
        }

        protected virtual void OnClickNonSelectableItem(ItemData data)
        {

        }

        /// <summary>ページのアイテムを更新し終えた時</summary>
        protected virtual void OnFinish()
        {

        }

        private void UpdateSelectMark()
        {
            for (int i = 0, count = _itemList.Count; i < count; i++)
            {
                var item = _itemList[i];
                item.SetActiveSelectMark(item.Data == _selectedItemData);
            }
        }

        private void UpdateIsNewItem()
        {
            for (int i = 0, count = _dataList.Count; i < count; i++)
            {
                _dataList[i].UpdateIsNewItem();
            }
        }

        protected virtual void SetSelectedDisplay(ItemData data)
        {
            if (_selectedItemTexture != null)
            {
                _selectedItemTexture.mainTexture = data.Texture;
                _selectedItemTexture.enabled = data.Texture != null;
            }

            if (_selectedItemNameLabel != null)
            {
                _selectedItemNameLabel.SetWrapText(data._name);
            }
        }

        #endregion
        #region シリーズ絞り込み関連

        private class SeriesData
        {
            public int _id;
            public string _name;

            public SeriesData(int id, string name)
            {
                _id = id;
                _name = name;
            }
        }

        private void CreateSeriesSelectionDialog()
        {
            _soundManager.PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            var seriesNameList = new List<string>(_seriesList.Count + 1);

            seriesNameList.Add(SystemText.Get("Card_0186"));

            for (int i = 0, count = _seriesList.Count; i < count; i++)
            {
                seriesNameList.Add(_seriesList[i]._name);
            }

            // Drum index 0 is the "all" entry, so the drum index is the series index plus 1
            // (SERIES_ALL_INDEX -1 maps to 0).
            _selectedSeriesDrumIndex = _selectedSeriesIndex + 1;
            var dialog = DrumrollDialog.Create(
                seriesNameList,
                _selectedSeriesDrumIndex,
                index =>
                {
                    _selectedSeriesDrumIndex = index;
                },
                null,
                null,
                "");
            dialog.SetPanelDepth(SERIES_DIALOG_DEPTH);
            // The panels are raised above SERIES_DIALOG_DEPTH so the drum draws over the dialog
            // frame. Child panels are offset by an additional amount on top of their own depth.
            dialog.InsideObject.GetComponent<UIPanel>().depth = SERIES_DIALOG_DEPTH + 1;
            foreach (var panel in dialog.InsideObject.GetComponentsInChildren<UIPanel>())
            {
                panel.depth += SERIES_DIALOG_DEPTH + 2;
            }

            dialog.SetTitleLabel(SystemText.Get("Card_0185"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.DecisionBtn);
            dialog.onPushButton1 = () =>
            {
                var seriesIndex = _selectedSeriesDrumIndex - 1;
                if (seriesIndex != _selectedSeriesIndex)
                {
                    SetSeries(seriesIndex);
                    SetTargetPage(null);
                }
            };
        }

        private void SetSeries(int seriesIndex)
        {
            _selectedSeriesIndex = seriesIndex;

            if (seriesIndex == SERIES_ALL_INDEX)
            {
                _selectedSeriesLabel.text = SystemText.Get("Card_0186");
                return;
            }

            _selectedSeriesLabel.text = _seriesList[seriesIndex]._name;
        }

        #endregion
        #region データのフィルタリング

        /// <summary>
        /// For the "all" filter this returns the live _dataList itself; otherwise it returns a new
        /// filtered copy.
        /// </summary>
        private List<ItemData> GetFilteringDataList()
        {
            if (_selectedSeriesIndex == SERIES_ALL_INDEX)
            {
                return _dataList;
            }

            var selectedSeries = _seriesList[_selectedSeriesIndex]._id;
            return _dataList.Where(x => x._series == selectedSeries).ToList();
        }

        #endregion
        #region 補助メソッド

        /// <summary>
        /// pageIndexをpageIndexMaxでループする
        /// </summary>
        /// <param name="pageIndex">ループ計算する対象のpageIndex</param>
        /// <param name="pageIndexMax">pageIndexのmax値</param>
        /// <returns>ループ計算した結果のpageIndex</returns>
        private int GetLoopPageIndex(int pageIndex, int pageIndexMax)
        {
            if (pageIndex > pageIndexMax)
            {
                return 0;
            }
            if (pageIndex < 0)
            {
                return pageIndexMax;
            }
            return pageIndex;
        }

        /// <summary>
        /// ページ数の表示を更新する
        /// </summary>
        private void UpdatePageNumber()
        {
            _pageNumberLabel.text = string.Format(SystemText.Get("Profile_0040"), _pageIndex + 1, _pageIndexMax + 1);
        }

        /// <summary>
        /// 指定したオブジェクトのScrollViewをフリック可能にする
        /// </summary>
        /// <param name="targetObj">フリック可能にしたい対象</param>
        private void SetObjectAsFlicker(GameObject targetObj)
        {
            // A single drag event whose x-delta reaches FLICK_MARGIN turns the page. Paging's
            // guards stop repeats while the tween runs.
            UIEventListener.Get(targetObj).onDrag = (obj, delta) =>
            {
                // ドラッグ中
                if (delta.x >= FLICK_MARGIN)
                {
                    // 右にドラッグ中
                    OnPreviousPage();
                }
                else if (delta.x <= -FLICK_MARGIN)
                {
                    // 左にドラッグ中
                    OnNextPage();
                }
            };

            UIEventListener.Get(targetObj).onScroll = (obj, delta) =>
            {
                // スクロール中
                if (delta > 0)
                {
                    // 上にマウスホイール回転中
                    OnPreviousPage();
                }
                else
                {
                    // 下にマウスホイール回転中
                    OnNextPage();
                }
            };
        }

        /// <summary>
        /// Rebases generations so the counter can start again from 0 without breaking oldest-first
        /// eviction. Live entries that were positive are shifted down by LOAD_GENERATION_MAX, so
        /// 1000 becomes -24 and keeps its order below every new generation. Entries at 0 or below
        /// all collapse to LOAD_GENERATION_MIN.
        /// </summary>
        private void ResetLoadGeneration()
        {
            for (int i = 0, count = _dataList.Count; i < count; i++)
            {
                var data = _dataList[i];
                if (data.IsUnloaded() == false)
                {
                    // 論理上開放されてないものは
                    data._loadGeneration = data._loadGeneration > 0
                        ? data._loadGeneration - LOAD_GENERATION_MAX
                        : LOAD_GENERATION_MIN;
                }
            }

            _currentLoadGeneration = 0;
        }

        private bool IsOnlyOnePage()
        {
            return _pageIndexMax == 0;
        }

        private bool IsAllTextureLoaded(List<ItemData> dataList)
        {
            return dataList.All(data => data.IsLoaded());
        }

        #endregion
        #region データ

        public class ItemData
        {
            private enum LoadState
            {
                Unloaded,
                Loading,
                Loaded,
                Canceling
            }

            public readonly string _key;

            public readonly int _series;

            public readonly bool _isSelectable;

            public readonly List<string> _loadTexturePaths;
            public readonly string _fetchTexturePath;

            public readonly bool _isDisplaySprite;

            public readonly string _name;
            public readonly string[] _texts;

            public readonly Func<bool> _isNewFunc;
            public readonly Action _onDisplayAction;

            public readonly bool _isTimeLimit;
            public readonly bool _isPremium;

            public bool IsNew { get; private set; }
            public bool IsUnuseTexture { get; private set; }

            public Texture Texture { get; private set; }

            private LoadState _loadState = LoadState.Unloaded;

            public int _loadGeneration = 0;

            public ItemData(
                string key,
                int series,
                bool isSelectable,
                List<string> loadTexturePaths,
                string fetchTexturePath,
                bool isDisplaySprite,
                string name,
                string[] texts,
                Func<bool> isNewFunc,
                Action onDisplayAction,
                bool isTimeLimit,
                bool isPremium)
            {
                _key = key;
                _series = series;
                _isSelectable = isSelectable;
                _loadTexturePaths = loadTexturePaths;
                _fetchTexturePath = fetchTexturePath;
                _isDisplaySprite = isDisplaySprite;
                _name = name;
                _texts = texts;
                _isNewFunc = isNewFunc;
                _onDisplayAction = onDisplayAction;
                _isTimeLimit = isTimeLimit;
                _isPremium = isPremium;

                UpdateIsNewItem();

                IsUnuseTexture = (_loadTexturePaths == null) && (_fetchTexturePath == null);
                Texture = null;
            }

            public bool IsMatchKey(string key)
            {
                return _key == key;
            }

            public void UpdateIsNewItem()
            {
                if (_isNewFunc != null)
                {
                    IsNew = _isNewFunc();
                }
            }

            public void OnStartLoad()
            {
                _loadState = LoadState.Loading;
            }

            /// <summary>
            /// The state is captured before being set to Loaded so that a cancel requested mid-load
            /// can still be seen. Unload then finds Loaded and releases the group at once, and the
            /// fetched texture is never assigned.
            /// </summary>
            public void OnEndLoad()
            {
                LoadState tempState = _loadState;
                _loadState = LoadState.Loaded;

                if (tempState == LoadState.Canceling)
                {
                    Unload();
                    return;
                }

                if (_fetchTexturePath != null)
                {
                    Texture = Cute.Toolbox.ResourcesManager.LoadObject(_fetchTexturePath, true, false) as Texture;
                }
            }

            /// <summary>
            /// Loading becomes Canceling so that OnEndLoad unloads once the group arrives; Loaded
            /// releases the asset group and drops the texture. Unloaded and Canceling are left as
            /// they are, so calling this twice is harmless.
            /// </summary>
            public void Unload()
            {
                var tempState = _loadState;

                switch (tempState)
                {
                    case LoadState.Loading:
                        _loadState = LoadState.Canceling;
                        break;
                    case LoadState.Loaded:
                        _loadState = LoadState.Unloaded;
                        Texture = null;
                        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadTexturePaths);
                        break;
                }
            }

            /// <summary>
            /// Items with no load path and no fetch path count as loaded for paging and the loading
            /// indicator, even while their state stays Unloaded.
            /// </summary>
            public bool IsLoaded()
            {
                return _loadState == LoadState.Loaded || IsUnuseTexture;
            }

            public bool IsLoading()
            {
                return _loadState == LoadState.Loading;
            }

            public bool IsUnloaded()
            {
                return _loadState == LoadState.Unloaded;
            }
        }

        #endregion
        #region enum

        private enum PreloadType
        {
            Both,
            Prev,
            Next
        }

        #endregion
    }
}
