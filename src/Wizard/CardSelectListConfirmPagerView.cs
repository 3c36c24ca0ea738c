/*
 * Shows a card-id-to-count map as pages of up to eight card objects with their counts. Init sorts
 * the ids through the card manager, stores id–count pairs in _cards, wires the arrow buttons and
 * shows page 0. ShowPage rebuilds the grid's children from the slice of _cards for that page and
 * gives each card a tap and a drag handler. _pageIndex is shared by the button lambdas and OnDrag,
 * so every page turn goes through ShowPage's range check. ClearCards runs before each new page is
 * built, and Update forwards every frame to the creator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// A confirmation's list of cards with their numbers, a page at a time: the arrows (or a
	/// flick) turn the pages, a tap on a card shows its detail.
	/// </summary>
	public class CardSelectListConfirmPagerView : MonoBehaviour
	{
		private const int PAGE_CARD_NUM = 8;
		private const float CARD_SCALE = 0.5f;
		private const float FLICK_MARGIN = 50f;

		[SerializeField]
		private UIGrid _grid;
		[SerializeField]
		private UIButton _nextButton;
		[SerializeField]
		private UIButton _prevButton;
		[SerializeField]
		private UILabel _pageLabel;

		private readonly CardCreator _creator = new CardCreator();
		private List<KeyValuePair<int, int>> _cards = new List<KeyValuePair<int, int>>();
		private CardDetailUI _cardDetail;
		private IFormatBehavior _formatBehavior;
		private int _pageIndex;

		/// <summary>
		/// Integer division truncates toward zero, so an empty list gives (0 - 1) / 8 = 0, and Max
		/// keeps the result at 0; the view always has at least one page. Example: 17 cards give 16
		/// / 8 = 2, so the pages are 0 to 2.
		/// </summary>
		private int MaxPageIndex { get { return Mathf.Max(0, (_cards.Count - 1) / PAGE_CARD_NUM); } }

		/// <summary>Lists the cards (card id to number) in the lists' order; onInitialized runs once the first page is shown.</summary>
		public void Init(Dictionary<int, int> cardIdNum, CardDetailUI cardDetail, Action onInitialized, CardMaster.CardMasterId cardMasterId)
		{
			_cardDetail = cardDetail;
			_formatBehavior = FormatBehaviorManager.GetDefaultBehaviour(Format.Max);
			List<int> sorted = UIManager.GetInstance().getUIBase_CardManager().SortIDList(cardIdNum.Keys.ToList(), cardMasterId);
			// Each count is looked up by id, so every pair keeps its own number while following
			// the sorted order.
			_cards = sorted.Select(id => new KeyValuePair<int, int>(id, cardIdNum[id])).ToList();
			_pageIndex = 0;
			// The lambdas read _pageIndex when clicked, so they step from the page currently
			// shown. The handlers are assigned with = rather than added, so a second Init replaces
			// them instead of stacking them.
			UIEventListener.Get(_nextButton.gameObject).onClick = g => ShowPage(_pageIndex + 1);
			UIEventListener.Get(_prevButton.gameObject).onClick = g => ShowPage(_pageIndex - 1);
			ShowPage(0);
			if (onInitialized != null)
			{
				onInitialized();
			}
		}

		private void ShowPage(int pageIndex)
		{
			// Requests out of range are ignored, which is what stops arrows and flicks at the
			// first and last page; nothing wraps.
			if (pageIndex < 0 || pageIndex > MaxPageIndex)
			{
				return;
			}
			_pageIndex = pageIndex;
			// The previous page's objects go before the new slice is created, so the grid holds
			// only this page's cards.
			ClearCards();
			// Example: page 1 skips 8 pairs and takes up to 8, so it shows cards 8 to 15; the last
			// page may hold fewer.
			foreach (KeyValuePair<int, int> card in _cards.Skip(_pageIndex * PAGE_CARD_NUM).Take(PAGE_CARD_NUM))
			{
				GameObject obj = _creator.Create(card.Key, _grid.transform, null, CARD_SCALE, _formatBehavior);
				CardListTemplate template = obj.GetComponent<CardListTemplate>();
				template.SetNum(card.Value);
				UIEventListener listener = template.AddColliderToFrame();
				// obj is declared inside the loop, so each closure keeps its own card object.
				listener.onClick = g => _cardDetail.OnPushCardDetailOn(obj);
				listener.onDrag = OnDrag;
			}
			_grid.Reposition();
			// The label is one-based: index 1 with MaxPageIndex 2 reads "2/3".
			_pageLabel.text = (_pageIndex + 1) + "/" + (MaxPageIndex + 1);
			// Each arrow is hidden at its own end, so only valid turns can be clicked.
			_nextButton.gameObject.SetActive(_pageIndex < MaxPageIndex);
			_prevButton.gameObject.SetActive(_pageIndex > 0);
		}

		private void OnDrag(GameObject go, Vector2 delta)
		{
			// Only the delta passed to this call is checked: a move of at least 50 to the left
			// goes forward, one of at least 50 to the right goes back, and smaller moves do
			// nothing.
			if (delta.x <= -FLICK_MARGIN)
			{
				ShowPage(_pageIndex + 1);
			}
			else if (delta.x >= FLICK_MARGIN)
			{
				ShowPage(_pageIndex - 1);
			}
		}

		private void Update()
		{
			_creator.Update();
		}

		private void ClearCards()
		{
			// Destroy takes effect at the end of the frame, so childCount stays the same while the
			// loop walks the indices down.
			for (int i = _grid.transform.childCount - 1; i >= 0; i--)
			{
				Destroy(_grid.transform.GetChild(i).gameObject);
			}
			_creator.Clear();
		}

		/// <summary>Takes the cards away when the dialog showing the list closes.</summary>
		public void OnCloseView()
		{
			ClearCards();
			// With the list emptied, a later ShowPage sees MaxPageIndex 0 and shows no cards.
			_cards.Clear();
		}

		public static GameObject BuildPrefab()
		{
			GameObject root = new GameObject("CardSelectListConfirmPagerView");
			CardSelectListConfirmPagerView view = root.AddComponent<CardSelectListConfirmPagerView>();
			view._grid = PrefabBuilder.Child<UIGrid>(root, "Grid");
			// Four cards per line, so a full page of eight fills two lines of 130 by 170 cells.
			view._grid.maxPerLine = PAGE_CARD_NUM / 2;
			view._grid.cellWidth = 130f;
			view._grid.cellHeight = 170f;
			view._nextButton = PrefabBuilder.Button(root, "NextButton");
			view._prevButton = PrefabBuilder.Button(root, "PrevButton");
			view._pageLabel = PrefabBuilder.Label(root, "Page");
			return root;
		}
	}
}
