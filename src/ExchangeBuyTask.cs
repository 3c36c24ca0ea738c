/*
 * Buys an exchange product and refreshes the cached exchange and inventory state from the result.
 * SetParameter records the product id and count, and the Url joins the application server address
 * with the ExchangeBuy path. On success Parse rebuilds _exchangeRewards from the totals and
 * updates held goods counts. It copies lottery tickets into _exchangeCurrency and stores the
 * remaining product, currency, trigger-limit and crystal counts. On the overload code it shows a
 * notice dialog before returning the failure.
 */
using Cute;
using LitJson;
using Wizard;

public class ExchangeBuyTask : NetworkTask {

    public ExchangeBuyTask()
        : base()
    {
        // チェックを無視するエラーコードをセット
        this.AddSkipCuteCheckResultCode(99910);
    }

    /// <summary>
    /// URLを取得する
    /// </summary>
    public override string Url { get { return string.Format("{0}{1}", CustomPreference.GetApplicationServerURL(), CuteNetworkDefine.ApiUrlList[this.apiType]); } }

    #region parameter
    public class FriendSendMsgParam : BaseParam
    {
        public int product_id;
        public int buy_count;
    }
    #endregion

	protected override int Parse()
	{
		int result = base.Parse();

        if (result != AppDefine.CuteApiResutlCodeSuccess)
		{
            // On this code a closable notice dialog is opened; the failure code is still returned
            // to the caller.
            if (result == ERROR_CODE_OVERLOAD)
            {
                DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
                dialog.SetSize(DialogBase.Size.S);
                dialog.SetTitleLabel(SystemText.Get("Nt_Activity_016"));
                dialog.SetText(SystemText.Get("Nt_Activity_017"),false);
                dialog.SetPanelDepth(6666);
            }
            return result;
		}
        
        LoadDetail loadData = Data.Load.data;

        // The reward list is replaced on every successful buy, so it holds only this purchase's
        // totals; note that reward_count is stored as reward_number.
        loadData._exchangeRewards = new System.Collections.Generic.List<ExchangeInfoTask.ExchangeProductReward>();
        JsonData data = ResponseData["data"];
        System.Collections.Generic.List<ExchangeInfoTask.ExchangeProductReward> newRewards = new System.Collections.Generic.List<ExchangeInfoTask.ExchangeProductReward>();
        JsonData totalRewards = data["total_receive_count_list"];
        for (int rewCnt = 0; rewCnt < totalRewards.Count; rewCnt++)
        {
            JsonData totalReward = totalRewards[rewCnt];
            ExchangeInfoTask.ExchangeProductReward rew = new ExchangeInfoTask.ExchangeProductReward();
			rew.reward_type = totalReward["reward_type"].ToInt();
			rew.reward_detail_id = totalReward["reward_detail_id"].ToLong();
			rew.reward_number = totalReward["reward_count"].ToInt();
			rew.item_type = totalReward["item_type"].ToInt();
			rew.is_usable = totalReward["is_usable"].ToBoolean();
            loadData._exchangeRewards.Add(rew);
        }
		//所持アイテム数を更新
		JsonData itemIdJson = data ["reward_list"];
		for (int i = 0; i < itemIdJson.Count; ++i) {
			JsonData itemJson = itemIdJson [i];
			UserGoods.Type itemType = (UserGoods.Type)itemJson ["reward_type"].ToInt ();
			long itemId = itemJson ["reward_id"].ToLong ();
			int itemNum = itemJson ["reward_num"].ToInt ();
			PlayerStaticData.UpdateHaveUserGoodsNum (itemType, itemId, itemNum);
			// Lottery ticket counts are also written into _exchangeCurrency keyed by reward_id;
			// the indexer adds or overwrites, but the dictionary itself must already exist, and
			// ExchangeInfoTask.Parse is what creates it.
			if (itemType == UserGoods.Type.LotteryTicket) {
				Data.Load.data._exchangeCurrency [itemId] = itemNum;
			}
		}
		loadData._exchangeProductAmountAfterBuy = data ["after_product_count"].ToInt();   //交換後の商品残り数

		loadData._exchangeCurrencyAmountAfterBuy = data ["after_currency_count"].ToInt();  //交換後の通貨残り数
        loadData._userTriggerLimit = data["user_trigger_limit"].ToInt();
        // The whole user_crystal_count node is handed unparsed to SetUserCrystalCount.
        Data.Load.data._userCrystalCount.SetUserCrystalCount(data["user_crystal_count"]);

		return result;
	}

    /// <summary>
    /// Set by the field initializer so Url can resolve the path; nothing here changes it.
    /// </summary>
    private CuteNetworkDefine.ApiType apiType = CuteNetworkDefine.ApiType.ExchangeBuy;

    public void SetParameter(int in_product_id, int in_buy_count)
    {
        FriendSendMsgParam param = new FriendSendMsgParam();
        param.product_id = in_product_id;
        param.buy_count = in_buy_count;
        this.Params = param;
    }

    //所持アイテム上限オーバー時
    private int ERROR_CODE_OVERLOAD = 98502;

}
