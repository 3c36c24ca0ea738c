/*
 * Builds a paged dialog that shows cards grouped under name headings, two rows of eight cards per
 * page. Init starts a coroutine that loads every card object once, splits the groups into pages,
 * creates a hidden card detail dialog and shows page 1, setting IsReady only at the end. Card
 * objects stay parked under a pool object and are reparented into freshly built table rows
 * whenever a page is shown, then sent back to the pool on the next page change. Page buttons, drag
 * paging and page icons are wired up only when there is more than one page. Asset paths gathered
 * during loading are released when the component is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Cute.Toolbox;
using UnityEngine;

namespace Wizard
{
    public class CardGroupDialog : MonoBehaviour
    {
        [SerializeField] private UITable _itemTable;
        [SerializeField] private CardGroupDialogGroupNameItem _groupNameItemOriginal;
        [SerializeField] private CardGroupDialogCardGridItem _cardGridItemOriginal;
        [SerializeField] private UIWidget _groupPaddingItemOriginal;
        [SerializeField] private UIWidget _cardPaddingItemOriginal;
        [SerializeField] private GameObject _cardPool;

        [SerializeField] private GameObject _pageChangeButtonsRoot;
        [SerializeField] private UIButton _previousPageButton;
        [SerializeField] private UIButton _nextPageButton;
        [SerializeField] private UIEventListener _dragCollider;

        [SerializeField] private GameObject _pageIconsRoot;

        [SerializeField] private GameObject _cardDetailRoot;

        /// <summary>
        /// Asset paths taken from ResourcesManager while cards load; released as a group in
        /// OnDestroy.
        /// </summary>
        private List<string> _unloadAssetList = new List<string>();

        /// <summary>
        /// A page holds ROW_NUM_MAX rows of COL_NUM_MAX cards, so at most 16 cards, and each group
        /// starts on a new row.
        /// </summary>
        private const int ROW_NUM_MAX = 2;
        private const int COL_NUM_MAX = 8;
        private const float CARD_SCALE = 0.55f;
        private readonly Vector3 CARD_NEW_LABEL_POS = Vector3.down * 150f;
        private const int FIRST_PAGE_NO = 1;
        private const float DRAG_THRESHOLD = 70f;

        public bool IsReady { get; private set; } = false;

        /// <summary>
        /// One entry per page, each listing the groups (or slices of a group) shown on it; built by
        /// CreatePageInfo.
        /// </summary>
        private List<List<CardGroupDialogCardGroup>> _pageInfoList;

        /// <summary>
        /// Every loaded card object for the whole dialog, looked up by card id whenever a page is
        /// laid out.
        /// </summary>
        private List<UIBase_CardManager.CardObjData> _cardObjectList;

        private int PageNum => _pageInfoList.Count;
        /// <summary>
        /// Page numbers are 1-based; SetActivePage indexes _pageInfoList with pageNo - 1.
        /// </summary>
        private int _activePageNo = FIRST_PAGE_NO;

        private CardDetailUI _cardDetailDialog;

        private PageIcons _pageIcons;
        /// <summary>
        /// When true, previous/next wrap between the first and last page and the buttons are not
        /// hidden at the ends.
        /// </summary>
        private bool _isLoopPage = false;
        /// <summary>
        /// Set by a drag start and cleared once a drag has turned a page, so one drag turns at most
        /// one page.
        /// </summary>
        private bool _isDrag = false;

        public void Init(List<CardGroupDialogCardGroup> groupList)
        {
            // Returns at once; callers should wait for IsReady before relying on the dialog's
            // contents.
            StartCoroutine(InitCoroutine(groupList));
        }

        private IEnumerator InitCoroutine(List<CardGroupDialogCardGroup> groupList)
        {
            _pageChangeButtonsRoot.SetActive(false);

            // Loading must finish before SetActivePage, because laying out a page moves these card
            // objects into the table.
            yield return StartCoroutine(CreateCardObjectCoroutine(
                groupList.SelectMany(x => x.CardInfoList).ToList()));
            CreatePageInfo(groupList);
            // Card click handlers added during loading read _cardDetailDialog only when clicked,
            // so it just has to exist before the first click.
            CreateCardDetailDialog();

            var isViewPageChangeButton = (PageNum > 1);
            _pageChangeButtonsRoot.SetActive(isViewPageChangeButton);
            _dragCollider.gameObject.SetActive(isViewPageChangeButton);
            _pageIconsRoot.SetActive(isViewPageChangeButton);

            // With a single page no button, drag or icon handlers are attached and _pageIcons
            // stays null.
            if (isViewPageChangeButton)
            {
                UIEventListener.Get(_previousPageButton.gameObject).onClick = (g) => PreviousPage();
                UIEventListener.Get(_nextPageButton.gameObject).onClick = (g) => NextPage();

                _dragCollider.onDragStart = OnDragStart;
                _dragCollider.onDrag = OnDrag;
                _pageIcons = NGUITools.AddChild(_pageIconsRoot, Resources.Load<GameObject>("UI/layoutParts/PageIcons")).GetComponent<PageIcons>();
                _pageIcons.Init(PageNum, 16, 26);
            }

            SetActivePage(FIRST_PAGE_NO);
            IsReady = true;
        }

        private void OnDestroy()
        {
            ResourcesManager.RemoveAssetGroup(_unloadAssetList);
            _unloadAssetList.Clear();
        }

        private IEnumerator CreateCardObjectCoroutine(List<Tuple<int, int>> cardInfoList)
        {
            bool isCreated = false;
            // Requests card objects for the ids (first of each pair); the callback runs when
            // loading is done and sets isCreated, which the loop below polls once per frame.
            UIManager.GetInstance().CardLoadSelect(null, cardInfoList.Select(x => x.first).ToList(), gameObject.layer, true, () =>
            {
                var cardObjList = UIManager.GetInstance().getCardList2DObjs();

                // Copies the manager's list and then clears it, so this dialog keeps the objects
                // and later loads start from an empty list.
                _cardObjectList = new List<UIBase_CardManager.CardObjData>(cardObjList);
                cardObjList.Clear();

                var resourcePathList = ResourcesManager.CardListAssetPathList;
                // Takes the asset paths the same way, copy then clear, so OnDestroy can release
                // exactly the paths this dialog loaded.
                _unloadAssetList.AddRange(new List<string>(resourcePathList));
                resourcePathList.Clear();

                // Objects are paired with cardInfoList by index, so the number shown on object i
                // comes from cardInfoList[i].second.
                for (int i = 0; i < _cardObjectList.Count; i++)
                {
                    var cardObject = _cardObjectList[i].CardObj;
                    var cardListTemplate = cardObject.GetComponent<CardListTemplate>();
                    cardListTemplate.SetParentAndResetPos(_cardPool.transform);
                    cardListTemplate.SetScale(CARD_SCALE);
                    cardListTemplate.SetNewLabelPos(CARD_NEW_LABEL_POS);
                    cardListTemplate.SetNum(cardInfoList[i].second);

                    var eventListener = cardListTemplate.AddColliderToFrame();
                    // Each card opens the detail dialog on click and also forwards drags, so
                    // swiping across a card turns the page like swiping the drag collider.
                    eventListener.onClick = (g) => _cardDetailDialog.OnPushCardDetailOn(cardObject);
                    eventListener.onDragStart = OnDragStart;
                    eventListener.onDrag = OnDrag;
                }

                isCreated = true;
            });

            while (!isCreated)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Splits groups into pages of ROW_NUM_MAX rows; a group uses whole rows, and a group that
        /// overflows is cut, the rest continuing on the next page under the same name. Example:
        /// group A with 10 cards takes 2 rows and fills page 1; group B with 20 cards puts 16 on
        /// page 2 and 4 on page 3.
        /// </summary>
        private void CreatePageInfo(List<CardGroupDialogCardGroup> groupList)
        {
            _pageInfoList = new List<List<CardGroupDialogCardGroup>>();
            var rowIndex = 0;
            var cardIndex = 0;
            var pageGroupList = new List<CardGroupDialogCardGroup>();
            for (int i = 0; i < groupList.Count; i++)
            {
                var groupInfo = groupList[i];
                // Card slots left on the current page: 16 on an empty page, 8 after one row is
                // used.
                var row = (ROW_NUM_MAX - rowIndex) * COL_NUM_MAX;
                var cardNum = groupInfo.CardInfoList.Count;
                var rest = cardNum - cardIndex;
                var takeCount = Mathf.Min(row, rest);
                pageGroupList.Add(new CardGroupDialogCardGroup(groupInfo.GroupName, groupInfo.CardInfoList.Skip(cardIndex).Take(takeCount).ToList()));
                cardIndex += takeCount;
                // Rows used is ceil(takeCount / 8): 10 cards gives 9/8+1 = 2. An empty group gives
                // (-1)/8+1 = 1, since integer division truncates toward zero, so it still takes a
                // row.
                rowIndex += (takeCount - 1) / COL_NUM_MAX + 1;
                if (cardIndex == cardNum)
                {
                    cardIndex = 0;
                }
                else
                {
                    // Group not finished, which only happens when the page is full: step back so
                    // the same group continues on the next page from cardIndex.
                    i--;
                }
                if (rowIndex >= ROW_NUM_MAX)
                {
                    _pageInfoList.Add(pageGroupList);
                    pageGroupList = new List<CardGroupDialogCardGroup>();
                    rowIndex = 0;
                }
            }
            // Adds a partly filled last page; with an empty groupList no page is added and PageNum
            // is 0.
            if (pageGroupList.Count > 0)
            {
                _pageInfoList.Add(pageGroupList);
            }
        }

        /// <summary>
        /// Rebuilds the table for the page: padding between groups, a name label per group, and one
        /// grid per 8 cards with padding between grids. Example: 10 cards give name, grid of 8,
        /// padding, grid of 2.
        /// </summary>
        private void SetActivePage(int pageNo)
        {
            _activePageNo = pageNo;
            _pageIcons?.SetActivePageNo(pageNo);

            if (!_isLoopPage)
            {
                // End buttons are hidden only when paging does not wrap.
                _previousPageButton.gameObject.SetActive(pageNo != FIRST_PAGE_NO);
                _nextPageButton.gameObject.SetActive(pageNo != PageNum);
            }

            ResetItemTable();

            var groupList = _pageInfoList[pageNo - 1];
            var tableObj = _itemTable.gameObject;
            for (int i = 0; i < groupList.Count; i++)
            {
                var groupInfo = groupList[i];
                if (i != 0)
                {
                    NGUITools.AddChild(tableObj, _groupPaddingItemOriginal.gameObject);
                }
                NGUITools.AddChild(tableObj, _groupNameItemOriginal.gameObject).GetComponent<CardGroupDialogGroupNameItem>().Label.text = groupInfo.GroupName;
                UIGrid grid = null;
                for(int j = 0; j < groupInfo.CardInfoList.Count; j++)
                {
                    if (j % COL_NUM_MAX == 0)
                    {
                        if (j != 0)
                        {
                            NGUITools.AddChild(tableObj, _cardPaddingItemOriginal.gameObject);
                        }
                        grid = NGUITools.AddChild(tableObj, _cardGridItemOriginal.gameObject).GetComponent<CardGroupDialogCardGridItem>().Grid;
                    }
                    // Each card id on the page needs a loaded object with matching ids; First
                    // throws InvalidOperationException if none matches.
                    _cardObjectList.First(x => x.ids == groupInfo.CardInfoList[j].first).CardObj.transform.parent = grid.transform;
                    grid.Reposition();
                }
            }
            _itemTable.Reposition();
        }

        /// <summary>
        /// Cards go back to the pool before the table's children are destroyed, so they are not
        /// destroyed along with the grids they sat in.
        /// </summary>
        private void ResetItemTable()
        {
            foreach (var cardObject in _cardObjectList)
            {
                cardObject.CardObj.transform.parent = _cardPool.transform;
            }
            foreach (Transform t in _itemTable.GetChildList())
            {
                GameObject.Destroy(t.gameObject);
            }
        }

        private void CreateCardDetailDialog()
        {
            _cardDetailDialog = DialogCreator.CreateCardDetailDialog(_cardDetailRoot, "Detail");
            _cardDetailDialog.IsShowFlavorTextButton = true;
            _cardDetailDialog.IsShowVoiceButton = true;
            _cardDetailDialog.IsShowEvolutionButton = true;
            // Created hidden; card clicks pass their card object to it.
            _cardDetailDialog.gameObject.SetActive(false);
        }

        private void PreviousPage()
        {
            var isFirst = (_activePageNo == FIRST_PAGE_NO);
            if (isFirst && !_isLoopPage)
            {
                return;
            }

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
            // On page 1 this is reached only when looping, and wraps to the last page.
            SetActivePage(isFirst ? PageNum : _activePageNo - 1);
        }

        private void NextPage()
        {
            var isLast = (_activePageNo == PageNum);
            if (isLast && !_isLoopPage)
            {
                return;
            }

            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
            // On the last page this is reached only when looping, and wraps to page 1.
            SetActivePage(isLast ? FIRST_PAGE_NO : _activePageNo + 1);
        }

        private void OnDragStart(GameObject g)
        {
            _isDrag = true;
        }

        private void OnDrag(GameObject g, Vector2 vec)
        {
            if (!_isDrag) return;

            // A rightward move of at least 70 goes back a page and a leftward one of at least 70
            // goes forward; smaller moves keep _isDrag set so a later drag event can still turn
            // the page.
            if (vec.x >=  DRAG_THRESHOLD)
            {
                _isDrag = false;
                PreviousPage();
                return;
            }
            else if (vec.x <= -DRAG_THRESHOLD)
            {
                _isDrag = false;
                NextPage();
            }
        }
    }

    /// <summary>
    /// A group's name and its pairs, whose first is the card id matched against loaded objects and
    /// whose second is the number passed to SetNum.
    /// </summary>
    public class CardGroupDialogCardGroup
    {
        public string GroupName { get; }
        public List<Tuple<int, int>> CardInfoList { get; }

        public CardGroupDialogCardGroup(string groupName, List<Tuple<int, int>> cardInfoList)
        {
            GroupName = groupName;
            CardInfoList = cardInfoList;
        }
    }
}
