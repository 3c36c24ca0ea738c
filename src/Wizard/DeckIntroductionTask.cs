/*
 * Fetches featured decks for one deck series, each with a player name, an introduction text and a
 * thumbnail card id, plus the list of all series. Parse fills _result with IntroductionData
 * entries and two parallel series lists. IsExistClass and IsExistFormat then search _result, so
 * callers can tell which class and format combinations have decks.
 */
using System.Collections.Generic;
using LovereUtil;

namespace Wizard
{
    public class DeckIntroductionTask : BaseTask
    {
        /// <summary>
        /// Read-only bundle of one introduced deck and its display text, set once through the
        /// constructor.
        /// </summary>
        public class IntroductionData
        {
            public DeckData Deck { get; private set; }
            public string PlayerName { get; private set; }
            public string Detail { get; private set; }
            public int TopCardId { get; private set; }

            public IntroductionData(DeckData deck, string playerName, string detail, int topCardId)
            {
                Deck = deck;
                PlayerName = playerName;
                Detail = detail;
                TopCardId = topCardId;
            }
        }

        /// <summary>
        /// Parallel lists: the id at index i and the name at index i come from the same series_list
        /// element.
        /// </summary>
        public List<int> ResultDeckSeriesIdList { get; set; }
        public List<string> ResultDeckSeriesNameList { get; set; }

        public int DisplaySeriesId { get; set; }
        public Format DisplayFormat { get; set; }


        /// <summary>
        /// Created once with the task and only appended to by Parse, so entries from an earlier
        /// parse remain in the list.
        /// </summary>
        public List<IntroductionData> _result = new List<IntroductionData>();

        public DeckIntroductionTask()
        {
            // 設定.
            type = ApiType.Type.DeckIntroduction;
        }
            
        /// <summary>
        /// Parameter設定.
        /// </summary>
        public void SetParameter(int series_id)
        {
            IntroductionDataTaskParam param = new IntroductionDataTaskParam();
            param.series_id = series_id;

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

            // データ取得.
            LitJson.JsonData jsonData = ResponseData["data"];
            // The series and format to display are read from the response, not copied from the
            // request's series_id.
            DisplaySeriesId = jsonData["series_id"].ToInt();
            DisplayFormat = Data.ParseApiFormat(jsonData["display_format"].ToInt());


            // デッキの説明.
            LitJson.JsonData deckList = jsonData["display_deck_list"];
            for (int i = 0; i < deckList.Count; i++)
            {
                LitJson.JsonData introductionData = deckList[i];
                // Decks start as Format.Max with the Invalid attribute and rely on Initialize to
                // fill their contents from the JSON element.
                DeckData deck = new DeckData(Format.Max, DeckAttributeType.Invalid);
                deck.Initialize(introductionData);
                string playerName = introductionData["player_name"].ToString();
                string detail = introductionData["introduction"].ToString();
                int topCardId = introductionData["thumbnail_card_id"].ToInt();
                IntroductionData data = new IntroductionData(deck, playerName, detail, topCardId);
                _result.Add(data);
            }


            // 既存のデッキの系統のリスト.
            ResultDeckSeriesIdList = new List<int>();
            // The id list above and this name list are rebuilt on every successful parse, unlike
            // _result.
            ResultDeckSeriesNameList = new List<string>();
            LitJson.JsonData seriesList = jsonData["series_list"];
            for (int j = 0; j < seriesList.Count; j++)
            {
                LitJson.JsonData series = seriesList[j];
                int seriesId = series["series_id"].ToInt();
                string seriesName = series["series_name"].ToString();
                ResultDeckSeriesIdList.Add(seriesId);
                ResultDeckSeriesNameList.Add(seriesName);
            }

            return result;
        }

        /// <summary>
        /// Linear scan of _result that returns true at the first deck whose class id equals the
        /// enum's int value and whose Format matches; an empty _result gives false.
        /// </summary>
        public bool IsExistClass(CardBasePrm.ClanType classType, Format format)
        {
            for (int i = 0; i < _result.Count; ++i)
            {
                if (_result[i].Deck.GetDeckClassID() == (int)classType
                    && _result[i].Deck.Format == format)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same scan as IsExistClass but on format alone. For example, with decks only in Rotation
        /// and Unlimited, IsExistFormat(Format.PreRotation) returns false.
        /// </summary>
        public bool IsExistFormat(Format format)
        {
            for (int i = 0; i < _result.Count; ++i)
            {
                if (_result[i].Deck.Format == format)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// パラメータクラス.
        /// </summary>
        public class IntroductionDataTaskParam : BaseParam
        {
            public int series_id;
        }
    }
}
