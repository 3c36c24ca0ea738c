/*
 * Shows the player's decks as pages of frames. Load gets the deck data either from the caller or
 * from a DeckMyListTask. SetupDeckList must run after Load: it groups the decks by format into
 * pages of eight, can add an empty deck for making a new one, and opens the page of the deck to
 * show first. ChangePage and BuildFrames replace the frame buttons of the page shown, and
 * RefreshDeckSelectable applies the caller's delegates and the deck rules to each frame. A tap
 * goes through SelectDeck, which repeats the same checks before raising OnSelectDeck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// デッキ一覧: the player's decks of a format in pages of frames; a frame tapped selects its
	/// deck (or an empty one to make a new deck) unless the caller's customisation bars it.
	/// </summary>
	public class DeckListMenuUI : MonoBehaviour
	{
		/// <summary>
		/// Used both to split decks into pages and to decide when the create slot needs a new page.
		/// </summary>
		public const int DECK_NUM_PER_PAGE = 8;

		/// <summary>How a caller shows one deck's frame: a text on it, greyed, or not selectable.</summary>
		public class DeckFrameCustomise
		{
			/// <summary>The frame cannot be selected.</summary>
			public bool _notSelect;
			/// <summary>The frame is greyed but can still be selected.</summary>
			public bool _graySelectable;
			/// <summary>
			/// Shown on its own line under the deck name; null adds no line.
			/// </summary>
			public string Text { get; private set; }
			public Color TextColor { get; private set; }

			public void SetText(string text, Color color)
			{
				Text = text;
				TextColor = color;
			}
		}

		/// <summary>The decks of one page, all of one format.</summary>
		public class PageData
		{
			public Format Format;
			public List<DeckData> DeckList = new List<DeckData>();
		}

		/// <summary>The screens that open the list for a gathering or a colosseum mark it first.</summary>
		public static bool ntIsGathering;
		public static bool ntIsColosseum;

		[SerializeField]
		private UIButton _deckFrameOriginal = null;
		[SerializeField]
		private UIGrid _deckFrameGrid = null;
		[SerializeField]
		private UILabel _labelPageTitle = null;
		[SerializeField]
		private UILabel _labelPageNum = null;
		[SerializeField]
		private UIButton _buttonPrev = null;
		[SerializeField]
		private UIButton _buttonNext = null;
		[SerializeField]
		private GameObject _formatObj = null;
		[SerializeField]
		private UILabel _labelFormat = null;
		[SerializeField]
		private GameObject _tipsObj = null;

		/// <summary>
		/// The class ids shown; null or empty shows every class.
		/// </summary>
		public List<int> ActiveClassIDList { get; set; }
		public Func<DeckData, DeckFrameCustomise> DeckDisplayCustomise { get; set; }
		public Func<DeckData, int, string> DeckHeaderCustomize { get; set; }
		/// <summary>
		/// True by default, which lets incomplete decks be selected. When false, only decks that
		/// pass IsUsable can be selected.
		/// </summary>
		public bool IsActiveIncompleteDeck { get; set; } = true;
		public ConventionInfo ConventionInfo { get; set; }
		public bool CanUseNonPossessionCard { get; set; }
		public bool IsVisibleLastDeck { get; set; }
		/// <summary>
		/// When true and there are no decks, no placeholder page is added, so PageCount can be
		/// zero.
		/// </summary>
		public bool DisableAllEmptyPage { get; set; }
		/// <summary>
		/// When true, a page change past either end wraps round instead of being ignored.
		/// </summary>
		public bool IsEnablePageSelectLoop { get; set; }
		public bool IsVisiblePageTitle { get; set; } = true;
		public bool EnableHeaderColorChangeDynamicByFormat { get; set; }
		public bool isCopyDialog { get; set; }
		public bool isForceCancelPress { get; set; }
		public bool mIshowTips { get; set; }

		public event Action<DeckData> OnSelectDeck;

		public int PageCount { get { return _pages.Count; } }
		public int CurrentPage { get; private set; }
		public Format LoadedFormat { get; private set; }

		private readonly List<PageData> _pages = new List<PageData>();
		/// <summary>
		/// The frames of the page shown, each paired with its deck; BuildFrames rebuilds them.
		/// </summary>
		private readonly List<KeyValuePair<UIButton, DeckData>> _frames = new List<KeyValuePair<UIButton, DeckData>>();
		/// <summary>
		/// The source of the decks; null until Load sets it.
		/// </summary>
		private DisplayDeckListParamData _displayDeckListParamData;
		private DialogBase _formatDialog;
		private string _formatDialogTitle;
		/// <summary>
		/// When true, the format label follows each page's format on every page change.
		/// </summary>
		private bool _isDynamicFormatTitle;

		private void Awake()
		{
			if (_buttonPrev != null)
			{
				// The arrows pass isImmediate false, so they play the decide sound and follow the
				// loop setting.
				EventDelegate.Set(_buttonPrev.onClick, () => ChangePage(CurrentPage - 1, false));
			}
			if (_buttonNext != null)
			{
				EventDelegate.Set(_buttonNext.onClick, () => ChangePage(CurrentPage + 1, false));
			}
		}

		/// <summary>
		/// Takes the decks of the format from the given data, or asks the server for them, then
		/// runs onLoaded.
		/// </summary>
		public void Load(Format format, Action onLoaded, DisplayDeckListParamData displayDeckListParamData)
		{
			LoadedFormat = format;
			// Data from the caller skips the network, and onLoaded runs at once, before Load
			// returns.
			if (displayDeckListParamData != null)
			{
				_displayDeckListParamData = displayDeckListParamData;
				onLoaded.Call();
				return;
			}
			// Otherwise the request runs as a coroutine on this object, so onLoaded runs later,
			// when the connection calls back.
			StartCoroutine(LoadDeckList(format, onLoaded));
		}

		private IEnumerator LoadDeckList(Format format, Action onLoaded)
		{
			DeckMyListTask task = new DeckMyListTask();
			task.SetParameter(format);
			yield return Toolbox.NetworkManager.Connect(task, result =>
			{
				_displayDeckListParamData = task.DisplayDeckListParamData;
				onLoaded.Call();
			});
		}

		/// <summary>
		/// Lays the loaded decks out in pages, with an empty deck to make a new one when asked, and
		/// shows the page of the deck to show first (or the first page).
		/// </summary>
		public void SetupDeckList(bool isVisibleCreateNew, bool enableFirstViewLastUseDeck)
		{
			// The pages are rebuilt from scratch on each call.
			_pages.Clear();
			// Decks are filtered by class before paging, so pages hold only the allowed classes.
			List<DeckData> decks = _displayDeckListParamData == null ? new List<DeckData>()
				: _displayDeckListParamData.GetDeckListByFormat(LoadedFormat).Where(IsActiveClass).ToList();
			// GroupBy keeps the order in which each format first appears and the decks' order
			// within it, so every page holds a single format. Example: 10 Rotation decks and then
			// 3 Unlimited decks give Rotation pages of 8 and 2 and one Unlimited page of 3.
			foreach (IGrouping<Format, DeckData> formatDecks in decks.GroupBy(deck => deck.Format))
			{
				List<DeckData> list = formatDecks.ToList();
				for (int i = 0; i < list.Count; i += DECK_NUM_PER_PAGE)
				{
					PageData page = new PageData();
					page.Format = formatDecks.Key;
					page.DeckList = list.Skip(i).Take(DECK_NUM_PER_PAGE).ToList();
					_pages.Add(page);
				}
			}
			// No create slot is added for Format.All. The empty deck goes at the end of the last
			// page if that page has room, otherwise on a new page; with exactly 8 decks, it opens
			// page 1.
			if (isVisibleCreateNew && LoadedFormat != Format.All)
			{
				PageData last = _pages.LastOrDefault();
				if (last == null || last.DeckList.Count >= DECK_NUM_PER_PAGE)
				{
					last = new PageData();
					last.Format = LoadedFormat;
					_pages.Add(last);
				}
				last.DeckList.Add(new DeckData(LoadedFormat));
			}
			// Unless barred, at least one page always exists, even if it is empty.
			if (_pages.Count == 0 && !DisableAllEmptyPage)
			{
				PageData empty = new PageData();
				empty.Format = LoadedFormat;
				_pages.Add(empty);
			}

			int firstPage = 0;
			DeckData firstDeck = _displayDeckListParamData == null ? null : _displayDeckListParamData.PrimaryFirstDisplayDeck;
			if (enableFirstViewLastUseDeck && firstDeck != null)
			{
				// A deck matches on both id and format. FindIndex gives -1 when none matches, and
				// Max turns that into page 0.
				int found = _pages.FindIndex(page => page.DeckList.Any(deck => deck.GetDeckID() == firstDeck.GetDeckID() && deck.Format == firstDeck.Format));
				firstPage = Math.Max(found, 0);
			}
			// isImmediate is true, so the first page shows without the decide sound.
			ChangePage(firstPage, true);
		}

		private bool IsActiveClass(DeckData deck)
		{
			return ActiveClassIDList == null || ActiveClassIDList.Count == 0 || ActiveClassIDList.Contains(deck.GetDeckClassID());
		}

		public PageData GetPageData(int page)
		{
			// An out-of-range index gives an empty PageData instead of throwing.
			return page >= 0 && page < _pages.Count ? _pages[page] : new PageData();
		}

		/// <summary>Shows a page; past either end it wraps round when looping is on, else stays.</summary>
		public void ChangePage(int page, bool isImmediate)
		{
			// With no pages, the old frames are still removed and CurrentPage goes back to 0.
			if (_pages.Count == 0)
			{
				CurrentPage = 0;
				BuildFrames(new PageData());
				return;
			}
			if (page < 0 || page >= _pages.Count)
			{
				if (!IsEnablePageSelectLoop)
				{
					return;
				}
				// Example: with 3 pages, -1 becomes (-1 + 3) % 3 = 2 and 3 becomes 6 % 3 = 0.
				page = (page + _pages.Count) % _pages.Count;
			}
			if (!isImmediate)
			{
				// Only changes driven by the user play the sound.
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			}
			CurrentPage = page;
			BuildFrames(_pages[page]);
		}

		private void BuildFrames(PageData page)
		{
			// The old frames go before the new ones are made. The null check skips buttons already
			// destroyed, for example along with their parent.
			foreach (KeyValuePair<UIButton, DeckData> frame in _frames)
			{
				if (frame.Key != null)
				{
					Destroy(frame.Key.gameObject);
				}
			}
			_frames.Clear();
			for (int i = 0; i < page.DeckList.Count; i++)
			{
				DeckData deck = page.DeckList[i];
				// Each frame is a copy of _deckFrameOriginal under the grid, or under this object
				// when there is no grid. Copies are switched on explicitly, so the original's own
				// active state does not matter.
				UIButton frame = NGUITools.AddChild(_deckFrameGrid != null ? _deckFrameGrid.gameObject : gameObject, _deckFrameOriginal.gameObject).GetComponent<UIButton>();
				frame.gameObject.SetActive(true);
				// deck is declared inside the loop, so each click handler keeps its own deck.
				EventDelegate.Set(frame.onClick, () => SelectDeck(deck));
				_frames.Add(new KeyValuePair<UIButton, DeckData>(frame, deck));
			}
			if (_deckFrameGrid != null)
			{
				_deckFrameGrid.Reposition();
			}
			// The frames must exist before their text, colour and page title are set.
			RefreshDeckSelectable();
			UpdatePageTitle(page);
		}

		/// <summary>Applies the caller's customisation and the deck rules to every frame shown.</summary>
		public void RefreshDeckSelectable()
		{
			for (int i = 0; i < _frames.Count; i++)
			{
				UIButton frame = _frames[i].Key;
				DeckData deck = _frames[i].Value;
				// The delegate is called for each frame on each refresh and again in SelectDeck,
				// so it should give the same answer for the same deck.
				DeckFrameCustomise customise = DeckDisplayCustomise != null ? DeckDisplayCustomise(deck) : null;
				UILabel label = frame.GetComponentInChildren<UILabel>();
				if (label != null)
				{
					string header = DeckHeaderCustomize != null ? DeckHeaderCustomize(deck, i) : null;
					// A deck with no cards and class id 0 shows the Nt_DeckEdit_052 text instead
					// of its name.
					string name = deck.IsNoCard() && deck.GetDeckClassID() == 0 ? SystemText.Get("Nt_DeckEdit_052") : deck.GetDeckName();
					// A header, when given, sits on the line above the name.
					label.text = string.IsNullOrEmpty(header) ? name : header + "\n" + name;
					if (customise != null && customise.Text != null)
					{
						label.text += "\n" + customise.Text;
						label.color = customise.TextColor;
					}
				}
				bool selectable = IsSelectable(deck, customise);
				// Example: an unusable deck marked _graySelectable is grey but enabled. A
				// _notSelect deck is grey and disabled, unless _graySelectable is also set; then
				// the button reacts, but SelectDeck still drops the tap.
				bool gray = !selectable || (customise != null && customise._graySelectable);
				frame.isEnabled = selectable || (customise != null && customise._graySelectable);
				UIWidget widget = frame.GetComponent<UIWidget>();
				if (widget != null)
				{
					widget.color = gray ? Color.gray : Color.white;
				}
			}
		}

		private bool IsSelectable(DeckData deck, DeckFrameCustomise customise)
		{
			if (customise != null && customise._notSelect)
			{
				return false;
			}
			// A deck with no cards is selectable unless the customisation bars it, so the create
			// slot works even when incomplete decks are barred.
			if (deck.IsNoCard())
			{
				return true;
			}
			return IsActiveIncompleteDeck || deck.IsUsable(CanUseNonPossessionCard);
		}

		private void SelectDeck(DeckData deck)
		{
			DeckFrameCustomise customise = DeckDisplayCustomise != null ? DeckDisplayCustomise(deck) : null;
			if (customise != null && customise._notSelect)
			{
				return;
			}
			// These are the same rules as IsSelectable, except that a gray-selectable deck passes
			// even when it is unusable.
			if (!deck.IsNoCard() && !IsActiveIncompleteDeck && !deck.IsUsable(CanUseNonPossessionCard) && (customise == null || !customise._graySelectable))
			{
				return;
			}
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			if (OnSelectDeck != null)
			{
				OnSelectDeck(deck);
			}
		}

		private void UpdatePageTitle(PageData page)
		{
			if (_labelPageTitle != null)
			{
				_labelPageTitle.gameObject.SetActive(IsVisiblePageTitle);
				_labelPageTitle.text = FormatName(page.Format);
			}
			if (_labelPageNum != null)
			{
				// Reads "current/total", with the total at least 1, so an empty list shows "1/1";
				// page index 0 of 3 shows "1/3".
				_labelPageNum.text = string.Format("{0}/{1}", CurrentPage + 1, Math.Max(_pages.Count, 1));
			}
			if (_buttonPrev != null)
			{
				// The arrows appear only when there is more than one page.
				_buttonPrev.gameObject.SetActive(_pages.Count > 1);
			}
			if (_buttonNext != null)
			{
				_buttonNext.gameObject.SetActive(_pages.Count > 1);
			}
			if (_isDynamicFormatTitle)
			{
				ShowFormat(page.Format);
			}
		}

		private static string FormatName(Format format)
		{
			// The text key is "Format_" followed by the enum name, so Format.Rotation looks up
			// "Format_Rotation".
			return SystemText.Get("Format_" + format);
		}

		public void SetDeckListTitleLabel(string title)
		{
			if (_labelPageTitle != null)
			{
				_labelPageTitle.gameObject.SetActive(true);
				_labelPageTitle.text = title;
			}
		}

		/// <summary>Shows the format beside the dialog's title.</summary>
		public void InitializeFormatObj(DialogBase dialog, Format format, string title)
		{
			_formatDialog = dialog;
			_formatDialogTitle = title;
			// The format stays fixed; page changes will not update it.
			_isDynamicFormatTitle = false;
			ShowFormat(format);
		}

		/// <summary>Shows the format of the page shown, following the pages.</summary>
		public void InitializeFormatObjForDynamic(DialogBase dialog, string title)
		{
			_formatDialog = dialog;
			_formatDialogTitle = title;
			_isDynamicFormatTitle = true;
			ShowFormat(GetPageData(CurrentPage).Format);
		}

		private void ShowFormat(Format format)
		{
			if (_formatObj != null)
			{
				_formatObj.SetActive(true);
			}
			if (_labelFormat != null)
			{
				_labelFormat.text = FormatName(format);
				if (EnableHeaderColorChangeDynamicByFormat)
				{
					// Only Unlimited gets its own colour; every other format uses the rotation
					// colour.
					_labelFormat.color = format == Format.Unlimited ? Global.FORMAT_COLOR_UNLIMITED_NT : Global.FORMAT_COLOR_ROTATION_NT;
				}
			}
			if (_formatDialog != null && _formatDialogTitle != null)
			{
				// The dialog's title is set again each time a format is shown.
				_formatDialog.SetTitleLabel(_formatDialogTitle);
			}
		}

		public void HideFormatObj()
		{
			if (_formatObj != null)
			{
				_formatObj.SetActive(false);
			}
		}

		public void DestoryFormatObject()
		{
			if (_formatObj != null)
			{
				Destroy(_formatObj);
				// Cleared to null, so later calls to ShowFormat and HideFormatObj skip it.
				_formatObj = null;
			}
			_formatDialog = null;
		}

		public void ShowTips(bool isShow)
		{
			// The flag is kept even when there is no tips object to show.
			mIshowTips = isShow;
			if (_tipsObj != null)
			{
				_tipsObj.SetActive(isShow);
			}
		}
	}
}
