/*
 * Builds a modal deck-selection dialog around a freshly instantiated DeckListMenuUI prefab and
 * copies the caller's options onto it. Each public static factory creates an instance and hands
 * off to a private builder. The builder instantiates the UI, wraps it in a hidden dialog through
 * CreateDialogForDeckListUI, configures the UI, and calls Load with a callback that builds the
 * list and shows the dialog. Three builders share SettingDeckList, while the single-format builder
 * configures the UI inline and picks a title from the current battle type. The instance keeps the
 * UI and the dialog so that Close, refresh and in-place recreation can act on them later.
 */
using System.Collections.Generic;
using UnityEngine;
using Cute;

namespace Wizard
{
	/// <summary>
	/// ダイアログからデッキリストメニューを呼び出すためのヘルパークラス
	/// </summary>
	public class DeckListDialog 
	{
		/// <summary>
		/// Resources path of the deck list prefab; CreateDeckListMenuUIInstance loads and
		/// instantiates it on every call, so each dialog and each recreation gets its own copy.
		/// </summary>
		const string	PATH_DECK_LIST_PREFAB = "UI/DeckList/DeckListMenu";

		/// <summary>
		/// UI component currently hosted inside Dialog; null until a private builder runs, and
		/// replaced by a new instance in RecreateDeckDialogDeckList_ReUseDialog.
		/// </summary>
		private DeckListMenuUI _deckListMenuUI;
		/// <summary>
		/// Dialog wrapping the deck list; set by a builder and kept when the list is recreated, so
		/// a caller can hold on to it while the list inside changes.
		/// </summary>
		public DialogBase Dialog { get; private set; }

		/// <summary>
		/// Pathでデッキを登録するタイプ用
		/// 現在の選択フォーマット以外のデッキが見えない
		/// </summary>
		/// <param name="displayDeckListParamData">プレイヤー入手デッキ情報</param>
		/// <param name="activeClassIdList">表示対象となるクラス種タイプのIDリスト</param>
		/// <param name="isVisibleCreateNew">空のデッキを表示するかどうか </param>
		/// <param name="OnSelectDeck">デッキ選択通知</param>
		/// <param name="customDisplayHandler">表示制御カスタム</param>
		/// <param name="conventionInfo">コンベンションBAN環境用 nullなら無視</param>
		/// <param name="format">選択中のフォーマット</param>
		/// <param name="customSetting">もろもろカスタムハンドラ</param>
		public static DeckListDialog CreateDeckDialogSingleFormat(
			DisplayDeckListParamData displayDeckListParamData,
			List<int> activeClassIdList = null,
			bool isVisibleCreateNew = true,
			string dialogTitle = null,
			System.Action<DialogBase, DeckData> OnSelectDeck = null,
			System.Func<DeckData, DeckListMenuUI.DeckFrameCustomise> customDisplayHandler = null,
			ConventionInfo conventionInfo = null,
			Format format = Format.Max,
			System.Action<DeckListMenuUI> customSetting = null,
			bool forceFormatDisplay = false,
			bool isVisibleLastDeck = false,
			bool canUseNonPossessionCard = false,
			bool enableFirstViewLastUseDeck = true)
		{
			var deckList = new DeckListDialog();
			// The argument order differs from this method's signature (displayDeckListParamData
			// moves near the end), so positional edits here must be checked against the private
			// signature.
			deckList._CreateDeckDialogSingleFormat(activeClassIdList, isVisibleCreateNew, dialogTitle, OnSelectDeck, customDisplayHandler, conventionInfo, format, customSetting, forceFormatDisplay, isVisibleLastDeck, canUseNonPossessionCard, displayDeckListParamData, enableFirstViewLastUseDeck);
			return deckList;
		}

