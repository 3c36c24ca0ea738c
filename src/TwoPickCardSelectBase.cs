/*
 * Runs a two-pick card selection screen. Init fills the deck panel from the subclass's deck, loads
 * a class background and, after CARD_IN_ANIMATION_TIME, starts CardSet. CardSet requests four
 * candidate cards (two per side), parents them to the left and right containers, and starts
 * RunCardIn to animate them in. Pressing a side's button goes through OnClickSelectBtn to
 * CardDecide, which plays RunCardOut, adds both cards of that side to _selectedCardList and, after
 * a delay, passes the pair id to the subclass's ConnectTask. When CardSet finds the deck full,
 * RunSceneNext fades the screen out and calls CardSelectEndAction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cute;

using Wizard.Scripts.Network.Data.TaskData.Arena.TwoPick;
using Wizard.Scripts.Network.Data.TableData.Arena.TwoPick;
using Wizard;

/// <summary>
/// Subclasses supply the class, skin, deck, candidate cards, registration call and end action
/// through the abstract methods below; this base class owns all card objects, tweens and effects on
/// the screen.
/// </summary>
public abstract class TwoPickCardSelectBase : MonoBehaviour
{
    /// <summary>
    /// LEFT (0) and RIGHT (1) are cast to int to index CardContainer and
    /// GetCardInfo().candidateCards.
    /// </summary>
    public enum PICK_SIDE
    {
        LEFT,
        RIGHT
    }

    public enum MoveType
    {
        LEFT,
        RIGHT,
        UP,
        DOWN,
    }

    /// <summary>
    /// Number of sides; Init loops this many times over SelectBtnObjs.
    /// </summary>
    public const int PICK_SIDE_NUM = 2;
    /// <summary>
    /// Cards per side. RunCardIn treats draw indexes below this as left and maps higher ones with i
    /// % PICK_CARD_NUM, so index 3 becomes RightObjs[1].
    /// </summary>
    public const int PICK_CARD_NUM = 2;

    protected TwoPickCardSelectView _viewData;

    public UICardList UiCardList { get; set; }
    public CardDetailUI UiCardDetail { get; set; }

    /// <summary>
    /// Layer passed to CardLoadSelect when the candidate cards are built.
    /// </summary>
    [SerializeField]
    int scene_layer = 24;
    /// <summary>
    /// Holds the current round's left-pair card objects in draw order; CardSet fills it, and
    /// RunCardIn and RunCardOut index it.
    /// </summary>
    IList<GameObject> LeftObjs = new List<GameObject>();
    IList<GameObject> RightObjs = new List<GameObject>();
    public int SelectedClassId { get; set; }
    /// <summary>
    /// Replaced each round by getSelectCardListObjs. Entries 0 to 3 line up with downloadList, and
    /// each entry's cardType picks the frame effect in RunCardIn.
    /// </summary>
    List<UIBase_CardManager.CardObjData> cardObjList = new List<UIBase_CardManager.CardObjData>();
    List<UIBase_CardManager.CardObjData> cardObjListSpell = new List<UIBase_CardManager.CardObjData>();

    // ファイルロード処理で使用するパスのリスト
    List<string> _loadAssetList = new List<string>();

    /// <summary>
    // 選択したカードのリスト
    /// </summary>
    protected List<int> _selectedCardList = new List<int>();

    /// <summary>
    /// Two sides times two cards. CardSet reads exactly this many entries from cardObjList and
    /// downloadList, so both must hold at least four.
    /// </summary>
    protected const int maxDrawCard = 4;

    protected abstract CardBasePrm.ClanType GetSelectedClassId();

    protected abstract int GetSelectedSkinId();

    protected abstract Deck GetDeckInfo();

    protected abstract CandidateCardInfo GetCardInfo();

    protected abstract void CardSelectEndAction();

    /// <summary>
    /// 選択したカードの登録処理
    /// </summary>
    /// <param name="selectedCardId"></param>
    protected abstract void ConnectTask(int selectedCardId);

    /// <summary>
    /// カード選択ボタンが有効かどうか
    /// </summary>
    public bool IsButtonEnable { get; set; }

    /// <summary>
    /// タイトルが有効かどうか
    /// </summary>
    public bool IsTitleEnable { get; set; }

    /// <summary>
    /// 初回カード表示が完了したかどうか
    /// </summary>
    public bool IsFirstCardDisp { get; set; }

    /// <summary>
    /// One duration for three waits: the card fly-in, the delay before ConnectTask, and the
    /// fade-out in RunSceneNext.
    /// </summary>
    const float CARD_IN_ANIMATION_TIME = 0.5f;

    /// <summary>
    /// Every entry is passed to iTween.Stop at the start of CardSet and in RunCardOut, and then the
    /// list is emptied.
    /// </summary>
    List<GameObject> _tweenObjectList = new List<GameObject>(); // TweenPosition等が行われているカードのリスト
    /// <summary>
    /// CardInAnimationEndAction adds an entry once a card has landed, ForceSetCardPosX reads the
    /// list every frame, and CardSet empties it each round.
    /// </summary>
    List<CardPosXInfo> cardPosXInfoList = new List<CardPosXInfo>();

    /// <summary>
    /// Particle tint for the left side's frame effects; the orange one below is used for the right
    /// side.
    /// </summary>
    readonly Color EFFECT_COLOR_BLUE = new Color(64 / 255f, 128 / 255f, 255 / 255f);
    readonly Color EFFECT_COLOR_ORANGE = new Color(255 / 255f, 96 / 255f, 0 / 255f);

    /// <summary>
    /// Frame effects started for each card in RunCardIn; RunCardOut and OnDestroy stop them and
    /// clear the list.
    /// </summary>
    List<Effect> _effects = new List<Effect>();

    /// <summary>
    /// Pairs a card transform with the local x coordinate that ForceSetCardPosX keeps writing back
    /// to it.
    /// </summary>
    class CardPosXInfo
    {
        public Transform Transform { get; private set; }

        public float PosX { get; private set; }

        public CardPosXInfo(Transform t, float posX)
        {
            Transform = t;
            PosX = posX;
        }
    }

    /// <summary>
    /// An override that skips this base call leaves IsButtonEnable false. RunCardIn would then keep
    /// the select buttons hidden, and OnClickSelectBtn would return at once.
    /// </summary>
    protected virtual void Awake()
    {
        IsButtonEnable = true;
        IsTitleEnable = true;
        IsFirstCardDisp = false;
    }

    /// <summary>
    // 初期化処理
    /// </summary>
    public void Init()
    {
        // Requires a TwoPickCardSelectView on the same GameObject. UiCardList must be assigned
        // before Init runs, because it is used below without a null check.
        _viewData = transform.GetComponent<TwoPickCardSelectView>();

        // IsTitleEnable only has an effect if it is set before Init.
        _viewData.TitlePanel.gameObject.SetActive(IsTitleEnable);

        // The cost curve starts from the default card master of Format.Max; DeckInfoCardNumUpdate
        // then adds one card at a time.
        _viewData.CostCurveClass.Initialize(FormatBehaviorManager.GetDefaultBehaviour(Format.Max).CardMasterId);

        _viewData.DeckBtnObj.labels[0].text = Data.SystemText.Get("Arena_0009");
        _viewData.SelectBtnObjs[0].labels[0].text = Data.SystemText.Get("Arena_0029");
        _viewData.SelectBtnObjs[1].labels[0].text = Data.SystemText.Get("Arena_0029");

        // カードの選択ボタン
        for (int i = 0; i < PICK_SIDE_NUM; ++i)
        {
            _viewData.SelectBtnObjs[i].buttons[0].onClick.Clear();
            // Both buttons share one handler; OnClickSelectBtn tells the sides apart by
            // UIButton.current.name.
            _viewData.SelectBtnObjs[i].buttons[0].onClick.Add(new EventDelegate(() => { OnClickSelectBtn(); }));
        }
        // デッキの確認ボタン
        _viewData.DeckBtnObj.buttons[0].onClick.Clear();
        _viewData.DeckBtnObj.buttons[0].onClick.Add(new EventDelegate(() => { DeckViewOpen(); }));

        // カードリストにクラスをセット
        UiCardList.SetClan(GetSelectedClassId());

        var clanId = GetSelectedClassId();
        //クラスアイコン設置
        _viewData.DeckInfoObjs.sprites[0].spriteName = ClassCharaPrm.GetIconSpriteName(clanId);
        _viewData.DeckInfoObjs.labels[0].text = ClassCharaPrm.GetNameText(clanId);
        ClassCharaPrm.SetClassLabelSetting(_viewData.DeckInfoObjs.labels[0], clanId);

        // デッキタイプ用だったアイコンとラベルの設定をOFF
        _viewData.DeckTypeNameLabel.gameObject.SetActive(false);

        // デッキ情報初期化
        if ( GetDeckInfo().cardIds.Length == 0 )
        {
            _viewData.DeckInfoObjs.labels[1].text = "0";
            _viewData.DeckInfoObjs.labels[2].text = "/" + BaseDefine.DEFAULT_DECK_CARD_NUM;
            _viewData.DeckInfoObjs.labels[3].text = "0";
            _viewData.DeckInfoObjs.labels[4].text = "0";
            _viewData.DeckInfoObjs.labels[5].text = "0";
        }

        // Both panels start invisible. The deck panel fades in on the first CardSet, and the
        // title's parent fades in at the end of this method.
        _viewData.TitlePanel.alpha = 0;
        _viewData.DeckInfoObjs.GetComponent<UIPanel>().alpha = 0;

        // デッキの情報を初期化する
        LeftObjs = new List<GameObject>();
        RightObjs = new List<GameObject>();
        // _selectedCardList is rebuilt as a copy of the ids in the deck returned by GetDeckInfo.
        Deck data = GetDeckInfo();
        _selectedCardList = new List<int>();
        if (data.cardIds.Length != 0 )
        {
            _selectedCardList.AddRange(data.cardIds);
        }

        // Each existing card adds to the type counters and the cost curve. Every call passes the
        // full count, so a four-card deck makes four calls, each showing 4, while the counters add
        // up card by card.
        for(int i = 0; i < _selectedCardList.Count; ++i )
        {
            DeckInfoCardNumUpdate(_selectedCardList.Count, BaseDefine.DEFAULT_DECK_CARD_NUM, _selectedCardList[i]);
        }
        
        // エラー防止
        if( _selectedCardList.Count == 0 )
        {
            _viewData.DeckBtnObj.buttons[0].isEnabled = false;
            _viewData.DeckBtnObj.labels[0].color = LabelDefine.TEXT_COLOR_BUTTON_DISABLE;
        } else
        {
            _viewData.DeckBtnObj.buttons[0].isEnabled = true;
            _viewData.DeckBtnObj.labels[0].color = LabelDefine.TEXT_COLOR_BUTTON_ENABLE;
        }
        // After CARD_IN_ANIMATION_TIME this closes the loading overlay and starts CardSet. It is
        // the only route into CardSet in this class.
        StartCoroutine(cardChoosePost_NonTask());

        // The select buttons stay hidden until RunCardIn has finished placing the cards.
        _viewData.SelectBtnObjs[0].gameObject.SetActive(false);
        _viewData.SelectBtnObjs[1].gameObject.SetActive(false);

        _viewData.CardContainer[(int)PICK_SIDE.LEFT].SetActive(false);
        _viewData.CardContainer[(int)PICK_SIDE.RIGHT].SetActive(false);

        // Hides the base object at once; the load callback below fades it back to 1.
        TweenAlpha.Begin(_viewData.BaseObj, 0f, 0f);

        // The skin id is padded to two digits, so 3 becomes "03". The path is kept in
        // _loadAssetList so that RemoveData can release it.
        _loadAssetList.Add(Toolbox.ResourcesManager.GetAssetTypePath(GetSelectedSkinId().ToString("00"), Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase));

        UIManager.GetInstance().createInSceneCenterLoading(false);
        // The coroutine runs on UIManager, not on this object, so it keeps going after this object
        // is destroyed. The _bOnDestory check below stops the callback from touching the destroyed
        // view.
        UIManager.GetInstance().StartCoroutine(
            Toolbox.ResourcesManager.LoadAssetGroupAsync(
                _loadAssetList
                , () =>
                {
                    // The overlay is closed before the destroy check, so it does not stay up when
                    // the screen is already gone.
                    UIManager.GetInstance().closeInSceneCenterLoading(true);

                    if (_bOnDestory)
                    {
                        return;
                    }
                    UnityEngine.Object res = Toolbox.ResourcesManager.LoadObject(
                        Toolbox.ResourcesManager.GetAssetTypePath(
                            GetSelectedSkinId().ToString("00"),
                            ResourcesManager.AssetLoadPathType.ClassCharaBase,
                            true
                        )
                    );

                    // The as cast yields null if the loaded object is not a Texture. Setting
                    // material to null makes the UITexture draw mainTexture with its default
                    // material.
                    Texture mainTex = res as Texture;

                    UITexture classBgTexture = _viewData.ClassObj.textures[0];
                    classBgTexture.mainTexture = mainTex;
                    classBgTexture.material = null;

                    // IN
                    TweenAlpha.Begin(_viewData.BaseObj, 0f, 1f);
                }
                , true
            )
        );

        // ALL IN
        _viewData.TitlePanel.alpha = 0;
        TweenAlpha.Begin(_viewData.TitlePanel.transform.parent.gameObject, CARD_IN_ANIMATION_TIME, 1f);

        // Runs every frame for as long as this object lives and stays active.
        StartCoroutine(ForceSetCardPosX());
    }

    /// <summary>
    /// デッキ名表示の開始
    /// </summary>
    /// <param name="name">名前</param>
    public void SetDeckTypeName(string name)
    {
        // Init switches this label off, so this call only takes effect if it comes after Init. It
        // also hides the class icon and class name.
        _viewData.DeckTypeNameLabel.gameObject.SetActive(true);
        _viewData.DeckTypeNameLabel.text = name;

        ClassCharaPrm.SetClassLabelSetting(_viewData.DeckTypeNameLabel, GetSelectedClassId());

        _viewData.DeckInfoObjs.sprites[0].gameObject.SetActive(false);
        _viewData.DeckInfoObjs.labels[0].gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroying the GameObject triggers OnDestroy, which stops the effects.
    /// </summary>
    public virtual void StartDestory()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Stops the arcane and frame effects, which live outside this object. It also sets _bOnDestory
    /// so a pending background-load callback exits, and closes any overlay that cardChoosePost
    /// opened.
    /// </summary>
    protected virtual void OnDestroy()
    {
        GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_ARENA_ARCANE_1);
        GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_ARENA_ARCANE_2);
        foreach (Effect effect in _effects)
        {
            effect.Stop();
        }
        _effects.Clear();

        _bOnDestory = true;
        UIManager.GetInstance().closeInSceneCenterLoading(true);
    }

    /// <summary>
    /// The first four entries of cardObjList are the same objects as LeftObjs and RightObjs, so
    /// destroying those two lists covers them. Releasing _loadAssetList also frees the card assets
    /// that CardSet added to it.
    /// </summary>
    public void RemoveData()
    {
        for (int i = 0; i < LeftObjs.Count; ++i)
        {
            UnityEngine.Object.Destroy(LeftObjs[i]);
        }
        LeftObjs.Clear();

        for (int i = 0; i < RightObjs.Count; ++i)
        {
            UnityEngine.Object.Destroy(RightObjs[i]);
        }
        RightObjs.Clear();

        cardObjList.Clear();
        cardObjListSpell.Clear();

        // アセットの開放
        Toolbox.ResourcesManager.RemoveAssetGroup(_loadAssetList);
        _loadAssetList.Clear();

    }
    /// <summary>
    /// Set only in OnDestroy and read only by the load callback in Init.
    /// </summary>
    bool _bOnDestory = false;

    /// <summary>
    /// カード選択直後に登録を行ってから表示完了までの待機時間
    /// </summary>
    /// <returns></returns>
    IEnumerator cardChoosePost(int selectedId)
    {
        UIManager.GetInstance().createInSceneCenterLoading(false);
        yield return new WaitForSeconds(CARD_IN_ANIMATION_TIME);
        ConnectTask(selectedId);
    }

    /// <summary>
    /// 次ラウンドのカード選択画面を出す
    /// </summary>
    /// <param name="inPickSide"></param>
    public void NextCardSelect(PICK_SIDE inPickSide)
    {
        // 情報を消してリセット
        _selectedCardList.Clear();
        _selectedCardList.AddRange(Data.RoomTwoPickInfo.deckData.cardIds);
        _followerNum = 0;
        _amuletNum = 0;
        _spellNum = 0;

        // The cost curve is refreshed before the loop adds every card to it again.
        _viewData.CostCurveClass.Refresh();
        for (int i = 0; i < Data.RoomTwoPickInfo.deckData.cardIds.Length; ++i)
        {
            DeckInfoCardNumUpdate(_selectedCardList.Count, BaseDefine.DEFAULT_DECK_CARD_NUM, Data.RoomTwoPickInfo.deckData.cardIds[i]);
        }

        CardDecide(inPickSide, false);
    }

    /// <returns></returns>
    IEnumerator cardChoosePost_NonTask()
    {
        yield return new WaitForSeconds(CARD_IN_ANIMATION_TIME);

        returnPost();
    }

    /// <summary>
    /// カード選択後の戻り処理
    /// </summary>
    void returnPost()
    {
        UIManager.GetInstance().closeInSceneCenterLoading(true);
        StartCoroutine(CardSet());
    }

    /// <summary>
    /// The deck panel drops in only on the first CardSet; later rounds skip that tween.
    /// </summary>
    bool isCardSetFirst = true;

    /// <summary>
    /// Runs one round: stop leftover tweens, end the screen if the deck is full, destroy the
    /// previous cards, request four new ones, wait for them, place them hidden and start RunCardIn.
    /// </summary>
    IEnumerator CardSet()
    {
        try
        {
            // アニメーション中に次に行くと止まったまま値が戻らない場合があるため、
            // 止めるだけ止めてリセットを行ってみる。
            for (int i = 0; i < _tweenObjectList.Count; ++i)
            {
                if (_tweenObjectList[i] != null)
                {
                    iTween.Stop(_tweenObjectList[i]);
                }
            }

            _tweenObjectList.Clear();
        }
        catch
        {
        }

        // デッキカードが30枚を越えていたら、リザルト画面に遷移する。
        if (_selectedCardList.Count >= BaseDefine.DEFAULT_DECK_CARD_NUM)
        {
            StartCoroutine(RunSceneNext());
            yield break;
        }

        // Cleared without destroying anything; the same objects are destroyed through the
        // cardObjList loop below.
        LeftObjs.Clear();
        RightObjs.Clear();

        _viewData.CardContainer[(int)PICK_SIDE.LEFT].SetActive(true);
        _viewData.CardContainer[(int)PICK_SIDE.RIGHT].SetActive(true);


        if (isCardSetFirst)
        {   // 初回はこっちの処理を行う
            isCardSetFirst = false;

            // デッキボタンが降りて来る
            iTween.MoveTo(_viewData.DeckInfoObjs.gameObject, iTween.Hash("y", DECK_INFO_TWEEN_Y, "time", 0.25f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));

            TweenAlpha.Begin(_viewData.DeckInfoObjs.gameObject, 0.25f, 1);
            _tweenObjectList.Add(_viewData.DeckInfoObjs.gameObject);
        }


        for (int i = 0; i < cardObjList.Count; ++i)
        {
            UnityEngine.Object.Destroy(cardObjList[i].CardObj);
        }
        cardObjList.Clear();

        for (int i = 0; i < cardObjListSpell.Count; ++i)
        {
            UnityEngine.Object.Destroy(cardObjListSpell[i].CardObj);
        }
        cardObjListSpell.Clear();

        cardPosXInfoList.Clear();

        // The order is left card 1, left card 2, right card 1, right card 2. Indexes 0 to 3 must
        // keep this order, because the switch below and RunCardIn's position tables rely on it.
        int[] downloadList = {
            GetCardInfo().candidateCards[(int)PICK_SIDE.LEFT].cardId1,
            GetCardInfo().candidateCards[(int)PICK_SIDE.LEFT].cardId2,
            GetCardInfo().candidateCards[(int)PICK_SIDE.RIGHT].cardId1,
            GetCardInfo().candidateCards[(int)PICK_SIDE.RIGHT].cardId2,
        };

        UIManager.GetInstance().CardLoadSelect(gameObject, downloadList, scene_layer);

        // カードのロードが完了するまで待機
        while (!UIManager.GetInstance().getUIBase_CardManager().getCreateEndFlag() || !UIManager.GetInstance().getUIBase_CardManager().isAssetAllReady)
        {
            yield return null;
        }

        cardObjList = UIManager.GetInstance().getSelectCardListObjs();

        // Moves the card asset paths into _loadAssetList so RemoveData can release them. Clearing
        // the shared list keeps the next round from picking up the same paths again.
        _loadAssetList.AddRange(Toolbox.ResourcesManager.CardListAssetPathList);
        Toolbox.ResourcesManager.CardListAssetPathList.Clear();

        // プレファブからの情報を詰める
        for (int cardSelectIdx = 0; cardSelectIdx < maxDrawCard; cardSelectIdx++)
        {
            GameObject cardObj = cardObjList[cardSelectIdx].CardObj;
            cardObj.transform.parent = transform;

            cardObj.GetComponent<CharIdx>().SetCardId(downloadList[cardSelectIdx]);

            // カードを何処に表示するか決める
            switch (cardSelectIdx)
            {
                case 0://left
                case 1://left
                    cardObj.transform.parent = _viewData.CardContainer[(int)PICK_SIDE.LEFT].transform;
                    LeftObjs.Add(cardObj);
                    break;
                case 2://right
                case 3://right
                    cardObj.transform.parent = _viewData.CardContainer[(int)PICK_SIDE.RIGHT].transform;
                    RightObjs.Add(cardObj);
                    break;
            }

            cardObj.transform.localPosition = Vector3.up * 100f; // アニメーションでタップするまでカードが重なると被るので上のほうに置いておく
            // Turned 90° around Y, so the card faces edge-on until RunCardIn rotates it to
            // rotList.
            cardObj.transform.localRotation = Quaternion.Euler(Vector3.up * 90f);
            cardObj.transform.localScale = new Vector3(50, 50, 50);

            // カードに詳細機能をつける
            cardObj.transform.Find("CardBase").gameObject.AddComponent<UIButton>().onClick.Add(CreateCardDetailEvent(cardObj));

            cardObj.SetActive(false);
        }

        StartCoroutine(RunCardIn());
    }

    /// <summary>
    /// Builds a delegate that opens the detail view for the given card object.
    /// </summary>
    EventDelegate CreateCardDetailEvent(GameObject cardObject)
    {
        return new EventDelegate(() => { UiCardDetail.OnPushCardDetailOn(cardObject); });
    }

    /// <summary>
    /// カード初登場時のアニメーション（カードから）
    /// </summary>
    IEnumerator RunCardIn()
    {

        // Target local positions inside each side's container; index i goes with rotList[i] and
        // with the draw order of downloadList.
        Vector3[] posList = {
            new Vector3( -100f, 200f,  0f),
            new Vector3( 110f, 160f,  100f),
            new Vector3( 110f, 200f,  0f),
            new Vector3( -100f, 160f,  100),
        };

        Vector3[] rotList = {
           new Vector3( 0f, 0f,  5f),
           new Vector3( 0f, 0f,  -5f),
           new Vector3( 0f, 0f,  -5f),
           new Vector3( 0f, 0f,  5f),
        };

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_DL_CARD_APPEAR);
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_ARENA_ARCANE_1, _viewData.CardContainer[(int)PICK_SIDE.LEFT].transform.position);
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_ARENA_ARCANE_2, _viewData.CardContainer[(int)PICK_SIDE.RIGHT].transform.position);

        for (int i = 0; i < maxDrawCard; ++i)
        {
            // If either side has no cards, nothing is animated; the select buttons below are still
            // shown.
            if (LeftObjs.Count == 0 || RightObjs.Count == 0)
            {
                break;
            }

            GameObject cardObject;
            Color effectColor;

            // For i = 0 and 1 this picks LeftObjs[0] and [1] in blue; for i = 2 and 3 it picks
            // RightObjs[0] and [1] in orange.
            if (i < PICK_CARD_NUM)
            {
                cardObject = LeftObjs[i];
                effectColor = EFFECT_COLOR_BLUE;
            }
            else
            {
                cardObject = RightObjs[i % PICK_CARD_NUM];
                effectColor = EFFECT_COLOR_ORANGE;
            }

            cardObject.SetActive(true);

            iTween.MoveTo(cardObject, iTween.Hash("position", posList[i], "time", CARD_IN_ANIMATION_TIME, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
            iTween.RotateTo(cardObject, iTween.Hash("rotation", rotList[i], "time", CARD_IN_ANIMATION_TIME, "islocal", true, "easetype", iTween.EaseType.easeOutExpo, "oncomplete", ""));

            // Adds an endless ping-pong bob of 0.03 to 0.06 units in y, with a period of 2 to 4 s
            // chosen at random for each card.
            iTween.MoveAdd(cardObject, iTween.Hash("y", UnityEngine.Random.value * 0.03f + 0.03f, "time", UnityEngine.Random.value * 2f + 2f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutQuad));

            StartCoroutine(CardInAnimationEndAction(cardObject, posList[i], rotList[i]));

            Effect effect;
            // cardObjList[i] is the same card as cardObject, because both come from index i in the
            // same order.
            switch (cardObjList[i].cardType)
            {
                case CardBasePrm.CharaType.NORMAL:
                    effect = GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.CMN_ARENA_FRAME_1, cardObject);
                    break;
                case CardBasePrm.CharaType.SPELL:
                    effect = GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.CMN_ARENA_FRAME_3, cardObject);
                    break;
                default:
                    effect = GameMgr.GetIns().GetEffectMgr().StartBuff(EffectMgr.EffectType.CMN_ARENA_FRAME_2, cardObject);
                    break;
            }

            // A null effect ends the loop early, and any later cards stay inactive.
            if (effect == null)
            {
                break;
            }
            else
            {
                effect.ChangeParticleColor(effectColor);
                _effects.Add(effect);
            }

            // Waits 0.1 s after i = 0 and after i = 2. Card 0 appears alone, cards 1 and 2 start
            // together, and card 3 follows.
            if ((i % PICK_CARD_NUM) == 0)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        _viewData.SelectBtnObjs[0].gameObject.SetActive(IsButtonEnable);
        _viewData.SelectBtnObjs[1].gameObject.SetActive(IsButtonEnable);

        // Set once the fly-in loop has ended, whether it ran all four cards or stopped early.
        IsFirstCardDisp = true;
    }

    /// <summary>
    /// Waits for the fly-in to finish, then snaps the card to its final position and starts a small
    /// random ping-pong wobble. It also registers the card so ForceSetCardPosX holds its x. The
    /// null check covers a card destroyed during the wait by CardSet or RemoveData.
    /// </summary>
    IEnumerator CardInAnimationEndAction(GameObject cardObject, Vector3 position, Vector3 rotation)
    {
        yield return new WaitForSeconds(CARD_IN_ANIMATION_TIME);

        if (cardObject != null)
        {
            cardObject.transform.localPosition = position;

            // カードが所定の位置に移動し終わったら、カードを揺らすように動かす
            TweenRotation tweenRotation = cardObject.AddComponent<TweenRotation>();

            tweenRotation.from = rotation;

            // 回転角度をランダム設定
            float rotationX = UnityEngine.Random.value * 0.04f - 0.02f; // -0.02～0.02
            float rotationY = UnityEngine.Random.value * 0.08f - 0.04f; // -0.04～0.04
            float rotationZ = UnityEngine.Random.value * 0.02f - 0.01f; // -0.01～0.01

            tweenRotation.to = new Vector3(rotationX, rotationY, rotationZ);
            tweenRotation.style = UITweener.Style.PingPong;
            tweenRotation.method = UITweener.Method.EaseInOut;
            // The wobble period is random between 2 and 4 s.
            tweenRotation.duration = UnityEngine.Random.value * 2f + 2f;

            // Registered so the next CardSet or RunCardOut stops this card's iTween motion.
            _tweenObjectList.Add(cardObject);
            cardPosXInfoList.Add(new CardPosXInfo(cardObject.transform, position.x));
        }
    }

    /// <summary>
    /// Plays the pick animation: both real card pairs are hidden, and the two CardTweenTarget
    /// objects take over the chosen pair's transforms and fly toward the deck panel.
    /// </summary>
    IEnumerator RunCardOut(bool isLeft)
    {
        if (LeftObjs.Count == 0 || RightObjs.Count == 0)
        {
            yield break;
        }

        GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_ARENA_ARCANE_1);
        GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_ARENA_ARCANE_2);
        foreach (Effect effect in _effects)
        {
            effect.Stop();
        }
        _effects.Clear();

        // Handles one card slot per pass, with a 0.1 s gap before the second. For each slot it
        // copies the chosen card's parent, position and rotation onto CardTweenTarget[i]. DECIDE_1
        // follows the target, DECIDE_3 plays at the chosen card, and DECIDE_2 plays at the other
        // card.
        for (int i = 0; i < PICK_CARD_NUM; ++i)
        {
            if (i != 0)
            {
                yield return new WaitForSeconds(0.1f);
            }

            if (LeftObjs.Count == 0 || RightObjs.Count == 0)
            {
                break;
            }

            if (isLeft)
            {
                _viewData.CardTweenTarget[i].transform.parent = LeftObjs[i].transform.parent;
                _viewData.CardTweenTarget[i].transform.localPosition = LeftObjs[i].transform.localPosition;
                _viewData.CardTweenTarget[i].transform.rotation = LeftObjs[i].transform.rotation;

                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_ARENA_DECIDE_1, _viewData.CardTweenTarget[i].transform.localPosition, _viewData.CardTweenTarget[i]);
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_ARENA_DECIDE_3, LeftObjs[i].transform.position);
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_ARENA_DECIDE_2, RightObjs[i].transform.position);
            }
            else
            {
                _viewData.CardTweenTarget[i].transform.parent = RightObjs[i].transform.parent;
                _viewData.CardTweenTarget[i].transform.localPosition = RightObjs[i].transform.localPosition;
                _viewData.CardTweenTarget[i].transform.rotation = RightObjs[i].transform.rotation;

                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_ARENA_DECIDE_2, LeftObjs[i].transform.position);
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_ARENA_DECIDE_1, _viewData.CardTweenTarget[i].transform.localPosition, _viewData.CardTweenTarget[i]);
                GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_ARENA_DECIDE_3, RightObjs[i].transform.position);
            }

            // Both real cards of this slot are hidden; from here on only the CardTweenTarget
            // objects move.
            LeftObjs[i].SetActive(false);
            RightObjs[i].SetActive(false);
        }

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_2PICK_SELECT);

        try
        {
            // アニメーション中に次に行くと止まったまま値が戻らない場合があるため、
            // 止めるだけ止めてリセットを行ってみる。
            for (int i = 0; i < _tweenObjectList.Count; ++i)
            {
                if (_tweenObjectList[i] != null)
                {
                    iTween.Stop(_tweenObjectList[i]);
                }
            }

            _tweenObjectList.Clear();
        }
        catch
        {
        }

        // Offsets for the left pick. For a right pick both x values are negated, so the path bends
        // the other way, e.g. the end point moves from (340, 140) to (-340, 140).
        var moveTarget = new Vector3(100f, 100f, 0f);
        var moveTarget2 = new Vector3(340f, 140f, 0f);
        if (!isLeft)
        {//右
            moveTarget.x *= -1f;
            moveTarget2.x *= -1f;
        }

        for (int i = 0; i < PICK_CARD_NUM; ++i)
        {
            // The path comes from GetBezierQuad using the target's current position, that position
            // plus moveTarget, moveTarget2, and 10 as the last argument.
            Vector3[] path = MotionUtils.GetBezierQuad(
                _viewData.CardTweenTarget[i].transform.localPosition,
                _viewData.CardTweenTarget[i].transform.localPosition + moveTarget,
                moveTarget2,
                10
            );

            iTween.MoveTo(_viewData.CardTweenTarget[i],
                          iTween.Hash(
                              "path", path,
                              "time", 0.25f,
                              "islocal", true,
                              "movetopath", false,
                              "easetype", iTween.EaseType.linear
                          )
            );

            // The card spins to a local z of -180° over the same 0.25 s as the move.
            iTween.RotateTo(
                _viewData.CardTweenTarget[i],
                iTween.Hash(
                    "z", -180.0f,
                    "time", 0.25f,
                    "islocal", true,
                    "easetype", iTween.EaseType.linear
                )
            );

            // Registered so the next CardSet can stop this tween.
            _tweenObjectList.Add(_viewData.CardTweenTarget[i]);
        }

        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_ARENA_DECK_1, _viewData.DeckInfoObjs.transform.position);
    }

    /// <summary>
    /// Pushes the final deck into the card list, fades this object out and deactivates it, which
    /// also stops its coroutines such as ForceSetCardPosX. Only then does it hand over to the
    /// subclass.
    /// </summary>
    IEnumerator RunSceneNext()
    {
        SetUiCardList();

        TweenAlpha.Begin(this.gameObject, CARD_IN_ANIMATION_TIME, 0f);
        yield return new WaitForSeconds(CARD_IN_ANIMATION_TIME);
        this.gameObject.SetActive(false);

        CardSelectEndAction();
    }

    /// <summary>
    /// デッキ枚数表示　更新
    /// </summary>
    /// <param name="deckNow">現在枚数</param>
    /// <param name="deckMax">最大枚数</param>
    public void DeckInfoCardNumUpdate(int deckNow, int deckMax, int inCardId)
    {
        _viewData.DeckInfoObjs.labels[1].text = deckNow.ToString();
        _viewData.DeckInfoObjs.labels[2].text = "/" + deckMax.ToString();

        CardMaster cardMaster = CardMaster.GetInstance(CardMaster.CardMasterId.Default);
        var param = cardMaster.GetCardParameterFromId(inCardId);
        CardBasePrm.CharaType setCharaType = param.CharType;

        // NORMAL counts as a follower, FIELD and CHANT_FIELD count as amulets, and every other
        // type counts as a spell.
        if (setCharaType == CardBasePrm.CharaType.NORMAL)
        {
            _followerNum++;
        }
        // マスター上はフィールド魔法とチャントフィールドの2種類がいるが、ここでは区別しない予定なのでくくる
        else if (setCharaType == CardBasePrm.CharaType.FIELD ||
                 setCharaType == CardBasePrm.CharaType.CHANT_FIELD)
        {
            _amuletNum++;
        }
        else
        {
            _spellNum++;
        }

        _viewData.DeckInfoObjs.labels[3].text = _followerNum.ToString();
        _viewData.DeckInfoObjs.labels[4].text = _spellNum.ToString();
        _viewData.DeckInfoObjs.labels[5].text = _amuletNum.ToString();

        _viewData.CostCurveClass.Add(inCardId);
    }

    #region 仮選択

    /// <summary>
    /// 仮選択ボタンを押した時
    /// </summary>
    void OnClickSelectBtn()
    {
        if (!IsButtonEnable)
        {
            return;
        }

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        PICK_SIDE pickSide;
        if (UIButton.current.name == "SelectBtn0")
        {
            pickSide = PICK_SIDE.LEFT;
        }
        else
        {
            pickSide = PICK_SIDE.RIGHT;
        }

        CardDecide(pickSide);
    }

    /// <summary>
    /// カードを選択した際の処理
    /// </summary>
    /// <param name="inPickSide"></param>
    protected void CardDecide(PICK_SIDE inPickSide, bool isCardListUpdate = true)
    {
        int cardNum_1 = 0;
        int cardNum_2 = 0;

        switch (inPickSide)
        {
            case PICK_SIDE.LEFT:
                cardNum_1 = GetCardInfo().candidateCards[(int)PICK_SIDE.LEFT].cardId1;
                cardNum_2 = GetCardInfo().candidateCards[(int)PICK_SIDE.LEFT].cardId2;

                StartCoroutine(RunCardOut(true));
                StartCoroutine(cardChoosePost(GetCardInfo().candidateCards[(int)PICK_SIDE.LEFT].id));
                break;

            case PICK_SIDE.RIGHT:
                cardNum_1 = GetCardInfo().candidateCards[(int)PICK_SIDE.RIGHT].cardId1;
                cardNum_2 = GetCardInfo().candidateCards[(int)PICK_SIDE.RIGHT].cardId2;

                StartCoroutine(RunCardOut(false));
                StartCoroutine(cardChoosePost(GetCardInfo().candidateCards[(int)PICK_SIDE.RIGHT].id));
                break;
        }

        if (isCardListUpdate)
        {
            _selectedCardList.Add(cardNum_1);
            _selectedCardList.Add(cardNum_2);

            // デッキ情報変更
            DeckInfoCardNumUpdate(_selectedCardList.Count, BaseDefine.DEFAULT_DECK_CARD_NUM, cardNum_1);
            DeckInfoCardNumUpdate(_selectedCardList.Count, BaseDefine.DEFAULT_DECK_CARD_NUM, cardNum_2);
        }

        // Both buttons are hidden at once, so no second pick can start while this one animates.
        _viewData.SelectBtnObjs[0].gameObject.SetActive(false);
        _viewData.SelectBtnObjs[1].gameObject.SetActive(false);

        _viewData.DeckBtnObj.buttons[0].isEnabled = true;
        _viewData.DeckBtnObj.labels[0].color = LabelDefine.TEXT_COLOR_BUTTON_ENABLE;
    }

    /// <summary>
    /// X位置が変わってしまうので、固定値で毎フレーム設定する
    /// </summary>
    /// <returns></returns>
    IEnumerator ForceSetCardPosX()
    {
        while (true)
        {
            for (int i = 0; i < cardPosXInfoList.Count; ++i)
            {
                var ci = cardPosXInfoList[i];

                var t = ci.Transform;
                if (t == null)
                {
                    continue;
                }

                var p = t.localPosition;
                p.x = ci.PosX;
                t.localPosition = p;
            }
            yield return null;
        }
    }
    #endregion

    #region デッキ系メソッド

    /// <summary>
    /// デッキ情報の一覧ボタンを押した際の処理
    /// </summary>
    protected void DeckViewOpen()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        UiCardList.SetActive(true);

        SetUiCardList();
        UiCardList.ResetScroll();
    }

    /// <summary>
    /// Card count at the last list rebuild. It starts at 0, so an empty deck never triggers a
    /// rebuild, and reopening the list with an unchanged count skips the work.
    /// </summary>
    int _lastTimeCardNum;

    /// <summary>
    /// Rebuilds the card list only when the count has changed. The sorted order replaces
    /// _selectedCardList itself, so later picks are appended after the sorted cards.
    /// </summary>
    protected void SetUiCardList()
    {
        if (_lastTimeCardNum != _selectedCardList.Count)
        {
            if (_selectedCardList.Count != 0)
            {
                UiCardList.RemoveData();
            }

            _selectedCardList = UIManager.GetInstance().getUIBase_CardManager().SortIDList(
                _selectedCardList,
                CardMaster.CardMasterId.Default
            );
            for (int i = 0; i < _selectedCardList.Count; ++i)
            {
                UiCardList.addScrollItem(_selectedCardList[i], false, false);
            }
            _lastTimeCardNum = _selectedCardList.Count;
        }
    }
    #endregion

    /// <summary>
    /// Per-type totals shown in deck info labels 3, 4 and 5. Only DeckInfoCardNumUpdate changes
    /// them, and NextCardSelect resets them.
    /// </summary>
    protected int _followerNum = 0;
    protected int _amuletNum = 0;
    protected int _spellNum = 0;

    #region デッキ情報オブジェ用
    /// <summary>
    /// Indexes into DeckInfoObjs. The code above uses the same numbers as literals: sprite 0 and
    /// label 0 for the class, 1 for the count, 2 for the maximum, 3 for followers, 4 for spells and
    /// 5 for amulets.
    /// </summary>
    const int DECK_INFO_ICON = 0;
    const int DECK_INFO_CLASS_NAME = 0;
    const int DECK_INFO_CARD_NUM = 1;
    const int DECK_INFO_CARD_MAX = 2;
    const int DECK_INFO_FOLLOWER_NUM = 3;
    const int DECK_INFO_SPELL_NUM = 4;
    const int DECK_INFO_AMULET_NUM = 5;
    /// <summary>
    /// Local y the deck panel slides to on the first CardSet.
    /// </summary>
    const float DECK_INFO_TWEEN_Y = -151f;
    #endregion
}
