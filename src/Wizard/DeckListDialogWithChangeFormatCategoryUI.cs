/*
 * Shows a deck list dialog with a format-category switcher and rebuilds the list in place whenever
 * a category is picked. Create adjusts the starting format. The private constructor settles that
 * format from the deck data, builds the dialog through
 * DeckListDialog.CreateDeckDialogDeckList_FormatHead, and attaches a FormatChangeUI whose clicks
 * reach OnClickChangeFormatBtn. Each click maps the category to a format and calls
 * RecreateDeckDialogDeckList_ReUseDialog on the same DeckListDialog, so the dialog, its title and
 * its close handler stay in place. The first build and every rebuild pass OnSetupBeforeLoad, which
 * installs the format object for the chosen format and hides it for Format.Max.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Wizard
{
	/// <summary>
	/// The instance stays reachable through the delegates handed to FormatChangeUI and
	/// DeckListDialog; Create returns only the dialog.
	/// </summary>
	public class DeckListDialogWithChangeFormatCategoryUI
	{
		/// <summary>
		/// もろもろ、この辺の引数欲しいため作成。
		/// </summary>
		public class DeckListDialogArgParameters
		{
			/// <summary>
			/// Also passed as the title to InitializeFormatObj on every build and rebuild.
			/// </summary>
			public string Title { get; private set; }
			public bool IsVisibleCreateNew { get; private set; }
			public Action<DialogBase, DeckData> OnSelectDeck { get; private set; }
			public bool IsVisibleDefaultDeck { get; private set; }
			public bool DisableAllEmptyPage { get; private set; }
			public bool IsDisplayCurrentChara { get; private set; }
			public List<int> ActiveClassIdList { get; private set; }
			public Func<DeckData, DeckListMenuUI.DeckFrameCustomise> CustomDisplayHandler { get; private set; }
			public bool IsActiveIncompleteDeck { get; private set; }
			public bool IsVisiblePageTitle { get; private set; }
			public Func<DeckData, int, string> DeckHeaderCustomize { get; private set; }
			public Action<DeckListMenuUI> OnSetupAfterLoad { get; private set; }
			public bool EnableFirstViewLastUseDeck { get; private set; }
			public bool IsVisibleLastDeck { get; private set; }
			public DisplayDeckListParamData DisplayDeckListParamData { get; private set; }
			/// <summary>
			/// Attached to the dialog once, at the first build; recreation reuses that dialog, so
			/// the handler stays in effect after format changes.
			/// </summary>
			public Action OnCloseWithoutSelect { get; private set; }

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public DeckListDialogArgParameters(
				DisplayDeckListParamData displayDeckListParamData,
				string title,
				bool isVisibleCreateNew,
				Action<DialogBase, DeckData> onSelectDeck,
				bool disableAllEmptyPage = false,
				bool isVisibleDefaultDeck = true,
				bool isDisplayCurrentChara = true,
				List<int> activeClassIdList = null,
				Func<DeckData, DeckListMenuUI.DeckFrameCustomise> customDisplayHandler = null,
				bool isActiveIncompleteDeck = true,
				bool isVisiblePageTitle = true,
				Func<DeckData, int, string> deckHeaderCustomize = null,
				Action<DeckListMenuUI> onSetupAfterLoad = null,
				bool enableFirstViewLastUseDeck = true,
				bool isVisibleLastDeck = false,
				Action onCloseWithoutSelect = null)
			{
				Title = title;
				IsVisibleCreateNew = isVisibleCreateNew;
				OnSelectDeck = onSelectDeck;
				IsVisibleDefaultDeck = isVisibleDefaultDeck;
				DisableAllEmptyPage = disableAllEmptyPage;
				IsDisplayCurrentChara = isDisplayCurrentChara;
				ActiveClassIdList = activeClassIdList;
				CustomDisplayHandler = customDisplayHandler;
				IsActiveIncompleteDeck = isActiveIncompleteDeck;
				IsVisiblePageTitle = isVisiblePageTitle;
				DeckHeaderCustomize = deckHeaderCustomize;
				OnSetupAfterLoad = onSetupAfterLoad;
				EnableFirstViewLastUseDeck = enableFirstViewLastUseDeck;
				IsVisibleLastDeck = isVisibleLastDeck;
				DisplayDeckListParamData = displayDeckListParamData;
				OnCloseWithoutSelect = onCloseWithoutSelect;
			}
		}

		/// <summary>
		/// Kept for the dialog's whole lifetime; every category switch rebuilds inside it rather
		/// than replacing it.
		/// </summary>
		private DeckListDialog _dialogDeckList;
		private DeckListDialogArgParameters _deckDialogArgs;

		private DeckListDialogWithChangeFormatCategoryUI(Format defaultFormat, DeckListDialogArgParameters deckListArgs, bool useOtherCategory)
		{
			_deckDialogArgs = deckListArgs;
			// GetAnyFormatExistCustomDeck may replace the requested format, and a non-null
			// PrimaryFirstDisplayDeck then overrides both.
			defaultFormat = deckListArgs.DisplayDeckListParamData.GetAnyFormatExistCustomDeck(defaultFormat, useOtherCategory);
			if (deckListArgs.DisplayDeckListParamData.PrimaryFirstDisplayDeck != null)
			{
				defaultFormat = deckListArgs.DisplayDeckListParamData.PrimaryFirstDisplayDeck.Format;
			}
			// The category is derived from the final format, so the switcher opens on the category
			// the list actually shows.
			var formatCategory = FormatChangeUI.GetFormatCategoryByFormat(defaultFormat, useOtherCategory);
			_dialogDeckList = CreateDeckListDialog(formatCategory, defaultFormat);
			// Attached after the dialog is built, and bound to this instance's click handler.
			FormatChangeUI.Create(_dialogDeckList.Dialog, formatCategory, useOtherCategory, OnClickChangeFormatBtn);
		}

		/// <summary>
		/// ダイアログ作成。それぞれ、
		/// コロシアム：スタンダード回転後、最新、それ以外
		/// の表示形態を持つ。
		/// 初期化形態によって(DeckListDialog)のダイアログのメソッドごと分岐。
		/// </summary>
		/// <param name="defaultFormat">初期化フォーマット</param>
		/// <param name="useOtherCategory">変更で別のフォーマットを有効化するか</param>
		public static DialogBase Create(Format defaultFormat, DeckListDialogArgParameters deckListArgs, bool useOtherCategory = true)
		{
			// With other categories enabled, PreRotation is swapped for Format.Max before the
			// constructor settles it; with useOtherCategory false, PreRotation is kept.
			if(defaultFormat == Format.PreRotation && useOtherCategory)
			{
				defaultFormat = Format.Max;
			}
			return new DeckListDialogWithChangeFormatCategoryUI(defaultFormat, deckListArgs, useOtherCategory)._dialogDeckList.Dialog;
		}

		/// <summary>
		/// デッキリストをフォーマット別に作成。
		/// </summary>
		/// <param name="format">フォーマット</param>
		private DeckListDialog CreateDeckListDialog(FormatChangeUI.FormatCategory formatCategory, Format format)
		{
			// Passes null for the custom display handler and true for page titles, whatever the
			// stored arguments hold.
			var dialog = DeckListDialog.CreateDeckDialogDeckList_FormatHead(
				_deckDialogArgs.Title,
				_deckDialogArgs.DisplayDeckListParamData,
				_deckDialogArgs.IsVisibleCreateNew,
				_deckDialogArgs.OnSelectDeck,
				_deckDialogArgs.DisableAllEmptyPage,
				_deckDialogArgs.ActiveClassIdList,
				null,
				_deckDialogArgs.IsActiveIncompleteDeck,
				format,
				true,
				_deckDialogArgs.DeckHeaderCustomize,
				(deckListMenuUI, argDialog) =>
				{
					// format is captured per build, so the hook receives the format this list was
					// created for.
					OnSetupBeforeLoad(deckListMenuUI, argDialog, format);
				},
				_deckDialogArgs.OnSetupAfterLoad,
				_deckDialogArgs.EnableFirstViewLastUseDeck,
				_deckDialogArgs.IsVisibleLastDeck);

			if (_deckDialogArgs.OnCloseWithoutSelect != null)
			{
				dialog.Dialog.onCloseWithoutSelect = _deckDialogArgs.OnCloseWithoutSelect;
			}

			return dialog;
		}

		/// <summary>
		/// デッキリスト更新
		/// </summary>
		/// <param name="formatCategory"></param>
		private void RecreateDeckList(FormatChangeUI.FormatCategory formatCategory)
		{
			// The category becomes a concrete format, which can be Format.Max; in that case
			// OnSetupBeforeLoad hides the format object.
			Format format = FormatChangeUI.GetFormatByFormatCategory(formatCategory);
			// Rebuilds inside the existing dialog with needRequestDeckListAPI, page titles and
			// dynamic format display all set to true.
			_dialogDeckList.RecreateDeckDialogDeckList_ReUseDialog(
				_deckDialogArgs.DisplayDeckListParamData,
				_deckDialogArgs.IsVisibleCreateNew,
				_deckDialogArgs.OnSelectDeck,
				_deckDialogArgs.DisableAllEmptyPage,
				_deckDialogArgs.ActiveClassIdList,
				null,
				_deckDialogArgs.IsActiveIncompleteDeck,
				format,
				true,
				true,
				_deckDialogArgs.DeckHeaderCustomize,
				true,
				delegate (DeckListMenuUI deckListMenuUI, DialogBase argDialog)
				{
					OnSetupBeforeLoad(deckListMenuUI, argDialog, format);
				},
				_deckDialogArgs.OnSetupAfterLoad,
				_deckDialogArgs.EnableFirstViewLastUseDeck,
				_deckDialogArgs.IsVisibleLastDeck);
		}

		/// <summary>
		/// フォーマットチェンジUIボタン押下
		/// </summary>
		private void OnClickChangeFormatBtn(FormatChangeUI.FormatCategory formatCategory)
		{
			RecreateDeckList(formatCategory);
		}

		/// <summary>
		/// デッキ優先フォーマット変更リクエスト
		/// </summary>
		private void OnSetupBeforeLoad(DeckListMenuUI deckListMenuUI, DialogBase dialogDeckList, Format selectFormat)
		{
			// Turns off the wrap-around paging that the all-format builder in DeckListDialog turns
			// on.
			deckListMenuUI.IsEnablePageSelectLoop = false;

			// FomatDialogのイベント登録
			deckListMenuUI.InitializeFormatObj(dialogDeckList, selectFormat, _deckDialogArgs.Title);

			// 全てデッキ一覧を見るときはフォーマットオブジェクトを表示しない
			if (selectFormat == Format.Max)
			{
				deckListMenuUI.HideFormatObj();
			}
		}
	}
}
