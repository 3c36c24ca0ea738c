/*
 * Requests the battle pass products that can be bought and wraps them, with the premium pass
 * description text, in a BattlePassPurchaseInfo. Parse turns each products entry into a
 * BattlePassProduct in response order. A BattlePassProduct later derives its poster asset paths
 * from its season id and product id.
 */
using LitJson;
using System.Collections.Generic;

namespace Wizard
{
    public class BattlePassPurchaseInfoTask : BaseTask
    {
        public BattlePassPurchaseInfo PurchaseInfo { get; private set; }

        public BattlePassPurchaseInfoTask()
            :base()
        {
            type = ApiType.Type.BattlePassItemList;
        }

        protected override int Parse()
        {
            int ret = base.Parse();
            if (ret != (int)NetworkDefine.ResultCode.SUCCESS)
            {
                return ret;
            }

            JsonData data = ResponseData["data"];
            string description = data["premium_pass_description"].ToString();
            // The server text holds a literal backslash followed by n; replacing it turns each one
            // into a real line break for display. Product descriptions get the same treatment
            // below.
            description = description.Replace("\\n", "\n");
            List<BattlePassProduct> productList = new List<BattlePassProduct>();
            JsonData products = data["products"];
            for (int i = 0; i < products.Count; i++)
            {
                int id = products[i]["id"].ToInt();
                int season_id = products[i]["season_id"].ToInt();
                string name = products[i]["name"].ToString();
                int price_crystal = products[i]["price_crystal"].ToInt();
                // Each product's description field is read into nbPrice, converted the same way,
                // and passed on as the product's Description.
                string nbPrice = products[i]["description"].ToString();
                nbPrice = nbPrice.Replace("\\n", "\n");

                productList.Add(new BattlePassProduct(id, season_id, name, price_crystal, nbPrice));
            }

            PurchaseInfo = new BattlePassPurchaseInfo(description, productList);

            return ret;
        }
    }

    /// <summary>
    /// Read-only result of a purchase info request; ProductList is the same list object that Parse
    /// built.
    /// </summary>
    public class BattlePassPurchaseInfo
    {
        public string Description { get; private set; }
        public List<BattlePassProduct> ProductList { get; private set; }  
        public BattlePassPurchaseInfo (string description, List<BattlePassProduct> productList)
        {
            this.Description = description;
            this.ProductList = productList;
        }
    }

    public class BattlePassProduct
    {
        public int Id { get; private set; }
        public int SeasonId { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public int PriceInCrystal { get; private set; }

        public BattlePassProduct(int id, int seasonId, string name, int priceInCrystal, string description)
        {
            this.Id = id;
            this.SeasonId = seasonId;
            this.Name = name;
            this.PriceInCrystal = priceInCrystal;
            this.Description = description;
        }

        /// <summary>
        /// Builds the asset key from season id, then product id, then a fixed suffix, so season 3
        /// and product 12 give 3_12_battle_pass_buy_confirm, which the resources manager resolves
        /// under the BattlePass load path.
        /// </summary>
        public string GetPosterTexturePath(bool isFetch = true)
        {
            string assetType = string.Format("{0}_{1}_battle_pass_buy_confirm", SeasonId, Id);

            return Cute.Toolbox.ResourcesManager.GetAssetTypePath(assetType, Cute.ResourcesManager.AssetLoadPathType.BattlePass, isFetch);
        }

        /// <summary>
        /// Same key scheme as GetPosterTexturePath with the detail suffix, so season 3 and product
        /// 12 give 3_12_battle_pass_detail.
        /// </summary>
        public string GetDetailPosterTexturePath(bool isFetch = true)
        {
            string assetType = string.Format("{0}_{1}_battle_pass_detail", SeasonId, Id);

            return Cute.Toolbox.ResourcesManager.GetAssetTypePath(assetType, Cute.ResourcesManager.AssetLoadPathType.BattlePass, isFetch);
        }
    }
}
