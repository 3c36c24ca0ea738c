/*
 * Fetches deck lists for one format and merges custom, trial and default decks into a single
 * DisplayDeckListParamData. That object is then published to the data manager as the current deck
 * list. SetParameter stores the Format so Parse can tag each parsed deck. When the format is All,
 * the response is also read through separate per-format keys.
 */
using LovereUtil;

namespace Wizard
{
    /// <summary>
    /// デッキ情報取得タスク.
    /// </summary>
    public class DeckInfoTask : BaseTask
    {
        public DisplayDeckListParamData DisplayDeckListParamData { get; private set; }
        /// <summary>
        /// Set only by SetParameter and read by Parse, so SetParameter has to run before the
        /// response is parsed.
        /// </summary>
        private Format _format;

        public DeckInfoTask()
        {
            // 設定.
            type = ApiType.Type.DeckInfo;
        }

        /// <summary>
        /// Parameter設定.
        /// </summary>
        public void SetParameter(Format format)
        {
            DeckInfoTaskParam param = new DeckInfoTaskParam();
            param.deck_format = Data.FormatConvertApi(format);

            Params = param;
            _format = format;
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

            LitJson.JsonData responseData = ResponseData["data"];
            DisplayDeckListParamData = new DisplayDeckListParamData();

            // A user_deck key means custom and default decks take the requested format, while
            // trial decks are always tagged Rotation.
            if (ResponseData["data"].Keys.Contains("user_deck"))
            {
                DisplayDeckListParamData.AddDeckList(DeckListUtility.ParseDeckListJson(responseData["user_deck"], _format, DeckAttributeType.CustomDeck));
                DisplayDeckListParamData.AddDeckList(DeckListUtility.ParseDeckListJson(responseData["trial_deck_list"], Format.Rotation, DeckAttributeType.TrialDeck));
                DisplayDeckListParamData.AddDeckList(DeckListUtility.ParseDeckListJson(responseData["default_deck_list"], _format, DeckAttributeType.DefaultDeck));
            }

            // This block runs independently of the one above. A response that has user_deck while
            // the format is All therefore gets the trial and default lists added by both blocks.
            if (_format == Format.All)
            {
                DisplayDeckListParamData.AddDeckList(DeckListUtility.ParseDeckListJson(responseData["user_deck_rotation"], Format.Rotation, DeckAttributeType.CustomDeck));
                DisplayDeckListParamData.AddDeckList(DeckListUtility.ParseDeckListJson(responseData["trial_deck_list"], Format.Rotation, DeckAttributeType.TrialDeck));
                DisplayDeckListParamData.AddDeckList(DeckListUtility.ParseDeckListJson(responseData["user_deck_unlimited"], Format.Unlimited, DeckAttributeType.CustomDeck));
                // PreRotation decks are added only when the key exists and the prerelease status
                // is PRE_ROTATION; otherwise they are skipped even if present.
                if (ResponseData["data"].Keys.Contains("user_deck_pre_rotation") && Prerelease.Status == Prerelease.eStatus.PRE_ROTATION)
                {
                    DisplayDeckListParamData.AddDeckList(DeckListUtility.ParseDeckListJson(responseData["user_deck_pre_rotation"], Format.PreRotation, DeckAttributeType.CustomDeck));
                }
                DisplayDeckListParamData.AddDeckList(DeckListUtility.ParseDeckListJson(responseData["default_deck_list"], Format.Max, DeckAttributeType.DefaultDeck));
            }

            // カードのメンテナンスIDを保存
            GameMgr.GetIns().GetDataMgr().SetMaintenanceCardIds(ResponseData["data"]["maintenance_card_list"]);

            // Overwrites the data manager's current deck list after every successful parse.
            GameMgr.GetIns().GetDataMgr().CurrentDeckListParamData = DisplayDeckListParamData;

            return result;
        }

        /// <summary>
        /// 各種パラメータクラス.
        /// </summary>
        public class DeckInfoTaskParam : BaseParam
        {
            public int deck_format;              // 取得するデッキの形式.
        }
    }
}
