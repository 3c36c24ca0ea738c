/*
 * Runs the card pack opening sequence. A box animation plays first, then cards are dealt face down
 * in pages of up to eight. The player flips them by swiping, or they open automatically, and they
 * end in a grid of results. Init wires the buttons and scene objects, StartInstantiateCardPack
 * loads the sound cue sheet, InstantiateCardPack loads the box and effect assets, and loadNextPage
 * builds the card objects for the next page. Progress is the integer animCnt: RunGachaAnim
 * increments it and runs each step, Update reacts to input in steps 2, 6 and 8, and step 10
 * returns to step 5 for every further page. Leaving through OK or Skip runs DisposeCardPackSecen,
 * which waits for any pending page build, destroys the objects, releases the collected asset paths
 * and opens the next scene.
 */
using Cute;
using static Cute.Toolbox;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Wizard;

//パック開封演出関連
public class CardPackManager : MonoBehaviour {
  /// <summary>
  /// Input source polled in Update for the tap in step 2 and the swipe in step 6.
  /// </summary>
  private InputMgr m_InputMgrIns;
  /// <summary>
  /// Parents the three box effects under its EffectContainer and plays the cursor and card-open
  /// effects.
  /// </summary>
  private EffectMgr m_EfcMgrIns;

  /// <summary>
  /// Local camera position for viewing dealt cards. SetCardPosFirst and SetCardPosResult centre
  /// their layouts on its x, and InitCameraPos snaps the camera back to it after a shake.
  /// </summary>
  private readonly Vector3 POSITION_CARDVIEW_CAMERA = new Vector3(9600, 92, -2900);

  // RPC-462
  private Queue<GameObject> m_openCardQueue = new Queue<GameObject>();

  #region Definitions
  /// <summary>
  /// Cards per page. It caps both the slice loadNextPage takes from the pack list and the number of
  /// cards SetCardAnimList deals at once.
  /// </summary>
  private const int DRAW_NUM = 8;
  /// <summary>
  /// Value of animCnt meaning no step is active. Update returns at once, and OpenCardList_Coroutine
  /// leaves its loop.
  /// </summary>
  private const int ANIM_CNT_NONE = 100;
  /// <summary>
  /// Layer given to the root object, to each card and to each card's CardBase_Specular child.
  /// </summary>
  private int layer_Gacha = 18;
  /// <summary>
  /// Number of raycast samples taken along the pointer's path between two frames in
  /// CheckPressCardOpen.
  /// </summary>
  private const int CARD_TOUCH_POS_DIV_CNT = 10;
  /// <summary>
  /// Fade-out time, in seconds, passed to StopSeAll when Skip is pressed.
  /// </summary>
  private const float DELAY_FADEOUT_SE = 1.5f;
  /// <summary>
  /// Seconds DisposeCardPackSecen waits after the fade close starts before it checks the remaining
  /// conditions.
  /// </summary>
  private const float WAIT_FADEOUT_FOR_DISPOSE = 1f;
  /// <summary>
  /// Uniform scale applied to CardPackParent; cards under it use GachaObjScale.
  /// </summary>
  private const float SCALE_3D_OBJECT = 0.003125f;
  /// <summary>
  /// This and the following names are format strings whose {0} is filled with the id given to
  /// InstantiateCardPack.
  /// </summary>
  private const string PACK_BOX_NAME = "md_gachabox_{0}";
  private const string PACK_EFFECT_IDLE_1 = "gch_box_idle_1_{0}";
  private const string PACK_EFFECT_TAP_1 = "gch_box_tap_1_{0}";
  private const string PACK_EFFECT_SHINE_1 = "gch_box_shine_1_{0}";
  private const string CUESHEETNAME_GACHA_SE = "se_gacha";
  private const string CUENAME_SE_GACHA_APPEAR = "se_sys_gacha_appear_{0}";
  private const string CUENAME_SE_GACHA_OPEN = "se_sys_gacha_open_{0}";
  /// <summary>
  /// Layer of the stay, twinkle and special effects attached to each card.
  /// </summary>
  private const int EFFECT_LAYER = 30;
  /// <summary>
  /// Screen aspect ratios below this get field of view 70, all others 64; 4:3 (1.33) gives 70 and
  /// 16:9 (1.78) gives 64.
  /// </summary>
  private const float FOV_ASPECT_BORDER = 1.5f;
  private const int FOV_UNDER_BORDER_SIZE = 70;
  private const int FOV_OVER_BORDER_SIZE = 64;

  #endregion

  #region Member
  /// <summary>
  /// Root instantiated from the GachaObj prefab in Init. Cards are reparented under it, and
  /// DisposeCardPackSecen destroys it.
  /// </summary>
  [HideInInspector] public GameObject CardPackParent;
  /// <summary>
  /// Set to true only by the Skip button; Init resets it.
  /// </summary>
  public bool IsSkipped { get; private set; }
  #endregion

  #region Field
  /// <summary>
  /// Every card object loaded so far, in pack-list order. SetCardAnimList nulls the entries of
  /// pages already dealt but never removes them, so a card's position here always equals its
  /// CharIdx.
  /// </summary>
  private IList<GameObject> m_CardPackList;
  /// <summary>
  /// Cards of the page on screen, at most DRAW_NUM of them.
  /// </summary>
  private IList<GameObject> m_CardAnimList;
  /// <summary>
  /// CharIdx values of the cards flipped on the current page. Step 6 clears it, and OpenCard
  /// schedules step 7 once its count reaches the page size.
  /// </summary>
  private IList<int> m_CardOpenList;
  /// <summary>
  /// Target local positions for the current page, indexed like m_CardAnimList and refilled by
  /// SetCardPosFirst or SetCardPosResult.
  /// </summary>
  private IList<Vector3> m_CardPosList;
  private IList<Vector3> m_CardRotList;
  /// <summary>
  /// Rarity per card, indexed like m_CardPackList, taken from PackRarityEffectOverrideDic or else
  /// from the card master.
  /// </summary>
  private IList<int> m_RarityList;
  /// <summary>
  /// Icon lists parallel to m_CardPackList. Life and attack hold null for cards whose CharType is
  /// not NORMAL.
  /// </summary>
  private IList<GameObject> m_CostIconList;
  private IList<GameObject> m_LifeIconList;
  private IList<GameObject> m_AtkIconList;
  private IList<GameObject> m_NameLabelList;
  /// <summary>
  /// Current step of the sequence run by RunGachaAnim.
  /// </summary>
  private int animCnt = ANIM_CNT_NONE;
  /// <summary>
  /// One-based page number shown as "page/pages" by SetLabelPackOpenCount.
  /// </summary>
  private int packOpenCnt = 1;
  /// <summary>
  /// Cards dealt so far. Comparing it with cardPackSize decides whether another page remains.
  /// </summary>
  private int currentCnt;
  private bool _isAutoOpen;
  private Camera GachaCamera;
  private GameObject GachaLight;
  private GameObject GachaBox;
  private Animation GachaBoxAnim;
  private GameObject ClanLabels;
  private UITexture DarkSideTex;
  private UITexture BgBlackTex;
  private GameObject PackEffectIdle1;
  private GameObject PackEffectTap1;
  private GameObject PackEffectShine1;
  private GameObject CardBefore;
  /// <summary>
  /// Total entries in the pack list, set once the box assets have loaded.
  /// </summary>
  private int cardPackSize;
  /// <summary>
  /// Number of pages, the ceiling of cardPackSize divided by eight.
  /// </summary>
  private int cardPackNum;
  /// <summary>
  /// Pack-list index where the next loadNextPage call starts.
  /// </summary>
  private int lastLoadedCardIndex;
  private const int PAGE_CARD_COUNT = DRAW_NUM;
  /// <summary>
  /// Pointer position on the previous frame of a press in step 6. Vector3.zero means there is no
  /// previous sample.
  /// </summary>
  private Vector3 mousePosPrev = Vector3.zero;
  /// <summary>
  /// Asset paths collected across the whole session and released together in RemoveAssets.
  /// </summary>
  private List<string> PackAssetNameList = new List<string>();

  /// <summary>
  /// UILabels of the ClanLabels children, rebuilt by every Init.
  /// </summary>
  private IList<UILabel> ClanLabelList = new List<UILabel>();
  /// <summary>
  /// Local scale of each card under the scaled-down root.
  /// </summary>
  private Vector3 GachaObjScale = new Vector3(250, 250, 50);

  /// <summary>
  /// False while loadNextPage builds a page. WaitForCreateCards holds until it is true again.
  /// </summary>
  private bool m_IsNextCardCreated = true;
  /// <summary>
  /// BGM volume from before the fade to silence, restored during teardown.
  /// </summary>
  private float m_BackupBgmVolume;

  /// <summary>
  /// False during the 0.6 seconds of HideCard's slide-out.
  /// </summary>
  private bool m_IsHideCardFinish = true;

  /// <summary>
  /// Paths returned by InitCommonEffect and SetUIParticleShader, merged into PackAssetNameList on
  /// release.
  /// </summary>
  private List<string> EffectAssetPathList = new List<string>();

  /// <summary>
  /// The three box effects, passed together to SetUIParticleShader.
  /// </summary>
  private List<GameObject> _boxEffectList = new List<GameObject>();

