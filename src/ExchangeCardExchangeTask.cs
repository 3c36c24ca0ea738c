/*
 * Exchanges a card from a card set: SetParameter sends the set id and card id, and on success
 * Parse passes the response reward_list to PlayerStaticData so the held goods counts follow the
 * server.
 */
using Cute;
using LitJson;
using Wizard;

public class ExchangeCardExchangeTask : BaseTask {

    #region parameter
    public class ExchangeCardExchangeTaskParam : BaseParam
    {
        public int card_set_id;
        public int card_id;
    }
    #endregion
    #region public

    public ExchangeCardExchangeTask()
        : base()
    {
        this.type = ApiType.Type.ExchangeCardExchange;
    }

    public void SetParameter(int card_set_id, int card_id)
    {
        ExchangeCardExchangeTaskParam param = new ExchangeCardExchangeTaskParam();
        param.card_set_id = card_set_id;
        param.card_id = card_id;
        this.Params = param;
    }

    #endregion

    #region override

    protected override int Parse()
    {
        int result = base.Parse();

        // On failure no goods count is touched and the code is returned as is.
        if (result != AppDefine.CuteApiResutlCodeSuccess)
        {
            return result;
        }

        // レスポンスデータ
        JsonData data = ResponseData["data"];
			
		//交換商品を減らす(カード以外も含める)
		PlayerStaticData.UpdateHaveUserGoodsNumByJsonData (data ["reward_list"]);
			
        return result;
    }

    #endregion
}
