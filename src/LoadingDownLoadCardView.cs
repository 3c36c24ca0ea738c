/*
 * Drives the loading screen's card showcase: it shows one preview card at a time from a set built
 * out of system text keys and the current load view ID, and lets the player flip through the cards
 * while the load runs. Initialize builds the card list, shows the first card and creates one page
 * indicator per card. Next and Prev run a coroutine that advances the shared index first, then
 * slides the old card out, swaps in the new card's sprite, labels and effect colors, and tweens
 * the new card in. FadeOutLoading fades the card and halts every effect.
 */
using Wizard;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingDownLoadCardView : MonoBehaviour
{
    /// <summary>
    /// Parent of the card sprite; the swap animation moves, rotates and fades this object, and its
    /// TweenPosition and TweenRotation components are paused while iTween drives it.
    /// </summary>
    [SerializeField]
    private Transform CardObjectTransform;

    /// <summary>
    /// Indexed directly by position: 0 and 1 are recolored to the card's effect color on every card
    /// change, and 2 to 4 are switched off and on during the swap.
    /// </summary>
    [SerializeField]
    private ParticleSystem[] LoadingEffects;

    [SerializeField]
    private UILabel _cardObjectNameLabel = null;

    [SerializeField]
    private SpriteRenderer _cardSpriteRenderer = null;

    [SerializeField]
    private UIScrollView _cardDetailScrollView = null;

    [SerializeField]
    private UILabel _cardNameLabel = null;

    [SerializeField]
    private GameObject _followerDetailObjctRoot = null;

    [SerializeField]
    private GameObject _spellOrAmuletDetailObjctRoot = null;

    [SerializeField]
    private UILabel _followerNormalSkillLabel = null;
    [SerializeField]
    private UILabel _followerNormalAtkLabel = null;
    [SerializeField]
    private UILabel _followerNormalLifeLabel = null;

    [SerializeField]
    private UILabel _followerEvoSkillLabel = null;
    [SerializeField]
    private UILabel _followerEvoAtkLabel = null;
    [SerializeField]
    private UILabel _followerEvoLifeLabel = null;
    [SerializeField]
    private GameObject _followerEvoTopRootObj = null;

    [SerializeField]
    private UILabel _spellOrAmuletSkillLabel = null;

    [SerializeField]
    private UILabel _cardTypeLabel = null;

    [SerializeField]
    private Wizard.TextLineCreater _normalTextLineCreater = null;
    [SerializeField]
    private Wizard.TextLineCreater _evoTextLineCreater = null;

    [SerializeField]
    private Wizard.TextLineCreater _spellOrAmuletSkillTextLineCreater = null;

    /// <summary>
    /// Template toggle for the page indicators; Initialize clones it under the same parent once per
    /// extra card.
    /// </summary>
    [SerializeField]
    private UIToggle indicatorBase = null;

    private LoadSceneCardDataAccessor _cardDataAccessor = null;

    public bool IsAnimatingNow { get; private set; }

    /// <summary>
    /// Position and rotation captured at the start of each swap, so the card always tweens back to
    /// where it stood before that swap began.
    /// </summary>
    private Vector3 _defaultPosCardSprite = Vector3.zero;
    private Quaternion _defaultRotCardSprite = Quaternion.identity;
    private List<UIToggle> _indicatorList = new List<UIToggle>();

    /// <summary>
    /// Name label placement: short names are centered and wide, long names are shifted right and
    /// narrower.
    /// </summary>
    private static readonly Vector3 LONG_NAME_POSITION = new Vector3(18.6f, 1.85f, 0f);
    private static readonly Vector3 SHORT_NAME_POSITION = new Vector3(0f, 1.85f, 0f);
    private const int LONG_NAME_WIDTH = 314;
    private const int SHORT_NAME_WIDTH = 415;

    /// <summary>
    /// Must run before Next, Prev or FadeOutLoading, since it creates the card data accessor they
    /// read.
    /// </summary>
    public void Initialize()
    {
        LoadingEffects[2].gameObject.SetActive(false); //CardChangeEffect
        LoadingEffects[3].gameObject.SetActive(false); //CardChangeEffect
        LoadingEffects[4].gameObject.SetActive(false); //CardChangeEffect
        // Zero duration sets the card fully visible at once.
        TweenAlpha.Begin(CardObjectTransform.gameObject, 0.0f, 1.0f);

        _cardDataAccessor = new LoadSceneCardDataAccessor();

        // The indicator list is still empty here, so the UpdateIndicator call inside does nothing;
        // the call after the grid is built selects the right toggle.
        ChangeLoadCardInfo(_cardDataAccessor.CurrentCardData);

        //ImgageIndicator作成
        GameObject parent = indicatorBase.transform.parent.gameObject;
        _indicatorList.Add(indicatorBase);
        // Starts at 1 because the template itself serves as the first indicator; with CardNum 8
        // this adds 7 clones.
        for (int i = 1; i < _cardDataAccessor.CardNum; i++)
        {
            _indicatorList.Add(NGUITools.AddChild(parent, indicatorBase.gameObject).GetComponent<UIToggle>());
        }
        parent.GetComponent<UIGrid>().Reposition();
        UpdateIndicator(_cardDataAccessor.CurrentIndex);
    }

    public void FadeOutLoading()
    {
        // Fades the card to invisible over one second, then stops and clears every effect so no
        // particles stay on screen.
        TweenAlpha.Begin(CardObjectTransform.gameObject, 1.0f, 0.0f);

        for (int i = 0; i < LoadingEffects.Length; i++)
        {
            LoadingEffects[i].Stop();
            LoadingEffects[i].Clear();
        }
    }

    /// <summary>
    /// Starts a new coroutine on every call; IsAnimatingNow lets callers see whether a swap is
    /// still running.
    /// </summary>
    public void Next()
    {
        StartCoroutine(ChangeCardAnm(true));
    }

    public void Prev()
    {
        StartCoroutine(ChangeCardAnm(false));
    }

    /// <summary>
    /// Refreshes every visible part of the card from one data entry and restarts effects 0 and 1 in
    /// the card's color.
    /// </summary>
    private void ChangeLoadCardInfo(LoadSceneCardData cardData)
    {
        _cardSpriteRenderer.sprite = cardData.CardSprite;
        SetCardObjectNameLabel(cardData.CardName);
        SetCardDetailLabels(cardData);

        var inEffectParticleSystems = LoadingEffects[0].gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (var ps in inEffectParticleSystems)
        {
            // The particle main module is a struct, but writing startColor through it updates the
            // particle system it came from.
            var main = ps.main;
            main.startColor = cardData.CardEffectColor;
            // Stopping before playing restarts the systems so the new color shows from the first
            // particle.
            ps.Stop();
            ps.Play();
        }
        var loopEffectParticleSystem = LoadingEffects[1].gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (var ps in loopEffectParticleSystem)
        {
            var main = ps.main;
            main.startColor = cardData.CardEffectColor;
            ps.Stop();
            ps.Play();
        }

        UpdateIndicator(_cardDataAccessor.CurrentIndex);
    }

    /// <summary>
    /// Chooses layout by character count: the limit is 5 characters, or 11 in alphabet languages.
    /// An 8-character name in an alphabet language gets the short layout, width 415 at x 0; in
    /// another language it gets the long layout, width 314 at x 18.6.
    /// </summary>
    private void SetCardObjectNameLabel(string cardName)
    {
        _cardObjectNameLabel.text = cardName;
        int textNum = 5;

        if (Global.IsAlphabetLanguage()) { textNum = 11; }

        if (_cardObjectNameLabel.text.Length <= textNum)
        {
            _cardObjectNameLabel.transform.localPosition = SHORT_NAME_POSITION;
            _cardObjectNameLabel.width = SHORT_NAME_WIDTH;
        }
        else
        {
            _cardObjectNameLabel.transform.localPosition = LONG_NAME_POSITION;
            _cardObjectNameLabel.width = LONG_NAME_WIDTH;
        }
    }

    /// <summary>
    /// Resets the scroll view after the text is replaced, so its position and scrollbars reflect
    /// the new content.
    /// </summary>
    private void SetCardDetailLabels(LoadSceneCardData cardData)
    {
        _cardNameLabel.text = cardData.CardName;
        _cardTypeLabel.text = GetCardTypeText(cardData.CardTextType);
        SetCardSkillText(cardData);
        _cardDetailScrollView.ResetPosition();
        _cardDetailScrollView.UpdateScrollbars(true);
    }

    /// <summary>
    /// Followers have no type label, so they, like any other value, fall through to an empty
    /// string.
    /// </summary>
    private string GetCardTypeText(LoadSceneCardData.eCardTextType type)
    {
        switch (type)
        {
            case LoadSceneCardData.eCardTextType.SPELL:
                return Data.SystemText.Get("Card_0045");
            case LoadSceneCardData.eCardTextType.AMULET:
                return Data.SystemText.Get("Card_0046");
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Only one detail block is active at a time: the follower block with both normal and evolved
    /// stats, or the shared spell and amulet block with a single description.
    /// </summary>
    private void SetCardSkillText(LoadSceneCardData cardData)
    {
        switch (cardData.CardTextType)
        {
            case LoadSceneCardData.eCardTextType.FOLLOWER:
                _followerDetailObjctRoot.SetActive(true);
                _spellOrAmuletDetailObjctRoot.SetActive(false);
                _followerNormalAtkLabel.text = cardData.CardNormalAtk;
                _followerNormalLifeLabel.text = cardData.CardNormalLife;
                _followerEvoAtkLabel.text = cardData.CardEvolAtk;
                _followerEvoLifeLabel.text = cardData.CardEvolLife;
                SetFollowerText(_cardDataAccessor.CurrentCardData);
                break;
            case LoadSceneCardData.eCardTextType.SPELL:
            case LoadSceneCardData.eCardTextType.AMULET:
                _followerDetailObjctRoot.SetActive(false);
                _spellOrAmuletDetailObjctRoot.SetActive(true);
                SetViewCardText(cardData.CardNormalDesc, _spellOrAmuletSkillLabel, _spellOrAmuletSkillTextLineCreater);
                break;
        }
    }

    /// <summary>
    /// Text must be set before the position is computed, because the normal skill label's height is
    /// read afterwards. With the label at y -10 and height 60, the evolution block's top goes to y
    /// -114, 44 units below where the normal text ends.
    /// </summary>
    private void SetFollowerText(LoadSceneCardData cardData)
    {
        SetViewCardText(cardData.CardNormalDesc, _followerNormalSkillLabel, _normalTextLineCreater);
        SetViewCardText(cardData.CardEvolDesc, _followerEvoSkillLabel, _evoTextLineCreater);
        float className_bottom = _followerNormalSkillLabel.transform.localPosition.y - _followerNormalSkillLabel.height - 44;
        _followerEvoTopRootObj.transform.localPosition = new Vector3(_followerEvoTopRootObj.transform.localPosition.x, className_bottom);
    }

    /// <summary>
    /// ResizeHeight lets the label grow with its text. The wrapped line count, taken from the
    /// label's current settings, tells the line creator how many lines to show, and only then is
    /// the wrapped text assigned.
    /// </summary>
    private void SetViewCardText(string cardText, UILabel textLabel, TextLineCreater lineCreater)
    {
        textLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
        textLabel.ProcessText();
        var lineCount = Global.GetTextLineCount(Global.GetConvertWrapText(textLabel, cardText));
        lineCreater.ShowLines(lineCount, false);
        textLabel.SetWrapText(cardText);
    }

    /// <summary>
    /// Two 0.2-second phases. First the old card fades and slides 50 units away: left for next,
    /// right for previous. Then the data is swapped, and the new card starts 20 units below, turned
    /// 90 degrees around Y and 10 around Z, and tweens back to the saved pose.
    /// </summary>
    private IEnumerator ChangeCardAnm(bool isRight)
    {
        // The index changes before any animation, so the accessor already points at the new card
        // while the old one fades out.
        IsAnimatingNow = true;
        if (!isRight)
        {
            _cardDataAccessor.UpdateIndexToPrev();
        }
        else
        {
            _cardDataAccessor.UpdateIndexToNext();
        }

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
        var tp = CardObjectTransform.GetComponent<TweenPosition>();
        var tr = CardObjectTransform.GetComponent<TweenRotation>();
        _defaultPosCardSprite = CardObjectTransform.transform.localPosition;
        _defaultRotCardSprite = CardObjectTransform.transform.localRotation;

        // The card's own position and rotation tweens are disabled while iTween moves it and
        // re-enabled once the swap ends.
        tp.enabled = false;
        tr.enabled = false;
        LoadingEffects[1].gameObject.SetActive(false);
        // Turning the object off before on makes it go through an enable again even if it was
        // already active.
        LoadingEffects[2].gameObject.SetActive(false);
        LoadingEffects[2].gameObject.SetActive(true);
        TweenAlpha.Begin(CardObjectTransform.gameObject, 0.2f, 0.0f);
        TweenAlpha.Begin(_cardObjectNameLabel.gameObject, 0.2f, 0.0f);

        if (isRight)
        {
            iTween.MoveTo(CardObjectTransform.gameObject, iTween.Hash("position", _defaultPosCardSprite + Vector3.left * 50.0f, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
        }
        else
        {
            iTween.MoveTo(CardObjectTransform.gameObject, iTween.Hash("position", _defaultPosCardSprite + Vector3.right * 50.0f, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
        }

        yield return new WaitForSeconds(0.2f);
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_DL_CARD_APPEAR);
        // The second phase begins once the first phase's 0.2-second wait ends; the new card's data
        // is applied here while the card is fully transparent.
        LoadingEffects[1].gameObject.SetActive(true);
        ChangeLoadCardInfo(_cardDataAccessor.CurrentCardData);
        LoadingEffects[3].gameObject.SetActive(false);
        LoadingEffects[3].gameObject.SetActive(true);
        LoadingEffects[4].gameObject.SetActive(false);
        LoadingEffects[4].gameObject.SetActive(true);
        TweenAlpha.Begin(CardObjectTransform.gameObject, 0.2f, 1.0f);
        TweenAlpha.Begin(_cardObjectNameLabel.gameObject, 0.2f, 1.0f);

        CardObjectTransform.transform.localPosition = _defaultPosCardSprite + Vector3.down * 20.0f;
        CardObjectTransform.transform.localRotation = Quaternion.Euler(new Vector3(0, 90.0f, 10.0f));
        iTween.MoveTo(CardObjectTransform.gameObject, iTween.Hash("position", _defaultPosCardSprite, "time", 0.2f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));
        iTween.RotateTo(CardObjectTransform.gameObject, iTween.Hash("rotation", _defaultRotCardSprite.eulerAngles, "time", 0.2f, "easetype", iTween.EaseType.easeOutQuad));
        yield return new WaitForSeconds(0.2f);

        // Snaps to the saved position once the 0.2-second move has had its time, so the card rests
        // exactly where it started.
        CardObjectTransform.transform.localPosition = _defaultPosCardSprite;
        tp.enabled = true;
        tr.enabled = true;
        IsAnimatingNow = false;
    }

    /// <summary>
    /// Skipped when there is one indicator or none, which is also the case during Initialize before
    /// the list is filled.
    /// </summary>
    private void UpdateIndicator(int index)
    {
        if (_indicatorList.Count > 1)
        {
            _indicatorList[index].value = true;
        }
    }

    /// <summary>
    /// Holds the ordered card set and the shared current index, wrapping at both ends.
    /// </summary>
    private class LoadSceneCardDataAccessor
    {
        private const int DEFAULT_CARD_NUM = 8;
        private const string FORMAT_CARD_NUMBER = "LoadCard_Number_{0}";

        /// <summary>
        /// Read from system text when the accessor is built, or 8 if that text is not an integer.
        /// </summary>
        public readonly int CardNum = 0;
        public int CurrentIndex { get; private set; }
        public LoadSceneCardData CurrentCardData
        {
            get
            {
                // Indexes the list directly, so at least one card must exist.
                return _loadSceneCardDataList[CurrentIndex];
            }
        }

        private List<LoadSceneCardData> _loadSceneCardDataList = null;

        public LoadSceneCardDataAccessor()
        {
            var loadViewID = Data.Load.data.ResourceDlViewID;
            // TryParse sets CardNum to 0 when it fails, so the default must be written back
            // explicitly.
            if (!int.TryParse(Data.SystemText.Get(string.Format(FORMAT_CARD_NUMBER, loadViewID)), out CardNum))
            {
                CardNum = DEFAULT_CARD_NUM;
            }
            _loadSceneCardDataList = new List<LoadSceneCardData>();
            for (int i = 0; i < CardNum; ++i)
            {
                _loadSceneCardDataList.Add(new LoadSceneCardData(i));
            }
        }

        /// <summary>
        /// Wraps past the end: with 8 cards, index 7 moves to 0.
        /// </summary>
        public void UpdateIndexToNext()
        {
            if (CurrentIndex < CardNum - 1)
            {
                ++CurrentIndex;
            }
            else
            {
                CurrentIndex = 0;
            }
        }

        /// <summary>
        /// Wraps past the start: with 8 cards, index 0 moves to 7.
        /// </summary>
        public void UpdateIndexToPrev()
        {
            if (CurrentIndex > 0)
            {
                --CurrentIndex;
            }
            else
            {
                CurrentIndex = CardNum - 1;
            }
        }
    }

    /// <summary>
    /// Loads one card's content from system text and resources at construction; every key combines
    /// the card's 1-based number, padded to four digits, with the load view ID.
    /// </summary>
    private class LoadSceneCardData
    {
        private const string FORMAT_CARD_NAME = "LoadCard_{0:0000}_{1}";
        private const string FORMAT_IMAGE_NAME = "pre_{0:0000}_{1}";
        private const string FORMAT_EFFECT_COLOR = "CardColor_{0:0000}_{1}";
        private const string FORMAT_ATK_NORMAL = "CardAtkN_{0:0000}_{1}";
        private const string FORMAT_LIFE_NORMAL = "CardLifeN_{0:0000}_{1}";
        private const string FORMAT_DESC_NORMAL = "CardDescN_{0:0000}_{1}";
        private const string FORMAT_ATK_EVO = "CardAtkE_{0:0000}_{1}";
        private const string FORMAT_LIFE_EVO = "CardLifeE_{0:0000}_{1}";
        private const string FORMAT_DESC_EVO = "CardDescE_{0:0000}_{1}";
        private const string FORMAT_CARD_TEXT_TYPE = "CardType_{0:0000}_{1}";

        private const string CARD_TYPE_FOLLOWER = "Follower";
        private const string CARD_TYPE_SPELL = "Spell";
        private const string CARD_TYPE_AMULET = "Amulet";
        private static readonly Color DEFAULT_EFFECT_COLOR = Color.white;

        public string CardName { get; private set; }
        public Sprite CardSprite { get; private set; }
        public string CardNormalAtk { get; private set; }
        public string CardNormalLife { get; private set; }
        public string CardNormalDesc { get; private set; }
        public string CardEvolAtk { get; private set; }
        public string CardEvolLife { get; private set; }
        public string CardEvolDesc { get; private set; }

        private Color _cardEffectColor;
        public Color CardEffectColor
        {
            get
            {
                return _cardEffectColor;
            }
        }

        public enum eCardTextType
        {
            FOLLOWER,
            SPELL,
            AMULET,
        }

        public eCardTextType CardTextType { get; private set; }

        /// <summary>
        /// For index 0 and view ID 3, the name key is LoadCard_0001_3 and the sprite loads from
        /// Images/Loading/pre_0001_3.
        /// </summary>
        public LoadSceneCardData(int index)
        {
            var systemText = Data.SystemText;
            var cardNumber = index + 1;
            var loadViewID = Data.Load.data.ResourceDlViewID;
            CardTextType = ParseCardType(systemText.Get(string.Format(FORMAT_CARD_TEXT_TYPE, cardNumber, loadViewID)));
            bool isFollower = (CardTextType == eCardTextType.FOLLOWER);

            CardName = systemText.Get(string.Format(FORMAT_CARD_NAME, cardNumber, loadViewID));
            CardSprite = Resources.Load<Sprite>("Images/Loading/" + string.Format(FORMAT_IMAGE_NAME, cardNumber, loadViewID));
            CardNormalAtk = systemText.Get(string.Format(FORMAT_ATK_NORMAL, cardNumber, loadViewID));
            CardNormalLife = systemText.Get(string.Format(FORMAT_LIFE_NORMAL, cardNumber, loadViewID));
            CardNormalDesc = systemText.Get(string.Format(FORMAT_DESC_NORMAL, cardNumber, loadViewID));

            // Evolved stats and text exist only for followers; other card types get empty strings.
            if (isFollower)
            {
                CardEvolAtk = systemText.Get(string.Format(FORMAT_ATK_EVO, cardNumber, loadViewID));
                CardEvolLife = systemText.Get(string.Format(FORMAT_LIFE_EVO, cardNumber, loadViewID));
                CardEvolDesc = systemText.Get(string.Format(FORMAT_DESC_EVO, cardNumber, loadViewID));
            }
            else
            {
                CardEvolAtk = string.Empty;
                CardEvolLife = string.Empty;
                CardEvolDesc = string.Empty;
            }

            // The color text is parsed as an HTML-style color; if parsing fails, the effects fall
            // back to white.
            if (!ColorUtility.TryParseHtmlString(systemText.Get(string.Format(FORMAT_EFFECT_COLOR, cardNumber, loadViewID)), out _cardEffectColor))
            {
                _cardEffectColor = DEFAULT_EFFECT_COLOR;
            }
        }

        /// <summary>
        /// Matches exact, case-sensitive text, and anything unmatched, such as a missing entry, is
        /// treated as a follower.
        /// </summary>
        private eCardTextType ParseCardType(string text)
        {
            if (text == CARD_TYPE_FOLLOWER) { return eCardTextType.FOLLOWER; }
            if (text == CARD_TYPE_SPELL) { return eCardTextType.SPELL; }
            if (text == CARD_TYPE_AMULET) { return eCardTextType.AMULET; }

            return eCardTextType.FOLLOWER;
        }
    }
}
