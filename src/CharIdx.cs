using UnityEngine;

/// <summary>
/// The place of a card object in its list (the cards of an opened pack, of a page): its index,
/// its index within a page, and the card it shows.
/// </summary>
public class CharIdx : MonoBehaviour
{
	/// <summary>Cards of one page of the pack opening.</summary>
	public const int PAGE_CARD_COUNT = 8;

	public int m_Idx;
	private int _cardId;

	public void SetIdx(int index)
	{
		m_Idx = index;
	}

	/// <summary>The index within its page.</summary>
	public int GetTempIdx()
	{
		return m_Idx % PAGE_CARD_COUNT;
	}

	public void SetCardId(int cardId)
	{
		_cardId = cardId;
	}

	/// <summary>The card set on it, else the card of the opened pack at its index.</summary>
	public int GetCardId()
	{
		if (_cardId == 0 && Wizard.Data.PackOpen != null && Wizard.Data.PackOpen.data != null && Wizard.Data.PackOpen.data.pack_list != null
			&& m_Idx >= 0 && m_Idx < Wizard.Data.PackOpen.data.pack_list.Count)
		{
			return Wizard.Data.PackOpen.data.pack_list[m_Idx].card_id;
		}
		return _cardId;
	}
}
