/*
 * Performs the main load request. SetParameter sends the device carrier and the locally stored
 * card master hash. On a result of 1, Parse creates a fresh LoadDetail, publishes it as both
 * LoadDetailInstance and Data.Load.data, then fills it from the whole response.
 */
namespace Wizard
{
    using static Cute.Toolbox;

    public class LoadTask: BaseTask
    {
        public LoadDetail LoadDetailInstance { get;private set; }

        public LoadTask()
        {
            type = ApiType.Type.Load;
        }

        public void SetParameter()
        {
            var param = new LoadTaskParam();
            param.carrier = DeviceManager.GetCarrier();

            param.card_master_hash = CardMasterLocalFileUtility.GetCardMasterHash();
            Params = param;
        }

        public class LoadTaskParam : BaseParam
        {
            public string  carrier = "";    
            public string  card_master_hash = "";    
        }

        protected override int Parse()
        {
            var ret = base.Parse();
            if (ret != 1) { return ret; }

            LoadDetailInstance = new LoadDetail();
            // The detail is assigned to Data.Load.data before ConvertJsonData runs, so the
            // conversion fills the one object that both references share.
            Data.Load.data = LoadDetailInstance;
            Data.Load.data.ConvertJsonData(ResponseData);

            return ret;
        }
    }
}
