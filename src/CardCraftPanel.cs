using System;
using UnityEngine;
using Wizard;

/// <summary>
/// The card detail's craft panel: the button that crafts the card for its ether cost, the one
/// that liquefies a copy for ether, the ether held, and how many copies a deck still lacks.
/// </summary>
public class CardCraftPanel : MonoBehaviour
{
	private const int CRAFT_POSSESSION_MAX = 3;

	[SerializeField]
	private UIButton _createButton;
	[SerializeField]
	private UILabel _createCostLabel;
	[SerializeField]
	private UIButton _liquefyButton;
	[SerializeField]
	private UILabel _liquefyGainLabel;
	[SerializeField]
	private UILabel _haveRedEtherLabel;
	[SerializeField]
	private GameObject _shortageRoot;
	[SerializeField]
	private UILabel _shortageLabel;

	/// <summary>onCreate runs when the craft button is pressed, onLiquefy for the liquefy button.</summary>
	public void Init(Action onCreate, Action onLiquefy)
	{
		UIEventListener.Get(_createButton.gameObject).onClick = g => { if (onCreate != null) onCreate(); };
		UIEventListener.Get(_liquefyButton.gameObject).onClick = g => { if (onLiquefy != null) onLiquefy(); };
	}

	/// <summary>
	/// Shows the card's craft cost and liquefy gain: crafting needs fewer than three copies of a
	/// card that is not premium, liquefying an owned copy; a card that can do neither has both
	/// buttons off.
	/// </summary>
	public void UpdateCraftPanel(CardParameter card, bool isUpdateHaveRedether, bool isShortageUI, int shortageNum)
	{
		int possessionNum = GameMgr.GetIns().GetDataMgr().GetPossessionCardNum(card.CardId, false);
		bool isCraftDestructCard = !card.IsNotCraftDestruct && !card.IsFoil;
		_createCostLabel.text = card.UseRedEther.ToString();
		_liquefyGainLabel.text = card.GetRedEther.ToString();
		_createButton.isEnabled = isCraftDestructCard && card.UseRedEther > 0 && possessionNum < CRAFT_POSSESSION_MAX;
		_liquefyButton.isEnabled = isCraftDestructCard && card.GetRedEther > 0 && possessionNum > 0;
		if (isUpdateHaveRedether)
		{
			_haveRedEtherLabel.text = PlayerStaticData.UserRedEtherCount.ToString();
		}
		_shortageRoot.SetActive(isShortageUI && shortageNum > 0);
		_shortageLabel.text = shortageNum.ToString();
	}

	public static GameObject BuildPrefab()
	{
		GameObject root = new GameObject("CardCraftPanel");
		CardCraftPanel panel = root.AddComponent<CardCraftPanel>();
		panel._createButton = PrefabBuilder.Button(root, "CreateButton");
		panel._createCostLabel = PrefabBuilder.Label(panel._createButton.gameObject, "Cost");
		panel._liquefyButton = PrefabBuilder.Button(root, "LiquefyButton");
		panel._liquefyGainLabel = PrefabBuilder.Label(panel._liquefyButton.gameObject, "Gain");
		panel._haveRedEtherLabel = PrefabBuilder.Label(root, "HaveRedEther");
		panel._shortageRoot = PrefabBuilder.Child(root, "Shortage");
		panel._shortageLabel = PrefabBuilder.Label(panel._shortageRoot, "ShortageNum");
		return root;
	}
}
