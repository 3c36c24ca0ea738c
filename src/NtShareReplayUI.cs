/*
 * Renders a shareable replay card for one battle. Init stores the deck name, battle id, clan,
 * skin, card ids, win flag and card master id, and prepares the cost curve. LoadResources then
 * generates a replay QR image from the player's viewer id and battle id, loads a five-entry asset
 * group, hands the card-edit atlas to the cost bar sprites and the curve, loads the QR file, and
 * finally fills textures, labels and per-type card counts before calling back. OnDestroy releases
 * the same asset group, recomputed from clan and skin.
 */
using Cute;
using System.Collections;
using System.Collections.Generic;
using Wizard;
using UnityEngine;

/// <summary>
/// 声临其境-历史战报
/// </summary>
public class NtShareReplayUI : MonoBehaviour {

    [SerializeField]
    UITexture TexProfileBg;
    [SerializeField]
    UITexture TexProfile;
    [SerializeField]
    UITexture TexQRCode;
    [SerializeField]
    UILabel LabelWinResult;

    [SerializeField]
    private UITexture Tx_QR_Line_TOP;
    [SerializeField]
    private UITexture Tx_QR_Line_Bottom;
    [SerializeField]
    private UITexture Tx_Bg_Mask_TOP;
    [SerializeField]
    private UITexture Tx_Bg_Mask_Bottom;

    /// <summary>
    /// デッキ名
    /// </summary>
    [SerializeField]
    UILabel DeckNameLabel;

    [SerializeField]
    private CostCurveUI CostCurve;

    /// <summary>
    /// デッキ職種名
    /// </summary>
    [SerializeField]
    private UILabel _deckClassLabel;
    /// <summary>
    /// デッキカード数
    /// </summary>
    [SerializeField]
    private UILabel _deckNumLabel;
    /// <summary>
    /// デッキカード枚数分母
    /// </summary>
    [SerializeField]
    private UILabel _deckDenoNumLabel;
    /// <summary>
    /// フォロワー数量
    /// </summary>
    [SerializeField]
    private UILabel _deckFollowerNumLabel;
    /// <summary>
    /// 呪文数量
    /// </summary>
    [SerializeField]
    private UILabel _deckSpellNumLabel;
    /// <summary>
    /// アミュレット数量
    /// </summary>
    [SerializeField]
    private UILabel _deckAmuletNumLabel;
    /// <summary>
    /// デッキ名ライン
    /// </summary>
    [SerializeField]
    private GameObject _deckNameLine;

    /// <summary>
    /// コスト表示
    /// </summary>
    public UISprite _costBarBg;
    public UISprite _costBarFront;
    public UISprite _costBarBack;
    /// <summary>
    /// デッキ職種情報
    /// </summary>
    [SerializeField]
    private ClassInfoParts m_ClassInfo;
    /// <summary>
    /// デッキ職種アイコン
    /// </summary>
    [SerializeField]
    private UISprite _deckClassIcon;

	/// <summary>
	/// CardCount and _maxCardNum are both set to cardIds.Length, so a 40-card deck shows "40" over
	/// "/40".
	/// </summary>
	private int CardCount;

    /// <summary>
    /// フォロワー総数
    /// </summary>
    private int _followerNum;
    /// <summary>
    /// 呪文総数
    /// </summary>
    private int _spellNum;
    /// <summary>
    /// アミュレット総数
    /// </summary>
    private int _amuletNum;

    private int   _maxCardNum;

    /// <summary>
    /// Used only to generate the replay QR code, together with the player's own viewer id.
    /// </summary>
    private long battle_id;
    private bool is_win;
    private string deck_name;
    /// <summary>
    /// Treated as 1-based: clan 1 maps to Global.ClassBgImageNames[0], so clan must be at least 1.
    /// The same value is passed to ClassInfoParts.InitByCharaId.
    /// </summary>
    private int clan;
    private int[] cardIds;
    /// <summary>
    /// Formatted with two digits to name the character base asset, so 5 becomes "05" and 12 stays
    /// "12".
    /// </summary>
    private int skin;
    private CardMaster.CardMasterId cardMasterId;
    

