// Stand-in for the billing service the game server asks whether an order is paid (every order
// stays unpaid; only a test's own call to MarkPaid says otherwise), and for the payment channel's
// list of the products on sale.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class Billing
    {
        /// <summary>Where the payment channel's server answers, under the application server's path.</summary>
        public const string CHARGE_PATH = "charge/";
        /// <summary>The platform the products are sold on, as the client registers them.</summary>
        public const string PLATFORM = "ad";
        private const int CODE_OK = 200;

        public sealed class Order
        {
            public string OrderId;
            public int ViewerId;
            public string ProductId;
            public bool IsPaid;
        }

        private readonly object _lock = new object();
        private readonly Dictionary<string, Order> _orders = new Dictionary<string, Order>();
        private readonly Dictionary<int, HashSet<string>> _bought = new Dictionary<int, HashSet<string>>();
        private readonly string _productFile;

        public Billing(string dataDir)
        {
            _productFile = Path.Combine(dataDir, "payment_products.json");
        }

        public string StartOrder(int viewerId, string productId)
        {
            Order order = new Order();
            order.OrderId = Guid.NewGuid().ToString("N");
            order.ViewerId = viewerId;
            order.ProductId = productId;
            lock (_lock)
            {
                _orders[order.OrderId] = order;
            }
            return order.OrderId;
        }

        /// <summary>For tests only: the billing service reports the order paid.</summary>
        public void MarkPaid(string orderId)
        {
            lock (_lock)
            {
                _orders[orderId].IsPaid = true;
            }
        }

        /// <summary>The user's paid order, removed so it is granted once; null if there is none.</summary>
        public Order TakePaidOrder(int viewerId, string orderId)
        {
            lock (_lock)
            {
                Order order;
                if (!_orders.TryGetValue(orderId ?? "", out order) || order.ViewerId != viewerId || !order.IsPaid)
                {
                    return null;
                }
                _orders.Remove(orderId);
                BoughtBy(viewerId).Add(order.ProductId);
                return order;
            }
        }

        /// <summary>The products the user has been granted.</summary>
        public HashSet<string> BoughtBy(int viewerId)
        {
            lock (_lock)
            {
                HashSet<string> bought;
                if (!_bought.TryGetValue(viewerId, out bought))
                {
                    bought = _bought[viewerId] = new HashSet<string>();
                }
                return bought;
            }
        }

        /// <summary>The crystals a product gives (0 for a product not on sale).</summary>
        public int CrystalsOf(string productId)
        {
            JsonNode product = Products()[productId];
            return product == null ? 0 : (int)product["crystals"];
        }

        /// <summary>The products on sale, as the payment channel lists them (code 200 and product_list).</summary>
        public JsonObject ProductList()
        {
            JsonArray list = new JsonArray();
            foreach (KeyValuePair<string, JsonNode> product in Products())
            {
                JsonObject row = new JsonObject();
                row["platform"] = PLATFORM;
                row["goodsid"] = product.Key;
                row["goodsinfo"] = (string)product.Value["name"];
                row["price"] = (double)product.Value["price"];
                row["gold"] = (int)product.Value["crystals"];
                list.Add(row);
            }
            JsonObject answer = new JsonObject();
            answer["code"] = CODE_OK;
            answer["product_list"] = list;
            return answer;
        }

        /// <summary>The products on sale by id, each with its name, price and crystals.</summary>
        public JsonObject Products()
        {
            return File.Exists(_productFile) ? JsonNode.Parse(File.ReadAllText(_productFile)) as JsonObject ?? new JsonObject() : new JsonObject();
        }
    }
}
