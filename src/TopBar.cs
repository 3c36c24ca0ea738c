/*
 * Drives the header bar. Awake caches the title's and the name window's starting positions. While
 * the header is enabled, its crystal label stays registered with UIManager's shared list, so
 * crystal refreshes reach it. The currency and name labels are filled from the loaded player data.
 * SetBackButtonEvent stores the target scene and parameter that OnClickBack later reads, unless an
 * override event replaces the handler. The layout helpers move the name window between its saved
 * place and one aligned with the title, and every part reference is null-checked, so a prefab
 * lacking a part simply skips it.
 */
using UnityEngine;
using Wizard;

/// <summary>
/// 画面上部のバー (the header)
/// The screen's title, the back button, the player's name window and the crystal and rupy
/// counts with their buy buttons. Made by UIManager.CreateTopBar.
/// </summary>
public class TopBar : MonoBehaviour
{
	public UIButton BackButton;
	public UILabel BackButtonLabel;
	public GameObject TitleObject;
	public UILabel TitleLabel;
	public UIButton BuyCrystalButton;
	public UIButton BuyRupyButton;
	public UILabel CrystalLabel;
	public UILabel RupyLabel;
	public GameObject NameWindowObject;
	public GameObject NameWindowBg;
	public UILabel NameLabel;
	public GameObject BtnShowPersonal;
	public UITexture RankTexture;
	public UITexture EmblemTexture;
	public GameObject BattlePointObject;
	public UILabel BattlePointLabel;
	public GameObject TopRightObject;
	public GameObject ExchangeCurrencyObject;
	public UILabel ExchangeCurrencyLabel;

	/// <summary>
	/// Positions read in Awake, before any method here moves the objects; RestorePosition and
	/// ChangeNameWindowMode always start from these values.
	/// </summary>
	private Vector3 _titleDefaultPosition;
	private Vector3 _nameWindowDefaultPosition;
	/// <summary>
	/// True while the name window sits at the title's x; ChangeNameWindowMode toggles it and
	/// RestorePosition resets it.
	/// </summary>
	private bool _isNameWindowShort;
	/// <summary>
	/// Remembered by ShowExchangeCurrency so UpdateExchangeCurrency can re-read the amount later
	/// without arguments.
	/// </summary>
	private int _exchangeCurrencyType;
	private int _exchangeCurrencyId;

	/// <summary>Where the back button goes when no event replaces it.</summary>
	private UIManager.ViewScene _backScene = UIManager.ViewScene.None;
	/// <summary>
	/// Read by OnClickBack at tap time, so a later SetBackButtonEvent call changes where an already
	/// wired button goes.
	/// </summary>
	private UIManager.ChangeViewSceneParam _backParam;

	private void Awake()
	{
		if (TitleObject != null)
		{
			_titleDefaultPosition = TitleObject.transform.localPosition;
		}
		if (NameWindowObject != null)
		{
			_nameWindowDefaultPosition = NameWindowObject.transform.localPosition;
		}
		if (BuyRupyButton != null)
		{
			// EventDelegate.Set clears the button's handler list before adding, so this replaces
			// any handler the prefab carried.
			EventDelegate.Set(BuyRupyButton.onClick, () => UIManager.GetInstance().CreateCystalBuy(true));
		}
		if (BuyCrystalButton != null)
		{
			EventDelegate.Set(BuyCrystalButton.onClick, () => UIManager.GetInstance().CreateCystalBuy(true));
		}
	}

	private void OnEnable()
	{
		UIManager uiManager = UIManager.GetInstance();
		// The Contains check keeps the label from being listed twice when OnEnable runs again;
		// UpDateCrystalNum writes every listed label.
		if (uiManager != null && CrystalLabel != null && !uiManager.m_CrystalLabelList.Contains(CrystalLabel))
		{
			uiManager.m_CrystalLabelList.Add(CrystalLabel);
		}
		// Refreshes at once so a header that is enabled again shows the current counts.
		UpdateCurrency();
	}

	private void OnDisable()
	{
		UIManager uiManager = UIManager.GetInstance();
		// Removing on disable keeps UpDateCrystalNum from writing to a hidden header.
		if (uiManager != null && CrystalLabel != null)
		{
			uiManager.m_CrystalLabelList.Remove(CrystalLabel);
		}
	}

	/// <summary>
	/// Shows the player's crystals, rupies and name from the loaded data.
	/// </summary>
	public void UpdateCurrency()
	{
		// Returns with every label unchanged while the player data is not loaded; the name is
		// skipped too, although it comes from PlayerStaticData.
		if (Data.Load == null || Data.Load.data == null || Data.Load.data._userCrystalCount == null)
		{
			return;
		}
		if (CrystalLabel != null)
		{
			CrystalLabel.text = Data.Load.data._userCrystalCount.total_crystal.ToString();
		}
		if (RupyLabel != null)
		{
			RupyLabel.text = Data.Load.data._userCrystalCount.rupy.ToString();
		}
		if (NameLabel != null)
		{
			NameLabel.text = PlayerStaticData.UserName;
		}
	}

