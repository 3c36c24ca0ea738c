/*
 * Fetches only the player's own decks for one format and publishes them as the data manager's
 * current deck list, without the trial and default decks that DeckInfoTask adds. SetParameter
 * records the Format for Parse. Parse tags each parsed deck with that Format or, for All, reads
 * the per-format keys.
 */
using LovereUtil;

namespace Wizard
{
    /// <summary>
    /// デッキ一覧取得タスク.
    /// </summary>
    public class DeckMyListTask : BaseTask
    {
        public DisplayDeckListParamData DisplayDeckListParamData { get; private set; }
        /// <summary>
        /// Read by Parse to label user_deck entries and to choose the All branch; only SetParameter
        /// assigns it.
        /// </summary>
        private Format _format;

        public DeckMyListTask()
        {
            // 設定.
            type = ApiType.Type.DeckMyList;
        }

        /// <summary>
        /// Parameter設定.
        /// </summary>
        public void SetParameter(Format format)
        {
            DeckMyListTaskParam param = new DeckMyListTaskParam();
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

            // A missing user_deck key skips this step without an error.
            if (ResponseData["data"].Keys.Contains("user_deck"))
            {
                DisplayDeckListParamData.AddDeckList(DeckListUtility.ParseDeckListJson(responseData["user_deck"], _format, DeckAttributeType.CustomDeck));
            }

            // For All, the Rotation and Unlimited lists are read unconditionally, while
            // PreRotation needs both the key and a PRE_ROTATION prerelease status.
            if (_format == Format.All)
            {
                DisplayDeckListParamData.AddDeckList(DeckListUtility.ParseDeckListJson(responseData["user_deck_rotation"], Format.Rotation, DeckAttributeType.CustomDeck));
                DisplayDeckListParamData.AddDeckList(DeckListUtility.ParseDeckListJson(responseData["user_deck_unlimited"], Format.Unlimited, DeckAttributeType.CustomDeck));
                if (ResponseData["data"].Keys.Contains("user_deck_pre_rotation") && Prerelease.Status == Prerelease.eStatus.PRE_ROTATION)
                {
                    DisplayDeckListParamData.AddDeckList(DeckListUtility.ParseDeckListJson(responseData["user_deck_pre_rotation"], Format.PreRotation, DeckAttributeType.CustomDeck));
                }
            }

            // カードのメンテナンスIDを保存
            GameMgr.GetIns().GetDataMgr().SetMaintenanceCardIds(ResponseData["data"]["maintenance_card_list"]);

            // Replaces the deck list the data manager held before, even when the response produced
            // no decks.
            GameMgr.GetIns().GetDataMgr().CurrentDeckListParamData = DisplayDeckListParamData;

            return result;
        }

        /// <summary>
        /// 各種パラメータクラス.
        /// </summary>
        public class DeckMyListTaskParam : BaseParam
        {
            public int deck_format;              // 取得するデッキの形式.
        }
    }
}
