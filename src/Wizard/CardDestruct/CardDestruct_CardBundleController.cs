/*
 * Manages the selectable card list for the destroy screen. It shows only owned, craftable cards
 * that are neither favorites nor marked as not craft-destructible. Setup loads the first 32
 * filtered ids into the paging list, hides the created cards, and sets IsReady through a one-shot
 * creation handler that CardDestructUI polls. Insertion enforces the distinct-kind limit. Card
 * info for cards outside the selection area shows the owned count and the selected count.
 */
namespace Wizard.CardDestruct
{
	using System.Collections.Generic;
	using System.Linq;
	using DeckCardEdit;
	using UnityEngine;

	/// <summary>カード粉砕_選択可能カード管理クラス（ページング対象カードに対応）</summary>
	public class CardDestruct_CardBundleController : CardBundleControllerBase
	{
		/// <summary>デッキ上限</summary>
		private int DESTRUCT_CARD_KIND_NUM_MAX { get { return CardDestructUI.DESTRUCT_CARD_KIND_NUM_MAX; } }

		/// <summary>コンストラクタ</summary>
		/// <param name="parentDeck">一括シールド表示用親</param>
		/// <param name="parentPage">ページング表示用カード親</param>
		/// <param name="sleeveOriginal">一括シールド表示用複製元</param>
		/// <param name="cardInfoOriginal">シールド付きカード表示用複製元</param>
		/// <param name="isIncludingSpotCard">遊撃カードを含むかどうか</param>
		/// <param name="isSelectableSpotCard">遊撃カードを選択可能かどうか</param>
		/// <param name="isHideZeroSpotCardNum">遊撃カードを粉砕0枚のときに枚数を非表示</param>
		public CardDestruct_CardBundleController(Transform parentDeck, Transform parentPage, UITexture sleeveOriginal, GameObject cardInfoOriginal, IFormatBehavior formatBehavior, bool isIncludingSpotCard, bool isSelectableSpotCard, bool isHideZeroSpotCardNum)
			: base(parentDeck, parentPage, sleeveOriginal, cardInfoOriginal, formatBehavior, isIncludingSpotCard, isSelectableSpotCard, isHideZeroSpotCardNum, isDablicateDeckParentAndPageParent: false)
		{
		}

		/// <summary>
		/// Resets paging and readiness before reloading, so any waiting coroutine blocks until the
		/// new load finishes.
		/// </summary>
		public void Setup(IFormatBehavior formatBehavior)
		{
			IsReady = false;
			CurrentPage = 0;
			MaxPage = 0;

			_filter.Own = (int)CraftDestructFilter.OnlyOwn; // 持ってるカードだけ表示
			_filter.Craftable = (int)CraftDestructFilter.True; // 非切札やレッドエーテルでクラフトできないカードなどは表示しなくてよい（misutune3_200）

			// 実際の並び順を再現して、最初に表示する 32 枚を取得して初期表示バッファとする
			var initialBuffer = GetFilteringIDList(formatBehavior).Take(32).ToList();

			PagingList.Load(
				initialBuffer,
				shouldShuffle: false,
				created: created =>
				{
					// ページング用カードを非表示にする
					created.ForEach(entry => entry.CardObj.SetActive(false));

					// Assigned null first so the lambda can refer to itself when it unsubscribes.
					System.Action onSetupPagingCard = null;
					onSetupPagingCard = () =>
	                {
						// 一度しか呼ばれないイベント
						OnCreatePagingCard -= onSetupPagingCard;

						// Applies an empty filter to the selection area, then marks the controller
						// ready.
						SelectionAreaList.ApplyFilter(new UIBase_CardManager.FilterParameter());
						IsReady = true;
					};

					// ページング用カードの生成が終了した時点
					OnCreatePagingCard += onSetupPagingCard;
					LoadPagingCard(pageNum: 0, useNoCacheBuffer: true, isForceCreateCache: false);
				});
		}

		/// <summary>選択エリアにカードを追加</summary>
		/// <param name="card">追加対象カード</param>
		/// <returns>結果 0<=index : 成功、0>index : 失敗</returns>
		public override int InsertToSelectionArea(CardObject card)
		{
			if (card == null)
			{
				return -1;
			}

			// 選択カード種類数制限
			if (SelectionAreaList.CountKindNoFilter >= DESTRUCT_CARD_KIND_NUM_MAX && SelectionAreaList.FindWithCardId(card.CardId) == null)
			{
				SystemText systemText = Data.SystemText;
				var dialog = UIManager.GetInstance().CreateDialogClose(isBackKeyClose: false);
				dialog.SetTitleLabel(systemText.Get("Dia_DestructMode_004_Title"));
				dialog.SetText(systemText.Get("Dia_DestructMode_004_Body", DESTRUCT_CARD_KIND_NUM_MAX.ToString()), false);
				dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);

				return -1;
			}

			return base.InsertToSelectionArea(card);
		}

		/// <summary>粉砕によりカードの持ち枚数が変わった</summary>
		public void OnDestructSelectCard()
		{
			// 粉砕と同時に持ちカードリストは変わる（パフォーマンス向上に最低限必要）
			InvalidateFilteredIdListCache();
		}

		protected override List<int> GetFilteringIDList(IFormatBehavior formatBehavior)
		{
			// お気に入りカードとクラフト・粉砕できないカードを除外する。
			return base.GetFilteringIDList(formatBehavior).FindAll(id =>
			{
				// Favorites are excluded so they cannot be destroyed.
				bool isFavorite = GameMgr.GetIns().GetDataMgr().FavoriteCardList.Contains(id);
				return !CardMaster.GetInstance(formatBehavior.CardMasterId)
					.GetCardParameterFromId(id).IsNotCraftDestruct && (!isFavorite);
			});
		}

		protected override void UpdateCardInfo(CardObject card)
		{
			// 一番上の一括シールド表示だけには所持数も持ってて数も表示しないといけない
			if (SelectionAreaList.IndexOf(card) < 0)
			{
				var dataMgr = GameMgr.GetIns().GetDataMgr();

				int possessionNum = dataMgr.GetPossessionCardNum(card.CardId, false); // 自カードの現在の所持数
				int cardBundleNum = this.CountCardNumInSelectionArea(card.CardId, true); // 同じ種類のカードが選択済みのカード束にいくつあるかを表す

				// Clamps the selected count to the owned count. For example, 2 owned and 3 counted
				// gives 2.
				if (possessionNum < cardBundleNum)
				{
					cardBundleNum = possessionNum;
				}

				bool isMaintenanceCard = GameMgr.GetIns().GetDataMgr().IsMaintenanceCard(card.CardId);
				// Marks a spot card only when the player owns no regular copies of it.
				bool isSpotCardOwn = possessionNum == 0 && dataMgr.SpotCardData.ExistsSpotCard(card.CardId);

				card.UpdateCardInfoDestruct(this._cardInfoOriginal, possessionNum, cardBundleNum, isMaintenanceCard, isSpotCardOwn);
			}
		}
	}
}
