/*
 * Shows a list of ItemAcquireHistory entries in a recycling wrap scroll. Start builds a fixed pool
 * of ten holder objects under WrapContent, each wrapping one child cloned from Item, and registers
 * InitScrollItem as the wrap callback. Assigning CurrentList toggles the empty label, and
 * resetScrollWrap must follow so the wrap index range matches the list. As the view scrolls, the
 * wrap content passes each pooled holder a non-positive realIndex, which is negated to pick the
 * list entry, and SetHistoryItem fills the child through AchievementWindowBase.
 */
using System.Collections.Generic;
using Wizard.Scripts.Network.Data.TableData;
using UnityEngine;

/// <summary>
/// 贈与履歴表示コンポーネント
/// </summary>
public class DialogRewardScroll : MonoBehaviour
{

    [SerializeField]
    private UIWrapContentWizard WrapContent;
    [SerializeField]
    private GameObject Item;
    [SerializeField]
    private UIScrollBarWrapContent ScrollBar;
    [SerializeField]
    private WrapContentsScrollBarSize WrapScrollbar;
    [SerializeField]
    private UIScrollView ScrollView;
    [SerializeField]
    private UILabel _emptyLabel;

    private const int SCROLL_ITEM_COUNT = 10; //スクロールアイテムの数
    private const int HISTORY_ITEM_SPRITE_WIDTH = 800;
    private GameObject[] Items;

    private List<ItemAcquireHistory> _currentList;
    public List<ItemAcquireHistory> CurrentList
    {
        get
        {
            return _currentList;
        }
        set
        {
            _currentList = value;
            // Expects a non-null list; an empty list shows the empty label.
            _emptyLabel.gameObject.SetActive(_currentList.Count == 0);
        }
    }

    public ResourceHandler Handler { get; set; }

    public void Start()
    {
        CreateSomeItems();

        WrapContent.onInitializeItem = InitScrollItem;

        ScrollBar.m_WrapContents = WrapContent;
    }

    /// <summary>
    /// ScrollViewの情報をリセット
    /// </summary>
    public void resetScrollWrap()
    {
        // Indices run downward from 0, so a list of 5 entries gives the range -4..0, and an empty
        // list gives a minIndex of 1, above maxIndex.
        WrapContent.minIndex = -(CurrentList.Count - 1);
        WrapContent.maxIndex = 0;
        ScrollView.ResetPosition();
        WrapContent.resetItems();
        WrapScrollbar.ContentUpdate();
        ScrollView.ResetPosition();
        ScrollBar.gameObject.SetActive(true);
        ScrollView.UpdateScrollbars();
    }

    /// <summary>
    /// 外部から呼ばれるメソッド
    /// </summary>
    /// <param name="obj">制御するオブジェクト（子があること前提）</param>
    /// <param name="wrapIndex">制御するオブジェクトのリスト内index</param>
    /// <param name="realIndex">表示した際に割り当てられるindex</param>
    private void InitScrollItem(GameObject obj, int wrapIndex, int realIndex)
    {
        GameObject item = obj.transform.GetChild(0).gameObject;
        // A realIndex of 0 maps to entry 0 and -3 to entry 3; a holder outside 0..Count-1 hides
        // its child instead of being filled.
        if (-realIndex < 0 || -realIndex >= CurrentList.Count)
        {
            item.SetActive(false);
        }
        else
        {
            item.SetActive(true);
            int index = -realIndex;
            // Only the final entry is flagged, so SetHistoryItem passes false for it and true for
            // every other row.
            SetHistoryItem(item, CurrentList[index], index == (CurrentList.Count - 1));
        }
    }

    private void SetHistoryItem(GameObject item, ItemAcquireHistory history, bool isLastItem)
    {
        // The width is forced back to 800 each time a pooled row is reused.
        item.GetComponent<UISprite>().width = HISTORY_ITEM_SPRITE_WIDTH;
        item.GetComponent<AchievementWindowBase>().SetHistoryItem(history, !isLastItem, Handler);
    }

    /// <summary>
    /// ScrollItemの生成
    /// </summary>
    private void CreateSomeItems()
    {
        // The pool size stays at ten whatever the list length, because the wrap content recycles
        // these holders as rows scroll past.
        Items = new GameObject[SCROLL_ITEM_COUNT];
        for (int i = 0; i < SCROLL_ITEM_COUNT; i++)
        {
            GameObject go = new GameObject();
            Transform t = go.transform;

            t.parent = WrapContent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = WrapContent.gameObject.layer;

            // Each holder's only child is this clone, which InitScrollItem relies on when it reads
            // GetChild(0).
            NGUITools.AddChild(go, Item).SetActive(true);
            go.SetActive(true);

            Items[i] = go;
        }
    }
}
