using System.Collections.Generic;

namespace Wizard
{
	/// <summary>
	/// The AI data the game has loaded: the AI decks by file name, the common card data the AI
	/// reads for any card, and the styles by file name.
	/// </summary>
	public class AIDataLibrary
	{
		private readonly Dictionary<string, AIDeckData> _deckDic = new Dictionary<string, AIDeckData>();
		private readonly Dictionary<int, AICardData> _commonCardDic = new Dictionary<int, AICardData>();
		private readonly Dictionary<int, AICardData> _allyCommonCardDic = new Dictionary<int, AICardData>();
		private readonly Dictionary<string, List<AIPolicyData>> _styleDic = new Dictionary<string, List<AIPolicyData>>();

		public int Count
		{
			get { return _deckDic.Count; }
		}

		/// <summary>
		/// Registers every AI deck, the common card data and the styles the master holds.
		/// </summary>
		public void RegisterAll(Master master)
		{
			RegisterCommon(master.AICommonDataList, _commonCardDic);
			RegisterCommon(master.AIAllyCommonDataList, _allyCommonCardDic);
			if (master.AIDeckDic != null)
			{
				foreach (var deck in master.AIDeckDic)
				{
					var deckData = new AIDeckData();
					foreach (AICardDataAsset card in deck.Value)
					{
						AICardDataAsset common = null;
						if (card.UseCommon && master.AIAllyCommonDataList != null)
						{
							common = master.AIAllyCommonDataList.Find(data => data.CardID == card.CardID);
						}
						deckData.RegisterCardData(card, common);
					}
					RegisterDeck(deck.Key, deckData);
				}
			}
			if (master.AIStyleDic != null)
			{
				foreach (var style in master.AIStyleDic)
				{
					_styleDic[style.Key] = CreatePolicies(style.Value);
				}
			}
			if (master.AIStyleCommonDataList != null)
			{
				_styleDic[string.Empty] = CreatePolicies(master.AIStyleCommonDataList);
			}
		}

		private static void RegisterCommon(List<AICardDataAsset> assets, Dictionary<int, AICardData> dic)
		{
			if (assets == null)
			{
				return;
			}
			for (int i = 0; i < assets.Count; i++)
			{
				dic[assets[i].CardID] = new AICardData(assets[i], null);
			}
		}

		private static List<AIPolicyData> CreatePolicies(List<AIPolicyDataAsset> assets)
		{
			var policies = new List<AIPolicyData>();
			for (int i = 0; i < assets.Count; i++)
			{
				AIPolicyData policy = assets[i].CreatePolicy();
				if (policy != null)
				{
					policies.Add(policy);
				}
			}
			return policies;
		}

		public void RegisterDeck(string deckName, AIDeckData deckData)
		{
			_deckDic[deckName] = deckData;
		}

		public AIDeckData SearchDeckData(string deckName)
		{
			AIDeckData deck;
			return deckName != null && _deckDic.TryGetValue(deckName, out deck) ? deck : null;
		}

		/// <summary>
		/// The common data of a card: the AI side's own common data, or the data the AI reads for
		/// the opponent's cards.
		/// </summary>
		public AICardData SearchCommonCardData(int cardId, bool isAlly)
		{
			AICardData data;
			if (isAlly && _allyCommonCardDic.TryGetValue(cardId, out data))
			{
				return data;
			}
			return _commonCardDic.TryGetValue(cardId, out data) ? data : null;
		}

		/// <summary>
		/// The policies of a style file (the common style for an empty name).
		/// </summary>
		public List<AIPolicyData> SearchStyle(string styleName)
		{
			List<AIPolicyData> policies;
			return _styleDic.TryGetValue(styleName ?? string.Empty, out policies) ? policies : null;
		}
	}
}