		/// <summary>
		/// Uidで登録するタイプ用
		/// 全デッキを一つのリストで表示
		/// </summary>
		public static DeckListDialog CreateDeckDialogAllFormat(
			DisplayDeckListParamData displayDeckListParamData,
			System.Action<DialogBase, DeckData> OnSelectDeck,
			string titleLabel,
			List<int> activeClassIdList = null,
			System.Func<DeckData, DeckListMenuUI.DeckFrameCustomise> customDisplayHandler = null,
			bool isActiveIncompleteDeck = true, 
			bool isVisibleCreateNew = false,
			bool isVisibleLastDeck = false,
			bool isCopyState = false)
		{
			var deckList = new DeckListDialog();
			// There is no format parameter on this path; the builder always loads Format.All.
			deckList._CreateDeckDialogAllFormat(OnSelectDeck, titleLabel, activeClassIdList, customDisplayHandler, isActiveIncompleteDeck, isVisibleCreateNew, isVisibleLastDeck, displayDeckListParamData, isCopyState);
			return deckList;
		}

		/// <summary>
		/// 汎用デッキ作成
		/// </summary>
		public static DeckListDialog CreateDeckDialogDeckList(
			string dialogTitle,
			DisplayDeckListParamData displayDeckListParamData,
			Format format,
			bool isVisibleCreateNew,
			System.Action<DialogBase, DeckData> OnSelectDeck,
			bool disableAllEmptyPage,
			List<int> activeClassIdList = null,
			System.Func<DeckData, DeckListMenuUI.DeckFrameCustomise> customDisplayHandler = null,
			bool isActiveIncompleteDeck = true,
			bool isVisiblePageTitle = true,
			System.Func<DeckData, int, string> deckHeaderCustomize = null,
			bool enableFormatDisplayChangeDynamic = false,
			System.Action<DeckListMenuUI, DialogBase> onSetupBeforeLoad = null,
			System.Action<DeckListMenuUI> onSetupAfterLoad = null,
			bool enableFirstViewLastUseDeck = false,
			bool isVisibleLastDeck = false)
		{
			var deckList = new DeckListDialog();
			// A Format.Max passed here is replaced by Data.CurrentFormat inside the builder,
			// unlike the _FormatHead variant, which passes Max through unchanged.
			deckList._CreateDeckDialogDeckList(dialogTitle, displayDeckListParamData, isVisibleCreateNew, OnSelectDeck, disableAllEmptyPage, activeClassIdList, customDisplayHandler, isActiveIncompleteDeck, format, isVisiblePageTitle, deckHeaderCustomize, enableFormatDisplayChangeDynamic, onSetupBeforeLoad, onSetupAfterLoad, enableFirstViewLastUseDeck, isVisibleLastDeck);
			return deckList;
		}

		/// <summary>
		/// 汎用デッキ作成
		/// </summary>
		public static DeckListDialog CreateDeckDialogDeckList_FormatHead(
			string title,
			DisplayDeckListParamData displayDeckListParamData,
			bool isVisibleCreateNew,
			System.Action<DialogBase, DeckData> OnSelectDeck,
			bool disableAllEmptyPage,
			List<int> activeClassIdList = null,
			System.Func<DeckData, DeckListMenuUI.DeckFrameCustomise> customDisplayHandler = null,
			bool isActiveIncompleteDeck = true,
			Format format = Format.Max,
			bool isVisiblePageTitle = true,
			System.Func<DeckData, int, string> deckHeaderCustomize = null,
			System.Action<DeckListMenuUI, DialogBase> onSetupBeforeLoad = null,
			System.Action<DeckListMenuUI> onSetupAfterLoad = null,
			bool enableFirstViewLastUseDeck = false,
			bool isVisibleLastDeck = false)
		{
			var deckList = new DeckListDialog();
			// The builder forces enableFormatDisplayChangeDynamic to true, so this path always
			// calls InitializeFormatObjForDynamic once loading finishes.
			deckList._CreateDeckDialogDeckList_FormatHead(title, displayDeckListParamData, isVisibleCreateNew, OnSelectDeck, disableAllEmptyPage, activeClassIdList, customDisplayHandler, isActiveIncompleteDeck, format, isVisiblePageTitle, deckHeaderCustomize, onSetupBeforeLoad, onSetupAfterLoad, enableFirstViewLastUseDeck, isVisibleLastDeck);
			return deckList;
		}

