/*
 * Shows the battle card detail panel for a follower, non-follower or class card, with cost, stats,
 * skill text, buff history and evolve or fusion buttons. Show and ShowList start the StartShow
 * coroutine, which waits for the header texture, fills the panels, lays out buff log items through
 * SetupBuffContent and ItemCursor, then fades and slides the panel in. Panels can form a chain
 * through _nextPanel, each anchored below its parent, so ShowList, SetSize, SetKeyBtnActive and
 * hiding walk the chain one panel at a time. Hide reverses a show: it unsubscribes card events,
 * moves the panel off screen and deactivates it. Header textures load through a static map that
 * lets requests for the same asset share one pending load.
 */
using Cute;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;
using Wizard.Battle;
using Wizard.Battle.UI;

/// <summary>
/// Holds one detail panel; a further instance made by CreateNextPanel becomes _nextPanel and shows
/// the next card of a list below this one.
/// </summary>
public class DetailPanelControl : CardDetailBase, IDetailPanelControl
{
	[SerializeField]
	private BattleButtonControl battleButtonControl;

	[SerializeField]
	private UIPanel MainPanel;

	[SerializeField]
	private UIScrollView _mainPanelScrollView;

	[SerializeField]
	private GameObject Window;

	[SerializeField]
	private GameObject FollowerPanel;

	[SerializeField]
	private UILabel FollowerAtkLabel;

	[SerializeField]
	private UILabel FollowerLifeLabel;

	[SerializeField]
	private GameObject EvoPanel;

	[SerializeField]
	private UILabel EvoTitleLabel;

	[SerializeField]
	private UILabel EvoAtkLabel;

	[SerializeField]
	private UILabel EvoLifeLabel;

	[SerializeField]
	private UISprite Underline;

	[SerializeField]
	private UIButton EvolutionButton;

	[SerializeField]
	private UILabel EvolutionComment;

	/// <summary>
	/// Found by name under EvolutionButton in Start; the two fusion button labels below are found
	/// the same way.
	/// </summary>
	private UILabel _evolutionButtonUiLabel;

	[SerializeField]
	private UIButton FusionButton;

	private UILabel _fusionButtonUiLabel;

	[SerializeField]
	private UIButton NonFollowerFusionButton;

	private UILabel _nonFollowerFusionButtonUiLabel;

	[SerializeField]
	private UISprite NonFollowerFusionUnderline;

	[SerializeField]
	private GameObject _buffRoot;

	[SerializeField]
	private UISprite _buffPanelSprite;

	[SerializeField]
	private UIPanel _buffContentsPanel;

	[SerializeField]
	private Transform _buffContentsParent;

	[SerializeField]
	private UIWidget _buffTopAnchor;

	[SerializeField]
	private UIScrollBar _buffScrollBar;

	[SerializeField]
	public GameObject EvoTargetPanel;

	[SerializeField]
	private UISprite NormalNecromanceSprite;

	/// <summary>
	/// "LightFrame" children of FollowerPanel and EvoPanel; for a follower, StartShow lights the
	/// one for the form being shown.
	/// </summary>
	private GameObject _normalLightFrame;

	private GameObject _evoLightFrame;

	/// <summary>
	/// Captured in Start before the first hide offset is applied; GetShowPos and StartHide both
	/// offset from it.
	/// </summary>
	private Vector3 DefaultPanelPos;

	/// <summary>
	/// Starting local positions of the two stat panels, restored by ResetDetailPosition on each
	/// show.
	/// </summary>
	private Vector3 DefaultNorPanelPos;

	private Vector3 DefaultEvoPanelPos;

	[SerializeField]
	private BoxCollider _buffPanelCollider;

	private BattleManagerBase _battleMgr;

	private OperateMgr _operateMgr;

	private Wizard.SystemText _text;

	/// <summary>
	/// Request kind of the latest show; UpdateCardDescription reads it to decide whether skill text
	/// skips options.
	/// </summary>
	private ShowRequest _showRequest;

	private bool _isRobBuff;

	private const float LabelColliderSizeZ = 500f;

	/// <summary>
	/// Extra pixels by which the non-follower background's bottom anchor is lowered when the fusion
	/// underline is shown.
	/// </summary>
	private const int NON_FOLLOWER_FUSION_MAGINE = 75;

	private const int DETAIL_PANEL_INTERVAL = 8;

	private const int CLASS_BUFF_HEADER_OFFSET = 13;

	private const int CLASS_BUFF_CORRECTION_COEFFICIENT = 47;

	private const int CLASS_BUFF_ADVANCED_INFO_COEFFICIENT = 44;

	/// <summary>
	/// When a new log item is needed and the pool holds more than this many, every inactive pooled
	/// item is destroyed.
	/// </summary>
	private const int CACHE_BUFF_LOG_MAX = 50;

	private const float RIGHT_REL_OFFSET = -0.44f;

	private const float RIGHT_REL_OFFSET_MIN = -0.222f;

	private const float TOP_PIXEL_OFFSET = 34f;

	private const float TOP_PIXEL_OFFSET_MIN = -30f;

	private const float MIN_SCALE = 0.4f;

	/// <summary>
	/// Hidden panels sit this far to the left of DefaultPanelPos, with alpha zero.
	/// </summary>
	private const float HIDE_DISTANCE = 10000f;

	/// <summary>
	/// Height budget shared by the card backgrounds and the buff panel;
	/// SetupPanelWithVariableHeight caps the buff panel at this minus the visible backgrounds.
	/// </summary>
	private const float MAX_HEIGHT = 598f;

	/// <summary>
	/// Section headlines, created on first use by MakeHeadlineLabel and kept for reuse.
	/// </summary>
	private GameObject _robbedLabel;

	private GameObject _saveBurialRiteLabel;

	private GameObject _getonCardLabel;

	private BuffDetailInfoUI _buffDetailInfoUI;

	/// <summary>
	/// Base card id that GetBuffFromName maps to the class text.
	/// </summary>
	private const int CARD_ID_CLASS = 0;

	/// <summary>
	/// Set per panel by SetKeyBtnActive; SetupPanelTouchEvent wires the keyword button only when it
	/// is true.
	/// </summary>
	private bool _hasKeyword;

	public const string PREFAB_PATH = "Prefab/UI/DetailPanel";

	/// <summary>
	/// Links of the panel chain: _nextPanel shows the following card, _parentPanel is the panel
	/// this one is anchored under.
	/// </summary>
	private DetailPanelControl _nextPanel;

	private DetailPanelControl _parentPanel;

	private const float LONG_PRESS_TIME = 0.2f;

	/// <summary>
	/// Real time at which the evolve button was pressed, or null when no press is being timed;
	/// Update shows the evolution prediction once it is older than LONG_PRESS_TIME.
	/// </summary>
	private float? _predictionWaitTime;

	private string _divergenceId = string.Empty;

	/// <summary>
	/// Fixed layout for the non-follower scroll bar, scroll view and detail label, applied in Start
	/// and StartShow.
	/// </summary>
	private readonly Vector3 NONFOLOWER_SCROLLBAR_POSTION = new Vector3(190f, -215f, 0f);

	private readonly Vector3 NONFOLOWER_SCROLLBAR_SCALE = new Vector3(1f, 1.757f, 1f);

	private readonly float NONFOLOWER_SCROLLVIEW_POS_Y = -143.7f;

	private readonly float NONFOLOWER_DETAILLABEL_POS_Y = 37.7f;

	/// <summary>
	/// Offsets added to DefaultPanelPos by GetShowPos for each request kind.
	/// </summary>
	private readonly Vector3 BATTLELOG_DETAIL = new Vector3(675f, -150f, 0f);

	private readonly Vector3 MULLIGAN_DETAIL = new Vector3(0f, 0f, -350f);

	private readonly Vector3 BUFF_LOG_DETAIL_LEFT = new Vector3(204f, -106f, 0f);

	private readonly Vector3 BUFF_LOG_DETAIL_RIGHT = new Vector3(434f, -106f, 0f);

	/// <summary>
	/// Pool of buff log items; MakeCardLogItem reuses an inactive one when it matches the next
	/// buff.
	/// </summary>
	private List<BattleLogItem> _cacheLogList = new List<BattleLogItem>();

	/// <summary>
	/// Objects drawn in the buff list now; SetupBuffContent deactivates and clears them before each
	/// rebuild, which returns pooled items to the pool.
	/// </summary>
	private List<GameObject> _drawLogList = new List<GameObject>();

	/// <summary>
	/// Shared by all panels: one pending header load per card asset path, with the actions to run
	/// when it finishes; an entry is removed on completion.
	/// </summary>
	private static Dictionary<string, CoroutineActions> loadHeaderCoroutine = new Dictionary<string, CoroutineActions>();

	/// <summary>
	/// When true, evolving asks for confirmation even if the saved preference is off.
	/// </summary>
	public bool forceEvolutionConfirm { get; set; }

	/// <summary>
	/// True for the two listed views, in which StartShow loads the normal header, turns off both
	/// follower light frames and hides the buff list, and EvolutionConfigSetup hides the evolve and
	/// fusion buttons.
	/// </summary>
	public static bool IsDestroyOrDeckCardList(ShowRequest showRequest)
	{
		return ShowRequest.DESTROYLOG == showRequest || ShowRequest.DECK_SUMMON_CARD_LIST == showRequest;
	}

	public GameObject EvoTargetPanelColliderGameObject
	{
		get
		{
			return EvoTargetPanel.GetComponent<Collider>().gameObject;
		}
	}

