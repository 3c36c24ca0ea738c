/*
 * Loads the exchangeable cards of one card set and groups them by class. SetParameter sends the
 * set id. On success Parse stores the user's currency in UserCount and builds ExchangCardDict.
 * Both properties keep their defaults until a successful parse, and each parse replaces the
 * dictionary.
 */
using Cute;
using LitJson;
using System.Collections.Generic;
using Wizard;

public class ExchangeCardSetInfoTask : BaseTask {

    #region parameter
    public class ExchangeCardSetInfoTaskParam : BaseParam
    {
        public int card_set_id;
    }
    #endregion
    #region public

    public ExchangeCardSetInfoTask()
        : base()
    {
        this.type = ApiType.Type.ExchangeCardSetInfo;
    }

    public void SetParameter(int card_set_id)
    {
        ExchangeCardSetInfoTaskParam param = new ExchangeCardSetInfoTaskParam();
        param.card_set_id = card_set_id;
        this.Params = param;
    }
    #endregion
    #region override

    protected override int Parse()
    {
        int result = base.Parse();

        if (result != AppDefine.CuteApiResutlCodeSuccess)
        {
			return result;
        }

        // レスポンスデータ
        JsonData data = ResponseData["data"];
        
        this.UserCount = data["user_currency"].ToInt();

        this.ExchangCardDict = new Dictionary<CardBasePrm.ClanType,List<NtCardExchangeInfo>>();
        // Every class from ALL up to, but not including, CLAN_TYPE_MAX gets a list, even an empty
        // one, so lookups for those keys always find a list; the whole card list is rescanned for
        // each class.
        for (CardBasePrm.ClanType clan = CardBasePrm.ClanType.ALL; clan < CardBasePrm.ClanType.CLAN_TYPE_MAX; ++clan)
        {
            this.ExchangCardDict[clan] = new List<NtCardExchangeInfo>();
            JsonData tokutenCardsData = data["tokuten_card_list"];
            for (int k = 0; k < tokutenCardsData.Count; ++k)
            {
                CardBasePrm.ClanType cardClan = (CardBasePrm.ClanType)tokutenCardsData[k]["class"].ToInt();
                // A card goes only into the list whose key equals its class, so a card of class
                // ALL is not copied into the others, and a class value outside the loop range
                // matches no key and is left out.
                if (clan == cardClan)
                {
                    var card = new NtCardExchangeInfo();
                    card.CardId = tokutenCardsData[k]["card_id"].ToInt();
                    card.Class = cardClan;
                    card.ExchangePoint = tokutenCardsData[k]["exchange_point"].ToInt();
                    card.IsExchanged = tokutenCardsData[k]["is_exchanged"].ToBoolean();
                    this.ExchangCardDict[clan].Add(card);
                }
            }
        }

        return result;
    }

    #endregion

    public Dictionary<CardBasePrm.ClanType, List<NtCardExchangeInfo>> ExchangCardDict { get; private set; }
    public int UserCount { get; private set; }
}
