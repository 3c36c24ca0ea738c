using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Cute;
using CardMasterId = Wizard.CardMaster.CardMasterId;

/// <summary>
/// Window listing the cards of a deck: one row per card with its count, the deck's name, class,
/// format and card count, and buttons to close, share, and for the screen's own actions. Tapping
/// a row opens the card detail. Cards are added in the order given; repeats of a card add to its
/// row's count.
/// </summary>
public class UICardList : MonoBehaviour
{
	private const int DEFAULT_MAX_CARD_NUM = 40;

	private class CardEntry
	{
		public int CardId;
		public int Num;
		public bool IsVirtual;
		public bool IsFormatOver;
		public bool IsSameKindOver;
		public int ShortageNum;
		public UICardListPlate Plate;
	}

	[SerializeField]
	private UIScrollView _scrollView = null;

	[SerializeField]
	private UIGrid _grid = null;

	[SerializeField]
	private UICardListPlate _plateOriginal = null;

	[SerializeField]
	private UILabel _deckNameLabel = null;

	[SerializeField]
	private UILabel _classNameLabel = null;

	[SerializeField]
	private UISprite _classIcon = null;

	[SerializeField]
	private UISprite _formatIcon = null;

	[SerializeField]
	private UILabel _cardNumLabel = null;

	[SerializeField]
	private UILabel _winRateLabel = null;

	[SerializeField]
	private UIButton _closeButton = null;

	[SerializeField]
	private UIButton _shareButton = null;

	[SerializeField]
	private UIButton _redButton = null;

	[SerializeField]
	private UILabel _redButtonLabel = null;

	[SerializeField]
	private UIButton _blueButton = null;

	[SerializeField]
	private UILabel _blueButtonLabel = null;

	[SerializeField]
	private UITexture _qrCodeTexture = null;

	[SerializeField]
	private GameObject _deckIntroductionObj = null;

	[SerializeField]
	private GameObject _shortageRoot = null;

	[SerializeField]
	private UILabel _shortageRedEtherLabel = null;

	/// <summary>False while the screen is still filling the list; closing waits for it.</summary>
	public bool _loadingEnd = true;

	/// <summary>Whether the share dialog offers sending the deck to a friend.</summary>
	public bool isNeedShareToFriendBtn = true;

	public GenerateDeckCodeTask.SubmitDeckType SubmitDeckType = GenerateDeckCodeTask.SubmitDeckType.NORMAL;

	public Action OnCardDetailOpen { get; set; }

	public Action OnCardDetailClose { get; set; }

	public CardDetailUI CardDetail { get; private set; }

	/// <summary>Whether some cards of the list are lacking, as worked out by UpdateShortageRedEther.</summary>
	public bool IsEnableShortageCardVisible { get; private set; }

	private List<CardEntry> _entryList = new List<CardEntry>();

	private Action _onClose;

	private CardBasePrm.ClanType _clan = CardBasePrm.ClanType.NONE;

	private int _maxCardNum = DEFAULT_MAX_CARD_NUM;

	private CardMasterId _cardMasterId = CardMasterId.Default;

	private IFormatBehavior _formatBehavior = null;

	private bool _isShareButtonUse = false;

	private bool _isShortageVisible = false;

	private Dictionary<UIPanel, int> _defaultPanelDepth = null;

	/// <summary>
	/// Puts the window under the parent (when given) on the layer, and sets the card detail it
	/// opens, the name shown, what closing does, the class and the deck's card limit. In a
	/// battle's screens the card detail offers no crafting.
	/// </summary>
	public void Init(GameObject parent, CardDetailUI cardDetail, string deckName, Action onClose, string layerName, bool isNowBattleScene, CardBasePrm.ClanType? clan = null, int maxCardNum = DEFAULT_MAX_CARD_NUM)
	{
		if (parent != null)
		{
			Transform t = transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
		}
		int layer = LayerMask.NameToLayer(layerName);
		if (layer >= 0)
		{
			gameObject.SetLayer(layer, true);
		}

		CardDetail = cardDetail;
		if (CardDetail != null)
		{
			CardDetail.IsShowCraftButtons = !isNowBattleScene;
		}
		_onClose = onClose;
		if (deckName != null)
		{
			SetDeckName(deckName);
		}
		if (clan.HasValue)
		{
			SetClan(clan.Value);
		}
		SetMaxCardNum(maxCardNum);

		if (_plateOriginal != null)
		{
			_plateOriginal.gameObject.SetActive(false);
		}
		if (_closeButton != null)
		{
			_closeButton.onClick.Clear();
			_closeButton.onClick.Add(new EventDelegate(OnClickClose));
		}
		if (_shareButton != null)
		{
			_shareButton.onClick.Clear();
			_shareButton.onClick.Add(new EventDelegate(OnClickShare));
		}
		UpdateShareButton();
	}