        /// <summary>
        /// デッキリストをすぐに再作成します。
        /// </summary>
        public void RecreateDeckDialogDeckList_ReUseDialog(
            DisplayDeckListParamData displayDeckListParamData,
            bool isVisibleCreateNew,
            System.Action<DialogBase, DeckData> OnSelectDeck,
            bool disableAllEmptyPage,
            List<int> activeClassIdList = null,
            System.Func<DeckData, DeckListMenuUI.DeckFrameCustomise> customDisplayHandler = null,
            bool isActiveIncompleteDeck = true,
            Format format = Format.Max,
            bool needRequestDeckListAPI = true,
            bool isVisiblePageTitle = true,
            System.Func<DeckData, int, string> deckHeaderCustomize = null,
            bool enableFormatDisplayChangeDynamic = false,
            System.Action<DeckListMenuUI, DialogBase> onSetupBeforeLoad = null,
            System.Action<DeckListMenuUI> onSetupAfterLoad = null,
            bool enableFirstViewLastUseDeck = false,
            bool isVisibleLastDeck = false)
        {
            var isShowTips = _deckListMenuUI.mIshowTips;
			// Recreation needs both an existing UI and a dialog; without either, the call returns
			// and leaves the current list untouched.
			if ((_deckListMenuUI == null)) {
                return;
            }

			if (this.Dialog == null)
			{
				return;
			}

			// フォーマット表示を消す
			_deckListMenuUI.DestoryFormatObject();

			// まずDeckListUIを再生成
			GameObject.Destroy(_deckListMenuUI.gameObject);
            // The new instance is not passed through CreateDialogForDeckListUI, so that helper's
            // steps (atlas attach, hidden tips, isForceCancelPress, offset placement) are not
            // repeated; SetObj below only reparents it into the existing dialog.
            _deckListMenuUI = CreateDeckListMenuUIInstance();
            this.Dialog.SetObj(_deckListMenuUI.gameObject);
            _deckListMenuUI.GetComponent<UIPanel>().alpha = 1; // 前回の名残でデッキリスト画面自体が見えない場合があるので、アルファをリセットしておく。

			// DeckListUIの設定を再Set
			string title = this.Dialog.GetTitleLabelStr();
			// The selection handler is subscribed on the fresh instance only; subscriptions made
			// on the destroyed instance are not carried over.
			SettingDeckList(this.Dialog, title, displayDeckListParamData, isVisibleCreateNew, OnSelectDeck, disableAllEmptyPage, activeClassIdList, customDisplayHandler, isActiveIncompleteDeck, format, isVisiblePageTitle, deckHeaderCustomize, enableFormatDisplayChangeDynamic, onSetupBeforeLoad, onSetupAfterLoad, enableFirstViewLastUseDeck, isVisibleLastDeck);

            // Restores the tips flag captured at the start of the call, because the fresh prefab
            // instance starts from its own value.
            _deckListMenuUI.mIshowTips = isShowTips;
        }

		/// <summary>
		/// デッキ一覧ダイアログをクローズします。
		/// </summary>
		public void Close()
		{
			// Does nothing when no builder has set Dialog yet.
			if (this.Dialog != null)
			{
				this.Dialog.Close();
			}
		}

		/// <summary>
		/// デッキダイアログの表示を更新します
		/// こいつを通せば表示条件が選択不能な場合、グレーアウトしてくれます。
		/// </summary>
		public void DeckDialogCustomHandlerRefresh()
		{
			// Does nothing before a builder has created the UI.
			if(_deckListMenuUI != null)
			{
				_deckListMenuUI.RefreshDeckSelectable();
			}
		}

		/// <summary>
		/// デッキ一覧UIのインスタンスを生成
		/// </summary>
		private DeckListMenuUI CreateDeckListMenuUIInstance()
		{
			// Loads the prefab by path and returns its DeckListMenuUI component; every call
			// creates a new scene object, which the callers then parent into a dialog.
			return(GameObject.Instantiate(Resources.Load(PATH_DECK_LIST_PREFAB)) as GameObject).GetComponent<DeckListMenuUI>();
		}

