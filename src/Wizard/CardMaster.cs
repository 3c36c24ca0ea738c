using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using LitJson;

namespace Wizard
{
	/// <summary>
	/// The card master: every card's parameters by card id, in the master's order. The server
	/// sends it when the one kept on the device is not the current one; otherwise the kept one is
	/// read. A battle may name the master its cards come from.
	/// </summary>
	public class CardMaster
	{
		public enum CardMasterId
		{
			Default = 0,
			/// <summary>The default cards and the sealed run's cards under their sealed ids.</summary>
			Sealed = 1,
		}

		private static readonly Dictionary<CardMasterId, CardMaster> s_Instances = new Dictionary<CardMasterId, CardMaster>();

		// 対戦で使うカードマスタ
		public static CardMasterId BatttleCardMasterId { get; private set; }

		private readonly Dictionary<int, CardParameter> _parameters = new Dictionary<int, CardParameter>();
		private readonly List<int> _cardIds = new List<int>();

		/// <summary>
		/// Reads the card_list rows of the master's JSON; a later row of the same id replaces the
		/// earlier one.
		/// </summary>
		public CardMaster(JsonData masterJson)
		{
			if (masterJson == null || !masterJson.IsObject || !masterJson.Keys.Contains("card_list"))
			{
				return;
			}
			JsonData rows = masterJson["card_list"];
			for (int i = 0; i < rows.Count; i++)
			{
				CardParameter parameter = new CardParameter(rows[i]);
				if (!_parameters.ContainsKey(parameter.CardId))
				{
					_cardIds.Add(parameter.CardId);
				}
				_parameters[parameter.CardId] = parameter;
			}
		}

		/// <summary>
		/// The source master's cards and, after them, the copies (cards under ids of their own).
		/// </summary>
		public CardMaster(CardMaster source, IEnumerable<CardParameter> copies)
		{
			_cardIds.AddRange(source._cardIds);
			foreach (KeyValuePair<int, CardParameter> pair in source._parameters)
			{
				_parameters[pair.Key] = pair.Value;
			}
			foreach (CardParameter copy in copies)
			{
				if (!_parameters.ContainsKey(copy.CardId))
				{
					_cardIds.Add(copy.CardId);
				}
				_parameters[copy.CardId] = copy;
			}
		}

		/// <summary>
		/// The master of the id; a master the client has not been given falls back to the default
		/// one, the only one the server sends.
		/// </summary>
		public static CardMaster GetInstance(CardMasterId cardMasterId = CardMasterId.Default)
		{
			CardMaster master;
			if (s_Instances.TryGetValue(cardMasterId, out master))
			{
				return master;
			}
			if (s_Instances.TryGetValue(CardMasterId.Default, out master))
			{
				return master;
			}
			throw new InvalidOperationException("The card master is not initialized.");
		}

		public static CardMaster GetInstanceForBattle()
		{
			return GetInstance(BatttleCardMasterId);
		}

		public static void SetBattleCardMasterId(int cardMasterId)
		{
			BatttleCardMasterId = (CardMasterId)cardMasterId;
		}

		public static void SetBattleCardMasterId(CardMasterId cardMasterId)
		{
			BatttleCardMasterId = cardMasterId;
		}

		public static void SetInstance(CardMasterId cardMasterId, CardMaster master)
		{
			s_Instances[cardMasterId] = master;
		}

		/// <summary>
		/// Readies the default card master and then calls onDone: the kept one when the load
		/// answer says it is current, otherwise the one the server sends, which is then kept.
		/// </summary>
		public static void InitializeCardMaster(CardMasterUpdateInfo updateInfo, Action onDone)
		{
			string localHash = CardMasterLocalFileUtility.GetCardMasterHash();
			if (!updateInfo.IsUpdate && localHash != "" && localHash == updateInfo.CardMasterHash)
			{
				string text = CardMasterLocalFileUtility.LoadCardMasterText();
				if (text != null)
				{
					SetInstance(CardMasterId.Default, new CardMaster(JsonMapper.ToObject(text)));
					onDone.Call();
					return;
				}
			}
			GetCardMasterTask task = new GetCardMasterTask(localHash);
			Toolbox.NetworkManager.StartCoroutine(Toolbox.NetworkManager.Connect(task, result =>
			{
				CardMasterLocalFileUtility.SaveCardMaster(updateInfo.CardMasterHash, task.CardMasterJsonData.ToJson());
				SetInstance(CardMasterId.Default, new CardMaster(task.CardMasterJsonData));
				onDone.Call();
			}, BaseTask.OnRequestFailed, BaseTask.OnFailedErrorCode, true, false, true, true));
		}

		/// <summary>
		/// Whether the base card is a mutation card, whose art comes from its own model.
		/// </summary>
		public static bool IsMutationCardCheck(int baseCardId)
		{
			CardMaster master;
			if (!s_Instances.TryGetValue(CardMasterId.Default, out master))
			{
				return false;
			}
			CardParameter parameter = master.GetCardParameterFromId(baseCardId);
			return parameter != null && parameter.IsMutationCard;
		}

		/// <summary>
		/// The card's parameters, or null for an id the master does not have.
		/// </summary>
		public CardParameter GetCardParameterFromId(int cardId)
		{
			CardParameter parameter;
			return _parameters.TryGetValue(cardId, out parameter) ? parameter : null;
		}

		public bool CardExists(int cardId)
		{
			return _parameters.ContainsKey(cardId);
		}

		public List<int> GetAllCardIds()
		{
			return new List<int>(_cardIds);
		}

		public IEnumerable<CardParameter> GetAllParameters()
		{
			return _cardIds.Select(id => _parameters[id]);
		}

		public Dictionary<int, CardParameter> GetCardParameters()
		{
			return _parameters;
		}
	}
}