    /// <summary>
    /// Must run before LoadResources, because the QR request, the resource paths and UpdateUI all
    /// read these fields. The cardIds array is stored by reference, not copied.
    /// </summary>
    public void Init(string deck_name, long battle_id, int clan,int skin, int[] cardIds, bool is_win, CardMaster.CardMasterId cardMasterId) {
        this.deck_name = deck_name;
        this.battle_id = battle_id;
        this.clan = clan;
        this.skin = skin;
        this.cardIds = cardIds;
        this.is_win = is_win;
        this.cardMasterId = cardMasterId;
        CostCurve.Initialize(cardMasterId);
    }

    /// <summary>
    /// Order matters here. Assets can only be read after LoadAssetGroupAsync reports completion, so
    /// setUIAtlas runs inside its callback, and UpdateUI runs only after the QR load. A failed QR
    /// generation becomes an empty path, which clears the QR texture while everything else still
    /// loads.
    /// </summary>
    public void LoadResources(System.Action callback) {
        Zenvalor.QRCodeMgr.GenerateFromReplay(PlayerStaticData.UserViewerID, battle_id, (result, filePath) => {
            string qr_path = result ? filePath : "";
            UIManager.GetInstance().StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(GetResourcePaths(), () => {
                setUIAtlas();
                UIManager.GetInstance().StartCoroutine(LoadQRCodeTexture(qr_path, () => {
                    UpdateUI();
                    callback.Call();
                }));
            }, true));
        });
    }

    /// <summary>
    /// Loads the atlas prefab from the card-edit scene bundle and shares its UIAtlas among the
    /// three cost bar sprites and the cost curve. This relies on that bundle already being part of
    /// the loaded group.
    /// </summary>
    public void setUIAtlas() {
        string assetPath = UIManager.GetInstance().GetSceneAssetPath(UIAtlasManager.AssetBundleNames.NtCardEdit, null, true);

        UIAtlas atlas = Cute.Toolbox.ResourcesManager.LoadObject<GameObject>(assetPath).GetComponent<UIAtlas>();
        _costBarBg.atlas = atlas;
        _costBarFront.atlas = atlas;
        _costBarBack.atlas = atlas;
        CostCurve.setAtlasNt(atlas);
    }

    /// <summary>
    /// Recomputes the paths from clan and skin, so those fields must not change after loading, or a
    /// different group would be removed.
    /// </summary>
    private void UnloadResources() {
        Cute.Toolbox.ResourcesManager.RemoveAssetGroup(GetResourcePaths());
    }

    void OnDestroy() {
        UnloadResources();
    }

    /// <summary>
    /// Entries are, in order, the class background, the character base, the title strip, the black
    /// mask and the card-edit atlas; UpdateUI and setUIAtlas read each one back with the last
    /// argument set to true.
    /// </summary>
    List<string> GetResourcePaths() {
        return new List<string>() {
            Cute.Toolbox.ResourcesManager.GetAssetTypePath(Global.ClassBgImageNames[clan - 1], Cute.ResourcesManager.AssetLoadPathType.StoryBackground, false),
            Cute.Toolbox.ResourcesManager.GetAssetTypePath(skin.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, false),
            Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_title_bg", Cute.ResourcesManager.AssetLoadPathType.NgShare, false),
            Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_black_bg", Cute.ResourcesManager.AssetLoadPathType.NgShare, false),
            UIManager.GetInstance().GetSceneAssetPath(Wizard.UIAtlasManager.AssetBundleNames.NtCardEdit, null, false)
        };
    }

    void UpdateUI() {
        // The system text key is chosen by is_win.
        LabelWinResult.text = Data.SystemText.Get(is_win ? "Battle_0416" : "Battle_0417");
        TexProfileBg.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(Global.ClassBgImageNames[clan - 1], Cute.ResourcesManager.AssetLoadPathType.StoryBackground, true));
        TexProfile.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath(skin.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.ClassCharaBase, true));
        // The top and bottom QR lines share one texture, just as the top and bottom masks share
        // another.
        Tx_QR_Line_TOP.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_title_bg", Cute.ResourcesManager.AssetLoadPathType.NgShare, true));
        Tx_QR_Line_Bottom.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_title_bg", Cute.ResourcesManager.AssetLoadPathType.NgShare, true));
        Tx_Bg_Mask_TOP.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_black_bg", Cute.ResourcesManager.AssetLoadPathType.NgShare, true));
        Tx_Bg_Mask_Bottom.mainTexture = Cute.Toolbox.ResourcesManager.LoadObject<Texture>(Cute.Toolbox.ResourcesManager.GetAssetTypePath("nt_share_deck_black_bg", Cute.ResourcesManager.AssetLoadPathType.NgShare, true));

        // An empty or null deck name hides both the name label and its underline.
        if (DeckNameLabel != null) {
            DeckNameLabel.text = deck_name;
            DeckNameLabel.gameObject.SetActive(!string.IsNullOrEmpty(deck_name));
        }
        if (_deckNameLine != null) {
            _deckNameLine.SetActive(!string.IsNullOrEmpty(deck_name));
        }

        // Each card is classified by CharType. NORMAL counts as a follower, FIELD or CHANT_FIELD
        // as an amulet, and any other type as a spell; for example, types NORMAL, NORMAL, FIELD
        // give 2 followers, 1 amulet and 0 spells. Every card is also added to the cost curve.
        foreach (var cardid in cardIds) {
            // Card data comes from the CardMaster instance selected by cardMasterId, the same id
            // given to CostCurve in Init.
            CardParameter cardParam = CardMaster.GetInstance(cardMasterId).GetCardParameterFromId(cardid);
            if(cardParam.CharType == CardBasePrm.CharaType.NORMAL) {
                _followerNum ++;
            } else if(cardParam.CharType == CardBasePrm.CharaType.FIELD || cardParam.CharType == CardBasePrm.CharaType.CHANT_FIELD) {
                _amuletNum ++;
            } else {
                _spellNum ++;
            }
            CostCurve.Add(cardid, false);
        }
        CardCount = cardIds.Length;
        _maxCardNum = cardIds.Length;
        if (_deckClassLabel != null) {
            _deckClassLabel.gameObject.SetActive(true);
        }
        if (_deckClassIcon != null) {
            _deckClassIcon.gameObject.SetActive(true);
        }
        if (m_ClassInfo != null) {
            m_ClassInfo.InitByCharaId(clan);
        }
        if (_deckDenoNumLabel != null) {
            _deckDenoNumLabel.text = "/" + _maxCardNum;
        }
        // The follower, spell and amulet labels are written only when the total label is assigned.
        if (_deckNumLabel != null) {
            _deckNumLabel.text = CardCount.ToString();
            _deckFollowerNumLabel.text = _followerNum.ToString();
            _deckSpellNumLabel.text = _spellNum.ToString();
            _deckAmuletNumLabel.text = _amuletNum.ToString();
        }
    }

    /// <summary>
    /// Reads the generated image through a local file URL. If the path is empty or the request
    /// reports an error, TexQRCode gets null, and callback runs either way so UpdateUI still
    /// follows.
    /// </summary>
    IEnumerator LoadQRCodeTexture(string path, System.Action callback) {
        Texture2D qr_code = null;

        if (!string.IsNullOrEmpty(path)) {
            string url = "file:///" + path;
            using (var www = new WWW(url)) {
                yield return www;
                if (www != null && string.IsNullOrEmpty(www.error)) {
                    qr_code = www.texture as Texture2D;
                }
            }
        }
        TexQRCode.mainTexture = qr_code;
        callback.Call();
    }
}