	/// <summary>
	/// True only when the player's class id is 5, the card is a NECRO clan card with a necromance
	/// cost in its preprocess text, and the player's cemetery holds at least that many cards; e.g.
	/// a cost of 4 with 5 cards shows the sprite, with 3 it does not.
	/// </summary>
	private bool ShowNecromanceSprite
	{
		get
		{
			if (GameMgr.GetIns().GetDataMgr().GetPlayerClassId() != 5)
			{
				return false;
			}
			if (_card == null || _card.BaseParameter == null)
			{
				return false;
			}
			if (_card.BaseParameter.Clan != CardBasePrm.ClanType.NECRO)
			{
				return false;
			}
			if (_battleMgr == null || _battleMgr.BattlePlayer == null || _battleMgr.BattlePlayer.CemeteryList == null)
			{
				return false;
			}
			string preprocessText = _card.BaseParameter.SkillPreprocess;
			int cemetaryNeed = GetCemetaryNeed(preprocessText);
			int count = _battleMgr.BattlePlayer.CemeteryList.Count;
			// -1 from GetCemetaryNeed means the text has no usable necromance cost, which hides
			// the sprite.
			if (cemetaryNeed == -1)
			{
				return false;
			}
			return count >= cemetaryNeed;
		}
	}

	/// <summary>
	/// Reads the necromance cost from comma-separated preprocess text: the first entry containing
	/// "necromance=" supplies the digits right after the key, up to the first non-digit. For
	/// "a=1,necromance=4x" it returns 4; with no such entry, an empty string, or no digit right
	/// after the key it returns -1, and later entries are not checked once one matches.
	/// </summary>
	private int GetCemetaryNeed(string preprocessText)
	{
		int result = -1;
		if (string.IsNullOrEmpty(preprocessText))
		{
			return result;
		}
		string[] entries = preprocessText.Split(',');
		if (entries == null || entries.Length == 0)
		{
			return result;
		}
		string key = "necromance=";
		for (int i = 0; i < entries.Length; i++)
		{
			if (entries[i].Contains(key))
			{
				int index = entries[i].IndexOf(key);
				int length = entries[i].Length - (index + key.Length);
				string valueText = entries[i].Substring(index + key.Length, length);
				// Digits are collected one by one so text following the number is ignored instead
				// of failing the parse.
				string digits = string.Empty;
				for (int j = 0; j < valueText.Length; j++)
				{
					char c = valueText[j];
					if (c < '0' || c > '9')
					{
						break;
					}
					digits += c.ToString();
				}
				int need = -1;
				if (int.TryParse(digits, out need))
				{
					return need;
				}
				return -1;
			}
		}
		return result;
	}

	/// <summary>
	/// Set true when StartShow begins revealing and false in StartHide; UpdateCardDescription and
	/// UpdateBuffInfo do nothing while it is false.
	/// </summary>
	public bool IsShow { get; private set; }

	public UIButton EvolveButton
	{
		get
		{
			return EvolutionButton;
		}
	}

	public Wizard.Battle.UI.EvolutionConfirmation _evolutionConfirmation { get; private set; }

	/// <summary>
	/// Listeners run on the next hide and are then cleared, so each runs once.
	/// </summary>
	public event Action OnHideOneTime;

	public BattleCardBase _card { get; private set; }