	public void SetActive(bool isActive)
	{
		gameObject.SetActive(isActive);
		if (isActive && _grid != null)
		{
			_grid.Reposition();
		}
	}

	/// <summary>Adds one copy of the card: to its row when it has one, otherwise as a new row.</summary>
	public void addScrollItem(int cardId, bool isVirtual = false, bool isFormatOverCard = false, bool isSameKindOver = false)
	{
		CardEntry entry = _entryList.Find(e => e.CardId == cardId && e.IsVirtual == isVirtual
			&& e.IsFormatOver == isFormatOverCard && e.IsSameKindOver == isSameKindOver);
		if (entry == null)
		{
			entry = new CardEntry
			{
				CardId = cardId,
				IsVirtual = isVirtual,
				IsFormatOver = isFormatOverCard,
				IsSameKindOver = isSameKindOver,
			};
			entry.Plate = CreatePlate(entry);
			_entryList.Add(entry);
		}
		entry.Num++;
		if (entry.Plate != null)
		{
			entry.Plate.SetNum(entry.Num);
		}
		UpdateCardNum();
		if (_grid != null)
		{
			_grid.repositionNow = true;
		}
	}

	/// <summary>How many cards the list holds, counting every copy.</summary>
	public int getCardNum()
	{
		int total = 0;
		foreach (CardEntry entry in _entryList)
		{
			total += entry.Num;
		}
		return total;
	}

	/// <summary>Empties the list.</summary>
	public void RemoveData()
	{
		foreach (CardEntry entry in _entryList)
		{
			if (entry.Plate != null)
			{
				entry.Plate.transform.SetParent(null, false);
				UnityEngine.Object.Destroy(entry.Plate.gameObject);
			}
		}
		_entryList.Clear();
		IsEnableShortageCardVisible = false;
		if (_qrCodeTexture != null)
		{
			_qrCodeTexture.mainTexture = null;
			_qrCodeTexture.gameObject.SetActive(false);
		}
		UpdateCardNum();
	}

	/// <summary>The asset paths of the card images the list shows for these cards, to load before adding them.</summary>
	public List<string> GetLoadFileList(List<int> cardIdList)
	{
		List<string> pathList = new List<string>();
		if (cardIdList == null)
		{
			return pathList;
		}
		foreach (int cardId in cardIdList)
		{
			string path = GetHeaderTexturePath(cardId, false);
			if (!pathList.Contains(path))
			{
				pathList.Add(path);
			}
		}
		return pathList;
	}

	/// <summary>Shows the deck: its name, class, format and cards, sorted as the card lists sort them.</summary>
	public void SetDeck(DeckData deck, ConventionDeckList conventionDeckList = null)
	{
		RemoveData();
		SetDeckName(deck.GetDeckName());
		SetClan((CardBasePrm.ClanType)deck.GetDeckClassID());
		SetFormat(deck.Format, conventionDeckList);
		List<int> cardIdList = UIManager.GetInstance().getUIBase_CardManager().SortIDList(new List<int>(deck.GetCardIdList()), _cardMasterId);
		foreach (int cardId in cardIdList)
		{
			addScrollItem(cardId);
		}
	}

	public void SetDeckName(string deckName)
	{
		if (_deckNameLabel != null)
		{
			_deckNameLabel.text = deckName ?? string.Empty;
		}
	}

