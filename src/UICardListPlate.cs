using UnityEngine;

/// <summary>
/// One row of a UICardList: the card's header image, cost, name and count, with marks for a
/// card the format does not allow, one over the copy limit, a virtual copy and a copy the player
/// lacks.
/// </summary>
public class UICardListPlate : MonoBehaviour
{
	[SerializeField]
	private UITexture _headerTexture = null;

	[SerializeField]
	private UILabel _costLabel = null;

	[SerializeField]
	private UILabel _nameLabel = null;

	[SerializeField]
	private UILabel _numLabel = null;

	[SerializeField]
	private GameObject _formatOverMark = null;

	[SerializeField]
	private GameObject _sameKindOverMark = null;

	[SerializeField]
	private GameObject _virtualMark = null;

	[SerializeField]
	private GameObject _shortageMark = null;

	[SerializeField]
	private UILabel _shortageNumLabel = null;

	public void SetCard(Texture header, int cost, string cardName, bool isVirtual, bool isFormatOver, bool isSameKindOver)
	{
		if (_headerTexture != null)
		{
			_headerTexture.mainTexture = header;
		}
		if (_costLabel != null)
		{
			_costLabel.text = cost.ToString();
		}
		if (_nameLabel != null)
		{
			_nameLabel.text = cardName;
		}
		SetActive(_virtualMark, isVirtual);
		SetActive(_formatOverMark, isFormatOver);
		SetActive(_sameKindOverMark, isSameKindOver);
	}

	public void SetNum(int num)
	{
		if (_numLabel != null)
		{
			_numLabel.text = "×" + num.ToString();
		}
	}

	/// <summary>Shows how many copies are lacking, or hides the mark for none.</summary>
	public void SetShortage(int shortageNum, bool isVisible)
	{
		SetActive(_shortageMark, isVisible && shortageNum > 0);
		if (_shortageNumLabel != null)
		{
			_shortageNumLabel.text = shortageNum.ToString();
		}
	}

	private static void SetActive(GameObject obj, bool isActive)
	{
		if (obj != null)
		{
			obj.SetActive(isActive);
		}
	}
}