  /// <summary>
  /// Cue names chosen in InstantiateCardPack and played in steps 1 and 3.
  /// </summary>
  private string _seNameGachaAppear = "";
  private string _seNameGachaOpen = "";

  #endregion

  #region Nested Types

  /// <summary>
  /// Per-pack tint and UV rectangle for DarkSideTex, applied by SetDarkSideParameter from
  /// Data.Master.GachaMaskDarkDic.
  /// </summary>
  public class GachaMaskDark {
    public int PackId;
    public Rect UvRect;
    public Color Color;

    /// <summary>
    /// Reads nine columns in order: pack id, then Rect x, y, width and height, then Color r, g, b
    /// and a. With fewer columns the indexing throws IndexOutOfRangeException, and non-numeric text
    /// makes Parse throw FormatException.
    /// </summary>
    public GachaMaskDark(string[] columns) {
      int idx = 0;
      PackId = int.Parse(columns[idx]);
      ++idx;
      UvRect = new Rect(float.Parse(columns[idx]), float.Parse(columns[idx + 1]), float.Parse(columns[idx + 2]), float.Parse(columns[idx + 3]));
      idx += 4;
      Color = new Color(float.Parse(columns[idx]), float.Parse(columns[idx + 1]), float.Parse(columns[idx + 2]), float.Parse(columns[idx + 3]));
    }
  }

  #endregion

  #region parts for gacha effect

  /// <summary>
  /// Effect templates loaded in InstantiateCardPack and handed to AddUIManagerChildPrefab once per
  /// card. The three stay templates serve rarities 2, 3 and 4, the twinkle template serves every
  /// card, and the special template is loaded only for special pack sets.
  /// </summary>
  private GameObject GachaStay1Pool;
  private GameObject GachaStay2Pool;
  private GameObject GachaStay3Pool;
  private GameObject GachaSpecialStay1Pool;
  private GameObject GachaTwinkle1Pool;

  #endregion

  #region Public Methods

  /// <summary>
  /// Fills the camera, box and texture references that StartInstantiateCardPack uses, so it has to
  /// run first. DisposeCardPackSecen destroys CardPackParent, so Init runs again before each
  /// session. gachauiNt is stored only when no GachaUI is held yet.
  /// </summary>
  public void Init(bool isAutoOpen, CardDetailUI cardDetail, UIManager.ViewScene nextScene, System.Action callback, GachaUI gachauiNt = null) {
    if (m_GachaUI == null) {
      m_GachaUI = gachauiNt;
    }
    _isAutoOpen = isAutoOpen;
    _cardDetail = cardDetail;
    _nextScene = nextScene;
    IsSkipped = false;
    // The prefab is loaded before GetObj reads it, and RemoveAssets unloads it.
    GameMgr.GetIns().GetPrefabMgr().Load("Gacha/GachaObj");
    m_InputMgrIns = GameMgr.GetIns().GetInputMgr();
    m_EfcMgrIns = GameMgr.GetIns().GetEffectMgr();
    CardPackParent = GameMgr.GetIns().GetGameObjMgr().AddUIManagerChildPrefab(GameMgr.GetIns().GetPrefabMgr().GetObj("Gacha/GachaObj") as GameObject);
    CardPackParent.layer = layer_Gacha;
    CardPackParent.transform.localScale = new Vector3(SCALE_3D_OBJECT, SCALE_3D_OBJECT, SCALE_3D_OBJECT);
    GachaObj gachaObj = CardPackParent.GetComponent<GachaObj>();
    // Stays hidden until StartInstantiateCardPack activates it.
    CardPackParent.SetActive(false);
    GachaCamera = gachaObj.GachaCamera;
    GachaLight = gachaObj.GachaLight;
    GachaBox = gachaObj.GachaBox;
    ClanLabels = gachaObj.ClanLabels;
    DarkSideTex = gachaObj.DarkSideTex;
    BgBlackTex = gachaObj.BgBlackTex;
    ClanLabelList.Clear();
    // Adds one entry per child. GetComponent yields null for a child without a UILabel.
    for (int i = 0; i < ClanLabels.transform.childCount; i++) {
      ClanLabelList.Add(ClanLabels.transform.GetChild(i).GetComponent<UILabel>());
    }

    OkBtn.onClick.Clear();
    OkBtn.onClick.Add(new EventDelegate(() => OnClickNextBtn()));

    SkipBtn.onClick.Clear();
    // Skip is ignored while a card detail is open, so that tap does not end the sequence.
    SkipBtn.onClick.Add(new EventDelegate(() => {
      if (!_cardDetail.GetIsDetailOn()) {
        OnClickSkipBtn();
      }
    }));

    ShareBtn.onClick.Clear();
    ShareBtn.onClick.Add(new EventDelegate(() => OnClickShareBtn()));

    TouchObj.labels[0].text = Data.SystemText.Get("Common_0146");

    // The caller's callback runs when the common effect data has finished initialising, and the
    // returned paths are kept for RemoveAssets.
    EffectAssetPathList = GameMgr.GetIns().GetEffectMgr().InitCommonEffect("Json/CardPackEffectData", false, false, false, () => { callback.Call(); });

    // On iPhone X layouts the skip and share buttons and the page label get fixed anchor offsets.
    if (UIManager.IsIphoneX) {
      var skipButtonSprite = SkipBtn.transform.GetComponent<UISprite>();
      skipButtonSprite.rightAnchor.absolute = -60;
      skipButtonSprite.leftAnchor.absolute = -182;
      var shareButtonSprite = ShareBtn.transform.GetComponent<UISprite>();
      shareButtonSprite.rightAnchor.absolute = -60;
      shareButtonSprite.leftAnchor.absolute = -182;
      LabelPackNum.rightAnchor.absolute = 133;
      LabelPackNum.leftAnchor.absolute = 57;
    }
  }


  /// <summary>
  /// Resets all per-session state and fades the BGM out. Box and card loading begin only in the cue
  /// sheet's load callback, so the appear and open cues exist by the time RunGachaAnim plays them.
  /// </summary>
  public void StartInstantiateCardPack(PackConfig packConfig) {
    _isDispose = false;
    var soundMgr = GameMgr.GetIns().GetSoundMgr();
    m_BackupBgmVolume = soundMgr.GetBgmVolume();
    soundMgr.FadeBgmVolume(0f, 2f);
    // Starting at 0 makes the first RunGachaAnim call run step 1.
    animCnt = 0;
    currentCnt = 0;
    packOpenCnt = 1;
    m_CardPackList = new List<GameObject>();
    m_CardAnimList = new List<GameObject>();
    m_CardOpenList = new List<int>();
    m_CardPosList = new List<Vector3>();
    m_CardRotList = new List<Vector3>();
    m_RarityList = new List<int>();
    // Holds the indices of revealed rarity-4 cards, compared in CheckVibrateAllCard.
    m_VibrateCardList = new List<int>();
    m_CostIconList = new List<GameObject>();
    m_LifeIconList = new List<GameObject>();
    m_AtkIconList = new List<GameObject>();
    m_NameLabelList = new List<GameObject>();
    CardBefore = null;
    // Starting camera pose; step 1 moves and tilts it from here.
    GachaCamera.transform.localPosition = new Vector3(0f, 360f, -840f);
    GachaCamera.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
    // Field of view from the aspect ratio, e.g. 1.33 gives 70.
    GachaCamera.fieldOfView = (GameMgr.GetIns().ScreenAspect < FOV_ASPECT_BORDER) ? FOV_UNDER_BORDER_SIZE : FOV_OVER_BORDER_SIZE;
    GachaBox.SetActive(true);
    LabelPackNum.gameObject.SetActive(false);
    OkBtn.gameObject.SetActive(true);
    OkBtn.isEnabled = false;
    ShareBtn.gameObject.SetActive(true);
    ShareBtn.isEnabled = false;
    SkipBtn.gameObject.SetActive(true);
    ClanLabels.SetActive(false);
    // Starts fully opaque at double size; step 1 shrinks it to 1 (1.08 on iPhone X).
    DarkSideTex.alpha = 1f;
    DarkSideTex.transform.localScale = Vector3.one * 2f;
    BgBlackTex.alpha = 0f;
    CardPackParent.SetActive(true);
    // Loading restarts from the first pack entry.
    lastLoadedCardIndex = 0;
    GachaCamera.gameObject.SetActive(true);
    _isSpecialCardPackSet = packConfig.IsSpecialCardPack;

    GameMgr.GetIns().GetSoundMgr().LoadSe(CUESHEETNAME_GACHA_SE, () => {
      InstantiateCardPack(packConfig.GetGachaIdForEffectResource());
    });
  }

