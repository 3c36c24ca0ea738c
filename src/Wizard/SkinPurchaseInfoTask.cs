/*
 * Turns the leader skin shop response into the shared Data.SkinPurchaseInfo.seriesList. Parse acts
 * only after base.Parse reports success, empties the list, then walks series, their products and
 * each product's rewards. ParseSaleInfo builds the price record for both a series and a product,
 * because both carry the same price fields.
 */
using System.Collections.Generic;
using LitJson;
using Wizard.Scripts.Network.Data.TaskData.SkinPurchase;

namespace Wizard
{
	/// <summary>
	/// Reads the leader skin shop: each series (data.leader_skin_list) with its whole-series
	/// prices and the skins sold one by one. On success Data.SkinPurchaseInfo is rebuilt; series
	/// the master does not know are left out.
	/// </summary>
	public class SkinPurchaseInfoTask : BaseTask
	{
		/// <summary>
		/// Has no fields of its own, so the request carries only what BaseParam carries.
		/// </summary>
		public class SkinPurchaseInfoTaskParam : BaseParam
		{
		}

		public SkinPurchaseInfoTask()
		{
			type = ApiType.Type.SkinInfo;
			Params = new SkinPurchaseInfoTaskParam();
		}

		protected override int Parse()
		{
			int result = base.Parse();
			// Returning before Clear keeps the previous shop list intact when the call fails.
			if (result != (int)NetworkDefine.ResultCode.SUCCESS)
			{
				return result;
			}
			List<SkinSeriesPurchaseInfo> seriesList = Data.SkinPurchaseInfo.seriesList;
			// The shared list is emptied in place rather than replaced, so holders of the list
			// object see the new contents.
			seriesList.Clear();
			JsonData list = ResponseData["data"]["leader_skin_list"];
			for (int i = 0; i < list.Count; i++)
			{
				JsonData seriesData = list[i];
				int seriesId = seriesData["series_id"].ToInt();
				// A series the master does not know is dropped together with all of its products.
				if (!Data.Master.LeaderSkinSeriesIdDic.ContainsKey(seriesId))
				{
					continue;
				}
				SkinSeriesPurchaseInfo series = new SkinSeriesPurchaseInfo();
				series.series_id = seriesId;
				series.IsNew = seriesData.GetValueOrDefault<bool>("is_new", false);
				series.is_purchased = seriesData.GetValueOrDefault<bool>("is_purchased_series", false);
				series.saleInfo = ParseSaleInfo(seriesData, Data.Master.GetLeaderSkinSeriesText(seriesData.GetValueOrDefault<string>("name", string.Empty)));
				// product_info, product_id, leader_skin_id and rewards are indexed with no
				// default, unlike the optional fields read through GetValueOrDefault.
				JsonData products = seriesData["product_info"];
				for (int j = 0; j < products.Count; j++)
				{
					JsonData productData = products[j];
					SkinProductInfo product = new SkinProductInfo();
					product.product_id = productData["product_id"].ToInt();
					product.leader_skin_id = productData["leader_skin_id"].ToInt();
					product.description = Data.Master.GetLeaderSkinProductText(productData.GetValueOrDefault<string>("description", string.Empty));
					product.cv_name = productData.GetValueOrDefault<string>("cv_name", string.Empty);
					product.is_purchased = productData.GetValueOrDefault<bool>("is_purchased_product", false);
					product.saleInfo = ParseSaleInfo(productData, Data.Master.GetLeaderSkinProductText(productData.GetValueOrDefault<string>("name", string.Empty)));
					JsonData rewards = productData["rewards"];
					for (int k = 0; k < rewards.Count; k++)
					{
						ShopCommonRewardInfo reward = new ShopCommonRewardInfo();
						reward.Type = rewards[k]["reward_type"].ToInt();
						reward.UserGoodsId = rewards[k]["reward_detail_id"].ToLong();
						reward.Num = rewards[k]["reward_number"].ToInt();
						product.rewardInfoList.Add(reward);
					}
					series.productList.Add(product);
				}
				seriesList.Add(series);
			}
			return result;
		}

		/// <summary>The prices given (price_crystal, price_rupy, price_ticket with ticket_item_id); free when every price given is 0.</summary>
		private static ShopCommonSaleInfo ParseSaleInfo(JsonData data, string name)
		{
			ShopCommonSaleInfo sale = new ShopCommonSaleInfo();
			sale.name = name;
			sale.path = data.GetValueOrDefault<string>("path", string.Empty);
			if (data.Keys.Contains("price_crystal"))
			{
				sale.costCrystal = data["price_crystal"].ToInt();
			}
			if (data.Keys.Contains("price_rupy"))
			{
				sale.costRupy = data["price_rupy"].ToInt();
			}
			// A ticket price needs both keys. With only one of them present, the item has no
			// ticket cost at all.
			if (data.Keys.Contains("price_ticket") && data.Keys.Contains("ticket_item_id"))
			{
				sale.costTicket = data["price_ticket"].ToInt();
				sale.costTicketItemId = data["ticket_item_id"].ToInt();
				// The owned ticket count is taken from PlayerStaticData at parse time, so it
				// reflects the inventory when the response arrived.
				sale.haveTicketNum = PlayerStaticData.GetItemNum(sale.costTicketItemId.Value);
			}
			// Free needs at least one crystal or rupy price, none above 0, and no ticket price.
			// Crystal 0 alone is free. Crystal 0 with rupy 100 is not. Crystal 0 with a ticket
			// price is not. No price keys at all is not free.
			sale.isFree = (sale.costCrystal.HasValue || sale.costRupy.HasValue)
				&& sale.costCrystal.GetValueOrDefault() <= 0 && sale.costRupy.GetValueOrDefault() <= 0 && !sale.costTicket.HasValue;
			return sale;
		}
	}
}