		/// <summary>
		/// UNAMEで登録するタイプ用
		/// 現在の選択フォーマット以外のデッキが見えない
		/// </summary>
		/// <param name="displayDeckListParamData">プレイヤー入手デッキ情報</param>
		/// <param name="activeClassIdList">表示対象となるクラス種タイプのIDリスト</param>
		/// <param name="isVisibleCreateNew">空のデッキを表示するかどうか </param>
		/// <param name="OnSelectDeck">デッキ選択通知</param>
		/// <param name="customDisplayHandler">表示制御カスタム</param>
		/// <param name="conventionInfo">コンベンションBAN環境用 nullなら無視</param>
		/// <param name="format">選択中のフォーマット</param>
		/// <param name="customSetting">もろもろカスタムハンドラ</param>
		private void _CreateDeckDialogSingleFormat(List<int> activeClassIdList, bool isVisibleCreateNew, string dialogTitle, System.Action<DialogBase, DeckData> OnSelectDeck, System.Func<DeckData, DeckListMenuUI.DeckFrameCustomise> customDisplayHandler, ConventionInfo conventionInfo, Format format, System.Action<DeckListMenuUI> customSetting, bool forceFormatDisplay, bool isVisibleLastDeck, bool canUseNonPossessionCard, DisplayDeckListParamData displayDeckListParamData, bool enableFirstViewLastUseDeck)
		{
			// Format.Max means "not specified" here and falls back to the current format; for
			// example, a caller that omits format gets Data.CurrentFormat for both Load and
			// InitializeFormatObj.
			if (format == Format.Max)
			{
				format = Data.CurrentFormat;
			}
			// The UI must be assigned before CreateDialogForDeckListUI runs, because that helper
			// reads the _deckListMenuUI field.
			_deckListMenuUI = CreateDeckListMenuUIInstance();

			this.Dialog = CreateDialogForDeckListUI(_deckListMenuUI);
			_deckListMenuUI.ActiveClassIDList = activeClassIdList;
			_deckListMenuUI.DeckDisplayCustomise = customDisplayHandler;
			_deckListMenuUI.IsActiveIncompleteDeck = isVisibleCreateNew;
			_deckListMenuUI.ConventionInfo = conventionInfo;
			_deckListMenuUI.CanUseNonPossessionCard = canUseNonPossessionCard;
			// The dialog stays hidden until this completion callback activates it and builds the
			// list.
			_deckListMenuUI.Load(format, () =>
			{
				this.Dialog.SetActive(true);
				_deckListMenuUI.SetupDeckList(isVisibleCreateNew, enableFirstViewLastUseDeck);
			}, displayDeckListParamData);
			_deckListMenuUI.OnSelectDeck += (DeckData deckData) =>
			{
				// OnSelectDeck defaults to null, so a selection is only forwarded when it was passed.
				if (OnSelectDeck != null)
				{
					OnSelectDeck(this.Dialog, deckData);
				}
			};
			_deckListMenuUI.IsVisibleLastDeck = isVisibleLastDeck;

			// DisableAllEmptyPage is fixed to true on this path; there is no parameter for it.
			_deckListMenuUI.DisableAllEmptyPage = true;

			SystemText	systemText = Data.SystemText;
			// Without an explicit title, the battle type picks one; a battle type not listed
			// leaves dialogTitle null, and that null is then passed to SetTitleLabel.
			if (dialogTitle == null)
			{
				switch (GameMgr.GetIns().GetDataMgr().m_BattleType)
				{
					case DataMgr.BattleType.FreeBattle:
						dialogTitle = systemText.Get("Battle_0005");	// Battle_0005には「フリーバトル」と設定されてます
						break;
					case DataMgr.BattleType.RankBattle:
						dialogTitle = systemText.Get("Battle_0006");	// Battle_0006には「ランク戦」と設定されてます
						break;
					case DataMgr.BattleType.RoomBattle:
					case DataMgr.BattleType.RoomTwoPick:
						dialogTitle = systemText.Get("Battle_0007");	// Battle_0007には「ルーム対戦」と設定されてます
						break;
					case DataMgr.BattleType.ColosseumNormal:
					case DataMgr.BattleType.ColosseumHof:
						dialogTitle = systemText.Get("Battle_0488");	// 「コロシアム」 
						break;
					default:
						break;
				}
			}
			this.Dialog.SetTitleLabel(dialogTitle);


			// カスタムコールバックの登録
			switch (GameMgr.GetIns().GetDataMgr().m_BattleType)
			{
				// Format controls appear for these four battle types only; other types, including
				// RoomTwoPick and ColosseumHof, which share titles above, get them only with
				// forceFormatDisplay. For example, ColosseumHof with forceFormatDisplay false gets
				// the colosseum title but no format object.
				case DataMgr.BattleType.FreeBattle:
				case DataMgr.BattleType.RankBattle:
				case DataMgr.BattleType.ColosseumNormal:
				case DataMgr.BattleType.RoomBattle:
					_deckListMenuUI.InitializeFormatObj(this.Dialog, format, dialogTitle);
					break;
				default:
					if (forceFormatDisplay)
					{
						_deckListMenuUI.InitializeFormatObj(this.Dialog, format, dialogTitle);
					}
					break;
			}
			// customSetting runs after the title and the format object are set, so it sees the UI
			// with all of the configuration above in place.
			customSetting.Call(_deckListMenuUI);
		}

