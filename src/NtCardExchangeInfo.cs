using System;

/// <summary>
/// トクテンカードの交換情報
/// </summary>
public class NtCardExchangeInfo
{
    /// <summary>
    /// トクテンカードのID
    /// </summary>
    public int CardId { get; set; }

    /// <summary>
    /// トクテンカードのクラスのタイプ
    /// </summary>
    public CardBasePrm.ClanType Class { get; set; }

    /// <summary>
    /// すでに交換したかどうか
    /// </summary>
    public bool IsExchanged { get; set; }

    /// <summary>
    /// 交換に必要なポイント数
    /// </summary>
    public int ExchangePoint { get; set; }

    /// <summary>
    /// 交換出来るカードの名前表示
    /// </summary>
    public string GetExchangeCardText()
    {
        var cardName = Wizard.UserGoods.getUserGoodsName(Wizard.UserGoods.Type.Card, CardId);
        // The card name is formatted with a fixed quantity of "1", as each exchange gives a single
        // card.
        return Wizard.Data.SystemText.Get("Shop_0150", cardName , "1");
    }
}
