/*
 * Runs the solo play section of the my page: it places the story, practice and quest card panels,
 * wires their buttons and runs the first-time story guide. Show lays the panels out in three slots
 * when a quest is open and in two otherwise, then hands the active panels to CardAnimation and
 * sets the quest band, badge and title. While the SoroPlay tips are open, ShowFirstTips locks the
 * other controls and pins a tap effect on the story card. It then starts the NT tutorial. Every
 * button handler does nothing while cards are moving, and OnDestroy releases the tap effect and
 * its loaded assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Cute;
using Wizard;
using Tutorial;

/// <summary>
/// マイページのソロプレイページ.
/// </summary>
public class MyPageItemSoroPlay : MyPageItem
{
    [SerializeField]
    private UIButton _storyButton = null;   // ストーリー選択へのボタン
    [SerializeField]
    private UIButton _practiceButton = null;    // プラクティスへのボタン.
    [SerializeField]
    private UIButton _questButton = null;   // クエスト選択へのボタン

    [SerializeField]
    private StoryCardPanel _storyCardPanel = null;  // ストーリーカードパネル情報.
    [SerializeField]
    private MyPageCardPanel _practiceCardPanel = null;  // プラクティスカードパネル情報.
    [SerializeField]
    private MyPageCardPanel _questCardPanel = null; // クエストカードパネル情報.
    [SerializeField]
    private GameObject _questExtraIcon = null; // クエスト未クリアアイコン.
    [SerializeField]
    private GameObject _questBand = null;   // クエスト帯
    [SerializeField]
    private UILabel _questBandLabel = null; // クエスト帯テキストラベル.
    [SerializeField]
    private UILabel _questTitleLabel = null; // クエストタイトルラベル.
    [SerializeField]
    private GameObject _questEndTimeRoot = null; // 終了日ルートオブジェクト.
    [SerializeField]
    private UILabel _questEndTimeLabel = null; // 終了日ラベル.

    /// <summary>
    /// 初回ストーリー開始ガイド（タップのエフェクト）
    /// </summary>
    private GameObject _firstTipsTapEffect = null;
    /// <summary>
    /// Two-panel slots are used when no quest is open; the QUEST_EXIST slots hold three panels,
    /// with the quest panel in the centre raised by 20 units.
    /// </summary>
    private readonly Vector3 CARD_POS_LEFT = new Vector3(-203, 0, 0);
    private readonly Vector3 CARD_POS_RIGHT = new Vector3(203, 0, 0);
    private readonly Vector3 CARD_POS_QUEST_EXIST_LEFT = new Vector3(-367, 0, 0);
    private readonly Vector3 CARD_POS_QUEST_EXIST_CENTER = new Vector3(0, 20, 0);
    private readonly Vector3 CARD_POS_QUEST_EXIST_RIGHT = new Vector3(367, 0, 0);
    /// <summary>
    /// Asset paths for the tap effect; the same list becomes the effect's UnloadAssetList and is
    /// released in OnDestroy when not empty.
    /// </summary>
    private List<string> _loadEffectResources = new List<string>();

    /// <summary>
    /// Z tilt given to the tap effect once it is parented to the story card.
    /// </summary>
    public static readonly Quaternion EFFECT_ROTATION = Quaternion.Euler( 0, 0, -38f);

    //--------------------------------------------------------------------------------------------------------------

    /// <summary>
    /// 初期化.
    /// </summary>
    private void Start()
    {
        // Handlers are registered once in Start; each one returns early while IsCardMoving.
        _storyButton.onClick.Add(new EventDelegate(() => this.OnPushMainStory()));
        _practiceButton.onClick.Add(new EventDelegate(() => this.OnPushPractive()));
        _questButton.onClick.Add(new EventDelegate(() => this.OnPushQuest()));
    }

    /// <summary>
    /// マイページのこのアイテムを表示.
    /// </summary>
    public override void Show(bool skipCardAnimation = false)
    {
        base.Show(skipCardAnimation);

        // Layout must come before the appear animation, because SetCardPanelAnimation decides
        // which panels CardAnimation animates.
        SetCardPanelAnimation();
        StartCardPanelAppearAnimation();

        UpdateQuestBadgeIcon(); // クエストのバッヂ.
        // The band and the end-time root are re-shown on every Show, since
        // SetDisableBtnWithoutStoryCardPanel hides them during the guide.
        _questBandLabel.text = Wizard.Data.MyPage.data.QuestOpenInfo.QuestPanelBandText;
        _questBand.SetActive(true);

        _questEndTimeRoot.SetActive(true);

        SetQuestTitleLabelColor();

        // 初回チュートリアル中。
        if (Wizard.FirstTips.IsFirstTipsOpen(Wizard.FirstTips.TipsType.SoroPlay))
        {
            // The flag lets OnPushMainStory hide the tap effect; the story ribbon and badge stay
            // off during the guide.
            Data.IsDisplayStoryFirstTips = true;
            _storyCardPanel.DispAppealRibbon(false);
            _storyCardPanel.DispAppealBadge(false);
            StartCoroutine(ShowFirstTips());
        }
        else
        {
            // ストーリーの未読・未クリアチェック初期化
            _storyCardPanel.DispAppealRibbon(Data.MyPage.data.StoryNotification.IsDisplayRibbon);
            // The ribbon and badge follow the story notification flags only outside the guide.
            _storyCardPanel.DispAppealBadge(Data.MyPage.data.StoryNotification.IsDisplayBadge);

            // NTチュートリアル中。
            UIManager.GetInstance().CheckFirstTips(FirstTips.TipsType.SoroPlayOnlydAssist);
        }
    }

    /// <summary>
    /// カードパネルのアニメーションを設定.
    /// </summary>
    private void SetCardPanelAnimation()
    {
        for(int i = 0; i < CardPanelList.Length; ++i)
        {
            MyPageCardPanel panel = CardPanelList[i];
            panel.gameObject.SetActive(true);
            panel.EffectActive = false; // 最初は表示しない.
            // The flag is set to false and then to true, so every panel ends with EffectActive
            // true.
            panel.EffectActive = true;  // 制御を切りました.

            // メンテナンス中かのチェック.
            panel.CheckMaintenanceType();
        }

        // クエスト開放中かどうか.
        if(Data.MyPage.data.QuestOpenInfo.IsOpen)
        {
            // Open quest: three-slot layout, and the end date is formatted locally as a long date
            // into the MyPage_0048 text.
            _questCardPanel.gameObject.SetActive(true);

            _storyCardPanel.transform.localPosition = CARD_POS_QUEST_EXIST_LEFT;   
            _questCardPanel.transform.localPosition = CARD_POS_QUEST_EXIST_CENTER;  
            _practiceCardPanel.transform.localPosition = CARD_POS_QUEST_EXIST_RIGHT;   

            _questEndTimeLabel.text = Data.SystemText.Get("MyPage_0048", ConvertTime.ToLocal(Data.MyPage.data.QuestOpenInfo.EndTime, ConvertTime.FORMAT.TIME_DATE_LONG));
        }
        else
        {
            _questCardPanel.gameObject.SetActive(false);

            // The quest panel is deactivated here, so the later isActiveAndEnabled filter leaves
            // only story and practice for CardAnimation.
            _storyCardPanel.transform.localPosition = CARD_POS_LEFT;    
            _practiceCardPanel.transform.localPosition = CARD_POS_RIGHT;    
        }

        // カードアニメーションの対象パネルを取得.
        List<GameObject> cardPanelList = new List<GameObject>();
        for( int i = 0; i < CardPanelList.Length; ++i )
        {
            MyPageCardPanel panel = CardPanelList[i];
            // Only active, enabled panels are animated; with the quest closed the list holds two
            // entries.
            if( panel.isActiveAndEnabled )
            {
                cardPanelList.Add( panel.gameObject );
            }
        }

        // Defaults are saved after the positions are assigned, so they record the layout chosen
        // above.
        SaveCardPanelDefaultPosition();

        // Old panels are cleared before the new set is registered and angled, so panels from an
        // earlier Show do not remain.
        CardAnimation.PanelClear();
        CardAnimation.SetCardPanelList( cardPanelList.ToArray() );
        CardAnimation.SetCardPanelAngle(); // ここはアニメーションごと一括.
    }

    /// <summary>
    /// 初回ストーリー開始ガイドを表示する.
    /// </summary>
    private IEnumerator ShowFirstTips()
    {
        // 個別のセーブが必要なタイミングのため、ここでセーブ
        Wizard.FirstTips.SaveFinishFirstTips(FirstTips.TipsType.SoroPlayOnlydAssist);

        //--- 端末に保存後、ガイドを表示する
        UIManager.GetInstance().StartFirstTips(Wizard.FirstTips.TipsType.SoroPlay, null).IsEnableBackKeyChange = false;

        // Awaitで初回ガイドをスキップしていないホーム画面表示まで待つ
        while (!MyPageMenu.Instance.IsSetupComplete)
        {
            // Polled once per frame until the menu reports setup complete; locking buttons earlier
            // could act on an unready menu.
            yield return null;
        }

        // カードパネル以外をすべて押せないように
        SetDisableBtnWithoutStoryCardPanel();

        //--- タップ位置にエフェクトを表示するための準備
        bool isLoadEffect = false;
        // Cleared first so repeated guide runs do not pile up duplicate paths.
        _loadEffectResources.Clear();
        _loadEffectResources.Add(Cute.Toolbox.ResourcesManager.GetAssetTypePath("cmn_tutorial_tap_1", Cute.ResourcesManager.AssetLoadPathType.Effect2D));
        // Loads asynchronously. The callback builds the effect under this object, and
        // MaterialSetEndCallback sets isLoadEffect once the effect is ready.
        Cute.Toolbox.ResourcesManager.StartCoroutine_LoadAssetGroupAsync(_loadEffectResources, () =>
        {
            _firstTipsTapEffect = EffectUtility.CreateEffect2D(new Wizard.Effect2dCreateParam
            {
                Parent = this.gameObject,
                EffectName = "cmn_tutorial_tap_1",
                UnloadAssetList = _loadEffectResources,
                MaterialSetEndCallback = () =>
                {
                    isLoadEffect = true;
                },
            });
        });

        // 初回ストーリー開始ガイドが閉じられるのを待機
        while (Wizard.FirstTips.IsFirstTipsOpen(Wizard.FirstTips.TipsType.SoroPlay))
        {
            // Holds until the SoroPlay guide dialog is closed.
            yield return null;
        }

        // エフェクトの生成終了を待機
        while (!isLoadEffect)
        {
            // Loading may finish before or after the guide closes; both waits are needed before
            // the effect can be positioned.
            yield return null;
        }

        // 位置調整
        _firstTipsTapEffect.transform.parent = _storyCardPanel.transform;
        // Reparenting to the story card at its local origin keeps the tap marker on that card.
        _firstTipsTapEffect.transform.localPosition = Vector3.zero;
        _firstTipsTapEffect.transform.localRotation = EFFECT_ROTATION;
        _firstTipsTapEffect.gameObject.SetActive(true);

        // NTチュートリアル開始
        StartCoroutine(StartNtTutorial());
    }

    /// <summary>
    /// カードパネル以外のボタンを押せない状態にする
    /// </summary>
    private void SetDisableBtnWithoutStoryCardPanel()
    {
        // Only the story card stays usable: the other panels, quest decorations, top-bar purchase
        // buttons and footer are turned off, and the menu is told a story guide is running.
        _practiceCardPanel.SetDisableForTutorial(true);
        _questCardPanel.SetDisableForTutorial(true);
        _questBand.SetActive(false);
        _questExtraIcon.SetActive(false);
        _questEndTimeRoot.SetActive(false);
        TopBar.BuyCrystalButton.isEnabled = false;
        TopBar.BuyRupyButton.isEnabled = false;
        MyPageMenu.Instance.IsStoryFirstTips = true;
        UIManager.GetInstance()._Footer.SetAllButtonEnableColorChange(false);
    }

    /// <summary>
    /// メインストーリー表示.
    /// </summary>
    private void OnPushMainStory()
    { 
        if( IsCardMoving )
        {
            return;
        }

        // The click animation plays before the scene change.
        CardAnimation.OnClicked( _storyCardPanel.Index );

        // The effect is hidden only when the guide flag is set and the effect was actually
        // created.
        if (Wizard.Data.IsDisplayStoryFirstTips && _firstTipsTapEffect != null)
        {
            _firstTipsTapEffect.gameObject.SetActive(false);
        }

        // ストーリー選択シーン遷移.
        Data.StorySection.IsLimitedStory = false;
        // IsLimitedStory is reset to false just before the switch, so the story select page opens
        // as a normal main story.
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.StorySelectPage);
    }

    /// <summary>
    /// プラクティス.
    /// </summary>
    private void OnPushPractive()
    {
        if( IsCardMoving )
        {
            return;
        }

        CardAnimation.OnClicked( _practiceCardPanel.Index );
       
        // The battle type is set to Practice before the deck request is sent.
        GameMgr.GetIns().GetDataMgr().m_BattleType = DataMgr.BattleType.Practice;
        Wizard.PracticeDeckInfoTask task = new Wizard.PracticeDeckInfoTask();
        UIManager.GetInstance().StartCoroutine(Cute.Toolbox.NetworkManager.Connect(task, (result) =>
        {
            // Once the task finishes, a deck list dialog is built from the returned deck data,
            // with deckSelectEnd.OnSelectDeck as the selection callback.
            Wizard.DeckListDialogWithChangeFormatCategoryUI.DeckListDialogArgParameters param = new Wizard.DeckListDialogWithChangeFormatCategoryUI.DeckListDialogArgParameters(task.DisplayDeckListParamData, Data.SystemText.Get("Story_0017"), true, deckSelectEnd.OnSelectDeck, true, true, true, null, null, true, true, null, null, true, false, null);
            // The dialog opens in the format last saved under LAST_SELECT_DECK_FORMAT.
            Wizard.DeckListDialogWithChangeFormatCategoryUI.Create((Wizard.Format)PlayerPrefsWrapper.GetValue(Wizard.PlayerPrefsWrapper.LAST_SELECT_DECK_FORMAT), param, true);
        }, null, null, true, false, true, true));
    }

    /// <summary>
    /// このオブジェクトが破棄されるときに呼ばれます.
    /// </summary>
    private void OnDestroy()
    {
        // 初回の説明のエフェクトが登録されていたら削除
        if (_firstTipsTapEffect != null)
        {
            // Destroyed here, whether or not the guide finished.
            UnityEngine.Object.Destroy(_firstTipsTapEffect);
        }

        // 初回のエフェクト取得に使用したリソースを解放
        if (_loadEffectResources.Count > 0)
        {
            // The group is released only if ShowFirstTips queued a load; the list is then cleared
            // so it cannot be released twice.
            Cute.Toolbox.ResourcesManager.RemoveAssetGroup(_loadEffectResources);
            _loadEffectResources.Clear();
        }
    }

    /// <summary>
    /// クエスト.
    /// </summary>
    private void OnPushQuest()
    {
        if(IsCardMoving)
        {
            return;
        }

        // The badge is hidden on tap and will show again only through UpdateQuestBadgeIcon.
        _questExtraIcon.SetActive(false); // 例外アイコンを非表示.
        CardAnimation.OnClicked(_questCardPanel.Index);
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.QuestSelectionPage);
    }

    /// <summary>
    /// クエストアイコンの更新.
    /// </summary>
    public void UpdateQuestBadgeIcon()
    {
        bool isResult = false;
        // The badge can show only when TutorialStep equals exactly 100; at any other step it stays
        // hidden whatever IsDisplayBadge says.
        if(Data.Load.data._userTutorial.TutorialStep == 100)
        {
            isResult = Data.MyPage.data.QuestOpenInfo.IsDisplayBadge;
        }

        _questExtraIcon.SetActive(isResult);
    }

    /// <summary>
    /// クエストのタイトルラベルカラー設定.
    /// </summary>
    private void SetQuestTitleLabelColor()
    {
        // The gradient and outline colours come from ColorCode on every call, so the title style
        // is set again on each Show.
        _questTitleLabel.applyGradient = true;
        _questTitleLabel.gradientTop = Wizard.ColorCode.Get(Wizard.eColorCodeId.CARD_PANEL_QUEST_TITLE_GRAD_TOP);
        _questTitleLabel.gradientBottom = Wizard.ColorCode.Get(Wizard.eColorCodeId.CARD_PANEL_QUEST_TITLE_GRAD_BOTTOM);
        _questTitleLabel.effectStyle = UILabel.Effect.Outline8;
        _questTitleLabel.effectColor = Wizard.ColorCode.Get(Wizard.eColorCodeId.CARD_PANEL_QUEST_TITLE_OUTLINE);
    }

    /// <summary>
    /// NTチュートリアル開始待機処理
    /// </summary>
    private IEnumerator StartNtTutorial()
    {
        // ストーリーボタンの選択をキャンセルのカードアニメを待つ
        // 終わっていなくてもチュートリアルダイアログを表示
        if (IsCardMoving)
        {
            // This waits at most until the end of one frame; the tutorial then opens even if the
            // card animation is still running.
            yield return new WaitForEndOfFrame();
        }
        // Passes this item as the owner of the StoryMainPage tutorial.
        NtTutorialMgr.Instance.OpenTutorialByPageId(NtTutorialPageId.StoryMainPage, this);
    }

    /// <summary>
    /// While the SoroPlay guide is open, refreshed my page data is ignored, so the start button and
    /// card stats keep the values shown when the guide began.
    /// </summary>
    public override void OnMyPageInfoReceive()
    {
        // 初回のガイド中はマイページに戻されてきても情報を更新しない
        // (更新した場合、「ここから開始」ボタン、カード情報(勝ち数など)がズレて表示される)
        if (!Wizard.FirstTips.IsFirstTipsOpen(Wizard.FirstTips.TipsType.SoroPlay))
        {
            base.OnMyPageInfoReceive();
        }
    }
}