		/// <summary>
		/// UNAMEで登録するタイプ用
		/// 全デッキを一つのリストで表示
		/// </summary>
		private void _CreateDeckDialogAllFormat(
			System.Action<DialogBase, DeckData> OnSelectDeck,
			string titleLabel,
			List<int> activeClassIdList = null,
			System.Func<DeckData, DeckListMenuUI.DeckFrameCustomise> customDisplayHandler = null,
			bool isActiveIncompleteDeck = true,
			bool isVisibleCreateNew = false,
			bool isVisibleLastDeck = false,
			DisplayDeckListParamData displayDeckListParamData = null,
			bool isCopyState=false)
		{
			// Same order as the other builders: the UI first, then the dialog helper that reads
			// the field.
			_deckListMenuUI = CreateDeckListMenuUIInstance();
			this.Dialog = CreateDialogForDeckListUI(_deckListMenuUI);
			// Passes true for both disableAllEmptyPage and header colour switching, so callers of
			// this path cannot change either.
			DeckListMenuSetting(true, activeClassIdList, customDisplayHandler, isActiveIncompleteDeck, true, (DeckData deckData) => { OnSelectDeck(this.Dialog, deckData); });
			// Paging wraps around in this combined list; OnSetupBeforeLoad in
			// DeckListDialogWithChangeFormatCategoryUI sets this to false for its own dialogs.
			_deckListMenuUI.IsEnablePageSelectLoop = true;
			_deckListMenuUI.IsVisibleLastDeck = isVisibleLastDeck;
			_deckListMenuUI.Load(Format.All, () =>
			{
				this.Dialog.gameObject.SetActive(true);
				_deckListMenuUI.InitializeFormatObjForDynamic(this.Dialog, titleLabel);
				// Page titles are hidden when the data holds no deck for Format.All; this has to
				// be decided before SetupDeckList below builds the pages.
				if (!displayDeckListParamData.IsExistDeckListByFormat(Format.All))
				{
					_deckListMenuUI.IsVisiblePageTitle = false;
				}
				_deckListMenuUI.isCopyDialog = isCopyState;
				_deckListMenuUI.SetupDeckList(isVisibleCreateNew, true);
			}, displayDeckListParamData);
			// Replaces the placeholder title that CreateDialogForDeckListUI set.
			this.Dialog.SetTitleLabel(titleLabel);
		}

