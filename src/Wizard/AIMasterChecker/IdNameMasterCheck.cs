/*
 * Cross-checks card IDs and names between the battle card master and the AI card master lists, in
 * both directions. FromCardMaster walks every online ID and flags IDs missing from the combined
 * ally and common AI lists, as well as cards whose AI name lacks the online name. FromAIMaster
 * runs AIMasterChecker once per non-null AI list and flags AI cards that are absent online or
 * misnamed. Both strip bracketed markup from online names with DeleteRub before comparing.
 * Findings go into dictionaries keyed by card ID, which ErrorDebugLog turns into text.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wizard.AIMasterChecker
{
	/// <summary>IDと名前のチェック</summary>
	public class IdNameMasterCheck
	{
		public void FromCardMaster()
		{
			// オンラインに格納されているカードID全部を取得する
			var onlineCards = CardMaster.GetInstanceForBattle().GetAllCardIds();
			var idErrorList = new Dictionary<int, string>();
			var nameErrorList = new Dictionary<int, string>();

			// オンライン上に格納されているカードの情報（IDと名前のみ
			var all_card_list = CardMaster.GetInstanceForBattle().GetCardParameters();

			List<AICardDataAsset> aiCardList = new List<AICardDataAsset>();
			// オリジナルのカードリストを作る
			aiCardList.AddRange(Data.Master.AIAllyCommonDataList);
			// Both lists must be non-null here, because List.AddRange throws ArgumentNullException
			// on null; FromAIMaster checks each list instead.
			aiCardList.AddRange(Data.Master.AICommonDataList);

			// オンラインのカード一覧を1枚づつ処理する
			foreach (int cardIds in onlineCards)
			{
				// 分霊（ID末尾1以外で）チェック
				if (cardIds % 10 == 1) continue;

				// カードIDが入っているか
				bool hasCardId = false;

				// オリジナルのカードリスト一つ一つチェック
				foreach (AICardDataAsset aiCardData in aiCardList)
				{
					// IDが一致しているなら名称をチェック
					if (cardIds == aiCardData.CardID)
					{
						// カードIDが入っているっぽい
						hasCardId = true;

						// オンライン内のカードリストを取得して現在のカードのパラメタ情報を取得
						CardParameter cardparams = all_card_list[cardIds];

						// カードの名称から【】を削る
						string olcard_name = DeleteRub(cardparams.CardName);

						// 名称が上記の文字列が含まれていなければ
						if (!aiCardData.CardName.Contains(olcard_name) && !nameErrorList.ContainsKey(cardparams.CardId))
						{
							// The ContainsKey guard matters because an ID present in both AI lists
							// is compared twice, and Dictionary.Add throws on a duplicate key. The
							// value stored is the stripped online name.
							nameErrorList.Add(cardparams.CardId, olcard_name);
						}
					}
				}

				// オンラインのカードIDがオリジナルのカードリストに無ければ
				if (!hasCardId)
				{
					//　リストに加えていないか調べる
					CardParameter cardparams = all_card_list[cardIds];
					// Positive IDs ending in digit 1 never reach this point, so they are never
					// reported as missing.
					if (!idErrorList.ContainsKey(cardparams.CardId))
					{
						idErrorList.Add(cardparams.CardId, cardparams.CardName);
					}
				}
			}

			//　問題を見て出力する
			if (idErrorList.Count > 0)
			{
				this.ErrorDebugLog(idErrorList, "ID_ERROR_LIST");
			}
			if (nameErrorList.Count > 0)
			{
				this.ErrorDebugLog(nameErrorList, "NAME_ERROR_LIST");
			}
		}

		public void FromAIMaster()
		{
			//　AIマスターから
			if (Data.Master.AIAllyCommonDataList != null)
			{
				this.AIMasterChecker(Data.Master.AIAllyCommonDataList, "AIAllyCommon");
			}
			if (Data.Master.AICommonDataList != null)
			{
				this.AIMasterChecker(Data.Master.AICommonDataList, "AICommon");
			}
		}

		private void AIMasterChecker(List<AICardDataAsset> aiCardDataList, string title)
		{
			// オンラインに格納されているカードID全部を取得する
			var onlineCardId = CardMaster.GetInstanceForBattle().GetAllCardIds();
			var idErrorList = new Dictionary<int, string>();

			// オンライン上に格納されているカードの情報（IDと名前のみ
			var onlineCardList = CardMaster.GetInstanceForBattle().GetCardParameters();
			var nameErrorList = new Dictionary<int, string>();

			// オリジナルのカードリストのカードごとに処理する
			// オンライン上にカードがあるのかチェック
			foreach (var aiCardData in aiCardDataList)
			{
				// オンラインにカードがあるか
				if (onlineCardId.Any(i => i == aiCardData.CardID))
				{
					// オンライン内のカードリストを取得して現在のカードのパラメタ情報を取得
					var cardparams = onlineCardList[aiCardData.CardID];

					// カードの名称から【】を削る
					var olcard_name = DeleteRub(cardparams.CardName);

					// 名称が上記の文字列が含まれていなければ
					if (!aiCardData.CardName.Contains(olcard_name) && !nameErrorList.ContainsKey(aiCardData.CardID))
					{
						// Unlike FromCardMaster, the value kept here is the AI-side name, and only
						// AI cards whose ID exists online get a name check.
						nameErrorList.Add(aiCardData.CardID, aiCardData.CardName);
					}
				}
				else
				{
					if (!idErrorList.ContainsKey(aiCardData.CardID))
					{
						// AI card IDs with no online card land here; the guard keeps an ID
						// repeated within one list from throwing.
						idErrorList.Add(aiCardData.CardID, aiCardData.CardName);
					}
				}
			}

			//　問題を見て出力する
			if (idErrorList.Count > 0)
			{
				this.ErrorDebugLog(idErrorList, "ID_ERROR_LIST");
			}
			if (nameErrorList.Count > 0)
			{
				this.ErrorDebugLog(nameErrorList, "NAME_ERROR_LIST");
			}
		}

		//	エラーリストを見て出力する
		private void ErrorDebugLog(Dictionary<int, string> cardList, string title)
		{
			string resultText = title + "\n";
			foreach (var card in cardList)
			{
				// Each entry becomes one line such as "[1001] Name", placed under the title line.
				resultText += "[" + card.Key + "] " + card.Value + "\n";
			}
		}

		//　【】の削除
		private string DeleteRub(string cardName)
		{
			//　【】の位置を取得する
			int startIndex = cardName.IndexOf("[");
			int endIndex = cardName.IndexOf("]");

			//　【】がない場合はorg名をそのまま返す
			if (startIndex < 0)
			{
				return cardName;
			}

			// Closing "[/rub]" tags are dropped first, so each remaining "[" … "]" pair is cut
			// away with its contents, one pair per pass from the left. For example, "A[b]C[/rub]"
			// becomes "A[b]C"; the first pass keeps "A" and "C", giving "AC", and with no "[" left
			// the loop stops.
			string new_cardName = cardName.Replace("[/rub]", "");
			startIndex = new_cardName.IndexOf("[");
			endIndex = new_cardName.IndexOf("]");
			string result = "";

			//　【】の削除
			while (startIndex >= 0)
			{
				if (startIndex > 0)
				{
					result += new_cardName.Substring(0, startIndex);
				}
				// The tail is copied only when "]" is not the last character; otherwise nothing
				// follows the pair.
				if (endIndex < new_cardName.Length - 1)
				{
					int endNum = new_cardName.Length - endIndex - 1;
					result += new_cardName.Substring(endIndex + 1, endNum);
				}

				new_cardName = result;
				result = "";
				startIndex = new_cardName.IndexOf("[");
				endIndex = new_cardName.IndexOf("]");
			}

			return new_cardName;
		}
	}
}
