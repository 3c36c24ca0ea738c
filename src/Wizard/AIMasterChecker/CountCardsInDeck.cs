/*
 * Checks AI master data. RegisterAIDeckData builds one AIDeckData per entry of
 * Data.Master.AIDeckDic and stores it in an AIDataLibrary under the deck name, adding the same
 * name to a list. It also scans the ally common cards' tags for unbalanced curly braces.
 * CheckCountCardsInDeck runs that registration itself, then walks the name list and sums each
 * deck's card counts against 40.
 */
using System.Collections.Generic;
using System.Linq;

namespace Wizard.AIMasterChecker
{
	public class CountCardsInDeck
	{
		public AIDataLibrary _aiDataLibrary;               // AIのデッキライブラリ
		public List<string> _aiDeckNameList;               // AIのデッキリスト

		public CountCardsInDeck()
		{
			this._aiDataLibrary = new AIDataLibrary();
			this._aiDeckNameList = new List<string>();
		}

		/// <summary>
		/// AIのデッキに40枚のカードが入っているかをチェックする
		/// </summary>
		public void CheckCountCardsInDeck()
		{
			// AIのカードデータを登録する
			this.RegisterAIDeckData();

			// AIのデッキリスト名で回す
			bool result = true;
			string resultText = "Count Cards In Deck \n";
			// Decks are visited in registration order, and each name is the key the deck was
			// stored under in RegisterAIDeckData.
			foreach (var deckName in this._aiDeckNameList)
			{
				//AIDeckDataを取得
				var deckData = this._aiDataLibrary.SearchDeckData(deckName);

				//取得したデッキに入っているカード枚数を取得する
				int cardNum = 0;
				foreach (var card in deckData.CardDic)
				{
					// The total is the sum of each entry's CardNum, not the number of entries:
					// three entries holding 3, 3 and 34 copies give 40 and pass.
					cardNum += card.Value.CardNum;
				}

				//40枚入っていなければログを出す
				if (cardNum != 40)
				{
					result = false;
					resultText += deckName + " in deck cards [" + deckData.CardDic.Count + "]\n";
				}
			}
		}

		/// <summary>
		/// AIのデッキにカードデータを登録する
		/// </summary>
		public void RegisterAIDeckData()
		{
			//共通部分
			if (Data.Master.AIDeckDic != null)
			{
				//AIのデッキDic一覧
				foreach (var deckKvp in Data.Master.AIDeckDic)
				{
					// Cards whose UseCommon is set are paired with the first ally common entry
					// having the same CardID, or with null when none matches.
					var aiDeckData = new AIDeckData();

					//デッキに入っているカード
					foreach(var card in deckKvp.Value)
					{
						AICardDataAsset commonData = null;
						// commonを使用するカードならCommon情報を設定
						if (card.UseCommon)
						{
							commonData = Data.Master.AIAllyCommonDataList.FirstOrDefault(data => data.CardID == card.CardID);
						}
						aiDeckData.RegisterCardData(card, commonData);
					}
					// リストにも登録する
					this._aiDeckNameList.Add(deckKvp.Key);

					// デッキ名をkeyにして自作ライブラリにデッキを登録する
					this._aiDataLibrary.RegisterDeck(deckKvp.Key, aiDeckData);
				}
			}

			//　共通部分　マスターデータの情報も登録する
			if (Data.Master.AIAllyCommonDataList != null)
			{
				foreach (var card in Data.Master.AIAllyCommonDataList)
				{
					// Tags are numbered from 1 within each card, so labels read tag1, tag2 and so
					// on.
					int tagCount = 1;
					string id = card.CardID.ToString();
					string name = card.CardName;

					//　ポカが無いかチェック
					foreach(var tag in card.TagList)
					{
						string tagname = $"[{id}]{name} tag{tagCount}";

						if(tag.Arg != "")
						{
							// Only the counts of '{' and '}' are compared, so "}{" balances, while
							// "{{}" with 2 against 1 does not.
							if(!CheckBraces(tag.Arg))
							{
								tagname += $"[Arg] {tag.Arg}";
							}
						}
						if(tag.Condition != "")
						{
							if(!CheckBraces(tag.Condition))
							{
								tagname += $"[Condition] {tag.Condition}";
							}
						}
						if(tag.Type != "")
						{
							if(!CheckBraces(tag.Type))
							{
								tagname += $"[Condition] {tag.Condition}";
							}
						}
						tagCount++;
					}
				}
			}
		}

		//	文字列数を数える
		public int CountString(string baseString, string countString)
		{
			// Counts matches by how much shorter the string gets once every match is removed. For
			// a one-character pattern this is the count itself: "{a}{" minus "{" leaves "a}", a
			// drop of 2.
			return baseString.Length - baseString.Replace(countString, "").Length;
		}

		//　カッコのチェック
		public bool CheckBraces(string checkString)
		{
			//　0と同じならカッコの数は合っている
			return CountString(checkString, "{") - CountString(checkString, "}") == 0;
		}
	}
}
