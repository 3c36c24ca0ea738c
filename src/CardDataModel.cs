using System.Collections.Generic;

/// <summary>One card of a deck or hand as the realtime server names it: its card id and index.</summary>
public class CardDataModel
{
    public int CardId { get; set; }

    public int Index { get; set; }

    public CardDataModel()
    {
    }

    public CardDataModel(int cardId, int index)
    {
        CardId = cardId;
        Index = index;
    }

    /// <summary>Reads an entry given as {"cardId", "idx"} or as a bare card id.</summary>
    public static CardDataModel Parse(object entry, int defaultIndex)
    {
        Dictionary<string, object> dict = entry as Dictionary<string, object>;
        if (dict == null)
        {
            return new CardDataModel(System.Convert.ToInt32(entry), defaultIndex);
        }
        CardDataModel card = new CardDataModel();
        object value;
        if (dict.TryGetValue("cardId", out value) || dict.TryGetValue("card_id", out value))
        {
            card.CardId = System.Convert.ToInt32(value);
        }
        card.Index = dict.TryGetValue("idx", out value) ? System.Convert.ToInt32(value) : defaultIndex;
        return card;
    }
}
