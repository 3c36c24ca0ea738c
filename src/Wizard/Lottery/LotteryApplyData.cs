using LitJson;

namespace Wizard.Lottery
{
    /// <summary>
    /// An entry into the lottery campaign that a battle or purchase earned: the campaign's banner
    /// and the dialog that tells of it. An empty one stands for no entry.
    /// </summary>
    public class LotteryApplyData
    {
        public bool IsEnable { get; private set; }
        public string BannerFileName { get; private set; }
        public string DialogTitle { get; private set; }
        public string DialogMessage { get; private set; }

        private LotteryApplyData()
        {
            BannerFileName = string.Empty;
            DialogTitle = string.Empty;
            DialogMessage = string.Empty;
        }

        /// <summary>From banner_file_name, dialog_title and dialog_message; null data is no entry.</summary>
        public LotteryApplyData(JsonData data) : this()
        {
            if (data == null || !data.IsObject || data.Count == 0)
            {
                return;
            }
            IsEnable = true;
            BannerFileName = data["banner_file_name"].ToString();
            DialogTitle = data.Keys.Contains("dialog_title") ? data["dialog_title"].ToString() : string.Empty;
            DialogMessage = data.Keys.Contains("dialog_message") ? data["dialog_message"].ToString() : string.Empty;
        }

        public static LotteryApplyData EmptyData()
        {
            return new LotteryApplyData();
        }
    }
}
