/*
 * Shows one deck entry in a deck list. Initialize stores the DeckData and hides the optional
 * badges. SetDisplayByDeckData then fills in the name, the skin texture loaded by id, the sleeve
 * and a warning when the deck is unusable. Touch handling spans frames: Start subscribes OnPress
 * to the button, OnPress records when a press began, and Update raises OnLongPress once the press
 * has lasted over a second. The tint setters recolour the button states, the sleeve and the
 * warning sprite together.
 */
using Cute;
using System;
using Wizard;
using Wizard.Framework;
using UnityEngine;

public class DeckListDeck : MonoBehaviour {
    /// <summary>
    /// Press length in real seconds. It is compared with a strict greater-than, so a press must
    /// exceed one second to count as long.
    /// </summary>
    private const float LONG_TAP_TIME_SECOND = 1f;

    private static readonly Color32 DECK_COLOR_GREY = new Color32(102, 102, 102, 255);
    private static readonly Color32 DECK_COLOR_DEFAULT = new Color32(255, 255, 255, 255);

    [SerializeField]
    public UITexture _classTexture;
    [SerializeField]
    public UITexture _sleeve;
    [SerializeField]
    public UILabel _deckName;
    [SerializeField]
    private UISprite _warningSprite;
    [SerializeField]
    public GameObject _warningRoot;
    [SerializeField]
    public UILabel _warningLabel;
    [SerializeField]
    public UILabel _customLabel;

    [SerializeField]
    public BoxCollider _collider;
    [SerializeField]
    private UISprite _checkMark;
    [SerializeField]
    private UISprite _redFrame;
    [SerializeField]
    private UIButton _button;
    [SerializeField]
    private UISprite _formatIcon;
    [SerializeField]
    private UISprite _skinRandomIcon;
    [SerializeField]
    private GameObject _recommendMarkLabel;
    [SerializeField]
    private GameObject _lastDeckRoot;
    [SerializeField]
    private UILabel _pointUpLabel;

    /// <summary> (en) Invalid Object </summary>
    [SerializeField]
    public GameObject _ntMaskObj;
    /// <summary> (en) Career/Add Course </summary>
    [SerializeField]
    public UISprite _ntCareerrIcon;
    /// <summary> (en) keyboard input </summary>
    [SerializeField]
    public UISprite _ntKeyboardSelect;

	/// <summary> 長押しイベント </summary>
	public Action<DeckListDeck> OnLongPress { get; set; }
	
	/// <summary>
	/// Set and cleared by OnPress and ClearLongPress; Update polls it each frame together with
	/// _pressTime.
	/// </summary>
	bool _isPressBefore = false;
	/// <summary>
	/// Real time since startup at the latest press start, so the measurement ignores
	/// Time.timeScale.
	/// </summary>
	float _pressTime = 0;
	
    DeckData _deck;
    public DeckData Deck { get { return _deck; } }

    public bool CheckMarkVisible {
        get { return _checkMark.gameObject.activeSelf; }
        set { _checkMark.gameObject.SetActive(value); }
    }

    public bool RedFrameVisible {
        get { return _redFrame.gameObject.activeSelf; }
        set { _redFrame.gameObject.SetActive(value); }
    }

    public bool LastDeckVisible {
        get { return _lastDeckRoot.activeSelf; }
        set { _lastDeckRoot.SetActive(value); }
    }

    public Color Color {
        // Write-only. Hover, pressed and default all get the same colour, so the button keeps one
        // tint while touched, and UpdateColor(true) applies it at once.
        set {
            _button.hover = value;
            _button.pressed = value;
            _button.defaultColor = value;
            _button.UpdateColor(true);
            _sleeve.color = value;
            _warningSprite.color = value;
        }
    }

    /// <summary>
    /// Uses the disabled text colour on both labels plus the 102-grey tint, or the enabled text
    /// colour plus white.
    /// </summary>
    public void SetColorToGrey(bool isGrey)
    {
        _deckName.color = isGrey ? LabelDefine.TEXT_COLOR_BUTTON_DISABLE : LabelDefine.TEXT_COLOR_BUTTON_ENABLE;
        _warningLabel.color = isGrey ? LabelDefine.TEXT_COLOR_BUTTON_DISABLE : LabelDefine.TEXT_COLOR_BUTTON_ENABLE;
        Color = isGrey ? DECK_COLOR_GREY : DECK_COLOR_DEFAULT;
    }

	/// <summary>
	/// Must run before SetFormatIcon(true) or SetDisplayByDeckData, which read _deck. It resets the
	/// format icon, point-up label, last-deck marker and random-skin icon to hidden.
	/// </summary>
	public void Initialize( DeckData deck ) {
		_deck = deck;
        SetFormatIcon(false);

        SetActivePointUpLabel(false);
        
        LastDeckVisible = false;

        SetSkinRandomIcon(false);
    }

