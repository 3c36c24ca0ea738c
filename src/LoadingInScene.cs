/*
 * Runs a full-screen NGUI loading overlay. FadeIn enables the collider, fades the panel in, fills
 * a tips area with a random card or tip image and text (SetLoadingText), and starts a dot
 * animation on the loading label. FadeOut fades everything back and schedules HideObj half a
 * second later; HideObj stops the animation, releases the asset group and mask texture, and
 * deactivates the object. When a header texture is assigned, Start loads eight header icons, and
 * OnTweenFinished cycles through them on each tween end until setHeadTexture pins one by setting
 * isStopHeadTextureTween. Update re-enables the anchor and the header tween when they get switched
 * off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cute;
using System.Linq;
using Wizard;

public class LoadingInScene : MonoBehaviour
{
    /// <summary>
    /// Key whose entry count in SystemText becomes the upper bound of the daily tips range.
    /// </summary>
    private const string LOAD_TITLE = "Load_Title";
    private const string LOAD_DESC = "Load_Desc";

    /// <summary>
    /// 日替わり表示対象番号Minをこっちで定義
    /// </summary>
    public const int LOADING_TIPS_INDEX_MIN = 1;
    /// <summary>
    /// Cached upper bound, where 0 means not yet computed. If SystemText.Count itself returns 0,
    /// the getter repeats the query on every access.
    /// </summary>
    private static int loadingTipsIndexMax = 0;

    // 日替わり表示対象番号Max
    public static int LoadingTipsIndexMax
    {
        get
        {
            if(loadingTipsIndexMax == 0)
            {
                // Computed once on first access, then served from the cache for the rest of the
                // process.
                loadingTipsIndexMax = Wizard.Data.SystemText.Count(LOAD_TITLE);
            }

            return loadingTipsIndexMax;
        }
    }


    [SerializeField]
    private UILabel LoadingLabel = null;
    [SerializeField]
    private UIAnchor Anchor = null;
    [SerializeField]
    private LoadingBase Progress = null;
    [SerializeField]
    private bool Matching = false;
    [SerializeField]
    private bool Battle = false;
    [SerializeField]
    private bool ShowProgress = false;
    [SerializeField]
    private NguiObjs LoadingTextObj = null;
    [SerializeField]
    private UILabel LoadingCountLabel = null;
    [SerializeField]
    private bool notText = false;
    [SerializeField]
    private UITexture BGTexture = null;
    [SerializeField]
    private UIPanel _fadeBlackPanel = null;
    [SerializeField]
    private UITexture HeadTexture = null;
    /// <summary>
    /// Alpha tween on HeadTexture, captured in Start. Update re-enables it and OnTweenFinished
    /// flips its direction; it stays null when HeadTexture is not assigned.
    /// </summary>
    TweenAlpha twaHeader;
    [SerializeField]
    private GameObject HeadTextureBg = null;

    /// <summary>
    /// Current dot count for the loading label; LoadingTextAnimation cycles it 1, 2, 3, 0.
    /// </summary>
    private int DotCnt = 0;

    /// <summary>
    /// Handle of the running dot animation so StopLoadingTextAnimation can stop exactly that
    /// coroutine; null when none is running.
    /// </summary>
    private Coroutine _coroutineTextAnimation = null;

    /// <summary>
    /// Grayscale mask built per battle display in SetLoadingText and destroyed in HideObj.
    /// </summary>
    private Texture2D cardMask;

    /// <summary>
    /// a is 1 when enabled. The header or anchor goes to 1 - a and the progress display to a, so
    /// one fades out as the other fades in. With immediate set, alphas are written directly;
    /// otherwise tweens run over 0.5s. For example, enable=true makes the header ping-pong between
    /// 0.5 and 0 while progress tweens to 1.
    /// </summary>
    public void SetShowProgress(bool enable, bool immediate = false)
    {
        ShowProgress = enable;
        float a = enable ? 1f : 0f;
        if (immediate)
        {
            if (Anchor)
            {
                if (HeadTexture != null)
                {
                    HeadTexture.alpha = 1f - a;
                }
                else
                {
                    // Without a header texture, the anchor's own UISprite carries the alpha
                    // instead.
                    UISprite sprite = Anchor.GetComponent<UISprite>();
                    if (sprite)
                    {
                        sprite.alpha = 1f - a;
                    }
                }
            }
            if (Progress)
            {
                UISprite sprite = Progress.GetComponent<UISprite>();
                if (sprite)
                {
                    sprite.alpha = a;
                }
            }
        }
        else
        {
            if (Anchor)
            {
                if (HeadTexture != null)
                {
                    TweenAlpha ta;
                    // HeadTexture must carry a TweenAlpha component, since the result is used
                    // without a null check. PingPong keeps the header pulsing rather than
                    // settling.
                    ta = HeadTexture.GetComponent<TweenAlpha>();
                    ta.from = 0.5f;
                    ta.to = 1f - a;
                    ta.duration = 1f;
                    ta.style = UITweener.Style.PingPong;
                    ta.enabled = true;
                }
                else
                {
                    TweenAlpha.Begin(Anchor.gameObject, 0.5f, 1f - a);
                }
            }
            if (Progress)
            {
                TweenAlpha.Begin(Progress.gameObject, 0.5f, a);
            }
        }
    }

    /// <summary>
    /// Set true by FadeOut and false by Start and FadeIn, so callers can tell which way the overlay
    /// last went.
    /// </summary>
    public bool IsFadeout { get; set; }
    public LoadingBase ProgressObj
    {
        get
        {
            return Progress;
        }
    }

    /// <summary>
    /// Applies the initial ShowProgress state at once using zero-duration tweens. The header
    /// instead gets a one-shot 1.5s tween from 0.5 to 1 - a, which OnTweenFinished later flips back
    /// and forth.
    /// </summary>
    private void Start()
    {
        IsFadeout = false;
        DotCnt = 0;
        float a = ShowProgress ? 1f : 0f;
        if (Anchor)
        {
            if (HeadTexture != null)
            {
                // Starts the asynchronous load of the eight header icons; the first one is shown
                // only when UpdateTexture runs in the load callback.
                LoadTexture();

                twaHeader = HeadTexture.GetComponent<TweenAlpha>();
                twaHeader.from = 0.5f;
                twaHeader.to = 1f - a;
                twaHeader.duration = 1.5f;
                twaHeader.style = UITweener.Style.Once;
                twaHeader.enabled = true;
            }
            else
            {
                TweenAlpha.Begin(Anchor.gameObject, 0f, 1f - a);
            }
        }
        if (Progress)
        {
            TweenAlpha.Begin(Progress.gameObject, 0, a);
        }

        // Cleared so Update and OnTweenFinished keep the header cycling.
        isStopHeadTextureTween = false;

        // On IsIphoneX, the background is scaled by 1.1 and its sibling "BGTextureMask" by 1.2. If
        // the first tips texture is named "Illust", its parent anchor moves 126px right and the
        // "AnchorR" anchor 126px left.
        if(UIManager.IsIphoneX)
        {
            if (BGTexture != null)
            {
                BGTexture.transform.localScale = new Vector3(1.1f, 1.1f, 1);

                Transform Mask = BGTexture.transform.parent.Find("BGTextureMask");
                if (Mask != null)
                {
                    Mask.localScale = new Vector3(1.2f, 1.2f, 1);
                }
            }
            if (LoadingTextObj != null && LoadingTextObj.textures != null && LoadingTextObj.textures.Length >= 1)
            {
                var image = LoadingTextObj.textures[0];
                if (image.name == "Illust")
                {
                    var tmpAnchor = image.transform.parent.GetComponent<UIAnchor>();
                    if (tmpAnchor != null)
                    {
                        tmpAnchor.pixelOffset = new Vector2(126, 0);
                        tmpAnchor.enabled = true;
                    }


                    // The child "AnchorR" must exist here, because the Find result is dereferenced
                    // directly.
                    var tmpRAnchor = gameObject.transform.Find("AnchorR").GetComponent<UIAnchor>();
                    if (tmpRAnchor != null)
                    {                        
                        tmpRAnchor.pixelOffset = new Vector2(126*-1, 0);
                        tmpRAnchor.enabled = true;
                    }
                }
            }
        }
    }



    /// <summary>
    /// In Battle mode this picks a card, builds a soft-edge mask, loads the card texture and shared
    /// material, and writes the name and description. Otherwise it shows a random entry from
    /// ZenvalorLoadingTipsDic, or a bundled fallback image and text. Asset paths go into
    /// resourcePathList so HideObj can release the same group.
    /// </summary>
    IEnumerator SetLoadingText()
    {
        if (Battle)
        {
            List <int> battleCardList = CardMaster.GetInstanceForBattle().GetAllCardIds();
            int battleCardNum = battleCardList.Count;
            CardParameter cardPrm;

            int cardID;
            ResourcesManager.AssetLoadPathType pathType;
            // Redraws until a candidate passes ReLotteryCheck and is not a CLASS or EVOLUTION
            // card. The break at the end of the switch block leaves this loop; the break
            // statements inside the switch only leave the switch.
            while (true)
            {
                // Value kept by the tutorial branch when no other case overrides it; the default
                // case below replaces it.
                cardID = 100011010;
                cardPrm = null;

                // Unless tutorial_step is 100, Random.Range(0, 10) yields 0 to 9 and picks from a
                // fixed set, with 0 falling to the default case. At step 100 any card in the
                // battle master list can be drawn.
                if (Wizard.Data.Load.data._userTutorial.tutorial_step != 100)
                {
                    int rnd = UnityEngine.Random.Range(0, 10);
                    switch (rnd)
                    {
                        case 1:
                            {
                                cardID = 101111070;
                                break;
                            }
                        case 2:
                            {
                                cardID = 101011010;
                                break;
                            }
                        case 3:
                            {
                                cardID = 100011030;
                                break;
                            }
                        case 4:
                            {
                                cardID = 101121020;
                                break;
                            }
                        case 5:
                            {
                                cardID = 101111020;
                                break;
                            }
                        case 6:
                            {
                                cardID = 101121040;
                                break;
                            }
                        case 7:
                            {
                                cardID = 101021020;
                                break;
                            }
                        case 8:
                            {
                                cardID = 101014010;
                                break;
                            }
                        case 9:
                            {
                                cardID = 101014030;
                                break;
                            }
                        default:
                            {
                                cardID = 101114040;
                                break;
                            }
                    }
                }
                else
                {
                    // The integer Random.Range excludes its upper bound, so the index lies in [0,
                    // battleCardNum). The list must not be empty.
                    cardID = battleCardList[UnityEngine.Random.Range(0, battleCardNum)];
                }

                // Looks up the drawn card, then its base card. From here cardID is the base ID, so
                // the checks, texture path and text all refer to the base card.
                cardPrm = CardMaster.GetInstanceForBattle().GetCardParameterFromId(cardID);
                cardPrm = CardMaster.GetInstanceForBattle().GetCardParameterFromId(cardPrm.BaseCardId);
                cardID = cardPrm.BaseCardId;

                // A true result means reject, and the loop draws again.
                if (!ReLotteryCheck(cardID))
                {
                    pathType = ResourcesManager.AssetLoadPathType.UnitCardTextures;
                    switch (cardPrm.CharType)
                    {
                        case CardBasePrm.CharaType.CLASS:
                        case CardBasePrm.CharaType.EVOLUTION:
                            {
                                // continue here restarts the draw loop, so class and evolution
                                // cards are never shown.
                                continue;
                            }
                        case CardBasePrm.CharaType.NORMAL:
                            {
                                pathType = ResourcesManager.AssetLoadPathType.UnitCardTextures;
                                break;
                            }
                        case CardBasePrm.CharaType.SPELL:
                            {
                                pathType = ResourcesManager.AssetLoadPathType.SpellCardTextures;
                                break;
                            }
                        case CardBasePrm.CharaType.FIELD:
                        // Field and chant-field cards load from the same spell texture path as
                        // spells.
                        case CardBasePrm.CharaType.CHANT_FIELD:
                            {
                                pathType = ResourcesManager.AssetLoadPathType.SpellCardTextures;
                                break;
                            }
                        default:
                            {
                                pathType = ResourcesManager.AssetLoadPathType.UnitCardTextures;
                                break;
                            }
                    }
                    break;
                }
            }

            // Past the loop, cardPrm and pathType always describe an accepted card.
            var resMgr = Toolbox.ResourcesManager;

            LoadingTextObj.labels[0].text = cardPrm.CardName;
            LoadingTextObj.labels[1].SetWrapText(cardPrm.Description);

            // Builds a 16x32 mask for the material's _MaskTex. Each pixel is the minimum of a
            // horizontal and a vertical ramp; values above 1 saturate, so in effect only the edges
            // darken.
            int TEXRESO_X = 16; // テクスチャの解像度(X)
            int TEXRESO_Y = 32; // テクスチャの解像度(y)
            cardMask = new Texture2D(TEXRESO_X, TEXRESO_Y);
            Color[] dataColor = new Color[TEXRESO_X * TEXRESO_Y];

            // 横方向の虹設定
            float[] xGra = Enumerable.ToArray<float>(Enumerable.Repeat<float>(6, TEXRESO_X));
            for (int i = 0; i < xGra.Length; i++)
            {
                // Default ramp: column 0 gives 6, column 13 gives 6*(1-13/15)=0.8, and column 15
                // gives 0. On IsIphoneX the value is overwritten with a ramp peaking at the
                // centre: column 8 gives 6, column 0 gives 0 (Lerp clamps 8/7.5), and column 15
                // gives 0.4.
                xGra[i] = Mathf.Lerp(6f, 0f, (float)i / (float)(TEXRESO_X - 1));// 6～0へだんだん暗く
                if (UIManager.IsIphoneX)
                {
                    xGra[i] = Mathf.Lerp(6f, 0f, Mathf.Abs(i - TEXRESO_X / 2f) / ((TEXRESO_X - 1) / 2f));// 6～0

                }
            }

            // 縦方向の虹設定
            float[] yGra = Enumerable.ToArray<float>(Enumerable.Repeat<float>(8.5f, TEXRESO_Y));
            // halfLen is 16. Rows 0 and 31 get 0, row 1 and row 30 get 8.5/15≈0.57, and rows 15
            // and 16 get 8.5, so both vertical edges fade.
            var halfLen = yGra.Length / 2;
            for (int i = 0; i < halfLen; i++)
            {
                float alpha = Mathf.Lerp(0f, 8.5f, (float)i / (halfLen - 1)); // 8.5～0へだんだん暗く
                yGra[i] = alpha;
                yGra[yGra.Length - 1 - i] = alpha;
            }

            // 設定が終わったxGraとyGraを使って、テクスチャピクセル(＝カラー配列)を設定する
            for (int i = 0; i < dataColor.Length; i++)
            {
                // Row-major layout: i % 16 is the column and i / 16 the row. For example, i=17 is
                // column 1, row 1, giving min(5.6, 0.57)=0.57.
                var c = Mathf.Min(xGra[i % TEXRESO_X], yGra[i / TEXRESO_X]);
                dataColor[i] = new Color(c, c, c);
            }

            // 黒白Color配列をTextureにセットする
            cardMask.SetPixels(dataColor);

            // Clamp keeps edge samples from wrapping to the opposite border.
            cardMask.wrapMode = TextureWrapMode.Clamp;

            // 反映
            cardMask.Apply();

            // The ID is remapped through CardCNBanshuMaster before any path is built, so the group
            // load and the object lookup below use the same remapped ID.
            cardID = CardCNBanshuMaster.GetInstance().GetCardCNBanshuIdFromId(cardID);
            // Kept in a field because HideObj removes exactly this group later.
            resourcePathList = new List<string>()
            {
                resMgr.GetAssetTypePath(cardID.ToString(), pathType)   ,
                resMgr.GetAssetTypePath("class_base_common", ResourcesManager.AssetLoadPathType.ClassCharaMaterialMain),
            };

            //タイルの表示が遅いから先に取得する
            yield return StartCoroutine(resMgr.LoadAssetGroupAsync(resourcePathList));

            // The object lookup appends "0" to the ID and passes isFileNameChange, while the group
            // load above used the plain ID path.
            var card_texture = resMgr.LoadObject<Texture>(resMgr.GetAssetTypePath(cardID.ToString() + "0", pathType, isFileNameChange: true));
            // mainTexture is cleared so the material's _MainTex and _MaskTex drive the drawing.
            LoadingTextObj.textures[0].mainTexture = null;
            LoadingTextObj.textures[0].material = resMgr.LoadObject<Material>(resMgr.GetAssetTypePath("class_base_common", ResourcesManager.AssetLoadPathType.ClassCharaMaterialMain, isFileNameChange: true));

            LoadingTextObj.textures[0].material.SetTexture("_MainTex", card_texture);
            LoadingTextObj.textures[0].material.SetTexture("_MaskTex", cardMask);

            //ライトムの文字表示がおかしくなる問題の対策
            LoadingTextObj.textures[0].gameObject.SetActive(false);
            //ライトムの文字表示がおかしくなる問題の対策
            LoadingTextObj.textures[0].gameObject.SetActive(true);
        }
        else
        {
            // With no tips data, this uses fixed system text and an image from Resources, leaving
            // resourcePathList untouched, so HideObj has no group to remove for it.
            if (Wizard.Data.Master.ZenvalorLoadingTipsDic == null || Wizard.Data.Master.ZenvalorLoadingTipsDic.Count == 0)
            {
                LoadingTextObj.labels[0].text = Global.GetConvertWrapText(LoadingTextObj.labels[0], Wizard.Data.SystemText.Get("Nt_Load_Title_001"));
                LoadingTextObj.labels[1].text = Global.GetConvertWrapText(LoadingTextObj.labels[1], Wizard.Data.SystemText.Get("Nt_Load_Desc_001"));

                var card_texture = Resources.Load<Texture>("Images/Loading/nt_loadingtips_pic_01");
                LoadingTextObj.textures[0].mainTexture = card_texture;
            }
            else
            {
                //取得したデータがある場合は、ランダムで表示。
                int masterId = Wizard.Data.Master.ZenvalorLoadingTipsDic.Keys.ToArray()[UnityEngine.Random.Range(0, Wizard.Data.Master.ZenvalorLoadingTipsDic.Count)];

                var csv_data = Wizard.Data.Master.ZenvalorLoadingTipsDic[masterId];

                LoadingTextObj.labels[0].text = Global.GetConvertWrapText(LoadingTextObj.labels[0], csv_data.title);
                LoadingTextObj.labels[1].text = Global.GetConvertWrapText(LoadingTextObj.labels[1], csv_data.desc);

                var resMgr = Toolbox.ResourcesManager;
                resourcePathList = new List<string>()
                {
                    resMgr.GetAssetTypePath(csv_data.image, ResourcesManager.AssetLoadPathType.LoadingTips)   ,
                };

                //タイルの表示が遅いから先に取得する
                yield return StartCoroutine(resMgr.LoadAssetGroupAsync(resourcePathList));

                var card_texture = resMgr.LoadObject<Texture>(resMgr.GetAssetTypePath(csv_data.image, ResourcesManager.AssetLoadPathType.LoadingTips, isFileNameChange: true));
                LoadingTextObj.textures[0].mainTexture = card_texture;
            }

        }
    }

    /// <summary>
    /// Paths of the asset group loaded for the current display; HideObj removes the group and sets
    /// this back to null.
    /// </summary>
    List<string> resourcePathList;

    /// <summary>
    /// Returns true to reject an ID: its ResourceCardId differs from it, it is in
    /// LoadingExclusionCardList, it is a mutation card, or it exceeds 800000000 with a remainder
    /// below 100000000. For example, 800000001 (remainder 1) is rejected, while 900000000
    /// (remainder 100000000) passes that last test.
    /// </summary>
    private bool ReLotteryCheck(int id)
    {
        var cardMc = CardMaster.GetInstanceForBattle();
        if (cardMc.GetCardParameterFromId(id).ResourceCardId != id)
        {
            return true;
        }

        if (Data.Load.data.LoadingExclusionCardList.Contains(id))
        {
            return true;
        }

        if (CardMaster.IsMutationCardCheck(id))
        {
            return true;
        }

        if (id > 800000000 && id % 800000000 < 100000000)
        {
            //精霊スキン
            return true;
        }

        return false;
    }


    /// <summary>
    /// Runs every frame. FadeInAndLoad deactivates the anchor, so it reappears here on the next
    /// frame, re-enabled and active. The header tween is restarted whenever it stops, unless
    /// setHeadTexture has pinned a texture.
    /// </summary>
    private void Update()
    {
        // ちらつく対策
        if (Anchor)
        {
            if (!Anchor.gameObject.activeSelf)
            {
                Anchor.enabled = true;
                Anchor.gameObject.SetActive(true);
            }
        }

        // ちらつく対策
        if (twaHeader != null)
        {
            if (twaHeader.isActiveAndEnabled == false)
            {
                if (isStopHeadTextureTween == false)
                    twaHeader.enabled = true;
            }
        }
    }

    /// <summary>
    /// Text priority: the override, then the matching text when Matching is set, then the default
    /// system text.
    /// </summary>
    void StartLoadingTextAnimation(string overrideLoadingText = null)
    {
        string loadingText;
        if (overrideLoadingText != null)
        {
            loadingText = overrideLoadingText;
        }
        else if (Matching == true)
        {
            loadingText = Wizard.Data.SystemText.Get("Nt_Battle_005");
        }
        else
        {
            loadingText = Wizard.Data.SystemText.Get("System_0001");
        }
        

        // Stops any previous animation first, so only one coroutine writes the labels.
        StopLoadingTextAnimation();
        _coroutineTextAnimation = StartCoroutine(LoadingTextAnimation(loadingText));
    }

    void StopLoadingTextAnimation()
    {
        if (_coroutineTextAnimation != null)
        {
            StopCoroutine(_coroutineTextAnimation);
            _coroutineTextAnimation = null;
        }

    }
    /// <summary>
    /// Ticks every 0.05s. DotCnt cycles 1, 2, 3, 0, and the dots go to LoadingCountLabel when
    /// present, otherwise they are appended to the main label. For example, going from 2 to 3 shows
    /// the text with "..."; the next tick shows no dots.
    /// </summary>
    IEnumerator LoadingTextAnimation(string loadingText)
    {
        while (true)
        {
            if (LoadingLabel)
            {
                LoadingLabel.text = loadingText;
                DotCnt++;
                if (DotCnt > 3)
                {
                    DotCnt = 0;
                }

                if (LoadingCountLabel != null)
                {
                    LoadingCountLabel.text = "";
                }

                for (int i = 0; i < DotCnt; i++)
                {
                    if (LoadingCountLabel != null)
                    {
                        LoadingCountLabel.text += ".";
                    }
                    else
                    {
                        LoadingLabel.text += ".";
                    }
                }
            }
            
            // With notText set, the loop keeps running but blanks both labels after every write,
            // so nothing is visible.
            if(notText)
            {
                if (LoadingLabel != null)
                {
                    LoadingLabel.text = "";
                }

                if (LoadingCountLabel != null)
                {
                    LoadingCountLabel.text = "";
                }
            }
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Starts the fade-and-load coroutine and the dot animation side by side. It also clears the
    /// header pin so cycling resumes; alphe is the alpha of the black background.
    /// </summary>
    public void FadeIn(bool notBlack = false,bool notCollider = false, float alphe = 1.0f, float panelFadeInDuration = 0.5f,string overrideText = null)
    {
        isStopHeadTextureTween = false;
        StartCoroutine(FadeInAndLoad(notBlack, notCollider,alphe,panelFadeInDuration));
        StartLoadingTextAnimation(overrideText);
    }

    /// <summary>
    /// Requires a BoxCollider on this object and a child "Bg" with a UISprite. Along the black path
    /// it waits for SetLoadingText before showing the background and fading BGTexture in, so the
    /// tips appear together with the backdrop.
    /// </summary>
    IEnumerator FadeInAndLoad(bool notBlack = false, bool notCollider = false, float alphe = 1.0f, float panelFadeInDuration = 0.5f)
    {
        if (notCollider)
        {
            GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            GetComponent<BoxCollider>().enabled = true;
        }
        if (Anchor)
        {
            Anchor.gameObject.SetActive(false);
        }

        StartFadeInUI(panelFadeInDuration);
        // Cancels a HideObj still pending from a recent FadeOut, which would otherwise deactivate
        // the overlay right after it fades back in.
        CancelInvoke("HideObj");

        IsFadeout = false;
        var bgObj = transform.Find("Bg").gameObject;
        if (notBlack)
        {
            bgObj.SetActive(false);
        }
        else
        {

            if (LoadingTextObj != null)
            {
                yield return StartCoroutine(SetLoadingText());
            }

            bgObj.SetActive(true);
            bgObj.GetComponent<UISprite>().color = new Color(0, 0, 0, alphe);

            if (null != BGTexture)
            {
                BGTexture.alpha = 0.0f;
                TweenAlpha.Begin(BGTexture.gameObject, 0.5f, 1.0f);
            }
        }
    }

    /// <summary>
    /// 本体を非表示にする
    /// </summary>
    /// <param name="disableCollider">colliderだけ切りたいならこっち</param>
    public void FadeOut(bool disableCollider = false)
    {
        int step = 0;

        try
        {
            step = 1;

            if (null != BGTexture)
            {
                TweenAlpha.Begin(BGTexture.gameObject, 0.25f, 0.0f);
            }

            step = 2;
            StartFadeOutUI(0.5f);
            step = 3;
            Invoke("HideObj", 0.5f);
            step = 4;
            IsFadeout = true;
            if (disableCollider)
            {
                GetComponent<BoxCollider>().enabled = false;
            }

            step = 5;

        }
        catch (System.Exception ex)
        {
            var info = "";
            if(this.gameObject == null)
            {
                info += "obj null ";
            }

            if (BGTexture == null)
            {
                info += "BGTexture null ";
            }
            else if (BGTexture.gameObject == null)
            {
                info += "BGTextureObj null ";
            }

            // The trace carries the last step reached, so a throw inside StartFadeOutUI logs step
            // 2, followed by the null checks, before the exception is rethrown.
            Wizard.LocalLog.AccumulateTraceLog("#580304 FadeOut " + step + " disableCollider " + disableCollider + info);

            throw ex;
        }
    }

    /// <summary>
    /// With _fadeBlackPanel, a black cover tweens from 1 to 0 to reveal the content. Without it,
    /// this object's panel starts at 0.01 and tweens up to 1.
    /// </summary>
    void StartFadeInUI(float panelFadeInDuration = 0.5f)
    {
        if (_fadeBlackPanel != null)
        {
            _fadeBlackPanel.alpha = 1.0f;
            TweenAlpha.Begin(_fadeBlackPanel.gameObject, panelFadeInDuration, 0.0f);
        }
        else
        {
            UIPanel panel = GetComponent<UIPanel>();
            if (panel)
            {
                panel.alpha = 0.01f;
            }
            TweenAlpha.Begin(this.gameObject, panelFadeInDuration, 1.0f);
        }
    }

    /// <summary>
    /// Mirrors StartFadeInUI: the black cover tweens back to 1, or this object's panel fades to 0.
    /// </summary>
    void StartFadeOutUI(float panelFadeOutDuration = 0.5f)
    {
        if (_fadeBlackPanel != null)
        {
            _fadeBlackPanel.alpha = 0.0f;
            TweenAlpha.Begin(_fadeBlackPanel.gameObject, panelFadeOutDuration, 1.0f);
        }
        else
        {
            TweenAlpha.Begin(this.gameObject, panelFadeOutDuration, 0.0f);
        }
    }

    /// <summary>
    /// Cleanup order: stop the dot animation, destroy the mask, remove the asset group and drop its
    /// path list, clear the tips texture, then deactivate. step is logged the same way as in
    /// FadeOut.
    /// </summary>
    void HideObj()
    {
        int step = 0;
        try
        {
            step = 1;

            StopLoadingTextAnimation();

            step = 2;
            if (cardMask != null)
            {
                Destroy(cardMask);
            }

            step = 3;
            // Null after a previous HideObj or when the fallback tips branch ran, in which case
            // there is nothing to remove.
            if(resourcePathList != null)
            {
                Toolbox.ResourcesManager.RemoveAssetGroup(resourcePathList);
                step = 4;
                resourcePathList.Clear();
                resourcePathList = null;
            }

            // textures[0] is indexed directly, so LoadingTextObj needs at least one texture entry.
            if (LoadingTextObj != null && LoadingTextObj.textures[0] != null && LoadingTextObj.textures[0].mainTexture != null)
            {
                LoadingTextObj.textures[0].mainTexture = null;
            }

            step = 5;

            gameObject.SetActive(false);
        }
        catch (System.Exception ex)
        {
            var info = "";
            if (this.gameObject == null)
            {
                info += "obj null ";
            }

            Wizard.LocalLog.AccumulateTraceLog("#580304 HideObj " + step + info);

            throw ex;
        }

    }


    #region ローディング画面ヘッダー照訂

    /// <summary>
    /// 使用するテキスチャー名（フルパスは不要
    /// </summary>
    private string[] m_TextureName = new string[]
    {
        "nt_matching_class_icon_01",
        "nt_matching_class_icon_02",
        "nt_matching_class_icon_03",
        "nt_matching_class_icon_04",
        "nt_matching_class_icon_05",
        "nt_matching_class_icon_06",
        "nt_matching_class_icon_07",
        "nt_matching_class_icon_08",
    };

    /// <summary>
    /// 読み込みタスク生成に必要な定数
    /// </summary>
    private const int SIZE_OF_JOB = 8;

    /// <summary>
    /// ロード中のカウンタ, 0 でロード完了
    /// </summary>
    private int m_loadingCnt = 0;

    /// <summary>
    /// Header textures in m_TextureName order, filled by UpdateTexture and rebuilt by each
    /// LoadTexture call.
    /// </summary>
    private List<Texture> m_loadedList;
    private List<string> m_unloadList;

    /// <summary>
    /// ヘッダー照訂読込
    /// </summary>
    public void LoadTexture()
    {
        ResourcesManager resMgr = Toolbox.ResourcesManager;
        List<string> taskList = null;
        m_loadedList = new List<Texture>();
        m_unloadList = new List<string>();
        for (int i = 0; i < SIZE_OF_JOB; i++)
        {
            m_loadingCnt++;
            string path = string.Empty;
            path = Toolbox.ResourcesManager.GetAssetTypePath(m_TextureName[i],
                ResourcesManager.AssetLoadPathType.Textures);
            if (taskList == null)
            {
                taskList = new List<string>();
            }

            taskList.Add(path);
        }

        resMgr.StartCoroutine_LoadAssetGroupSync(taskList, () =>
        {
            m_loadingCnt = 0;
            UpdateTexture();
        });
    }

    /// <summary>
    /// 取得した読み込みテクスチャの展開を行う
    /// </summary>
    private void UpdateTexture()
    {
        ResourcesManager resMgr = Toolbox.ResourcesManager;

        for(int i = 0; i < SIZE_OF_JOB; i++)
        {
            string path = string.Empty;
            path = Toolbox.ResourcesManager.GetAssetTypePath(m_TextureName[i],
                ResourcesManager.AssetLoadPathType.Textures, isFileNameChange: true);
            m_loadedList.Add(resMgr.LoadObject(path) as Texture);
        }

        // リソースを表示する際のデフォルト描画にセットする
        if(m_loadedList != null && m_loadedList.Count > 0)
        {
            HeadTexture.mainTexture = m_loadedList[0];
        }
        else
        {
            HeadTexture.mainTexture = null;
        }
    }

    /// <summary>
    /// ヘッダー照訂ループセット
    /// </summary>
    public void setHeadTexture(int charaId)
    {
        if(HeadTexture != null && charaId <= m_TextureName.Length && !isStopHeadTextureTween)
        {
            // ループを止める
            isStopHeadTextureTween = true;
            HeadTexture.GetComponent<TweenAlpha>().enabled = false;
            iTween.Stop(HeadTexture.gameObject);

            // 指定キャラのテクスチャを展開して表示する
            HeadTexture.alpha = 1;
            string path = string.Empty;
            path = Toolbox.ResourcesManager.GetAssetTypePath(m_TextureName[charaId - 1],
                ResourcesManager.AssetLoadPathType.Textures, isFileNameChange: true);
            HeadTexture.mainTexture = Toolbox.ResourcesManager.LoadObject(path) as Texture;
        }
    }

    /// <summary>
    /// ヘッダー照訂表示/非表示
    /// </summary>
    public void isShowMatchingHead(bool isShow)
    {
        if (HeadTexture != null)
            HeadTexture.gameObject.SetActive(isShow);
        if (HeadTextureBg != null)
            HeadTextureBg.gameObject.SetActive(isShow);
    }

    /// <summary>
    /// テクスチャの開放処理
    /// </summary>
    private void UnloadTexture()
    {
        List<string> removeList = null;

        for (int i = 0; i < SIZE_OF_JOB; i++)
        {
            string path = string.Empty;
            path = Toolbox.ResourcesManager.GetAssetTypePath(m_TextureName[i],
                ResourcesManager.AssetLoadPathType.Textures);
            if (removeList == null)
            {
                removeList = new List<string>();
            }

            removeList.Add(path);
        }

        Toolbox.ResourcesManager.RemoveAssetGroup(removeList);
    }

    /// <summary>
    /// Tween アニメーション再生が完了したのをコールバックである
    /// </summary>
    public void OnTweenFinished()
    {
        if (isStopHeadTextureTween) return;
        cnt++;

        // Tween.ReversePlay方式だとちらつくから、 PlayForwardとPlayReverseを使い分けて回避
        if (twaHeader != null)
        {
            if (cnt % 2 == 1)
            {
                twaHeader.PlayReverse();
            }
            else
            {
                twaHeader.PlayForward();
            }
        }

        // ヘッダー照訂を切り替える
        int idx = cnt % 8;
        HeadTexture.mainTexture = m_loadedList[idx];
    }

    #endregion

    /// <summary>
    /// Set by setHeadTexture and cleared by Start and FadeIn; while true, both Update and
    /// OnTweenFinished leave the header alone.
    /// </summary>
    public bool isStopHeadTextureTween;
    /// <summary>
    /// Number of completed header tweens; it is never reset here, and only its parity and its value
    /// mod 8 are used.
    /// </summary>
    int cnt = 0;
}