	/// <summary>Sets the class: its icon and name.</summary>
	public void SetClan(CardBasePrm.ClanType clan)
	{
		_clan = clan;
		if (_classIcon != null)
		{
			_classIcon.spriteName = ClassCharaPrm.GetIconSpriteName(clan);
		}
		SetClassName(ClassCharaPrm.GetNameText(clan));
	}

	public void SetClassName(string className)
	{
		if (_classNameLabel != null)
		{
			_classNameLabel.text = className ?? string.Empty;
		}
	}

	/// <summary>Takes the format's rules: its icon, its card master, its deck code type and whether the deck name shows.</summary>
	public void SetFormat(Format format, ConventionDeckList conventionDeckList = null)
	{
		_formatBehavior = FormatBehaviorManager.Create(format, conventionDeckList);
		_cardMasterId = _formatBehavior.CardMasterId;
		SubmitDeckType = _formatBehavior.DeckCodeType;
		SetFormatIcon(_formatBehavior.SmallIconSpriteName);
		if (_deckNameLabel != null)
		{
			_deckNameLabel.gameObject.SetActive(_formatBehavior.IsShowDeckName);
		}
		UpdateShareButton();
	}

	/// <summary>Shows the sprite as the format icon; an empty name hides the icon.</summary>
	public void SetFormatIcon(string spriteName)
	{
		if (_formatIcon == null)
		{
			return;
		}
		_formatIcon.gameObject.SetActive(!string.IsNullOrEmpty(spriteName));
		_formatIcon.spriteName = spriteName;
	}

	/// <summary>Hides the deck name, and shows the class name where it was.</summary>
	public void SetLabelPositionToNoDeckName()
	{
		if (_deckNameLabel == null)
		{
			return;
		}
		if (_classNameLabel != null)
		{
			_classNameLabel.transform.localPosition = _deckNameLabel.transform.localPosition;
		}
		_deckNameLabel.gameObject.SetActive(false);
	}

	public void SetMaxCardNum(int maxCardNum)
	{
		_maxCardNum = maxCardNum;
		UpdateCardNum();
	}

	/// <summary>Raises every panel of the window by the offset from its own depth.</summary>
	public void SetPanelDepthOffset(int offset)
	{
		if (_defaultPanelDepth == null)
		{
			_defaultPanelDepth = new Dictionary<UIPanel, int>();
			foreach (UIPanel panel in GetComponentsInChildren<UIPanel>(true))
			{
				_defaultPanelDepth[panel] = panel.depth;
			}
		}
		foreach (KeyValuePair<UIPanel, int> pair in _defaultPanelDepth)
		{
			if (pair.Key != null)
			{
				pair.Key.depth = pair.Value + offset;
			}
		}
	}

	public void SetShareButtonUse(bool isUse)
	{
		_isShareButtonUse = isUse;
		UpdateShareButton();
	}

	/// <summary>Shows the win rate, a whole percentage.</summary>
	public void SetWinRate(int winRate)
	{
		if (_winRateLabel != null)
		{
			_winRateLabel.gameObject.SetActive(true);
			_winRateLabel.text = winRate.ToString() + "%";
		}
	}

	public void SetEnableRedButton(bool isEnable)
	{
		if (_redButton != null)
		{
			_redButton.gameObject.SetActive(isEnable);
		}
	}

	/// <summary>Labels the red button and has it run the callback.</summary>
	public void SetRedButtonOnClickCallBack(string text, Action onClick)
	{
		SetButton(_redButton, _redButtonLabel, text, onClick);
	}

	/// <summary>Shows or hides the blue button, labelled and running the callback.</summary>
	public void SetEnableBlueButton(bool isEnable, string text, Action onClick)
	{
		if (_blueButton == null)
		{
			return;
		}
		_blueButton.gameObject.SetActive(isEnable);
		SetButton(_blueButton, _blueButtonLabel, text, onClick);
	}

	public void SetActiveDeckIntroductionObj(bool isActive)
	{
		if (_deckIntroductionObj != null)
		{
			_deckIntroductionObj.SetActive(isActive);
		}
	}

	public void SetEnableDeckIntroductionObj()
	{
		SetActiveDeckIntroductionObj(true);
	}