		/// <summary>
		/// 汎用デッキ作成
		/// </summary>
		private void _CreateDeckDialogDeckList(
			string dialogTitle,
			DisplayDeckListParamData displayDeckListParamData,
			bool isVisibleCreateNew,
			System.Action<DialogBase, DeckData> OnSelectDeck,
			bool disableAllEmptyPage,
			List<int> activeClassIdList = null,
			System.Func<DeckData, DeckListMenuUI.DeckFrameCustomise> customDisplayHandler = null,
			bool isActiveIncompleteDeck = true,
			Format format = Format.Max,
			bool isVisiblePageTitle = true,
			System.Func<DeckData, int, string> deckHeaderCustomize = null,
			bool enableFormatDisplayChangeDynamic = false,
			System.Action<DeckListMenuUI, DialogBase> onSetupBeforeLoad = null,
			System.Action<DeckListMenuUI> onSetupAfterLoad = null,
			bool enableFirstViewLastUseDeck = false,
			bool isVisibleLastDeck = false
			)
		{
			// As in the single-format builder, Format.Max falls back to Data.CurrentFormat before
			// it reaches Load.
			if (format == Format.Max)
			{
				format = Data.CurrentFormat;
			}
			_deckListMenuUI = CreateDeckListMenuUIInstance();

			DialogBase dialog = CreateDialogForDeckListUI(_deckListMenuUI);
			this.Dialog = dialog;

			SettingDeckList(dialog, dialogTitle, displayDeckListParamData, isVisibleCreateNew, OnSelectDeck, disableAllEmptyPage, activeClassIdList, customDisplayHandler, isActiveIncompleteDeck, format, isVisiblePageTitle, deckHeaderCustomize, enableFormatDisplayChangeDynamic, onSetupBeforeLoad, onSetupAfterLoad, enableFirstViewLastUseDeck, isVisibleLastDeck);
		}

		/// <summary>
		/// 汎用デッキ作成
		/// </summary>
		private void _CreateDeckDialogDeckList_FormatHead(
			string title,
			DisplayDeckListParamData displayDeckListParamData,
			bool isVisibleCreateNew,
			System.Action<DialogBase, DeckData> OnSelectDeck,
			bool disableAllEmptyPage,
			List<int> activeClassIdList = null,
			System.Func<DeckData, DeckListMenuUI.DeckFrameCustomise> customDisplayHandler = null,
			bool isActiveIncompleteDeck = true,
			Format format = Format.Max,
			bool isVisiblePageTitle = true,
			System.Func<DeckData, int, string> deckHeaderCustomize = null,
			System.Action<DeckListMenuUI, DialogBase> onSetupBeforeLoad = null,
			System.Action<DeckListMenuUI> onSetupAfterLoad = null,
			bool enableFirstViewLastUseDeck = false,
			bool isVisibleLastDeck = false
			)
		{
			// There is no Format.Max fallback here: Max reaches Load and the before-load hook
			// unchanged. DeckListDialogWithChangeFormatCategoryUI relies on this to list every
			// deck with the format object hidden.
			_deckListMenuUI = CreateDeckListMenuUIInstance();

			DialogBase dialog = CreateDialogForDeckListUI(_deckListMenuUI);
			this.Dialog = dialog;

			// enableFormatDisplayChangeDynamic is fixed to true, so header colours follow the
			// format and InitializeFormatObjForDynamic runs after loading.
			SettingDeckList(dialog, title, displayDeckListParamData, isVisibleCreateNew, OnSelectDeck, disableAllEmptyPage, activeClassIdList, customDisplayHandler, isActiveIncompleteDeck, format, isVisiblePageTitle, deckHeaderCustomize, true, onSetupBeforeLoad, onSetupAfterLoad, enableFirstViewLastUseDeck, isVisibleLastDeck);
		}

