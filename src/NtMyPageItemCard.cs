/*
 * My-page card menu item with three buttons: card list, rotation deck and unlimited deck. Show
 * restores and animates the panels, re-enables the buttons, rebinds their clicks and asks the UI
 * manager to check the card first-tips, passing OnSecondTutorialGuid as the callback. Until a
 * saved preference is set, that tutorial leaves only the deck button usable, greys the others and
 * attaches a tap effect to the deck button. Pressing the rotation deck removes the effect,
 * restores the buttons and sets the preference, so later shows skip the tutorial. OnDisable also
 * destroys the effect if it still exists.
 */
using System.Collections;
using UnityEngine;
using Zenvalor;
using Wizard;

public class NtMyPageItemCard : MyPageItem {

    [SerializeField] private UIButton _deckButton;
    [SerializeField] private UIButton _cardListButton;
    [SerializeField] private UIButton _deckUnlimiteButton;//无限赛

    [SerializeField] private UITexture _deckTex;
    [SerializeField] private UITexture _cardListTex;
    [SerializeField] private UITexture _deckUnlimiteTex;

    /// <summary>
    /// Created in the tutorial load callback and destroyed either on a rotation deck press or in
    /// OnDisable.
    /// </summary>
    private Effect _firstTipsEffect;//新手名词引导特效


    /// <summary>
    /// Indexes passed to CardAnimation.OnClicked. The rotation deck press also uses
    /// CARD_INDEX_DECK.
    /// </summary>
    private const int CARD_INDEX_CARD_LIST  = 0;
    private const int CARD_INDEX_UNLIMITED  = 1;
    private const int CARD_INDEX_DECK       = 2;

    [SerializeField]
    private NtDeckPage _ntDeckPage;

    
    // 外部参照
    private NtDeckPage mNtDeckPage;

    public override void Initialize(MyPageMenu parent)
    {
        base.Initialize(parent);
    }

    public override void Show(bool skipCardAnimation = false)
    {
        base.Show(skipCardAnimation);

        //メニュー切替時の所定の位置に戻す
        RestoreCardPanelPosition();

        //「タイトル」「説明文」「戻るボタン」用のFloatObjectの出現アニメーション
        StartCardPanelAppearAnimation();

        ResetButtons();

        // Each handler list is cleared before adding, because Show runs on every menu switch and
        // stacked delegates would fire once per show.
        _deckButton.onClick.Clear();
        _deckButton.onClick.Add(new EventDelegate(() => this.OnPushDeckEditRotation()));

        _cardListButton.onClick.Clear();
        _cardListButton.onClick.Add(new EventDelegate(() => this.OnPushCardListButton()));

        _deckUnlimiteButton.onClick.Clear();
        _deckUnlimiteButton.onClick.Add(new EventDelegate(() => this.OnPushDeckEditUnlimited()));

        //首次进行一个游戏 进入手牌界面时触发教程
        UIManager.GetInstance().CheckFirstTips(FirstTips.TipsType.Card, OnSecondTutorialGuid);
    }

    /// <summary>
    /// 恢复部分按钮
    /// </summary>
    private void ResetButtons() {

        // Undoes the tutorial lock. _deckTex is not reset because the tutorial never greys it.
        _deckButton.enabled = true;
        _cardListButton.enabled = true;
        _deckUnlimiteButton.enabled = true;

        _cardListTex.color = new Color(1f, 1f, 1f, 1f);
        _deckUnlimiteTex.color = new Color(1f, 1f, 1f, 1f);
    }