	/// <summary>Scrolls back to the first row.</summary>
	public void ResetScroll()
	{
		if (_grid != null)
		{
			_grid.Reposition();
		}
		if (_scrollView != null)
		{
			_scrollView.DisableSpring();
			_scrollView.currentMomentum = Vector3.zero;
			_scrollView.ResetPosition();
		}
	}

	/// <summary>
	/// Works out, for each card, how many copies the list holds beyond what the player owns, and
	/// the red ether crafting them would cost.
	/// </summary>
	public void UpdateShortageRedEther()
	{
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		CardMaster cardMaster = CardMaster.GetInstance(_cardMasterId);
		Dictionary<int, int> ownedLeft = new Dictionary<int, int>();
		int shortageTotal = 0;
		int redEtherTotal = 0;
		foreach (CardEntry entry in _entryList)
		{
			entry.ShortageNum = 0;
			if (entry.IsVirtual)
			{
				continue;
			}
			int owned;
			if (!ownedLeft.TryGetValue(entry.CardId, out owned))
			{
				owned = dataMgr.GetPossessionCardNum(entry.CardId, false);
			}
			entry.ShortageNum = Mathf.Max(0, entry.Num - owned);
			ownedLeft[entry.CardId] = Mathf.Max(0, owned - entry.Num);
			if (entry.ShortageNum > 0)
			{
				shortageTotal += entry.ShortageNum;
				CardParameter param = cardMaster.GetCardParameterFromId(entry.CardId);
				if (!param.IsNotCraftDestruct)
				{
					redEtherTotal += param.UseRedEther * entry.ShortageNum;
				}
			}
		}
		IsEnableShortageCardVisible = shortageTotal > 0;
		if (_shortageRedEtherLabel != null)
		{
			_shortageRedEtherLabel.text = redEtherTotal.ToString();
		}
		SetShortageCardVisible(_isShortageVisible);
	}

	/// <summary>Shows or hides the marks of lacking cards and the red ether they would cost.</summary>
	public void SetShortageCardVisible(bool isVisible)
	{
		_isShortageVisible = isVisible;
		foreach (CardEntry entry in _entryList)
		{
			if (entry.Plate != null)
			{
				entry.Plate.SetShortage(entry.ShortageNum, isVisible);
			}
		}
		if (_shortageRoot != null)
		{
			_shortageRoot.SetActive(isVisible);
		}
	}

	/// <summary>Makes the deck's QR code from the cards in the list and shows it.</summary>
	public void ShowQRCode()
	{
		if (_qrCodeTexture == null || _entryList.Count == 0)
		{
			return;
		}
		int[] cardIds = GetCardIdArray();
		Zenvalor.QRCodeMgr.GenerateFromDeckEdit((int)_clan, (int)SubmitDeckType, cardIds, (isSuccess, filePath) =>
		{
			if (isSuccess && this != null && gameObject.activeInHierarchy)
			{
				StartCoroutine(LoadQRCodeTexture(filePath));
			}
		});
	}

	private IEnumerator LoadQRCodeTexture(string filePath)
	{
		using (WWW www = new WWW("file:///" + filePath))
		{
			yield return www;
			if (string.IsNullOrEmpty(www.error) && _qrCodeTexture != null)
			{
				_qrCodeTexture.mainTexture = www.texture;
				_qrCodeTexture.gameObject.SetActive(true);
			}
		}
	}

	private UICardListPlate CreatePlate(CardEntry entry)
	{
		if (_plateOriginal == null)
		{
			return null;
		}
		GameObject parent = _grid != null ? _grid.gameObject : _plateOriginal.transform.parent.gameObject;
		GameObject plateObj = NGUITools.AddChild(parent, _plateOriginal.gameObject);
		plateObj.name = _entryList.Count.ToString("000") + "_" + entry.CardId.ToString();
		plateObj.SetActive(true);
		UICardListPlate plate = plateObj.GetComponent<UICardListPlate>();
		CardParameter param = CardMaster.GetInstance(_cardMasterId).GetCardParameterFromId(entry.CardId);
		Texture header = Toolbox.ResourcesManager.LoadObject<Texture>(GetHeaderTexturePath(entry.CardId, true), true);
		plate.SetCard(header, param.Cost, param.CardName, entry.IsVirtual, entry.IsFormatOver, entry.IsSameKindOver);
		plate.SetShortage(entry.ShortageNum, _isShortageVisible);
		UIEventListener.Get(plateObj).onClick = (g) => OpenCardDetail(entry);
		return plate;
	}