	/// <summary>
	/// Wires the evolve and fusion buttons, records default positions, moves the panel to its
	/// hidden state, attaches atlases and applies the saved size.
	/// </summary>
	private void Start()
	{
		_evolutionConfirmation = new Wizard.Battle.UI.EvolutionConfirmation(base.transform);
		_evolutionButtonUiLabel = EvolutionButton.transform.Find("Label").GetComponent<UILabel>();
		_evolutionButtonUiLabel.text = Wizard.Data.SystemText.Get("Battle_0117");
		EvolutionButton.onClick.Clear();
		EvolutionButton.onClick.Add(new EventDelegate(delegate
		{
			if (GameMgr.GetIns().IsWatchBattle)
			{
				return;
			}
			if (_battleMgr != null && _operateMgr != null && _card != null)
			{
				// The card is captured now so a confirmation answered later still evolves this
				// card even if the panel has since shown another.
				BattleCardBase evoCard = _card;
				if (_card.IsInplay)
				{
					GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
					// Confirmation is shown when the saved preference asks for it or
					// forceEvolutionConfirm is set; otherwise evolution starts at once.
					if (PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.CONFIRM_EVOLVE) || forceEvolutionConfirm)
					{
						_battleMgr.BattlePlayer.PlayerBattleView.CallOnOpenEvolveDialoguePanel();
						_evolutionConfirmation.Show(_battleMgr.BattlePlayer).onPushButton1 = delegate
						{
							OnTouchEvolutionButton(evoCard);
						};
					}
					else
					{
						OnTouchEvolutionButton(evoCard);
					}
				}
			}
		}));
		// One handler shared by both fusion buttons; it acts only for a card in hand on its
		// owner's turn, and never while watching a battle.
		EventDelegate onClick = new EventDelegate(delegate
		{
			if (!GameMgr.GetIns().IsWatchBattle && _battleMgr != null && _operateMgr != null && _card != null)
			{
				if (_card.IsInHand && _card.SelfBattlePlayer.IsSelfTurn)
				{
					OnTouchFusionButton(_card);
				}
			}
		});
		FusionButton.onClick.Clear();
		FusionButton.onClick.Add(onClick);
		_fusionButtonUiLabel = FusionButton.transform.Find("Label").GetComponent<UILabel>();
		_fusionButtonUiLabel.text = Wizard.Data.SystemText.Get("Battle_0506");
		NonFollowerFusionButton.defaultColor = new UnityEngine.Color(1f, 1f, 1f);
		NonFollowerFusionButton.onClick.Clear();
		NonFollowerFusionButton.onClick.Add(onClick);
		_nonFollowerFusionButtonUiLabel = NonFollowerFusionButton.transform.Find("Label").GetComponent<UILabel>();
		_nonFollowerFusionButtonUiLabel.text = Wizard.Data.SystemText.Get("Battle_0506");
		_predictionWaitTime = null;
		// Press timing for the evolution preview: pressing starts the timer that Update checks,
		// while releasing or dragging off cancels it and clears any preview shown.
		UIEventListener.Get(EvolutionButton.gameObject).onPress = delegate(GameObject obj, bool isPress)
		{
			if (isPress)
			{
				_predictionWaitTime = Time.realtimeSinceStartup;
			}
			else
			{
				_predictionWaitTime = null;
				_battleMgr.Prediction.Clear();
			}
		};
		UIEventListener.Get(EvolutionButton.gameObject).onDragOut = delegate
		{
			_predictionWaitTime = null;
			_battleMgr.Prediction.Clear();
		};
		_normalLightFrame = FollowerPanel.transform.Find("LightFrame").gameObject;
		_evoLightFrame = EvoPanel.transform.Find("LightFrame").gameObject;
		DefaultPanelPos = MainPanel.transform.localPosition;
		// Starts in the same hidden state StartHide leaves: HIDE_DISTANCE to the left with alpha
		// zero.
		MainPanel.transform.localPosition = DefaultPanelPos + Vector3.left * HIDE_DISTANCE;
		MainPanel.alpha = 0f;
		IsShow = false;
		DefaultNorPanelPos = FollowerPanel.transform.localPosition;
		DefaultEvoPanelPos = EvoPanel.transform.localPosition;
		Wizard.SystemText text = Wizard.Data.SystemText;
		EvoTargetPanel.transform.Find("Label").GetComponent<UILabel>().text = text.Get("Battle_0117");
		List<GameObject> atlasTargets = new List<GameObject>();
		atlasTargets.Add(base.gameObject);
		atlasTargets.Add(FollowerPanel);
		atlasTargets.Add(EvoPanel);
		atlasTargets.Add(_buffPanelSprite.gameObject);
		atlasTargets.Add(EvoTargetPanel);
		UIManager.GetInstance().AttachAtlas(atlasTargets, true);
		SetSize(Wizard.OptionSettingWindow.GetBattleDetailPanelSizePercent());
		_followerPanel.Initialize();
		_followerEvoPanel.Initialize();
		_nonFollowerPanel.Initialize();
		// The non-follower scroll bar is moved and stretched to the fixed layout once its panel is
		// initialized.
		GameObject scrollBar = _nonFollowerPanel._root.transform.Find("ScrollBar").gameObject;
		scrollBar.transform.localPosition = NONFOLOWER_SCROLLBAR_POSTION;
		scrollBar.transform.localScale = NONFOLOWER_SCROLLBAR_SCALE;
		// When UIManager.IsIphoneX is true, the left anchor gets a 44-pixel horizontal offset.
		if (UIManager.IsIphoneX)
		{
			UIAnchor anchor = base.transform.Find("AnchorL").GetComponent<UIAnchor>();
			if (anchor != null)
			{
				anchor.pixelOffset = new Vector2(44f, 0f);
				anchor.enabled = true;
			}
		}
	}

	/// <summary>
	/// The preview fires once per press: after 0.2 seconds of holding, Prediction.Evolve runs and
	/// the timer is cleared so it is not repeated; any button state other than Pressed drops the
	/// timer.
	/// </summary>
	private void Update()
	{
		if (EvolutionButton.state == UIButtonColor.State.Pressed)
		{
			if (_predictionWaitTime.HasValue && _predictionWaitTime.Value + LONG_PRESS_TIME < Time.realtimeSinceStartup)
			{
				_battleMgr.Prediction.Evolve(_card);
				_predictionWaitTime = null;
			}
		}
		else
		{
			_predictionWaitTime = null;
		}
		AdjustColliderCenter();
	}

	/// <summary>
	/// Hides the panel first, so it closes even when it is not the player's turn; on the player's
	/// turn it then releases any clicked log entry, hands input to the processor from
	/// CreateEvolutionSimpleProcessor and disables the menu.
	/// </summary>
	private void OnTouchEvolutionButton(BattleCardBase card)
	{
		Hide();
		if (!_battleMgr.BattlePlayer.IsSelfTurn)
		{
			LocalLog.AccumulateLastTraceLog("OnTouchEvolutionButton selfTurn");
			return;
		}
		BattleLogManager instance = BattleLogManager.GetInstance();
		if (instance._clickSubLogItem != null)
		{
			instance._clickSubLogItem.OnUnClickLog();
		}
		_battleMgr.BattlePlayer.PlayerBattleView._isEvolutionSkillSelect = true;
		TouchControl touchControl = _battleMgr.TouchControl;
		touchControl.RegisterTouchProcessor(touchControl.CreateEvolutionSimpleProcessor(card));
		_battleMgr.BattleUIContainer.DisableMenu();
	}

	/// <summary>
	/// Same flow as evolution, except the clicked log entry is released before the turn check; the
	/// card's first Skill_fusion skill, or null if it has none, goes to the FusionSimpleProcessor.
	/// </summary>
	private void OnTouchFusionButton(BattleCardBase card)
	{
		Hide();
		BattleLogManager instance = BattleLogManager.GetInstance();
		if (instance._clickSubLogItem != null)
		{
			instance._clickSubLogItem.OnUnClickLog();
		}
		if (!_battleMgr.BattlePlayer.IsSelfTurn)
		{
			LocalLog.AccumulateLastTraceLog("OnTouchFusionButton selfTurn");
			return;
		}
		TouchControl touchControl = _battleMgr.TouchControl;
		SkillBase skill = card.Skills.FirstOrDefault((SkillBase s) => s is Skill_fusion);
		touchControl.RegisterTouchProcessor(new Wizard.Battle.Touch.FusionSimpleProcessor(_battleMgr, card, skill));
		_battleMgr.BattleUIContainer.DisableMenu();
	}

	public void Show(BattleManagerBase battleMgrBase, OperateMgr operateMgr, BattleCardBase card, ShowRequest showRequest)
	{
		// The coroutine runs on BattleCoroutine rather than on this object, which may be inactive
		// here; StartShow activates it.
		BattleCoroutine.GetInstance().StartCoroutine(StartShow(battleMgrBase, operateMgr, card, showRequest));
	}

	/// <summary>
	/// Shows cards[0] here and passes the rest down the chain, one card per panel; cards must not
	/// be empty, and cards beyond the chain's length are not shown. Later panels receive the
	/// default texture option and divergence id.
	/// </summary>
	public void ShowList(BattleManagerBase battleMgrBase, OperateMgr operateMgr, List<BattleCardBase> cards, ShowRequest showRequest, bool isRobBuff, BattleLogItem.CardTextureOption textureOption = BattleLogItem.CardTextureOption.Null, string divergenceId = "")
	{
		BattleCoroutine.GetInstance().StartCoroutine(StartShow(battleMgrBase, operateMgr, cards[0], showRequest, textureOption, isRobBuff, divergenceId));
		if ((bool)_nextPanel && cards.Count > 1)
		{
			_nextPanel.SetParent(this);
			List<BattleCardBase> remainingCards = new List<BattleCardBase>(cards.GetRange(1, cards.Count - 1));
			_nextPanel.ShowList(battleMgrBase, operateMgr, remainingCards, showRequest, isRobBuff);
		}
	}

	/// <summary>
	/// Instantiates another panel from PREFAB_PATH under the battle UI container and links it as
	/// _nextPanel, anchored under this one.
	/// </summary>
	public void CreateNextPanel()
	{
		GameMgr gameMgr = GameMgr.GetIns();
		BattleManagerBase battleMgr = BattleManagerBase.GetIns();
		GameObject panelObject = gameMgr.GetGameObjMgr().AddUIContainerChildPrefab(PREFAB_PATH);
		panelObject.transform.parent = battleMgr.BtlUIContainer.transform;
		_nextPanel = panelObject.GetComponent<DetailPanelControl>();
		_nextPanel.SetParent(this);
	}

	/// <summary>
	/// Rebuilds only the skill text of the shown card; skipped while hidden, with no card, or for
	/// an opponent's hand card unless an admin is watching. Class cards are left as they are.
	/// </summary>
	public void UpdateCardDescription()
	{
		if (!IsShow || _card == null || (_card.IsInHand && !_card.IsPlayer && !GameMgr.GetIns().IsAdminWatch))
		{
			return;
		}
		// Battle and destroy logs build text with isSkipOption set, as StartShow does.
		bool isSkipOption = _showRequest == ShowRequest.BATTLELOG || _showRequest == ShowRequest.DESTROYLOG;
		if (!_card.IsClass)
		{
			if (_card.IsUnit)
			{
				SetFollowerDetailLabel(_card.SkillDescription(false, isSkipOption, _isRobBuff, _divergenceId), _card.EvoSkillDescription(false, isSkipOption, _isRobBuff), Underline.gameObject.activeSelf, false);
			}
			else
			{
				SetDescLabelText(_nonFollowerPanel, _card.SkillDescription(false, isSkipOption, false, _divergenceId), false);
				// Resets the non-follower background's bottom anchor to the plain layout, without
				// the fusion margin StartShow may have added.
				_nonFollowerPanel._bg.bottomAnchor.relative = 0f;
				_nonFollowerPanel._bg.bottomAnchor.absolute = -8;
				_buffTopAnchor.topAnchor.target = _nonFollowerPanel._bg.transform;
			}
			// Turning Window off and on makes every component under it run OnDisable and OnEnable
			// again after the text change.
			Window.SetActive(false);
			Window.SetActive(true);
		}
	}

	/// <summary>
	/// Also refreshes the sub detail panel held by DetailMgr.
	/// </summary>
	public void UpdateCardDescriptionOnEvent()
	{
		UpdateCardDescription();
		BattleManagerBase.GetIns().DetailMgr.SubDetailPanelControl.UpdateCardDescription();
	}

	/// <summary>
	/// Fills and reveals the panel for one card. Fields are set before the first yield, so a later
	/// call replaces _card and makes this run stop after its texture wait; the panel contents are
	/// filled only once the header texture has loaded.
	/// </summary>
	private IEnumerator StartShow(BattleManagerBase battleMgrBase, OperateMgr operateMgr, BattleCardBase card, ShowRequest showRequest, BattleLogItem.CardTextureOption textureOption = BattleLogItem.CardTextureOption.Null, bool isRobBuff = false, string divergenceId = "")
	{
		base.gameObject.SetActive(true);
		// Drops any handlers this panel already has on the new card, so AddCardEvent later adds
		// only one of each.
		RemoveCardEvent(card);
		_card = card;
		_battleMgr = battleMgrBase;
		_operateMgr = operateMgr;
		_text = Wizard.Data.SystemText;
		_showRequest = showRequest;
		_isRobBuff = isRobBuff;
		_divergenceId = divergenceId;
		Wizard.CardParameter baseParameter = card.BaseParameter;
		// Followers use _followerPanel; spells and class cards use _nonFollowerPanel.
		CardDetailBase.DetailPanelInfo currentPanel = _followerPanel;
		if (!card.IsUnit)
		{
			currentPanel = _nonFollowerPanel;
		}
		GameMgr gm = GameMgr.GetIns();
		DataMgr dataMgr = gm.GetDataMgr();
		// Clan id picks the background sprite: class cards take it from class data, other cards
		// from their own clan, and in story battles the player's class card uses its character's
		// class_id. E.g. id 3 gives "battle_card_info_03".
		int classClanId = 1;
		bool isSkipOption = showRequest == ShowRequest.BATTLELOG || showRequest == ShowRequest.DESTROYLOG;
		if (dataMgr.m_BattleType == DataMgr.BattleType.Story)
		{
			if (card.IsPlayer)
			{
				classClanId = (int)(card.IsClass ? ((CardBasePrm.ClanType)dataMgr.GetCharaPrmByCharaId((card as ClassBattleCardBase).CharaId).class_id) : card.BaseParameter.Clan);
			}
			else
			{
				classClanId = (int)(card.IsClass ? ((CardBasePrm.ClanType)dataMgr.GetEnemyClassId()) : card.BaseParameter.Clan);
			}
		}
		else if (card.IsPlayer)
		{
			classClanId = (int)(card.IsClass ? ((CardBasePrm.ClanType)dataMgr.GetPlayerClassId()) : card.BaseParameter.Clan);
		}
		else
		{
			classClanId = (int)(card.IsClass ? ((CardBasePrm.ClanType)dataMgr.GetEnemyClassId()) : card.BaseParameter.Clan);
		}
		string text = $"battle_card_info_{classClanId.ToString("00")}";
		if (currentPanel._classBG.spriteName != text)
		{
			currentPanel._classBG.spriteName = text;
		}
		// LoadCardHeaderTexture calls back before returning when the asset bundle is already
		// loaded, so the wait loop below is then skipped.
		bool loaded = false;
		Action<Texture> cbOnLoaded = delegate
		{
			loaded = true;
		};
		if (card.IsClass)
		{
			LoadClassHeaderTexture((card as ClassBattleCardBase).CharaId, currentPanel._logImage, cbOnLoaded);
		}
		else if (IsDestroyOrDeckCardList(showRequest) || textureOption == BattleLogItem.CardTextureOption.ForceNormal)
		{
			LoadCardHeaderTexture(card.BaseParameter.NormalCardId, card.IsUnit, currentPanel._logImage, false, false, cbOnLoaded);
		}
		else if (textureOption == BattleLogItem.CardTextureOption.ForceEvolution)
		{
			LoadCardHeaderTexture(card.BaseParameter.NormalCardId, card.IsUnit, currentPanel._logImage, true, false, cbOnLoaded);
		}
		else
		{
			LoadCardHeaderTexture(card.BaseParameter.NormalCardId, card.IsUnit, currentPanel._logImage, card.IsEvolution, false, cbOnLoaded);
		}
		while (!loaded)
		{
			yield return null;
		}
		// A later show or a hide replaced _card during the wait, so this run stops without
		// touching the panel.
		if (_card != card)
		{
			yield break;
		}
		ResetDetailPosition();
		// Non-followers: class cards hide cost and detail text, other cards show their cost.
		if (!card.IsUnit)
		{
			FollowerPanel.SetActive(true);
			EvoPanel.SetActive(false);
			if (card.IsClass)
			{
				_nonFollowerPanel._costSprite.gameObject.SetActive(false);
				_nonFollowerPanel._costLabel.gameObject.SetActive(false);
				_nonFollowerPanel._detailLabel.gameObject.SetActive(false);
			}
			else
			{
				_nonFollowerPanel._costSprite.gameObject.SetActive(true);
				_nonFollowerPanel._costLabel.gameObject.SetActive(true);
				_nonFollowerPanel._costLabel.text = baseParameter.Cost.ToString();
				_nonFollowerPanel._detailLabel.gameObject.SetActive(true);
			}
			_normalLightFrame.SetActive(true);
			_nonFollowerPanel._root.SetActive(true);
			_followerPanel._root.SetActive(false);
			_followerEvoPanel._root.SetActive(false);
			SetDescLabelText(_nonFollowerPanel, card.SkillDescription(false, isSkipOption, false, _divergenceId), false, true);
			if (battleMgrBase != null)
			{
				FixCollider(_nonFollowerPanel);
			}
		}
		else
		{
			FollowerPanel.SetActive(true);
			_followerPanel._costLabel.text = baseParameter.Cost.ToString();
			FollowerAtkLabel.text = baseParameter.Atk.ToString();
			FollowerLifeLabel.text = baseParameter.Life.ToString();
			EvoPanel.SetActive(true);
			EvoTitleLabel.text = _text.Get("Card_0038");
			EvoAtkLabel.text = baseParameter.EvoAtk.ToString();
			EvoLifeLabel.text = baseParameter.EvoLife.ToString();
			// In listed views both frames are off; otherwise the frame of the shown form is lit,
			// with textureOption overriding the card's own evolution state.
			if (IsDestroyOrDeckCardList(showRequest))
			{
				_normalLightFrame.SetActive(false);
				_evoLightFrame.SetActive(false);
			}
			else
			{
				bool isEvolution = card.IsEvolution;
				if (textureOption == BattleLogItem.CardTextureOption.ForceNormal)
				{
					isEvolution = false;
				}
				else if (textureOption == BattleLogItem.CardTextureOption.ForceEvolution)
				{
					isEvolution = true;
				}
				_normalLightFrame.SetActive(!isEvolution);
				_evoLightFrame.SetActive(isEvolution);
			}
			// For the player's own follower in play on its turn with no attacks left, the card
			// view's attack-finished effect is queued.
			if (card.SelfBattlePlayer.IsSelfTurn && card.IsPlayer && card.IsInplay && card.AttackableCount <= 0)
			{
				_battleMgr.VfxMgr.RegisterImmediateVfx(card.BattleCardView.ShowAttackFinished());
			}
		}
		// The handlers hide the panel when this card is destroyed, banished, returned,
		// metamorphosed, gets on, or, for a class card, retires.
		AddCardEvent(card);
		// Buttons are set up before the labels because SetFollowerDetailLabel and the fusion
		// branch below read whether the underline sprites are active.
		EvolutionConfigSetup(card, _text, showRequest);
		if (card.IsUnit)
		{
			SetFollowerDetailLabel(card.SkillDescription(false, isSkipOption, isRobBuff), card.EvoSkillDescription(false, isSkipOption, isRobBuff), Underline.gameObject.activeSelf, true);
		}
		// Anchors the buff panel's top under the lowest card background: the evo panel for
		// followers; for class cards the background is extended by CLASS_BUFF_HEADER_OFFSET and
		// the buff panel gets a top offset of -8.
		if (card.IsUnit)
		{
			_buffTopAnchor.topAnchor.target = _followerEvoPanel._bg.transform;
		}
		else if (card.IsClass)
		{
			_nonFollowerPanel._bg.bottomAnchor.relative = 1f;
			_nonFollowerPanel._bg.bottomAnchor.absolute = CLASS_BUFF_HEADER_OFFSET;
			_buffTopAnchor.topAnchor.target = _nonFollowerPanel._bg.transform;
			_buffTopAnchor.topAnchor.relative = 0f;
			_buffTopAnchor.topAnchor.absolute = -8;
		}
		else
		{
			_nonFollowerPanel._bg.bottomAnchor.relative = 0f;
			_nonFollowerPanel._bg.bottomAnchor.absolute = -8;
			// With the fusion button visible the background is lowered a further
			// NON_FOLLOWER_FUSION_MAGINE, e.g. from -8 to -83, and the description is set again
			// with the fusion flag.
			if (NonFollowerFusionUnderline.gameObject.activeSelf)
			{
				_nonFollowerPanel._bg.bottomAnchor.absolute -= NON_FOLLOWER_FUSION_MAGINE;
				SetDescLabelText(_nonFollowerPanel, card.SkillDescription(false, isSkipOption, false, _divergenceId), true, true);
			}
			_buffTopAnchor.topAnchor.target = _nonFollowerPanel._bg.transform;
		}
		// Anchors are reset and updated now so the buff panel follows its new target at once.
		_buffTopAnchor.ResetAnchors();
		_buffTopAnchor.UpdateAnchors();
		// The necromance sprite is parented to whichever panel root is active, moved to y 0 and
		// faded in by its TweenAlpha.
		if (ShowNecromanceSprite)
		{
			MonoUtils.SetActive(NormalNecromanceSprite, true);
			if (_followerPanel._root.activeInHierarchy)
			{
				NormalNecromanceSprite.transform.parent = _followerPanel._root.transform;
			}
			else
			{
				NormalNecromanceSprite.transform.parent = _nonFollowerPanel._root.transform;
			}
			NormalNecromanceSprite.transform.localPosition = new Vector3(NormalNecromanceSprite.transform.localPosition.x, 0f, NormalNecromanceSprite.transform.localPosition.z);
			TweenAlpha component = NormalNecromanceSprite.GetComponent<TweenAlpha>();
			component.enabled = true;
			component.PlayForward();
		}
		else
		{
			MonoUtils.SetActive(NormalNecromanceSprite, false);
		}
		if (!card.IsUnit)
		{
			_nonFollowerPanel._scrollView.transform.localPosition = new Vector3(_nonFollowerPanel._scrollView.transform.localPosition.x, NONFOLOWER_SCROLLVIEW_POS_Y, _nonFollowerPanel._scrollView.transform.localPosition.z);
			_nonFollowerPanel._detailLabel.transform.localPosition = new Vector3(_nonFollowerPanel._detailLabel.transform.localPosition.x, NONFOLOWER_DETAILLABEL_POS_Y, _nonFollowerPanel._detailLabel.transform.localPosition.z);
		}
		if (card.IsClass)
		{
			Wizard.ClassCharacterMasterData charaPrmByCharaId = dataMgr.GetCharaPrmByCharaId((card as ClassBattleCardBase).CharaId);
			currentPanel._nameLabel.text = charaPrmByCharaId.chara_name;
			// The class name is blank when the character data sets hide_class_name.
			currentPanel._classLabel.text = (charaPrmByCharaId.hide_class_name ? "" : dataMgr.GetClanNameByKey(classClanId));
		}
		else
		{
			currentPanel._nameLabel.text = baseParameter.CardName;
			int aClanId = (int)baseParameter.Clan;
			string tribeName = baseParameter.TribeName;
			// A tribe of "ALL" shows only the clan name; any other tribe is appended after " / ".
			if (tribeName == "ALL")
			{
				currentPanel._classLabel.text = dataMgr.GetClanNameByKey(aClanId);
			}
			else
			{
				currentPanel._classLabel.text = dataMgr.GetClanNameByKey(aClanId) + " / " + baseParameter.TribeName;
			}
		}
		gm.GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_INFO_SMALL);
		// The fade and slide-in run only when the panel was hidden before this show; showing while
		// visible just swaps the contents.
		bool isShowAnimation = !IsShow;
		if (!IsShow)
		{
			IsShow = true;
			iTween.Stop(MainPanel.gameObject);
			// One frame passes before the fade; if a hide happened during it IsShow is false again
			// and the buff setup is skipped.
			yield return null;
			if (IsShow)
			{
				MainPanel.alpha = 0f;
				TweenAlpha.Begin(MainPanel.gameObject, 0.1f, 1f);
				// The buff list is hidden for cards without buffs, for evolution select, buff
				// detail and listed views, and in the battle log for every card but a class card.
				if (card.BuffInfoList.Count <= 0 || showRequest == ShowRequest.EVOLUTION_SELECT || (showRequest == ShowRequest.BATTLELOG && !card.IsClass) || IsDestroyOrDeckCardList(showRequest) || showRequest == ShowRequest.BUFF_DETAIL)
				{
					_buffRoot.gameObject.SetActive(false);
				}
				else
				{
					_buffRoot.gameObject.SetActive(true);
					AddBuffInfo(card);
				}
			}
		}
		else if (card.BuffInfoList.Count <= 0 || showRequest == ShowRequest.EVOLUTION_SELECT || (showRequest == ShowRequest.BATTLELOG && !card.IsClass) || IsDestroyOrDeckCardList(showRequest) || showRequest == ShowRequest.BUFF_DETAIL)
		{
			_buffRoot.gameObject.SetActive(false);
		}
		else
		{
			_buffRoot.gameObject.SetActive(true);
			AddBuffInfo(card);
		}
		SetupPanelTouchEvent(showRequest);
		Window.SetActive(false);
		Window.SetActive(true);
		// The main scroll view is brought back to its start before the panel is placed.
		_mainPanelScrollView.RestrictWithinBounds(true);
		_mainPanelScrollView.ResetPosition();
		Vector3 showPos = GetShowPos(showRequest);
		MainPanel.transform.localPosition = showPos;
		if (isShowAnimation)
		{
			// Slides in from 5 units below over 0.1 seconds, alongside the 0.1-second alpha tween.
			iTween.MoveFrom(MainPanel.gameObject, iTween.Hash("x", showPos.x, "y", showPos.y - 5f, "z", showPos.z, "islocal", true, "time", 0.1f, "easetype", iTween.EaseType.easeOutCubic));
		}
		// A panel in a chain re-anchors under its parent's current lowest widget.
		UpdateParentAnchor();
	}

	/// <summary>
	/// Picks an offset from DefaultPanelPos by request; NORMAL, EVOLUTION_SELECT and CHOICE use
	/// none. For BUFF_DETAIL the panel takes the left offset when anchored top-right and the right
	/// offset otherwise, and no offset if AnchorL has no UIAnchor.
	/// </summary>
	private Vector3 GetShowPos(ShowRequest showRequest)
	{
		Vector3 offset = Vector3.zero;
		switch (showRequest)
		{
		case ShowRequest.MULLIGAN:
			offset = MULLIGAN_DETAIL;
			break;
		case ShowRequest.BATTLELOG:
		case ShowRequest.DESTROYLOG:
		case ShowRequest.DECK_SUMMON_CARD_LIST:
			offset = BATTLELOG_DETAIL;
			break;
		case ShowRequest.BUFF_DETAIL:
		{
			UIAnchor anchor = base.transform.Find("AnchorL").GetComponent<UIAnchor>();
			if (anchor != null)
			{
				offset = ((anchor.side != UIAnchor.Side.TopRight) ? BUFF_LOG_DETAIL_RIGHT : BUFF_LOG_DETAIL_LEFT);
			}
			break;
		}
		}
		return DefaultPanelPos + offset;
	}

	/// <summary>
	/// Clears earlier keyword and buff-panel click handlers, then wires the keyword button only
	/// when this panel's card has keywords and the request is not evolution select.
	/// </summary>
	private void SetupPanelTouchEvent(ShowRequest showRequest)
	{
		SetDetailKeywordEvent(null, _card);
		UIEventListener.Get(_buffPanelCollider.gameObject).onClick = null;
		if (ShowRequest.EVOLUTION_SELECT != showRequest && _hasKeyword)
		{
			SetDetailKeywordEvent(battleButtonControl.OnPressKeyBtn, _card);
		}
	}

	/// <summary>
	/// Returns a vfx that, when run, attaches the evolve target button to the card's view at a
	/// fixed offset and scale and starts its frame effect; StartHide deactivates it and stops that
	/// effect.
	/// </summary>
	public Wizard.Battle.View.Vfx.VfxBase ShowEvolutionButton(BattleCardBase card)
	{
		return Wizard.Battle.View.Vfx.InstantVfx.Create(delegate
		{
			EvoTargetPanel.transform.parent = card.BattleCardView.Transform;
			EvoTargetPanel.transform.localPosition = new Vector3(0f, 18.5f, -1f);
			EvoTargetPanel.SetActive(true);
			GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.CMN_FRAME_BTN_2, EvoTargetPanel);
			EvoTargetPanel.transform.localScale = new Vector3(1.6f, 1.6f, 1.6f);
			EvoTargetPanel.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
		});
	}

	/// <summary>
	/// Decides among the evolve button, fusion button and evolve wait comment, using the follower
	/// or non-follower fusion button and underline. In order: watching a battle hides all; a hand
	/// card with a fusion skill on its owner's turn in a NORMAL show gets the fusion button,
	/// disabled when it cannot fuse; any view or card that cannot evolve hides all; otherwise the
	/// player's own unevolved follower in play gets the evolve button or the wait comment.
	/// </summary>
	private void EvolutionConfigSetup(BattleCardBase targetCard, Wizard.SystemText text, ShowRequest showRequest)
	{
		UIButton fusionButton = targetCard.IsUnit ? FusionButton : NonFollowerFusionButton;
		UILabel fusionButtonLabel = targetCard.IsUnit ? _fusionButtonUiLabel : _nonFollowerFusionButtonUiLabel;
		UISprite sprite = targetCard.IsUnit ? Underline : NonFollowerFusionUnderline;
		if (GameMgr.GetIns().IsWatchBattle)
		{
			sprite.gameObject.SetActive(false);
			fusionButton.gameObject.SetActive(false);
			fusionButtonLabel.gameObject.SetActive(false);
			EvolutionButton.gameObject.SetActive(false);
			EvolutionComment.gameObject.SetActive(false);
		}
		else if (showRequest == ShowRequest.NORMAL && targetCard.IsInHand && targetCard.SelfBattlePlayer.IsSelfTurn && targetCard.HasFusionSkill)
		{
			sprite.gameObject.SetActive(true);
			fusionButton.isEnabled = targetCard.IsFusionable;
			fusionButton.UpdateColor(true);
			fusionButton.gameObject.SetActive(true);
			EvolutionButton.gameObject.SetActive(false);
			EvolutionComment.gameObject.SetActive(false);
		}
		else if (showRequest == ShowRequest.EVOLUTION_SELECT || showRequest == ShowRequest.BATTLELOG || IsDestroyOrDeckCardList(showRequest) || showRequest == ShowRequest.BUFF_DETAIL || targetCard.IsEvolution || !targetCard.IsUnit || !targetCard.IsInplay || !targetCard.SelfBattlePlayer.IsSelfTurn || !targetCard.IsPlayer)
		{
			sprite.gameObject.SetActive(false);
			EvolutionButton.gameObject.SetActive(false);
			EvolutionComment.gameObject.SetActive(false);
			fusionButton.gameObject.SetActive(false);
		}
		else
		{
			EvolutionButton.UpdateColor(true);
			fusionButton.gameObject.SetActive(false);
			// When NowTurnEvol is false a disabled button is shown; a positive wait count shows
			// the comment with that count instead; otherwise the button is enabled only when
			// CanEvolution passes, operations are not stopped and the evolve conditions are met.
			if (!targetCard.SelfBattlePlayer.NowTurnEvol)
			{
				sprite.gameObject.SetActive(true);
				EvolutionButton.isEnabled = false;
				EvolutionButton.gameObject.SetActive(true);
				EvolutionComment.gameObject.SetActive(false);
			}
			else if (targetCard.SelfBattlePlayer.EvolveWaitTurnCount > 0)
			{
				sprite.gameObject.SetActive(true);
				EvolutionComment.text = text.Get("Battle_0114", targetCard.SelfBattlePlayer.EvolveWaitTurnCount.ToString());
				EvolutionComment.gameObject.SetActive(true);
				EvolutionButton.gameObject.SetActive(false);
			}
			else if (targetCard.CanEvolution(false, true) && targetCard.IsInplay && !_battleMgr.IsStopOperate)
			{
				sprite.gameObject.SetActive(true);
				EvolutionButton.isEnabled = targetCard.AreCanEvolveConditionsFulfilled;
				EvolutionButton.gameObject.SetActive(true);
				EvolutionComment.gameObject.SetActive(false);
			}
			else
			{
				sprite.gameObject.SetActive(true);
				EvolutionButton.isEnabled = false;
				EvolutionButton.gameObject.SetActive(true);
				EvolutionComment.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Hides this panel and every panel after it in the chain.
	/// </summary>
	public void Hide()
	{
		StartHide();
	}

	/// <summary>
	/// RemoveCardEvent must run while _card still holds the card; once _card is null its handlers
	/// could no longer be removed.
	/// </summary>
	private void StartHide()
	{
		// Reapplies the saved size on every hide, so a size change takes effect before the next
		// show.
		SetSize(Wizard.OptionSettingWindow.GetBattleDetailPanelSizePercent());
		if (_battleMgr != null)
		{
			_battleMgr.BattlePlayer.IsShowBuffDetail = false;
			_battleMgr.BattleEnemy.IsShowBuffDetail = false;
			if (_card != null)
			{
				_card.IsShowBuffDetail = false;
			}
		}
		IsShow = false;
		EventExtension.Call(OnHideOneTime);
		OnHideOneTime = null;
		RemoveCardEvent(_card);
		EvoTargetPanel.SetActive(false);
		GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_FRAME_BTN_2);
		MainPanel.alpha = 0f;
		MainPanel.transform.localPosition = DefaultPanelPos + Vector3.left * HIDE_DISTANCE;
		iTween.Stop(MainPanel.gameObject);
		_mainPanelScrollView.currentMomentum = Vector3.zero;
		_card = null;
		base.gameObject.SetActive(false);
		_nonFollowerPanel._scrollView.currentMomentum = new Vector3(0f, 0f, 0f);
		_nonFollowerPanel._scrollView.DisableSpring();
		_followerEvoPanel._root.SetActive(false);
		_nonFollowerPanel._root.SetActive(false);
		_followerEvoPanel._root.SetActive(false);
		// The next panel hides too, and so on to the end of the chain.
		if ((bool)_nextPanel)
		{
			_nextPanel.StartHide();
		}
		BattleManagerBase.GetIns().DetailMgr.SubDetailPanel.gameObject.SetActive(false);
		battleButtonControl.HideKeyWordDialog(false);
	}

	private void ResetDetailPosition()
	{
		FollowerPanel.transform.localPosition = DefaultNorPanelPos;
		EvoPanel.transform.localPosition = DefaultEvoPanelPos;
	}

	/// <summary>
	/// Builds the buff list, sizes the buff panel to it, resets the main scroll view and sets the
	/// title, one text for class cards and another for all other cards. _card is checked again
	/// before sizing because SetupPanelWithVariableHeight reads it.
	/// </summary>
	private void AddBuffInfo(BattleCardBase targetCard)
	{
		if (_card != null)
		{
			float height = SetupBuffContent(targetCard);
			if (_card != null)
			{
				SetupPanelWithVariableHeight(height);
				_mainPanelScrollView.UpdateScrollbars();
				_mainPanelScrollView.RestrictWithinBounds(true);
				_mainPanelScrollView.ResetPosition();
				_buffPanelSprite.transform.Find("TitleLabel").GetComponent<UILabel>().text = (_card.IsClass ? Wizard.Data.SystemText.Get("Battle_0495") : Wizard.Data.SystemText.Get("Battle_0443"));
			}
		}
	}

	/// <summary>
	/// Refreshes a shown panel's buff list after its buffs change; an empty list hides it. Unlike
	/// AddBuffInfo, the main scroll view is reset one frame later by RepositionBuffContent.
	/// </summary>
	public void UpdateBuffInfo(BattleCardBase targetCard)
	{
		if (!IsShow)
		{
			return;
		}
		if (targetCard.BuffInfoList.Count == 0)
		{
			_buffRoot.gameObject.SetActive(false);
			return;
		}
		if (!_buffRoot.gameObject.activeSelf)
		{
			_buffRoot.gameObject.SetActive(true);
		}
		float height = SetupBuffContent(targetCard);
		SetupPanelWithVariableHeight(height);
		_mainPanelScrollView.RestrictWithinBounds(true);
		BattleCoroutine.GetInstance().StartCoroutine(RepositionBuffContent());
		_buffPanelSprite.transform.Find("TitleLabel").GetComponent<UILabel>().text = (_card.IsClass ? Wizard.Data.SystemText.Get("Battle_0495") : Wizard.Data.SystemText.Get("Battle_0443"));
	}

	/// <summary>
	/// Places one buff's source card as a log item at the cursor, reusing an inactive pooled item
	/// that matches: for a robbed buff, one for its previous owner id on the side opposite the
	/// shown card; for get-on, burial-rite or reserve-token buffs, one with the same skill and card
	/// id; for others, the same owner card and divergence id. Every match also needs the same
	/// texture option.
	/// </summary>
	private void MakeCardLogItem(BuffInfo buff, ref ItemCursor itemCursor)
	{
		BattleCardBase card = buff.SkillFrom.SkillPrm.ownerCard;
		// Robbed buffs use the robbed-evolution flag and other buffs their own flag to pick the
		// evolved or normal header.
		bool isEvolutionSkill = (buff.IsRobbed && buff.IsRobbedEvolutionSkill) || (!buff.IsRobbed && buff.IsEvolutionSkill);
		BattleLogItem.CardTextureOption textureOption = (isEvolutionSkill ? BattleLogItem.CardTextureOption.ForceEvolution : BattleLogItem.CardTextureOption.ForceNormal);
		string divergenceId = string.Empty;
		if (buff.SkillFrom != null)
		{
			divergenceId = buff.DivergenceId;
		}
		BattleLogItem battleLogItem = _cacheLogList.FirstOrDefault((BattleLogItem cache) => !cache.gameObject.activeSelf && ((buff.IsRobbed && buff.PreviousOwnerId == cache.GetCard().BaseParameter.BaseCardId && _card.IsPlayer != cache.IsPlayer && cache.GetTextureOption() == textureOption) || ((buff.IsGetonSkill || buff.IsSaveBurialRiteSkill || buff.IsReserveTokenDrawSkill) && cache.GetLogSkill() == buff.SkillFrom && cache.GetCard().BaseParameter.CardId == buff.BaseCardIDFrom && cache.GetTextureOption() == textureOption) || (!buff.IsReserveTokenDrawSkill && !buff.IsRobbed && cache.GetCard() == buff.SkillFrom.SkillPrm.ownerCard && cache.GetCard().IsPlayer == cache.IsPlayer && cache.GetTextureOption() == textureOption && cache.DivergenceId == divergenceId)));
		if (battleLogItem == null)
		{
			// Past CACHE_BUFF_LOG_MAX every inactive item is destroyed before a new one is made,
			// while items drawn now are kept; e.g. 51 items with 20 active leave 20.
			if (_cacheLogList.Count > CACHE_BUFF_LOG_MAX)
			{
				for (int index = _cacheLogList.Count - 1; index >= 0; index--)
				{
					BattleLogItem cachedItem = _cacheLogList[index];
					if (!cachedItem.gameObject.activeSelf)
					{
						UnityEngine.Object.Destroy(cachedItem.gameObject);
						_cacheLogList.RemoveAt(index);
					}
				}
			}
			bool? isPlayerOverride = null;
			if (buff.IsRobbed && buff.SkillFrom != null)
			{
				isPlayerOverride = buff.IsPlayer;
			}
			// A buff with a previous owner id is drawn with a card created from that id, and
			// get-on, burial-rite and reserve-token buffs with one created from BaseCardIDFrom;
			// the first call passes the negation of _card.IsPlayer, the second passes it as is.
			if (buff.PreviousOwnerId != -1)
			{
				card = card.SelfBattlePlayer.BattleMgr.CreateTransformCardRegisterVfx(card, buff.PreviousOwnerId, !_card.IsPlayer);
			}
			if (buff.IsSaveBurialRiteSkill || buff.IsGetonSkill || buff.IsReserveTokenDrawSkill)
			{
				card = card.SelfBattlePlayer.BattleMgr.CreateTransformCardRegisterVfx(card, buff.BaseCardIDFrom, _card.IsPlayer);
			}
			battleLogItem = BattleLogManager.CreateBuffLogItem(card, card, buff.IsRobbed, isPlayerOverride, buff.IsReserveTokenDrawSkill, textureOption);
			if (buff.IsReserveTokenDrawSkill)
			{
				battleLogItem.UpdateLogType(Wizard.Battle.UI.LogType.ReserveToken);
			}
			battleLogItem.SetLogSkill(buff.SkillFrom);
			_cacheLogList.Add(battleLogItem);
		}
		battleLogItem.transform.SetParent(_buffContentsParent);
		battleLogItem.transform.localScale = Vector3.one;
		battleLogItem.SetDivergenceId(divergenceId);
		// Each card item takes a 47-unit slot centred at posY; reserve-token items keep the x from
		// GetPosX.
		float posY = itemCursor.AddAndGetCenterOffset(CLASS_BUFF_CORRECTION_COEFFICIENT);
		battleLogItem.transform.localPosition = new Vector3(buff.IsReserveTokenDrawSkill ? battleLogItem.GetPosX() : 0f, posY, 0f);
		battleLogItem.gameObject.SetActive(true);
		_drawLogList.Add(battleLogItem.gameObject);
		battleLogItem.SetSelectSpriteActive(false);
	}

	/// <summary>
	/// Orders the card's buffs, rebuilds the drawn list and returns its total height from
	/// ItemCursor. Normal buffs come first, reserve-token buffs among them, then robbed,
	/// burial-rite and get-on sections each under a headline, then the optional detail text.
	/// </summary>
	private float SetupBuffContent(BattleCardBase targetCard)
	{
		List<BuffInfo> buffInfoList = targetCard.BuffInfoList;
		List<BuffInfo> sortedList = new List<BuffInfo>();
		for (int i = 0; i < buffInfoList.Count; i++)
		{
			// A reserve-token buff is appended when it has no attached skill or the last entry
			// already comes from the same attached card; otherwise it goes straight after the last
			// entry that does.
			if (buffInfoList[i].IsReserveTokenDrawSkill)
			{
				BuffInfo lastBuff = sortedList.LastOrDefault();
				if (lastBuff == null || buffInfoList[i].SkillFrom.GetAttachSkill == null || lastBuff.SkillFrom.SkillPrm.ownerCard.Index == buffInfoList[i].SkillFrom.GetAttachSkill.SkillPrm.ownerCard.Index || (lastBuff.SkillFrom.GetAttachSkill != null && lastBuff.SkillFrom.GetAttachSkill.SkillPrm.ownerCard.Index == buffInfoList[i].SkillFrom.GetAttachSkill.SkillPrm.ownerCard.Index && lastBuff.SkillFrom.HasIndividualId))
				{
					sortedList.Add(buffInfoList[i]);
					continue;
				}
				BuffInfo insertAfter = sortedList.LastOrDefault((BuffInfo b) => b.SkillFrom.SkillPrm.ownerCard.Index == buffInfoList[i].SkillFrom.GetAttachSkill.SkillPrm.ownerCard.Index || (b.SkillFrom.GetAttachSkill != null && b.SkillFrom.GetAttachSkill.SkillPrm.ownerCard.Index == buffInfoList[i].SkillFrom.GetAttachSkill.SkillPrm.ownerCard.Index && b.SkillFrom.HasIndividualId));
				// With no such entry, the last reserve-token buff or buff from the same base card
				// is used; if that also fails, IndexOf(null) gives -1 and the buff is inserted at
				// the front.
				if (insertAfter == null)
				{
					insertAfter = sortedList.LastOrDefault((BuffInfo b) => b.IsReserveTokenDrawSkill || b.SkillFrom.SkillPrm.ownerCard.BaseParameter.BaseCardId == buffInfoList[i].SkillFrom.SkillPrm.ownerCard.BaseParameter.BaseCardId);
				}
				sortedList.Insert(sortedList.IndexOf(insertAfter) + 1, buffInfoList[i]);
			}
			else if (!sortedList.Any((BuffInfo b) => b.SkillFrom.SkillPrm.ownerCard.EquelsID(buffInfoList[i].SkillFrom.SkillPrm.ownerCard) && b.PreviousOwnerId == buffInfoList[i].PreviousOwnerId))
			{
				sortedList.Add(buffInfoList[i]);
			}
		}
		// Deactivating the previous items returns pooled ones for reuse below.
		for (int j = 0; j < _drawLogList.Count; j++)
		{
			_drawLogList[j].SetActive(false);
		}
		_drawLogList.Clear();
		ItemCursor itemCursor = new ItemCursor(0f);
		List<BuffInfo> normalBuffs = (from b in sortedList
			where !b.IsRobbed && !b.IsSaveBurialRiteSkill && !b.IsGetonSkill
			select b).ToList();
		for (int k = 0; k < normalBuffs.Count; k++)
		{
			MakeCardLogItem(normalBuffs[k], ref itemCursor);
		}
		List<BuffInfo> robbedBuffs = (from b in sortedList
			where b.IsRobbed
			select b).ToList();
		if (robbedBuffs.Count > 0)
		{
			MakeHeadlineLabel(ref _robbedLabel, Wizard.Data.SystemText.Get("BattleLog_0266"), ref itemCursor);
			MakeLogItems(robbedBuffs, ref itemCursor);
		}
		List<BuffInfo> burialRiteBuffs = (from b in sortedList
			where b.IsSaveBurialRiteSkill
			select b).ToList();
		if (burialRiteBuffs.Count > 0)
		{
			MakeHeadlineLabel(ref _saveBurialRiteLabel, Wizard.Data.SystemText.Get("BattleLog_0269"), ref itemCursor);
			MakeLogItems(burialRiteBuffs, ref itemCursor);
		}
		List<BuffInfo> getonBuffs = (from b in sortedList
			where b.IsGetonSkill
			select b).ToList();
		if (getonBuffs.Count > 0)
		{
			MakeHeadlineLabel(ref _getonCardLabel, Wizard.Data.SystemText.Get("BattleLog_0272"), ref itemCursor);
			MakeLogItems(getonBuffs, ref itemCursor);
		}
		// The detail label is instantiated once and reused, taking a slot of its own Height
		// measured from its top.
		if (BuffDetailInfoUI.NeedBuffDetailText(targetCard))
		{
			if (_buffDetailInfoUI == null)
			{
				_buffDetailInfoUI = (UnityEngine.Object.Instantiate(Resources.Load("Prefab/UI/Log/SkillDetailLabel")) as GameObject).GetComponent<BuffDetailInfoUI>();
				_buffDetailInfoUI.Initialize();
			}
			_buffDetailInfoUI.gameObject.SetActive(true);
			_buffDetailInfoUI.transform.SetParent(_buffContentsParent);
			_buffDetailInfoUI.transform.localScale = Vector3.one;
			_drawLogList.Add(_buffDetailInfoUI.gameObject);
			_buffDetailInfoUI.SetBuffDetailLabel(targetCard);
			float y = itemCursor.AddAndGetTopOffset(_buffDetailInfoUI.Height);
			_buffDetailInfoUI.transform.localPosition = new Vector3(0f, y, 0f);
		}
		return itemCursor.Height;
	}

	/// <summary>
	/// Creates the headline on first use and keeps it in the given field, setting its text only
	/// then; each headline takes a 44-unit slot measured from its top.
	/// </summary>
	private void MakeHeadlineLabel(ref GameObject labelObject, string labelText, ref ItemCursor itemCursor)
	{
		if (labelObject == null)
		{
			labelObject = UnityEngine.Object.Instantiate(Resources.Load("Prefab/UI/Log/AdvancedSkillLabel")) as GameObject;
			labelObject.GetComponentInChildren<UILabel>().text = labelText;
		}
		labelObject.SetActive(true);
		labelObject.transform.SetParent(_buffContentsParent);
		labelObject.transform.localScale = Vector3.one;
		float y = itemCursor.AddAndGetTopOffset(CLASS_BUFF_ADVANCED_INFO_COEFFICIENT);
		labelObject.transform.localPosition = new Vector3(0f, y, 0f);
		_drawLogList.Add(labelObject);
	}

	private void MakeLogItems(List<BuffInfo> buffList, ref ItemCursor itemCursor)
	{
		for (int i = 0; i < buffList.Count; i++)
		{
			MakeCardLogItem(buffList[i], ref itemCursor);
		}
	}

	/// <summary>
	/// Sizes the buff panel to its contents, capped by the room left under the card backgrounds,
	/// and enables scrolling only when the contents do not fit. E.g. anchors 10 and -10, contents
	/// 106 and softness 4 give 20 + 106 + 8 = 134; with backgrounds totalling 300 the cap is 298,
	/// so the panel is 134 high with no scroll bar.
	/// </summary>
	private void SetupPanelWithVariableHeight(float contentsHeight)
	{
		float softness = _buffContentsPanel.clipSoftness.y;
		float requiredHeight = (float)_buffContentsPanel.bottomAnchor.absolute - (float)_buffContentsPanel.topAnchor.absolute + contentsHeight + softness * 2f;
		float maxHeight = ((!_card.IsUnit) ? (MAX_HEIGHT - _nonFollowerPanel._bg.localSize.y) : (MAX_HEIGHT - _followerEvoPanel._bg.localSize.y - _followerPanel._bg.localSize.y));
		float height = Mathf.Min(requiredHeight, maxHeight);
		_buffPanelSprite.height = (int)height;
		// Centring the collider at minus half the height makes it span from y 0 down to -height.
		_buffPanelCollider.center = new Vector3(_buffPanelCollider.center.x, (0f - height) / 2f);
		_buffPanelCollider.size = new Vector3(_buffPanelCollider.size.x, height);
		UIScrollView scrollView = _buffContentsPanel.GetComponent<UIScrollView>();
		scrollView.InvalidateBounds();
		scrollView.ResetPosition();
		bool needsScroll = height < requiredHeight;
		scrollView.enabled = needsScroll;
		_buffScrollBar.gameObject.SetActive(needsScroll);
	}

	private IEnumerator RepositionBuffContent()
	{
		yield return null;
		_mainPanelScrollView.ResetPosition();
		_mainPanelScrollView.UpdateScrollbars();
	}

	/// <summary>
	/// CARD_ID_CLASS maps to a fixed system text; any other id to that card's name in the card
	/// master.
	/// </summary>
	private string GetBuffFromName(int baseCardID)
	{
		if (baseCardID == CARD_ID_CLASS)
		{
			return Wizard.Data.SystemText.Get("BattleLog_0097");
		}
		return CardMaster.GetInstanceForBattle().GetCardParameterFromId(baseCardID).CardName;
	}

	/// <summary>
	/// RemoveCardEvent must unsubscribe exactly this set of events.
	/// </summary>
	private void AddCardEvent(BattleCardBase card)
	{
		if (card != null)
		{
			card.OnDestroy += OnDestroyCard;
			card.OnBanish += OnDestroyCard;
			card.OnReturnCard += OnDestroyCard;
			card.OnMetamorphose += OnDestroyCard;
			card.OnGetOn += OnDestroyCard;
			if (card.IsClass)
			{
				(card as ClassBattleCardBase).OnRetire += OnDestroyCard;
			}
		}
	}

	private void RemoveCardEvent(BattleCardBase card)
	{
		if (card != null)
		{
			card.OnDestroy -= OnDestroyCard;
			card.OnBanish -= OnDestroyCard;
			card.OnReturnCard -= OnDestroyCard;
			card.OnMetamorphose -= OnDestroyCard;
			card.OnGetOn -= OnDestroyCard;
			if (card.IsClass)
			{
				(card as ClassBattleCardBase).OnRetire -= OnDestroyCard;
			}
		}
	}

	/// <summary>
	/// Returns a vfx that hides the panel when the event is for the shown card, and a null vfx for
	/// any other card, so the hide runs within the battle's vfx sequence.
	/// </summary>
	private Wizard.Battle.View.Vfx.VfxBase OnDestroyCard(BattleCardBase card, SkillProcessor skill)
	{
		if (_card == card)
		{
			return Wizard.Battle.View.Vfx.InstantVfx.Create(Hide);
		}
		return Wizard.Battle.View.Vfx.NullVfx.GetInstance();
	}

	/// <summary>
	/// Only plays the button sound, as HideKeySubPanel does.
	/// </summary>
	public void ShowKeySubPanel(int page)
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
	}

	public void HideKeySubPanel()
	{
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);
	}

	/// <summary>
	/// Gives each panel in the chain its own keyword flag, the first entry here; an empty list
	/// leaves the flag unchanged, and entries beyond the chain are dropped.
	/// </summary>
	public void SetKeyBtnActive(List<bool> hasKeyword)
	{
		if (hasKeyword.Count != 0)
		{
			_hasKeyword = hasKeyword[0];
			if (hasKeyword.Count > 1 && (bool)_nextPanel)
			{
				List<bool> remainingKeywords = new List<bool>(hasKeyword.GetRange(1, hasKeyword.Count - 1));
				_nextPanel.SetKeyBtnActive(remainingKeywords);
			}
		}
	}

	/// <summary>
	/// Loads a card's header into headerUITexture and passes it to cbOnLoaded: before returning
	/// when the card's asset bundle is already loaded, otherwise once an async load finishes.
	/// </summary>
	public static void LoadCardHeaderTexture(int cardId, bool isUnit, UITexture headerUITexture, bool isEvolution = false, bool isBattleLogHeader = false, Action<Texture> cbOnLoaded = null)
	{
		CardMaster instanceForBattle = CardMaster.GetInstanceForBattle();
		CardParameter cardParameterFromId = instanceForBattle.GetCardParameterFromId(cardId);
		ResourcesManager resourcesManager = Toolbox.ResourcesManager;
		string headerName = cardParameterFromId.ResourceCardId.ToString();
		ResourcesManager.AssetLoadPathType assetLoadPathType = ResourcesManager.AssetLoadPathType.UnitHeader;
		ResourcesManager.AssetLoadPathType resourceType = ResourcesManager.AssetLoadPathType.UnitCardMaterial;
		// Followers, and mutation cards whose resource card is of NORMAL character type, use unit
		// headers with "1" appended for evolved and "0" for normal; other cards use other headers
		// with "0". E.g. resource id 100 evolved gives "1001".
		if (isUnit || (CardMaster.IsMutationCardCheck(instanceForBattle.GetCardParameterFromId(cardId).BaseCardId) && instanceForBattle.GetCardParameterFromId(cardParameterFromId.ResourceCardId).CharType == CardBasePrm.CharaType.NORMAL))
		{
			assetLoadPathType = ResourcesManager.AssetLoadPathType.UnitHeader;
			headerName = (isEvolution ? (headerName + "1") : (headerName + "0"));
			resourceType = ResourcesManager.AssetLoadPathType.UnitCardMaterial;
		}
		else
		{
			assetLoadPathType = ResourcesManager.AssetLoadPathType.OtherHeader;
			headerName += "0";
			resourceType = ResourcesManager.AssetLoadPathType.SpellCardMaterial;
		}
		string cardAssetPath = resourcesManager.GetAssetTypePath(cardParameterFromId.ResourceCardId.ToString(), resourceType);
		string logHeaderAssetPath = resourcesManager.GetAssetTypePath(headerName, assetLoadPathType, true);
		if (resourcesManager.IsLoadedAssetBundleAndObjectArrayExist(cardAssetPath))
		{
			Texture texture = resourcesManager.LoadObject<Texture>(logHeaderAssetPath);
			headerUITexture.mainTexture = texture;
			EventExtension.Call(cbOnLoaded, texture);
			return;
		}
		// For non-log headers, a load already pending for the same path is stopped and started
		// again, and its waiting callbacks run before the latest one. A battle-log header request
		// instead joins the pending load.
		List<Action> pendingActions = null;
		if (!isBattleLogHeader && loadHeaderCoroutine.ContainsKey(cardAssetPath))
		{
			Coroutine coroutine = loadHeaderCoroutine[cardAssetPath]._coroutine;
			BattleCoroutine.GetInstance().StopCoroutine(coroutine);
			pendingActions = loadHeaderCoroutine[cardAssetPath]._actions;
			loadHeaderCoroutine.Remove(cardAssetPath);
		}
		Action coroutineAction = delegate
		{
			Texture loadedTexture = resourcesManager.LoadObject<Texture>(logHeaderAssetPath);
			headerUITexture.mainTexture = loadedTexture;
			EventExtension.Call(cbOnLoaded, loadedTexture);
		};
		// A battle-log request for a path that is already loading adds its action to that load and
		// returns.
		if (loadHeaderCoroutine.ContainsKey(cardAssetPath))
		{
			loadHeaderCoroutine[cardAssetPath]._actions.Add(coroutineAction);
			return;
		}
		CoroutineActions coroutineActions = new CoroutineActions(coroutineAction);
		if (pendingActions != null)
		{
			// Actions taken from the stopped load run first, in their original order, before the
			// new one.
			coroutineActions._actions.InsertRange(0, pendingActions);
		}
		// When the bundle finishes, every queued action runs and the path's entry is removed so a
		// later request starts fresh.
		coroutineActions._coroutine = BattleCoroutine.GetInstance().StartCoroutine(resourcesManager.LoadAssetAsync(cardAssetPath, delegate
		{
			foreach (Action action in coroutineActions._actions)
			{
				action();
			}
			loadHeaderCoroutine.Remove(cardAssetPath);
		}));
		Toolbox.ResourcesManager.BattleListAssetPathList.Add(cardAssetPath);
		loadHeaderCoroutine.Add(cardAssetPath, coroutineActions);
	}

	/// <summary>
	/// Loads a class character's header by skin id, always through an async load that does not use
	/// loadHeaderCoroutine; ids below 10 get a leading zero, e.g. skin 3 gives "log_class_03" and
	/// 12 gives "log_class_12".
	/// </summary>
	public static void LoadClassHeaderTexture(int cardId, UITexture headerUITexture, Action<Texture> cbOnLoaded = null)
	{
		ResourcesManager resMgr = Toolbox.ResourcesManager;
		ResourcesManager.AssetLoadPathType resourceType = ResourcesManager.AssetLoadPathType.UnitHeader;
		resourceType = ResourcesManager.AssetLoadPathType.ClassCharaHeader;
		int skin_id = GameMgr.GetIns().GetDataMgr().GetCharaPrmByCharaId(cardId).skin_id;
		string cardNameBgPath = ((skin_id < 10) ? ("log_class_0" + skin_id) : ("log_class_" + skin_id));
		string cardAssetName = resMgr.GetAssetTypePath(cardNameBgPath, resourceType);
		BattleCoroutine.GetInstance().StartCoroutine(resMgr.LoadAssetAsync(cardAssetName, delegate
		{
			Texture texture = resMgr.LoadObject<Texture>(resMgr.GetAssetTypePath(cardNameBgPath, resourceType, true));
			headerUITexture.mainTexture = texture;
			EventExtension.Call(cbOnLoaded, texture);
			Toolbox.ResourcesManager.BattleListAssetPathList.Add(cardAssetName);
		}));
	}

	/// <summary>
	/// Switches between left and right anchoring. On the right the x offset is linear in scale:
	/// offsetMin = -0.222 + 0.3633333 × 0.4 ≈ -0.0767, so scale 0.4 gives RIGHT_REL_OFFSET_MIN
	/// (-0.222) and scale 1 gives RIGHT_REL_OFFSET (-0.44).
	/// </summary>
	public void SetScreenPosition(bool right)
	{
		UIAnchor anchor = base.transform.Find("AnchorL").GetComponent<UIAnchor>();
		if ((bool)anchor)
		{
			if (right)
			{
				float slope = -0.3633333f;
				float offsetMin = RIGHT_REL_OFFSET_MIN - slope * MIN_SCALE;
				anchor.relativeOffset.x = slope * base.transform.localScale.x + offsetMin;
			}
			else
			{
				anchor.relativeOffset.x = 0f;
			}
			anchor.side = ((!right) ? UIAnchor.Side.TopLeft : UIAnchor.Side.TopRight);
			anchor.enabled = true;
		}
	}

	/// <summary>
	/// Replaces this panel's UIAnchor with a 1×1 UIWidget whose top is anchored to the parent's
	/// lowest visible widget, so this panel stacks under its parent.
	/// </summary>
	private void SetParent(DetailPanelControl parent)
	{
		_parentPanel = parent;
		GameObject anchorObject = base.transform.Find("AnchorL").gameObject;
		UIAnchor anchor = anchorObject.GetComponent<UIAnchor>();
		if ((bool)anchor)
		{
			UnityEngine.Object.Destroy(anchor);
		}
		UIWidget anchorWidget = NGUITools.AddMissingComponent<UIWidget>(anchorObject);
		anchorWidget.height = 1;
		anchorWidget.width = 1;
		UIWidget lastBottomWidget = _parentPanel.GetLastBottomWidget();
		anchorWidget.topAnchor.target = lastBottomWidget.transform;
		anchorWidget.topAnchor.absolute = 1;
	}

	/// <summary>
	/// Lowest visible part of the panel, checked from the bottom up: buff panel, non-follower
	/// background, evo background, then follower background.
	/// </summary>
	private UIWidget GetLastBottomWidget()
	{
		if (_buffPanelSprite.gameObject.activeInHierarchy)
		{
			return _buffPanelSprite;
		}
		if (_nonFollowerPanel._bg.gameObject.activeInHierarchy)
		{
			return _nonFollowerPanel._bg;
		}
		if (_followerEvoPanel._bg.gameObject.activeInHierarchy)
		{
			return _followerEvoPanel._bg;
		}
		return _followerPanel._bg;
	}

	/// <summary>
	/// Re-targets the anchor only when the parent's lowest widget has changed, and copies the
	/// parent's AnchorL x so the stack stays aligned.
	/// </summary>
	private void UpdateParentAnchor()
	{
		if ((bool)_parentPanel)
		{
			GameObject anchorObject = base.transform.Find("AnchorL").gameObject;
			UIWidget anchorWidget = NGUITools.AddMissingComponent<UIWidget>(anchorObject);
			UIWidget lastBottomWidget = _parentPanel.GetLastBottomWidget();
			if (lastBottomWidget != anchorWidget.topAnchor.target)
			{
				anchorWidget.height = 1;
				anchorWidget.width = 1;
				anchorWidget.topAnchor.target = lastBottomWidget.transform;
				anchorWidget.ResetAndUpdateAnchors();
				anchorWidget.topAnchor.absolute = 0;
				anchorWidget.topAnchor.relative = 0f;
				Vector3 localPosition = anchorObject.transform.localPosition;
				localPosition.x = _parentPanel.transform.Find("AnchorL").localPosition.x;
				anchorObject.transform.localPosition = localPosition;
			}
		}
	}

	/// <summary>
	/// Scales this panel and every later one by percent / 100 and derives the anchor offsets from
	/// the scale. The y pixel offset is 106.666664 × scale − 72.666666, giving -30 at MIN_SCALE and
	/// 34 at scale 1; e.g. 80 percent gives about 12.67. Top-right panels get the same x offset as
	/// SetScreenPosition.
	/// </summary>
	public void SetSize(float percent)
	{
		float scale = percent / 100f;
		base.transform.localScale = new Vector3(scale, scale, scale);
		UIAnchor anchor = base.transform.Find("AnchorL").GetComponent<UIAnchor>();
		if ((bool)anchor)
		{
			if (anchor.side == UIAnchor.Side.TopRight)
			{
				float slope = -0.3633333f;
				float offsetMin = RIGHT_REL_OFFSET_MIN - slope * MIN_SCALE;
				anchor.relativeOffset.x = slope * base.transform.localScale.x + offsetMin;
			}
			anchor.relativeOffset.y = 0f;
			float pixelSlope = 106.666664f;
			float pixelOffsetMin = TOP_PIXEL_OFFSET_MIN - pixelSlope * MIN_SCALE;
			anchor.pixelOffset.y = pixelSlope * scale + pixelOffsetMin;
			anchor.enabled = true;
		}
		if ((bool)_nextPanel)
		{
			_nextPanel.SetSize(percent);
		}
	}

	/// <summary>
	/// One pending header load and the actions waiting on it; _coroutine is assigned after
	/// construction, once the load starts.
	/// </summary>
	private class CoroutineActions
	{
		public Coroutine _coroutine;

		public List<Action> _actions;

		public CoroutineActions(Action action)
		{
			_coroutine = null;
			_actions = new List<Action> { action };
		}
	}

	/// <summary>
	/// Stacks items downward from a start offset with a 3-unit margin above and below each. From 0,
	/// AddAndGetCenterOffset(47) returns -26.5 and moves the cursor to -53 with Height 53;
	/// AddAndGetTopOffset(44) then returns -56 and brings Height to 103.
	/// </summary>
	private struct ItemCursor
	{
		private const float ITEM_MARGIN = 3f;

		private float _offset;

		public float Height { get; private set; }

		public ItemCursor(float offset)
		{
			// Clears the struct first so the auto-property can be assigned inside the constructor.
			this = default(ItemCursor);
			_offset = offset;
			Height = 0f;
		}

		public float AddAndGetCenterOffset(float height)
		{
			float centerOffset = _offset - ITEM_MARGIN - height / 2f;
			float step = ITEM_MARGIN * 2f + height;
			_offset -= step;
			Height += step;
			return centerOffset;
		}

		public float AddAndGetTopOffset(float height)
		{
			float topOffset = _offset - ITEM_MARGIN;
			float step = ITEM_MARGIN * 2f + height;
			_offset -= step;
			Height += step;
			return topOffset;
		}
	}

	/// <summary>
	/// Where a show comes from; it sets the offset in GetShowPos, which buttons
	/// EvolutionConfigSetup offers, whether buffs are listed and which header is loaded.
	/// </summary>
	public enum ShowRequest
	{
		NORMAL,
		MULLIGAN,
		EVOLUTION_SELECT,
		BATTLELOG,
		DESTROYLOG,
		CHOICE,
		BUFF_DETAIL,
		DECK_SUMMON_CARD_LIST
	}
}
