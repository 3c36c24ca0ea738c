/*
 * Turns a JSON array of decks into DeckData objects that all share one format and attribute type,
 * and builds the deck list scene title from a deck's attribute type, adding the page number only
 * for build and custom decks.
 */
using LitJson;
using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// デッキ一覧ユーティリティ
	/// </summary>
	public static class DeckListUtility
	{
		/// <summary>
		/// デッキ一覧受信データのパース
		/// </summary>
		public static List<DeckData> ParseDeckListJson(JsonData responseData, Format format, DeckAttributeType deckAttributeType)
		{
			// An empty response array yields an empty list.
			List<DeckData> result = new List<DeckData>();

			// デッキ一覧の数分ループ
			for (int i = 0; i < responseData.Count; i++)
			{
				// Decks keep the array's order, and each element initializes its own DeckData.
				JsonData deckJsonData = responseData[i];
				// デッキ情報準備
				DeckData deckData = new DeckData(format, deckAttributeType);
				// デッキ情報初期化
				deckData.Initialize(deckJsonData);
				// リストに追加
				result.Add(deckData);
			}

			return result;
		}

		/// <summary>
		/// デッキ一覧シーンのタイトルを構築
		/// </summary>
		public static string DeckListHeader(DeckData deckData, int pageNum)
		{
			string title;
			switch (deckData.DeckAttributeType)
			{
				case DeckAttributeType.DefaultDeck:
					title = Data.SystemText.Get("Card_0004");
					break;

				case DeckAttributeType.TrialDeck:
					title = Data.SystemText.Get("Card_0255");
					break;

				case DeckAttributeType.BuildDeck:
					// The page number is appended as text, so pageNum 2 adds "2" after the
					// looked-up label.
					title = Data.SystemText.Get("Story_0056") + pageNum;
					break;

				case DeckAttributeType.CustomDeck:
					title = Data.SystemText.Get("Card_0005") + pageNum;
					break;

				case DeckAttributeType.RecommendDeck:
					title = Data.SystemText.Get("Nt_BattleFail_006");
					break;

				default:
					// Any other attribute type gets an empty title.
					title = string.Empty;
					break;
			}
			return title;
		}
	}
}
