/*
 * Runs the screen where the player picks owned cards to destroy for red ether. onFirstStart builds
 * the top bar, the card bundle controller and a hidden detail panel. onOpen then starts
 * Setup_Coroutine, which waits for the bundle, loads the sleeve texture and effect assets, and
 * only then reports the view ready. Every insert or removal in the selection area recalculates the
 * projected red ether total and the grey state of the destroy button. The destroy button opens a
 * confirm dialog whose success callback clears the selection and refreshes the list, and leaving
 * with cards still selected asks the player first.
 */
using Cute;
using static Cute.Toolbox;
using Wizard.DeckCardEdit;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Wizard.CardDestruct
{
	public class CardDestructUI : CardSelectListUIBase
	{
		private const int TOP_BAR_WIDTH = 294;
		/// <summary>
		/// Public so the bundle controller can enforce the same limit on how many distinct card
		/// kinds may be selected at once.
		/// </summary>
		public const int DESTRUCT_CARD_KIND_NUM_MAX = 40;
		/// <summary>
		/// Panel depth given to the confirm dialog in ShowDestructCardConfirmView.
		/// </summary>
		private const int DEPTH_CONFIRM_DIALOG = 100;
		[SerializeField] private DestructCardConfirmView _prefabDestructCardConfirm;
		[SerializeField] private CardMake _cardMake;
		[SerializeField] private UIButton _destructButton;
		[SerializeField] private UILabel _labelGetRedetherNum;
		[SerializeField] private CardDetailUI _cardDetailPrefab;
		/// <summary>
		/// Created once from the prefab in onFirstStart, then shared by the long-press detail view
		/// and the confirm view.
		/// </summary>
		private CardDetailUI _cardDetail;
		private IFormatBehavior _formatBehavior;

		/// <summary>
		/// Hides the base property with a typed cast of _cardBundle; the setter writes to
		/// _cardBundle so base-class code sees the same controller.
		/// </summary>
		private new CardDestruct_CardBundleController SelectionAreaCardBundle
		{
			get { return (CardDestruct_CardBundleController)_cardBundle; }
			set { _cardBundle = value; }
		}

		public override void onFirstStart()
		{
			// リストタイプを決定
			m_SelectListType = CardSelectListType.CardDestruct;
			UIManager.ChangeViewSceneParam param = new UIManager.ChangeViewSceneParam();
			param.MyPageMenuIndex = (int)UIManager.MyPageMenuSelectPage.Craft;
			// カメラのヒストリが戻る時カットする
			param.IsCutCardMotion = true;

			// 画面上部共通のバー
			var cardAllListName = Data.SystemText.Get("Card_0167");
			var topBar = UIManager.GetInstance().CreateTopBar(gameObject, cardAllListName, UIManager.ViewScene.CardAllList);
			topBar.SetTitleLabelWidth(CardDestructUI.TOP_BAR_WIDTH);
			_isSelectableSpotCard = false;
			// Format.Max behaviour is used by the filters, the bundle and the red ether lookups
			// alike, so they all read the same card master.
			_formatBehavior = FormatBehaviorManager.GetDefaultBehaviour(Format.Max);
			InitializeBase(Format.Max);

			// Spot cards are listed but cannot be selected, and their count is hidden when it is
			// zero.
			SelectionAreaCardBundle = new CardDestruct_CardBundleController(_parentSelectionObj, m_parentPagingObj, m_sleeveOriginal, m_cardInfoOriginal, _formatBehavior, isIncludingSpotCard: true, isSelectableSpotCard: _isSelectableSpotCard, isHideZeroSpotCardNum: true);

			_cardDetail = Instantiate(_cardDetailPrefab);
			_cardDetail.transform.parent = transform;
			_cardDetail.transform.localPosition = Vector3.zero;
			_cardDetail.transform.localScale = Vector3.one;
			_cardDetail.gameObject.SetActive(false);
			// Initialized with the prefab's layer, because the new instance is reparented under
			// this object.
			_cardDetail.Initialize(_cardDetailPrefab.gameObject.layer);
			_cardDetail.IsShowFlavorTextButton = true;
			_cardDetail.IsShowVoiceButton = true;
			_cardDetail.IsShowEvolutionButton = true;
			_cardDetail.IsOwnCardNum = true;
			_cardDetail.IsShowCraftButtons = false;

			// Lets maintenance cards be dragged on this screen.
			_stateCardDrag.IsDraggableMaintenance = true;
			_enableSelectSameKindCardNum = false;

			// Registered before base.onFirstStart so that share rewards refresh both red ether
			// labels.
			Data.ShareTaskCallbackEvent = ShareRewardCallback;
			base.onFirstStart();
		}

		protected override void onOpen()
		{
			// テクスチャが破棄されると見栄えが悪くなるので、先に処理する
			UIDrawCall.ReleaseInactive();

			base.onOpen();

			UpdateAfterRedetherNum();

			// フッターのカードタブへ
			UIManager.GetInstance().UpdateFooterMenuTexture(UIManager.ViewScene.CardDestruct);
			_selectCardFilter.InitializeForCardDestruct(_formatBehavior);
			_pagingFilter.InitializeForCardDestruct(_formatBehavior);
			StartCoroutine(Setup_Coroutine());
		}

		/// <summary>
		/// The order matters: the bundle must be ready and the assets loaded before the UI state is
		/// set up and the scene is reported ready.
		/// </summary>
		IEnumerator Setup_Coroutine()
		{
			IsSetup = true;
			// Waits one frame after setting IsSetup before the heavy list setup starts.
			yield return null;

			// カード一覧のセットアップ
			SelectionAreaCardBundle.FilterParameter = _pagingFilter.GetFilterParameter(new UIBase_CardManager.FilterParameter());
			SelectionAreaCardBundle.Setup(_formatBehavior);

			// IsReady is set by the controller's one-shot paging callback once the paging cards
			// have been created.
			while (!_cardBundle.IsReady)
			{
				yield return null;
			}

			// カードの背景をロード
			var cardId = 3000011.ToString();
			// The same card id string builds the path for both the group load and the later
			// LoadObject call.
			_resourcePathList = new List<string>();
			_resourcePathList.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath(cardId, Cute.ResourcesManager.AssetLoadPathType.SleeveTexture, false));
			_resourcePathList.AddRange(GetEffectAssetPathList());

			// LoadObject on the next line relies on this group load having finished.
			yield return StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(_resourcePathList));
			m_sleeveOriginal.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(cardId, Cute.ResourcesManager.AssetLoadPathType.SleeveTexture, true));

			bool isEffectSetupEnd = false;
			SetupEffect(() => isEffectSetupEnd = true);

			// Polls the flag that SetupEffect's completion callback sets.
			while (!isEffectSetupEnd)
			{
				yield return null;
			}

			_redetherNum.text = PlayerStaticData.UserRedEtherCount.ToString();

			// フィルター画面でのファーストビューチップス
			UIManager.GetInstance().CheckFirstTips(FirstTips.TipsType.CardDestruct);

			// UIセットアップ
			UpdateDestructBtn();

			SetupState();
			SetupSimpleDetail();
			HideDetail();
			// Called last, so fade-in begins only after all the setup above.
			UIManager.GetInstance().OnReadyViewScene(true, OnFinishFadeIn);
		}

		public void OnBtnPushSelectCardFilter()
		{
			ShowFilterMenu(_selectCardFilter, Data.SystemText.Get("Card_0172"));
		}

		public void OnBtnPushOwnFilter()
		{
			ShowFilterMenu(_pagingFilter, Data.SystemText.Get("Card_0021"));
		}

		public void OnBtnPushDestruct()
		{
			// Pushes are ignored until the slide animation has finished.
			if (!_isSlideEnd)
			{
				return;
			}

			HideDetail();

			ShowDestructCardConfirmView();

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
		}

		/// <summary>選択エリアにカードを追加</summary>
		/// <param name="card">追加対象カード</param>
		/// <returns>結果 0<=index : 成功、0>index : 失敗</returns>
		public override int InsertToSelectionArea(CardObject card)
		{
			// The labels are refreshed whatever the result, including the negative failure codes.
			int ret = base.InsertToSelectionArea(card);
			UpdateAfterRedetherNum();
			UpdateDestructBtn();
			return ret;
		}
		/// <summary>選択エリアからカードを削除</summary>
		/// <param name="card">削除対象カード</param>
		/// <returns>結果 0<=index : 成功、0>index : 失敗（残存するindex or 下記2点内の1つ）
		/// -1 : Indexが見つからなかった
		/// -2 : カード枚数が0枚以下になる</returns>
		public override int RemoveFromSelectionArea(CardObject card)
		{
			int ret = base.RemoveFromSelectionArea(card);
			UpdateAfterRedetherNum();
			UpdateDestructBtn();
			return ret;
		}

		/// <summary>カード情報更新（外部から呼び出すこと）</summary>
		/// <returns>ソートが発生したかどうか</returns>
		protected override bool AccordCardInfo()
		{
			bool isSortOccurred = base.AccordCardInfo(); // カードの並びを更新
			UpdateDestructBtn();
			UpdateAfterRedetherNum();
			_redetherNum.text = PlayerStaticData.UserRedEtherCount.ToString();
			return isSortOccurred;
		}

		/// <summary>
		/// Sums each selected card's red ether value times its count. For example, 3 copies worth
		/// 50 plus 1 worth 10 give 160; a balance of 1000 then shows 1160. The label is hidden when
		/// the sum is not positive.
		/// </summary>
		private void UpdateAfterRedetherNum()
		{
			var dict = _cardBundle.SelectionAreaList.DictCardIdNum;

			int redetherNum = 0;
			foreach (var kvp in dict)
			{
				var id = kvp.Key;
				var count = kvp.Value;
				redetherNum += CardMaster.GetInstance(_formatBehavior.CardMasterId).GetCardParameterFromId(id).GetRedEther * count;
			}

			if (redetherNum > 0)
			{
				_labelGetRedetherNum.gameObject.SetActive(true);
				_labelGetRedetherNum.text = (redetherNum + PlayerStaticData.UserRedEtherCount).ToString();
			}
			else
			{
				_labelGetRedetherNum.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Greys the button when the selection's total count is zero or less.
		/// </summary>
		private void UpdateDestructBtn()
		{
			// カード束がある＝粉砕できるので、ボタンの色を変える
			UIManager.SetObjectToGrey(_destructButton.gameObject, _cardBundle.SelectionAreaList.CountSum <= 0, true);
		}

		/// <summary>
		/// Blocks leaving while any card is selected; the dialog then decides whether backupExec
		/// runs.
		/// </summary>
		public override bool IsGetOutOfScene(System.Action backupExec)
		{
			// 選択されているカードが存在するかチェック
			if (_cardBundle.SelectionAreaList.CountSum > 0)
			{
				// Button1 runs the deferred exit, while Button2 only closes the dialog and stays
				// on the screen.
				AskForDestruct(backupExec);
				return false;
			}

			return base.IsGetOutOfScene(backupExec);
		}

		private void AskForDestruct(System.Action onCloseDialog)
		{
			SystemText systemText = Data.SystemText;
			var dialog = UIManager.GetInstance().CreateDialogClose(isBackKeyClose: false);
			dialog.SetTitleLabel(systemText.Get("Dia_DestructMode_001_Title"));
			dialog.SetText(systemText.Get("Dia_DestructMode_001_Body"), false);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialog.SetButtonText(systemText.Get("Dia_DestructMode_001_Button1"), systemText.Get("Dia_DestructMode_001_Button2"));
			dialog.onPushButton1 = onCloseDialog;
			dialog.onPushButton2 = dialog.Close;
		}

		private void ShowDestructCardConfirmView()
		{
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose(isBackKeyClose: false);
			// Both the dialog and its back view go on the Detail layer, the layer name also used
			// by the detail panel passed into the confirm view.
			dialog.gameObject.layer = LayerMask.NameToLayer("Detail");
			dialog.SetBackViewLayer(LayerMask.NameToLayer("Detail"));
			dialog.SetSize(DialogBase.Size.XL);
			dialog.SetTitleLabel(Data.SystemText.Get("Dia_DestructMode_002_Title"));
			dialog.SetPanelDepth(DEPTH_CONFIRM_DIALOG);
			dialog.OpenSe = Se.TYPE.NONE;
			dialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);
			dialog.SetButtonText(Data.SystemText.Get("Dia_DestructMode_002_Button"), null);

			var confirmView = Instantiate(_prefabDestructCardConfirm);
			dialog.SetObj(confirmView.gameObject);
			UIManager.GetInstance().AttachAtlas(confirmView.gameObject, true);

			// Cleared again by the callback passed to Init; OnDestructCard is the success
			// callback.
			IsLoading = true;
			confirmView.Init(_cardMake, _cardBundle.SelectionAreaList.DictCardIdNum, _cardDetail, dialog, () => IsLoading = false, OnDestructCard, _formatBehavior);
		}

		/// <summary>カードを破壊しました。</summary>
		private void OnDestructCard()
		{
			// 成功したら結果文を出す
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose(isBackKeyClose: false);
			// Runs after a successful destroy. It refreshes the balance first and then rebuilds
			// the list.
			SystemText systemText = Data.SystemText;
			dialog.SetTitleLabel(systemText.Get("Dia_DestructMode_003_Title"));
			dialog.SetText(systemText.Get("Dia_DestructMode_003_Body"), false);
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

			{
				// 赤エーテル表示更新
				_redetherNum.text = PlayerStaticData.UserRedEtherCount.ToString();
			}

			{
				// 選択エリアのカードを全削除
				SelectionAreaList.DestroyAll();
				// Called after DestroyAll so the cached filtered id list is dropped before
				// AccordCardInfo sorts again.
				SelectionAreaCardBundle.OnDestructSelectCard();

				bool isSortOccurred = AccordCardInfo();
				_stateEdit.ResetScroll();

				// ソートが発生しない場合は、明示的にフィルタリング前取得ページ数を更新
				if (!isSortOccurred)
				{
					// Without a sort, the paging cards would keep showing counts from before the
					// destroy.
					FetchPagingCard(false);
				}
			}
		}

		public override void OnLongPressedCard(CardObject card)
		{
			base.OnLongPressedCard(card);

			HideDetail();

			// Craft buttons appear only for cards that are not already in the selection area.
			bool isInSelectionArea = SelectionAreaList.FindWithObject(card.CardObj) != null;

			// Saved so the OnClose handler can restore the shared detail panel's flags.
			bool oldIsShortageUI = _cardDetail.IsShortageUI;
			bool oldIsOwnCardNum = _cardDetail.IsOwnCardNum;
			bool oldIsShowCraftButtons = _cardDetail.IsShowCraftButtons;

			_cardDetail.IsShortageUI = false;
			_cardDetail.IsOwnCardNum = true;
			_cardDetail.IsShowCraftButtons = !isInSelectionArea;

			// 下記3パターンのどれかがコールバックされる
			{
				_cardDetail.OnCardBuy = () =>
				{
					// カードを作ったら
					AccordCardInfo();
					// Crafting changes the owned cards, so the cached filtered id list must be
					// rebuilt.
					_cardBundle.InvalidateFilteredIdListCache();
					FetchPagingCard(false);
				};
				_cardDetail.OnCardSellId = (cardId2) =>
				{
					// カードを売ったら
					bool isSortOccurred = AccordCardInfo();
					// ソートが発生しない場合は、明示的にフィルタリング前取得ページ数を更新
					if (!isSortOccurred)
					{
						FetchPagingCard(false);
					}
				};
				// Restores the saved flags and clears all three callbacks, including itself, so
				// that nothing leaks into the next long press.
				_cardDetail.OnClose = () =>
				{
					_cardDetail.IsShortageUI = oldIsShortageUI;
					_cardDetail.IsOwnCardNum = oldIsOwnCardNum;
					_cardDetail.IsShowCraftButtons = oldIsShowCraftButtons;
					_cardDetail.OnCardBuy = null;
					_cardDetail.OnCardSellId = null;
					_cardDetail.OnClose = null;
				};
			}

			_cardDetail.OnPushCardDetailOn(card.CardObj);
		}

		private void ShareRewardCallback()
		{
			// Refreshes both the current balance and the projected total after a share reward.
			_redetherNum.text = PlayerStaticData.UserRedEtherCount.ToString();
			UpdateAfterRedetherNum();
		}
	}
}
