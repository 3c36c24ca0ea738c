/*
 * Plain data holders for store purchases. PaymentPurchase returns empty strings for its product
 * and order ids, and PaymentSkuInfo carries one product's listing.
 */
using System.Collections.Generic;
using static Cute.Toolbox;
using UnityEngine;

public class PaymentPurchase 
{
    public string getProductId()
    {
        return "";
    }
    public string getOrderId()
    {
        return "";
    }
}

public class PaymentSkuInfo
{
    public string title;
    public string price;
    public string description;
    public string productId;
    public string currencyCode;
    public string currencySymbol;
    public string formattedPrice;
    public double priceAmountMicros;
    public string countryCode;
    public List<long> downloadContentLengths = new List<long>();
    public string downloadContentVersion;
    public bool   downloadable;
    public string type;

    /// <summary>
    /// Sets only title, price, description and productId. The other fields keep their defaults, and
    /// downloadContentLengths starts as an empty list.
    /// </summary>
    public PaymentSkuInfo(string strShopName, string strPrice, string strShopDescription, string strProductID)
    {
        title = strShopName;
        price = strPrice;
        description = strShopDescription;
        productId = strProductID;
    }
}
