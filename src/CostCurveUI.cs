using System.Collections.Generic;
using UnityEngine;
using Wizard;

/// <summary>
/// A deck's cost curve: a bar for each cost (the last for that cost and above), as high as the
/// share of the deck's cards of that cost, with the number of them.
/// </summary>
public class CostCurveUI : MonoBehaviour
{
	public const int COST_MAX = 8;

	[SerializeField]
	private UISprite[] _bars = new UISprite[0];
	[SerializeField]
	private UILabel[] _numLabels = new UILabel[0];
	[SerializeField]
	private int _barHeightMax = 100;

	private CardMaster.CardMasterId _cardMasterId = CardMaster.CardMasterId.Default;
	private readonly List<int> _cardIds = new List<int>();

	public void Initialize(CardMaster.CardMasterId cardMasterId)
	{
		_cardMasterId = cardMasterId;
		_cardIds.Clear();
		Refresh();
	}

	/// <summary>Draws the bars from the atlas given.</summary>
	public void setAtlasNt(UIAtlas atlas)
	{
		foreach (UISprite bar in _bars)
		{
			if (bar != null)
			{
				bar.atlas = atlas;
			}
		}
	}

	/// <summary>Adds a card, drawing the curve again unless told not to.</summary>
	public void Add(int cardId, bool isRefresh = true)
	{
		_cardIds.Add(cardId);
		if (isRefresh)
		{
			Refresh();
		}
	}

	/// <summary>Draws the curve of the cards (of the cards added when none are given).</summary>
	public void Refresh(int[] cardIds = null)
	{
		if (cardIds != null)
		{
			_cardIds.Clear();
			_cardIds.AddRange(cardIds);
		}
		int[] counts = new int[COST_MAX + 1];
		CardMaster master = CardMaster.GetInstance(_cardMasterId);
		foreach (int cardId in _cardIds)
		{
			CardParameter card = master.GetCardParameterFromId(cardId);
			if (card != null)
			{
				counts[Mathf.Clamp(card.Cost, 0, COST_MAX)]++;
			}
		}
		int highest = Mathf.Max(1, Mathf.Max(counts));
		for (int cost = 0; cost <= COST_MAX; cost++)
		{
			if (cost < _bars.Length && _bars[cost] != null)
			{
				_bars[cost].height = Mathf.Max(1, _barHeightMax * counts[cost] / highest);
				_bars[cost].gameObject.SetActive(counts[cost] > 0);
			}
			if (cost < _numLabels.Length && _numLabels[cost] != null)
			{
				_numLabels[cost].text = counts[cost].ToString();
			}
		}
	}
}
