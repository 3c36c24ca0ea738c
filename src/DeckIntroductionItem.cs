/*
 * Displays one deck in the introduction list. Initialize fills labels, the format icon, per-type
 * card counts, the cost curve and the top card's header texture from an IntroductionData, and
 * wires the button to raise OnClick with that data. Pressing the button also plays a scale tween
 * while the mouse is held. GetCardMaterialPath is public and static so the list owner can build
 * top-card paths for preloading.
 */
using System;
using System.Collections;
using UnityEngine;
using Wizard;
using CardMasterId = Wizard.CardMaster.CardMasterId;
using static Cute.EventExtension;

public class DeckIntroductionItem : MonoBehaviour
{
    private const string FORMAT_ICON_ROTATION = "icon_rotation_s";
    private const string FORMAT_ICON_UNLIMITED = "icon_unlimited_s";
    
    public Action<DeckIntroductionTask.IntroductionData> OnClick { get; set; }

    [SerializeField] private CostCurveUI _costCurve;
    [SerializeField] private UILabel _deckName;
    [SerializeField] private UISprite _formatIcon;
    [SerializeField] private UILabel _playerName;
    [SerializeField] private UILabel _deckDetail;
    [SerializeField] private UILabel _followerCount;
    [SerializeField] private UILabel _amuletCount;
    [SerializeField] private UILabel _spellCount;
    [SerializeField] private UITexture _cardTexture;
    [SerializeField] private UIButton _button;
    [SerializeField] private TweenScale _buttonAnimationTween;

    private DeckIntroductionTask.IntroductionData _data;

    /// <summary>
    /// This may run many times on a pooled item, so onClick is cleared before adding the handler so
    /// the click is not raised twice. The header texture is read with the fetch flag set rather
    /// than loaded asynchronously here.
    /// </summary>
    public void Initialize(DeckIntroductionTask.IntroductionData data)
    {
        _data = data;
        _deckName.text = data.Deck.GetDeckName();
        _playerName.text = data.PlayerName;
        _deckDetail.text = data.Detail;
        _formatIcon.spriteName = data.Deck.Format == Format.Rotation ? FORMAT_ICON_ROTATION : FORMAT_ICON_UNLIMITED;

        int follower;
        int spell;
        int amulet;
        GetCardCountEachType(data.Deck, out follower, out spell, out amulet);
        _followerCount.text = follower.ToString();
        _spellCount.text = spell.ToString();
        _amuletCount.text = amulet.ToString();

        _costCurve.Initialize(FormatBehaviorManager.GetDefaultBehaviour(data.Deck.Format).CardMasterId);
        _costCurve.Refresh(data.Deck.GetCardIdList().ToArray());

        _button.onClick.Clear();
        _button.onClick.Add(new EventDelegate(OnClickButton));

        var cardTexturePath = GetBattleLogTexturePath(data.TopCardId);
        _cardTexture.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(cardTexturePath, true);
        
    }

    private void Start()
    {
        UIEventListener.Get(_button.gameObject).onPress += (g, b) =>
            StartCoroutine(ButtonAnimation());
    }

    /// <summary>
    /// Divides the collider size by the tween's target scale, e.g. size (200,100,1) with target
    /// (1.1,1.1,1) gives about (181.8,90.9,1). It waits while mouse button 0 is held, then reverses
    /// the tween and restores the size.
    /// </summary>
    private IEnumerator ButtonAnimation()
    {
        var btn = _button.GetComponent<BoxCollider>();
        var original = _buttonAnimationTween.to;
        var defaultSize = btn.size;
        var min = new Vector3(btn.size.x / original.x, btn.size.y / original.y, btn.size.z / original.z);
        if (!_buttonAnimationTween)
            yield break;
        _buttonAnimationTween.PlayForward();
        btn.size = min;
        while (Input.GetMouseButton(0))
            yield return null;
        _buttonAnimationTween.PlayReverse();
        btn.size = defaultSize;
    }

    /// <summary>
    /// The resource id comes from the card's normal-card parameters. Spell material is used when
    /// the card is not a follower and its base card is not a mutation card; otherwise unit material
    /// is used.
    /// </summary>
    public static string GetCardMaterialPath(int cardId)
    {
        var cardMaster = CardMaster.GetInstance(CardMasterId.Default);
        var param = cardMaster.GetCardParameterFromId(cardId);
        var cardParam = cardMaster.GetCardParameterFromId(param.NormalCardId);

        var resourcesType = Cute.ResourcesManager.AssetLoadPathType.UnitCardMaterial;
        if (cardMaster.GetCardParameterFromId(cardId).CharType != CardBasePrm.CharaType.NORMAL &&
            !CardMaster.IsMutationCardCheck(cardMaster.GetCardParameterFromId(cardId).BaseCardId))
        {
            resourcesType = Cute.ResourcesManager.AssetLoadPathType.SpellCardMaterial;
        }

        return Cute.Toolbox.ResourcesManager.GetAssetTypePath(cardParam.ResourceCardId.ToString(), resourcesType);
    }

    /// <summary>
    /// Appends "0" to the resource card id, e.g. "100" becomes "1000". Followers and mutation base
    /// cards use the unit header, and all other cards use the other header.
    /// </summary>
    private static string GetBattleLogTexturePath(int cardId)
    {
        var cardMaster = CardMaster.GetInstance(CardMasterId.Default);
        var resourceType = Cute.ResourcesManager.AssetLoadPathType.UnitHeader;
        var resourcesCardID = cardMaster.GetCardParameterFromId(cardId).ResourceCardId.ToString() + "0"; ;
        if (cardMaster.GetCardParameterFromId(cardId).CharType == CardBasePrm.CharaType.NORMAL ||
            CardMaster.IsMutationCardCheck(cardMaster.GetCardParameterFromId(cardId).BaseCardId))
        {
            resourceType = Cute.ResourcesManager.AssetLoadPathType.UnitHeader;
        }
        else
        {
            resourceType = Cute.ResourcesManager.AssetLoadPathType.OtherHeader;
        }

        return Cute.Toolbox.ResourcesManager.GetAssetTypePath(resourcesCardID, resourceType, isFetch: true);
    }

    // デッキ紹介で使うため
    private void GetCardCountEachType(DeckData deck, out int followerCount, out int spellCount, out int amuletCount)
    {
        var cardMaster = CardMaster.GetInstance(CardMasterId.Default);
        var type = CardBasePrm.CharaType.NONE;

        var idList = deck.GetCardIdList();
        var follower = 0;
        var spell = 0;
        var amulet = 0;
        foreach (var id in idList)
        {
            type = cardMaster.GetCardParameterFromId(id).CharType;
            switch (type)
            {
                case CardBasePrm.CharaType.NORMAL:
                    follower++;
                    break;
                case CardBasePrm.CharaType.SPELL:
                    spell++;
                    break;
                case CardBasePrm.CharaType.FIELD:
                case CardBasePrm.CharaType.CHANT_FIELD:
                    amulet++;
                    break;
            }
        }

        followerCount = follower;
        spellCount = spell;
        amuletCount = amulet;
    }

    /// <summary>
    /// Plays the decide sound, then passes the data stored by Initialize to OnClick.
    /// </summary>
    private void OnClickButton()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        OnClick.Call(_data);
    }
}
