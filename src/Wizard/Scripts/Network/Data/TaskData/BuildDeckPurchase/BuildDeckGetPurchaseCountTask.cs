/*
 * Requests the purchase limit for one prebuilt deck product and, after a successful response,
 * exposes the current and maximum purchase counts. SetParameter must run before the request so
 * that product_id is sent. Parse fills CountStatus, which stays null until a parse succeeds.
 */
namespace Wizard.Scripts.Network.Data.TaskData.BuildDeckPurchase
{
    class BuildDeckGetPurchaseCountTask : BaseTask
    {
        public class PurchaseCountStatus
        {
            public int MaxCount { get; private set; }

            public int CurrentCount { get; private set; }

            public PurchaseCountStatus(int maxCount, int currentCount)
            {
                this.MaxCount = maxCount;
                this.CurrentCount = currentCount;
            }
        }

        public PurchaseCountStatus CountStatus { get; private set; }

        public class BuildDeckGetPurchaseCountTaskParam : BaseParam
        {
            // 商品ID
            public int product_id;
        }

        public BuildDeckGetPurchaseCountTask()
        {
            this.type = Wizard.ApiType.Type.BuildDeckGetPurchaseCount;
        }

        public void SetParameter(int productId)
        {
            BuildDeckGetPurchaseCountTaskParam param = new BuildDeckGetPurchaseCountTaskParam();
            param.product_id = productId;
            
            this.Params = param;
        }

        protected override int Parse()
        {
            int baseParseResult = base.Parse();
            if (baseParseResult != 1)
            {
                return baseParseResult;
            }

            // The response gives current and max, but the PurchaseCountStatus constructor takes
            // max first, so the arguments below are passed max first to match it.
            int purchaseNumCurrent = this.ResponseData["data"]["purchase_num_current"].ToInt();
            int purchaseNumMax = this.ResponseData["data"]["purchase_num_max"].ToInt();

            this.CountStatus = new PurchaseCountStatus(purchaseNumMax, purchaseNumCurrent);

            return baseParseResult;
        }
    }
}
