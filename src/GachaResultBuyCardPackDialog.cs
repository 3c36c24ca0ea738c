/*
 * Shows the cards from a pack opening in a closable dialog, ten per page in a grid of five per
 * row. Create copies its own GameObject as the dialog content; pages are drawn into that copy's
 * grid and label, while the paging state stays on the original component. A horizontal drag past a
 * margin steps the page by rebuilding the grid in ShowPage, which blocks further flicks until a
 * frame has passed. Closing the dialog clears the card creator and then runs any added close
 * handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;

/// <summary>
/// The cards a pack opening drew, when its show was skipped: a dialog with the cards a page at a
/// time, flicked through while IsFlickEnable; a tap on a card shows its detail.
/// </summary>
public class GachaResultBuyCardPackDialog : MonoBehaviour
{
	private const int PAGE_CARD_NUM = 10;
	private const float CARD_SCALE = 0.5f;
	/// <summary>
	/// A drag must move at least 50 horizontally to count as a flick.
	/// </summary>
	private const float FLICK_MARGIN = 50f;

	[SerializeField]
	private UIGrid _cardGrid;
	[SerializeField]
	private UILabel _pageLabel;

	private readonly CardCreator _creator = new CardCreator();
	/// <summary>
	/// The instantiated copy that is shown on screen; this original component keeps the state.
	/// </summary>
	private GachaResultBuyCardPackDialog _content;
	private DialogBase _dialog;
	private CardDetailUI _cardDetail;
	private List<int> _cardIds = new List<int>();
	private int _pageIndex;
	private Action _onCloseStart;
	private Action _onClose;

	/// <summary>True until the first page's cards are made.</summary>
	public bool IsLoading { get; private set; }

	public bool IsFlickEnable { get; set; }

	/// <summary>
	/// With 25 cards, (25 - 1) / 10 = 2, giving three pages. With 0 cards the result is 0, giving
	/// one empty page.
	/// </summary>
	private int MaxPageIndex { get { return Mathf.Max(0, (_cardIds.Count - 1) / PAGE_CARD_NUM); } }

	/// <summary>Opens the dialog over the drawn cards of the packs bought.</summary>
	public void Create(PackOpenDetail packOpenDetail, CardDetailUI cardDetail, int purchaseNum)
	{
		IsLoading = true;
		IsFlickEnable = true;
		_cardDetail = cardDetail;
		_cardIds = packOpenDetail.pack_list.Select(card => card.card_id).ToList();
		_pageIndex = 0;
		// Close handlers added for an earlier Create are dropped.
		_onCloseStart = null;
		_onClose = null;

		// Copies this object, so the copy's serialized grid and label are the ones shown.
		GameObject contentObj = Instantiate(gameObject);
		contentObj.SetActive(true);
		_content = contentObj.GetComponent<GachaResultBuyCardPackDialog>();
		// Drags on empty parts of the page flick too, not only drags on cards.
		UIEventListener.Get(contentObj).onDrag = OnDrag;

		_dialog = UIManager.GetInstance().CreateDialogClose(false);
		_dialog.SetSize(DialogBase.Size.L);
		_dialog.SetTitleLabel(Data.SystemText.Get("Dia_BuyCard_004_Title"));
		_dialog.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
		_dialog.SetObj(contentObj);
		// The lambdas read the handler fields when they run, so handlers added after Create still
		// fire.
		_dialog.OnCloseStart = () => { if (_onCloseStart != null) _onCloseStart(); };
		_dialog.OnClose = () =>
		{
			_creator.Clear();
			if (_onClose != null) _onClose();
		};
		// Started on the copy, so the coroutine runs on the shown object.
		_content.StartCoroutine(ShowPage());
	}

	public void AddOnCloseStart(Action action)
	{
		_onCloseStart += action;
	}

	public void AddOnClose(Action action)
	{
		_onClose += action;
	}

	private void OnDrag(GameObject go, Vector2 delta)
	{
		if (!IsFlickEnable || IsLoading)
		{
			return;
		}
		// A leftward drag (negative x) goes forward and a rightward one goes back. For example,
		// -60 on page 0 goes to page 1, while -30 stays.
		int next = delta.x <= -FLICK_MARGIN ? _pageIndex + 1 : delta.x >= FLICK_MARGIN ? _pageIndex - 1 : _pageIndex;
		// Moves past the first or last page are ignored.
		if (next != _pageIndex && next >= 0 && next <= MaxPageIndex)
		{
			_pageIndex = next;
			_content.StartCoroutine(ShowPage());
		}
	}

	private IEnumerator ShowPage()
	{
		IsLoading = true;
		Transform grid = _content._cardGrid.transform;
		// The old page's cards are destroyed before the new page's cards are made.
		for (int i = grid.childCount - 1; i >= 0; i--)
		{
			Destroy(grid.GetChild(i).gameObject);
		}
		// Page 2, for example, takes cards 20 to 29, or fewer on the last page.
		foreach (int cardId in _cardIds.Skip(_pageIndex * PAGE_CARD_NUM).Take(PAGE_CARD_NUM))
		{
			GameObject card = _creator.Create(cardId, grid, null, CARD_SCALE, FormatBehaviorManager.GetDefaultBehaviour(Format.Max));
			// The collider lets each card receive taps and drags.
			card.AddComponent<BoxCollider>();
			UIEventListener.Get(card).onClick = g => _cardDetail.OnPushCardDetailOn(g);
			UIEventListener.Get(card).onDrag = OnDrag;
		}
		_content._cardGrid.Reposition();
		// The label is one-based, e.g. 2/3.
		_content._pageLabel.text = (_pageIndex + 1) + "/" + (MaxPageIndex + 1);
		// Waits one frame, then updates the creator and lets flicks through again.
		yield return null;
		_creator.Update();
		IsLoading = false;
	}

	public static GameObject BuildPrefab()
	{
		GameObject root = new GameObject("GachaResultBuyCardPackDialog");
		GachaResultBuyCardPackDialog dialog = root.AddComponent<GachaResultBuyCardPackDialog>();
		dialog._cardGrid = PrefabBuilder.Child<UIGrid>(root, "CardGrid");
		// Five per row, so a page of ten fills two rows.
		dialog._cardGrid.maxPerLine = PAGE_CARD_NUM / 2;
		dialog._cardGrid.cellWidth = 130f;
		dialog._cardGrid.cellHeight = 170f;
		dialog._pageLabel = PrefabBuilder.Label(root, "Page");
		// The root collider lets drags on empty space reach OnDrag.
		root.AddComponent<BoxCollider>();
		return root;
	}
}