    /// <summary>
    /// フォーマットアイコン表示
    /// </summary>
    public void SetFormatIcon(bool isShow)
    {
        // A missing reference makes this a no-op, as in the point-up label methods.
        if (_formatIcon == null)
        {
            return;
        }
        _formatIcon.gameObject.SetActive(isShow);
        // Hiding returns before _deck is read, so this call works even before a deck is set.
        if (!isShow)
        {
            return;
        }

        switch (_deck.Format)
        {
            case Format.Rotation:
                {
                    _formatIcon.spriteName = "icon_rotation_s";
                }
                break;
            case Format.Unlimited:
                {
                    _formatIcon.spriteName = "icon_unlimited_s";
                }
                break;
            // Formats other than Rotation and Unlimited have no icon, so the icon is hidden again
            // even when isShow is true.
            default:
                _formatIcon.gameObject.SetActive(false);
                break;
        }
    }
    
    /// <summary>
    /// おすすめデッキのラベル表示
    /// </summary>
    public void SetRecommendLabelVisible(bool isShow)
    {
        _recommendMarkLabel.gameObject.SetActive(isShow);
    }


    /// <summary>
    /// Pointラベル表示
    /// </summary>
    /// <param name="isActive">
    /// true: 表示
    /// false: 非表示
    /// </param>
    public void SetActivePointUpLabel(bool isActive)
    {
        if (_pointUpLabel == null)
        {
            return;
        }

        _pointUpLabel.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// ポイントアップ文字表示
    /// </summary>
    public void SetTextPointUpLabel(string text)
    {
        if (_pointUpLabel == null)
        {
            return;
        }

        _pointUpLabel.text = text;
    }

	/// <summary>
	/// デッキデータに沿った表記に変える
	/// </summary>
	public void SetDisplayByDeckData(bool isDefaultSkin)
    {
        _deckName.text = _deck.GetDeckName();

		// isDefaultSkin picks which skin id GetSkinId returns. The id's decimal string names the
		// texture under the DeckListTexture path.
		int skinId = _deck.GetSkinId(isDefaultSkin);		
		string assetPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(skinId.ToString(),
																		   ResourcesManager.AssetLoadPathType.DeckListTexture);
		_classTexture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(assetPath, isThrowException: true);

        SetSkinRandomIcon(_deck.IsSkinRandom);

		// The sleeve master record is looked up by the deck's sleeve id, and its own sleeve_id
		// drives the texture.
		Wizard.Sleeve sleeve = Wizard.Data.Master.SleeveMgr.Get(_deck.GetDeckSleeveID());
		UIManager.GetInstance().getUIBase_CardManager().SetSleeveTexture(_sleeve, sleeve.sleeve_id);

        // IsUsable fills reason. The warning root is shown only when the deck is unusable, and
        // reason picks the label text.
        DeckData.UnusableReason reason;
        _warningRoot.SetActive(!_deck.IsUsable(out reason));
        SetWarningText(reason);
    }

    public void SetSkinRandomIcon(bool isShow)
    {
        _skinRandomIcon.gameObject.SetActive(isShow);
    }

	public void SetWarningText( DeckData.UnusableReason reason )
	{
		// Reasons without a case leave the label text as it was. Unknown only logs an error and
		// sets no text.
		switch ( reason )
		{
		case DeckData.UnusableReason.MaintenanceCard:			//	メンテ中
			_warningLabel.text = Data.SystemText.Get( "System_0038" );
			break;
		case DeckData.UnusableReason.FormatRestrictCard:		//	フォーマット制限
			_warningLabel.text = Data.SystemText.Get( "Card_0193" );
			break;
		case DeckData.UnusableReason.TooLittleCards:			//	枚数不足
			_warningLabel.text = Data.SystemText.Get( "Card_0070" );
			break;
		case DeckData.UnusableReason.TooMuchCards:				//	枚数超過
			_warningLabel.text = Data.SystemText.Get( "Card_0139" );
			break;
		case DeckData.UnusableReason.NonPossessionCard:			//	未所持
			_warningLabel.text = Data.SystemText.Get( "Card_0253" );
			break;
		case DeckData.UnusableReason.Unknown:
			Debug.LogError("unknown deck unusable reason.");
			break;
		}
	}

	/*-----------------------------------------------------------------------------------------------------------*/
	// コールバック
	/*-----------------------------------------------------------------------------------------------------------*/	
	void Start () {
        // Both markers start hidden whatever the prefab's saved state.
        CheckMarkVisible = false;
        RedFrameVisible = false;
        UIEventListener.Get( _button.gameObject ).onPress += ( g, b ) => OnPress( b );
    }
	
	void OnPress( bool press )
	{
		// Only a press start records time. A release sets the flag false, so Update stops
		// measuring.
		if( press ) _pressTime = Time.realtimeSinceStartup;
		_isPressBefore = press;
	}
	
	void Update()
	{
		// Example: pressed at 10.0 s, the callback fires on the first frame after 11.0 s, such as
		// 11.02 s (elapsed 1.02 > 1).
		if( _isPressBefore && (Time.realtimeSinceStartup - _pressTime > LONG_TAP_TIME_SECOND) ){
			OnLongPress.Call( this );
			// Clearing the flag stops the callback from firing again on every later frame while
			// the press is held.
			ClearLongPress();
		}
	}
	
	/// <summary>
	/// Cancels a press in progress so Update does not raise the long-press callback for it. The
	/// next press re-arms it.
	/// </summary>
	public void ClearLongPress(){
		_isPressBefore = false;
	}
}