  /// <summary>
  /// Builds card objects for the next slice of up to eight pack entries, attaches icons and
  /// effects, and calls onFinish after the effect shaders are set. With 20 entries, successive
  /// calls take entries 0–7, 8–15 and 16–19.
  /// </summary>
  private IEnumerator loadNextPage(System.Action onFinish) {
    // Keeps WaitForCreateCards waiting until the shader callback below sets this back.
    m_IsNextCardCreated = false;
    int remainCount = cardPackSize - lastLoadedCardIndex;
    int takeNum = Mathf.Min(PAGE_CARD_COUNT, remainCount);
    // remainCount is cardPackSize minus lastLoadedCardIndex, so e.g. 20 entries with 16 loaded
    // give takeNum 4.
    List<CardPack> targetCardList = Data.PackOpen.data.pack_list.Skip(lastLoadedCardIndex).Take(takeNum).ToList();

    // Card asset paths left by earlier loads are moved into PackAssetNameList before each new
    // load, so RemoveAssets can still release them.
    var assetList = Toolbox.ResourcesManager.CardListAssetPathList;
    var cardObjectDic = new Dictionary<int, List<UIBase_CardManager.CardObjData>>();
    // Cards are requested one sleeve at a time because CreateGachaCardPack takes a single sleeve
    // id. GroupBy yields each sleeve once, so Add meets no duplicate key.
    foreach (var packGroup in targetCardList.GroupBy(x => x.SleeveId)) {
      PackAssetNameList.AddRange(assetList);
      assetList.Clear();

      var sleeveId = packGroup.Key;
      yield return CreateGachaCardPack(packGroup.Select(x => x.card_id).ToList(), sleeveId);
      cardObjectDic.Add(sleeveId, UIManager.GetInstance().getSelectCardListObjs());
    }

    List<GameObject> SetShaderList = new();
    List<GameObject> specialEffectList = new();
    // Walks the entries in pack order and takes each sleeve's objects from the front. For sleeves
    // A, B, A the cards get A's first object, then B's first, then A's second.
    for (int i = 0; i < takeNum; i++) {
      var pack = targetCardList[i];
      int cardId = pack.card_id;

      var cardObjList = cardObjectDic[pack.SleeveId];
      var cardObjData = cardObjList[0];
      cardObjList.RemoveAt(0);

      GameObject card = cardObjData.CardObj.gameObject;
      card.SetActive(true);
      Transform cardMdl = card.transform;
      AttachCardDetailButton(card);
      // Only NORMAL cards have life and attack icons. Other types get null placeholders so every
      // icon list stays aligned with m_CardPackList.
      if (CardMaster.GetInstance(CardMaster.CardMasterId.Default).GetCardParameterFromId(cardId).CharType == CardBasePrm.CharaType.NORMAL) {
        GameObject lifeIcon = cardMdl.Find("Life(Clone)").gameObject;
        lifeIcon.transform.localPosition = Global.POSITION_LIFE_ICON;
        m_LifeIconList.Add(lifeIcon);
        GameObject atkIcon = cardMdl.Find("Atk(Clone)").gameObject;
        atkIcon.transform.localPosition = Global.POSITION_ATK_ICON;
        m_AtkIconList.Add(atkIcon);
        lifeIcon.SetActive(false);
        atkIcon.SetActive(false);
      } else {
        m_LifeIconList.Add(null);
        m_AtkIconList.Add(null);
      }
      GameObject costIcon = cardMdl.Find("Cost(Clone)").gameObject;
      costIcon.transform.localPosition = Global.POSITION_COST_ICON;
      m_CostIconList.Add(costIcon);
      costIcon.SetActive(false);
      GameObject nameLabel = cardMdl.Find("Name(Clone)").gameObject;
      nameLabel.SetActive(false);
      m_NameLabelList.Add(nameLabel);

      Transform CardBase = cardMdl.Find("CardBase");
      GameObject CardBase_Specular = null;
      // A card without a CardBase child gets no specular change, and CardBase_Specular stays null.
      if (CardBase != null) {
        CardBase_Specular = CardBase.Find("CardBase_Specular").gameObject;
        CardBase_Specular.layer = layer_Gacha;
        CardBase_Specular.SetActive(true);
      }

      // The override table wins over the master rarity and drives both the stay effect and the
      // flip animation.
      if (!Data.Master.PackRarityEffectOverrideDic.TryGetValue(cardId, out var rarity)) {
        rarity = CardMaster.GetInstance(CardMaster.CardMasterId.Default).GetCardParameterFromId(cardId).Rarity;
      }

      m_RarityList.Add(rarity);
      // Rarities 2, 3 and 4 get the matching stay effect; rarity 1 gets none.
      if (rarity > 1) {
        GameObject obj = null;
        switch (rarity) {
          case 2: obj = GachaStay1Pool; break;
          case 3: obj = GachaStay2Pool; break;
          case 4: obj = GachaStay3Pool; break;
        }
        GameObject gachaStay = GameMgr.GetIns().GetGameObjMgr().AddUIManagerChildPrefab(obj);
        gachaStay.transform.parent = cardMdl;
        gachaStay.name = "cmn_gacha_stay";
        gachaStay.transform.localPosition = Vector3.zero;
        gachaStay.transform.localScale = Vector3.one;
        gachaStay.layer = EFFECT_LAYER;
        SetShaderList.Add(gachaStay);
      }

      // Every card gets the twinkle effect. AlignCardFirst switches it on as the card moves into
      // place.
      GameObject gachaTwinkle1 = GameMgr.GetIns().GetGameObjMgr().AddUIManagerChildPrefab(GachaTwinkle1Pool);
      gachaTwinkle1.transform.parent = cardMdl;
      gachaTwinkle1.name = "cmn_gacha_move";
      gachaTwinkle1.transform.localPosition = Vector3.back * 0.2f;
      gachaTwinkle1.transform.localScale = Vector3.one;
      gachaTwinkle1.layer = EFFECT_LAYER;
      SetShaderList.Add(gachaTwinkle1);

      // Special cards hide their specular base and get the special effect. After shader setup it
      // is turned back on, while every other effect stays hidden.
      if (pack.IsSpecialCard) {
        CardBase_Specular?.SetActive(false);

        var gachaSpecialStay1 = GameMgr.GetIns().GetGameObjMgr().AddUIManagerChildPrefab(GachaSpecialStay1Pool);
        gachaSpecialStay1.transform.parent = cardMdl;
        gachaSpecialStay1.name = "cmn_gacha_special";
        gachaSpecialStay1.transform.localPosition = Vector3.forward * 0.1f;
        gachaSpecialStay1.transform.localScale = Vector3.one;
        gachaSpecialStay1.layer = EFFECT_LAYER;
        SetShaderList.Add(gachaSpecialStay1);
        specialEffectList.Add(gachaSpecialStay1);
      }

      // Global index lastLoadedCardIndex + i. It equals the card's position in m_CardPackList and
      // in the parallel lists, because all of them are appended in this same order.
      card.GetComponent<CharIdx>().SetIdx(lastLoadedCardIndex + i);
      cardMdl.parent = CardPackParent.transform;
      card.layer = layer_Gacha;
      cardMdl.localScale = GachaObjScale;
      m_CardPackList.Add(card);
    }

    lastLoadedCardIndex += takeNum;

    // The shader callback hides every attached effect until its reveal: OpenCardSetting shows the
    // stay effect and AlignCardFirst shows the twinkle.
    var setShaderLoadPaths = GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(SetShaderList, () => {
      for (int i = 0; i < SetShaderList.Count; i++) {
        SetShaderList[i].SetActive(false);
      }

      specialEffectList.ForEach(effect => effect.SetActive(true));

      m_IsNextCardCreated = true;
      onFinish?.Invoke();
    });

    // Shader asset paths are kept so RemoveAssets can release them.
    EffectAssetPathList.AddRange(setShaderLoadPaths);
  }

  /// <summary>
  /// Requests cards for one sleeve, then yields frame by frame until three things hold: the
  /// UIManager list exists, it holds at least the requested count, and the card manager reports
  /// creation ended with all assets ready. There is no timeout.
  /// </summary>
  private IEnumerator CreateGachaCardPack(IList<int> cardPackList, int sleeveId) {
    UIManager.GetInstance().CardLoadGachaPack(gameObject, cardPackList, layer_Gacha, false, sleeveId);

    while (UIManager.GetInstance().getSelectCardListObjs() == null) {
      yield return null;
    }

    while (UIManager.GetInstance().getSelectCardListObjs().Count < cardPackList.Count) {
      yield return null;
    }

    // カード全部で全終わったのを待つ
    while (!(UIManager.GetInstance().getUIBase_CardManager().getCreateEndFlag() && UIManager.GetInstance().getUIBase_CardManager().isAssetAllReady)) {
      yield return null;
    }
  }


