/*
 * Shows an enlarged detail panel for one card and drives everything done from it. Initialize must
 * run first: it builds one 3D card model each for the unit, spell and field types under
 * CardTexture and wires all input handlers. ShowCardDetail then calls SetCardDetail, which loads
 * the card into CardData and refreshes the model's materials, labels, text panes, buttons and
 * related-card list before OpenCardAnimation scales the model in. Related-card paging, voice
 * playback, the full-screen view, favorites, crafting, liquefying and premium conversion all read
 * CardData. They share the flags isDetailOn, IsAnimationPlaying and isAnimation, which block input
 * while a tween or effect sequence runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Cute;
using Wizard;
using Wizard.Battle.Model;
using Wizard.Battle.View;
using Zenvalor;

public partial class CardDetailUI : UIBase {
	/// <summary>
	/// Target local scale of the shown card model in OpenCardAnimation; AttachShadow and
	/// AttachCardInfo scale their children by 1/90 so they keep their own size under it.
	/// </summary>
	private static readonly float kCARD_SCALE = 90f;
	/// <summary>
	/// Local z the card model settles at after opening and after leaving the full-screen view; the
	/// shadow and info overlays sit one unit further, at -5.
	/// </summary>
	private static readonly float kCARD_POS_Z = -4f;
	/// <summary>
	/// Scale tweened onto the full-screen copy of the card in OnOpenCardViewMode.
	/// </summary>
	private readonly UnityEngine.Vector3 CardViewScale = new UnityEngine.Vector3(110f, 110f, 1f);

	/// <summary>
	/// Instances of the unit, spell and field card prefabs, created once in InitializeCardObject;
	/// UpdateCardImage keeps only the one matching CardData active. ViewCardObject is the extra
	/// copy made for the full-screen view and destroyed by RemoveCardViewMode.
	/// </summary>
	private UnityEngine.GameObject UnitCardObject;
	private UnityEngine.GameObject SpellCardObject;
	private UnityEngine.GameObject FieldCardObject;
	private UnityEngine.GameObject ViewCardObject;

	/// <summary>
	/// Cost, attack, life and name labels found inside the decoration prefabs attached in
	/// InitializeCardDecoration; the spell and field models carry only cost and name.
	/// </summary>
	private UILabel UnitCost;
	private UILabel UnitAtk;
	private UILabel UnitLife;
	private UILabel UnitName;
	private UILabel SpellCost;
	private UILabel SpellName;
	private UILabel FieldCost;
	private UILabel FieldName;

	/// <summary>
	/// Box colliders added in InitializeCardObject so the models receive click and drag events;
	/// OnAnimationOver resets all three to 3.6 by 5.5 after each tween.
	/// </summary>
	private UnityEngine.BoxCollider UnitCardCollider;
	private UnityEngine.BoxCollider SpellCardCollider;
	private UnityEngine.BoxCollider FieldCardCollider;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject DarkPanel;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject Frame;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject CardTexture;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject CardNum;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject CardText;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject CardViewBG;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject CardShadow;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject UnitCardStatusObj;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject UnitCardIntroductionObj;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject SettingCardStatusObj;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject SettingCardIntroductionObj;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject SpellCardStatusObj;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject SpellCardIntroductionObj;

	[UnityEngine.SerializeField]
	private UIScrollView UnitCardTextScrollView;
	[UnityEngine.SerializeField]
	private UIScrollView SpellCardTextScrollView;
	[UnityEngine.SerializeField]
	private UIScrollView SettingCardTextScrollView;

	[UnityEngine.SerializeField]
	private UILabel UnitCardSkill;
	[UnityEngine.SerializeField]
	private UILabel UnitCardEvoSkill;
	[UnityEngine.SerializeField]
	private UILabel UnitCardAtkRight;
	[UnityEngine.SerializeField]
	private UILabel UnitCardLifeRight;
	[UnityEngine.SerializeField]
	private UILabel UnitCardEvoAtkRight;
	[UnityEngine.SerializeField]
	private UILabel UnitCardEvoLifeRight;
	[UnityEngine.SerializeField]
	private UILabel UnitCardIntroduction;
	[UnityEngine.SerializeField]
	private UILabel SpellCardSkill;
	[UnityEngine.SerializeField]
	private UILabel SpellCardIntroduction;
	[UnityEngine.SerializeField]
	private UILabel SettingCardSkill;
	[UnityEngine.SerializeField]
	private UILabel SettingCardIntroduction;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject ReturnButton;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject CardIntroductionButton;
	[UnityEngine.SerializeField]
	private UIButton _favoriteButton;
	[UnityEngine.SerializeField]
	private UIButton _voiceButton;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject CardEvolButton;
	[UnityEngine.SerializeField]
	private UIButton _premiumCardConversionButton;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject RelationWrapperObj;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject RelationCardButton;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject RightButton;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject LeftButton;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject RelationBackButton;

	[UnityEngine.SerializeField]
	private UILabel DialogTitleLabel;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject RelationBottom;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject RelationNextPageBtn;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject RelationBackPageBtn; 
	[UnityEngine.SerializeField]
	private UILabel RelationDes;

	[UnityEngine.SerializeField]
	private UILabel _cardNumLabel;
	[UnityEngine.SerializeField]
	private UILabel _nameValueLabel;
	[UnityEngine.SerializeField]
	private UILabel _classValueLabel;
	[UnityEngine.SerializeField]
	private UILabel _typeValueLabel;
	[UnityEngine.SerializeField]
	private UILabel _redEtherHaveValueLabel;
	[UnityEngine.SerializeField]
	private UILabel _evolutionButtonLabel;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject _cardVoiceLabelRoot;
	[UnityEngine.SerializeField]
	private UILabel _cardVoiceValueLabel;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject _cardSetLabelRoot;
	[UnityEngine.SerializeField]
	private UILabel _cardSetValueLabel;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject RedEtherFrame;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject RedEtherIcon;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject QuestionMark;

	[UnityEngine.SerializeField]
	private UIButton _blankColliderButton;

	[UnityEngine.SerializeField]
	private TextLineCreater _cardSkillTextLineCreater = null;
	[UnityEngine.SerializeField]
	private TextLineCreater _cardEvoSkillTextLineCreater = null;
	[UnityEngine.SerializeField]
	private TextLineCreater _cardSpellTextLineCreater = null;
	[UnityEngine.SerializeField]
	private TextLineCreater _cardAmuletTextLineCreater = null;

	/// <summary>
	/// Parameters of the card currently on screen. During related-card paging this is the related
	/// card, while _originalCardId keeps the card that was opened.
	/// </summary>
	public CardParameter CardData { get; private set; }

	/// <summary>
	/// _assetPathList holds the evolution effect asset and is released on close and destroy;
	/// _assetTokenPathList holds the materials of related cards and is released before each new
	/// related card loads.
	/// </summary>
	private List<string> _assetPathList = new List<string>();
	private List<string> _assetTokenPathList = new List<string>();
	/// <summary>
	/// Layer applied to this object and the card models; replaced by Initialize and SetToLayer.
	/// </summary>
	private int LayerDetail = 14;
	/// <summary>
	/// Particle colors for liquefy and craft, passed to PlayCardLiquefyEffect and
	/// PlayCardCreateEffect.
	/// </summary>
	private Color CARD_LIQUEFY_PARTICLE_COLOR = new Color(1f, 0.2509804f, 0.2509804f);
	private Color CARD_CREATE_PARTICLE_COLOR = new Color(1f, 0.2509804f, 0.2509804f);
	/// <summary>
	/// Particle color passed to PlayCardCreateEffect for premium conversion.
	/// </summary>
	private Color PREMIUM_CARD_CONVERSION_PARTICLE_COLOR = new Color(0x2a / 255f, 0x60 / 255f, 0x8e / 255f);
	/// <summary>
	/// Added to both ends of the liquefy particle path, shifting it by -1 on z.
	/// </summary>
	private Vector3 CARD_DESTROY_PARTICLE_OFFSET = new Vector3(0f, 0f, -1f);

	/// <summary>
	/// True while the ability text is shown, false while the flavor text is shown; SetCardDetail
	/// resets it to true.
	/// </summary>
	private bool _isShowCardAblityText = true;
	/// <summary>
	/// Position in _relationCardIds of the related card on screen. _isButtonRelationIndex is true
	/// only while a page button runs OnPushRightButton, which then skips the wrap back to the first
	/// card.
	/// </summary>
	private int _relationIndex;
	private bool _isButtonRelationIndex;
	/// <summary>
	/// _relationCardIds lists the related cards in display order. _relationCardParentDict maps each
	/// parsed card id to the related ids found in its skill data and is read only when sorting.
	/// </summary>
	private List<int> _relationCardIds = new List<int>();
	private Dictionary<int, List<int>> _relationCardParentDict = new Dictionary<int, List<int>>();
	private GameObject _relationCardBaseGameObject;
	/// <summary>
	/// Related ids whose decimal text starts with this prefix are not listed, though their own
	/// skill data is still parsed for further ids.
	/// </summary>
	private static readonly string RELATION_CARD_DISABLE_CARD_ID_HEADER = "80";
	/// <summary>
	/// Cards for which UpdateRelation hides the related-card button and builds no list.
	/// </summary>
	private static readonly int[] RELATION_CARD_BUTTON_DISABLE_CARD_IDS = {
		810014010,
		810034010,
	};
	public GameObject CardBaseGameObject;
	/// <summary>
	/// True from ShowCardDetail until CloseDefault or OnDisable; while true, another ShowCardDetail
	/// call closes the panel instead of opening a card.
	/// </summary>
	private bool isDetailOn = false;
	private ParticleSystem _evolEffect = null;

	/// <summary>
	/// Set before each tween of the card model and cleared by OnAnimationOver; while set, opening,
	/// closing, swiping and related-card paging are ignored.
	/// </summary>
	private bool IsAnimationPlaying = false;

	/// <summary>
	/// _craftDialog blocks swipes while open; _keyWordDialog is closed by Hide and OnDestroy;
	/// _dialogForClose is the dialog made by ShowCardDetail(int) and destroyed by
	/// DestroyDialogObject.
	/// </summary>
	private DialogBase _craftDialog = null;
	private DialogBase _keyWordDialog = null;
	private DialogBase _dialogForClose;

	/// <summary>
	/// True while the full-screen copy of the card exists; gates CloseDefault, pinch detection and
	/// the OnDisable cleanup.
	/// </summary>
	private bool isCardViewMode = false;
	/// <summary>
	/// Shaders looked up by name the first time they are needed and shared by all instances of this
	/// panel.
	/// </summary>
	private static Shader _normalShader = null;
	private static Shader _premiumShader = null;
	private static Shader _ntRedShader = null;
	/// <summary>
	/// Set while a craft, liquefy or premium conversion sequence runs; CloseDefault, CreateDialog,
	/// the full-screen view and conversion clicks are ignored meanwhile.
	/// </summary>
	private bool isAnimation = false;
	/// <summary>
	/// Copy of the card art material owned by this panel; destroyed before it is replaced and in
	/// OnDestroy.
	/// </summary>
	private Material _cardMaterial = null;
	private static readonly Vector3 KEYWORD_DIALOG_BACK_VIEW_POSITION = new Vector3(0f, 0f, -5f);

	private int _originalCardId; //リレーションなどで別カードを自分自身に操作しているときに、もとのカードIDを保持する
	private CardMaster.CardMasterId _cardMasterId;
	/// <summary>
	/// Every UIButton below this object, inactive ones included, collected at the end of Initialize
	/// for SetEnableButtons.
	/// </summary>
	private UIButton[] _enableButtonList;

	/// <summary>
	/// Callbacks for the owning screen: sale, craft, close, swipe direction, last copy liquefied,
	/// favorite change, premium conversion and first copy crafted.
	/// </summary>
	public Action<int> OnCardSellId;
	public Action OnCardBuy;
	public Action OnClose;
	public Action<Vector2> OnDragCard;
	public Action<CardParameter> OnLiquefyAllCard;
	public Action OnChangeCardFavoriteState;
	public Action<CardParameter> OnConvertedPremiumCard;
	public Action OnCreateFirstCard;

	/// <summary>
	/// When set, possession counts come from this object instead of DataMgr.
	/// </summary>
	private IFormatBehavior _formatBehaviorForCardPoolChange;

	/// <summary>
	/// Invoked by SetCardDetail outside the related-card view; SetDisableArrowButton replaces it.
	/// </summary>
	public Action OnDetailCardUpdate { get; set; }

	public Action OnCardNumChange { get; set; }

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject cvObj;
	/// <summary>
	/// Widget components taken from the serialized objects in Awake; illustrateWidget shows the
	/// card art when the full-screen copy is pinched or dragged.
	/// </summary>
	private ZenvalorCVandIllustrator cvWidget;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject noticeObj;
	private ZenvalorNoticeWidget noticeWidget;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject illustrateObj;
	private ZenvalorDetailIllustrate illustrateWidget;
	/// <summary>
	/// True while the illustrate widget is open; cleared by OnExitDetailIllustrate.
	/// </summary>
	private bool isDetailShowing = false;
	UITexture texture;

	/// <summary>
	/// Set by ShowCardDetail(int). It blocks the full-screen view and lets the keyword dialog be
	/// re-layered in any scene.
	/// </summary>
	private bool isExternalUI = false;

	/// <summary>
	/// When true, UpdateCardNum reads counts from the data instead of from the list item the card
	/// came from.
	/// </summary>
	private bool _isOwnCardNum = false;

	/// <summary>
	/// Crafting needs enough red ether, a non-foil card, and either fewer than three copies
	/// counting spot cards or no regular copies. Owning no regular copies but three spot copies
	/// gives 3 &lt; 3 false and 0 == 0 true, so crafting is allowed.
	/// </summary>
	private bool IsAbleToCraft {
		get {
			int creatingEtherCount = CardData.UseRedEther;
			return (PlayerStaticData.UserRedEtherCount >= creatingEtherCount) &&
				!CardData.IsFoil &&
				(GetPossessionCardNum(true) < 3 || GetPossessionCardNum(false) == 0);
		}
	}

	/// <summary>
	/// Ether check alone; the create action uses it to choose between the confirm dialog and the
	/// ether jump tips.
	/// </summary>
	private bool IsHasEnoughEther {
		get {
			int creatingEtherCount = CardData.UseRedEther;
			return (PlayerStaticData.UserRedEtherCount >= creatingEtherCount);
		}
	}

	/// <summary>
	/// Non-foil and fewer than three regular copies, spot cards not counted.
	/// </summary>
	private bool IsAbleToCraftNew {
		get {
			return !CardData.IsFoil && GetPossessionCardNum(false) < 3;
		}
	}

	/// <summary>
	/// Liquefying needs at least one regular copy.
	/// </summary>
	private bool IsAbleToDestruct {
		get {
			int possessionCardNum = GetPossessionCardNum(false);
			return possessionCardNum > 0;
		}
	}

	/// <summary>
	/// Set by the owner; UpdateButtonState shows the flavor text button only when this is true.
	/// </summary>
	public bool IsShowFlavorTextButton { get; set; }

	public bool IsShowFavoriteButton { get; set; }

	#region Voice
	/// <summary>
	/// SkillOption segments containing any of these keys are skipped by ParseIds, so ids inside
	/// effect, sound and voice settings don't count as related cards.
	/// </summary>
	private readonly List<string> RELATION_CARD_SKILLOPTION_EXCLUDED_OPTIONS = new List<string>() {
		"effect_path", // エフェクト
		"se_path", // 効果音
		"skill_voice" // ボイス
	};
	/// <summary>
	/// Characters that split SkillOption into segments for that check.
	/// </summary>
	private readonly char[] RELATION_CARD_SKILLOPTION_SEPARATORS = new char[] { '(', ')' };
	private const string ACC_CARD_ID_GROUP = "ACC_CARD_ID";
	/// <summary>
	/// Captures the digits after card_id= when they start with 80; CardVoiceData adds the play
	/// voices of each captured card.
	/// </summary>
	private const string ACC_CARD_ID_REGEX = "card_id=(?<" + ACC_CARD_ID_GROUP + @">80\d*)";

	/// <summary>
	/// Builds the ordered voice id lists the voice button cycles through for one card, one before
	/// and one after evolution. They combine the card's own voice groups, attached-skill voices and
	/// play voices of cards named in its skill option, then drop ids on the master ignore list.
	/// </summary>
	private class CardVoiceData {
		public readonly string MainVoiceId;
		public readonly List<string> _voiceListBeforeEvo;
		public readonly List<string> _voiceListAfterEvo;

		/// <summary>
		/// Main voice ids of cards named by card_id= in the skill option; CardVoiceManager loads
		/// and unloads them together with the card's own main voice.
		/// </summary>
		public readonly List<string> _acceleratedVoiceIdList = new List<string>();

		private CardMaster.CardMasterId _cardMasterId;
		/// <summary>
		/// Voice groups whose ids hold two variants joined by '|'. They are collected during the
		/// pre-evolution calls and prepended to later calls that pass normalVoiceList, so the
		/// second variant lands in that list.
		/// </summary>
		private List<VoiceDictionary> _splitVoiceList;

		/// <summary>
		/// Pre-evolution order: play, attack and destroy voices, skill voices, attached-skill
		/// voices unless the attachment is marked is_evolve, then play voices of accelerated cards.
		/// Post-evolution order: evolve, evolved attack and destroy, evolved skill voices, then
		/// attached-skill voices marked is_evolve.
		/// </summary>
		public CardVoiceData(CardParameter cardParam, CardMaster.CardMasterId cardMasterId) {
			_cardMasterId = cardMasterId;
			var voiceDic = new VoiceDictionaries(cardParam.CardId, _cardMasterId);
			MainVoiceId = voiceDic.VoiceId;

			var tempVoiceList = new List<string>();

			var playerVoices = voiceDic.GetNormalPlayVoices();
			tempVoiceList.AddRange(playerVoices);
			tempVoiceList.AddRange(voiceDic.atkVoices.GetAllVoiceList());
			tempVoiceList.AddRange(voiceDic.destroyVoices.GetAllVoiceList());
			// No normal list is passed here, so split ids contribute their first variant.
			AddVoiceList(tempVoiceList, voiceDic.skillVoices);

			//アタッチスキルによって、ボイスが追加される場合あり
			var skillOption = new SkillOptionValue(cardParam.SkillOption);
			// An attach-skill option may name a voice; it becomes one more group in
			// attachSkillVoices.
			var attachSkillOption = skillOption.GetOption(SkillFilterCreator.ContentKeyword.skill);
			if (!string.IsNullOrEmpty(attachSkillOption))
			{
				var attachOption = new Skill_attach_skill.AttachOptionInfo(attachSkillOption);
				if (attachOption.Voice != string.Empty)
				{
					var attachSkillVoice = new VoiceDictionary(attachOption.Voice);
					voiceDic.attachSkillVoices.Add(attachSkillVoice);
				}
			}

			//アタッチスキル（無属性以外）のボイスは進化前にも流す
			var isEvolveAttach = skillOption.GetOption(SkillFilterCreator.ContentKeyword.is_evolve, "false") == "true";
			// is_evolve defaults to false, so attached-skill voices go to the pre-evolution list
			// unless the option says true.
			if (voiceDic.attachSkillVoices.Count > 0 && !isEvolveAttach)
			{
				// Passing the target list as normalVoiceList makes split ids contribute their
				// second variant and prepends the split groups already collected.
				AddVoiceList(tempVoiceList, voiceDic.attachSkillVoices, tempVoiceList);
			}

			//加速による対象カード
			var options = new Regex(ACC_CARD_ID_REGEX).Matches(cardParam.SkillOption);
			_acceleratedVoiceIdList.Clear();
			for (var i = 0; i < options.Count; i++) {
				var voiceDicTmp = new VoiceDictionaries(int.Parse(options[i].Groups[ACC_CARD_ID_GROUP].Value), _cardMasterId);
				tempVoiceList.AddRange(voiceDicTmp.playVoices.GetAllVoiceList());
				var voiceId = voiceDicTmp.VoiceId;
				if (!string.IsNullOrEmpty(voiceId)) {
					_acceleratedVoiceIdList.Add(voiceId);
				}
			}

			_voiceListBeforeEvo = GetPlayableVoiceList(tempVoiceList);

			var tempEvoVoiceList = new List<string>();

			tempEvoVoiceList.AddRange(voiceDic.evoVoices.GetAllVoiceList());
			tempEvoVoiceList.AddRange(voiceDic.evoAtkVoices.GetAllVoiceList());
			tempEvoVoiceList.AddRange(voiceDic.evoDestroyVoices.GetAllVoiceList());
			
			// Passing the pre-evolution list skips evolved skill voices already heard before
			// evolution and takes the second variant of split ids.
			AddVoiceList(tempEvoVoiceList, voiceDic.evoSkillVoices, tempVoiceList);
			//アタッチスキル（無属性以外）のボイスは進化後に流す
			if (voiceDic.attachSkillVoices.Count > 0 && isEvolveAttach)
			{
				// Attachments marked is_evolve go to the evolved list instead.
				AddVoiceList(tempEvoVoiceList, voiceDic.attachSkillVoices, tempEvoVoiceList);
			}

			_voiceListAfterEvo = GetPlayableVoiceList(tempEvoVoiceList);
		}

		//再生しないボイスは除外
		private List<string> GetPlayableVoiceList(List<string> voiceList) {
			// Keeps order and duplicates; only ids on CardDetailVoiceIgnoreList are dropped.
			var result = new List<string>();
			for (var i = 0; i < voiceList.Count; i++) {
				if (!Data.Master.CardDetailVoiceIgnoreList.Contains(voiceList[i])) {
					result.Add(voiceList[i]);
				}
			}
			return result;
		}

		/// <summary>
		/// Appends the ids of each voice group to tempVoiceList, skipping ids that contain "none"
		/// and ids already present. An id with '|' records its group in _splitVoiceList and, when
		/// it splits into exactly two parts, adds part 0 without normalVoiceList or part 1 with it,
		/// so "a|b" gives "a" first and "b" later. Plain ids are added unless normalVoiceList
		/// already holds them.
		/// </summary>
		private void AddVoiceList(List<string> tempVoiceList, List<VoiceDictionary> voices, List<string> normalVoiceList = null) {
			// With a normal list, the split groups collected so far are processed first: they
			// replace voices when it is null, otherwise they are inserted at its front.
			if ((_splitVoiceList != null) && (normalVoiceList != null)) {
				if (voices == null)
				{
					voices = _splitVoiceList;
				}
				else
				{
					// Walking backwards while inserting at 0 keeps their order: [x, y] gives [x,
					// y, ...].
					for (var i = _splitVoiceList.Count - 1; i >= 0; i--)
					{
						voices.Insert(0, _splitVoiceList[i]);
					}
				}
			}

			if ((voices != null) && (voices.Count > 0)) {
				for (var i = 0; i < voices.Count; i++) {
					var voiceArr = voices[i].GetAllVoiceList();

					for (var j = 0; j < voiceArr.Length; j++) {
						var voiceTmp = voiceArr[j];

						if (!voiceTmp.Contains("none") && !tempVoiceList.Contains(voiceTmp)) {
							if (voiceTmp.Contains('|')) {
								if (_splitVoiceList == null)
								{
									_splitVoiceList = new List<VoiceDictionary>();
									_splitVoiceList.Add(voices[i]);
								}
								else if (!_splitVoiceList.Contains(voices[i]))
								{
									_splitVoiceList.Add(voices[i]);
								}

								var splitVoice = voiceTmp.Split(new char[] { '|' });
								// Ids with more than one '|' record their group but add nothing.
								if (splitVoice.Length == 2)
								{
									var voiceTmp2 = (normalVoiceList != null) ? splitVoice[1] : splitVoice[0];
									tempVoiceList.Add(voiceTmp2);
								}
							}
							else if (normalVoiceList == null)
							{
								tempVoiceList.Add(voiceTmp);
							}
							else if (!normalVoiceList.Contains(voiceTmp))
							{
								tempVoiceList.Add(voiceTmp);
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Plays a card's voices one per call in list order and keeps only the needed voice assets
	/// loaded. It remembers the card id, evolution state and position of the last call, so repeated
	/// calls on the same card advance while a new card reloads assets.
	/// </summary>
	public class CardVoiceManager
	{
		private List<string> _loadVoiceIdList = new List<string>();
		private List<string> _unloadVoiceIdList = new List<string>();
		/// <summary>
		/// Every voice id this manager has requested and not yet unloaded; UnloadAll releases them.
		/// </summary>
		private readonly List<string> _loadedVoiceIdList = new List<string>();

		private int _cardId;
		private bool _isPlayEvoVoice;
		private CardVoiceData _voiceData;
		private int _playIndex;
		private List<string> _playVoiceList;

		private const string VOICE_DATA_PREFIX = "vo_";

		/// <summary>
		/// Same card and same evolution state advances the index with wrap (with 3 voices, index 2
		/// goes to 0); same card in the other state restarts at 0 in the other list; a new card
		/// builds a fresh CardVoiceData, stops playback and plays only after its assets load. The
		/// voice button that calls this is shown only when the list for the current state is
		/// non-empty.
		/// </summary>
		public void SequentiallyPlay(CardParameter cardParam, bool isPlayEvoVoice, CardMaster.CardMasterId cardMasterId = CardMaster.CardMasterId.Default) {
			var cardId = cardParam.CardId;

			if (cardId == _cardId) {
				if (isPlayEvoVoice != _isPlayEvoVoice)
				{
					_isPlayEvoVoice = isPlayEvoVoice;
					_playIndex = 0;
					_playVoiceList = isPlayEvoVoice ? _voiceData._voiceListAfterEvo : _voiceData._voiceListBeforeEvo;
				}
				else
				{
					_playIndex = (_playIndex + 1) % _playVoiceList.Count;
				}
				Stop();
				Play();
			} else {
				_cardId = cardId;
				_isPlayEvoVoice = isPlayEvoVoice;

				var oldData = _voiceData;
				_voiceData = new CardVoiceData(cardParam, cardMasterId);

				_playIndex = 0;
				_playVoiceList = isPlayEvoVoice ? _voiceData._voiceListAfterEvo : _voiceData._voiceListBeforeEvo;

				// The value StopVoiceAll returns becomes the delay before the previous card's
				// voices are unloaded.
				var unloadWaitTime = Stop();

				LoadAndUnload(_voiceData, oldData, unloadWaitTime, () => { Play();});
			}
		}

		/// <summary>
		/// Asset names are the voice id with the vo_ prefix.
		/// </summary>
		private void Play() {
			GameMgr.GetIns().GetSoundMgr().PlayVoiceScenario(VOICE_DATA_PREFIX + _playVoiceList[_playIndex], 0.5f);
		}
		public float Stop() {
			return GameMgr.GetIns().GetSoundMgr().StopVoiceAll(0.5f);
		}

		/// <summary>
		/// Loads the main and accelerated voices of loadData and unloads those of unloadData,
		/// skipping ids in both so shared assets stay loaded: load {A, B} and unload {A, C} become
		/// load B and unload C. onFinishLoad runs at once when nothing needs loading, otherwise
		/// after the last load callback, counted by loadedCount. Unloads wait unloadWaitTime on a
		/// UIManager coroutine.
		/// </summary>
		private void LoadAndUnload(CardVoiceData loadData, CardVoiceData unloadData, float unloadWaitTime = 0f, Action onFinishLoad = null)
		{
			_loadVoiceIdList.Clear();

			if (loadData != null)
			{
				_loadVoiceIdList.Add(loadData.MainVoiceId);
				_loadVoiceIdList.AddRange(loadData._acceleratedVoiceIdList);
				_loadVoiceIdList = _loadVoiceIdList.Distinct().ToList();
			}

			_unloadVoiceIdList.Clear();

			if (unloadData != null)
			{
				_unloadVoiceIdList.Add(unloadData.MainVoiceId);
				_unloadVoiceIdList.AddRange(unloadData._acceleratedVoiceIdList);
				_unloadVoiceIdList = _unloadVoiceIdList.Distinct().ToList();
			}

			var commonVoiceIds = _loadVoiceIdList.Intersect(_unloadVoiceIdList).ToList();
			if (commonVoiceIds.Count > 0)
			{
				//共用のものはロード*アンロードをスキップ
				_loadVoiceIdList = _loadVoiceIdList.Except(commonVoiceIds).ToList();
				_unloadVoiceIdList = _unloadVoiceIdList.Except(commonVoiceIds).ToList();
			}

			var soundMgr = GameMgr.GetIns().GetSoundMgr();

			var loadTargetCount = _loadVoiceIdList.Count;

			if (loadTargetCount <= 0)
			{
				onFinishLoad.Call();
			}
			else
			{
				var loadedCount = 0;
				for (var i = 0; i < loadTargetCount; i++)
				{
					var loadId = _loadVoiceIdList[i];
					soundMgr.LoadVoice(VOICE_DATA_PREFIX + loadId, () => {
						loadedCount++;
						if (loadedCount == loadTargetCount)
						{
							onFinishLoad.Call();
						}
					});
				}
				// Ids are recorded as loaded when the requests are issued, before their callbacks
				// arrive.
				_loadedVoiceIdList.AddRange(_loadVoiceIdList);
			}

			for (var i = 0; i < _unloadVoiceIdList.Count; i++)
			{
				var unloadId = _unloadVoiceIdList[i];
				UIManager.GetInstance().StartCoroutine(Timer.DelayMethod(unloadWaitTime, () => soundMgr.UnloadVoice(VOICE_DATA_PREFIX + unloadId)));
				_loadedVoiceIdList.Remove(unloadId);
			}
		}

		/// <summary>
		/// Schedules unloading of every recorded id after unloadWaitTime and forgets them at once.
		/// </summary>
		public void UnloadAll(float unloadWaitTime = 0f)
		{
			var soundMgr = GameMgr.GetIns().GetSoundMgr();
			for (var i = 0; i < _loadedVoiceIdList.Count; i++)
			{
				var unloadId = _loadedVoiceIdList[i];
				UIManager.GetInstance().StartCoroutine(Timer.DelayMethod(unloadWaitTime, () => soundMgr.UnloadVoice(VOICE_DATA_PREFIX + unloadId)));
			}
			_loadedVoiceIdList.Clear();
		}
	}
	
	/// <summary>
	/// One manager per panel, kept across cards so stepping through voices continues while the same
	/// card stays open.
	/// </summary>
	private CardVoiceManager _cardVoiceManager = new CardVoiceManager();
	#endregion

	/// <summary>
	/// Copies of the frame and class icon materials made only for red rendering of banned or
	/// limited cards; UpdateCardImage destroys the previous copies first.
	/// </summary>
	private UnityEngine.Material _frameMaterial = null;
	private UnityEngine.Material _iconMaterial = null;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject CardInfo;
	/// <summary>
	/// Set from the list item in deck scenes or by ShowCardDetail(int). Either flag draws the card
	/// red, shows the info overlay, hides the shadow and blocks the full-screen view.
	/// </summary>
	private bool _isBanCard = false;
	private bool _isLimitNum = false;

	/// <summary>
	/// Whether the evolved side is shown; toggled by the evolution button and reset by
	/// SetCardDetail.
	/// </summary>
	private bool _isEvolCard = false;
	bool _isFavorite = false;

	/// <summary>
	/// False while a related card loads; blocks card taps, the keyword dialog and the full-screen
	/// view.
	/// </summary>
	private bool _isAbleTapDialogObject = true;
	/// <summary>
	/// Set after the ability text was shown so the next switch to flavor text resets the scroll
	/// views once.
	/// </summary>
	private bool _shouldResetTextScrollView = false;
	/// <summary>
	/// Debounce for the favorite button, cleared for FAVORITE_BUTTON_INVALID_TIME seconds after
	/// each click.
	/// </summary>
	private bool _isFavoriteButtonEnabled = false;
	private bool _isCardTextDialogLayerSet = true;
	private const float FAVORITE_BUTTON_INVALID_TIME = 0.9f;

	private const string EVO_EFFECT_PATH = "cmn_deckedit_evo_1";
	/// <summary>
	/// Local scale given to the evolution particle under CardTexture.
	/// </summary>
	private const float EVO_EFFECT_SCALE = 600f;

	private const float CARD_ANIMATION_TIME = 0.3f;
	private const float CARD_ROTATION = 0f;

	/// <summary>
	/// Particle count for premium conversion; four particles select the fourth splash effect.
	/// </summary>
	private const int PREMIUM_CARD_CONVERSION_PARTICLE_NUM = 4;

	/// <summary>
	/// Depth offset and local z and y given to the keyword dialog when it is re-layered onto
	/// LayerDetail.
	/// </summary>
	private const int KEYWORD_DIALOG_DEPTH = 120;
	private const int KEYWORD_DIALOG_POSITION_Z = -5;
	private const int KEYWORD_DIALOG_POSITION_Y = 0;

	[UnityEngine.SerializeField]
	private UnityEngine.GameObject ButtonShare;
	[UnityEngine.SerializeField]
	private NtShareCardUI m_ShareCardUIPrefab;

	bool isUIManagingScene = false;

	/// <summary>
	/// Whether spot cards count toward ownership for the shadow, voice and evolution buttons,
	/// flavor text and the count shown after liquefying.
	/// </summary>
	public bool IsShowSpotCard = true;

	/// <summary>
	/// Visible only when the owner allows it and the card voice open flag is enabled.
	/// </summary>
	public bool IsShowVoiceButton
	{
		get
		{
			return m_IsShowVoiceButton && OpenFlagMgr.IsEnabled(OpenFlagType.CARD_VOICE_FLAG);
		}
		set
		{
			m_IsShowVoiceButton = value;
		}
	}
	private bool m_IsShowVoiceButton = true;

	public bool IsShowEvolutionButton { get; set; }

	public bool IsShowCraftButtons { get; set; }

	public bool IsShowPremiumCardConversionButton { get; set; }

	public bool IsCardTextDialogLayerSet
	{
		get
		{
			return _isCardTextDialogLayerSet;
		}
		set
		{
			_isCardTextDialogLayerSet = value;
		}
	}

	public bool IsOwnCardNum
	{
		get
		{
			return _isOwnCardNum;
		}
		set
		{
			_isOwnCardNum = value;
		}
	}

	public bool IsShortageUI { get; set; }

	/// <summary>
	/// Derived from the related-card wrapper's active state; possession counts, button visibility
	/// and swipes change while it is true.
	/// </summary>
	public bool IsRelationCardViewing
	{
		get
		{
			return RelationWrapperObj.activeSelf;
		}
	}

	public bool LeftButtonVisible
	{
		set
		{
			LeftButton.SetActive(value);
		}
	}

	public bool RightButtonVisible
	{
		set
		{
			RightButton.SetActive(value);
		}
	}

	public bool IsEvolCard
	{
		get
		{
			return _isEvolCard;
		}
	}

	/// <summary>
	/// Caches the three widgets, moves them onto this object's layer and places them; the
	/// illustrate widget reports its exit through OnExitDetailIllustrate.
	/// </summary>
	void Awake()
	{
		cvWidget = cvObj.GetComponent<ZenvalorCVandIllustrator>();
		cvWidget.gameObject.SetLayer(gameObject.layer, true);
		cvWidget.transform.localPosition = new Vector3(-305f, -250f, 0f);

		noticeWidget = noticeObj.GetComponent<ZenvalorNoticeWidget>();
		noticeWidget.gameObject.SetLayer(gameObject.layer, true);
		noticeWidget.transform.localPosition = new Vector3(-310f, -100f, -100f);

		illustrateWidget = illustrateObj.GetComponent<ZenvalorDetailIllustrate>();
		illustrateWidget.gameObject.SetLayer(gameObject.layer, true);
		illustrateWidget.transform.localPosition = Vector3.zero;
		illustrateWidget.OnExitDetailIllustrate = OnExitDetailIllustrate;
	}

	/// <summary>
	/// Removes any full-screen copy and clears isDetailOn, so the next ShowCardDetail opens a card
	/// instead of closing.
	/// </summary>
	void OnDisable()
	{
		if (isCardViewMode)
		{
			RemoveCardViewMode();
		}
		isDetailOn = false;
	}

	/// <summary>
	/// Hides without CloseDefault, so there is no close sound, asset release or OnClose. Stopped
	/// tweens no longer fire their oncomplete, which would leave IsAnimationPlaying set, so
	/// OnAnimationOver is called directly.
	/// </summary>
	public void Hide() {
		gameObject.SetActive(false);
		if (_keyWordDialog != null) {
			_keyWordDialog.Close();
		}
		if (IsAnimationPlaying) {
			iTween.Stop(UnitCardObject);
			iTween.Stop(SpellCardObject);
			iTween.Stop(FieldCardObject);
			OnAnimationOver();
		}
		DestroyDialogObject();
	}

	/// <summary>
	/// Releases both asset groups, stops voice playback and unloads loaded voices after the
	/// returned stop delay, then closes dialogs and destroys the owned material copy.
	/// </summary>
	protected override void OnDestroy()
	{
		Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_assetPathList);
		_assetPathList.Clear();
		Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_assetTokenPathList);
		_assetTokenPathList.Clear();

		var unloadTime = _cardVoiceManager.Stop();
		_cardVoiceManager.UnloadAll(unloadTime);

		if (_keyWordDialog != null) {
			_keyWordDialog.Close();
		}
		if (_cardMaterial != null) {
			Destroy(_cardMaterial);
		}
		DestroyDialogObject();
		base.OnDestroy();
	}

	void DestroyDialogObject()
	{
		if (_dialogForClose != null)
		{
			Destroy(_dialogForClose.gameObject);
			_dialogForClose = null;
		}
	}

	/// <summary>
	/// Must run once before any card is shown. The layer is stored before InitializeCard because
	/// the card models take LayerDetail; handlers are attached after the models exist; the button
	/// list is gathered last, inactive buttons included.
	/// </summary>
	public void Initialize(int DetailLayer, CardMaster.CardMasterId cardMasterId = CardMaster.CardMasterId.Default, IFormatBehavior formatBehaviorForCardPoolChange = null) {
		_formatBehaviorForCardPoolChange = formatBehaviorForCardPoolChange;
		ChangeCardMaster(cardMasterId);
		LayerDetail = DetailLayer;
		gameObject.layer = LayerDetail;
		InitializeCard();
		SetButtonEvent();
		SetDisableArrowButton();
		_enableButtonList = GetComponentsInChildren<UIButton>(true);

	}

	public void ChangeCardMaster(CardMaster.CardMasterId cardMasterId)
	{
		_cardMasterId = cardMasterId;
	}

	/// <summary>
	/// Order matters: the mesh and decoration steps work on the objects the first step creates.
	/// </summary>
	private void InitializeCard() {
		InitializeCardObject();
		InitializeCardMesh();
		InitializeCardDecoration();
	}

	/// <summary>
	/// Loads the three hand card prefabs, instantiates each under CardTexture hidden, moves spell
	/// and field to z -500, sets their layers, and adds a box collider and a depth-1 UIWidget so
	/// they take NGUI events.
	/// </summary>
	private void InitializeCardObject() {
		UnitCardObject = Cute.Toolbox.ResourcesManager.LoadObject(
			Cute.Toolbox.ResourcesManager.GetAssetTypePath("Unit", ResourcesManager.AssetLoadPathType.HandCard, true), true, false) as UnityEngine.GameObject;
		SpellCardObject = Cute.Toolbox.ResourcesManager.LoadObject(
			Cute.Toolbox.ResourcesManager.GetAssetTypePath("Spell", ResourcesManager.AssetLoadPathType.HandCard, true), true, false) as UnityEngine.GameObject;
		FieldCardObject = Cute.Toolbox.ResourcesManager.LoadObject(
			Cute.Toolbox.ResourcesManager.GetAssetTypePath("Field", ResourcesManager.AssetLoadPathType.HandCard, true), true, false) as UnityEngine.GameObject;
		UnitCardObject = NGUITools.AddChild(CardTexture, UnitCardObject);
		UnitCardObject.SetActive(false);
		SpellCardObject = NGUITools.AddChild(CardTexture, SpellCardObject);
		SpellCardObject.SetActive(false);
		FieldCardObject = NGUITools.AddChild(CardTexture, FieldCardObject);
		FieldCardObject.SetActive(false);

		var transCardSpell = SpellCardObject.transform;
		var transCardField = FieldCardObject.transform;
		transCardSpell.localPosition = transCardField.localPosition = new Vector3(0, 0, -500);

		UIManager.GetInstance().SetLayerRecursive(UnitCardObject.transform, LayerDetail);
		UIManager.GetInstance().SetLayerRecursive(SpellCardObject.transform, LayerDetail);
		UIManager.GetInstance().SetLayerRecursive(FieldCardObject.transform, LayerDetail);

		UnitCardCollider = UnitCardObject.AddComponent<UnityEngine.BoxCollider>();
		SpellCardCollider = SpellCardObject.AddComponent<UnityEngine.BoxCollider>();
		FieldCardCollider = FieldCardObject.AddComponent<UnityEngine.BoxCollider>();

		UnitCardCollider.size = SpellCardCollider.size = FieldCardCollider.size = new Vector3(3.6f, 5.5f, 1f);

		var widgetUnitCard = UnitCardObject.AddComponent<UIWidget>();
		var widgetSpellCard = SpellCardObject.AddComponent<UIWidget>();
		var widgetFieldCard = FieldCardObject.AddComponent<UIWidget>();

		widgetSpellCard.depth = widgetFieldCard.depth = widgetUnitCard.depth = 1;
	}

	/// <summary>
	/// Each model must have at least two MeshFilters: the first gets the full frame mesh and the
	/// second the _low mesh, and both get one rotation built from the first's.
	/// </summary>
	private void InitializeCardMesh() {
		var meshFitter = UnitCardObject.GetComponentsInChildren<MeshFilter>();
		var meshUnitFrame = Cute.Toolbox.ResourcesManager.LoadObject<Mesh>(
			Cute.Toolbox.ResourcesManager.GetAssetTypePath("md_card_unit", ResourcesManager.AssetLoadPathType.CardFrameMesh, true), true, false);
		var meshUnitFrameOut = Cute.Toolbox.ResourcesManager.LoadObject<Mesh>(
			Cute.Toolbox.ResourcesManager.GetAssetTypePath("md_card_unit_low", ResourcesManager.AssetLoadPathType.CardFrameMesh, true), true, false);
		meshFitter[0].sharedMesh = meshUnitFrame;
		meshFitter[1].sharedMesh = meshUnitFrameOut;
		var rot = Quaternion.Euler(0, meshFitter[0].gameObject.transform.rotation.y + 180, 0);
		meshFitter[1].gameObject.transform.rotation = rot;
		meshFitter[0].gameObject.transform.rotation = rot;

		meshFitter = SpellCardObject.GetComponentsInChildren<MeshFilter>();
		var meshSpellFrame = Cute.Toolbox.ResourcesManager.LoadObject<Mesh>(
			Cute.Toolbox.ResourcesManager.GetAssetTypePath("md_card_spell", ResourcesManager.AssetLoadPathType.CardFrameMesh, true), true, false);
		var meshSpellFrameOut = Cute.Toolbox.ResourcesManager.LoadObject<Mesh>(
			Cute.Toolbox.ResourcesManager.GetAssetTypePath("md_card_spell_low", ResourcesManager.AssetLoadPathType.CardFrameMesh, true), true, false);
		meshFitter[0].sharedMesh = meshSpellFrame;
		meshFitter[1].sharedMesh = meshSpellFrameOut;
		rot = Quaternion.Euler(0, meshFitter[0].gameObject.transform.rotation.y + 180, 0);
		meshFitter[1].gameObject.transform.rotation = rot;
		meshFitter[0].gameObject.transform.rotation = rot;

		meshFitter = FieldCardObject.GetComponentsInChildren<MeshFilter>();
		var meshFieldFrame = Cute.Toolbox.ResourcesManager.LoadObject<Mesh>(
			Cute.Toolbox.ResourcesManager.GetAssetTypePath("md_card_field", ResourcesManager.AssetLoadPathType.CardFrameMesh, true), true, false);
		var meshFieldFrameOut = Cute.Toolbox.ResourcesManager.LoadObject<Mesh>(
			Cute.Toolbox.ResourcesManager.GetAssetTypePath("md_card_field_low", ResourcesManager.AssetLoadPathType.CardFrameMesh, true), true, false);
		meshFitter[0].sharedMesh = meshFieldFrame;
		meshFitter[1].sharedMesh = meshFieldFrameOut;
		rot = Quaternion.Euler(0, meshFitter[0].gameObject.transform.rotation.y + 180, 0);
		meshFitter[1].gameObject.transform.rotation = rot;
		meshFitter[0].gameObject.transform.rotation = rot;
	}

	/// <summary>
	/// Attaches cost and name decorations to all three models and attack and life only to the unit
	/// model, then finds each label by its child name.
	/// </summary>
	private void InitializeCardDecoration() {
		GameObject deco_Cost = Resources.Load("Prefab/CardDeco/Cost") as GameObject;
		GameObject deco_Atk = Resources.Load("Prefab/CardDeco/Atk") as GameObject;
		GameObject deco_Life = Resources.Load("Prefab/CardDeco/Life") as GameObject;
		GameObject deco_Name = Resources.Load("Prefab/CardDeco/Name") as GameObject;

		var CostIconUnit = NGUITools.AddChild(UnitCardObject, deco_Cost);
		var AtkIconUnit = NGUITools.AddChild(UnitCardObject, deco_Atk);
		var LifeIconUnit = NGUITools.AddChild(UnitCardObject, deco_Life);
		var NameUnit = NGUITools.AddChild(UnitCardObject, deco_Name);

		var CostIconSpell = NGUITools.AddChild(SpellCardObject, deco_Cost);
		var NameSpell = NGUITools.AddChild(SpellCardObject, deco_Name);

		var CostIconField = NGUITools.AddChild(FieldCardObject, deco_Cost);
		var NameField = NGUITools.AddChild(FieldCardObject, deco_Name);

		CostIconUnit.transform.localPosition = CostIconSpell.transform.localPosition = CostIconField.transform.localPosition = Global.POSITION_COST_ICON;
		NameUnit.transform.localPosition = NameSpell.transform.localPosition = NameField.transform.localPosition = Global.POSITION_NAME_TEXT;

		CostIconUnit.transform.localScale = CostIconSpell.transform.localScale = CostIconField.transform.localScale = Global.SCALE_CARD_ICON;
		NameUnit.transform.localScale = NameSpell.transform.localScale = NameField.transform.localScale = Global.SCALE_NAME_TEXT;

		AtkIconUnit.transform.localPosition = Global.POSITION_ATK_ICON;
		LifeIconUnit.transform.localPosition = Global.POSITION_LIFE_ICON;
		AtkIconUnit.transform.localScale = LifeIconUnit.transform.localScale = Global.SCALE_CARD_ICON;

		UnitCost = CostIconUnit.transform.Find("CostLabel").GetComponent<UILabel>();
		UnitAtk = AtkIconUnit.transform.Find("AtkLabel").GetComponent<UILabel>();
		UnitLife = LifeIconUnit.transform.Find("LifeLabel").GetComponent<UILabel>();
		UnitName = NameUnit.transform.Find("NameLabel").GetComponent<UILabel>();
		SpellCost = CostIconSpell.transform.Find("CostLabel").GetComponent<UILabel>();
		SpellName = NameSpell.transform.Find("NameLabel").GetComponent<UILabel>();
		FieldCost = CostIconField.transform.Find("CostLabel").GetComponent<UILabel>();
		FieldName = NameField.transform.Find("NameLabel").GetComponent<UILabel>();
	}

	/// <summary>
	/// Routes closing clicks from the return button, blank collider, dark panel and frame to
	/// OnCloseClick, taps on a model to the full-screen view, and drags on the model, frame, text
	/// and keyword mark to OnSwipeCard.
	/// </summary>
	private void SetButtonEvent() {
		UIEventListener.Get(ReturnButton).onClick = OnCloseClick;
		UIEventListener.Get(_blankColliderButton.gameObject).onClick += OnCloseClick;
		UIEventListener.Get(DarkPanel.gameObject).onClick = OnCloseClick;
		UIEventListener.Get(Frame.gameObject).onClick = OnCloseClick;
		UIEventListener.Get(CardIntroductionButton).onClick = OnClickChangeCardTextTypeButton;
		UIEventListener.Get(CardViewBG).onClick = OnCloseCardViewMode;
		UIEventListener.Get(UnitCardObject).onClick = OnOpenCardViewMode;
		UIEventListener.Get(SpellCardObject).onClick = OnOpenCardViewMode;
		UIEventListener.Get(FieldCardObject).onClick = OnOpenCardViewMode;
		UIEventListener.Get(_favoriteButton.gameObject).onClick = OnClickFavoriteButton;
		UIEventListener.Get(_voiceButton.gameObject).onClick = OnClickVoiceButton;
		UIEventListener.Get(_premiumCardConversionButton.gameObject).onClick = OnClickPremiumCardConversionButton;
		UIEventListener.Get(CardEvolButton).onClick = OnClickEvolutionButton;

		UIEventListener.Get(UnitCardObject).onDrag = OnSwipeCard;
		UIEventListener.Get(SpellCardObject).onDrag = OnSwipeCard;
		UIEventListener.Get(FieldCardObject).onDrag = OnSwipeCard;
		UIEventListener.Get(Frame).onDrag = OnSwipeCard;
		UIEventListener.Get(CardText).onDrag = OnSwipeCard;
		UIEventListener.Get(QuestionMark).onDrag = OnSwipeCard;
		UIEventListener.Get(RelationCardButton).onClick += OnPushRelationCardButton;
		UIEventListener.Get(RelationBackButton).onClick += OnPushRelationBackButton;
		UIEventListener.Get(RelationNextPageBtn).onClick += OnPushRelationNextPageButton;
		UIEventListener.Get(RelationBackPageBtn).onClick += OnPushRelationBackPageButton;
		UIEventListener.Get(RightButton).onClick += OnPushRightButton;
		UIEventListener.Get(LeftButton).onClick += OnPushLeftButton;
		UIEventListener.Get(ButtonShare).onClick = OnClickShareButton;

		// craftAction opens the liquefy dialog with StartCardDestruct; liquefyAction opens the
		// craft dialog with StartCardCraft, or the ether jump tips when ether is short.
		Action craftAction = () =>
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			CreateDialog(StartCardDestruct, false);
		};
		Action liquefyAction = () =>
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
			if (IsHasEnoughEther)
			{
				CreateDialog(StartCardCraft, true);
			}
			else
			{
				NtJumpTipsMgr.GetInstance().OpenJumpTips(UIManager.GetInstance().NtJumpTipsObj, NtJumpTipsMgr.JumpType.YiTai, -1, -1, null, null);
			}
		};

		_craftPanel.Init(liquefyAction, craftAction);

		// Opens the keyword panel for both skill texts, using the label under the touch. Outside
		// the listed scenes it returns right after creating the panel unless isExternalUI is set,
		// so the re-layering below runs only in those cases.
		UIEventListener.Get(QuestionMark).onClick = (g) =>
		{
			if (!_isAbleTapDialogObject) return;

			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_COMMON_BUTTON);

			var label = GetKeyWordLabel();

			var desc = CardData.ConvertedSkillDescription + CardData.ConvertedEvoSkillDescription;

			_keyWordDialog = BattlePlayerView.CreateKeyPanel(desc, label, _cardMasterId);
			switch (UIManager.GetInstance().GetCurrentScene())
			{
				case UIManager.ViewScene.Battle:
				case UIManager.ViewScene.LoginBonus:
				case UIManager.ViewScene.Colosseum:
				case UIManager.ViewScene.LotteryPage:
				case UIManager.ViewScene.QuestSelectionPage:
					break;
				default:
					if (!isExternalUI)
					{
						return;
					}
					break;
			}

			// Moves the dialog onto LayerDetail at depth 120 and z -5, and raises each nested
			// panel by the same 120 so it draws above the card panels.
			if (IsCardTextDialogLayerSet)
			{
				_keyWordDialog.SetPanelDepth(KEYWORD_DIALOG_DEPTH);
				var position = _keyWordDialog.gameObject.transform.localPosition;
				position.z = KEYWORD_DIALOG_POSITION_Z;
				position.y = KEYWORD_DIALOG_POSITION_Y;
				_keyWordDialog.gameObject.transform.localPosition = position;
				ChangeLayer(_keyWordDialog.gameObject, LayerDetail);
				_keyWordDialog.SetBackViewLayer(LayerDetail);
				_keyWordDialog.SetBackViewPosition(KEYWORD_DIALOG_BACK_VIEW_POSITION);
				foreach (var panel in _keyWordDialog.InsideObject.GetComponentsInChildren<UIPanel>())
				{
					panel.depth += KEYWORD_DIALOG_DEPTH;
				}
			}
		};

		// Press and drag start recolor the keyword label; for unit cards drag start resets both
		// skill labels.
		UIEventListener.Get(QuestionMark).onPress += (g, b) => {
			var labelKey = GetKeyWordLabel();
			if (labelKey != null)
			{
				BattlePlayerView.PressKeyWordColorChange(labelKey.gameObject, b);
			}
		};

		UIEventListener.Get(QuestionMark).onDragStart += (g) =>
		{
			if (UnitCardTextScrollView.gameObject.activeInHierarchy)
			{
				BattlePlayerView.SetKeyWordLabelColor(UnitCardSkill.gameObject, "[ffcd45]");
				BattlePlayerView.SetKeyWordLabelColor(UnitCardEvoSkill.gameObject, "[ffcd45]");
			}
			else
			{
				var label = GetKeyWordLabel();
				if (label != null)
				{
					BattlePlayerView.SetKeyWordLabelColor(label.gameObject, "[ffcd45]");
				}
			}
		};
	}

	/// <summary>
	/// Picks the skill label a keyword touch refers to. For unit cards the skill label is briefly
	/// moved under this transform to read its position in this object's space; its y minus its
	/// printed height is the boundary. Above it the normal label is preferred, below it the evolved
	/// one, each falling back to the other when empty or a single space. Example: label at y 100,
	/// height 80, boundary 20; a touch at 50 picks the normal label. Spell and amulet panes return
	/// their only label.
	/// </summary>
	private UILabel GetKeyWordLabel() {
		if (UnitCardTextScrollView.gameObject.activeInHierarchy)
		{
			//本来はUICameraのraycastしたものからキーワードが取れるが、ドラッグ系UIが邪魔になり出来ないので、
			//テキストボックスの座標から判定する
			var parent = UnitCardSkill.transform.parent;
			UnitCardSkill.transform.SetParent(this.transform);
			var scrollViewUpperRightPos = UnitCardSkill.transform.localPosition - new Vector3(0, UnitCardSkill.printedSize.y, 0);
			// Restoring the parent right away leaves the hierarchy as it was.
			UnitCardSkill.transform.SetParent(parent);

			var touchPos = transform.InverseTransformPoint(UICamera.lastHit.point);

			if (scrollViewUpperRightPos.y < touchPos.y)
			{
				if (!string.IsNullOrEmpty(UnitCardSkill.text) && UnitCardSkill.text != " ")
				{
					return UnitCardSkill;
				}
				else if (!string.IsNullOrEmpty(UnitCardEvoSkill.text) && UnitCardEvoSkill.text != " ")
				{
					return UnitCardEvoSkill;
				}
			}
			else
			{
				if (!string.IsNullOrEmpty(UnitCardEvoSkill.text) && UnitCardEvoSkill.text != " ")
				{
					return UnitCardEvoSkill;
				}
				else if (!string.IsNullOrEmpty(UnitCardSkill.text) && UnitCardSkill.text != " ")
				{
					return UnitCardSkill;
				}
			}
		}
		else if (SpellCardTextScrollView.gameObject.activeInHierarchy)
		{
			return SpellCardSkill;
		}
		else if (SettingCardTextScrollView.gameObject.activeInHierarchy)
		{
			return SettingCardSkill;
		}

		return null;
	}

	/// <summary>
	/// The info sound plays only when ShowCardDetail actually opened a card.
	/// </summary>
	public void OnPushCardDetailOn(GameObject g) {
		if (!_isAbleTapDialogObject) return;

		bool result = ShowCardDetail(g);
		if (result)
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_INFO);
		}
	}

	public bool IsEnableShowDetail {
		get {
			if (IsAnimationPlaying) {
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Acts as a toggle: an open panel is closed and false returned. Otherwise the tapped object
	/// must carry CharIdx. Ban and limit flags come from its CardListTemplate only in the two deck
	/// scenes and are set before SetCardDetail, because UpdateCardImage reads them.
	/// </summary>
	public bool ShowCardDetail(GameObject g) {

		if (isDetailOn) {
			CloseDefault(true);
			return false;
		}
		if (!IsEnableShowDetail) {
			return false;
		}

		CharIdx data = g.GetComponent<CharIdx>();
		if (!data) return false;

		isDetailOn = true;
		IsAnimationPlaying = true;

		gameObject.SetActive(true);
		DarkPanel.SetActive(true);

		DestroyDialogObject();

		if(UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.DeckCardEdit || UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.NtDeckPage){
			var clt = g.GetComponent<CardListTemplate>();
			if(clt != null){
				_isBanCard  = clt.IsBanCard;
				_isLimitNum = clt.IsLimitNum;
			}else{
				_isBanCard = false;
				_isLimitNum = false;
			}
		}else{
			_isBanCard = false;
			_isLimitNum = false;
		}
		SetCardDetail(data.GetCardId(), g);
		OpenCardAnimation();
		return true;
	}

	/// <summary>
	/// Pops the count badge from 0.01 to full size when any copy is owned, spot cards included,
	/// then scales the active model from 1 to 90 and moves it to (0, 0, -4) in 0.3 s. iTween calls
	/// OnAnimationOver on this object by name when the move ends.
	/// </summary>
	private void OpenCardAnimation() {
		iTween.Stop(CardNum.gameObject);
		if (GetPossessionCardNum(true) > 0)
		{
			CardNum.transform.localScale = new Vector3(0.01f, 0.01f, 1);
			iTween.ScaleTo(CardNum.gameObject, iTween.Hash(
				"scale", new Vector3(1, 1, 1),
				"time", CARD_ANIMATION_TIME
				));
		} else {
			CardNum.transform.localScale = new Vector3(1, 1, 1);
		}

		GameObject cardObj = null;

		// Types that are neither follower nor spell fall through to the field model.
		CardBasePrm.CharaType type = CardData.CharType;
		if (type.IsFollowerCard()) {
			cardObj = UnitCardObject;
		} else if (type.IsSpellCard()) {
			cardObj = SpellCardObject;
		} else {
			cardObj = FieldCardObject;
		}

		cardObj.transform.localScale = new Vector3(1, 1, 1);
		iTween.Stop(cardObj);
		iTween.ScaleTo(cardObj, iTween.Hash(
			"islocal", true,
			"scale", new Vector3(kCARD_SCALE, kCARD_SCALE, 1),
			"time", CARD_ANIMATION_TIME,
			"easetype", iTween.EaseType.easeOutExpo
			));
		iTween.MoveTo(cardObj, iTween.Hash(
			"islocal", true,
			"x", 0f,
			"y", 0f,
			"z", kCARD_POS_Z,
			"time", CARD_ANIMATION_TIME,
			"oncompletetarget", gameObject,
			"oncomplete", "OnAnimationOver",
			"easetype", iTween.EaseType.easeOutExpo
			));
	}

	/// <summary>
	/// Clears the input gate; the full-screen open and close tweens also end here.
	/// </summary>
	private void OnAnimationOver() {
		IsAnimationPlaying = false;
		UnitCardCollider.size = SpellCardCollider.size = FieldCardCollider.size = new Vector3(3.6f, 5.5f, 1f);
	}

	/// <summary>
	/// Multi-touch was enabled for pinching in the full-screen view and is turned off again.
	/// </summary>
	public void OnCloseClick(UnityEngine.GameObject g) {
		CloseDefault(true);
		UnityEngine.Input.multiTouchEnabled = false;
	}

	/// <summary>
	/// Ignored while closed or animating. Each call backs out one layer: an open illustrate view
	/// first, then the full-screen view, and only then the panel itself, which hides, releases
	/// loaded asset groups and dialogs, clears the shortage values and calls OnClose.
	/// </summary>
	public void CloseDefault(bool playSe = true) {
		if (!isDetailOn || isAnimation || IsAnimationPlaying) {
			return;
		} else if (isDetailShowing) {
			illustrateWidget.OnCloseDetailIllustrate();
		} else if (isCardViewMode) {
			OnCloseCardViewMode();
		} else {
			isDetailOn = false;
			DarkPanel.SetActive(false);

			if (gameObject.activeSelf & playSe)
			{
				GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
			}
			gameObject.SetActive(false);

			if(_evolEffect != null)
			{
				Destroy(_evolEffect.gameObject);
			}

			Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_assetPathList);
			Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_assetTokenPathList);
			_assetTokenPathList.Clear();

			DestroyDialogObject();

			_shortageCreateMax = 0;
			_shortageNum = 0;

			OnClose.Call();
		}
	}

	//------------------------------
	// カード詳細の表示
	//------------------------------
	private void SetCardDetail(int cardId, GameObject card2dObj = null, bool isUpdateRelation = true) {
		// Loads the card into CardData and refreshes everything shown. With isUpdateRelation
		// false, used while paging related cards, the related-card UI and list are kept; otherwise
		// they are hidden and rebuilt for this card. Evolution and text mode reset for each card.
		CardData = CardMaster.GetInstance(_cardMasterId).GetCardParameterFromId(cardId);

		if (isUpdateRelation)
		{
			RelationWrapperObj.SetActive(false);
			RelationBottom.SetActive(false);
		}

		iTween.Stop(gameObject);
		_isEvolCard = false;
		_isShowCardAblityText = true;
		UpdateCardImage();
		SystemText systemTxt = Data.SystemText;
		_nameValueLabel.text = CardData.CardName;
		// The class label key is Common_01 plus the clan number offset by 4 in two digits: clan 2
		// gives Common_0106.
		int clanNo = 4 + (int)CardData.Clan;
		String ClanTxt = "Common_01" + clanNo.ToString("00");
		_classValueLabel.text = systemTxt.Get(ClanTxt); 
		_typeValueLabel.text = CardData.TribeName;
		// A tribe of ALL is shown as a dash.
		if (_typeValueLabel.text == "ALL")
		{
			_typeValueLabel.text = "-";
		}
		UpdateCardText();

		_isFavoriteButtonEnabled = true;

		// Turns a shortage into a target count: owning 1 with a shortage of 2 gives 3, and
		// ShortageNum then reports 3 minus the current count.
		if (IsShortageUI && _shortageNum > 0)
		{
			_shortageCreateMax = GetPossessionCardNum(false) + _shortageNum;
		}

		UpdateButtonState();
		UpdateCreateLiquefyButton();

		if (isUpdateRelation)
		{
			UpdateRelation(cardId);
			DialogTitleLabel.text = Data.SystemText.Get("Card_0135");
		}

		UpdateCardNum(card2dObj);

		// The source object is remembered only outside the related-card view, so the back button
		// can restore it.
		if (!IsRelationCardViewing)
		{
			_relationCardBaseGameObject = card2dObj;
			if (OnDetailCardUpdate != null)
			{
				OnDetailCardUpdate();
			}
		}

		CardBaseGameObject = card2dObj;
	}

	/// <summary>
	/// Rebuilds the related-card list for the opened card, which becomes _originalCardId. Ids are
	/// gathered recursively from skill data by ParseIdsFunc, then ordered.
	/// </summary>
	void UpdateRelation(int cardId)
	{
		_relationCardIds.Clear();
		_relationCardParentDict.Clear();
		_relationIndex = 0;
		_originalCardId = cardId;

		if (RELATION_CARD_BUTTON_DISABLE_CARD_IDS.Contains(cardId))
		{
			//リレーションカードボタンを表示しない
			RelationCardButton.SetActive(false);
		}
		else
		{
			var cardMaster = CardMaster.GetInstance(_cardMasterId);
			if (cardMaster != null)
			{
				var allCardParamsList = new List<CardParameter>(cardMaster.GetAllParameters());
				//リレーションカードのリストを作成する
				ParseIdsFunc(allCardParamsList, cardId);
			}

			// A master entry keyed by the card's normal id replaces the gathered list outright;
			// otherwise the gathered ids are ordered by keyword text.
			IDictionary<int, List<int>> sortDic = Data.Master.RelationCardSortDic;
			CardParameter cardData = CardMaster.GetInstanceForBattle().GetCardParameterFromId(cardId);

			//カード自身のカード群として登録があるならば、その順番を最優先とする
			if (sortDic.ContainsKey(cardData.NormalCardId))
			{
				_relationCardIds = new List<int>(sortDic[cardData.NormalCardId]);
			}
			else
			{
				_relationCardIds = SortRelationCardByKeyWordTextOrder(_relationCardIds);
			}
		}
	}

	/// <summary>
	/// Orders ids by the keyword chain of the shown card. For each keyword in its text, the first
	/// card id in the keyword's description is the parent; if listed it is added, then listed ids
	/// from the parent's own keywords, each followed by the ids found while parsing it. Unplaced
	/// ids keep their gathered order at the end. Example: gathered [A, B, C], a keyword naming B,
	/// and B's keyword naming C give [B, C, A]. Fewer than two ids are returned as they are.
	/// </summary>
	List<int> SortRelationCardByKeyWordTextOrder(List<int> originalList)
	{
		if (originalList.Count < 2)
		{
			return originalList;
		}

		var sortedList = new List<int>();

		List<string> keywordListInBaseCard = GetKeywordListInCard(CardData.CardId);
		for (var i = 0; i < keywordListInBaseCard.Count; i++)
		{
			var cardIdsInKeyword = GetCardIdsInKeyword(keywordListInBaseCard[i]);
			if (cardIdsInKeyword.Count == 0) continue;

			var parentCardIdInKeyword = cardIdsInKeyword[0];
			if (!originalList.Contains(parentCardIdInKeyword)) continue;

			if (!sortedList.Contains(parentCardIdInKeyword))
			{
				sortedList.Add(parentCardIdInKeyword);
			}

			List<string> keywordListInParentCard = GetKeywordListInCard(parentCardIdInKeyword);
			for (var j = 0; j < keywordListInParentCard.Count; j++)
			{
				cardIdsInKeyword = GetCardIdsInKeyword(keywordListInParentCard[j]);
				if (cardIdsInKeyword.Count == 0) continue;

				for (var k = 0; k < cardIdsInKeyword.Count; k++)
				{
					var childCardIdInKeyword = cardIdsInKeyword[k];
					if (originalList.Contains(childCardIdInKeyword) && !sortedList.Contains(childCardIdInKeyword))
					{
						sortedList.Add(childCardIdInKeyword);
					}

					if (k > 0)
					{
						AddNonAppearedRelationCardId(childCardIdInKeyword, ref sortedList);
					}
				}

				AddNonAppearedRelationCardId(cardIdsInKeyword[0], ref sortedList);
			}
			
			AddNonAppearedRelationCardId(parentCardIdInKeyword, ref sortedList);
		}

		foreach (var cardId in originalList)
		{
			if (!sortedList.Contains(cardId))
			{
				sortedList.Add(cardId);
			}
		}

		return sortedList;
	}

	/// <summary>
	/// Appends, without duplicates, the ids ValidateAddId recorded while parsing parentCardId.
	/// </summary>
	void AddNonAppearedRelationCardId(int parentCardId, ref List<int> sortedCardIdList)
	{
		List<int> childrenCardIdList;
		if (!_relationCardParentDict.TryGetValue(parentCardId, out childrenCardIdList))
		{
			return;
		}

		foreach (var cardId in childrenCardIdList)
		{
			if (!sortedCardIdList.Contains(cardId))
			{
				sortedCardIdList.Add(cardId);
			}
		}
	}

	/// <summary>
	/// Keywords of the card's skill text, plus its evolved text when CardData, the card on screen,
	/// is a follower.
	/// </summary>
	List<string> GetKeywordListInCard(int cardId)
	{
		CardParameter cardData = CardMaster.GetInstance(_cardMasterId).GetCardParameterFromId(cardId);

		var keywordList = BattleKeywordInfoListMgr.GetKeywords(cardData.ConvertedSkillDescription).ToList();
		if (CardBasePrm.IsFollowerCard(CardData.CharType))
		{
			keywordList.AddRange(BattleKeywordInfoListMgr.GetKeywords(cardData.ConvertedEvoSkillDescription).ToList());
		}

		return keywordList;
	}

	/// <summary>
	/// Card ids named in the keyword's description; empty for a keyword not in BattleKeyWordDic.
	/// </summary>
	List<int> GetCardIdsInKeyword(string keyword)
	{
		var result = new List<int>();

		if (Data.Master.BattleKeyWordDic.ContainsKey(keyword))
		{
			result.AddRange(BattleKeywordInfoListMgr.GetCardIdsInDesc(Data.Master.BattleKeyWordDic[keyword]));
		}

		return result;
	}

	/// <summary>
	/// Shows the model matching the card type and fills its materials and labels. The art is found
	/// by resource id, evolved for units when _isEvolCard is set; a lookup error is logged and
	/// leaves it null. The renderers get three materials: frame, art and class icon. It also sets
	/// the shadow for unowned cards and the ban or limit overlay.
	/// </summary>
	private void UpdateCardImage() {

		CardMaster cardMaster = CardMaster.GetInstance(_cardMasterId);

		int cardId = CardData.CardId;
		CardParameter cardPrm = cardMaster.GetCardParameterFromId(cardId);
		int cardResourceId = cardPrm.ResourceCardId;
		int rarity = CardData.Rarity;
		CardBasePrm.CharaType cardType = CardData.CharType;

		GameObject lodGroupObj = null;
		Material cardTexture = null;

		bool isUnit = cardType.IsFollowerCard();
		bool isSpell = cardType.IsSpellCard();
		bool isField = cardType.IsAmuletCard();

		// Only one model stays active; a type matching none leaves all three hidden.
		UnitCardObject.SetActive(isUnit && !isSpell && !isField);
		SpellCardObject.SetActive(!isUnit && isSpell && !isField);
		FieldCardObject.SetActive(!isUnit && !isSpell && isField);

		if (isSpell) {
			lodGroupObj = SpellCardObject;
			try {
				// Spell and field art both use the spell material path.
				cardTexture = Cute.Toolbox.ResourcesManager.FindCardMaterial(cardResourceId, ResourcesManager.AssetLoadPathType.SpellCardMaterial, false, CardMaster.IsMutationCardCheck(cardMaster.GetCardParameterFromId(cardId).BaseCardId), cardMaster.GetCardParameterFromId(cardResourceId).CharType);
				CardShaderDefine.ReplaceShader(cardTexture);
			} catch (System.Exception e) {
				Debug.LogError(e.ToString(), null);
				LocalLog.AccumulateTraceLog(e.ToString());
			}

			SpellCost.text = CardData.Cost.ToString();
			SpellName.text = CardData.CardName;
			Global.SetRepositionNameLabel(SpellName, CardData.CardName);
			UIManager.GetInstance().getUIBase_CardManager().SetNumberLabelStyle(SpellCost, CardData.IsFoil);
			UIManager.GetInstance().getUIBase_CardManager().SetNameLabelStyle(SpellName, CardData.IsFoil);
		} else if (isField) {
			lodGroupObj = FieldCardObject;
			try {
				cardTexture = Cute.Toolbox.ResourcesManager.FindCardMaterial(cardResourceId, ResourcesManager.AssetLoadPathType.SpellCardMaterial, false, CardMaster.IsMutationCardCheck(cardMaster.GetCardParameterFromId(cardId).BaseCardId), cardMaster.GetCardParameterFromId(cardResourceId).CharType);
				CardShaderDefine.ReplaceShader(cardTexture);
			} catch (System.Exception e) {
				Debug.LogError(e.ToString(), null);
				LocalLog.AccumulateTraceLog(e.ToString());
			}

			FieldCost.text = CardData.Cost.ToString();
			FieldName.text = CardData.CardName;
			Global.SetRepositionNameLabel(FieldName, CardData.CardName);
			UIManager.GetInstance().getUIBase_CardManager().SetNumberLabelStyle(FieldCost, CardData.IsFoil);
			UIManager.GetInstance().getUIBase_CardManager().SetNameLabelStyle(FieldName, CardData.IsFoil);
		} else if (isUnit) {
			lodGroupObj = UnitCardObject;
			try {
				cardTexture = Cute.Toolbox.ResourcesManager.FindCardMaterial(cardResourceId, ResourcesManager.AssetLoadPathType.UnitCardMaterial, _isEvolCard, false, CardBasePrm.CharaType.NORMAL);
				CardShaderDefine.ReplaceShader(cardTexture);
			} catch (System.Exception e) {
				Debug.LogError(e.ToString(), null);
				LocalLog.AccumulateTraceLog(e.ToString());
			}

			UnitCost.text = CardData.Cost.ToString();
			UnitAtk.text = !_isEvolCard ? CardData.Atk.ToString() : CardData.EvoAtk.ToString();
			UnitLife.text = !_isEvolCard ? CardData.Life.ToString() : CardData.EvoLife.ToString();
			UnitName.text = CardData.CardName;
			Global.SetRepositionNameLabel(UnitName, CardData.CardName);
			UIManager.GetInstance().getUIBase_CardManager().SetNumberLabelStyle(UnitCost, CardData.IsFoil);
			UIManager.GetInstance().getUIBase_CardManager().SetNumberLabelStyle(UnitAtk, CardData.IsFoil);
			UIManager.GetInstance().getUIBase_CardManager().SetNumberLabelStyle(UnitLife, CardData.IsFoil);
			UIManager.GetInstance().getUIBase_CardManager().SetNameLabelStyle(UnitName, CardData.IsFoil);
		}


		// The art is copied before its shader is changed so the loaded asset is not altered; foil
		// cards get the premium shader, others the normal one, and the color resets to white only
		// when the shader changes.
		if (cardTexture != null)
		{
			cardTexture = Instantiate(cardTexture) as Material;
			if (cardPrm.IsFoil)
			{
				if (_premiumShader == null)
				{
					_premiumShader = Shader.Find("Wizard/VariantCardShader");
				}
				if (cardTexture.shader != _premiumShader)
				{
					cardTexture.shader = _premiumShader;
					cardTexture.color = Color.white;
				}
			}
			else
			{
				if (_normalShader == null)
				{
					_normalShader = Shader.Find("Wizard/Card/Basic_Front0_Back0_Normal");
				}
				if (cardTexture.shader != _normalShader)
				{
					cardTexture.shader = _normalShader;
					cardTexture.color = Color.white;
				}
			}

		}

		if (_cardMaterial != null)
		{
			Destroy(_cardMaterial);
		}

		if (_frameMaterial != null)
		{
			Destroy(_frameMaterial);
		}
		if (_iconMaterial != null)
		{
			Destroy(_iconMaterial);
		}

		if (cardTexture != null)
		{
			// _cardMaterial is a separate copy kept so it can be destroyed later; the renderer
			// gets cardTexture.
			_cardMaterial = Instantiate(cardTexture) as Material;
		}

		Material[] mat = new Material[3];
		mat[0] = UIManager.GetInstance().getUIBase_CardManager()._3dCardFrameManager.GetFrameMaterial(cardPrm.IsPhantomCard, cardType, rarity);
		mat[1] = cardTexture;
		mat[2] = CardCreatorBase.GetSharedClassIconMaterial(CardData.Clan);

		// Red rendering copies the shared frame and icon materials before swapping their shader;
		// the art material is already a copy. The labels turn red too.
		if (_isBanCard || _isLimitNum) {
			//赤くする
			if (_ntRedShader == null){
				_ntRedShader = Shader.Find("Wizard/Card/RedOut_For_CardDetail_Nt");
			}
			if (mat[0] != null){
				_frameMaterial = mat[0] = Instantiate(mat[0]) as Material;
				mat[0].shader = _ntRedShader;
			}
			if (mat[1] != null){
				mat[1].shader = _ntRedShader;
			}
			if (mat[2] != null){
				_iconMaterial = mat[2] = Instantiate(mat[2]) as Material;
				mat[2].shader = _ntRedShader;
			}


			if(isSpell){
				SpellCost.effectColor = Color.red;
				SpellCost.color = Global.CARD_LABEL_FRAME_TEXT_RED_COLOR;
				SpellName.color = Global.CARD_LABEL_FRAME_TEXT_RED_COLOR;
			}else if(isField){
				FieldCost.effectColor = Color.red;
				FieldCost.color = Global.CARD_LABEL_FRAME_TEXT_RED_COLOR;
				FieldName.color = Global.CARD_LABEL_FRAME_TEXT_RED_COLOR;
			}else if(isUnit){
				UnitCost.effectColor = 
				UnitAtk.effectColor = 
				UnitLife.effectColor = Color.red;
				
				UnitCost.color = Global.CARD_LABEL_FRAME_TEXT_RED_COLOR;
				UnitAtk.color = Global.CARD_LABEL_FRAME_TEXT_RED_COLOR;
				UnitLife.color = Global.CARD_LABEL_FRAME_TEXT_RED_COLOR;
				UnitName.color = Global.CARD_LABEL_FRAME_TEXT_RED_COLOR;
			}
		}else{
			//赤くしない
			if(isSpell){
				SpellCost.effectColor = Global.CARD_LABEL_FRAME_COST_COLOR_3D_NT;
				SpellCost.color = Global.CARD_LABEL_FRAME_TEXT_COLOR_3D_NT;
				SpellName.color = Global.CARD_LABEL_FRAME_TEXT_COLOR_3D_NT;
			}else if(isField){
				FieldCost.effectColor = Global.CARD_LABEL_FRAME_COST_COLOR_3D_NT;
				FieldCost.color = Global.CARD_LABEL_FRAME_TEXT_COLOR_3D_NT;
				FieldName.color = Global.CARD_LABEL_FRAME_TEXT_COLOR_3D_NT;
			}else if(isUnit){
				UnitCost.effectColor = Global.CARD_LABEL_FRAME_COST_COLOR_3D_NT;
				UnitAtk.effectColor = Global.CARD_LABEL_FRAME_ATTACK_COLOR;
				UnitLife.effectColor = Global.CARD_LABEL_FRAME_HEALTH_COLOR;

				UnitCost.color = Global.CARD_LABEL_FRAME_TEXT_COLOR_3D_NT;
				UnitAtk.color = Global.CARD_LABEL_FRAME_TEXT_COLOR_3D_NT;
				UnitLife.color = Global.CARD_LABEL_FRAME_TEXT_COLOR_3D_NT;
				UnitName.color = Global.CARD_LABEL_FRAME_TEXT_COLOR_3D_NT;
			}
		}

		// Every LOD level's first renderer takes the same three materials, so the model needs its
		// LODGroup.
		LOD[] lodArray = lodGroupObj.GetComponent<LODGroup>().GetLODs();
		for (int i = 0; i < lodArray.Length; i++) {
			lodArray[i].renderers[0].sharedMaterials = mat;
		}

		AttachShadow(lodGroupObj, CardShadow.gameObject);

		// isHaveCard is true in the list, deck, deck page and gacha scenes when no copy is owned,
		// counting spot cards per IsShowSpotCard; the shadow then shows unless the card is banned
		// or limited.
		var isHaveCard = UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.CardAllList && GetPossessionCardNum(IsShowSpotCard) <= 0;
		isHaveCard = isHaveCard || UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.DeckCardEdit && GetPossessionCardNum(IsShowSpotCard) <= 0;
		isHaveCard = isHaveCard || UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.NtDeckPage && GetPossessionCardNum(IsShowSpotCard) <= 0;
		isHaveCard = isHaveCard || UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Gacha && GetPossessionCardNum(IsShowSpotCard) <= 0;
		
		CardShadow.SetActive(isHaveCard && !_isBanCard && !_isLimitNum);

		//禁止情報
		AttachCardInfo(lodGroupObj, CardInfo.gameObject);
		// The overlay text comes from Card_0189 for banned cards and Card_0190 for limited ones.
		if (_isBanCard) {
			CardInfo.SetActive(true);
			CardInfo.transform.Find("Info").GetComponent<UISprite>().transform.Find("Text").GetComponent<UILabel>().text = Data.SystemText.Get("Card_0189");
		} else if (_isLimitNum) {
			CardInfo.SetActive(true);
			CardInfo.transform.Find("Info").GetComponent<UISprite>().transform.Find("Text").GetComponent<UILabel>().text = Data.SystemText.Get("Card_0190");
		}else{
			CardInfo.SetActive(false);
		}
	}

	/// <summary>
	/// Reparents the overlay to the card model one unit past its z, with 1/90 scale to cancel the
	/// model's scale of 90, and gives it the model's layer.
	/// </summary>
	private static void AttachShadow(GameObject parentObj, GameObject shadowObj) {
		Transform parentTransform = parentObj.transform;
		Transform shadowTransform = shadowObj.transform;

		shadowTransform.parent = parentTransform;
		shadowTransform.localPosition = new Vector3(0f, 0f, kCARD_POS_Z - 1);	// depthがozに描画されてしまうので、ちょっと下げる
		shadowTransform.localRotation = Quaternion.identity;
		shadowTransform.localScale = new Vector3(1 / kCARD_SCALE, 1 / kCARD_SCALE, 1);

		shadowObj.layer = parentObj.layer;
	}

	/// <summary>
	/// With IsOwnCardNum set or no source object, the count comes from the data, with a spot suffix
	/// when the card has spot copies; otherwise the list item's shown count is used, and 0 when it
	/// shows none.
	/// </summary>
	private void UpdateCardNum(GameObject card2dObj = null)
	{
		DataMgr dataMgr = GameMgr.GetIns().GetDataMgr();
		if (_isOwnCardNum || card2dObj == null)
		{
			var possessionCardNum = GetPossessionCardNum(false);
			if (dataMgr.SpotCardData.ExistsSpotCard(CardData.CardId))
			{
				var spotCardNum = dataMgr.SpotCardData.GetSpotCardNum(CardData.CardId);
				SetCardNumLabel(possessionCardNum, spotCardNum);
			}
			else
			{
				SetCardNumLabel(possessionCardNum);
			}
			return;
		}

		var cardListTmp = card2dObj.GetComponent<CardListTemplate>();
		if (cardListTmp != null && cardListTmp.IsShowNum())
		{
			if (cardListTmp.IsIncludingSpotCard)
			{
				SetCardNumLabel(cardListTmp.GetNum(), cardListTmp.GetSpotCardNum());
			}
			else
			{
				SetCardNumLabel(cardListTmp.GetNum());
			}
		}
		else
		{
			SetCardNumLabel(0);
		}
	}

	/// <summary>
	/// Checks the hundred-millions digit: 912345678 / 100000000 is 9, so true; 812345678 gives 8.
	/// </summary>
	private static bool IsTokenId(int cardId)
	{
		return (cardId / 100000000) == 9;
	}

	/// <summary>
	/// In the related-card view the badge is hidden, so this returns an ownership flag, not a
	/// count. Token ids take the opened card's count; other cards give 1 when either the opened or
	/// the related card is owned: counts 3 and 0 give 1, 0 and 0 give 0.
	/// </summary>
	private int GetPossessionCardNumOnRelationCard(bool isIncludingSpotCard)
	{
		if (IsTokenId(CardData.CardId))
		{
			return GetPosessionCardNum(_originalCardId, isIncludingSpotCard);
		}

		var originalPossessionNum = GetPosessionCardNum(_originalCardId, isIncludingSpotCard);
		var relationPossessionNum = GetPosessionCardNum(CardData.CardId, isIncludingSpotCard);

		if (originalPossessionNum > 0 || relationPossessionNum > 0)
		{
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// The injected format behavior, when set, replaces DataMgr.
	/// </summary>
	private int GetPosessionCardNum(int cardId, bool isIncludingSpotCard)
	{
		if (_formatBehaviorForCardPoolChange != null)
			return _formatBehaviorForCardPoolChange.GetPossessionCardNum(cardId, isIncludingSpotCard);
		return GameMgr.GetIns().GetDataMgr().GetPossessionCardNum(cardId, isIncludingSpotCard);
	}

	/// <summary>
	/// All possession checks go through here, so the related-card view changes every button that
	/// depends on ownership.
	/// </summary>
	private int GetPossessionCardNum(bool isIncludingSpotCard = false)
	{
		if (IsRelationCardViewing)
		{
			return GetPossessionCardNumOnRelationCard(isIncludingSpotCard);
		}
		return GetPosessionCardNum(CardData.CardId, isIncludingSpotCard);
	}
	
	/// <summary>
	/// A count of 0 hides the badge.
	/// </summary>
	private void SetCardNumLabel(int num)
	{
		SetCardNumActive(num > 0);
		_cardNumLabel.text = num.ToString();
	}

	/// <summary>
	/// Shows the regular and spot counts as 2[fcd24a]+1, the middle part being an NGUI color tag;
	/// the badge shows when their sum is positive.
	/// </summary>
	private void SetCardNumLabel(int cardNum, int spotCardNum)
	{
		SetCardNumActive(cardNum + spotCardNum > 0);
		_cardNumLabel.text = string.Format("{0}[fcd24a]+{1}", cardNum, spotCardNum);
	}

	/// <summary>
	/// The badge stays hidden in the related-card view whatever the count.
	/// </summary>
	private void SetCardNumActive(bool isEnabled)
	{
		if (IsRelationCardViewing)
		{
			CardNum.SetActive(false);
			return;
		}
		CardNum.SetActive(isEnabled);
	}

	/// <summary>
	/// Fills the ability or flavor text, shows only the scroll view matching the card type and,
	/// inside it, the status or introduction part. The ability path resets scrolling a frame later
	/// and marks the next flavor switch to reset once more. The voice-actor widget is shown only
	/// when SEIYUU_FLAG is on and IsBanshuFlag is off.
	/// </summary>
	private void UpdateCardText() {

		if (_isShowCardAblityText) {
			UpdateCardAbilityText();
			StartCoroutine(DelayResetScrollViewPosition());
			_shouldResetTextScrollView = true;
		} else {
			UpdateCardFlavorText();
			if (_shouldResetTextScrollView) {
				ResetScrollViewPosition();
				_shouldResetTextScrollView = false;
			}
		}

		CardBasePrm.CharaType cardType = CardData.CharType;

		bool isUnitCard = cardType.IsFollowerCard();
		bool isSpellCard = cardType.IsSpellCard();
		bool isAmuletCard = cardType.IsAmuletCard();

		UnitCardTextScrollView.gameObject.SetActive(isUnitCard && !isSpellCard && !isAmuletCard);
		if (UnitCardTextScrollView.gameObject.activeSelf) {
			UnitCardStatusObj.gameObject.SetActive(_isShowCardAblityText);
			UnitCardIntroductionObj.gameObject.SetActive(!_isShowCardAblityText);
		}
		SpellCardTextScrollView.gameObject.SetActive(!isUnitCard && isSpellCard && !isAmuletCard);
		if (SpellCardTextScrollView.gameObject.activeSelf) {
			SpellCardStatusObj.gameObject.SetActive(_isShowCardAblityText);
			SpellCardIntroductionObj.gameObject.SetActive(!_isShowCardAblityText);
		}
		SettingCardTextScrollView.gameObject.SetActive(!isUnitCard && !isSpellCard && isAmuletCard);	// 場カード
		if (SettingCardTextScrollView.gameObject.activeSelf) {
			SettingCardStatusObj.gameObject.SetActive(_isShowCardAblityText);
			SettingCardIntroductionObj.gameObject.SetActive(!_isShowCardAblityText);
		}

		bool isEnableOpenClosetTest = OpenFlagMgr.IsEnabled(OpenFlagType.SEIYUU_FLAG);
		if (isEnableOpenClosetTest) {
			isEnableOpenClosetTest = !Certification.IsBanshuFlag;
		}
		cvWidget.gameObject.SetActive(isEnableOpenClosetTest);

		_cardVoiceLabelRoot.gameObject.SetActive(!_isShowCardAblityText && CardData.CardVoice != string.Empty && isEnableOpenClosetTest);
		_cardSetLabelRoot.gameObject.SetActive(!_isShowCardAblityText);
		cvWidget.SetDataInfo( CardData.CardVoice, "" );
		_cardVoiceLabelRoot.SetActive(false);
	}

	/// <summary>
	/// Sets the wrapped skill texts and stat labels for the card type and draws guide lines for
	/// each label's line count; units get lines for both the skill and evolved skill labels.
	/// </summary>
	private void UpdateCardAbilityText() {
		CardBasePrm.CharaType cardType = CardData.CharType;
		String description = CardData.ConvertedSkillDescription;

		if (cardType.IsFollowerCard()) {
			UnitCardSkill.SetWrapText(description);
			UnitCardEvoSkill.SetWrapText(CardData.ConvertedEvoSkillDescription);
			UnitCardAtkRight.text = CardData.Atk.ToString();
			UnitCardLifeRight.text = CardData.Life.ToString();
			UnitCardEvoAtkRight.text = CardData.EvoAtk.ToString();
			UnitCardEvoLifeRight.text = CardData.EvoLife.ToString();

			UnitCardSkill.gameObject.SetActive(false);
			UnitCardSkill.gameObject.SetActive(true);
			UnitCardEvoSkill.gameObject.SetActive(false);
			UnitCardEvoSkill.gameObject.SetActive(true);
			_cardSkillTextLineCreater.ShowLines(GetLineNumber(UnitCardSkill), false);
			_cardEvoSkillTextLineCreater.ShowLines(GetLineNumber(UnitCardEvoSkill), false);
		} else if (cardType.IsSpellCard()) {
			SpellCardSkill.SetWrapText(description);

			SpellCardSkill.gameObject.SetActive(false);
			SpellCardSkill.gameObject.SetActive(true);
			_cardSpellTextLineCreater.ShowLines(GetLineNumber(SpellCardSkill), true);
		} else if (cardType.IsAmuletCard()) {
			SettingCardSkill.SetWrapText(description);

			SettingCardSkill.gameObject.SetActive(false);
			SettingCardSkill.gameObject.SetActive(true);
			_cardAmuletTextLineCreater.ShowLines(GetLineNumber(SettingCardSkill), true);
		}
	}

	/// <summary>
	/// Counts lines in the label's text with Global.GetTextLineCount, not its rendered lines.
	/// </summary>
	private int GetLineNumber(UILabel uILabel)
	{
		var lineCount = Global.GetTextLineCount(uILabel.text);

		return lineCount;
	}

	/// <summary>
	/// Unowned cards show ??? centered; owned cards show the normal or evolved description left
	/// aligned. Also fills the voice and card set labels.
	/// </summary>
	private void UpdateCardFlavorText() {
		string flavorText = "???";
		NGUIText.Alignment align = NGUIText.Alignment.Center;
		if (GetPossessionCardNum(IsShowSpotCard) > 0) {
			flavorText = _isEvolCard ? CardData.EvoDescription : CardData.Description;
			align = NGUIText.Alignment.Left;
		}

		CardBasePrm.CharaType cardType = CardData.CharType;
		UILabel label = null;
		if (cardType.IsFollowerCard()) {
			label = UnitCardIntroduction;
		} else if (cardType.IsSpellCard()) {
			label = SpellCardIntroduction;
		} else if (cardType.IsAmuletCard()) {
			label = SettingCardIntroduction;
		}
		label.SetWrapText(flavorText);
		label.alignment = align;
		_cardVoiceValueLabel.text = CardData.CardVoice;
		_cardSetValueLabel.text = Data.Master.CardSetNameMgr.Get(CardData.CardSetId).LongName;
	}

	/// <summary>
	/// Refreshes every button that depends on the card, ownership, evolution or text mode; the
	/// keyword mark shows only with ability text and when the card has keywords.
	/// </summary>
	private void UpdateButtonState() {
		UpdateFavoriteButton();
		UpdateVoiceButton();

		CardIntroductionButton.SetActive(IsShowFlavorTextButton);

		UpdateEvolutionButton();
		UpdatePremiumCardConversionButton();

		QuestionMark.SetActive(_isShowCardAblityText && BattlePlayerView.HasKeyword(CardData));

		//カード詳細のシェアボタンを一時的に非活性させる
		ButtonShare.SetActive(false);

		UpdateRelationButton();
	}

	/// <summary>
	/// In the related-card view with more than one card, a drag of 70 or more to the right shows
	/// the previous card and -70 or less the next: 80 goes back. Outside it the drag goes to
	/// OnDragCard unless a tween runs or the craft dialog is open.
	/// </summary>
	private void OnSwipeCard(GameObject g, Vector2 dir) {
		if (IsRelationCardViewing) {
			if (_relationCardIds.Count > 1)
			{
				if (dir.x >= 70)
				{
					OnPushLeftButton(LeftButton);
				}
				if (dir.x <= -70)
				{
					OnPushRightButton(RightButton);
				}
			}
		} else {
			if (IsAnimationPlaying) return;

			if (_craftDialog != null && _craftDialog.IsOpen()) return;

			if (OnDragCard != null) {
				OnDragCard(dir);
			}
		}
	}

	/// <summary>
	/// Finds the card by a linear scan of all parameters and parses its five skill fields; an id
	/// not found does nothing.
	/// </summary>
	private void ParseIdsFunc(List<CardParameter> allParams, int cardId)
	{
		foreach (var param in allParams)
		{
			if (param.CardId == cardId)
			{
				ParseIds(allParams, param.Skill, cardId);
				ParseIds(allParams, param.SkillCondition, cardId);
				ParseIds(allParams, param.SkillOption, cardId, RELATION_CARD_SKILLOPTION_EXCLUDED_OPTIONS, RELATION_CARD_SKILLOPTION_SEPARATORS);
				ParseIds(allParams, param.SkillPreprocess, cardId);
				ParseIds(allParams, param.SkillTarget, cardId);
				return;
			}
		}
	}

	/// <summary>
	/// Treats each run of nine digits in str as a card id for ValidateAddId; a longer run yields
	/// its first nine. With exclusions, str is first split at the separators and segments
	/// containing an excluded key are skipped. Afterwards the related-card button shows when any id
	/// has been gathered.
	/// </summary>
	private void ParseIds(List<CardParameter> allParams, String str, int cardId, List<string> excludedOptions = null, char[] separators = null)
	{
		var primaryCardParams = CardMaster.GetInstance(_cardMasterId).GetCardParameterFromId(cardId);
		var normalSkillText = Global.ConvertToWithoutBBCode(primaryCardParams.SkillDescription);
		var evolSkillText = Global.ConvertToWithoutBBCode(primaryCardParams.EvoSkillDescription);

		if (excludedOptions != null && separators != null)
		{
			var splitText = str.Split(separators, StringSplitOptions.RemoveEmptyEntries);
			for (var i = 0; i < splitText.Length; i++)
			{
				//除外しオプションなら処理しない
				if (excludedOptions.Any(x => splitText[i].Contains(x)))
				{
					continue;
				}

				foreach (Match match in Regex.Matches(splitText[i], @"\d{9}"))
				{
					int validateCardId = int.Parse(match.Value);
					ValidateAddId(validateCardId, primaryCardParams, normalSkillText, evolSkillText, allParams);
				}
			}
		}
		else
		{
			foreach (Match match in Regex.Matches(str, @"\d{9}"))
			{
				int validateCardId = int.Parse(match.Value);
				ValidateAddId(validateCardId, primaryCardParams, normalSkillText, evolSkillText, allParams);
			}
		}

		if (_relationCardIds.Count > 0)
		{
			RelationCardButton.SetActive(true);
			UpdateRelationCount();
		}
		else
		{
			RelationCardButton.SetActive(false);
		}
	}

	/// <summary>
	/// Adds one candidate id, rejecting the opened card's own base, 0, ids already listed, and the
	/// parsed card or its normal form. When a listed card shares the candidate's base, the listed
	/// one stays unless it is an evolved form and the candidate is the base itself, which replaces
	/// it. Accepted ids are recorded as children of the parsed card and parsed in turn, so the
	/// search follows ids through further cards and stops at rejected ones.
	/// </summary>
	private void ValidateAddId(int validateCardId, CardParameter refRootCardParam, string normalSkillText, string evolSkillText, List<CardParameter> allParams)
	{
		CardParameter rootCardParamREF = CardMaster.GetInstance(_cardMasterId).GetCardParameterFromId(_originalCardId);
		int rootBaseCardId = rootCardParamREF.BaseCardId;
		int validateBaseCardId = CardMaster.GetInstance(_cardMasterId).GetCardParameterFromId(validateCardId).BaseCardId;

		// 自分は排除
		if (validateBaseCardId == rootBaseCardId) return;

		// err排除
		if (validateCardId == 0) return;

		// 既に使用済みであれば排除
		if (_relationCardIds.Contains(validateCardId)) return;

		// 自分の設定を排除
		if (validateCardId == refRootCardParam.CardId) return;

		// 自分の通常状態を排除
		if (validateCardId == refRootCardParam.NormalCardId) return;

		// 進化状態化も踏まえて同BaseCardIdの場合は重複処理しない
		var preRelationCardId = _relationCardIds.FindIndex(cardId => CardMaster.GetInstance(_cardMasterId).GetCardParameterFromId(cardId).BaseCardId == validateBaseCardId);
		if (preRelationCardId >= 0)
		{
			var paramToOverride = CardMaster.GetInstance(_cardMasterId).GetCardParameterFromId(_relationCardIds[preRelationCardId]);

			//NormalCardId->進化の順に処理されるので、NormalCardIdで先に制御する
			if (paramToOverride.BaseCardId == paramToOverride.CardId) return;

			//BaseCardId==validateCardIdであれば進化に差し替え、違うなら処理しない
			if (validateBaseCardId != validateCardId) return;

			_relationCardIds.RemoveAt(preRelationCardId);
		}

		// This id is kept only when its name, BBCode removed, appears in the parsed card's normal
		// or evolved skill text.
		if (validateCardId == 100011010)
		{
			var txt = Global.ConvertToWithoutBBCode(CardMaster.GetInstance(_cardMasterId).GetCardParameterFromId(validateCardId).CardName);
			if (!normalSkillText.Contains(txt) && !evolSkillText.Contains(txt))
			{
				return;
			}
		}

		// Ids with the disable prefix are neither listed nor recorded as children, but
		// ParseIdsFunc still follows them.
		if (!validateCardId.ToString().StartsWith(RELATION_CARD_DISABLE_CARD_ID_HEADER, StringComparison.Ordinal))
		{
			_relationCardIds.Add(validateCardId);

			List<int> childrenCardIdList;
			if (!_relationCardParentDict.TryGetValue(refRootCardParam.CardId, out childrenCardIdList))
			{
				childrenCardIdList = new List<int>();
				_relationCardParentDict.Add(refRootCardParam.CardId, childrenCardIdList);
			}
			childrenCardIdList.Add(validateCardId);
		}

		ParseIdsFunc(allParams, validateCardId);
	}

	/// <summary>
	/// Enters the related-card view at the first card; IsAnimationPlaying is set here and cleared
	/// when the loaded card finishes opening.
	/// </summary>
	private void OnPushRelationCardButton(GameObject g) {
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);

		if (IsAnimationPlaying) return;
		IsAnimationPlaying = true;

		RelationCardButton.SetActive(false);
		RelationWrapperObj.SetActive(true);

		_relationIndex = 0;
		RereshRelation(g);
	}

	/// <summary>
	/// Leaves the related-card view and reopens the original card with its source object, which
	/// also rebuilds the related-card list.
	/// </summary>
	private void OnPushRelationBackButton(GameObject g) {
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SWITCH_MENU);

		if (IsAnimationPlaying) return;

		RelationWrapperObj.SetActive(false);
		RelationBottom.SetActive(false);

		IsAnimationPlaying = true;
		_relationIndex = 0;
		SetCardDetail(_originalCardId, _relationCardBaseGameObject);
		OpenCardAnimation();

		DialogTitleLabel.text = Data.SystemText.Get("Card_0135");
	}

	/// <summary>
	/// In the related-card view steps to the next card, wrapping to the first after the last unless
	/// a page button is the caller; that button is disabled on the last card. Outside the view it
	/// sends OnDragCard the same -70 vector a leftward swipe would.
	/// </summary>
	private void OnPushRightButton(GameObject g) {
		if (IsRelationCardViewing) {
			if (IsAnimationPlaying) return;
			IsAnimationPlaying = true;

			++_relationIndex;
			if (_relationIndex >= _relationCardIds.Count && !_isButtonRelationIndex) _relationIndex = 0;

			RereshRelation(g);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
		} else {
			if (OnDragCard != null) OnDragCard(new Vector2(-70, 0));
		}
	}

	/// <summary>
	/// Page buttons set the flag only around the call, so arrows and swipes still wrap.
	/// </summary>
	private void OnPushRelationNextPageButton(GameObject g)
	{
		_isButtonRelationIndex = true;
		OnPushRightButton(g);
		_isButtonRelationIndex = false;
	}
	
	private void OnPushRelationBackPageButton(GameObject g)
	{
		_isButtonRelationIndex = true;
		OnPushLeftButton(g);
		_isButtonRelationIndex = false;
	}

	/// <summary>
	/// Steps back, wrapping from the first card to the last; outside the view it sends +70 like a
	/// rightward swipe.
	/// </summary>
	private void OnPushLeftButton(GameObject g) {
		if (IsRelationCardViewing) {
			if (IsAnimationPlaying) return;
			IsAnimationPlaying = true;

			--_relationIndex;
			if (_relationIndex < 0) _relationIndex = _relationCardIds.Count - 1;

			RereshRelation(g);
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
		} else {
			if (OnDragCard != null) OnDragCard(new Vector2(70, 0));
		}
	}

	/// <summary>
	/// Both labels use the Card_0217 text with the opened card's name as {0}, followed by a
	/// one-based position: index 0 of 5 shows (1/5).
	/// </summary>
	private void UpdateRelationCount() {
		CardParameter rootCardParamREF = CardMaster.GetInstance(_cardMasterId).GetCardParameterFromId(_originalCardId);
		DialogTitleLabel.text = String.Format(Data.SystemText.Get("Card_0217") + "　({1}/{2})", rootCardParamREF.CardName, _relationIndex + 1, _relationCardIds.Count);

		RelationDes.text = String.Format(Data.SystemText.Get("Card_0217") + "　({1}/{2})", rootCardParamREF.CardName, _relationIndex + 1, _relationCardIds.Count);
	}

	/// <summary>
	/// Arrows stay hidden in the view; next is disabled on the last card and back on the first, so
	/// a single card disables both.
	/// </summary>
	private void UpdateRelationButton() {
		if (IsRelationCardViewing) {
			bool isVisible = false;	// 自分の隣にカードが存在している間は表示しない
			RightButton.SetActive(isVisible);
			LeftButton.SetActive(isVisible);

			RelationNextPageBtn.GetComponent<UIButton>().isEnabled = true;
			RelationBackPageBtn.GetComponent<UIButton>().isEnabled = true;

			if (_relationIndex + 1 >= _relationCardIds.Count)
			{
				RelationNextPageBtn.GetComponent<UIButton>().isEnabled = false;
			}
			if (_relationIndex <= 0)
			{
				RelationBackPageBtn.GetComponent<UIButton>().isEnabled = false;
			}
			return;
		}
	}

	/// <summary>
	/// Loads and shows the related card at _relationIndex. The previous card's material group is
	/// released first, and a foil opened card shows the foil version. Buttons are disabled and the
	/// card hidden until the asynchronous load finishes, then SetCardDetail runs without rebuilding
	/// the list.
	/// </summary>
	private void RereshRelation(GameObject g) {
		UpdateRelationCount();
		Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_assetTokenPathList);
		_assetTokenPathList.Clear();

		var originalCard = CardMaster.GetInstance(_cardMasterId).GetCardParameterFromId(_originalCardId);
		var relationCardId = _relationCardIds[_relationIndex];
		CardParameter cardPrm = CardMaster.GetInstance(_cardMasterId).GetCardParameterFromId(relationCardId);

		if (originalCard.IsFoil)
		{
			relationCardId = cardPrm.FoilCardId;
		}

		AddResourceList(cardPrm);
		CardTexture.SetActive(false);

		SetEnableButtons(false);
		Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(_assetTokenPathList, () => {
			CardTexture.SetActive(true);

			SetCardDetail(relationCardId, g, false);
			OpenCardAnimation();

			SetEnableButtons(true);
		}, true);
	}

	/// <summary>
	/// Queues the art material of the card's normal form: units use the unit path, spells and all
	/// other types the spell path, matching UpdateCardImage.
	/// </summary>
	private void AddResourceList( CardParameter CardPrm )
	{
		int targetCardResId = CardMaster.GetInstance(_cardMasterId).GetCardParameterFromId(CardPrm.NormalCardId).ResourceCardId;
		CardBasePrm.CharaType cardType = CardPrm.CharType;

		switch(cardType)
		{
		case CardBasePrm.CharaType.NORMAL:
			var unitMatPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(targetCardResId.ToString(), ResourcesManager.AssetLoadPathType.UnitCardMaterial, false);
			_assetTokenPathList.Add( unitMatPath );
			break;
		case CardBasePrm.CharaType.SPELL:
			var spellMatPath = Cute.Toolbox.ResourcesManager.GetAssetTypePath(targetCardResId.ToString(), ResourcesManager.AssetLoadPathType.SpellCardMaterial, false);
			_assetTokenPathList.Add( spellMatPath );
			break;
		default:
			var spellMatPath2 = Cute.Toolbox.ResourcesManager.GetAssetTypePath(targetCardResId.ToString(), ResourcesManager.AssetLoadPathType.SpellCardMaterial, false);
			_assetTokenPathList.Add( spellMatPath2 );
			break;
		}
	}

	/// <summary>
	/// Enables multi-touch for pinching, then refuses for external use, during loads or animation,
	/// when already open, for unowned cards in the list, deck, deck page and gacha scenes (the list
	/// counting spot cards), and for banned or limited cards. Otherwise copies the active model
	/// under this object at z -100, scales it to 110 and ends on OnAnimationOver.
	/// </summary>
	private void OnOpenCardViewMode(GameObject g) {
		Input.multiTouchEnabled = true;

		if(isExternalUI) { return; }

		if (!_isAbleTapDialogObject) return;

		if (IsAnimationPlaying) return;
		if (isAnimation) return;
		if (isCardViewMode) return;
		if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.CardAllList && GetPossessionCardNum(true) <= 0) return;
		if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.DeckCardEdit && GetPossessionCardNum(false) <= 0) return;

		if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.NtDeckPage && GetPossessionCardNum(false) <= 0) return;
		if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.Gacha && GetPossessionCardNum(false) <= 0) return;
		
		if (_isBanCard || _isLimitNum) return;

		isCardViewMode = true;
		IsAnimationPlaying = true;

		CardViewBG.SetActive(true);
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_INFO);

		CardBasePrm.CharaType cardType = CardData.CharType;
		if (cardType.IsSpellCard()) {
			ViewCardObject = NGUITools.AddChild(gameObject, SpellCardObject);
		} else if (cardType.IsAmuletCard()) {
			ViewCardObject = NGUITools.AddChild(gameObject, FieldCardObject);
		} else if (cardType.IsFollowerCard()) {
			ViewCardObject = NGUITools.AddChild(gameObject, UnitCardObject);
		}
		UIEventListener.Get(CardViewBG).onDrag = OnCardViewModeDrag;
		iTween.ScaleTo(ViewCardObject, iTween.Hash(
			"Scale", CardViewScale,
			"time", CARD_ANIMATION_TIME
			));
		iTween.RotateTo(ViewCardObject, iTween.Hash(
			"z", CARD_ROTATION,
			"time", CARD_ANIMATION_TIME,
			"oncompletetarget", gameObject,
			"oncomplete", "OnAnimationOver"
			));
		ViewCardObject.transform.localPosition = new Vector3(0, 0, -100);

	}

	/// <summary>
	/// Destroys the copy at once, then tweens the original model to its z so OnAnimationOver clears
	/// the gate set here.
	/// </summary>
	private void OnCloseCardViewMode() {
		if (IsAnimationPlaying) return;
		if (!isCardViewMode) return;
		IsAnimationPlaying = true;

		RemoveCardViewMode();
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);

		CardBasePrm.CharaType cardType = CardData.CharType;
		GameObject cardObj = null;
		if (cardType.IsSpellCard()) {
			cardObj = SpellCardObject;
		} else if (cardType.IsAmuletCard()) {
			cardObj = FieldCardObject;
		} else if (cardType.IsFollowerCard()) {
			cardObj = UnitCardObject;
		}

		iTween.MoveTo(cardObj, iTween.Hash(
			"islocal", true,
			"z", kCARD_POS_Z,
			"time", CARD_ANIMATION_TIME,
			"oncompletetarget", gameObject,
			"oncomplete", "OnAnimationOver"
			));
	}

	/// <summary>
	/// Does nothing when the full-screen view is not open.
	/// </summary>
	private void RemoveCardViewMode() {
		if (isCardViewMode) {
			Destroy(ViewCardObject);
			CardViewBG.SetActive(false);
			isCardViewMode = false;
		}
	}

	/// <summary>
	/// Background taps are ignored while the illustrate view is open; CloseDefault closes that
	/// first.
	/// </summary>
	private void OnCloseCardViewMode(GameObject g) {
		if (isDetailShowing) { return; }

		OnCloseCardViewMode();
	}

	/// <summary>
	/// The favorite state is reread from FavoriteCardList on each refresh, so a change on the
	/// server shows after the next UpdateButtonState.
	/// </summary>
	private void UpdateFavoriteButton() {
		_isFavorite = GameMgr.GetIns().GetDataMgr().FavoriteCardList.Contains(CardData.CardId);
		_favoriteButton.gameObject.SetActive(IsShowFavoriteButton && GetPossessionCardNum(false) > 0 && CardData.IsEnableFavorite && !IsRelationCardViewing);
		SetFavoriteButtonSprite(_isFavorite);
	}

	/// <summary>
	/// The pressed sprite shows the state a tap would switch to: a favorite shows on, and off while
	/// pressed.
	/// </summary>
	private void SetFavoriteButtonSprite(bool isFavorite) {
		const string SPRITE_BASENAME = "btn_favorite_";
		const string SPRITE_SUFFIX_OFF = "off";
		const string SPRITE_SUFFIX_ON = "on";

		_favoriteButton.normalSprite = SPRITE_BASENAME + (isFavorite ? SPRITE_SUFFIX_ON : SPRITE_SUFFIX_OFF);
		_favoriteButton.pressedSprite = SPRITE_BASENAME + (isFavorite ? SPRITE_SUFFIX_OFF : SPRITE_SUFFIX_ON);
	}

	/// <summary>
	/// After the ownership check the button is locked for 0.9 s; the sound matches the state being
	/// switched to.
	/// </summary>
	private void OnClickFavoriteButton(GameObject g) {
		if (!_isFavoriteButtonEnabled) return;

		if(GetPossessionCardNum(false) <= 0) return;

		_isFavoriteButtonEnabled = false;
		StartCoroutine(Timer.DelayMethod(FAVORITE_BUTTON_INVALID_TIME, () => _isFavoriteButtonEnabled = true));

		var nextFavoriteState = !_isFavorite;
		GameMgr.GetIns().GetSoundMgr().PlaySe((nextFavoriteState ? Se.TYPE.SYS_FAVORITE_ON : Se.TYPE.SYS_FAVORITE_OFF));

		ChangeFavoriteState();
	}

	/// <summary>
	/// Sends the opposite of the current favorite state; both result callbacks refresh the buttons,
	/// and success also calls OnChangeCardFavoriteState.
	/// </summary>
	private void ChangeFavoriteState() {
		var nextFavoriteState = !_isFavorite;
		var task = new CardProtectTask();
		task.SetParameter(CardData.CardId, nextFavoriteState);
		StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, OnSuccessProtectCard, null, OnErrorProtectCard, true, false, true, true));
	}

	private void OnSuccessProtectCard(NetworkTask.ResultCode code) {
		UpdateButtonState();
		UpdateCreateLiquefyButton();

		if (OnChangeCardFavoriteState != null) {
			OnChangeCardFavoriteState();
		}
	}

	private void OnErrorProtectCard(int code) {
		UpdateButtonState();
		UpdateCreateLiquefyButton();
	}

	/// <summary>
	/// Builds a fresh CardVoiceData on each refresh; the button needs voices for the current
	/// evolution state, the owner's permission and an owned copy.
	/// </summary>
	private void UpdateVoiceButton() {
		var voiceData = new CardVoiceData(CardData, _cardMasterId);
		var isPlayable = !_isEvolCard && voiceData._voiceListBeforeEvo.Count > 0 ||
						 _isEvolCard && voiceData._voiceListAfterEvo.Count > 0;
		_voiceButton.gameObject.SetActive(isPlayable && IsShowVoiceButton && GetPossessionCardNum(IsShowSpotCard) > 0);
	}

	private void OnClickVoiceButton(GameObject g) {
		_cardVoiceManager.SequentiallyPlay(CardData, _isEvolCard, _cardMasterId);
		noticeWidget.PlaySound(1.8f);
	}

	/// <summary>
	/// Switches between ability and flavor text.
	/// </summary>
	private void OnClickChangeCardTextTypeButton(GameObject g) {
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_TOGGLE_ON);
		_isShowCardAblityText = !_isShowCardAblityText;

		UpdateCardText();
		UpdateButtonState();
	}

	private void UpdateEvolutionButton() {
		if (CardBasePrm.IsFollowerCard(CardData.CharType)) {
			CardEvolButton.gameObject.SetActive(IsShowEvolutionButton && GetPossessionCardNum(IsShowSpotCard) > 0);
			_evolutionButtonLabel.text = Data.SystemText.Get(_isEvolCard ? "Card_0067" : "Card_0030");
		} else {
			CardEvolButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Toggles the evolved side and refreshes art, text and buttons, stopping any voice. The
	/// particle is loaded once: its asset path joins _assetPathList for release, the instance sits
	/// under CardTexture 10 units back at scale 600 on this layer, and it plays when
	/// SetUIParticleShader finishes. Later clicks replay it.
	/// </summary>
	private void OnClickEvolutionButton(GameObject g) {
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_MYPAGE_EVOLVE);

		_isEvolCard = !_isEvolCard;
		UpdateCardImage();
		UpdateCardText();
		UpdateButtonState();
		_cardVoiceManager.Stop();

		if (_evolEffect != null)
		{
			_evolEffect.Play();
		}
		else
		{
			var path = Cute.Toolbox.ResourcesManager.GetAssetTypePath(EVO_EFFECT_PATH, ResourcesManager.AssetLoadPathType.Effect2D, false);
			_assetPathList.Add(path);
			StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetAsync(path, () =>
			{
				var effectObj = Cute.Toolbox.ResourcesManager.LoadObject(
					Cute.Toolbox.ResourcesManager.GetAssetTypePath(EVO_EFFECT_PATH, ResourcesManager.AssetLoadPathType.Effect2D, true), true, false) as GameObject;

				if (effectObj != null)
				{
					var partycle = effectObj.GetComponent<ParticleSystem>();
					var partycleMainModule = partycle.main;
					// Turned off on the loaded prefab before instantiating, so the copy waits for
					// the shader callback to play.
					partycleMainModule.playOnAwake = false;
					_evolEffect = Instantiate(partycle) as ParticleSystem;
					_evolEffect.transform.parent = CardTexture.transform;
					_evolEffect.transform.localPosition = Vector3.back * 10;
					_evolEffect.transform.localRotation = Quaternion.identity;
					_evolEffect.transform.localScale = Vector3.one * EVO_EFFECT_SCALE;
					_evolEffect.gameObject.layer = this.gameObject.layer;

					foreach (Transform eftpar in _evolEffect.GetComponentsInChildren<Transform>())
					{
						eftpar.gameObject.layer = this.gameObject.layer;
					}

					// 奇怪的处理：为了显示遮罩层反而会出现问题，将特效扣出来单独显示在面板之前
					GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(new List<GameObject>() { _evolEffect.gameObject }, () =>
					{
						if (_evolEffect)
						{
							_evolEffect.gameObject.SetActive(true);
							_evolEffect.Play();
						}
					}, 
					true, 
					false);
				}
			}));
		}
	}

	/// <summary>
	/// Greyed out with no orbs. Hidden outside the owner's setting, in the related-card view,
	/// without a regular copy, for foil cards, and for cards that can't be crafted or liquefied
	/// unless they are pre-release.
	/// </summary>
	private void UpdatePremiumCardConversionButton() {
		var button = _premiumCardConversionButton.gameObject;
		UIManager.SetObjectToGrey(button, PlayerStaticData.UserOrbNum <= 0, true);

		if (!IsShowPremiumCardConversionButton || 
			IsRelationCardViewing ||
			GetPossessionCardNum(false) <= 0 ||
			CardData.IsFoil ||
			CardData.IsNotCraftDestruct && !CardData.IsPreReleaseCard) {
			button.SetActive(false);
		} else {
			button.SetActive(true);
		}
	}

	/// <summary>
	/// Checks in order: a regular copy, a running animation, orbs, fewer than three foil copies
	/// including spot cards, then favorite status, which needs an extra confirmation before the
	/// conversion dialog.
	/// </summary>
	private void OnClickPremiumCardConversionButton(GameObject g) {
		if (GetPossessionCardNum(false) <= 0) return;

		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

		if (isAnimation) return;

		SystemText systemTxt = Data.SystemText;
		if (PlayerStaticData.UserOrbNum <= 0) {
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetTitleLabel(systemTxt.Get("Card_0163_1"));
			dialog.SetText(systemTxt.Get("Card_0163_2"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			return;
		}

		var currentFoilCardNum = GameMgr.GetIns().GetDataMgr().GetPossessionCardNum(CardData.FoilCardId, true);
		if (currentFoilCardNum >= 3) {
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetTitleLabel(systemTxt.Get("Card_0164_1"));
			dialog.SetText(systemTxt.Get("Card_0164_2"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
			return;
		}

		if (_isFavorite) {
			DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
			dialog.SetTitleLabel(systemTxt.Get("Card_0165_1"));
			dialog.SetText(systemTxt.Get("Card_0165_2"));
			dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			dialog.SetButtonText(systemTxt.Get("Card_0165_3"));
			dialog.onPushButton1 = CreatePremiumCardConversionDialog;
			return;
		}

		CreatePremiumCardConversionDialog();
	}

	private void CreatePremiumCardConversionDialog() {
		SystemText systemTxt = Data.SystemText;

		DialogBase dialog = UIManager.GetInstance().CreateDialogClose();
		PremiumCardConversionDialogParts dialogParts = Instantiate(_premiumCardConversionDialogPrefab) as PremiumCardConversionDialogParts;
		dialogParts.Initialize(CardData);
		dialog.SetObj(dialogParts.gameObject);
		dialog.SetSize(DialogBase.Size.M);
		dialog.SetTitleLabel(systemTxt.Get("Card_0162_1"));
		dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
		dialog.SetButtonText(systemTxt.Get("Card_0162_7"));
		// A favorite must have its flag cleared first: ConvertPremiumCard is subscribed to
		// OnChangeCardFavoriteState, which runs after the favorite change succeeds, and
		// unsubscribes itself so it converts once.
		dialog.onPushButton1 = () => {
			if (!_isFavorite) {
				ConvertPremiumCard();
				return;
			}

			ChangeFavoriteState();
			OnChangeCardFavoriteState += ConvertPremiumCard;
		};
	}

	private void ConvertPremiumCard() {
		OnChangeCardFavoriteState -= ConvertPremiumCard;

		var task = new PremiumCardConversionTask();
		// Converts all regular copies owned.
		task.SetParameter(CardData.CardId, GetPossessionCardNum(false));
		StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, OnSuccessPremiumCardConversion, null, null, true, false, true, true));
	}

	private void OnSuccessPremiumCardConversion(NetworkTask.ResultCode code) {
		if (OnConvertedPremiumCard != null) {
			OnConvertedPremiumCard(CardData);
		}

		StartCoroutine(StartPremiumCardConversionAnimation());
	}

	/// <summary>
	/// Blocks other actions, plays four particles from the conversion button to the count badge,
	/// then shows the foil card.
	/// </summary>
	private IEnumerator StartPremiumCardConversionAnimation() {
		isAnimation = true;

		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_USE_RED_ETHER);

		yield return StartCoroutine(PlayCardCreateEffect(
			PREMIUM_CARD_CONVERSION_PARTICLE_COLOR,
			_premiumCardConversionButton.transform.position,
			_cardNumLabel.transform.position,
			PREMIUM_CARD_CONVERSION_PARTICLE_NUM
			));

		SetCardDetail(CardData.FoilCardId);

		isAnimation = false;
	}

	[UnityEngine.SerializeField]
	private CardCraftPanel _craftPanel;

	/// <summary>
	/// Shows the craft panel only when allowed and outside the related-card view; in that view the
	/// relation footer shows instead.
	/// </summary>
	private void UpdateCreateLiquefyButton(bool isUpdateHaveRedether = true)
	{
		if (IsShowCraftButtons && !IsRelationCardViewing)
		{
			_craftPanel.gameObject.SetActive(true);
			_craftPanel.UpdateCraftPanel(CardData, isUpdateHaveRedether, IsShortageUI, ShortageNum);
		}
		else
		{
			if (IsRelationCardViewing)
			{
				RelationBottom.SetActive(true);
			}
			_craftPanel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// CardMake performs the sale and calls back; when no regular copy is left, OnLiquefyAllCard
	/// runs before the animation.
	/// </summary>
	private void StartCardDestruct()
	{
		if (!IsAbleToDestruct) return;

		var cardMake = gameObject.GetComponent<CardMake>();
		cardMake.OnCardSell = () =>
		{
			if (GetPossessionCardNum(false) <= 0)
			{
				if (OnLiquefyAllCard != null) OnLiquefyAllCard(CardData);
			}
			StartCoroutine(RunCardDestruct());
		};

		cardMake.StartCardDestruct(CardData.CardId);
	}

	/// <summary>
	/// Plays as many particles as the card's rarity from the count badge to the ether icon, then
	/// counts the ether label up from its shown number to the new total; the label must hold an
	/// integer. Counts, text, buttons and panel refresh next, the owner is told, and a 0.2 s pause
	/// ends the lock.
	/// </summary>
	private IEnumerator RunCardDestruct() {
		isAnimation = true;

		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_GET_RED_ETHER);

		yield return StartCoroutine(PlayCardLiquefyEffect(
			CARD_LIQUEFY_PARTICLE_COLOR,
			_cardNumLabel.transform.position,
			RedEtherIcon.transform.position,
			CardData.Rarity
			));
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", int.Parse(_redEtherHaveValueLabel.text),
			"to", PlayerStaticData.UserRedEtherCount,
			"time", 0.5f,
			"onupdate", "OnUpdateRedEther",
			"oncomplete", "OnCompleteRedEther",
			"easetype", iTween.EaseType.easeOutQuad
			));

		var possessionCardNum = GetPossessionCardNum(false);
		var dataMgr = GameMgr.GetIns().GetDataMgr();
		if (IsShowSpotCard && dataMgr.SpotCardData.ExistsSpotCard(CardData.CardId))
		{
			var spotCardNum = dataMgr.SpotCardData.GetSpotCardNum(CardData.CardId);
			SetCardNumLabel(possessionCardNum, spotCardNum);
		}
		else
		{
			SetCardNumLabel(possessionCardNum);
			// The shadow shows when no copy remains, spot cards included, except in the shortage
			// UI.
			CardShadow.SetActive(GetPossessionCardNum(true) <= 0 && !IsShortageUI);
		}

		UpdateCardText();
		UpdateButtonState();
		if (OnCardNumChange != null)
		{
			OnCardNumChange();
		}
		UpdateCreateLiquefyButton(false);

		if (OnCardSellId != null) OnCardSellId(CardData.CardId);

		yield return new WaitForSeconds(0.2f);
		isAnimation = false;
	}

	/// <summary>
	/// Stops effects from a previous run, bursts at the card, and sends each particle along a
	/// 10-point quadratic Bezier through a random control point within 1.5 of the start on x and y.
	/// After 0.5 s it plays the icon effect and a splash chosen by count 1 to 4; other counts use
	/// the first splash. Rarity 3 gives three trails and SPLASH_3.
	/// </summary>
	private IEnumerator PlayCardLiquefyEffect(Color particleColor, Vector3 particleStartPos, Vector3 particleEndPos, int particleNum) {
		particleStartPos += CARD_DESTROY_PARTICLE_OFFSET;
		particleEndPos += CARD_DESTROY_PARTICLE_OFFSET;

		EffectMgr effectMgr = GameMgr.GetIns().GetEffectMgr();

		effectMgr.Stop(EffectMgr.EffectType.CMN_CRAFT_CARD_1);
		for (int i = 0; i < CardData.Rarity; i++)
		{
			effectMgr.Stop(EffectMgr.EffectType.CMN_CRAFT_TRACK_1);
		}
		effectMgr.Stop(EffectMgr.EffectType.CMN_CRAFT_ICON_1);
		effectMgr.Stop(EffectMgr.EffectType.CMN_CRAFT_SPLASH_1);
		effectMgr.Stop(EffectMgr.EffectType.CMN_CRAFT_SPLASH_2);
		effectMgr.Stop(EffectMgr.EffectType.CMN_CRAFT_SPLASH_3);
		effectMgr.Stop(EffectMgr.EffectType.CMN_CRAFT_SPLASH_4);

		effectMgr.Start(EffectMgr.EffectType.CMN_CRAFT_CARD_1, CardTexture.transform.position).ChangeParticleColor(particleColor);

		for (int i = 0; i < particleNum; i++)
		{
			Effect tempEf = effectMgr.Start(EffectMgr.EffectType.CMN_CRAFT_TRACK_1, particleStartPos);
			tempEf.ChangeParticleColor(particleColor);
			Vector3 pos = new Vector3((((float)UnityEngine.Random.value) * 3) - 1.5f, (((float)UnityEngine.Random.value) * 3) - 1.5f, -1.0f );
			Vector3[] controlPath = MotionUtils.GetBezierQuad( particleStartPos, particleStartPos + pos, particleEndPos, 10 );
			Hashtable posToArgs = iTween.Hash("path", controlPath, "time", 0.5f, "movetopath", false, "easetype", iTween.EaseType.linear);
			iTween.MoveTo(tempEf.GetGameObjIns(), posToArgs);
		}

		yield return new WaitForSeconds(0.5f);

		effectMgr.Start(EffectMgr.EffectType.CMN_CRAFT_ICON_1, particleEndPos).ChangeParticleColor(particleColor);
		var splashId = EffectMgr.EffectType.CMN_CRAFT_SPLASH_1;
		switch(particleNum)
		{
		case 1:
		    splashId = EffectMgr.EffectType.CMN_CRAFT_SPLASH_1;
			break;
		case 2:
		    splashId = EffectMgr.EffectType.CMN_CRAFT_SPLASH_2;
			break;
		case 3:
		    splashId = EffectMgr.EffectType.CMN_CRAFT_SPLASH_3;
			break;
		case 4:
		    splashId = EffectMgr.EffectType.CMN_CRAFT_SPLASH_4;
			break;
		}
		effectMgr.Start(splashId, particleEndPos).ChangeParticleColor(particleColor);
	}

	/// <summary>
	/// CardMake performs the craft; when the total including spot cards becomes 1,
	/// OnCreateFirstCard runs first.
	/// </summary>
	private void StartCardCraft() {
		if (!IsAbleToCraft) { return; }

		var cardMake = gameObject.GetComponent<CardMake>();
		cardMake.OnCardBuy = () =>
		{
			if (GetPossessionCardNum(true) == 1 && OnCreateFirstCard != null)
			{
				OnCreateFirstCard();
			}
			StartCoroutine(RunCardCraft());
		};

		cardMake.StartCardCraft(CardData.CardId);
	}

	/// <summary>
	/// Mirrors RunCardDestruct: particles run from the ether icon to the badge, the count is reread
	/// from the data, and the shadow is hidden since a copy is now owned.
	/// </summary>
	private IEnumerator RunCardCraft() {
		isAnimation = true;

		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_USE_RED_ETHER);

		yield return StartCoroutine(PlayCardCreateEffect(
			CARD_CREATE_PARTICLE_COLOR,
			RedEtherIcon.transform.position,
			_cardNumLabel.transform.position,
			CardData.Rarity
			));
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", int.Parse(_redEtherHaveValueLabel.text),
			"to", PlayerStaticData.UserRedEtherCount,
			"time", 0.5f,
			"onupdate", "OnUpdateRedEther",
			"oncomplete", "OnCompleteRedEther",
			"easetype", iTween.EaseType.easeOutQuad
			));

		UpdateCardNum();
		CardShadow.SetActive(false);
		UpdateCardText();
		UpdateButtonState();
		UpdateCreateLiquefyButton(false);
		if (OnCardNumChange != null)
		{
			OnCardNumChange();
		}

		if (OnCardBuy != null) OnCardBuy();
		yield return new WaitForSeconds(0.2f);
		isAnimation = false;
	}

	/// <summary>
	/// Like PlayCardLiquefyEffect in the other direction: the icon effect starts at the source, and
	/// the card effect, not recolored, plays one unit back from the card after the particles land.
	/// </summary>
	private IEnumerator PlayCardCreateEffect(Color particleColor, Vector3 particleStartPos, Vector3 particleEndPos, int particleNum) {
		EffectMgr effectMgr = GameMgr.GetIns().GetEffectMgr();

		effectMgr.Stop(EffectMgr.EffectType.CMN_CRAFT_ICON_1);
		for (int i = 0; i < particleNum; i++)
		{
			effectMgr.Stop(EffectMgr.EffectType.CMN_CRAFT_TRACK_1);
		}
		effectMgr.Stop(EffectMgr.EffectType.CMN_CRAFT_CARD_2);
		effectMgr.Stop(EffectMgr.EffectType.CMN_CRAFT_SPLASH_1);
		effectMgr.Stop(EffectMgr.EffectType.CMN_CRAFT_SPLASH_2);
		effectMgr.Stop(EffectMgr.EffectType.CMN_CRAFT_SPLASH_3);
		effectMgr.Stop(EffectMgr.EffectType.CMN_CRAFT_SPLASH_4);

		effectMgr.Start(EffectMgr.EffectType.CMN_CRAFT_ICON_1, particleStartPos).ChangeParticleColor(particleColor);

		for (int i = 0; i < particleNum; i++)
		{
			Effect tempEf = effectMgr.Start(EffectMgr.EffectType.CMN_CRAFT_TRACK_1, particleStartPos);
			tempEf.ChangeParticleColor(particleColor);
			Vector3 pos = new Vector3((((float)UnityEngine.Random.value) * 3) - 1.5f, (((float)UnityEngine.Random.value) * 3) - 1.5f, -1.0f);
			Vector3[] controlPath = MotionUtils.GetBezierQuad( particleStartPos, particleStartPos + pos, particleEndPos, 10 );
			Hashtable posToArgs = iTween.Hash("path", controlPath, "time", 0.5f, "movetopath", false, "easetype", iTween.EaseType.linear);
			iTween.MoveTo(tempEf.GetGameObjIns(), posToArgs);

		}

		yield return new WaitForSeconds(0.5f);

		effectMgr.Start(EffectMgr.EffectType.CMN_CRAFT_CARD_2, CardTexture.transform.position + Vector3.back);
		var splashId = EffectMgr.EffectType.CMN_CRAFT_SPLASH_1;
		switch (particleNum)
		{
			case 1:
				splashId = EffectMgr.EffectType.CMN_CRAFT_SPLASH_1;
				break;
			case 2:
				splashId = EffectMgr.EffectType.CMN_CRAFT_SPLASH_2;
				break;
			case 3:
				splashId = EffectMgr.EffectType.CMN_CRAFT_SPLASH_3;
				break;
			case 4:
				splashId = EffectMgr.EffectType.CMN_CRAFT_SPLASH_4;
				break;
		}
		effectMgr.Start(splashId, particleEndPos).ChangeParticleColor(particleColor);
	}

	/// <summary>
	/// Called by name from iTween.ValueTo with each interpolated value.
	/// </summary>
	private void OnUpdateRedEther(int value) {
		_redEtherHaveValueLabel.text = value.ToString();
	}

	/// <summary>
	/// Snaps the label to the exact total when the count-up ends.
	/// </summary>
	private void OnCompleteRedEther() {
		_redEtherHaveValueLabel.text = PlayerStaticData.UserRedEtherCount.ToString();
	}

	[UnityEngine.SerializeField]
	private PurchaseConfirm PurchaseConfirmPrefab;

	[UnityEngine.SerializeField]
	private PremiumCardConversionDialogParts _premiumCardConversionDialogPrefab;

	/// <summary>
	/// Builds the confirm dialog around the purchase panel; buy true shows the craft cost
	/// UseRedEther, false the liquefy gain GetRedEther. onOk runs on the first button. Ignored
	/// during an animation.
	/// </summary>
	private void CreateDialog(Action onOk, bool buy) {
		if (isAnimation) return;

		_craftDialog = UIManager.GetInstance().CreateDialogClose();
		_craftDialog.onPushButton1 = onOk;
		var purchaseConfirm = Instantiate(PurchaseConfirmPrefab) as PurchaseConfirm;
		_craftDialog.SetObj(purchaseConfirm.gameObject);

		int haveRedEther = PlayerStaticData.UserRedEtherCount;
		SystemText systemTxt = Data.SystemText;
		if (buy) {
			_craftDialog.SetTitleLabel(systemTxt.Get("Card_0081"));
			_craftDialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
			_craftDialog.SetButtonText(systemTxt.Get("Dia_CardList_003_Button"));

			int craftcardEtherNum = CardData.UseRedEther;
			purchaseConfirm.SetCardBuy(systemTxt.Get("Common_0205"), haveRedEther, craftcardEtherNum, CardData);
		}
		else {
			_craftDialog.SetTitleLabel(systemTxt.Get("Card_0080"));
			_craftDialog.SetButtonLayout(DialogBase.ButtonLayout.RedBtn_CancelBtn);
			_craftDialog.SetButtonText(systemTxt.Get("Dia_CardList_002_Button"));
			
			int liquefycardEtherNum = CardData.GetRedEther;
			purchaseConfirm.SetCardSell(systemTxt.Get("Common_0205"), haveRedEther, liquefycardEtherNum, CardData.CardName, CardData.IsFoil);
		}
	}

	/// <summary>
	/// Waits one frame, so the reset runs after the newly set ability text.
	/// </summary>
	private IEnumerator DelayResetScrollViewPosition() {
		yield return null;
		ResetScrollViewPosition();
	}

	/// <summary>
	/// Resets all three views whichever is active.
	/// </summary>
	private void ResetScrollViewPosition() {
		UnitCardTextScrollView.ResetPosition();
		SpellCardTextScrollView.ResetPosition();
		SettingCardTextScrollView.ResetPosition();

		UnitCardTextScrollView.UpdateScrollbars(true);
		SpellCardTextScrollView.UpdateScrollbars(true);
		SettingCardTextScrollView.UpdateScrollbars(true);
	}

	/// <summary>
	/// Sets the layer on the object and every descendant.
	/// </summary>
	private void ChangeLayer(GameObject o, int layer) {
		o.layer = layer;
		for (int i = 0; i < o.transform.childCount; ++i) {
			ChangeLayer(o.transform.GetChild(i).gameObject, layer);
		}
	}

	public bool GetIsDetailOn() {
		return isDetailOn;
	}

	/// <summary>
	/// Replaces OnDetailCardUpdate, so each new card hides the arrow buttons; an owner assigning
	/// the property later overrides this.
	/// </summary>
	public void SetDisableArrowButton() {
		OnDetailCardUpdate = () =>
		{
			RightButtonVisible = false;
			LeftButtonVisible = false;
		};
	}

	/// <summary>
	/// Enabling every button also turns on ones that should stay off, such as the end-of-list page
	/// buttons, so the state-based refresh runs again.
	/// </summary>
	public void SetEnableButtons(bool isEnable)
	{
		for (var i = 0; i < _enableButtonList.Length; i++)
		{
			_enableButtonList[i].isEnabled = isEnable;
		}
		_isAbleTapDialogObject = isEnable;

		if (isEnable)
		{
			UpdateButtonState();
			UpdateCreateLiquefyButton();
		}
	}

	void Update() {
		CheckPinchOut();
	}

	/// <summary>
	/// Two touches in the full-screen view open the illustrate view; isDetailShowing prevents
	/// reopening while it is up.
	/// </summary>
	private void CheckPinchOut() {
		if ((Input.touchCount == 2) && isCardViewMode && !isDetailShowing && !IsAnimationPlaying) {
			CreateAnimationTexture();
		}
	}

	/// <summary>
	/// Finds the copy's LOD0 mesh by name for the card type, takes the main texture of its second
	/// material, the art slot set in UpdateCardImage, and passes it to the illustrate widget.
	/// </summary>
	private void CreateAnimationTexture() {
		UnityEngine.Debug.Log("ntRelease flag CreateAnimationTexture:" + Time.realtimeSinceStartup);
		if (ViewCardObject != null) {
				CardBasePrm.CharaType cardType = CardData.CharType;
				String meshFilterStr = string.Empty;
				if (cardType.IsFollowerCard()) {
					meshFilterStr = "md_Card_Unit(LOD0)";
				} else if (cardType.IsSpellCard()) {
					meshFilterStr = "md_Card_Spell(LOD0)";
				} else if (cardType.IsAmuletCard()) {
					meshFilterStr = "md_Card_Field(LOD0)";
				}
				MeshRenderer mr = ViewCardObject.transform.Find(meshFilterStr).gameObject.GetComponent<MeshRenderer>();
				if (mr != null && mr.materials != null && mr.materials.Length > 1) {
					UnityEngine.Debug.Log("ntRelease flag Material Inner Time:" + Time.realtimeSinceStartup);
					Texture tex = mr.materials[1].mainTexture;
					if (illustrateWidget != null) {
						UnityEngine.Debug.Log("ntRelease flag StartIllustrateShowing:" + Time.realtimeSinceStartup);
						illustrateWidget.StartIllustrateShowing(tex);
					}
					isDetailShowing = true;
				}
		}
	}

	private void OnCardViewModeDrag(GameObject go, Vector2 dir) {
		CreateAnimationTexture();
	}

	private void OnExitDetailIllustrate() {
		isDetailShowing = false;
	}

	/// <summary>
	/// Same voice check as UpdateVoiceButton for any card id; false when no parameters are found.
	/// </summary>
	public static bool IsExistVoice(int cardId, bool isEvolCard, CardMaster.CardMasterId cardMasterId = CardMaster.CardMasterId.Default)
	{
		var cardData = CardMaster.GetInstance(cardMasterId).GetCardParameterFromId(cardId);

		if(cardData != null)
		{
			var voiceData = new CardVoiceData(cardData, cardMasterId);
			return !isEvolCard && voiceData._voiceListBeforeEvo.Count > 0 ||
				   isEvolCard && voiceData._voiceListAfterEvo.Count > 0;
		}

		return false;
	}

	/// <summary>
	/// Opens a card by id for callers without a list item: a second call closes without sound, ban
	/// and limit flags come from the caller, a close dialog is created, and isExternalUI is set.
	/// </summary>
	public void ShowCardDetail(int cardID , bool is_bancard = false , bool is_limitnum = false){
		if (isDetailOn) {
			CloseDefault(false);
			return;
		}
		if (IsAnimationPlaying) {
			return;
		}

		isDetailOn = true;
		IsAnimationPlaying = true;
		
		gameObject.SetActive(true);
		DarkPanel.SetActive(true);
		
		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_INFO);

		_dialogForClose = UIManager.GetInstance().DialogManager.CreateDialogBaseOpenCardDetail( this );
		
		_isBanCard  = is_bancard;
		_isLimitNum = is_limitnum;
		
		SetCardDetail(cardID);
		OpenCardAnimation();

		isExternalUI = true;
	}
	
	/// <summary>
	/// Moves this whole hierarchy, models included, to the layer and remembers it for later
	/// dialogs.
	/// </summary>
	public void SetToLayer(int layer) {
		LayerDetail = layer;
		ChangeLayer( this.gameObject, layer );
	}

	private int _shortageCreateMax = 0;
	private int _shortageNum = 0;

	/// <summary>
	/// Remaining copies to craft for the shortage UI: target 3 with 2 owned gives 1, and 0 when no
	/// shortage was set. The setter only stores the shortage; SetCardDetail turns it into the
	/// target.
	/// </summary>
	public int ShortageNum
	{
		get
		{
			if (_shortageNum > 0)
			{
				return _shortageCreateMax - GetPossessionCardNum(false);
			}
			return 0;
		}
		set
		{
			_shortageNum = value;
		}
	}

	/// <summary>
	/// Same placement as AttachShadow, for the ban or limit overlay.
	/// </summary>
	private void AttachCardInfo(GameObject parentObj, GameObject infoObj) {
		Transform parentTransform = parentObj.transform;
		Transform infoTransform = infoObj.transform;

		infoTransform.parent = parentTransform;
		infoTransform.localPosition = new Vector3(0f, 0f, kCARD_POS_Z - 1);	// depthがozに描画されてしまうので、ちょっと下げる
		infoTransform.localRotation = Quaternion.identity;
		infoTransform.localScale = new Vector3(1 / kCARD_SCALE, 1 / kCARD_SCALE, 1);

		infoObj.layer = parentObj.layer;
	}
}
