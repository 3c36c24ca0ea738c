/*
 * Drives the deck card on the home page menu. Show picks the deck edit menu layout, moves the
 * rotation buttons by prerelease status, then hides this object and switches the UI to the
 * NtDeckPage scene. Buttons wired in Initialize open the deck list for a format or open the deck
 * introduction. When the deck menu opens for the first time after a format change, a tip flow
 * locks the footer, top bar and non-rotation buttons, loads tutorial effects and points a tap
 * effect at the rotation button. Pressing that button lifts the lock. _tipsCrystalChanged and
 * _loadAssetList carry state that OnDisable and OnDestroy clean up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cute;
using static Cute.Toolbox;
using Zenvalor;
using UnityEngine;
using Wizard;
using System.Collections;

public class MyPageItemCard : MyPageItem
{
    [SerializeField]
    private UIButton _deckButton;
    [SerializeField]
    private UIButton _cardListButton;
    [SerializeField]
    private GameObject _deckEditMenuRoot;
    [SerializeField]
    private GameObject[] _deckEditMenuTypeRoots;
    [SerializeField]
    private UIButton[] _deckUnlimitedButtons;
    [SerializeField]
    private UIButton[] _deckRotationButtons;
    [SerializeField]
    private UIButton _deckPreRotationButton;
    [SerializeField]
    private UIButton _deckIntroductionButton;
    [SerializeField]
    private GameObject _deckIntroductionPrefab;
    [SerializeField]
    private Transform[] _firstTipsPositions;
    [SerializeField]
    private UILabel _preReleaseTimeLimitLabel;

    /// <summary>
    /// Tap effect created after the tip dialog closes; OnPushDeckEditRotation treats a non-null
    /// value as the sign that tutorial mode is on.
    /// </summary>
    private Effect _firstTipsEffect;
    /// <summary>
    /// Set when the tip flow disables the top bar purchase buttons, so OnDisable re-enables them
    /// once and then clears the flag.
    /// </summary>
    private bool _tipsCrystalChanged;
    /// <summary>
    /// Chosen in Show by GetDeckMenuType, and also used as an index into _firstTipsPositions, so
    /// that array needs an entry for each enum value.
    /// </summary>
    private DeckMenuType _deckMenuType;
    const int CARD_INDEX_DECK = 0;
    const int CARD_INDEX_CARD_LIST = 1;

    [SerializeField]
    private NtDeckPage _ntDeckPage;
    private NtDeckPage mNtDeckPage;

    /// <summary>
    /// Local Y for the rotation buttons: 145 while the prerelease status is anything other than
    /// NONE, and 49 otherwise.
    /// </summary>
    private readonly int DECK_MENU_TOP_BUTTON_POSITION_Y_PREROTATION = 145;
    private readonly int DECK_MENU_TOP_BUTTON_POSITION_Y = 49;
    /// <summary>
    /// Asset keys returned by InitCommonEffect, released as one group in OnDestroy.
    /// </summary>
    private List<string> _loadAssetList = new List<string>();


    #region Event
    /// <summary>
    /// Registers handlers on every unlimited and rotation button and on the introduction button,
    /// then stores the menu root's default position; all of these fields must be assigned in the
    /// inspector.
    /// </summary>
    public override void Initialize(MyPageMenu parent)
    {
        base.Initialize(parent);

        // 無限模式ボタンのイベント
        foreach (var button in _deckUnlimitedButtons)
        {
            button.onClick.Add(new EventDelegate(OnPushDeckEditUnlimited));
        }

        // 調整模式ボタンのイベント
        foreach (var button in _deckRotationButtons)
        {
            button.onClick.Add(new EventDelegate(OnPushDeckEditRotation));
        }
        _deckIntroductionButton.onClick.Add(new EventDelegate(OnPushDeckIntroduction));

        //デフォルトの座標を保存する
        SaveDefaultPosition(_deckEditMenuRoot);
    }

    public override void Show(bool skipCardAnimation = false)
    {
        base.Show(skipCardAnimation);
        // 値本当に初期化する
        _deckEditMenuRoot.SetActive(false);

        // Must run before SetupDeckMenuType, which reads _deckMenuType.
        _deckMenuType = GetDeckMenuType();
        SetupDeckMenuType();

        {
            int newPosY;
            switch (Prerelease.Status)
            {
                case Prerelease.eStatus.NONE:
                    {
                        newPosY = DECK_MENU_TOP_BUTTON_POSITION_Y;
                    }
                    break;
                default:
                    {
                        newPosY = DECK_MENU_TOP_BUTTON_POSITION_Y_PREROTATION;
                    }
                    break;
            }
            // Only Y is replaced: a button at (10, 49, 0) during prerelease ends at (10, 145, 0).
            foreach (var rotation_button in _deckRotationButtons)
            {
                var item = rotation_button;
                var transform = item.transform;
                Vector3 vect = transform.localPosition;
                transform.localPosition = new Vector3(vect.x, newPosY, vect.z);
            }
        }

        // After the layout is prepared, this card hides its own GameObject and hands control to
        // the NtDeckPage scene.
        this.gameObject.SetActive(false);
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.NtDeckPage);
    }

    private void OnDisable()
    {
        // The effect exists only if the tip flow reached its dialog close, hence the null check.
        if (_firstTipsEffect != null)
        {
            _firstTipsEffect.Stop();
        }

        if (_tipsCrystalChanged)
        {
            this.TopBar.BuyCrystalButton.isEnabled = true;
            this.TopBar.BuyRupyButton.isEnabled = true;
            _tipsCrystalChanged = false;
        }
    }

    private void OnPushDeckButton()
    {
        // Clicks are dropped while the card panel animation is still running.
        if (IsCardMoving)
        {
            return;
        }
        Parent.SetDefaultBackButtonHandler();
        CardAnimation.OnClicked(CARD_INDEX_DECK, true);
        ShowDeckMenu();

        // Two tip paths: after-format users get the guided flow below, while others see the
        // before-format tip if it is still open.
        if (PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.FIRST_TIPS_AFTER_ROTATION_USER_FLAG))
        {
            if (FirstTips.IsFirstTipsOpen(FirstTips.TipsType.DeckAfterFormatUser))
            {
                var type = FirstTips.TipsType.DeckAfterFormatUser;
                // テキストを読むためにスキルポップアップ処理保留
                FirstTips firstTips = UIManager.GetInstance().CheckFirstTips(type);
                if (firstTips != null)
                {
                    firstTips.IsEnableBackKeyChange = false;
                }
                // The purchase buttons stay disabled until OnDisable sees _tipsCrystalChanged and
                // restores them.
                this.TopBar.BuyCrystalButton.isEnabled = false;
                this.TopBar.BuyRupyButton.isEnabled = false;
                _tipsCrystalChanged = true;
                StartCoroutine(FirstTipsCoroutine(type));

                // adjustルール後の説明発動後は調整デッキの前に発動
                FirstTips.SaveFinishFirstTips(FirstTips.TipsType.DeckBeforeFormatUser);
                SetDeckTutorialMode(true);
            }
        }
        else if (FirstTips.IsFirstTipsOpen(FirstTips.TipsType.DeckBeforeFormatUser))
        {
            UIManager.GetInstance().CheckFirstTips(FirstTips.TipsType.DeckBeforeFormatUser);
        }
    }

    /// <summary>
    /// Starts loading the tutorial effect data, then waits for both the open tip to close and the
    /// load callback; because both loops poll, either can finish first.
    /// </summary>
    private IEnumerator FirstTipsCoroutine(FirstTips.TipsType type)
    {
        bool finishLoad = false;
        // The returned keys are appended right away, so OnDestroy can free them even if the
        // coroutine is stopped early.
        _loadAssetList.AddRange(GameMgr.GetIns().GetEffectMgr().InitCommonEffect("Json/EffectTutorialData", true, false, false, () => { finishLoad = true; }));
        while (FirstTips.IsFirstTipsOpen(type))
        {
            yield return null;
        }
        while(finishLoad != true)
        {
            yield return null;
        }

        {
            var dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetTitleLabel(SystemText.Get("Dia_Home_001_Title"));
            dialog.SetText(SystemText.Get("FirstTips_0035"));
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetPanelDepth(3000);
            dialog.OnClose = () =>
            {
                // The effect is placed at, and parented to, the anchor for the current menu type,
                // so it follows that anchor.
                Vector3 pos3D = _firstTipsPositions[(int)_deckMenuType].TransformPoint(0, 0, 0);
                _firstTipsEffect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_TUTORIAL_TAP_1, pos3D, MyPageItemSoroPlay.EFFECT_ROTATION);
                _firstTipsEffect.Play(pos3D, MyPageItemSoroPlay.EFFECT_ROTATION);
                _firstTipsEffect.transform.parent = _firstTipsPositions[(int)_deckMenuType];
            };
        }
    }

    /// <summary>
    /// isTutorial true dims the footer buttons, greys the unlimited and introduction buttons and
    /// disables the top bar back button. False reverses all of this.
    /// </summary>
    private void SetDeckTutorialMode(bool isTutorial)
    {
        Footer footer = UIManager.GetInstance()._Footer;
        for (int i = 0; i < footer._underButtons.Length; i++)
        {
            footer.SetButtonEnableColorChange(i, !isTutorial);
        }

        foreach (UIButton b in _deckUnlimitedButtons)
        {
            UIManager.SetObjectToGrey(b.gameObject, isTutorial, true);
        }
        UIManager.SetObjectToGrey(_deckIntroductionButton.gameObject, isTutorial, true);
        TopBar.SetBackButtonEnable(!isTutorial);
    }

    private void SetupDeckMenuType()
    {
        // Activates the root that matches _deckMenuType and deactivates the rest. Null slots are
        // skipped, but the array must be at least as long as the enum.
        foreach (DeckMenuType menuType in Enum.GetValues(typeof(DeckMenuType)))
        {
            var menu = _deckEditMenuTypeRoots[(int)menuType];
            if (menu == null)
            {
                continue;
            }
            menu.SetActive(menuType == _deckMenuType);
        }
    }

    /// <summary>
    /// Returns Default during any prerelease status. Otherwise it returns WithDeckIntroduction when
    /// some banner's Click is "deck_intro_rotation" or "deck_intro_unlimited".
    /// </summary>
    private DeckMenuType GetDeckMenuType()
    {
        if (Prerelease.Status != Prerelease.eStatus.NONE)
        {
            return DeckMenuType.Default;
        }
        if (!Wizard.Data.MyPage.data._bannerList.Any(info => info.Click == "deck_intro_rotation" || info.Click == "deck_intro_unlimited"))
        {
            return DeckMenuType.Default;
        }
        return DeckMenuType.WithDeckIntroduction;
    }

    private void OnPushCardListButton()
    {
        if (IsCardMoving)
        {
            return;
        }
        CardAnimation.OnClicked(CARD_INDEX_CARD_LIST, true);
        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.CardAllList);
    }
    #endregion

    /// <summary>
    /// Clears _deckButton's click handlers, slides the deck panel left, fades out the card list
    /// panel, then shows the edit menu animating in from the right.
    /// </summary>
    private void ShowDeckMenu()
    {
        IsEnableFooterCurrentMenu = true;
        Parent.SetBackButtonEnable();
        _deckButton.onClick.Clear();
        this.TopBar.SetTitleLabel(SystemText.Get("MyPage_0014"));
        MoveCardPanelLeftPosition(_deckButton.gameObject);
        FadeOutCardPanelAndNonActive(_cardListButton.GetComponent<MyPageCardPanel>());

        _deckEditMenuRoot.SetActive(true);
        AppearAnimationFromRight(_deckEditMenuRoot);
    }

    #region EventMethod

    /// <summary> デッキ編集メニュー(鉄板)ボタンイベント </summary>
    private void OnPushDeckEditUnlimited()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        //// DeckListUIに遷移。(DeckListの情報、DeckEditMenuは必要ない)
        DeckListUI.ChangeSceneToDeckList(Format.Unlimited);
    }

    /// <summary> デッキ編集メニュー(調整)ボタンイベント </summary>
    private void OnPushDeckEditRotation()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        //// DeckListUIに遷移。(DeckListの情報、DeckEditMenuは必要ない)
        DeckListUI.ChangeSceneToDeckList(Format.Rotation);

        // A non-null effect means the tip flow ran, so the tutorial lock is lifted and the tap
        // effect destroyed.
        if (_firstTipsEffect != null)
        {
            SetDeckTutorialMode(false);
            GameObject.Destroy(_firstTipsEffect.gameObject);
        }
    }

    private void OnClickDeckEditPreRotation()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        DeckListUI.ChangeSceneToDeckList(Format.PreRotation);
    }

    private void OnPushDeckIntroduction()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        // The introduction is always created with the Rotation format, parented under this card.
        DeckIntroduction.Create(_deckIntroductionPrefab, this.gameObject, format: Format.Rotation);
    }

    #endregion

    public void GoToCardDeck()
    {
        ShowDeckMenu();
    }

    private void OnDestroy()
    {
        // Nothing is released unless the tip coroutine has loaded effect assets.
        if (_loadAssetList.Count > 0)
        {
            Toolbox.ResourcesManager.RemoveAssetGroup(_loadAssetList);
        }
    }


    private void Awake()
    {
    }

    private void ReseConstructAni()
    {
        // Reuses the panel list held by mNtDeckPage and sets the float position of card 0.
        _cardPanelList = mNtDeckPage._cardPanelList;
        CardAnimation.SetCardFloatPos(0, -178, 4);

    }

    /// <summary>
    /// Values are used directly as indices into _deckEditMenuTypeRoots and _firstTipsPositions.
    /// </summary>
    private enum DeckMenuType
    {
        Default,
        WithDeckIntroduction
    }
}