    /// <summary>
    /// 手牌教程
    /// </summary>
    void OnSecondTutorialGuid()
    {
        // The tutorial runs only while the preference is still unset. OnPushDeckEditRotation sets
        // it.
        if (!PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.NT_DECK_CARD_FIRST_TIPS_GUIDE))
        {
            _deckButton.enabled = true;
            _cardListButton.enabled = false;
            _deckUnlimiteButton.enabled = false;

            _cardListTex.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            _deckUnlimiteTex.color = new Color(0.5f, 0.5f, 0.5f, 1f);

            // The effect data loads asynchronously, so the effect is placed only in the completion
            // callback.
            GameMgr.GetIns().GetEffectMgr().InitCommonEffect("Json/EffectTutorialData", true, false, false, () =>
            {
                // Takes the world position of the button's origin so the tap effect appears on it.
                Vector3 fieldOverlayPos = _deckButton.transform.TransformPoint(0, 0, 0);

                _firstTipsEffect = GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_TUTORIAL_TAP_1, fieldOverlayPos, MyPageItemSoroPlay.EFFECT_ROTATION, -1);
                _firstTipsEffect.Play(fieldOverlayPos, MyPageItemSoroPlay.EFFECT_ROTATION);
                // Parenting the effect to the button makes it follow the button and puts it on
                // this item's layer.
                _firstTipsEffect.transform.parent = _deckButton.transform;

                _firstTipsEffect.gameObject.SetLayer(base.gameObject.layer, true);
            });
        }
    }

    private void OnDisable()
    {
        if (_firstTipsEffect != null)
        {
            Destroy(_firstTipsEffect.gameObject);
        }
    }
    /// <summary>
    /// Presses are ignored while the card animation is moving.
    /// </summary>
    private void OnPushDeckButton()
    {
        if (IsCardMoving) return;

        Parent.SetDefaultBackButtonHandler();

        CardAnimation.OnClicked((int)CARD_INDEX_DECK);
    }


    /// <summary>
    /// Finishes only after the first-tips window for the type has closed and the tutorial effect
    /// data has loaded. It checks in that order.
    /// </summary>
    IEnumerator FirstTipsCoroutine(FirstTips.TipsType type)
    {
        bool finishLoad = false;
        GameMgr.GetIns().GetEffectMgr().InitCommonEffect("Json/EffectTutorialData", true, false, false, () => { finishLoad = true; });
        while (FirstTips.IsFirstTipsOpen(type)) yield return null;
        while (!finishLoad) yield return null;
    }


    /// <summary>
    /// True disables every footer button and the back button and greys the top bar. False restores
    /// them.
    /// </summary>
    private void SetDeckTutorialMode(bool isTutorial)
    {
        Footer footer = UIManager.GetInstance()._Footer;
        for (int i = 0; i < footer._underButtons.Length; i++)
        {
            footer.SetButtonEnable(i, !isTutorial);
        }
        UIManager.SetObjectToGrey(TopBar.gameObject, isTutorial, true);
        TopBar.SetBackButtonEnable(!isTutorial);
    }

    private void OnPushCardListButton()
    {
        //カードリストへ行く
        if (IsCardMoving) return;

        CardAnimation.OnClicked((int)CARD_INDEX_CARD_LIST);

        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.CardAllList, null, null);
    }

    /// <summary>
    /// デッキ編集へユーザーが遷移した。対応を行う
    /// </summary>
    private void ShowDeckMenu()
    {
        // Clearing the deck button's clicks leaves it inert in the deck menu until the next Show
        // rebinds it.
        this.IsEnableFooterCurrentMenu = true;

        Parent.SetBackButtonEnable();

        _deckButton.onClick.Clear();

        TopBar.SetTitleLabel(Data.SystemText.Get("MyPage_0014"));

        this.MoveCardPanelLeftPosition(_deckButton.gameObject);

        FadeOutCardPanelAndNonActive(_cardListButton.GetComponent<MyPageCardPanel>());
    }


    private void OnPushDeckEditUnlimited()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        //ロード済みのデータを保持する、他の処理にて上書きされるはずなのでここで代入
        Data.CurrentFormat = Wizard.Format.Unlimited;

        // Sets the format before the scene change so the deck page opens on Unlimited. This
        // matches the DeckListUIParam passed just below.
        DeckListUI.ntSetFormat(Wizard.Format.Unlimited);

        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.NtDeckPage,null,new DeckListUIParam(Format.Unlimited,null));

        CardAnimation.OnClicked((int)CARD_INDEX_UNLIMITED);
    }


    private void OnPushDeckEditRotation()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        //ロード済みのデータを保持する、他の処理にて上書きされるはずなのでここで代入
        Data.CurrentFormat = Wizard.Format.Rotation;
        DeckListUI.ntSetFormat(Wizard.Format.Rotation);

        UIManager.GetInstance().ChangeViewScene(UIManager.ViewScene.NtDeckPage, null, new DeckListUIParam(Format.Rotation, null));

        CardAnimation.OnClicked((int)CARD_INDEX_DECK);

        // Removes the tutorial tap effect, if present, once the deck button has been used.
        if (_firstTipsEffect != null)
        {
            Destroy(_firstTipsEffect.gameObject);
        }

        // The buttons are re-enabled before the preference is saved, so the tutorial is not shown
        // again.
        ResetButtons();

        // 首次进入手牌蛋池指引教程
        PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.NT_DECK_CARD_FIRST_TIPS_GUIDE, true);
    }

    /// <summary>
    /// デッキ編集画面に移動
    /// </summary>
    public void GoToCardDeck()
    {
        ShowDeckMenu();
    }

    private void Awake()
    {
    }

    /// <summary>
    /// Takes the card panel list from mNtDeckPage, which must be set before this runs.
    /// </summary>
    private void ReseConstructAni()
    {
        // 外部を参照する
        _cardPanelList = mNtDeckPage._cardPanelList;
   
        CardAnimation.SetCardFloatPos(0f, -178f, 4f);        // FloatObjectにわずかにかかる負荷を調整
    }
}
