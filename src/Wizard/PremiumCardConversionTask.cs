/*
 * Converts normal copies of a card into a premium card. On success it updates the player's owned
 * goods counts from the reward_list in the response.
 */
namespace Wizard
{
    /// <summary>
    /// プレミアムカード変換タスク.
    /// </summary>
    public class PremiumCardConversionTask : BaseTask
    {

        public PremiumCardConversionTask()
        {
            type = ApiType.Type.PremiumCardConversion;
        }

        /// <summary>
        /// パラメータ設定.
        /// </summary>
        /// <param name="normalCardId">変換するカードID.</param>
        /// <param name="normalCardNumber">変換するカード枚数.</param>
        public void SetParameter(int normalCardId, int normalCardNumber)
        {
            // PostParam is private, so only this method can build the request body; the caller
            // picks the card and how many copies to spend.
            PostParam param = new PostParam();
            param.base_card_id = normalCardId;
            param.base_card_number = normalCardNumber;
            param.create_number = 1;// プレミアムカードの生成数、現在はカード１枚なので固定値でいい.

            Params = param;
        }

        /// <summary>
        /// 解析.
        /// </summary>
        protected override int Parse()
        {
            int result = base.Parse();
            if (result != Error.SUCCESS)
            {
                return result;
            }

            // Owned counts are updated only after a SUCCESS result; a failed call leaves
            // PlayerStaticData as it was.
            PlayerStaticData.UpdateHaveUserGoodsNumByJsonData(ResponseData["data"]["reward_list"]);

            return result;
        }

        /// <summary>
        /// Post用パラメータクラス.
        /// </summary>
        private class PostParam : BaseParam
        {
            public int base_card_id;    // 変換元カードID.
            public int base_card_number;// 変換カード枚数.
            public int create_number;   // 生成枚数.
        }
    }
}
