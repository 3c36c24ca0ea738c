// Stand-in for the game server's purchase information shown on my page and in the crystal shop:
// the month card (which this server does not sell) and each crystal product with whether the
// user has bought it.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Apis
    {
        private void AddPurchaseInfoApis()
        {
            _sessionApis.Add("month_card_info", MonthCardInfo);
            _sessionApis.Add("purchase_reward", PurchaseReward);
        }

        /// <summary>The user's month card: none is sold here, so no days are left and nothing is given.</summary>
        private JsonObject MonthCardInfo(Request request, User user)
        {
            JsonObject data = new JsonObject();
            foreach (string key in new[] { "gift_crystal", "gift_ether", "reward_days", "left_days", "crystal_per_day", "gold_per_day", "ether_per_day", "recieved" })
            {
                data[key] = 0;
            }
            data["goods_id"] = "";
            // no card running (left_days below 0), so no day's reward waits to be received
            data["left_days"] = -1;
            data["recieved"] = 1;
            return Result(OK, user, data);
        }

        /// <summary>
        /// The crystal products with the crystals each gives and whether the user has bought it;
        /// the first purchase is still to come while the user has bought none. No product gives
        /// a reward beside its crystals.
        /// </summary>
        private JsonObject PurchaseReward(Request request, User user)
        {
            HashSet<string> bought = _server.Billing.BoughtBy(user.ViewerId);
            JsonObject goods = new JsonObject();
            foreach (KeyValuePair<string, JsonNode> product in _server.Billing.Products())
            {
                JsonObject info = new JsonObject();
                info["crystal_num"] = (int)product.Value["crystals"];
                info["purchase_reward"] = 0;
                info["purchase_reward_repeat"] = 0;
                info["is_special"] = 0;
                info["is_ns"] = 0;
                info["ever_bought"] = bought.Contains(product.Key) ? 1 : 0;
                goods[product.Key] = info;
            }
            JsonObject data = new JsonObject();
            data["is_first_purchase"] = bought.Count == 0 ? 1 : 0;
            data["goods_info"] = goods;
            return Result(OK, user, data);
        }
    }
}