		/// <summary>
		/// 汎用デッキ作成
		/// </summary>
		private void SettingDeckList(
			DialogBase dialog,
			string dialogTitle,
			DisplayDeckListParamData displayDeckListParamData,
			bool isVisibleCreateNew,
			System.Action<DialogBase, DeckData> OnSelectDeck,
			bool disableAllEmptyPage,
			List<int> activeClassIdList = null,
			System.Func<DeckData, DeckListMenuUI.DeckFrameCustomise> customDisplayHandler = null,
			bool isActiveIncompleteDeck = true,
			Format format = Format.Max,
			bool isVisiblePageTitle = true,
			System.Func<DeckData, int, string> deckHeaderCustomize = null,
			bool enableFormatDisplayChangeDynamic = false,
			System.Action<DeckListMenuUI, DialogBase> onSetupBeforeLoad = null,
			System.Action<DeckListMenuUI> onSetupAfterLoad = null,
			bool enableFirstViewLastUseDeck = false,
			bool isVisibleLastDeck = false
			)
		{
			// Assigned before Load is started, together with the other display options below.
			_deckListMenuUI.DeckHeaderCustomize = deckHeaderCustomize;
			dialog.SetTitleLabel(dialogTitle);
			// The selection lambda captures the dialog argument, so after a recreation the same
			// reused dialog is passed to OnSelectDeck.
			DeckListMenuSetting(disableAllEmptyPage, activeClassIdList, customDisplayHandler, isActiveIncompleteDeck, enableFormatDisplayChangeDynamic, (DeckData deckData) => { OnSelectDeck(dialog, deckData); });
			_deckListMenuUI.IsVisiblePageTitle = isVisiblePageTitle;
			_deckListMenuUI.IsVisibleLastDeck = isVisibleLastDeck;
			// The completion callback builds the list, runs onSetupAfterLoad and only then shows
			// the dialog, so the after-load hook sees the populated UI while it is still hidden.
			_deckListMenuUI.Load(format, () =>
			{
				if (enableFormatDisplayChangeDynamic)
				{
					_deckListMenuUI.InitializeFormatObjForDynamic(dialog, dialogTitle);
				}
				_deckListMenuUI.SetupDeckList(isVisibleCreateNew, enableFirstViewLastUseDeck);
				onSetupAfterLoad.Call(_deckListMenuUI);
				dialog.gameObject.SetActive(true);
			}, displayDeckListParamData);

			// onSetupBeforeLoad is invoked after Load has been called. It precedes the completion
			// callback only when Load finishes asynchronously.
			onSetupBeforeLoad.Call(_deckListMenuUI, dialog);
		}

		/// <summary>
		/// デッキリストの表示周り設定をします
		/// </summary>
		void DeckListMenuSetting(bool disableAllEmptyPage, List<int> activeClassIdList, System.Func<DeckData, DeckListMenuUI.DeckFrameCustomise> customDisplayHandler, bool isActiveIncompleteDeck, bool enableHeaderColorChangeDynamicByFormat, System.Action<DeckData> OnSelectDeck)
		{
			// Uses += for the selection handler, so each call adds another subscription on the
			// same UI instance.
			_deckListMenuUI.DisableAllEmptyPage = disableAllEmptyPage;
			_deckListMenuUI.ActiveClassIDList = activeClassIdList;
			_deckListMenuUI.DeckDisplayCustomise = customDisplayHandler;
			_deckListMenuUI.IsActiveIncompleteDeck = isActiveIncompleteDeck;
			_deckListMenuUI.EnableHeaderColorChangeDynamicByFormat = enableHeaderColorChangeDynamicByFormat;
			_deckListMenuUI.OnSelectDeck += OnSelectDeck;
		}

		/// <summary>
		/// Creates the closable dialog, sizes it for card editing and parents the deck list into it
		/// slightly lowered. It works on the _deckListMenuUI field rather than on deckList, so
		/// callers assign the field first. It returns the dialog hidden, with no buttons and a
		/// placeholder title that the builders overwrite.
		/// </summary>
		private DialogBase CreateDialogForDeckListUI(DeckListMenuUI deckList)
		{
			var dialog = UIManager.GetInstance().CreateDialogClose(false);
			dialog.SetSize(DialogBase.Size.CardEditSize);
			dialog.SetObj(_deckListMenuUI.gameObject, new Vector3(0, -12.0f, 0));
			_deckListMenuUI.isForceCancelPress = true;

			UIManager.GetInstance().AttachAtlas(_deckListMenuUI.gameObject, true);

			// ウレシノTips表示を隠す
			_deckListMenuUI.ShowTips(false);

			// ダイアログのタイトルラベルを設定
			dialog.SetTitleLabel(Data.SystemText.Get("Nt_DeckEdit_051"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.NONE);
			// Kept inactive so nothing is visible until a builder's Load callback activates it.
			dialog.gameObject.SetActive(false);
			return dialog;
		}
	}
}
