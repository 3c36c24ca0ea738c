/*
 * Builds the list of owned ticket items from master data and shows it in a recycling scroll list,
 * or a placeholder when none are owned. Init collects one ItemColumn and one icon path per ticket
 * and sets up the wrap content and scroll bar. It then hides the parent dialog behind a loading
 * indicator until the icon group has loaded. _OnInitializeItem fills each visible row through
 * UserTicketCountContents.SetData, whose button callback closes the parent dialog. OnDestroy
 * releases the icon group.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using static Cute.Toolbox;
using Data = Wizard.Data;
using UserGoods = Wizard.UserGoods;
using Item = Wizard.Item;

public class UserTicketCountDialog : MonoBehaviour
{
	[SerializeField]
	private UIWrapContent _wrapContents;

	[SerializeField]
	private WrapContentsScrollBarSize _wrapScrollbarSize;

	[SerializeField]
	private UIScrollBarWrapContent _wrapScrollbarContents;

	[SerializeField]
	private GameObject _noItemObject;

    private DialogBase _parentDialog;

    private List<string> _loadFileList = new List<string>();


    private List<UserTicketCountContents.ItemColumn> _itemList = new List<UserTicketCountContents.ItemColumn>();


    public void Init(DialogBase parentDialog)
    {
        this._parentDialog = parentDialog;

		// One struct variable is reused for every entry; List.Add stores a copy, so each added row
		// keeps its own values.
		var item = new UserTicketCountContents.ItemColumn ();

		// masterLoadが終わってからじゃないと取得できない
		for (int ii = 0; ii < Data.Master.ItemList.Count; ii++)
		{
			// 入手数を取得
			var itemNum = Wizard.PlayerStaticData.GetItemNum(Data.Master.ItemList[ii].UserGoodsId);

			if (
				itemNum > 0 && Item.IsTicket(UserGoods.Type.Item, Data.Master.ItemList[ii].UserGoodsId)
			)
			{
				item.UserGoodsId    = Data.Master.ItemList[ii].UserGoodsId;
				item.IconTextureName= Data.Master.ItemList[ii].thumbnail;
				item.PossetionNumber= itemNum;
				item.unitFormat     = Data.Master.ItemList[ii].unitFormat;
                string time = null;
                // TryGetValue leaves time null when the item has no expiry, which hides the row's
                // time label.
                Data.Load.data.UserItemExpireTimeDictionary.TryGetValue(item.UserGoodsId, out time);
                item.TimeLimit = time;
				_itemList.Add(item);

				// 新規でリソース追加
				_loadFileList.Add(ResourcesManager.GetAssetTypePath(item.IconTextureName, Cute.ResourcesManager.AssetLoadPathType.Item, false));
			}
		}

		if (_itemList.Count == 0)  // チケット所持数が0ならば
		{
			_noItemObject.SetActive(true);
			_wrapContents.gameObject.SetActive(false);
			_wrapScrollbarContents.gameObject.SetActive(false);
		}
		else
		{
			var scrollView = _wrapContents.transform.parent.GetComponent<UIScrollView>();
			var scrollRect = scrollView.GetComponent<UIPanel>();

			_noItemObject.SetActive(false);
			_wrapContents.gameObject.SetActive(true);
			_wrapScrollbarContents.gameObject.SetActive(true);

			_wrapContents.onInitializeItem = _OnInitializeItem;
			_wrapContents.maxIndex = 0;
			_wrapScrollbarContents.m_WrapContents = _wrapContents;
			// Indexes run from 0 down to minus the last position, so 5 items give minIndex -4 and
			// realIndex 0 to -4.
			_wrapContents.minIndex = -(_itemList.Count - 1);

            scrollView.ResetPosition();

            // 最下部までスクロールできない対応（ItemList画面では最下部までスクロール出来るけど2Pick画面では出来てなかった）
            if (scrollRect.height > (_itemList.Count * _wrapContents.itemSize))
            {
                // 中身が少ないのでが、バー非表示＆スクロールも不要
                scrollView.verticalScrollBar.gameObject.SetActive(false);
                // A 600-high panel with itemSize 150 disables scrolling for 3 items (450) but
                // keeps it for 4 (600), since the test is strictly greater.
                scrollView.enabled = false;
            }
            else
            {
                // バー・スクロールともに必要
                scrollView.verticalScrollBar.gameObject.SetActive(true);
                scrollView.enabled = true;
            }

            parentDialog.SetActive(false);
			UIManager.GetInstance().createInSceneCenterLoading(false, false, true, null);
			// The coroutine runs on the UIManager instance, so it does not depend on this
			// component staying active while the parent dialog is hidden.
			UIManager.GetInstance().StartCoroutine( ResourcesManager.LoadAssetGroupAsync(_loadFileList, 
				() => 
				{
					parentDialog.SetActive(true);
					UIManager.GetInstance().closeInSceneCenterLoading(true, false);
					_wrapScrollbarSize.ContentUpdate();
					_wrapContents.SortBasedOnScrollMovement();
				}
			, true)
			);
		}
	}

    private void _OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
    {

        // Negating realIndex turns the negative wrap index back into a list position. Out-of-range
        // rows hide every transform, the row's own included, since GetComponentsInChildren also
        // returns the root.
        int index = -realIndex;
        go.name = index.ToString();
        Transform[] childrens = go.GetComponentsInChildren<Transform>(true);
        if (index >= _itemList.Count || index < 0)
        {
            foreach (Transform child in childrens)
            {
                child.gameObject.SetActive(false);
            }
            return;
        }
        foreach (Transform child in childrens)
        {
            child.gameObject.SetActive(true);
        }
        SetContents(index, go.GetComponent<UserTicketCountContents>());
    }

    private void SetContents(int ItemListIndex, UserTicketCountContents contents)
    {
        System.Action prMoveScene = () =>
        {
            MoveSceneAction();
        };

        contents.SetData( _itemList[ItemListIndex], prMoveScene);
    }

    /// <summary>
    /// Passed to every row as its onClick, so each row's button plays the decide sound and closes
    /// the parent dialog.
    /// </summary>
    private void MoveSceneAction()
    {
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        _parentDialog.Close();

    }
	
	void OnDestroy()
	{
		// Releases the path list that Init loaded as a group; it is empty when no tickets were
		// owned.
		ResourcesManager.RemoveAssetGroup(_loadFileList);
	}
}
