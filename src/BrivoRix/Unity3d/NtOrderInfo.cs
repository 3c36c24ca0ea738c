using System.Collections.Generic;
using LitJson;

namespace BrivoRix.Unity3d
{
    /// <summary>
    /// A product of the payment channel as the game server registers it.
    /// </summary>
    public class NtProduct
    {
        public string id;
        public string name;
        public float price;
        /// <summary>The price the store shows, in its own currency; the registered price until the store answers.</summary>
        public float displayPrice;
        public int gold;
    }

    /// <summary>
    /// One order sent to the payment SDK, and the products that can be ordered.
    /// </summary>
    public class NtOrderInfo
    {
        private static readonly Dictionary<string, NtProduct> s_registeredProducts = new Dictionary<string, NtProduct>();
        private static readonly List<NtProduct> s_productList = new List<NtProduct>();

        public string orderId = "";
        public string sdkOrderId = "";
        public string productId = "";
        public int productCount;
        public string orderDesc = "";
        public string serverID = "";
        public string aID = "";
        public OrderStatus orderStatus = OrderStatus.OS_PREPARING;

        /// <summary>Registers a product, or updates the one with that id.</summary>
        public static void regProduct(string goodsId, string goodsInfo, float price, int gold)
        {
            NtProduct product;
            if (!s_registeredProducts.TryGetValue(goodsId, out product))
            {
                product = new NtProduct { id = goodsId };
                s_registeredProducts[goodsId] = product;
            }
            product.name = goodsInfo;
            product.price = price;
            product.displayPrice = price;
            product.gold = gold;
            AddProductToList(product);
        }

        public static NtProduct getProduct(string productId)
        {
            NtProduct product;
            return productId != null && s_registeredProducts.TryGetValue(productId, out product) ? product : null;
        }

        /// <summary>The products that can be ordered now; the list itself, shared.</summary>
        public static List<NtProduct> GetAllProduct()
        {
            return s_productList;
        }

        public static void AddProductToList(NtProduct product)
        {
            if (product != null && !s_productList.Contains(product))
            {
                s_productList.Add(product);
            }
        }

        /// <summary>An order as the SDK reports it: its fields under their own names.</summary>
        public static NtOrderInfo FromJsonData(JsonData json)
        {
            NtOrderInfo order = new NtOrderInfo();
            order.orderId = GetString(json, "orderId");
            order.sdkOrderId = GetString(json, "sdkOrderId");
            order.productId = GetString(json, "productId");
            order.orderDesc = GetString(json, "orderDesc");
            order.serverID = GetString(json, "serverID");
            order.aID = GetString(json, "aID");
            int count;
            order.productCount = int.TryParse(GetString(json, "productCount"), out count) ? count : 0;
            int status;
            order.orderStatus = int.TryParse(GetString(json, "orderStatus"), out status) ? (OrderStatus)status : OrderStatus.OS_PREPARING;
            return order;
        }

        /// <summary>The order under the names FromJsonData reads.</summary>
        public JsonData ToJsonData()
        {
            JsonData json = new JsonData();
            json["orderId"] = orderId;
            json["sdkOrderId"] = sdkOrderId;
            json["productId"] = productId;
            json["productCount"] = productCount;
            json["orderDesc"] = orderDesc;
            json["serverID"] = serverID;
            json["aID"] = aID;
            json["orderStatus"] = (int)orderStatus;
            return json;
        }

        private static string GetString(JsonData json, string key)
        {
            return json != null && json.IsObject && json.ContainsKey(key) && json[key] != null ? json[key].ToString() : "";
        }
    }
}