	private void OpenCardDetail(CardEntry entry)
	{
		if (CardDetail == null || !_loadingEnd)
		{
			return;
		}
		CardDetail.IsShortageUI = _isShortageVisible && entry.ShortageNum > 0;
		CardDetail.ShortageNum = entry.ShortageNum;
		CardDetail.OnClose = OnDetailClose;
		CardDetail.ShowCardDetail(entry.CardId);
		OnCardDetailOpen.Call();
	}

	private void OnDetailClose()
	{
		if (CardDetail != null)
		{
			CardDetail.OnClose = null;
		}
		OnCardDetailClose.Call();
	}

	private void OnClickClose()
	{
		if (!_loadingEnd)
		{
			return;
		}
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
		if (_onClose != null)
		{
			_onClose();
		}
		else
		{
			SetActive(false);
		}
	}

	/// <summary>Opens the share dialog for the deck, with its QR code.</summary>
	private void OnClickShare()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
		NgShareParams shareParams = new NgShareParams();
		shareParams.mQrType = Zenvalor.QRCodeMgr.QRType.DeckEdit;
		shareParams.isNeedToFriendBtn = isNeedShareToFriendBtn;
		shareParams.qrCodeUrlParams = new object[] { (int)_clan, (int)SubmitDeckType, GetCardIdArray() };
		shareParams.mWaterPrint = ShareConst.ShareWaterPrint.None;
		shareParams.ShareConfigId = NgShareConfigTextId.CardList;
		NgShareDialogMgr.getInstance().ShowShareDialog(shareParams);
	}

	private void UpdateShareButton()
	{
		if (_shareButton == null)
		{
			return;
		}
		bool isEnable = _isShareButtonUse && NgShareMgr.IsOpenShare();
		if (isEnable && _formatBehavior != null)
		{
			isEnable = _formatBehavior.IsEnableDeckShareButton(getCardNum(), _maxCardNum);
		}
		_shareButton.gameObject.SetActive(isEnable);
	}

	private void UpdateCardNum()
	{
		if (_cardNumLabel != null)
		{
			_cardNumLabel.text = getCardNum().ToString() + "/" + _maxCardNum.ToString();
		}
		UpdateShareButton();
	}

	private int[] GetCardIdArray()
	{
		List<int> cardIds = new List<int>();
		foreach (CardEntry entry in _entryList)
		{
			for (int i = 0; i < entry.Num; i++)
			{
				cardIds.Add(entry.CardId);
			}
		}
		return cardIds.ToArray();
	}

	private static void SetButton(UIButton button, UILabel label, string text, Action onClick)
	{
		if (button == null)
		{
			return;
		}
		if (label != null)
		{
			label.text = text ?? string.Empty;
		}
		button.onClick.Clear();
		if (onClick != null)
		{
			button.onClick.Add(new EventDelegate(() => onClick()));
		}
	}

	/// <summary>The card's header image, named after its resource with a 0 added; followers use the unit header, other cards the other header.</summary>
	private string GetHeaderTexturePath(int cardId, bool isFetch)
	{
		CardMaster cardMaster = CardMaster.GetInstance(_cardMasterId);
		CardParameter param = cardMaster.GetCardParameterFromId(cardId);
		ResourcesManager.AssetLoadPathType type = param.CharType == CardBasePrm.CharaType.NORMAL || CardMaster.IsMutationCardCheck(param.BaseCardId)
			? ResourcesManager.AssetLoadPathType.UnitHeader
			: ResourcesManager.AssetLoadPathType.OtherHeader;
		return Toolbox.ResourcesManager.GetAssetTypePath(param.ResourceCardId.ToString() + "0", type, isFetch);
	}
}