  /// <summary>
  /// Clicks are handled by OnClickCard, which acts only in step 8.
  /// </summary>
  private void AttachCardDetailButton(GameObject cardObject) {
    cardObject.GetComponentInChildren<BoxCollider>().gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => OnClickCard(cardObject)));
  }

  #endregion

  #region Private Methods

  /// <summary>
  /// Ids 79000–79999 reuse the cues of 10001, so 79123 plays "se_sys_gacha_appear_10001"; any other
  /// id is used as given. The method then queues every needed asset path, loads them as one group
  /// and builds the box scene in the completion callback.
  /// </summary>
  private void InstantiateCardPack(int parent_id) {
    if (parent_id >= 79000 && parent_id <= 79999) {
      _seNameGachaAppear = string.Format(CUENAME_SE_GACHA_APPEAR, 10001); // 79000～79999の場合は開始演出は通常／詳細解説チュートリアルガチャが使用している10001と同じものを使う
      _seNameGachaOpen = string.Format(CUENAME_SE_GACHA_OPEN, 10001); // 79000～79999の場合は通常／詳細解説チュートリアルガチャが使用している10001と同じものを使う
    } else {
      _seNameGachaAppear = string.Format(CUENAME_SE_GACHA_APPEAR, parent_id); // SEの設定
      _seNameGachaOpen = string.Format(CUENAME_SE_GACHA_OPEN, parent_id);
    }

    // Common card-effect templates are queued first; the special one only for special pack sets.
    PackAssetNameList.Add(Toolbox.ResourcesManager.GetAssetTypePath("cmn_gacha_stay_2", Cute.ResourcesManager.AssetLoadPathType.Effect2D, false));
    PackAssetNameList.Add(Toolbox.ResourcesManager.GetAssetTypePath("cmn_gacha_stay_3", Cute.ResourcesManager.AssetLoadPathType.Effect2D, false));
    PackAssetNameList.Add(Toolbox.ResourcesManager.GetAssetTypePath("cmn_gacha_stay_4", Cute.ResourcesManager.AssetLoadPathType.Effect2D, false));
    PackAssetNameList.Add(Toolbox.ResourcesManager.GetAssetTypePath("cmn_gacha_move_1", Cute.ResourcesManager.AssetLoadPathType.Effect2D, false));
    if (_isSpecialCardPackSet) {
      PackAssetNameList.Add(Toolbox.ResourcesManager.GetAssetTypePath("cmn_gacha_special_1", Cute.ResourcesManager.AssetLoadPathType.Effect2D, false));
    }

    // 最初のロードは画面上最初のパックに関わる素材をロード
    PackAssetNameList.Add(Toolbox.ResourcesManager.GetAssetTypePath(string.Format(PACK_EFFECT_IDLE_1, parent_id), Cute.ResourcesManager.AssetLoadPathType.Effect2D, false));
    PackAssetNameList.Add(Toolbox.ResourcesManager.GetAssetTypePath(string.Format(PACK_EFFECT_TAP_1, parent_id), Cute.ResourcesManager.AssetLoadPathType.Effect2D, false));
    PackAssetNameList.Add(Toolbox.ResourcesManager.GetAssetTypePath(string.Format(PACK_EFFECT_SHINE_1, parent_id), Cute.ResourcesManager.AssetLoadPathType.Effect2D, false));
    var packBoxName = string.Format(PACK_BOX_NAME, parent_id);
    PackAssetNameList.Add(Toolbox.ResourcesManager.GetAssetTypePath(packBoxName, Cute.ResourcesManager.AssetLoadPathType.PackBox, false));

    // Everything inside runs once the whole group has loaded.
    StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(PackAssetNameList, () => {
      GameObject packBox = Toolbox.ResourcesManager.LoadObject(Toolbox.ResourcesManager.GetAssetTypePath(packBoxName, Cute.ResourcesManager.AssetLoadPathType.PackBox), true) as GameObject;
      GameObject boxInstance = NGUITools.AddChild(GachaBox, packBox);
      GachaBoxAnim = boxInstance.GetComponent<Animation>();
      // The box clip is first played at speed -1. Step 4 sets speed 1 and plays it again.
      GachaBoxAnim[GachaBoxAnim.clip.name].speed = -1f;
      GachaBoxAnim.Play();

      var idleObj = Toolbox.ResourcesManager.LoadObject<GameObject>(Toolbox.ResourcesManager.GetAssetTypePath(string.Format(PACK_EFFECT_IDLE_1, parent_id), Cute.ResourcesManager.AssetLoadPathType.Effect2D));
      var tapObj = Toolbox.ResourcesManager.LoadObject<GameObject>(Toolbox.ResourcesManager.GetAssetTypePath(string.Format(PACK_EFFECT_TAP_1, parent_id), Cute.ResourcesManager.AssetLoadPathType.Effect2D));
      var shineObj = Toolbox.ResourcesManager.LoadObject<GameObject>(Toolbox.ResourcesManager.GetAssetTypePath(string.Format(PACK_EFFECT_SHINE_1, parent_id), Cute.ResourcesManager.AssetLoadPathType.Effect2D));

      // The three box effects are created inactive under the effect container. Step 1 shows idle,
      // step 3 swaps idle for tap, and step 4 adds shine.
      PackEffectIdle1 = Instantiate(idleObj);
      PackEffectIdle1.transform.position = Vector3.zero;
      PackEffectIdle1.transform.parent = m_EfcMgrIns.EffectContainer.transform;
      PackEffectIdle1.SetActive(false);

      PackEffectTap1 = Instantiate(tapObj);
      PackEffectTap1.transform.parent = m_EfcMgrIns.EffectContainer.transform;
      PackEffectTap1.transform.position = Vector3.zero;
      PackEffectTap1.SetActive(false);

      PackEffectShine1 = Instantiate(shineObj);
      PackEffectShine1.transform.parent = m_EfcMgrIns.EffectContainer.transform;
      PackEffectShine1.transform.position = Vector3.zero;
      PackEffectShine1.SetActive(false);

      _boxEffectList.Add(PackEffectIdle1);
      _boxEffectList.Add(PackEffectTap1);
      _boxEffectList.Add(PackEffectShine1);
      GachaStay1Pool = Toolbox.ResourcesManager.LoadObject<GameObject>(Toolbox.ResourcesManager.GetAssetTypePath("cmn_gacha_stay_2", Cute.ResourcesManager.AssetLoadPathType.Effect2D));
      GachaStay2Pool = Toolbox.ResourcesManager.LoadObject<GameObject>(Toolbox.ResourcesManager.GetAssetTypePath("cmn_gacha_stay_3", Cute.ResourcesManager.AssetLoadPathType.Effect2D));
      GachaStay3Pool = Toolbox.ResourcesManager.LoadObject<GameObject>(Toolbox.ResourcesManager.GetAssetTypePath("cmn_gacha_stay_4", Cute.ResourcesManager.AssetLoadPathType.Effect2D));

      GachaTwinkle1Pool = Toolbox.ResourcesManager.LoadObject<GameObject>(Toolbox.ResourcesManager.GetAssetTypePath("cmn_gacha_move_1", Cute.ResourcesManager.AssetLoadPathType.Effect2D));
      if (_isSpecialCardPackSet) {
        GachaSpecialStay1Pool = Toolbox.ResourcesManager.LoadObject<GameObject>(Toolbox.ResourcesManager.GetAssetTypePath("cmn_gacha_special_1", Cute.ResourcesManager.AssetLoadPathType.Effect2D));
      }

      cardPackSize = Data.PackOpen.data.pack_list.Count;
      // Ceiling division: 8 entries give 1 page, 9 give 2, 16 give 2, and 17 give 3.
      cardPackNum = (cardPackSize - 1) / PAGE_CARD_COUNT + 1;
      LabelPackUnit.text = Data.SystemText.Get("Shop_0089", new string[] { cardPackNum.ToString() });

      // Chain: box effect shaders are set, then the first page loads, then the cards are hidden,
      // loading closes, the fade opens, the label is set and step 1 starts.
      var setShaderLoadPaths = GameMgr.GetIns().GetEffectMgr().SetUIParticleShader(_boxEffectList, () => {
        StartCoroutine(loadNextPage(() => {
          // Loaded cards stay hidden until step 5 deals them.
          for (int i = 0; i < m_CardPackList.Count; i++) {
            if (m_CardPackList[i] != null) {
              m_CardPackList[i].SetActive(false);
            }
          }

          Wizard.ToolboxGame.UIManager.closeInSceneLoading(true);
          UIManager.GetInstance().CreatFadeOpen(null);
          SetLabelPackOpenCount();
          RunGachaAnim();
        }));
      });

      EffectAssetPathList.AddRange(setShaderLoadPaths);

      SetDarkSideParameter(parent_id);
    }, true));

  }

  /// <summary>
  /// Packs without an entry leave the texture's colour and UV rectangle unchanged.
  /// </summary>
  private void SetDarkSideParameter(int packId) {
    if (Data.Master.GachaMaskDarkDic.TryGetValue(packId, out var data)) {
      DarkSideTex.color = data.Color;
      DarkSideTex.uvRect = data.UvRect;
    }
  }

  /// <summary>
  /// Sets _isDispose first so that pending AlignCardFirst, OpenCardAuto and OnClickCard work bails
  /// out. It then waits the fade time and any page change in progress, stops the steps, and waits
  /// for any page still building or sliding out before destroying everything.
  /// </summary>
  private IEnumerator DisposeCardPackSecen() {
    _isDispose = true;
    yield return new WaitForSeconds(WAIT_FADEOUT_FOR_DISPOSE);
    while (_isNextCardAnim) {
      yield return null;
    }
    // Stops Update handling and ends OpenCardList_Coroutine's loop.
    animCnt = ANIM_CNT_NONE;
    // カード出現演出待ち
    StartCoroutine(WaitForCreateCards(() => {
      for (int i = 0; i < m_CardPackList.Count; i++) {
        Destroy(m_CardPackList[i]);
      }
      m_CardPackList.Clear();
      m_EfcMgrIns.DisposeLatestMadeEffects();
      Destroy(PackEffectIdle1);
      Destroy(PackEffectTap1);
      Destroy(PackEffectShine1);
      _boxEffectList.Clear();
      Destroy(CardPackParent);
      SkipBtn.gameObject.SetActive(false);
      OkBtn.gameObject.SetActive(false);
      ShareBtn.gameObject.SetActive(false);
      LabelPackNum.gameObject.SetActive(false);
      TouchObj.gameObject.SetActive(false);
      GameMgr.GetIns().GetSoundMgr().FadeBgmVolume(m_BackupBgmVolume, 2f);
      RemoveAssets();
      MyPageMenu.SetEnableReloadCard();
      var uiMgr = UIManager.GetInstance();
      // An existing UI for the next scene is reopened; otherwise the view scene is changed.
      var nextSceneUI = uiMgr.GetUIBase(_nextScene);
      if (nextSceneUI != null) {
        nextSceneUI.Open();
        return;
      }
      uiMgr.ChangeViewScene(_nextScene);
    }, false));
  }

  // カード作成まで待つコルーチン
  private IEnumerator WaitForCreateCards(System.Action callback, bool isCenterLoading = false) {
    if (isCenterLoading && !m_IsNextCardCreated) {
      UIManager.GetInstance().createInSceneCenterLoading(false, true, true);
    }

    // Holds until the page build has finished and HideCard's slide-out is over.
    while (!m_IsNextCardCreated || !m_IsHideCardFinish) {
      yield return null;
    }

    callback.Call();
  }

  /// <summary>
  /// Reached from step 8. If cards remain it advances the page counter and runs step 9; otherwise
  /// it plays the exit sound and tears the sequence down.
  /// </summary>
  private void OnClickNextBtn() {
    var soundMgr = GameMgr.GetIns().GetSoundMgr();
    // With 20 cards, currentCnt is 16 after the second page, so another page follows. After the
    // third page it is 20, so the sequence exits.
    if (currentCnt < cardPackSize) {
      packOpenCnt++;
      SetLabelPackOpenCount();
      RunGachaAnim();
      soundMgr.PlaySe(Se.TYPE.SYS_BTN_DECIDE);
      soundMgr.PlaySe(Se.TYPE.SYS_GACHA_CARD_OUT);
      return;
    } else {
      soundMgr.PlaySe(Se.TYPE.SYS_BTN_CANCEL_TRANS);
      if (m_GachaUI != null) {
        m_GachaUI.m_IsResultVibrate = false;
      }
      if (m_GachaUI != null) {
        m_GachaUI.ReSetDragEvent();
      }
      // ガチャから抜けるフラグ
      animCnt = ANIM_CNT_NONE;
      UIManager.GetInstance().CreatFadeClose(null);
      StartCoroutine(DisposeCardPackSecen());
    }
  }

  /// <summary>
  /// Ends the sequence at any step, showing a loading indicator and fading out the sound effects.
  /// </summary>
  private void OnClickSkipBtn() {
    if (m_GachaUI != null) {
      m_GachaUI.ReSetDragEvent();
    }
    UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
    GameMgr.GetIns().GetSoundMgr().StopSeAll(DELAY_FADEOUT_SE);
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL_TRANS);
    IsSkipped = true;
    if (m_GachaUI != null) {
      // The result vibration is flagged when the count of rarity-4 cards already revealed differs
      // from the master's count over the whole pack list.
      m_GachaUI.m_IsResultVibrate = !CheckVibrateAllCard(); // カード振動
    }
    UIManager.GetInstance().CreatFadeClose(null);
    StartCoroutine(DisposeCardPackSecen());
  }

  /// <summary>
  /// Releases pack, effect and card asset paths in one call, then clears the lists and unloads the
  /// prefab and cue sheet.
  /// </summary>
  private void RemoveAssets() {
    PackAssetNameList.AddRange(EffectAssetPathList);
    PackAssetNameList.AddRange(Toolbox.ResourcesManager.CardListAssetPathList);
    Toolbox.ResourcesManager.RemoveAssetGroup(PackAssetNameList);
    PackAssetNameList.Clear();
    EffectAssetPathList.Clear();
    Toolbox.ResourcesManager.CardListAssetPathList.Clear();
    GameMgr.GetIns().GetPrefabMgr().UnLoad("Gacha/GachaObj");
    GameMgr.GetIns().GetSoundMgr().UnloadSe(CUESHEETNAME_GACHA_SE);
  }

  private void Update() {

    // Steps without input handling return here too, since only 2, 6 and 8 are handled.
    if (animCnt == ANIM_CNT_NONE) return;

    switch (animCnt) {
      case 2:
        // Step 2 waits for a tap, which runs step 3.
        if (m_InputMgrIns.IsDown()) {
          RunGachaAnim();
        }

        break;

      case 6:
        // In step 6 the swipe is sampled while pressed. Releasing resets the previous position, so
        // the next press starts a fresh path.
        if (m_InputMgrIns.IsDown() || m_InputMgrIns.IsPress()) {
          CheckPressCardOpen();
          mousePosPrev = Input.mousePosition;
        } else {
          mousePosPrev = Vector3.zero;
        }

        break;

      case 8:
        // In step 8 the back key is disabled whenever no detail is open, undoing the enabling done
        // by OnClickCard.
        if (!_cardDetail.GetIsDetailOn() && GameMgr.GetIns().GetInputMgr().isBackKeyEnable) {
          GameMgr.GetIns().GetInputMgr().isBackKeyEnable = false;
        }

        break;
    }
  }

  /// <summary>
  /// Opens the card detail only on the results screen (step 8) and never during teardown.
  /// </summary>
  private void OnClickCard(GameObject cardObject) {
    if (animCnt != 8) return;

    if (_isDispose) return;

    if (!_cardDetail.GetIsDetailOn()) {
      GameMgr.GetIns().GetInputMgr().isBackKeyEnable = true;
      _cardDetail.OnPushCardDetailOn(cardObject);
    }
  }

  /// <summary>
  /// Advances animCnt and runs the new step. Steps schedule the next one with Invoke, wait for
  /// Update's tap or for OpenCard, or, like step 9, call it directly.
  /// </summary>
  private void RunGachaAnim() {
    animCnt++;

    switch (animCnt) {
      // Step 1: appear cue, endless light spin, idle effect, and camera and dark-side moves over
      // two seconds.
      case 1:
        GameMgr.GetIns().GetSoundMgr().PlaySeByStr(_seNameGachaAppear, CUESHEETNAME_GACHA_SE);

        GachaLight.transform.localRotation = Quaternion.Euler(Vector3.up * 45f);
        iTween.RotateBy(GachaLight, iTween.Hash(
                    "z", -1f,
                    "time", 2f,
                    "looptype", iTween.LoopType.loop,
                    "easetype", iTween.EaseType.linear
                ));

        PackEffectIdle1.SetActive(true);

        iTween.MoveTo(GachaCamera.gameObject, iTween.Hash(
            "position", new Vector3(0, -1200f, -2000),
            "time", 2f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInOutExpo
        ));
        iTween.RotateTo(GachaCamera.gameObject, iTween.Hash(
            "rotation", Vector3.left * 30f,
            "time", 2f,
            "islocal", true,
            "easetype", iTween.EaseType.easeInOutExpo
        ));
        iTween.ScaleTo(DarkSideTex.gameObject, iTween.Hash(
            "scale", Vector3.one * (UIManager.IsIphoneX ? 1.08f : 1f),
            "time", 2f,
            "easetype", iTween.EaseType.easeInOutExpo
        ));
        // Runs step 2 once the two-second moves have finished.
        Invoke("RunGachaAnim", 2);
        break;
      // Step 2 shows the touch prompt and pulses the dark side; Update's tap runs step 3.
      case 2:
        TouchObj.gameObject.SetActive(true);
        DarkSideTex.transform.localScale = Vector3.one * (UIManager.IsIphoneX ? 1.08f : 1f);
        iTween.ScaleTo(DarkSideTex.gameObject, iTween.Hash(
            "scale", Vector3.one * (UIManager.IsIphoneX ? 1.18f : 1.1f),
            "time", 1f,
            "looptype", iTween.LoopType.pingPong,
            "easetype", iTween.EaseType.easeInOutQuad
        ));
        break;
      // Step 3 swaps the idle effect for the tap effect, plays the open cue, and runs step 4 after
      // one second.
      case 3:
        PackEffectIdle1.SetActive(false);
        PackEffectTap1.SetActive(true);
        iTween.Stop(DarkSideTex.gameObject);
        GameMgr.GetIns().GetSoundMgr().PlaySeByStr(_seNameGachaOpen, CUESHEETNAME_GACHA_SE);
        TouchObj.gameObject.SetActive(false);
        Invoke("RunGachaAnim", 1);
        break;
      // Step 4 plays the box clip forward with shine, then runs step 5 after 3.5 seconds.
      case 4:
        GachaBoxAnim[GachaBoxAnim.clip.name].speed = 1f;
        GachaBoxAnim.Play();
        PackEffectShine1.SetActive(true);
        iTween.ScaleTo(DarkSideTex.gameObject, iTween.Hash(
            "scale", Vector3.one * 1.5f,
            "time", 1,
            "delay", 2.5f,
            "easetype", iTween.EaseType.easeInOutExpo
        ));
        Invoke("RunGachaAnim", 3.5f);
        break;
      // Step 5 deals a page. It is also reached from step 10 for every later page.
      case 5:

        for (int i = 0; i < m_CardPackList.Count; i++) {
          if (m_CardPackList[i] == null) continue;

          // Each card starts behind the scene, turned 180 degrees, before AlignCardFirst moves it.
          m_CardPackList[i].transform.localPosition = Vector3.back * 200f;
          m_CardPackList[i].transform.localRotation = Quaternion.Euler(Vector3.up * 180f);
          m_CardPackList[i].SetActive(true);
        }
        // The count is eight or fewer only on the first deal, since the first load takes at most
        // eight and later pages add more before returning here. So the camera, dark side and light
        // move only once.
        if (m_CardPackList.Count <= DRAW_NUM) {
          iTween.MoveTo(GachaCamera.gameObject, iTween.Hash(
              "position", POSITION_CARDVIEW_CAMERA,
              "time", 2.5f,
              "islocal", true,
              "easetype", iTween.EaseType.easeInOutExpo
          ));
          iTween.RotateTo(GachaCamera.gameObject, iTween.Hash(
              "rotation", Vector3.zero,
              "time", 2.5f,
              "islocal", true,
              "easetype", iTween.EaseType.easeInOutExpo
          ));
          TweenAlpha.Begin(DarkSideTex.gameObject, 2.5f, 0f);
          TweenAlpha.Begin(BgBlackTex.gameObject, 2.5f, 0.8f);
          iTween.RotateTo(GachaLight, iTween.Hash(
              "x", -45f,
              "y", 0f,
              "time", 2.5f,
              "islocal", true,
              "easetype", iTween.EaseType.easeInOutExpo
          ));
        }
        SetCardAnimList();
        // Auto-open uses the result grid and sets animCnt to 7, so the scheduled RunGachaAnim goes
        // straight to step 8 and skips manual flipping.
        if (_isAutoOpen) {
          SetCardPosResult();
          for (int i = 0; i < m_CardAnimList.Count; i++) {
            StartCoroutine(AlignCardFirst(i));
          }
          animCnt = 7;
          Invoke("OpenCardAuto", 1.5f);
        } else {
          SetCardPosFirst();
          for (int i = 0; i < m_CardAnimList.Count; i++) {
            StartCoroutine(AlignCardFirst(i));
          }
        }
        float soundDelay;
        float runGachaAnimationDelay;
        // Later pages use shorter delays because the camera is already in place and AlignCardFirst
        // skips the fly-in.
        if (m_CardPackList.Count <= DRAW_NUM) {
          soundDelay = 1.1f;
          runGachaAnimationDelay = 2.6f;
        } else {
          soundDelay = 0.1f;
          runGachaAnimationDelay = 1.6f;
          // On later auto pages icons show at once; on the first auto page OpenCardAuto shows them
          // after 1.5 seconds.
          if (_isAutoOpen) {
            for (int i = 0; i < m_CardAnimList.Count; i++) {
              int index = m_CardAnimList[i].GetComponent<CharIdx>().m_Idx;
              m_CostIconList[index].SetActive(true);
              if (m_LifeIconList[index] != null)
                m_LifeIconList[index].SetActive(true);
              if (m_AtkIconList[index] != null)
                m_AtkIconList[index].SetActive(true);
              if (m_NameLabelList[index] != null)
                m_NameLabelList[index].SetActive(true);
            }
          }
        }
        Invoke("drawSound", soundDelay);
        // Leads to step 6, or to step 8 when auto-open set animCnt to 7.
        Invoke("RunGachaAnim", runGachaAnimationDelay);
        m_openCardQueue.Clear();
        break;
      // Step 6 enables swipe flipping with a cursor effect; OpenCard runs step 7 once every card
      // on the page is flipped.
      case 6:
        mousePosPrev = Vector3.zero;
        _isNextCardAnim = false;
        LabelPackNum.gameObject.SetActive(true);
        m_CardOpenList.Clear();
        m_EfcMgrIns.Start(EffectMgr.EffectType.CMN_GACHA_CURSOR_1, new Vector3(30f, 0f, -1.5f), null);
        // Started by name; it loops while animCnt stays 6.
        StartCoroutine(nameof(OpenCardList_Coroutine));
        break;
      // Step 7 rearranges the flipped cards into the result grid and runs step 8 after 1.1
      // seconds.
      case 7:
        SetCardPosResult();
        AlignCard(0.5f, 0.5f);
        Invoke("RunGachaAnim", 1.1f);
        break;
      // Step 8 shows results and enables OK. If cards remain, the next page starts loading now so
      // it can build while the player looks.
      case 8:
        _isNextCardAnim = false;
        SetClanLabels(true);
        if (currentCnt < cardPackSize) {
          _ = StartCoroutine(loadNextPage(null));
        }
        if (_isAutoOpen) {
          for (int i = 0; i < m_CardAnimList.Count; i++) {
            int index = m_CardAnimList[i].GetComponent<CharIdx>().m_Idx;
            if (m_LifeIconList[index] != null)
              m_LifeIconList[index].SetActive(true);
            if (m_AtkIconList[index] != null)
              m_AtkIconList[index].SetActive(true);
            if (m_CostIconList[index] != null)
              m_CostIconList[index].SetActive(true);
            if (m_NameLabelList[index] != null)
              m_NameLabelList[index].SetActive(true);
            // Auto-open bypasses OpenCard, so rarity-4 cards are recorded for vibration here.
            if (m_RarityList[index] == 4) {
              m_VibrateCardList.Add(index);
            }
          }
          LabelPackNum.gameObject.SetActive(true);
        }
        OkBtn.isEnabled = true;
        CheckEnableShareButton();
        break;
      // Step 9 runs on OK when cards remain. It marks a page change so teardown waits, slides the
      // cards out, and moves straight to step 10.
      case 9:
        _isNextCardAnim = true;
        SetClanLabels(false);
        OkBtn.isEnabled = false;
        ShareBtn.isEnabled = false;
        HideCard();
        RunGachaAnim();
        break;
      // Step 10 waits for the prefetched page and the slide-out, then sets animCnt to 4 so
      // RunGachaAnim runs step 5 again without replaying the box.
      case 10:
        StartCoroutine(WaitForCreateCards(() => {
          animCnt = 4;
          RunGachaAnim();
          UIManager.GetInstance().closeInSceneCenterLoading(true);
        }, true));
        break;
    }
  }

  /// <summary>
  /// Destroys the previous page's objects and takes the next up to eight cards. With 20 cards and
  /// currentCnt 8, entries 0–7 are nulled, cards 8–15 are dealt, and currentCnt becomes 16.
  /// </summary>
  private void SetCardAnimList() {
    foreach (GameObject cardAnim in m_CardAnimList) {
      Destroy(cardAnim);
    }
    m_CardAnimList.Clear();
    for (int i = 0; i < currentCnt; i++) {
      m_CardPackList[i] = null;
    }
    for (int i = 0; i < m_CardPackList.Count; i++) {
      if (m_CardAnimList.Count >= DRAW_NUM || currentCnt >= m_CardPackList.Count) {
        break;
      }
      m_CardAnimList.Add(m_CardPackList[currentCnt]);
      currentCnt++;
    }
  }

  /// <summary>
  /// Casts rays from the gacha camera at the pointer. When a previous position exists it samples
  /// ten points along the move, so a fast swipe still hits cards in between. From (100,100) to
  /// (200,100) the step is (10,0), sampling x = 110 to 200.
  /// </summary>
  private void CheckPressCardOpen() {
    Vector3 mousePos = Input.mousePosition;
    if (mousePosPrev != Vector3.zero) {
      var mousePosDiv = (mousePos - mousePosPrev) / CARD_TOUCH_POS_DIV_CNT;
      for (int i = 1; i <= CARD_TOUCH_POS_DIV_CNT; i++) {
        RaycastHit[] hits = Physics.RaycastAll(GachaCamera.ScreenPointToRay(mousePosDiv * i + mousePosPrev));
        for (int j = 0; j < hits.Length; j++) {
          // The collider's parent object is what gets tested, which matches the card root created
          // in loadNextPage.
          SetOpenCardQueue(hits[j].collider.transform.parent.gameObject);
        }
      }
    } else {
      RaycastHit[] hits = Physics.RaycastAll(GachaCamera.ScreenPointToRay(mousePos));
      for (int i = 0; i < hits.Length; i++) {
        SetOpenCardQueue(hits[i].collider.transform.parent.gameObject);
      }
    }
  }

  /// <summary>
  /// Queues only objects tagged Card that are neither already queued nor already opened.
  /// </summary>
  private void SetOpenCardQueue(GameObject obj) {
    if (obj.CompareTag("Card")) {
      if (m_openCardQueue.Contains(obj)) {
        return;
      }
      if (!IsOpenedCard(obj)) {
        m_openCardQueue.Enqueue(obj);
      }
    }
  }

  /// <summary>
  /// Opens one queued card every DelayOpenCard seconds while step 6 lasts; otherwise it checks
  /// again each frame.
  /// </summary>
  private IEnumerator OpenCardList_Coroutine() {
    while (animCnt == 6) {
      if (m_openCardQueue.Count > 0) {
        OpenCard(m_openCardQueue.Dequeue());
        yield return new WaitForSeconds(DelayOpenCard);
      } else {
        yield return null;
      }
    }
  }

  private void AppearCardComplete(int cnt) {
    m_CardPackList[cnt].SetActive(false);
  }

  /// <summary>
  /// Linear search of the current page's opened indices by the object's CharIdx.
  /// </summary>
  private bool IsOpenedCard(GameObject obj) {
    for (int i = 0; i < m_CardOpenList.Count; i++) {
      if (m_CardOpenList[i] == obj.GetComponent<CharIdx>().m_Idx) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Flips one unopened card. Rarity sets the sound, the effect, the duration, and how far the card
  /// moves toward x 30, y 0 and toward the camera. It then returns to its start, turns 180 degrees,
  /// and its icons and stay effect appear.
  /// </summary>
  private void OpenCard(GameObject obj) {
    if (!IsOpenedCard(obj)) {
      m_EfcMgrIns.Stop(EffectMgr.EffectType.CMN_GACHA_CURSOR_1);
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_GACHA_COMMON);
      int index;
      float animTime = 0f;
      index = obj.GetComponent<CharIdx>().m_Idx;
      float opposite;
      GameObject effectObject;
      // Scale factors toward (30, 0) are 0.95, 0.9, 0.5 and 0.25 for rarities 1–4. Rarities
      // outside 1–4 leave animTime at 0.
      switch (m_RarityList[index]) {
        case 1:
          animTime = 0.3f;
          // E.g. x 130 and y 40 go to x 125 and y 38 for rarity 1, or to x 55 and y 10 for rarity
          // 4.
          iTween.MoveTo(obj, iTween.Hash(
              "x", (obj.transform.position.x - 30f) * 0.95f + 30f,
              "y", obj.transform.position.y * 0.95f,
              "z", obj.transform.position.z - 0.5f,
              "time", animTime,
              "easetype", iTween.EaseType.easeOutExpo
          ));
          break;
        case 2:
          GameMgr.GetIns().GetSoundMgr().StopSe(Se.TYPE.SYS_GACHA_COMMON, 0f);
          GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_GACHA_RARE);
          animTime = 0.3f;
          effectObject = m_EfcMgrIns.Start(EffectMgr.EffectType.CMN_GACHA_OPEN_2, obj.transform.position).GetGameObjIns();
          iTween.MoveTo(obj, iTween.Hash(
              "x", (obj.transform.position.x - 30f) * 0.9f + 30f,
              "y", obj.transform.position.y * 0.9f,
              "z", obj.transform.position.z - 1f,
              "time", animTime,
              "easetype", iTween.EaseType.easeOutExpo
          ));
          iTween.MoveTo(effectObject, iTween.Hash(
              "x", (obj.transform.position.x - 30f) * 0.9f + 30f,
              "y", obj.transform.position.y * 0.9f,
              "z", obj.transform.position.z - 1f,
              "time", animTime,
              "easetype", iTween.EaseType.easeOutExpo
          ));
          break;
        case 3:
          GameMgr.GetIns().GetSoundMgr().StopSe(Se.TYPE.SYS_GACHA_COMMON, 0f);
          GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_GACHA_EPIC);
          animTime = 0.5f;
          effectObject = m_EfcMgrIns.Start(EffectMgr.EffectType.CMN_GACHA_OPEN_3, obj.transform.position).GetGameObjIns();
          iTween.MoveTo(obj, iTween.Hash(
              "x", (obj.transform.position.x - 30f) * 0.5f + 30f,
              "y", obj.transform.position.y * 0.5f,
              "z", obj.transform.position.z - 4f,
              "time", animTime,
              "easetype", iTween.EaseType.easeOutExpo
          ));
          iTween.MoveTo(effectObject, iTween.Hash(
              "x", (obj.transform.position.x - 30f) * 0.5f + 30f,
              "y", obj.transform.position.y * 0.5f,
              "z", obj.transform.position.z - 4f,
              "time", animTime,
              "easetype", iTween.EaseType.easeOutExpo
          ));
          // The camera shake ends with InitCameraPos putting the camera back at
          // POSITION_CARDVIEW_CAMERA.
          iTween.ShakePosition(GachaCamera.gameObject, iTween.Hash(
              "amount", Vector3.one * 0.1f,
              "time", animTime,
              "oncomplete", "InitCameraPos",
              "oncompletetarget", gameObject
          ));
          break;
        case 4:
          GameMgr.GetIns().GetSoundMgr().StopSe(Se.TYPE.SYS_GACHA_COMMON, 0f);
          GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_GACHA_LEGEND);
          animTime = 0.7f;
          effectObject = m_EfcMgrIns.Start(EffectMgr.EffectType.CMN_GACHA_OPEN_4, obj.transform.position).GetGameObjIns();
          iTween.MoveTo(obj, iTween.Hash(
              "x", (obj.transform.position.x - 30f) * 0.25f + 30f,
              "y", obj.transform.position.y * 0.25f,
              "z", obj.transform.position.z - 6f,
              "time", animTime,
              "easetype", iTween.EaseType.easeOutExpo
          ));
          iTween.MoveTo(effectObject, iTween.Hash(
              "x", (obj.transform.position.x - 30f) * 0.25f + 30f,
              "y", obj.transform.position.y * 0.25f,
              "z", obj.transform.position.z - 6f,
              "time", animTime,
              "easetype", iTween.EaseType.easeOutExpo
          ));
          iTween.ShakePosition(GachaCamera.gameObject, iTween.Hash(
              "amount", Vector3.one * 0.2f,
              "time", animTime,
              "oncomplete", "InitCameraPos",
              "oncompletetarget", gameObject
          ));
          break;
      }
      //objをズームさせてからエフェクトに飲み込ませる
      iTween.MoveTo(obj, iTween.Hash(
          "position", obj.transform.position,
          "time", animTime,
          "delay", animTime,
          "easetype", iTween.EaseType.easeInExpo
      ));
      // A card to the right of the previously opened one turns -180 degrees, otherwise 180. The
      // first card compares against the camera's x.
      if (CardBefore != null) {
        if (obj.transform.localPosition.x > CardBefore.transform.localPosition.x) {
          opposite = -180;
        } else {
          opposite = 180;
        }
      } else if (obj.transform.localPosition.x - POSITION_CARDVIEW_CAMERA.x < 0) {
        opposite = -180;
      } else {
        opposite = 180;
      }
      iTween.RotateAdd(obj, iTween.Hash(
          "y", opposite,
          "time", animTime,
          "easetype", iTween.EaseType.easeOutExpo
      ));
      CardBefore = obj;
      m_CardOpenList.Add(index);
      // Once every card on the page is opened, step 7 follows after two seconds.
      if (m_CardOpenList.Count >= m_CardAnimList.Count) {
        Invoke("RunGachaAnim", 2f);
      }
      OpenCardSetting(obj);
    }
  }

  private void InitCameraPos() {
    GachaCamera.transform.localPosition = POSITION_CARDVIEW_CAMERA;
  }

  /// <summary>
  /// Reveals a card's stay effect and icons and hides its special effect. Rarity-4 cards are also
  /// added for the result vibration.
  /// </summary>
  private void OpenCardSetting(GameObject obj) {
    int index = obj.GetComponent<CharIdx>().m_Idx;
    if (m_RarityList[index] > 1) {
      // Only rarity above 1 got a cmn_gacha_stay child in loadNextPage, so the lookup is guarded
      // by the same rule.
      obj.transform.Find("cmn_gacha_stay").gameObject.SetActive(true);
    }
    if (_isSpecialCardPackSet) {
      // Only special cards have this child, so the lookup can return null.
      obj.transform.Find("cmn_gacha_special")?.gameObject.SetActive(false);
    }
    if (m_RarityList[index] == 4) {
      m_VibrateCardList.Add(index);
    }
    m_CostIconList[index].SetActive(true);
    if (m_LifeIconList[index] != null)
      m_LifeIconList[index].SetActive(true);
    if (m_AtkIconList[index] != null)
      m_AtkIconList[index].SetActive(true);
    if (m_NameLabelList[index] != null)
      m_NameLabelList[index].SetActive(true);
  }

  /// <summary>
  /// Applies OpenCardSetting to the whole page, unless teardown has begun.
  /// </summary>
  private void OpenCardAuto() {
    if (_isDispose) {
      return;
    }

    for (int i = 0; i < m_CardAnimList.Count; i++) {
      OpenCardSetting(m_CardAnimList[i]);
    }
  }

  /// <summary>
  /// Staggers the cards by idx / (count - 1) * 0.5 seconds, so with eight cards the last waits 0.5
  /// and the second about 0.071. It then moves each card into its slot.
  /// </summary>
  private IEnumerator AlignCardFirst(int idx) {
    iTween.Stop(m_CardAnimList[idx]);
    if (m_CardAnimList.Count <= 1) {
      yield return new WaitForSeconds(0f);
    } else {
      yield return new WaitForSeconds(idx / (m_CardAnimList.Count - 1f) * 0.5f);
    }

    if (_isDispose) {
      yield break;
    }

    // The first deal flies cards out along z over one second, and the method rechecks _isDispose
    // after the wait.
    if (m_CardPackList.Count <= DRAW_NUM) {
      iTween.MoveTo(m_CardAnimList[idx], iTween.Hash(
              "z", -1000,
              "time", 1f,
              "islocal", true,
              "easetype", iTween.EaseType.easeOutExpo
      ));

      yield return new WaitForSeconds(1f);
      if (_isDispose) {
        yield break;
      }
    } else {
      // Later deals snap the card forward by 1000 instead.
      m_CardAnimList[idx].transform.localPosition += Vector3.back * 1000f;
    }
    m_CardAnimList[idx].transform.Find("cmn_gacha_move").gameObject.SetActive(true); // 通常演出はカード表示された段階で、瞬きをするように
    iTween.MoveTo(m_CardAnimList[idx], iTween.Hash(
            "position", m_CardPosList[idx],
            "time", 1f,
            "islocal", true,
            "easetype", iTween.EaseType.easeOutExpo
    ));
    iTween.RotateTo(m_CardAnimList[idx], iTween.Hash(
            "rotation", m_CardRotList[idx],
            "time", 1f,
            "easetype", iTween.EaseType.easeOutExpo
    ));
  }

  /// <summary>
  /// Skipped when currentCnt is exactly 8, which is the case after a full first page is dealt.
  /// </summary>
  private void drawSound() {
    if (currentCnt != 8) {
      GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_GACHA_CARD_IN);
    }
  }

  /// <summary>
  /// Moves every current card to its stored slot. The start delay grows linearly to delay across
  /// the page, and is 0 for a single card.
  /// </summary>
  private void AlignCard(float time, float delay) {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_GACHA_MOVE);
    for (int i = 0; i < m_CardAnimList.Count; i++) {
      iTween.MoveTo(m_CardAnimList[i], iTween.Hash(
              "position", m_CardPosList[i],
              "time", time,
              "delay", m_CardAnimList.Count <= 1 ? 0f : i / (m_CardAnimList.Count - 1f) * delay,
              "islocal", true,
              "easetype", iTween.EaseType.easeOutExpo
      ));
      iTween.RotateTo(m_CardAnimList[i], iTween.Hash(
              "rotation", m_CardRotList[i],
              "time", time,
              "delay", m_CardAnimList.Count <= 1 ? 0f : i / (m_CardAnimList.Count - 1f) * delay,
              "easetype", iTween.EaseType.easeOutExpo
      ));
    }
  }

  /// <summary>
  /// Slides cards off to x 14400. The last starts 0.2 seconds late and ends at 0.5, before
  /// HideCardFinish fires at 0.6.
  /// </summary>
  private void HideCard() {
    m_IsHideCardFinish = false;
    for (int i = 0; i < m_CardAnimList.Count; i++) {
      iTween.MoveTo(m_CardAnimList[i], iTween.Hash(
              "x", 14400f,
              "time", 0.3f,
              "delay", m_CardAnimList.Count <= 1 ? 0f : i / (m_CardAnimList.Count - 1f) * 0.2f,
              "islocal", true,
              "easetype", iTween.EaseType.easeInExpo
      ));
    }
    Invoke("HideCardFinish", 0.6f);
  }
  private void HideCardFinish() {
    m_IsHideCardFinish = true;
  }

  /// <summary>
  /// Fan layout. x runs from 2000 left to 2000 right of the camera, and y is 250 - 500 * |depth -
  /// 0.5|, so depth 0.5 gives 250 and depth 0 or 1 gives 0. z drops 10 per card and the tilt runs
  /// from -5 to 5 degrees.
  /// </summary>
  private void SetCardPosFirst() {
    m_CardPosList.Clear();
    m_CardRotList.Clear();
    for (int i = 0; i < m_CardAnimList.Count; i++) {
      float rate;
      if (m_CardAnimList.Count <= 1) {
        rate = 0;
      } else {
        rate = i / (m_CardAnimList.Count - 1f);
      }
      float depth;
      if (rate < 0.5f) {
        depth = MotionUtils.GetEase(rate * 2f, MotionUtils.EaseType.easeOutQuad) * 0.5f;
      } else {
        depth = MotionUtils.GetEase(rate * 2f - 1f, MotionUtils.EaseType.easeInQuad) * 0.5f + 0.5f;
      }
      Vector3 pos = new Vector3(
              rate * 4000f - 2000f + POSITION_CARDVIEW_CAMERA.x,
              (Mathf.Abs(depth - 0.5f) * -500f) + 250,
              i * -10f - 100
      );
      Vector3 rot = new Vector3(
              0f,
              -185f,
              rate * 10f - 5f
      );
      m_CardPosList.Add(pos);
      m_CardRotList.Add(rot);
    }
  }

  /// <summary>
  /// Grid layout. Up to five cards share one row; more use ceil(n/2) columns. A short last row
  /// divides the full width among its own cards. For 7 cards there are 4 columns and 2 rows: row
  /// one is 1250 apart and row two is about 1666.7 apart, centred, at y 920 and -480.
  /// </summary>
  private void SetCardPosResult() {
    int m_rows, m_columns;
    float distance_w = 5000;
    float distance_h = 2800;
    m_CardPosList.Clear();
    m_CardRotList.Clear();
    if (m_CardAnimList.Count > 5) {
      m_columns = (int)Mathf.Ceil(m_CardAnimList.Count / 2f);
    } else {
      m_columns = m_CardAnimList.Count;
    }
    m_rows = (int)Mathf.Ceil(m_CardAnimList.Count / (float)m_columns);
    for (int i = 0; i < m_CardAnimList.Count; i++) {
      int divNum;
      if (i < m_CardAnimList.Count - m_CardAnimList.Count % m_columns) {
        divNum = m_columns;
      } else {
        divNum = m_CardAnimList.Count % m_columns;
      }
      float dw, dh;
      dw = distance_w / divNum;
      dh = distance_h / m_rows;
      float x = i % m_columns * dw + dw / 2f - distance_w / 2f +
              POSITION_CARDVIEW_CAMERA.x;
      float y = Mathf.Floor(i / (float)m_columns) * -dh - dh / 2f + distance_h / 2f + 220f;
      m_CardPosList.Add(new Vector3(x, y, -100f));
      m_CardRotList.Add(Vector3.zero);
    }
  }

  private void SetLabelPackOpenCount() {
    // E.g. the second of three pages shows "2/3".
    LabelPackNum.text = packOpenCnt + "/" + cardPackNum;
  }

  private void SetClanLabels(bool flg) {
  }

  private UIManager.ViewScene _nextScene;

  /// <summary>
  /// Counts rarity-4 cards across the whole pack list by master rarity and returns true when that
  /// equals the number revealed so far.
  /// </summary>
  private bool CheckVibrateAllCard() {
    var rarityNum = 0;
    var packList = Data.PackOpen.data.pack_list;
    for (var i = 0; i < packList.Count; i++) {
      var cardId = packList[i].card_id;
      if (CardMaster.GetInstance(CardMaster.CardMasterId.Default).GetCardParameterFromId(cardId).Rarity == 4) {
        rarityNum++;
      }
    }
    if (rarityNum == m_VibrateCardList.Count) {
      return true;
    } else {
      return false;
    }

  }

  /// <summary>
  /// Opens the share dialog with a friend QR code carrying the player's viewer id.
  /// </summary>
  private void OnClickShareBtn() {
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
    NgShareParams param = new NgShareParams();
    param.mQrType = Zenvalor.QRCodeMgr.QRType.Friend;
    param.qrCodeUrlParams = new object[] { Wizard.PlayerStaticData.UserViewerID };
    param.ShareConfigId = NgShareConfigTextId.CardPack;
    NgShareDialogMgr.getInstance().ShowShareDialog(param);
  }

  /// <summary>
  /// The share button is always left disabled.
  /// </summary>
  private void CheckEnableShareButton() {
    ShareBtn.isEnabled = false;
  }
  #endregion

  #region Getter
  public IList<GameObject> GetCardPackList() {
    // Still holds null entries for cards of pages already dealt.
    return m_CardPackList;
  }

  public int GetCurrentPageIdx() {
    // currentCnt minus eight; after the second full page, 16 gives 8.
    return currentCnt - PAGE_CARD_COUNT;
  }

  public int GetPageCardCount() {
    return PAGE_CARD_COUNT;
  }
  #endregion


  #region YAML param
  [SerializeField] private UIButton SkipBtn;
  [SerializeField] private UIButton OkBtn;
  [SerializeField] private UIButton ShareBtn;
  [SerializeField] private UILabel LabelPackNum;
  [SerializeField] private UILabel LabelPackUnit;
  [SerializeField] private NguiObjs TouchObj;
  /// <summary>
  /// Seconds between opening two queued cards in OpenCardList_Coroutine.
  /// </summary>
  private const float DelayOpenCard = 0.05f;
  #endregion


  #region other UI

  // プレイヤー自身のカード詳細
  private CardDetailUI _cardDetail;
  /// <summary>
  /// True from step 9 until the next page reaches step 6 or 8; DisposeCardPackSecen waits while it
  /// is set.
  /// </summary>
  private bool _isNextCardAnim;
  /// <summary>
  /// Set once teardown starts; checked by AlignCardFirst, OpenCardAuto and OnClickCard.
  /// </summary>
  private bool _isDispose;
  /// <summary>
  /// Decides whether the special effect template is loaded and whether OpenCardSetting hides it.
  /// </summary>
  private bool _isSpecialCardPackSet;

  #endregion

  #region ラベル追記

  // GachaUIのインスタンスを入れる変数
  private GachaUI m_GachaUI;
  // 高レアリティのカードの番号を格納するリスト
  private IList<int> m_VibrateCardList;

  #endregion
}
