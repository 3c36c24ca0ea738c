using System;
using System.Collections.Generic;
using Cute;
using UnityEngine;
using Wizard;

/// <summary>
/// Crafting and destructing cards on the server: a card crafted for red ether, a card or a set of
/// cards destructed for it; the callbacks run once the server has done it.
/// </summary>
public class CardMake : MonoBehaviour
{
	/// <summary>A card was crafted.</summary>
	public Action OnCardBuy;
	/// <summary>Cards were destructed.</summary>
	public Action OnCardSell;
	/// <summary>Each card destructed, by id.</summary>
	public Action<int> OnCardSellId;
	/// <summary>The destruction of a set of cards has ended, whether it succeeded or not.</summary>
	public Action OnClose;

	private bool _isConnecting;

	public void StartCardCraft(int cardId)
	{
		if (_isConnecting)
		{
			return;
		}
		_isConnecting = true;
		CardCreateTask task = new CardCreateTask();
		task.SetParameter(new Dictionary<string, string> { { cardId.ToString(), "1" } });
		StartCoroutine(Toolbox.NetworkManager.Connect(task, result =>
		{
			_isConnecting = false;
			OnCardBuy.Call();
		}, result => _isConnecting = false, code => _isConnecting = false));
	}

	public void StartCardDestruct(int cardId)
	{
		StartDestruct(new Dictionary<int, int> { { cardId, 1 } }, null, false);
	}

	/// <summary>Destructs every card of the set (card id to number) at once, then onFinish.</summary>
	public void StartDestructAll(Dictionary<int, int> cardIdNum, Action onFinish)
	{
		StartDestruct(cardIdNum, onFinish, true);
	}

	/// <summary>The same, with the card ids and numbers as text.</summary>
	public void StartDestructAll(IDictionary<string, string> cardIdNum, Action onFinish)
	{
		Dictionary<int, int> dict = new Dictionary<int, int>();
		foreach (KeyValuePair<string, string> pair in cardIdNum)
		{
			dict[int.Parse(pair.Key)] = int.Parse(pair.Value);
		}
		StartDestructAll(dict, onFinish);
	}

	private void StartDestruct(Dictionary<int, int> cardIdNum, Action onFinish, bool isAll)
	{
		if (_isConnecting || cardIdNum == null || cardIdNum.Count == 0)
		{
			return;
		}
		_isConnecting = true;
		Dictionary<string, string> param = new Dictionary<string, string>();
		foreach (KeyValuePair<int, int> pair in cardIdNum)
		{
			param[pair.Key.ToString()] = pair.Value.ToString();
		}
		List<int> cardIds = new List<int>(cardIdNum.Keys);
		CardDestructTask task = new CardDestructTask();
		task.SetParameter(param);
		Action onEnd = () =>
		{
			_isConnecting = false;
			if (isAll)
			{
				OnClose.Call();
			}
		};
		StartCoroutine(Toolbox.NetworkManager.Connect(task, result =>
		{
			foreach (int cardId in cardIds)
			{
				OnCardSellId.Call(cardId);
			}
			OnCardSell.Call();
			onFinish.Call();
			onEnd();
		}, result => onEnd(), code => onEnd()));
	}
}
