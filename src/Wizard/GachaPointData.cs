/*
 * Reads a gacha point record from a LitJson object: the current and exchangeable point totals,
 * whether exchange is allowed, a pack id and a point increase.
 */
using LitJson;
using UnityEngine;

namespace Wizard
{
    public class GachaPointData
    {
        public int GachaPoint { get; private set;}
        public int ExchangeableGachaPoint { get; private set; }
        public bool IsExchangeableGachaPoint { get; private set; }
        /// <summary>
        /// Unlike the three values above, these two have public setters, so callers can change them
        /// after parsing.
        /// </summary>
        public int GachaPointPackId { get; set; }
        public int IncreaseGachaPoint { get; set; }

        public GachaPointData(JsonData json)
        {
            GachaPoint = json["gacha_point"].ToInt();
            ExchangeableGachaPoint = json["exchangeable_gacha_point"].ToInt();
            IsExchangeableGachaPoint = json["is_exchangeable_gacha_point"].ToBoolean();
            GachaPointPackId = json["pack_id"].ToInt();
            IncreaseGachaPoint = json["increase_gacha_point"].ToInt();
        }
    }
}
