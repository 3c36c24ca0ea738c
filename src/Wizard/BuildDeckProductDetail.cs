/*
 * Builds the detail view for one build-deck shop product. The product's rewards are split three
 * ways: non-card goods, fixed card rewards and spot cards. Card rewards from rewardInfoList and
 * cardList merge into one dictionary keyed by card id, with counts summed, and basic cards are
 * dropped. ConvertSortedCardList orders the merged ids. The resulting texture, non-card list and
 * newline-joined card text go to the base SetProductDetail, while spot cards fill their own cloned
 * label list.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Wizard.Scripts.Network.Data.TaskData.BuildDeckPurchase;

namespace Wizard
{
	public class BuildDeckProductDetail : BaseProductDetail
	{
		[SerializeField] GameObject _labelSetHead;
		[SerializeField] GameObject _topLineCardList;         
		[SerializeField] UILabel _labelCardNum;

		[SerializeField] GameObject _rewardCardParent;

		[SerializeField] GameObject _spotCardRoot;
		[SerializeField] GameObject _spotCardOriginal;
        [SerializeField] UIGrid _spotCardGrid;
		
		public void SetSingleProductDetail(BuildDeckProductInfo productInfo)
		{
			// The thumbnail is loaded synchronously from saleInfo.path, resolved under the shop
			// build-deck thumbnail load type.
			Texture texture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(
				Cute.Toolbox.ResourcesManager.GetAssetTypePath(
					productInfo.saleInfo.path,
					Cute.ResourcesManager.AssetLoadPathType.ShopBuildDeckThumbnail
				)
			);
			
			List<ShopCommonRewardInfo> rewardInfoList = new List<ShopCommonRewardInfo>();
			// Card id to total count, seeded from rewardInfoList and then added to from cardList;
			// its keys are what gets sorted and listed.
			var rewardCardDict = new Dictionary<int, int>(); // cardId, num
			var spotCardDict = new Dictionary<int, int>(); // cardId, num
			
			// 今回もらうカード以外の報酬
			for (int i = 0; i < productInfo.rewardInfoList.Count; i++)
			{
				var r = productInfo.rewardInfoList[i];

				if (r.Type == (int)UserGoods.Type.Card)
				{
					// Add rejects duplicate keys, so two card entries with the same id in
					// rewardInfoList would throw here rather than sum.
					rewardCardDict.Add((int)r.UserGoodsId, r.Num);
				}
				else
				{
					rewardInfoList.Add(productInfo.rewardInfoList[i]);
				}
			}

            // デッキ報酬のカード
			for (int j = 0; j < productInfo.cardList.Count; j++)
			{
				BuildDeckCard card = productInfo.cardList[j];

				if (CardMaster.GetInstance().GetCardParameterFromId(card._cardId).IsBasicCard)
				{
					continue; // 確定報酬であるベーシックカードは省く
				}
				// Spot cards are summed separately and appear only in the spot label list, so they
				// never reach rewardCardDict or cardNumTotal.
				if (card.IsSpotCard)
				{
					if (spotCardDict.ContainsKey(card._cardId))
					{
						spotCardDict[card._cardId] = spotCardDict[card._cardId] + card._number;
					}
					else
					{
						spotCardDict[card._cardId] = card._number;
					}
					continue; // ランダム報酬は省く
				}

				if (rewardCardDict.ContainsKey(card._cardId))
				{
					// For example, card 100 ×1 from rewardInfoList plus card 100 ×2 here gives a
					// listed count of 3.
					rewardCardDict[card._cardId] += card._number;
				}
				else
				{
					rewardCardDict.Add(card._cardId, card._number);
				}
			}

			_spotCardRoot.SetActive(spotCardDict.Count > 0);
            // The template is switched on so that clones made from it start active, then switched
            // off again after the grid repositions, leaving only the clones visible.
            _spotCardOriginal.SetActive(true);
            foreach (var p in spotCardDict)
            {
                var name = UserGoods.getUserGoodsName(UserGoods.Type.Card, p.Key);

                // Each clone is added beside the template under the template's own parent.
                var obj = NGUITools.AddChild(_spotCardOriginal.transform.parent.gameObject, _spotCardOriginal);
                var label = obj.GetComponent<UILabel>();
                label.text = Data.SystemText.Get("Shop_0121", name, "" + p.Value);
            }
            _spotCardGrid.Reposition();
            _spotCardOriginal.SetActive(false);
            
			List<int> rewardCardIdList = ConvertSortedCardList(rewardCardDict, productInfo.featured_card_id);
			
			if (_rewardCardParent != null)
			{
				// This parent is optional; when present it is hidden if no fixed card rewards
				// remain after filtering.
				_rewardCardParent.SetActive(rewardCardIdList.Count > 0);
			}
	        
			StringBuilder rewardCardNameListTextWork = new StringBuilder();
			int cardNumTotal = 0;

			for (int i = 0; i < rewardCardIdList.Count; i++)
			{
				int cardId = rewardCardIdList[i];
				string cardName = UserGoods.getUserGoodsName(UserGoods.Type.Card, cardId);
				int cardNum = rewardCardDict[cardId];
				rewardCardNameListTextWork.Append(Data.SystemText.Get("Shop_0121", cardName, cardNum.ToString()));
				rewardCardNameListTextWork.Append("\n");
				cardNumTotal += cardNum;
			}

			// The total counts only the listed fixed cards, excluding basic cards and spot cards.
			_labelCardNum.text = Data.SystemText.Get("Shop_0119", cardNumTotal.ToString());
			
            // Non-card rewards and their header and line are shown only when some exist and
            // purchase_num_current is zero or less; otherwise the list is cleared, so
            // SetProductDetail receives it empty.
            if (rewardInfoList.Count > 0 && productInfo.purchase_num_current <= 0)
            {
                _labelSetHead.SetActive(true);
                _topLineCardList.SetActive(true);
            }
            else
            {
                rewardInfoList.Clear();
                _labelSetHead.SetActive(false);
                _topLineCardList.SetActive(false);
            }
			
			SetProductDetail(
				texture, 
				rewardInfoList,
				rewardCardNameListTextWork.ToString()
			);
		}
        
		/// <summary> ソート処理。フィーチャーカードを最速に。あとはプライズカード、レアリティ順 </summary>
		List<int> ConvertSortedCardList(Dictionary<int, int> rewardCardDict, int featuredCardId)
		{
			var sortedCardIdList = new List<int>(rewardCardDict.Keys);
			// The order is: featured card first, then prize cards, then rarity descending, then
			// CardSetId descending, then CardId ascending. Two prize cards compare equal, so their
			// relative order is left to List.Sort, which is not stable. For example, two non-prize
			// cards of equal rarity with set ids 5 and 3 put set 5 first.
			sortedCardIdList.Sort((x, y) =>
			{
				CardParameter px = CardMaster.GetInstance().GetCardParameterFromId(x);
				CardParameter py = CardMaster.GetInstance().GetCardParameterFromId(y);

				// フィーチャーカードが最速
				if (px.CardId == featuredCardId)
				{
					return -1;
				}

				if (py.CardId == featuredCardId)
				{
					return 1;
				}
				
				// プライズカードが最優先
				if (px.IsPrizeCard && py.IsPrizeCard)
				{
					return 0;
				}

				if (px.IsPrizeCard)
				{
					return -1;
				}

				if (py.IsPrizeCard)
				{
					return 1;
				}

				// レアリティが高い順
				if (px.Rarity != py.Rarity)
				{
					return ((int)py.Rarity).CompareTo((int)px.Rarity);
				}

				// カードセットが新しい順
				if (px.CardSetId != py.CardSetId)
				{
			        return py.CardSetId.CompareTo(px.CardSetId);
				}

				return px.CardId.CompareTo(py.CardId);
			});
			return sortedCardIdList; 
		}
    }
}
