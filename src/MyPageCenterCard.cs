/*
 * Runs the home-page card display for one deck: a ring of card objects around CardOyaObj, plus up
 * to three large detail cards (one follower, one spell, one field type) cloned under
 * CardDetailTweenObj. Update drives a four-step state machine. It waits for setup and deck data,
 * has UIManager build the chosen deck's cards, lays them out on the ring, then requests the detail
 * cards and hands them to the DetailInit coroutine. After that, UpdateSelectCard follows the index
 * from cardMoveManager, and settingCard copies the selected card's labels and materials onto the
 * matching detail clone. Evolve toggling, the enlarged view mode, voice playback and teardown all
 * share _cardList, _oldIndex and the single _isAfterEvo flag.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cute;
using LitJson;
using Zenvalor;
using UnityEngine;
using Wizard;

/// <summary>
/// 摇摆style1で表示するカード一覧までクラス化した物
/// </summary>
public class MyPageCenterCard : MonoBehaviour
{
	/// <summary>
	/// Resolved to a layer index in Awake; that index is passed with both card build requests.
	/// </summary>
	private readonly string CIRCLE_VIEW_LAYER_NAME = "MyPageCardList";
	/// <summary>
	/// Resting scale of a ring card; SetCardTransform blends from this toward CARD_SCALE_BIG as a
	/// card nears the front, with z fixed at 64 so only width and height grow.
	/// </summary>
	private readonly Vector3 CARD_SCALE_NORMAL = new Vector3(80.0f,80.0f,64.0f);
	private readonly Vector3 CARD_SCALE_BIG = new Vector3(100.0f,100.0f,64.0f);


	/// <summary>
	/// Asset paths taken from the resource manager's shared list in DetailInit and kept so
	/// CardAllDelete can release that group.
	/// </summary>
	private List<string> _cardListAssetPath = new List<string>();
	private CardBasePrm.CharaType _currentCardType = CardBasePrm.CharaType.MAX;
	/// <summary>
	/// Ids of at most three cards, the first spell, follower and field-type card in deck order,
	/// requested as detail cards.
	/// </summary>
	private IList<int> _circleViewCardList = new List<int>();
	/// <summary>
	/// Build stage of the ring: -1 before any build, 0 while initCard runs, 1 once InstantiateCards
	/// finishes; UpdateSelectCard acts only at 1.
	/// </summary>
	private int _scene = -1;

	/// <summary>
	/// Id of the card currently drawn on a detail clone; -1 means none, so the next settingCard
	/// always redraws.
	/// </summary>
	private int _previousCenterCardId = -1;

	/// <summary>
	/// Static, so every instance shares it; settingCard sets it and it is passed to the evolve
	/// button state.
	/// </summary>
	public static int CurrentIndex = 0;

	//デッキ詳細
	public GameObject CardOyaObj;
	public GameObject CardDetailOya;
	[SerializeField]
	private GameObject CardDetailTweenObj;
	[SerializeField]
	private MyPageCardDetail m_CardDetail;
	public MyPageCardDetail CardDetail
	{
		get
		{
			return m_CardDetail;
		}
	}

	public bool CardLoadFinish
	{
		get
		{
			// True from CREATE_WAIT onward, once the ring is laid out; DetailInit waits on it.
			return _cardViewState >= CARD_VIEW_STATE_CREATE_WAIT;
		}
	}

    /// <summary>
    /// Parameters of the card last looked up; settingCard, view mode open and close, and OnEvolved
    /// all overwrite it.
    /// </summary>
    public Wizard.CardParameter CardData
	{
		get;
		private set;
	}

	private CardDetailUI.CardVoiceManager _cardVoiceManager = new CardDetailUI.CardVoiceManager();

	private List<UIBase_CardManager.CardObjData> _cardList;

	/// <summary>
	/// Detail clones, at most one per type, each made once per build and reused for every card of
	/// its type.
	/// </summary>
	private GameObject _followerCardObj;
	private GameObject _spellCardObj;
	private GameObject _amuletCardObj;
	private Transform _followerTransform;
	private Transform _spellCardTransform;
	private Transform _amuletCardTransform;
	private UILabel _followerCostLabel;
	private UILabel _followerLifeLabel;
	private UILabel _followerAtkLabel;
	private UILabel _followerNameLabel;
	private UILabel _spellNameLabel;
	private UILabel _spellCostLabel;
	private UILabel _amuletNameLabel;
	private UILabel _amuletCostLabel;
	/// <summary>
	/// Evolved display flag for the whole view rather than per card; cleared on each new follower
	/// selection and each rebuild.
	/// </summary>
	private bool _isAfterEvo;

	[SerializeField]
	private MyPageCharaMenu cardMoveManager;
	[SerializeField]
	private GameObject CameraCard;
	/// <summary>
	/// Captured once, guarded by _cameraPositionInitializeEnd, so MoveInCameraCard always returns
	/// to the original spot.
	/// </summary>
	private Vector3 _cameraCardPos;
	private bool _cameraPositionInitializeEnd;

	/// <summary>
	/// Step of the Update state machine; it only moves forward until ReloadCardCircle puts it back
	/// to FIRST.
	/// </summary>
	private int _cardViewState;

	private const int CARD_VIEW_STATE_FIRST = 0;
	private const int CARD_VIEW_STATE_LOAD_WAIT = 1;
	private const int CARD_VIEW_STATE_CREATE_WAIT = 2;
	private const int CARD_VIEW_STATE_FINISH = 3;

	/// <summary>
	/// The detail card starts this many degrees around Y from rest and tweens back to 0 over
	/// CARD_ROTATION_ANIM_TIME seconds.
	/// </summary>
	private const float CARD_ROTATION_ANIM_ANGLE_Y = 90.0f;
    private const float CARD_ROTATION_ANIM_TIME = 1.5f;

	private const float TRANSITIONAL_BGM_DELAY_TIME = 0.5f;

	private int _circleCardLayer;

	/// <summary>
	/// Last selection index seen by UpdateSelectCard; the view mode, sound and evolve handlers use
	/// it to index _cardList.
	/// </summary>
	private int _oldIndex;

	/// <summary>
	/// Null until LoadDeckInfo's callback fills it; Update's first step waits on it.
	/// </summary>
	private DisplayDeckListParamData _displayDeckListParamData;

	void Awake()
	{
		_circleCardLayer = LayerMask.NameToLayer(CIRCLE_VIEW_LAYER_NAME);


	}
    public Zenvalor.ZenvalorNoticeWidget widget;

	/// <summary>
	/// Sets CardDetailTweenObj to local y 800, records the camera card position and starts the
	/// deck-list request. It wires the detail panel's view mode, voice and evolve callbacks here,
	/// then builds the notice widget and the view-mode background from resources. Clicking the
	/// background's CardViewBG child closes view mode, and OnOpenCardViewMode relies on cardViewBG
	/// being set here.
	/// </summary>
	void Start()
	{
		var pos = CardDetailTweenObj.transform.localPosition;
		pos.y = 800f;
		CardDetailTweenObj.transform.localPosition = pos;
		SaveCameraFirstPosition();
		LoadDeckInfo();
        this.CardDetail.OnOpenCardViewMode = this.OnOpenCardViewMode;
        this.CardDetail.SetVoiceEvent(this.OnPlayCardSound);
        this.CardDetail.SetEvolvedEvent(this.OnEvolved);

        var widget = GameObject.Instantiate<GameObject>(Cute.Toolbox.ResourcesManager.LoadObject<GameObject>("UI/Zenvalor_NoticeWidget"));
        // Removes the "(Clone)" suffix Unity adds to instantiated copies, so the object keeps its
        // resource name.
        widget.name = widget.name.Replace("(Clone)", string.Empty);
        // The local variable shadows the public field; the field gets the widget component that
        // ChangeEvoDisplay and PlaySound use for notices.
        this.widget = widget.GetComponent<Zenvalor.ZenvalorNoticeWidget>();
        this.widget.AttachParent(this.transform.Find("Root"), Vector3.down * 75f);


        var viewMode = GameObject.Instantiate<GameObject>(Cute.Toolbox.ResourcesManager.LoadObject<GameObject>("UI/ZenvaLor_CardViewModeBG"));
        viewMode.name = viewMode.name.Replace("(Clone)", string.Empty);
        viewMode.transform.parent = this.gameObject.transform;
        viewMode.transform.localPosition = Vector3.back * 100f;
        viewMode.transform.localScale = Vector3.one;
        viewMode.SetLayer(this.gameObject.layer, true);
        cardViewBG = viewMode.transform.Find("CardViewBG").gameObject;
        UIEventListener.Get(cardViewBG).onClick += this.OnCloseCardViewMode;
    }
	private void SaveCameraFirstPosition()
	{
		if( !_cameraPositionInitializeEnd )
		{
			_cameraCardPos = CameraCard.transform.localPosition;
			_cameraPositionInitializeEnd = true;
		}
	}


	/// <summary>
	/// Starts a fresh ring build. It clears any previous ring and its assets, takes the newly built
	/// objects from UIManager, destroys old detail clones, and resets the evolve flag, selection
	/// memory and _scene.
	/// </summary>
	private void initCard() {
		
		if(null != _cardList) CardAllDelete();
		_cardList = UIManager.GetInstance().getCardListObjs();

		_isAfterEvo = false;
		if (null != _followerCardObj) Destroy(_followerCardObj.gameObject);
		if (null != _spellCardObj) Destroy(_spellCardObj.gameObject);
		if (null != _amuletCardObj) Destroy(_amuletCardObj.gameObject);

		_scene = 0;
		_previousCenterCardId = -1;
		InstantiateCards();
	}

	/// <summary>
	/// Parents every ring card to CardOyaObj, turns off its box colliders and spaces the cards
	/// evenly on a circle of radius 2650, each facing the centre. The step is 360 / Count in
	/// integer degrees, starting at -90: with 40 cards it is 9, so card 0 sits at (0, 0, -2650) and
	/// card 10 at (2650, 0, 0). With 7 cards it is 51, leaving a 3-degree gap after the last card.
	/// An empty list skips the loop, so the division never runs.
	/// </summary>
	private void InstantiateCards()
	{
		for (int i = 0; i < _cardList.Count; i++) {
			GameObject setCard = _cardList[i].CardObj;
			foreach (var item in setCard.GetComponentsInChildren<BoxCollider>())
			{
				item.enabled = false;
			}
			setCard.transform.parent = CardOyaObj.transform;
			setCard.transform.localPosition = new Vector3(0f, 0f, 0f);

			setCard.transform.localPosition = MoveAngle (setCard.transform.localPosition, (i * (360 / _cardList.Count)) + -90, 2650f);
			setCard.transform.LookAt (CardOyaObj.transform);
			setCard.SetActive(true);
		}
		// Sizes and lifts the cards for their new positions; _scene then reaches 1, which lets
		// UpdateSelectCard run.
		SetCardTransform();
		_scene++;
	}

	/// <summary>
	/// Waits until the detail card objects exist, the ring is laid out and the menu instance
	/// exists. It then claims the freshly loaded asset paths, clones the first card of each type
	/// into a detail object, destroys the source objects and shows the card at cardIndex.
	/// </summary>
	IEnumerator DetailInit(int cardIndex = 0)
	{
		while (null == UIManager.GetInstance().getSelectCardListObjs()) yield return null;
		while (!CardLoadFinish) yield return null;
		while (null == MyPageMenu.Instance) yield return null;
		var detailCards = UIManager.GetInstance().getSelectCardListObjs();

		// Moving the paths out of the shared list lets CardAllDelete release this group and leaves
		// the shared list empty for the next load.
		_cardListAssetPath.AddRange(Cute.Toolbox.ResourcesManager.CardListAssetPathList);
		Cute.Toolbox.ResourcesManager.CardListAssetPathList.Clear();
		Material BaseTexture = UIManager.GetInstance().getUIBase_CardManager().GetUIBaseSleeveTexture();
		for (int i = 0; i < detailCards.Count; i++) {
			// Field and chant-field cards share the amulet clone; each clone is made only while
			// its field is null, so the first matching card wins.
			_currentCardType = CardMaster.GetInstance().GetCardParameterFromId(detailCards[i].ids).CharType;
			if (_amuletCardObj == null && (_currentCardType == CardBasePrm.CharaType.FIELD || _currentCardType == CardBasePrm.CharaType.CHANT_FIELD))
			{ // aka LAND
				CardInitAmulet(i, detailCards, BaseTexture);
			}
			if (_spellCardObj == null && _currentCardType == CardBasePrm.CharaType.SPELL)
			{
				CardInitSpell (i, detailCards, BaseTexture);
			}
			if (_followerCardObj == null && _currentCardType == CardBasePrm.CharaType.NORMAL)
			{
				CardInitFollower (i, detailCards, BaseTexture);
			}

			if (_followerCardObj != null && _spellCardObj != null && _amuletCardObj != null) {
				// これ以上検索する必要はなし
				break;
			}
		}

		// Source objects serve only as templates for the clones; entries are nulled after destroy
		// so the list holds no dead objects.
		for (int i = 0; i < detailCards.Count; i++)
		{
			Destroy(detailCards[i].CardObj);
			detailCards[i] = null;
		}

		settingCard(cardIndex);
	}

	/// <summary>
	/// Puts a detail clone at its parent's origin with scale (510, 510, 200) and no rotation, and
	/// gives its CardBase child the shared Global pose at unit scale.
	/// </summary>
	private void CardBaseInit(Transform card) {
		card.transform.localPosition = new Vector3(0f,0f,0f);
		card.transform.localScale = new Vector3(510f, 510f, 200f);
		card.transform.localEulerAngles = Vector3.zero;

		Transform CardBase = card.Find("CardBase");
		CardBase.localPosition = Global.CARD_BASE_POS;
		CardBase.localRotation = Quaternion.Euler(Global.CARD_BASE_ROT);
		CardBase.localScale = new Vector3(1,1,1);
	}

	/// <summary>
	/// Clones the ring card at index i as the field-type detail card, caches its cost and name
	/// labels and shows their parents. It then applies the sleeve material, resets the transform
	/// and sets up the specular overlay. The card prefab must contain these child paths.
	/// </summary>
	private void CardInitAmulet(int i, List<UIBase_CardManager.CardObjData> detailCards, Material BaseTexture) {
		GameObject amulet = null;
		GameObject amuletSpecular = null;
		Material macaronSpecular = null;
		ResourcesManager rm = Cute.Toolbox.ResourcesManager;
		Texture amuletTextureTypeA = null;
		Texture amuletTextureTypeN = null;
		_amuletCardObj = NGUITools.AddChild(CardDetailTweenObj, detailCards[i].CardObj);
		amulet = _amuletCardObj;
		amulet.SetActive(true);

		amulet.name = "AmmuletCard";
		_amuletCardTransform = amulet.transform;
		_amuletCostLabel = _amuletCardTransform.Find ("Cost(Clone)/CostLabel").GetComponent<UILabel>();
		_amuletCardTransform.Find ("Cost(Clone)").gameObject.SetActive (true);
		_amuletNameLabel = _amuletCardTransform.Find ("Name(Clone)/NameLabel").GetComponent<UILabel>();
		_amuletCardTransform.Find ("Name(Clone)").gameObject.SetActive (true);
		_amuletCardTransform.Find ("CardBase").GetComponent<MeshRenderer>().material = BaseTexture;
		CardBaseInit (_amuletCardTransform);
		// 星座を設定する。
		amuletSpecular = _amuletCardTransform.Find("SpecularField").gameObject;
		// The material and the two textures go to the overlay's material and its _AOREFSPEC and
		// _BumpMap slots in CardInitSpecular.
		macaronSpecular = rm.LoadObject<Material>(rm.GetAssetTypePath("FieldCardFrameSpecularMat", ResourcesManager.AssetLoadPathType.CardFrameMaterialPlus), true);
		amuletTextureTypeA = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("tx_Card_Field_a_3", ResourcesManager.AssetLoadPathType.CardFrameTextureCommon), true);
		amuletTextureTypeN = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("tx_Card_Field_n_3", ResourcesManager.AssetLoadPathType.CardFrameTextureCommon), true);
		CardInitSpecular(amuletSpecular, macaronSpecular, amuletTextureTypeA, amuletTextureTypeN);
	}

	/// <summary>
	/// Builds the spell detail clone in the same steps as the field-type one, using the
	/// SpecularSpell child and the spell frame assets.
	/// </summary>
	private void CardInitSpell(int i, List<UIBase_CardManager.CardObjData> detailCards, Material BaseTexture) {
		GameObject spell = null;
		GameObject spellSpecular = null;
		Material spellSpecularMat = null;
		ResourcesManager rm = Cute.Toolbox.ResourcesManager;
		Texture spellAMSpecular = null;
		Texture spellRGMap = null;
		_spellCardObj = NGUITools.AddChild(CardDetailTweenObj, detailCards[i].CardObj);
		spell = _spellCardObj;
		spell.SetActive(true);

		spell.name = "SpellCard";
		_spellCardTransform = spell.transform;
		_spellCostLabel = _spellCardTransform.Find ("Cost(Clone)/CostLabel").GetComponent<UILabel>();
		_spellCardTransform.Find ("Cost(Clone)").gameObject.SetActive (true);
		_spellNameLabel = _spellCardTransform.Find ("Name(Clone)/NameLabel").GetComponent<UILabel>();
		_spellCardTransform.Find ("Name(Clone)").gameObject.SetActive (true);
		_spellCardTransform.Find ("CardBase").GetComponent<MeshRenderer>().material = BaseTexture;
		CardBaseInit (_spellCardTransform);
		// 星座を設定する。
		spellSpecular = _spellCardTransform.Find("SpecularSpell").gameObject;
		spellSpecularMat = rm.LoadObject<Material>(rm.GetAssetTypePath("SpellCardFrameSpecularMat", ResourcesManager.AssetLoadPathType.CardFrameMaterialPlus), true);
		spellAMSpecular = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("tx_Card_Spell_a_3", ResourcesManager.AssetLoadPathType.CardFrameTextureCommon), true);
		spellRGMap = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("tx_Card_Spell_n_3", ResourcesManager.AssetLoadPathType.CardFrameTextureCommon), true);
		CardInitSpecular(spellSpecular, spellSpecularMat, spellAMSpecular, spellRGMap);
	}

	/// <summary>
	/// Builds the follower detail clone like the other two, also caching the attack and life labels
	/// that settingCard and ChangeEvoDisplay rewrite.
	/// </summary>
	private void CardInitFollower(int i, List<UIBase_CardManager.CardObjData> detailCards, Material BaseTexture) {
		GameObject follower = null;
		GameObject unitSpecular = null;
		Material unitSpecularMat = null;
		ResourcesManager rm = Cute.Toolbox.ResourcesManager;
		Texture unitAMSpecular = null;
		Texture unitRGMap = null;
		_followerCardObj = NGUITools.AddChild(CardDetailTweenObj, detailCards[i].CardObj);
		follower = _followerCardObj;
		follower.SetActive(true);

		follower.name = "FollowerCard";
		_followerTransform = follower.transform;
		_followerAtkLabel = _followerTransform.Find ("Atk(Clone)/AtkLabel").GetComponent<UILabel> ();
		_followerAtkLabel.gameObject.SetActive (true);
		_followerTransform.Find ("Atk(Clone)").gameObject.SetActive (true);
		_followerLifeLabel = _followerTransform.Find ("Life(Clone)/LifeLabel").GetComponent<UILabel> ();
		_followerTransform.Find ("Life(Clone)").gameObject.SetActive (true);
		_followerCostLabel = _followerTransform.Find ("Cost(Clone)/CostLabel").GetComponent<UILabel> ();
		_followerTransform.Find ("Cost(Clone)").gameObject.SetActive (true);
		_followerNameLabel = _followerTransform.Find ("Name(Clone)/NameLabel").GetComponent<UILabel> ();
		_followerTransform.Find ("Name(Clone)").gameObject.SetActive (true);
		_followerTransform.Find ("CardBase").GetComponent<MeshRenderer>().material = BaseTexture;
		CardBaseInit (_followerTransform);
		// 星座を設定する。
		unitSpecular = _followerTransform.Find("SpecularUnit").gameObject;
		unitSpecularMat = rm.LoadObject<Material>(rm.GetAssetTypePath("UnitCardFrameSpecularMat", ResourcesManager.AssetLoadPathType.CardFrameMaterialPlus), true);
		unitAMSpecular = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("tx_Card_Unit_a_4", ResourcesManager.AssetLoadPathType.CardFrameTextureCommon), true);
		unitRGMap = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("tx_Card_Unit_n_4", ResourcesManager.AssetLoadPathType.CardFrameTextureCommon), true);
		CardInitSpecular(unitSpecular, unitSpecularMat, unitAMSpecular, unitRGMap);
	}

	/// <summary>
	/// Turns the overlay 180 degrees around Y, rebinds its material's shader through Shader.Find by
	/// the same name, assigns the material and both textures, then shows it on layer 18.
	/// </summary>
	private void CardInitSpecular(GameObject specularObj, Material specularMaterial, Texture specularTexture0, Texture specularTexture1) {
		if(specularObj != null)
		{
			specularObj.transform.localRotation = Quaternion.Euler(0f,180f,0f);
			specularMaterial.shader = Shader.Find(specularMaterial.shader.name);
			specularObj.GetComponent<MeshRenderer>().material = specularMaterial;
			specularObj.GetComponent<MeshRenderer>().material.SetTexture("_AOREFSPEC", specularTexture0);
			specularObj.GetComponent<MeshRenderer>().material.SetTexture("_BumpMap", specularTexture1);
			specularObj.SetActive(true);
			specularObj.layer = 18;
		}
	}

	/// <summary>
	/// True once DetailInit has made at least one detail clone.
	/// </summary>
	public bool canMyPageCardMove() {

	  if (_followerCardObj == null && _spellCardObj == null && _amuletCardObj == null) {
		return false;
	  }
	  return true;
	}

	/// <summary>
	/// Polled for selection changes; does nothing until the ring is built, or when the index is
	/// negative or unchanged.
	/// </summary>
	public void UpdateSelectCard ()
	{
		if(_scene != 1) return;

		int newIndex = cardMoveManager.getNowSelIndex ();
		if (newIndex <= -1)
		{
			return;
		}

		if (_oldIndex == newIndex)
		{
			return;
		}

		// Read before _oldIndex changes, so it reflects the card being left. If that card was
		// shown evolved, the new card is redrawn even when it has the same id, as when moving
		// between two copies of one follower; settingCard would otherwise skip it and leave
		// evolved stats showing.
		bool forceGraphicChange = IsAfterEvolution (_oldIndex);

		_oldIndex = newIndex;
		settingCard (newIndex, forceGraphicChange);
	}

	/// <summary>
	/// Shows the ring card at nowIndex on its type's detail clone. It gives CardDetail the base
	/// card id, writes labels and styles, and hides the other clones. It also copies the ring
	/// card's materials onto the clone and updates the evolve button. CurrentIndex and CardData are
	/// set even when the redraw is skipped for an unchanged id.
	/// </summary>
	void settingCard(int nowIndex, bool forceGraphicChange = false)
	{
		if (nowIndex >= _cardList.Count){
			return;}

		int cardId = _cardList [nowIndex].ids;
		CurrentIndex = nowIndex;
		CardData = CardMaster.GetInstance().GetCardParameterFromId(cardId);
		if (_previousCenterCardId == cardId && !forceGraphicChange) return;
		_previousCenterCardId = cardId;

		CardParameter card = CardMaster.GetInstance().GetCardParameterFromId(cardId);
		CardDetail.UpdateCardData(card.NormalCardId);

		_currentCardType = card.CharType;

		if(_currentCardType == CardBasePrm.CharaType.NORMAL)
		{
			// A newly shown follower always starts in base form, so the labels below use unevolved
			// stats.
			_isAfterEvo = false;

			_followerAtkLabel.text = _cardList[nowIndex].Atks;
			_followerLifeLabel.text = _cardList[nowIndex].lifes;
			_followerCostLabel.text = _cardList[nowIndex].Cost;
			_followerNameLabel.text = _cardList[nowIndex].Names;
			Global.SetRepositionNameLabel(_followerNameLabel, _cardList[nowIndex].Names);

			// The clone is switched off while the label styles, which depend on isPremiere, are
			// applied, and switched back on afterwards.
			_followerCardObj.gameObject.SetActive (false);
			UIManager.GetInstance ().getUIBase_CardManager ().SetNumberLabelStyle (_followerAtkLabel, _cardList [nowIndex].isPremiere);
			UIManager.GetInstance ().getUIBase_CardManager ().SetNumberLabelStyle (_followerCostLabel, _cardList [nowIndex].isPremiere);
			UIManager.GetInstance ().getUIBase_CardManager ().SetNumberLabelStyle (_followerLifeLabel, _cardList [nowIndex].isPremiere);
			UIManager.GetInstance ().getUIBase_CardManager ().SetNameLabelStyle (_followerNameLabel, _cardList [nowIndex].isPremiere);
			_followerCardObj.gameObject.SetActive (true);

			// Only one detail clone stays visible; the others may not exist yet, hence the null
			// checks.
			if(_spellCardObj != null)
				_spellCardObj.gameObject.SetActive (false);
			if(_amuletCardObj != null)
				_amuletCardObj.gameObject.SetActive (false);
		}
		else if(_currentCardType == CardBasePrm.CharaType.SPELL)
		{
			_spellNameLabel.text = _cardList [nowIndex].Names;
			Global.SetRepositionNameLabel(_spellNameLabel, _cardList[nowIndex].Names);
			_spellCostLabel.text = _cardList [nowIndex].Cost;

			_spellCardObj.gameObject.SetActive (false);
			UIManager.GetInstance ().getUIBase_CardManager ().SetNumberLabelStyle (_spellCostLabel, _cardList [nowIndex].isPremiere);
			UIManager.GetInstance ().getUIBase_CardManager ().SetNameLabelStyle (_spellNameLabel, _cardList [nowIndex].isPremiere);
			_spellCardObj.gameObject.SetActive (true);

			if(_followerCardObj != null)
				_followerCardObj.gameObject.SetActive (false);
			if(_amuletCardObj != null)
				_amuletCardObj.gameObject.SetActive (false);
		}
		else if(_currentCardType == CardBasePrm.CharaType.FIELD || _currentCardType == CardBasePrm.CharaType.CHANT_FIELD)
		{
			_amuletNameLabel.text = _cardList [nowIndex].Names;
			Global.SetRepositionNameLabel(_amuletNameLabel, _cardList[nowIndex].Names);
			_amuletCostLabel.text = _cardList [nowIndex].Cost;

			_amuletCardObj.gameObject.SetActive (false);
			UIManager.GetInstance ().getUIBase_CardManager ().SetNumberLabelStyle (_amuletCostLabel, _cardList [nowIndex].isPremiere);
			UIManager.GetInstance ().getUIBase_CardManager ().SetNameLabelStyle (_amuletNameLabel, _cardList [nowIndex].isPremiere);
			_amuletCardObj.gameObject.SetActive (true);

			if(_followerCardObj != null)
				_followerCardObj.gameObject.SetActive (false);
			if(_spellCardObj != null)
				_spellCardObj.gameObject.SetActive (false);
		}

		// カードのデータからゲームオブジェクトと見た目を参照
		Transform cardTransform = _cardList [nowIndex].CardObj.transform;
		GameObject cardObj = null;
		LODGroup card_lod = null;
		LODGroup lod = null;
		switch (_currentCardType)
		{
		case CardBasePrm.CharaType.FIELD:
		case CardBasePrm.CharaType.CHANT_FIELD:
			cardObj = _amuletCardObj.gameObject;
			card_lod = cardTransform.GetComponent<LODGroup>();
			lod = _amuletCardTransform.GetComponent<LODGroup>();
			break;
		case CardBasePrm.CharaType.NORMAL:
			cardObj = _followerCardObj.gameObject;
			card_lod = cardTransform.GetComponent<LODGroup>();
			lod = _followerTransform.GetComponent<LODGroup>();
			break;
		case CardBasePrm.CharaType.SPELL:
			cardObj = _spellCardObj.gameObject;
			card_lod = cardTransform.GetComponent<LODGroup>();
			lod = _spellCardTransform.GetComponent<LODGroup>();
			break;
		}
		
		// At each LOD level the clone's first renderer takes the ring card's first-renderer shared
		// materials, so the clone shows the selected card's art. The loop length comes from the
		// clone, so the ring card needs at least as many levels.
		LOD[] lodsSource = lod.GetLODs();
		LOD[] lodsTarget = card_lod.GetLODs();
		
		for (int i = 0, max = lodsSource.Length; i < max; ++i)
		{
			LOD targetLOD = lodsSource[i];
			LOD sourceLOD = lodsTarget[i];
			targetLOD.renderers[0].sharedMaterials = sourceLOD.renderers[0].sharedMaterials;
		}

		// OnCloseCardViewMode tweens the clone's local z to kCARD_POS_Z; this puts it back at the
		// origin.
		cardObj.transform.localPosition = Vector3.zero;	
		if(m_CardDetail != null && m_CardDetail.CardDetailWindow != null)
		{
			m_CardDetail.CardDetailWindow.ChangeStateSinkaButton(CurrentIndex);
		}
	}

	/// <summary>
	/// Uses each ring card's world z to raise and enlarge the cards in front of z = -7.3. posRate
	/// is the easeInExpo ease of the distance past that plane; the card is lifted to local y 100 ×
	/// posRate and scaled between the two constants. Example: posRate 0.5 gives y 50 and scale (90,
	/// 90, 64), while a card at z of -7.3 or more gets y 0 and the normal scale.
	/// </summary>
	public void SetCardTransform()
	{
		for (int i = 0; i < _cardList.Count; i++) {
			float posRate;
			if (_cardList [i].CardObj.transform.position.z < -7.3f) {
				posRate = MotionUtils.GetEase (Mathf.Abs (_cardList [i].CardObj.transform.position.z + 7.3f), MotionUtils.EaseType.easeInExpo);
			} else {
				posRate = 0;
			}
			_cardList [i].CardObj.transform.localPosition = new Vector3 (_cardList [i].CardObj.transform.localPosition.x, 100f * posRate, _cardList [i].CardObj.transform.localPosition.z);
			_cardList [i].CardObj.transform.localScale = CARD_SCALE_NORMAL + (CARD_SCALE_BIG - CARD_SCALE_NORMAL) * posRate;
		}
	}

	public void PlayCardRotationAnime (int index, bool isRightRotate)
	{
		StartCoroutine (RunCardRotationAnime (index, isRightRotate));
	}

	/// <summary>
	/// Resets the detail panel's card angle and waits one frame. It then turns CardDetailTweenObj
	/// 90 degrees around Y, negative when isRightRotate and positive otherwise, and tweens it back
	/// to 0 over 1.5 seconds with easeOutExpo.
	/// </summary>
	IEnumerator RunCardRotationAnime (int index, bool isRightRotate)
	{
		CardDetail.ResetAngleCardObj();
		yield return null;
		if (isRightRotate)
		{
			CardDetailTweenObj.transform.rotation = Quaternion.Euler (new Vector3(CardDetailTweenObj.transform.rotation.x, -CARD_ROTATION_ANIM_ANGLE_Y, CardDetailTweenObj.transform.rotation.z));
			iTween.RotateTo (CardDetailTweenObj.gameObject, iTween.Hash ("y", 0f, "time", CARD_ROTATION_ANIM_TIME, "easetype", iTween.EaseType.easeOutExpo));
		}
		else
		{
			CardDetailTweenObj.transform.rotation = Quaternion.Euler (new Vector3(CardDetailTweenObj.transform.rotation.x, CARD_ROTATION_ANIM_ANGLE_Y, CardDetailTweenObj.transform.rotation.z));
			iTween.RotateTo (CardDetailTweenObj.gameObject, iTween.Hash ("y", 0f, "time", CARD_ROTATION_ANIM_TIME, "easetype", iTween.EaseType.easeOutExpo));
		}
	}

	/// <summary>
	/// Toggles the follower clone between base and evolved form when the card at index can evolve,
	/// rewriting the four labels and material slot 1 with base or evolved art. Evolving also plays
	/// the card voice when enabled and available and shows a notice. Slot 2 always gets the clan's
	/// class icon. The card then swings in, and OnEvolvedUpdate receives the index.
	/// </summary>
	public void ChangeEvoDisplay (int index, int dragVal = 0)
	{
		if(isEvo(index) == false) return;

		if (index >= _cardList.Count) return;
		if (index <= -1) return;

		// Works on the follower clone only, so a follower must already have been shown.
		LODGroup lodGroup = _followerTransform.GetComponent<LODGroup> ();
		LOD[] lods = lodGroup.GetLODs ();

		// Renderer.materials returns a copy of the array, so edits take effect only through the
		// sharedMaterials assignment below.
		Material[] materials = lods[0].renderers[0].materials;

		CardParameter card = CardMaster.GetInstance().GetCardParameterFromId(_cardList[index].ids);
		int _voiceCardId;
		if(_isAfterEvo == false)
		{
			_isAfterEvo = true;
			_followerCostLabel.text = _cardList [index].Evo_Costs;
			_followerLifeLabel.text = _cardList [index].Evo_lifes;
			_followerAtkLabel.text = _cardList [index].Evo_Atks;
			_followerNameLabel.text = _cardList [index].Evo_Names;
			materials [1] = Cute.Toolbox.ResourcesManager.FindCardMaterial (card.ResourceCardId, ResourcesManager.AssetLoadPathType.UnitCardMaterial, true, false, CardBasePrm.CharaType.NORMAL);
			_voiceCardId = _cardList [index].ids;
			if(OpenFlagMgr.IsEnabled(OpenFlagType.CARD_VOICE_FLAG) && CardDetailUI.IsExistVoice(_voiceCardId, true) == true)
			{
				_cardVoiceManager.SequentiallyPlay(card, true);
			}
            this.widget.PlayNotice(SystemText.Get("Nt_MyPage_003"), 1.8f);
		}
		else
		{
			_isAfterEvo = false;
			_followerCostLabel.text = _cardList [index].Cost;
			_followerLifeLabel.text = _cardList [index].lifes;
			_followerAtkLabel.text = _cardList [index].Atks;
			_followerNameLabel.text = _cardList [index].Names;
			materials [1] = Cute.Toolbox.ResourcesManager.FindCardMaterial (card.ResourceCardId, ResourcesManager.AssetLoadPathType.UnitCardMaterial, false, false, CardBasePrm.CharaType.NORMAL);
		}
		materials [2] = CardCreatorBase.GetSharedClassIconMaterial(_cardList[index].clan);

		// Each LOD's first renderer gets the same slots 1 and 2, but slot 0 comes from that
		// renderer first, so each level keeps its own base material.
		foreach (var renderer in lods.Select(x => x.renderers[0]))
		{
			materials[0] = renderer.materials[0];
			renderer.sharedMaterials = materials;
		}

		// With no drag the swing follows the new state: right after evolving, left after
		// reverting; a negative drag swings right and a positive one left.
		if(dragVal == 0)
		{
			PlayCardRotationAnime (index, IsAfterEvolution (index));
		}
		else
		{
			PlayCardRotationAnime (index, (dragVal < 0 ? true : false));
		}

        if(OnEvolvedUpdate != null)
        {
            OnEvolvedUpdate(index);
        }
	}

	/// <summary>
	/// One flag covers the whole view, so the result is the same for every index.
	/// </summary>
	public bool IsAfterEvolution (int index)
	{
		return _isAfterEvo;
	}

	/// <summary>
	/// False for a missing list or an out-of-range index; otherwise the card's EvolOk flag.
	/// </summary>
	public bool isEvo (int index)
	{
		if (null == _cardList) return false;
		if (index >= _cardList.Count) return false;
		if (index <= -1) return false;

		return _cardList [index].EvolOk;
	}

	/// <summary>
	/// Offsets my in the XZ plane by speed units at angle degrees, measured from +X toward +Z,
	/// leaving y as it is; angle -90 with speed 2650 gives (0, 0, -2650).
	/// </summary>
	private Vector3 MoveAngle(Vector3 my,float angle, float speed){
		
		float sx = Mathf.Cos (angle* Mathf.PI / 180) * speed;
		float sy = Mathf.Sin (angle* Mathf.PI / 180) * speed;

		return new Vector3 (my.x+sx,my.y,my.z+sy);
	}

	/// <summary>
	/// Returns the live list, so callers share this component's ring entries.
	/// </summary>
	public List<UIBase_CardManager.CardObjData> getCardList() {
		return _cardList;
	}

	private void OnDestroy() {
		// NR1333＞7.2.3（#30458）BP_54710_ＤＭページのデッキ一覧表示に関して
		// カード、アセットの削除
		CardAllDelete();
	}
	
	/// <summary>
	/// Releases the asset group recorded in DetailInit, destroys every ring card object and empties
	/// _cardList. It then destroys the follower and spell detail clones and clears their fields.
	/// </summary>
	private void CardAllDelete() {
		Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_cardListAssetPath);
		_cardListAssetPath.Clear();
		
		// NR1555＞7.3.1（#31476）BP_37208_ＤＭページの一部モデルのデータロードの最適化
		// カードの生成アセット削除
		if (null != _cardList) {
			foreach (var card in _cardList)
			{
				// アセット削除済みのオブジェクト参照するのでここで破棄する
				GameObject.Destroy(card.CardObj);
			}
			// Nulling entries before replacing the list clears them for anyone still holding the
			// old list from getCardList.
			for (int i = 0; i < _cardList.Count; i++) {
				_cardList[i] = null;
			}
			_cardList = new List<UIBase_CardManager.CardObjData>();
		}
		
		if ( _followerCardObj != null ) {
			
			Object.Destroy( _followerCardObj );
			_followerCardObj = null;
		}
		
		if ( _spellCardObj != null ) {
			
			Object.Destroy( _spellCardObj );
			_spellCardObj = null;
		}
	}

	/// <summary>
	/// Starts the camera card 2000 units above its first recorded local position and tweens it back
	/// down over CARD_ANIMATION_TIME with easeOutExpo.
	/// </summary>
	public void MoveInCameraCard()
	{
		SaveCameraFirstPosition();
		CameraCard.transform.localPosition = _cameraCardPos + Vector3.up * 2000f;
		iTween.MoveTo(CameraCard.gameObject, iTween.Hash("position", _cameraCardPos,
			"time", CARD_ANIMATION_TIME,
			"islocal", true,
			"easetype", iTween.EaseType.easeOutExpo));
	}

	/// <summary>
	/// BP_48634「TOP画面デッキ左右切り替え不具合」
	/// 最後に使用したデッキを返す
	/// </summary>
	/// <returns></returns>
	private DeckData GetLastBattleDeck(out Format format)
	{
		// Every input comes from values saved at the last battle: default or custom, deck id,
		// format, and for custom decks the card list and sleeve id.
		bool isDefaultDeck = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.LAST_BATTLE_IS_DEFAULT_DECK_FOR_MYPAGE);
		int lastDeckId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_ID_FOR_MYPAGE);
		var lastFormatId = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_FORMAT_FOR_MYPAGE);
		var tempFormat = (Format)lastFormatId;

		// ローテスタンダードは概念が途中から変わった関係でこうせざるをえない
		if (tempFormat == Format.Max || tempFormat == Format.Hof)
		{
			tempFormat = Format.Unlimited;
		}

		// デフォルトデッキだったら
		if (isDefaultDeck)
		{
			// 最大にかき換える
			format = Format.Max;

			// おすすめデッキから探して返す
			if (GameMgr.GetIns().GetDataMgr().GetRecommendDeckList().ContainsKey(lastDeckId))
			{
				// Recommended decks are tried first, then default decks by the saved id, then by
				// that id plus 90. Format stays Max on this path, and the caller reuses it when
				// falling back to the first custom deck.
				return GameMgr.GetIns().GetDataMgr().m_RecommendDeckDataDict[lastDeckId];
			}

			// デフォルトデッキから探して返す
			var lastDeck = _displayDeckListParamData.GetDeckListByAttribute(DeckAttributeType.DefaultDeck, Format.All).FirstOrDefault(deck => deck.GetDeckID() == lastDeckId);
			if (lastDeck != null)
			{
				return lastDeck;
			}

			// それでもダメだった場合
			int classOffsetId = lastDeckId + 90;
			lastDeck = _displayDeckListParamData.GetDeckListByAttribute(DeckAttributeType.DefaultDeck, Format.All).FirstOrDefault(deck => deck.GetDeckID() == classOffsetId);
            if (lastDeck != null)
			{
				return lastDeck;
			}
		}
		else
		{
			// カスタムデッキだったら
			// カスタムデッキから探して返す
			format = tempFormat;
			// With a JSON list of exactly 40 ids and a sleeve id that parses as a long, the saved
			// deck counts as complete.
			List<int> cardListIds = JsonMapper.ToObject<List<int>>(PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_CARD_LIST));
			long sleeveId;
			bool isSleeveIdParce = long.TryParse(PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_SLEEVE_ID), out sleeveId);
			bool isCompleteDeck = false;

			if (cardListIds != null && cardListIds.Count == 40 && isSleeveIdParce)
			{
				isCompleteDeck = true;
			}

			// Only a displayable custom deck with the saved id in the mapped format is returned;
			// complete saved data is sorted and written into it first.
			var lastDeck = _displayDeckListParamData.GetDeckListByAttribute(DeckAttributeType.CustomDeck, tempFormat).FirstOrDefault(deck => deck.GetDeckID() == lastDeckId);
			if (lastDeck != null && lastDeck.IsDisplayable())
			{
				if (isCompleteDeck)
				{
                    long.TryParse(PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.LAST_BATTLE_DECK_SLEEVE_ID), out sleeveId);
                    cardListIds = UIManager.GetInstance().getUIBase_CardManager().SortIDList(cardListIds, CardMaster.CardMasterId.Default, false);

					lastDeck.SetCardIdList(cardListIds);
					lastDeck.SetDeckSleeveID(sleeveId);
					lastDeck.SetDeckIsComplete(true);
				}
				
				return lastDeck;
			}
		}
		// On null, Update falls back to the first custom deck of the returned format, then to the
		// first default deck.
		return null; // 見つからんかった
	}

	public int GetDetailCardCount()
	{
		return _circleViewCardList.Count;
	}
	
	/// <summary>
	/// Advances the build at most one step per frame, unless a battle end is in progress. FIRST
	/// keeps the black fade up until setup finishes and the deck list arrives, then locks view
	/// changes and loads a deck. LOAD_WAIT lays out the ring and requests one detail card per type.
	/// CREATE_WAIT unlocks view changes, starts DetailInit and opens the fade.
	/// </summary>
	void Update()
	{
		if (GameMgr.GetIns() != null && GameMgr.GetIns().isCallingBattleEnd)
		{
			return;
		}
		switch (_cardViewState)
		{
		case CARD_VIEW_STATE_FIRST:

			UIManager.GetInstance().CreatFadeBlack();
			if (UIManager.GetInstance().IsWizardSetupFinish() && _displayDeckListParamData != null)
			{
				UIManager.GetInstance().Force_Increment_LockCountChangeView();

				// The state advances before the load call, so the load is requested only once.
				_cardViewState++;
				Format format;
				var lastDeck = GetLastBattleDeck(out format);
				if (lastDeck != null)
				{
					UIManager.GetInstance().MyPageHomeCardLoadDeck(gameObject, lastDeck, _circleCardLayer);
				}
				else
				{
					// なんか取得できなかったらとりあえずはじめのデッキにしておく
					var deckData = _displayDeckListParamData.GetDeckListByAttribute(DeckAttributeType.CustomDeck, format).FirstOrDefault();
					if (deckData != null && deckData.IsDisplayable())
					{
						UIManager.GetInstance().MyPageHomeCardLoadDeck(gameObject, deckData, _circleCardLayer);
					}
					else
					{
						// First() throws on an empty sequence, so a default deck must exist here.
						UIManager.GetInstance().MyPageHomeCardLoadDeck(gameObject, _displayDeckListParamData.GetDeckListByAttribute(DeckAttributeType.DefaultDeck, Format.All).First(), _circleCardLayer);
					}
				}
			}
			break;
		case CARD_VIEW_STATE_LOAD_WAIT:
			if (UIManager.GetInstance().isCardCreatEnd())
			{
				_cardViewState++;
				initCard();

				var card_list = UIManager.GetInstance().getCardListObjs();
				_circleViewCardList = new List<int>();

				// At most one id per type, in deck order; a deck holding only followers requests a
				// single detail card.
				bool playSpell = false, playFollower = false, playLand = false;
				for (int i = 0; i < card_list.Count; i++)
				{
					CardBasePrm.CharaType card_type = CardMaster.GetInstance().GetCardParameterFromId(card_list[i].ids).CharType;
					if(playSpell == false && card_type == CardBasePrm.CharaType.SPELL)
					{
						_circleViewCardList.Add(card_list[i].ids);
						playSpell = true;
					}

					if(playFollower == false && card_type == CardBasePrm.CharaType.NORMAL)
					{
						_circleViewCardList.Add(card_list[i].ids);
						playFollower = true;
					}

					if(playLand == false && (card_type == CardBasePrm.CharaType.FIELD || card_type == CardBasePrm.CharaType.CHANT_FIELD))
					{
						_circleViewCardList.Add(card_list[i].ids);
						playLand = true;
					}
					
					if (playFollower && playSpell && playLand) break;
				}
				// The CREATE_WAIT step waits for this second build, and DetailInit collects its
				// results.
				UIManager.GetInstance().CardLoadSelect(base.gameObject, _circleViewCardList, _circleCardLayer);
			}
			break;
		case CARD_VIEW_STATE_CREATE_WAIT:
			if (UIManager.GetInstance().isCardCreatEnd())
			{
				_cardViewState++;
				// Releases the lock taken in FIRST, so each build takes and releases it once.
				UIManager.GetInstance().Force_Decrement_LockCountChangeView();
				StartCoroutine (DetailInit (cardMoveManager.getNowSelIndex ()));


				// NE独自演出　ローディング画面が表示中だったらブラックフェードを解除する
				if (UIManager.GetInstance().NtIsHasBlackFade())
				{
					UIManager.GetInstance().CreatFadeOpen();
				}

			}
			break;
		}
	}

	/// <summary>
	/// Clears the deck list and requests it again, running the network coroutine on UIManager. The
	/// callback stores the new list, then invokes onFinish. Until then, Update's first step keeps
	/// waiting.
	/// </summary>
	public void LoadDeckInfo(System.Action onFinish = null)
	{
		_displayDeckListParamData = null;
		var task = new DeckInfoTask();
		task.SetParameter(Format.All);
		// NE独自ネットワークリトライ
		UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task
                                            , (result) =>
		{
			_displayDeckListParamData = task.DisplayDeckListParamData;
			onFinish.Call();
		}
		, null
		, null, isLockNetworkState: true));
	}

	/// <summary>
	/// Only a finished build can reload: it requests fresh deck data, tears down the cards and
	/// sends Update back to FIRST, which waits for the new data.
	/// </summary>
	public void ReloadCardCircle()
	{
		if (_cardViewState == CARD_VIEW_STATE_FINISH)
		{
			LoadDeckInfo();
			CardAllDelete();
			_cardViewState = CARD_VIEW_STATE_FIRST;
		}
	}

	public System.Action<int> OnEvolvedUpdate { get; set; }

	public System.Action<bool> OnShowViewMode { get; set; }

	/// <summary>
	/// Set when a view-mode tween starts and cleared by OnAnimationOver when it completes; while
	/// set, both open and close are ignored.
	/// </summary>
	private bool IsAnimationPlaying = false;

    public bool isCardViewMode = false;
	private const float CARD_ANIMATION_TIME = 0.3f;
	private static readonly float kCARD_POS_Z = -4.0f;
    private const float CARD_ROTATION = 90f;

	private GameObject ViewCardObject;
	
	/// <summary>
	/// Opens the enlarged view of the current card, unless a tween is running, it is already open,
	/// or the scene is CardAllList. It clones the matching detail object, hides its specular
	/// children, and scales and turns it 90 degrees around Z over CARD_ANIMATION_TIME at z -250. It
	/// then plays the voice and hides the detail panel and banner.
	/// </summary>
	private void OnOpenCardViewMode()
	{
		if (IsAnimationPlaying) return;
		if (isCardViewMode) return;
		if (UIManager.GetInstance().GetCurrentScene() == UIManager.ViewScene.CardAllList) return;

        isCardViewMode = true;
        IsAnimationPlaying = true;

        cardViewBG.SetActive(true);

		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_INFO);

		// _oldIndex is the last selected ring index, so _cardList must reach it.
		int cardID = _cardList[_oldIndex].ids;
		CardData = CardMaster.GetInstance().GetCardParameterFromId (cardID);
		CardBasePrm.CharaType cardType = CardData.CharType;
		if (CardBasePrm.IsSpellCard (cardType))
		{
			ViewCardObject = NGUITools.AddChild(gameObject, _spellCardObj);
		}
		else if (CardBasePrm.IsAmuletCard (cardType))
		{
			ViewCardObject = NGUITools.AddChild(gameObject, _amuletCardObj);
		}
		else if (CardBasePrm.IsFollowerCard (cardType))
		{
			ViewCardObject = NGUITools.AddChild(gameObject, _followerCardObj);
		}
		// 星座が星座枠より前に出ているのを修正
		if (ViewCardObject != null)
		{
			foreach (var specular in ViewCardObject.GetComponentsInChildren<Transform>())
			{
				// Matches the SpecularField, SpecularSpell and SpecularUnit overlays set up by the
				// CardInit methods.
				if (specular.name.StartsWith("S") && specular.name.Contains("Specular"))
				{
					specular.gameObject.SetActive(false);
				}
			}
		}
		ViewCardObject.SetLayer(gameObject.layer, true);
        
		// カードの縮尺を変更
		iTween.ScaleTo(ViewCardObject, iTween.Hash("Scale", CardViewScale, "time", CARD_ANIMATION_TIME));
        // 縮尺を変更した際に90度回転を入れることで表裏をわかりやすくする
        iTween.RotateTo(ViewCardObject, iTween.Hash("z", CARD_ROTATION, "time", CARD_ANIMATION_TIME, "oncompletetarget", gameObject, "oncomplete", "OnAnimationOver"));

    ViewCardObject.transform.localPosition = new Vector3(0f, 0f, -250f);

		PlaySound (cardID);
		if (OnShowViewMode != null) OnShowViewMode(true);
		CardDetail.HideSimpleDetail();
        CardDetail.ShowOrHideBanner(false);
	}

	/// <summary>
	/// カード拡大した時のバックレイヤー
	/// </summary>
	private GameObject cardViewBG;
	private readonly Vector3 CardViewScale = new Vector3(150f, 150f, 1f);

	/// <summary>
	/// Background click handler, ignored during a tween or when view mode is closed. It destroys
	/// the enlarged copy, hides the background, plays the cancel sound, tweens the current detail
	/// clone to z kCARD_POS_Z and restores the banner.
	/// </summary>
	private void OnCloseCardViewMode(GameObject go)
	{
		if (IsAnimationPlaying) return;
		if (!isCardViewMode) return;
		
		IsAnimationPlaying = true;
		isCardViewMode = false;

		Destroy(ViewCardObject);
        cardViewBG.SetActive(false);

		GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);

		int cardID = _cardList[_oldIndex].ids;
		CardData = CardMaster.GetInstance().GetCardParameterFromId (cardID);
		CardBasePrm.CharaType cardType = CardData.CharType;
		GameObject cardObject = null;
		if (CardBasePrm.IsSpellCard (cardType))
		{
			cardObject = _spellCardObj;
		}
		else if (CardBasePrm.IsAmuletCard (cardType))
		{
			cardObject = _amuletCardObj;
		}
		else if (CardBasePrm.IsFollowerCard (cardType))
		{
			cardObject = _followerCardObj;
		}

        iTween.MoveTo(cardObject, iTween.Hash("islocal", true, "z", kCARD_POS_Z, "time", CARD_ANIMATION_TIME, "oncompletetarget", gameObject, "oncomplete", "OnAnimationOver"));
		if (OnShowViewMode != null) OnShowViewMode(false);
		CardDetail.ShowOrHideBanner(true);
	}

	/// <summary>
	/// ボイスボタン処理
	/// </summary>
	/// <param name="cardID"></param>
	private void OnPlayCardSound(int cardID)
	{
		// Passes true so the widget notice accompanies the voice button.
		PlaySound(cardID, true);
	}

	/// <summary>
	/// Plays the base or evolved voice, chosen by the shared evolved flag, only when that voice
	/// exists and the voice feature flag is on.
	/// </summary>
	private void PlaySound(int cardID, bool showWidgetNotice = false)
	{
		//エボカードかどうか判定
        if (CardDetailUI.IsExistVoice(cardID, IsAfterEvolution(_oldIndex)) && Zenvalor.OpenFlagMgr.IsEnabled(OpenFlagType.CARD_VOICE_FLAG))
        {
            var carddata = CardMaster.GetInstance().GetCardParameterFromId(cardID);
            _cardVoiceManager.SequentiallyPlay(carddata, IsAfterEvolution(_oldIndex));
            if (showWidgetNotice && this.widget != null)
                this.widget.PlaySound(1.8f);
        }
	}

	/// <summary>
	/// Toggles the evolved display for the card at _oldIndex, with dragValue choosing the swing
	/// direction; for followers it also plays the evolve sound and restarts the evolve effect.
	/// </summary>
	public void OnEvolved(int cardID, int dragValue)
	{
		ChangeEvoDisplay(_oldIndex, dragValue); // Keep the detail in Top Screen

        int cardId = _cardList[_oldIndex].ids;
		CardData = CardMaster.GetInstance().GetCardParameterFromId(cardId);
		if (CardBasePrm.IsFollowerCard(CardData.CharType))
		{
			GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_MYPAGE_EVOLVE);
			GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_MYPAGE_EVO_1);
			GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_MYPAGE_EVO_1, new Vector3(0, CARD_ANIMATION_TIME, 0));
		}
    }

    /// <summary>
    /// The open and close tweens name this method as their oncomplete callback, so a rename must
    /// change both strings.
    /// </summary>
    private void OnAnimationOver()
    {
        IsAnimationPlaying = false;
	}
}
