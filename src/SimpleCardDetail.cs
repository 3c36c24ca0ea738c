using System;
using UnityEngine;
using Wizard;

/// <summary>
/// The small card detail of the my page: the card's name, cost, attack and life and its skill
/// text, before or after evolution; the voice button plays the card's voice, the evolve button
/// turns the card (on the my page's centre card) to its other side.
/// </summary>
public class SimpleCardDetail : MonoBehaviour
{
	[SerializeField]
	private GameObject _root;
	[SerializeField]
	private UILabel _labelName;
	[SerializeField]
	private UILabel _labelCost;
	[SerializeField]
	private UILabel _labelAtk;
	[SerializeField]
	private UILabel _labelLife;
	[SerializeField]
	private UILabel _labelSkill;
	[SerializeField]
	private UIButton _voiceButton;
	[SerializeField]
	private UIButton _evoButton;
	[SerializeField]
	private GameObject _closeCollider;

	private int _cardId;
	private CardMaster.CardMasterId _cardMasterId = CardMaster.CardMasterId.Default;
	private bool _isEvolved;

	/// <summary>The detail as the my page shows it (no leader change).</summary>
	public bool IsMyPageSimpleUI { get; set; }
	public Action<int> OnPlaySound { get; set; }
	public Action<int, int> OnEvolved { get; set; }
	/// <summary>The my page's centre card, whose evolved side the detail follows.</summary>
	public MyPageCenterCard CardManager { get; set; }

	public bool IsVisible { get { return _root.activeSelf; } }

	private void Awake()
	{
		UIEventListener.Get(_voiceButton.gameObject).onClick = g =>
		{
			if (OnPlaySound != null)
			{
				OnPlaySound(_cardId);
			}
		};
		UIEventListener.Get(_evoButton.gameObject).onClick = g =>
		{
			if (OnEvolved != null)
			{
				OnEvolved(_cardId, 0);
			}
		};
		UIEventListener.Get(_closeCollider).onClick = g => HideDetail();
	}

	/// <summary>Shows the card (its unevolved side first).</summary>
	public void ChangeDetail(int cardId, CardMaster.CardMasterId cardMasterId)
	{
		_cardId = cardId;
		_cardMasterId = cardMasterId;
		_isEvolved = false;
		_root.SetActive(true);
		UpdateText();
	}

	public void HideDetail()
	{
		_root.SetActive(false);
	}

	/// <summary>The centre card at index turned: the detail shows the side it turned to.</summary>
	public void ChangeStateSinkaButton(int index)
	{
		_isEvolved = CardManager != null && CardManager.IsAfterEvolution(index);
		if (IsVisible)
		{
			UpdateText();
		}
	}

	public void ActiveEvoButton(bool isActive)
	{
		_evoButton.gameObject.SetActive(isActive);
	}

	public void ActiveCloseCollider(bool isActive)
	{
		_closeCollider.SetActive(isActive);
	}

	private void UpdateText()
	{
		CardParameter card = CardMaster.GetInstance(_cardMasterId).GetCardParameterFromId(_cardId);
		if (card == null)
		{
			return;
		}
		bool isUnit = card.CharType == CardBasePrm.CharaType.NORMAL;
		_labelName.text = card.CardName;
		_labelCost.text = card.Cost.ToString();
		_labelAtk.text = isUnit ? (_isEvolved ? card.EvoAtk : card.Atk).ToString() : string.Empty;
		_labelLife.text = isUnit ? (_isEvolved ? card.EvoLife : card.Life).ToString() : string.Empty;
		_labelSkill.text = _isEvolved && isUnit ? card.ConvertedEvoSkillDescription : card.ConvertedSkillDescription;
		ActiveEvoButton(isUnit);
	}

	public static GameObject BuildPrefab()
	{
		GameObject root = new GameObject("SimpleCardDetail");
		SimpleCardDetail detail = root.AddComponent<SimpleCardDetail>();
		detail._root = PrefabBuilder.Child(root, "Root");
		detail._labelName = PrefabBuilder.Label(detail._root, "Name");
		detail._labelCost = PrefabBuilder.Label(detail._root, "Cost");
		detail._labelAtk = PrefabBuilder.Label(detail._root, "Atk");
		detail._labelLife = PrefabBuilder.Label(detail._root, "Life");
		detail._labelSkill = PrefabBuilder.Label(detail._root, "Skill");
		detail._voiceButton = PrefabBuilder.Button(detail._root, "VoiceButton");
		detail._evoButton = PrefabBuilder.Button(detail._root, "EvoButton");
		detail._closeCollider = PrefabBuilder.Child(root, "CloseCollider");
		detail._closeCollider.AddComponent<BoxCollider>();
		detail._root.SetActive(false);
		return root;
	}
}
