/*
 * Loads introduced decks for display. For each entry in display_deck_list it builds one
 * IntroductionData holding the deck, the player name, the introduction text and the thumbnail card
 * id, and adds it to the inherited _result list. IsExistClass and IsExistFormat then scan that
 * list. Parse reads the result code directly from data_headers rather than calling base.Parse.
 */
using UnityEngine;
using System.Collections.Generic;
using Cute;

using LitJson;

namespace Wizard
{
	public class NtDeckIntroductionTask : DeckIntroductionTask
	{
		public NtDeckIntroductionTask ()
		{
			type = ApiType.Type.NtDeckIntroduction;
		}

		protected override int Parse()
		{
			int result_code = (int)ResponseData ["data_headers"] ["result_code"];

			if(result_code != (int)CuteNetworkDefine.ResultCode.DataManager_Result_Success)
				return result_code;

			var data = ResponseData["data"];

			// This reply sets no series: the id is -1, and the two series lists below are replaced
			// with empty ones on each parse.
			DisplaySeriesId = -1;
			DisplayFormat = Data.ParseApiFormat (data ["display_format"].ToInt());

			var deckList = data["display_deck_list"];
			for(int index = 0; index < deckList.Count; ++index)
			{
				var introduction_data = deckList[index];

				// Format.Max and DeckAttributeType.Invalid are only the starting values passed in
				// before Initialize reads the entry.
				var data_ = new DeckData(Format.Max, DeckAttributeType.Invalid);
				data_.Initialize( introduction_data);

				string name = introduction_data["player_name"].ToString();
				string introduction = introduction_data["introduction"].ToString();
				int thumnailData = introduction_data["thumbnail_card_id"].ToInt();

				var iData = new IntroductionData(data_, name, introduction, thumnailData);
				// Parse adds to _result and never clears it, so parsing twice on one instance
				// keeps the decks from both replies.
				_result.Add(iData);
			}

            // シリーズ一覧生成
            ResultDeckSeriesIdList = new List<int>();
            ResultDeckSeriesNameList = new List<string>();

			return result_code;
		}
        
        /// <summary>
        /// 指定されたクランタイプのデッキが含まれているか
        /// </summary>
        public bool IsExistClass(CardBasePrm.ClanType classType, Format format)
        {
            // Returns true at the first deck whose class id and format both match. An empty list
            // returns false.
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
        /// 指定されたフォーマットのデッキが含まれているか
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
	}
}
