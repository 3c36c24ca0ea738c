/*
 * Confirms a chosen deck and can open a scrollable card list of it. Initialize stores the deck and
 * builds the format behavior, and Start fills the label and shows or hides the simplified-stage
 * toggle. OnClickCreateCardList creates the card detail and card list windows on first use, then
 * runs CardLoadCoroutine. That coroutine loads the deck's card assets as one group, fills the list
 * and hides the other dialogs. DeckViewClose, or OnDestroy, releases the asset group and destroys
 * both windows. Initialize must run before OnClickCreateCardList, which reads DeckData and
 * _formatBehavior.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cute;
using Wizard;
using RoomMatch = Wizard.RoomMatch;
using static Cute.Toolbox;
using Zenvalor;

/// <summary>
/// デッキの確認
/// </summary>
public class DeckDecisionUI : MonoBehaviour
{
    #region SerializeField
    [SerializeField]
    private UILabel m_text;
    /// <summary>簡略演出 項目</summary>
    [SerializeField]
    private Wizard.Dialog.Setting.ItemToggle m_simpleStageToggle;
    [SerializeField]
    private GameObject _uiCardListPrefab;
    [SerializeField]
    private GameObject _cardDetailPrefab;
    [SerializeField]
    private UILabel _optionLabel;
    /// <summary>
    /// Asset group held for the open card list; it is non-null only while those assets are loaded,
    /// and is nulled once released.
    /// </summary>
    protected List<string> _loadCardAssetList;
    #endregion // SerializeField

    /// <summary>簡略演出の初回表示かを表すフラグ</summary>
    private static bool isFirstOpen = true;
    /// <summary>デッキデータ</summary>
    public DeckData DeckData { get; private set; }
    public string DeckName { get; set; }
    /// <summary>
    /// Set by SetText so that Start keeps the caller's text instead of the default deck-name
    /// message.
    /// </summary>
    private bool _textSetEnd = false;
    public UILabel OptionLabel { get { return _optionLabel; } }

    /// <summary>
    /// DeckDecisionUiのカード一覧のカスタマイズを行うデリゲート
    /// </summary>
    public System.Action<UICardList> CardListCustomize { get; set; }

    /// <summary>
    /// deckList may be null; it is passed both to the format behavior factory and later to the card
    /// list's SetFormat.
    /// </summary>
    public void Initialize(DeckData deck, ConventionDeckList deckList = null)
    {
        DeckData = deck;
        conventionDeckList = deckList;
        _formatBehavior = FormatBehaviorManager.Create(deck.Format, deckList);
    }

    #region fields
    /// <summary>
    /// カードの情報
    /// </summary>
    protected CardDetailUI CardDetail { get; set; }

    protected UICardList UiCardList { get; set; }

    /// <summary>
    /// DeckDecisionUiのCardDetailのカスタマイズを行うデリゲート
    /// </summary>
    public System.Action<CardDetailUI> CardDetailCustomize { get; set; }

    /// <summary>
    /// Static layer index, assigned in Start from the layer named "MyPage"; the detail window and
    /// card list are both put on this layer.
    /// </summary>
    protected static int DetailLayer;
    protected const float CARD_DETAIL_Z = -300f;

    private ConventionDeckList conventionDeckList;
    private IFormatBehavior _formatBehavior;
    #endregion fields

    public bool IsShowSimpleStageOption { get; set; }

    public virtual void Start()
    {
        DetailLayer = LayerMask.NameToLayer("MyPage");
        UIWidget myWidget = GetComponent<UIWidget>();

        // If SetText ran before Start, the default text is skipped.
        if (!_textSetEnd)
        {
            m_text.text = Data.SystemText.Get("Card_0006", new string[]{ DeckName });
        }

        //簡略演出設定項目の作成
        if (IsShowSimpleStageOption)
        {
            this.SettingToggle_SimpleStage();
            // The pivot is centered when the toggle row is shown and set to Bottom when it is
            // hidden.
            myWidget.pivot = UIWidget.Pivot.Center;
        }
        else
        {
            m_simpleStageToggle.gameObject.SetActive(false);
            myWidget.pivot = UIWidget.Pivot.Bottom;
        }

        Transform line = transform.Find("Grid_Vertical/SimpleStage/Sprite_SeparatorLine");
        if (line != null)
        {
            UISprite sprite = line.GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.width = 520;
            }
        }
    }

    public void SetText(string text)
    {
        m_text.text = text;
        _textSetEnd = true;
    }

    /// <summary>
    /// Covers the case where this object is destroyed while the card list is still open, so the
    /// asset group and both windows are not left behind.
    /// </summary>
    protected void OnDestroy()
    {
        if (_loadCardAssetList != null)
        {
            Toolbox.ResourcesManager.RemoveAssetGroup(_loadCardAssetList);
            _loadCardAssetList = null;
        }
        if (UiCardList != null)
        {
            Destroy(UiCardList.gameObject);
            UiCardList = null;
        }
        if (CardDetail != null)
        {
            Destroy(CardDetail.gameObject);
            CardDetail = null;
        }
    }

    /// <summary>
    /// ItemToggleの初期化
    /// </summary>
    /// <param name="isSperatorUse">区切り線表示するかどうか（単体で表示する場合true）</param>
    protected Wizard.Dialog.Setting.ItemToggle SettingToggle_SimpleStage(bool isSperatorUse = true)
    {
        SystemText systemText = Data.SystemText;

        // 簡略演出項目
        Wizard.Dialog.Setting.ItemToggle item = m_simpleStageToggle;
        // When Certification.IsBanshuFlag is set, the row is hidden and the grid cell height is
        // set to zero, so the hidden row takes no space.
        if(!Certification.IsBanshuFlag)
        {
            item.SetToggleHide(false);
            item.SetTitleLabel(systemText.Get("OtherConfig_0022"));
            bool isSimpleStage = PlayerPrefsWrapper.GetBool(PlayerPrefsWrapper.SIMPLE_STAGE);
            // Example: simple effects are shown, the saved flag is false, and this is the first
            // open; the toggle then starts on. The saved value is written only from the change
            // callback added below.
            if (NtSimpleEffectMgr.GetInstance().isShowSimpleEffect() && !isSimpleStage && isFirstOpen)
            {
                isSimpleStage = true;
                isFirstOpen = false;
            }
            item.SetValue(isSimpleStage, true);
            item.AddChangeCallback(
                () =>
                {
                    bool value = item.GetValue();
                    PlayerPrefsWrapper.SetBool(PlayerPrefsWrapper.SIMPLE_STAGE, value);
                });
            if (isSperatorUse)
            {
                item.SetActive_SeparatorLine(true);
            }
        }
        else
        {
            item.SetToggleHide(true);
            UIGrid myGrid = transform.Find("Grid_Vertical").gameObject.GetComponent<UIGrid>();
            if (myGrid != null)
            {
                myGrid.cellHeight = 0;
            }
        }

        return item;
    }

    public void OnClickCreateCardList()
    {
        // This loading indicator is closed at the end of CardLoadCoroutine.
        UIManager.GetInstance().createInSceneCenterLoading(false, false, true);

        //カード情報のウィンドウを生成
        if (CardDetail == null)
        {
            CardDetail = Instantiate(_cardDetailPrefab).GetComponent<CardDetailUI>();
            // Both windows are parented to this object's grandparent rather than to this object.
            CardDetail.transform.parent = transform.parent.parent;
            CardDetail.transform.localPosition = new Vector3(0, 0, CARD_DETAIL_Z);
            CardDetail.transform.localScale = Vector3.one;
            CardDetail.Initialize(DetailLayer, _formatBehavior.CardMasterId, _formatBehavior);
            CardDetail.IsShowFlavorTextButton = true;
            CardDetail.IsShowVoiceButton = true;
            CardDetail.IsShowEvolutionButton = true;
            CardDetail.IsCardTextDialogLayerSet = false;
            //CardDetailUIのカスタマイズを行う
            CardDetailCustomize.Call(CardDetail);

            UIManager.GetInstance().SetLayerRecursive(CardDetail.gameObject.transform, DetailLayer);
        }
        
        //カード一覧のウィンドウを生成
        if (UiCardList == null)
        {
            bool isNowBattleScene = false;
            // Any scene other than MyPage is treated as a battle scene by the card list.
            if (UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.MyPage)
            {
                isNowBattleScene = true;
            }
            UiCardList = Instantiate(_uiCardListPrefab).GetComponent<UICardList>();
            // Deck capacity is 30 for the Windfall format and 40 for every other format.
            int maxCardNum = 40;
            if (DeckData.Format == Format.Windfall) {
                maxCardNum = 30;
            }
            UiCardList.Init (
                    transform.parent.parent.gameObject
                    , CardDetail
                    , null
                    , DeckViewClose
                    , LayerMask.LayerToName (DetailLayer)
                    , isNowBattleScene
                    , null
                    , maxCardNum
                    );
                
            // The list stays hidden until CardLoadCoroutine has filled it.
            UiCardList.SetActive (false);
        }
        //UICardListのカスタマイズを行う
        CardListCustomize.Call(UiCardList);

        CardDetail.gameObject.SetActive (false);

        StartCoroutine (CardLoadCoroutine (DeckData));
    }

    /// <summary>
    /// カードのロード
    /// </summary>
    private IEnumerator CardLoadCoroutine(DeckData inDeckData)
    {
        RoomMatch.RoomBase.StartDialogLoading();
        var deckList = inDeckData.GetCardIdList();
        var name = inDeckData.GetDeckName();
        // Clears items from any earlier load, because a second click reuses the existing list
        // instead of creating a new one.
        UiCardList.RemoveData();
        UiCardList.SetDeckName(name);
        UiCardList.SetFormat(inDeckData.Format, conventionDeckList);
        UiCardList.SetClan((CardBasePrm.ClanType)inDeckData.GetDeckClassID());

        // _loadingEnd stays false from here until every item is added and the list is shown.
        UiCardList._loadingEnd = false;
        // The list reports which assets the deck's cards need, and they are loaded as one group
        // before any item is added.
        _loadCardAssetList = UiCardList.GetLoadFileList(deckList as List<int>);

        yield return StartCoroutine(Toolbox.ResourcesManager.LoadAssetGroupAsync(_loadCardAssetList, null, true));

        // One item is added per id, so a card that appears several times in the deck gets one
        // entry per copy.
        foreach (var id in deckList)
        {
            UiCardList.addScrollItem(id, false, false, false);
        }

        yield return null;

        // Other dialogs are hidden while the list is visible; DeckViewClose shows them again.
        DialogSetDisp (false);

        UiCardList.SetActive (true);
        UIManager.GetInstance().closeInSceneCenterLoading(true, false);
        UiCardList._loadingEnd = true;
        RoomMatch.RoomBase.FinishDiloagLoading();
    }

    /// <summary>
    /// Passed to the card list as its close callback. After this runs, both windows are gone, so
    /// the next OnClickCreateCardList rebuilds them.
    /// </summary>
    protected void DeckViewClose()
    {
        UiCardList.SetActive (false);

        if (_loadCardAssetList != null)
        {
            Toolbox.ResourcesManager.RemoveAssetGroup(_loadCardAssetList);
            _loadCardAssetList = null;
        }

        DialogSetDisp(true);

        Destroy (UiCardList.gameObject);
        Destroy (CardDetail.gameObject);
        UiCardList = null;
        CardDetail = null;
    }

    /// <summary>
    /// ダイアログ系の表示状態の設定
    /// </summary>
    protected void DialogSetDisp(bool inDisp)
    {
        UIManager.GetInstance().ActiveChangeDialogAll(inDisp);
    }
}
