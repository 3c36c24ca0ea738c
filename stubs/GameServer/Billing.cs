// Stand-in for the billing service the game server asks whether an order is paid: every order
// stays unpaid; only a test's own call to MarkPaid says otherwise.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class Billing
    {
        public sealed class Order
        {
            public string OrderId;
            public int ViewerId;
            public string ProductId;
            public bool IsPaid;
        }

        private readonly object _lock = new object();
        private readonly Dictionary<string, Order> _orders = new Dictionary<string, Order>();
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
                return order;
            }
        }

        /// <summary>The crystals a product gives (0 for a product not on sale).</summary>
        public int CrystalsOf(string productId)
        {
            if (!File.Exists(_productFile))
            {
                return 0;
            }
            JsonNode crystals = JsonNode.Parse(File.ReadAllText(_productFile))[productId];
            return crystals == null ? 0 : (int)crystals;
        }
    }
}