	public void SetTitleLabel(string title)
	{
		if (TitleLabel != null)
		{
			TitleLabel.text = title;
		}
	}

	public void SetTitleLabelWidth(int width)
	{
		if (TitleLabel != null)
		{
			TitleLabel.width = width;
		}
	}

	/// <summary>
	/// What the back button does: an event when given, else a change to backScene.
	/// </summary>
	public void SetBackButtonEvent(GameObject uiBaseObject, UIManager.ViewScene backScene, EventDelegate overrideEvent = null, UIManager.ChangeViewSceneParam param = null)
	{
		// Stored even when an override event is given; that event then replaces OnClickBack, and
		// these values go unused by the button.
		_backScene = backScene;
		_backParam = param;
		if (BackButton == null)
		{
			return;
		}
		if (overrideEvent != null)
		{
			EventDelegate.Set(BackButton.onClick, overrideEvent);
			return;
		}
		// The UIBase is looked up once here and captured by the handler; a parent without a UIBase
		// gives null, and the scene then changes straight away on tap.
		UIBase uiBase = uiBaseObject != null ? uiBaseObject.GetComponent<UIBase>() : null;
		EventDelegate.Set(BackButton.onClick, () => OnClickBack(uiBase));
	}

	private void OnClickBack(UIBase uiBase)
	{
		// ViewScene.None means no destination, so the tap does nothing, not even the cancel sound.
		if (_backScene == UIManager.ViewScene.None)
		{
			return;
		}
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
		// Copied to locals so the deferred goBack keeps this tap's values even if
		// SetBackButtonEvent runs again before goBack is called.
		UIManager.ViewScene scene = _backScene;
		UIManager.ChangeViewSceneParam param = _backParam;
		System.Action goBack = () => UIManager.GetInstance().ChangeViewScene(scene, param);
		// IsGetOutOfScene is handed goBack; when it returns false the change is left to the
		// screen, which holds goBack, and when it returns true or there is no UIBase the change
		// runs here.
		if (uiBase != null && !uiBase.IsGetOutOfScene(goBack))
		{
			return;
		}
		goBack();
	}

	public void SetBackButtonActive(bool active)
	{
		if (BackButton != null)
		{
			BackButton.gameObject.SetActive(active);
		}
	}

	public void SetBackButtonEnable(bool enable = true)
	{
		if (BackButton != null)
		{
			BackButton.isEnabled = enable;
		}
	}

	public void SetActiveBattlePoint(bool active)
	{
		if (BattlePointObject != null)
		{
			BattlePointObject.SetActive(active);
		}
	}

	public void SetBattlePoint(int point, bool isMasterRank)
	{
		if (BattlePointLabel != null)
		{
			// Master rank shows MP and any other rank BP; for example, 1200 with isMasterRank
			// false gives "BP 1200".
			BattlePointLabel.text = isMasterRank ? string.Format("MP {0}", point) : string.Format("BP {0}", point);
		}
	}

	/// <summary>
	/// Puts the title and the name window back where they were made.
	/// </summary>
	public void RestorePosition()
	{
		if (TitleObject != null)
		{
			TitleObject.transform.localPosition = _titleDefaultPosition;
		}
		if (NameWindowObject != null)
		{
			NameWindowObject.transform.localPosition = _nameWindowDefaultPosition;
		}
		_isNameWindowShort = false;
	}

	/// <summary>
	/// Switches the name window between its full and its short (title shown) place.
	/// </summary>
	public void ChangeNameWindowMode()
	{
		if (NameWindowObject == null)
		{
			return;
		}
		_isNameWindowShort = !_isNameWindowShort;
		// Starts from the saved position each time, so toggling never drifts: short mode only
		// swaps in the title's x and keeps y and z, and without a TitleObject the window stays put
		// while the flag still flips.
		Vector3 position = _nameWindowDefaultPosition;
		if (_isNameWindowShort && TitleObject != null)
		{
			position.x = _titleDefaultPosition.x;
		}
		NameWindowObject.transform.localPosition = position;
	}

	public void isShowTopRight(bool isShow)
	{
		if (TopRightObject != null)
		{
			TopRightObject.SetActive(isShow);
		}
	}

	/// <summary>
	/// Shows an exchange currency's count instead of the crystals.
	/// </summary>
	public void ShowExchangeCurrency(int currencyType, int currencyId)
	{
		_exchangeCurrencyType = currencyType;
		_exchangeCurrencyId = currencyId;
		if (ExchangeCurrencyObject != null)
		{
			ExchangeCurrencyObject.SetActive(true);
		}
		UpdateExchangeCurrency();
	}

	public void HideExchangeCurrency()
	{
		if (ExchangeCurrencyObject != null)
		{
			ExchangeCurrencyObject.SetActive(false);
		}
	}

	public void UpdateExchangeCurrency()
	{
		if (ExchangeCurrencyLabel != null)
		{
			// Uses the type and id stored by ShowExchangeCurrency; before that call both are 0.
			ExchangeCurrencyLabel.text = ShopCommonUtility.GetItemAmount(_exchangeCurrencyType, _exchangeCurrencyId).ToString();
		}
	}
}
