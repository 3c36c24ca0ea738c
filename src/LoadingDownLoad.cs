/*
 * Implements a loading screen whose base class polls download and load progress every 0.05 seconds
 * and redraws a percent label, a gauge, an animated dotted comment and separate total and
 * single-file bars. LoadingDownLoad adds a browsable panel shown during the download. Start picks
 * one of three display modes: a card view, a class-character view or a five-picture gallery.
 * Cursor buttons and horizontal drags all go through ChangeInfoView, which dispatches on that
 * mode. The chosen slide is kept in m_SelectCharacterIndex, which the character mode treats as a
 * 1-based class ID and the gallery as a 0-based picture index.
 */
using UnityEngine;
using Wizard;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Cute;
using static Cute.Toolbox;
using Zenvalor;

/// <summary>
/// Download variant of the loading screen: while the base progress loop runs, the player can page
/// through cards, class portraits or gallery pictures.
/// </summary>
public class LoadingDownLoad : LoadingBase
{

    /// <summary>
    /// Colliders that receive drag events; Start attaches OnDrag and OnDragEnd to each of them.
    /// </summary>
    [SerializeField]
    private BoxCollider[] _flickColliderArray;

    private const int DEFAULT_CARD_NUM = 8;

    [SerializeField]
    LoadingDownLoadCardView _cardView;

    public const string FIRST_LOADING_FLAG = "FIRST_LOADING_FLAG";

    [SerializeField]
    private NguiObjs FourPlusOneDetailObjs;

    [SerializeField]
    private NguiObjs FourPlusOneSelectObjs;

    [SerializeField]
    private TweenPosition TweenFourPlusOnPosTexture;

    [SerializeField]
    private NguiObjs CharacterDetailObjs;

    [SerializeField]
    private TweenPosition TweenPosCloseUpTexture;

    [SerializeField]
    private TweenAlpha TweenAlphaName;

    [SerializeField]
    private TweenAlpha TweenAlphaDescription;

    [SerializeField]
    private UILabel LabelClassName;

    [SerializeField]
    private UILabel LabelClassDesc;

    private Vector3 m_FourPlusOneDefaultPos = new Vector3(0, 6.4f, 0);
    private Vector3 m_FourPlusOneLeftFromPos = new Vector3(-200f, 6.4f, 0);
    private Vector3 m_FourPlusOneRightFromPos = new Vector3(200f, 6.4f, 0);
    /// <summary>
    /// Portrait names indexed by class ID minus one, so class 1 uses entry 0 and class 8 uses entry
    /// 7; Start swaps in the alternate table when Certification.IsBanshuOpen is set.
    /// </summary>
    private string[] CharacterTexturePath = { "class_01_base", "class_02_base", "class_03_base", "class_04_base", "class_05_base", "class_06_base", "class_07_base", "class_08_base" };

    private readonly string[] CharacterTexturePathCN_Banshu = { "class_01_base", "class_01_base", "class_04_base", "class_04_base", "class_06_base", "class_06_base", "class_01_base", "class_08_base" };
    /// <summary>
    /// When Certification.IsBanshuOpen is not set, a portrait name equal to this gets "_0" appended
    /// before loading, so class 3 loads "class_03_base_0".
    /// </summary>
    private const string PREFIX_FILE_TARGET = "class_03_base";

    /// <summary>
    /// Five gallery pictures; their count sets the wrap range 0 to 4 that ChangeFourPlusAnm uses
    /// for the selection.
    /// </summary>
    private string[] FourPlusOneTexturePath = { "nt_loading_first_pic_00", "nt_loading_first_pic_01", "nt_loading_first_pic_02", "nt_loading_first_pic_03", "nt_loading_first_pic_04" };
    /// <summary>
    /// Filled once from Resources in Start, in the same order as FourPlusOneTexturePath, so gallery
    /// index i shows picture i.
    /// </summary>
    private List<Texture> fourPlusOneTextureList;

    [SerializeField]
    private NguiObjs CharacterSelectCircle;
    public const string loadPrefix = "Images/Loading/";

    /// <summary>クラス情報パック</summary>
    private class ClassPack
    {
        public ClassDetail Detail;
        public int ID = -1;
    }

    /// <summary>クラス情報</summary>
    private class ClassDetail
    {
        public Texture TextureBase;
        public string strName;
    }

    /// <summary>
    /// Keyed by class ID 1 to 8; built lazily on the first InitializeCharacterView and reused
    /// afterwards.
    /// </summary>
    private Dictionary<int, ClassPack> m_DicPack;

    /// <summary>
    /// Shared by both sliding modes: a class ID from 1 to 8 in character mode, a picture index from
    /// 0 to 4 in gallery mode.
    /// </summary>
    private int m_SelectCharacterIndex;

    private Vector3 m_CharacterDefaultPos = new Vector3(0, 0, 0);
    private Vector3 m_CharacterLeftFromPos = new Vector3(-50f, 0f, 0);
    private Vector3 m_CharacterRightFromPos = new Vector3(50f, 0f, 0);
    private float _defaultEvoLineRootY;
    private const float CHARACTER_TWEEN_TIME = 0.10f;
    /// <summary>
    /// Exclusive upper bound of the ID loop in InitializeCharacterView, so IDs 1 through 8 are
    /// built.
    /// </summary>
    private const int CHARACTER_MAX = 9; //クラスの最大
    private const int CHARACTER_ID_START = 1; //クラスIDの始めと終わり
    private const int CHARACTER_ID_END = 8; //クラスIDの始めと終わり

    /// <summary>
    /// Its single value, 0, indexes the portrait slot in CharacterDetailObjs.textures.
    /// </summary>
    private enum eCharacterObjsIndex 
    {
        Character,
    }

    private enum eSide
    { 
        Left,
        Right,
    }

    [SerializeField]
    private UIButton[] CursorButton;

    private enum eType
    { 
     CardDetail,
     CharacterDetail,
     FourPlusOne,
    }

    /// <summary>
    /// Never assigned when Data.Load or its data is null, or when NeedAllResource is true, so it
    /// keeps the enum default, CardDetail.
    /// </summary>
    private eType Type;

    /// <summary>
    /// Cleared after one flick and set again only on drag end, so one drag gesture changes the view
    /// at most once.
    /// </summary>
    private bool _canFlick = true;
    private bool _isAnimatingNowCharacterView = false;
    /// <summary>
    /// Fixed-maximum mode is set before base.Start, so the first progress tick already divides by
    /// the download maximum size.
    /// </summary>
    protected override void Start()
    {
        setMaxAssetsNum(true, Toolbox.ResourcesManager.GetDownloadMaxSize());
        base.Start();

        if (Certification.IsBanshuOpen)
        {
            CharacterTexturePath = CharacterTexturePathCN_Banshu;
        }



        
        if (Data.Load != null && Data.Load.data != null)
        {
            if (!Data.Load.data._userTutorial.NeedAllResource)
            {
                Type = eType.FourPlusOne;
                if (Toolbox.SavedataManager.GetString(FIRST_LOADING_FLAG, "0").Equals("0"))
                {
                    Type = eType.FourPlusOne;
                }
            }
        }

        isLabelUpdate = false;
        LoadTitleLabel.text = Data.SystemText.Get("Load_0001");

        LoadTextLabel.text = Data.SystemText.Get("Load_0002");
        // Button 0 pages toward the previous item and button 1 toward the next.
        CursorButton[0].onClick.Add(new EventDelegate(() => { ChangeInfoView(eSide.Left); }));
        CursorButton[1].onClick.Add(new EventDelegate(() => { ChangeInfoView(eSide.Right); }));
        foreach (var item in _flickColliderArray)
        {
            // Each drag collider is given a UIEventListener through its GameObject.
            var onDragObj = item as Component;
            UIEventListener.Get(onDragObj.gameObject).onDrag += OnDrag;
            UIEventListener.Get(onDragObj.gameObject).onDragEnd += OnDragEnd;
        }

        // Each branch shows only the panel for its mode and hides the other two.
        if (Type == eType.CardDetail)
        {
            CharacterDetailObjs.gameObject.SetActive(false);
            FourPlusOneDetailObjs.gameObject.SetActive(false);
            _cardView.gameObject.SetActive(true);
            _cardView.Initialize();
        }
        else if (Type == eType.CharacterDetail)
        {
            _cardView.gameObject.SetActive(false);
            CharacterDetailObjs.gameObject.SetActive(true);
            FourPlusOneDetailObjs.gameObject.SetActive(false);
            InitializeCharacterView();
            // 初期化
        }
        else if (Type == eType.FourPlusOne)
        {
            CharacterDetailObjs.gameObject.SetActive(false);
            _cardView.gameObject.SetActive(false);
            FourPlusOneDetailObjs.gameObject.SetActive(true);
            // The gallery starts on picture 0, with only the first selection marker active.
            m_SelectCharacterIndex = 0;
            for (int i = 0; i < FourPlusOneSelectObjs.objs.Count; i++)
            {
                FourPlusOneSelectObjs.objs[i].SetActive(false);
            }
            FourPlusOneSelectObjs.objs[m_SelectCharacterIndex].SetActive(true);

            if (fourPlusOneTextureList == null)
            {
                fourPlusOneTextureList = new List<Texture>();

                for (int i = 0; i < FourPlusOneTexturePath.Length; i++)
                {
                    Texture fourPlusOneTexture = Resources.Load<Texture>(loadPrefix + FourPlusOneTexturePath[i]);
                    fourPlusOneTextureList.Add(fourPlusOneTexture);
                }

            }

            // If no gallery paths were listed, the picture slot keeps whatever texture it already
            // has.
            if (fourPlusOneTextureList.Count > 0)
            {
                FourPlusOneDetailObjs.textures[0].mainTexture = fourPlusOneTextureList[0];
            }
        }


        // When UIManager.IsIphoneX is set, the child named "Bg" is scaled up by 1.31, if it
        // exists.
        if (UIManager.IsIphoneX)
        {
            var bgTransform = base.transform.Find("Bg");
            if (bgTransform != null)
            {
                bgTransform.localScale = Vector3.one * 1.31f;
            }
        }
    }

    /// <summary>
    /// dir is the drag delta for this event. A delta of +70 or more pages left, and −70 or less
    /// pages right. Smaller moves are ignored, and so are moves made while either view is
    /// animating.
    /// </summary>
    void OnDrag(GameObject g, Vector2 dir)
    {
        if (!_canFlick)
        {
            return;
        }
        if (_isAnimatingNowCharacterView || _cardView.IsAnimatingNow)
        {
            return;
        }

        if (dir.x >= 70)
        {
            ChangeInfoView(eSide.Left);
            _canFlick = false;
        }
        else if (dir.x <= -70)
        {
            ChangeInfoView(eSide.Right);
            _canFlick = false;
        }
    }

    void OnDragEnd(GameObject go)
    {
        _canFlick = true;
    }
    /// <summary>
    /// Selects class 1, builds each class's portrait and name once, then shows class 1. The
    /// selection is reset even when the dictionary already exists.
    /// </summary>
    private void InitializeCharacterView()
    {
        m_SelectCharacterIndex = CHARACTER_ID_START;

        IList<int> listClassID = new List<int>();
        for (int i = CHARACTER_ID_START; i < CHARACTER_MAX; i++)
        {
            listClassID.Add(i);
        }

        if (m_DicPack == null)
        {
            m_DicPack = new Dictionary<int, ClassPack>();
            foreach (var nID in listClassID)
            {
                var pack = new ClassPack();
                pack.ID = nID;
                pack.Detail = null;
                m_DicPack.Add(nID, pack);
            }

            foreach (var pair in m_DicPack)
            {
                var pack = pair.Value;
                var detail = new ClassDetail();
                detail.TextureBase = null;
                detail.strName = null;

                int iClassId = pair.Key;

                // The texture table is 0-based, so class ID 5 reads CharacterTexturePath[4].
                string textureName = CharacterTexturePath[iClassId - 1];

                if (!Certification.IsBanshuOpen)
                {
                    if (textureName == PREFIX_FILE_TARGET)
                    {
                        textureName += "_0";
                    }
                }

                detail.TextureBase = Resources.Load<Texture>(loadPrefix + textureName);
                detail.strName = getTextCharacterName(iClassId);

                pack.Detail = detail;
            }
        }
        SetCharacterDisp(m_DicPack[CHARACTER_ID_START]);

    }

    /// <summary>
    /// Download bytes completed plus load tasks completed. For this class, lodingAnimation later
    /// replaces the ratio it yields with NtCaculateDownloadRate.GetTotalDownloadPercent.
    /// </summary>
    protected override float CalculateProgress()
    {
        return Toolbox.ResourcesManager.GetDownloadCompletedSize() + Toolbox.ResourcesManager.GetLoadingCompleted();
    }
    public override void fadeOutLoading()
    {
        base.fadeOutLoading();
        _cardView.FadeOutLoading();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Paging requests are ignored while UIManager reports an open dialog, so drags and buttons
    /// behind a dialog have no effect.
    /// </summary>
    private void ChangeInfoView(eSide side)
    {
        if (UIManager.GetInstance().isOpenDialog())
        {
            return;
        }

        switch (Type)
        {
            case eType.CardDetail:
                ChangeCardView(side);
                break;
            case eType.CharacterDetail:
                ChangeCharacterView(side);
                break;
            case eType.FourPlusOne:
                bool isRight = side == eSide.Right;
                // The gallery switch runs as a coroutine, like the character switch.
                this.StartCoroutine(ChangeFourPlusAnm(isRight));
                break;
        }
    }

    private void ChangeCardView(eSide side)
    {
        if (side == eSide.Left)
        {
            _cardView.Prev();
        }
        else if (side == eSide.Right)
        {
            _cardView.Next();
        }
    }
    private void ChangeCharacterView(eSide side)
    {
        bool isRight = side == eSide.Right;
        this.StartCoroutine(ChangeCharacterAnm(isRight));
    }
    /// <summary>
    /// Moves the selection one class with wrap-around, shows the new class at once, then slides the
    /// portrait in and fades the labels in over CHARACTER_TWEEN_TIME. Drags are blocked until the
    /// wait loop ends.
    /// </summary>
    private IEnumerator ChangeCharacterAnm(bool isRight = true)
    {

        _isAnimatingNowCharacterView = true;


        float time = 0.0f;

        // 配列をスライド ここから
        if (!isRight)
        {
            // Wrap-around in both directions: going left from 1 gives 8, going right from 8 gives
            // 1.
            if (m_SelectCharacterIndex > CHARACTER_ID_START)
            {
                m_SelectCharacterIndex--;
            }
            else
            {
                m_SelectCharacterIndex = CHARACTER_ID_END;
            }
        }
        else
        {
            if (m_SelectCharacterIndex < CHARACTER_ID_END)
            {
                m_SelectCharacterIndex++;
            }
            else
            {
                m_SelectCharacterIndex = CHARACTER_ID_START;
            }
        }
        // 配列をスライド ここまで


        // 評価選択時にぱっと表示を変える ここから

        var pack = m_DicPack[m_SelectCharacterIndex];

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);

        SetCharacterDisp(pack);

        // 評価選択時にぱっと表示を変える ここまで

        // スライドアニメーション ここから

        TweenPosition tweenPosCloseUpTexture = TweenPosCloseUpTexture;

        // 前後双方向アニメのための始点・終点の取得
        if (isRight)
        {
            tweenPosCloseUpTexture.from = m_CharacterRightFromPos;
        }
        else
        {
            tweenPosCloseUpTexture.from = m_CharacterLeftFromPos;
        }

        tweenPosCloseUpTexture.to = m_CharacterDefaultPos;
        tweenPosCloseUpTexture.duration = CHARACTER_TWEEN_TIME;
        // ResetToBeginning makes the tween restart from its from value even if it is still running
        // from an earlier switch.
        tweenPosCloseUpTexture.ResetToBeginning();
        tweenPosCloseUpTexture.PlayForward();

        // キャラ名・キャラ説明の演出


        TweenAlpha tweenAlphaName = TweenAlphaName;

        tweenAlphaName.from = 0f;
        tweenAlphaName.to = 1f;
        tweenAlphaName.duration = CHARACTER_TWEEN_TIME;
        tweenAlphaName.ResetToBeginning();
        tweenAlphaName.PlayForward();


        TweenAlpha tweenAlphaDescription = TweenAlphaDescription;

        tweenAlphaDescription.from = 0f;
        tweenAlphaDescription.to = 1f;
        tweenAlphaDescription.duration = CHARACTER_TWEEN_TIME;
        tweenAlphaDescription.ResetToBeginning();
        tweenAlphaDescription.PlayForward();

        // スライドアニメーション ここまで
        StartCoroutine(assetSetting());

        // The loop runs at least one frame and ends once the summed frame time reaches 0.1 s;
        // until then OnDrag rejects new flicks.
        do
        {
            yield return null;
            time += Time.deltaTime;
        } while (time < CHARACTER_TWEEN_TIME);

        _isAnimatingNowCharacterView = false;
    }


    /// <summary>
    /// Expects m_SelectCharacterIndex to already hold the class shown by in_Pack: the circle
    /// marker, the portrait and the description follow the index, while the name follows the pack.
    /// </summary>
    private void SetCharacterDisp(ClassPack in_Pack)
    {

        for (int i = 0; i < CharacterSelectCircle.objs.Count; i++)
        {
            CharacterSelectCircle.objs[i].SetActive(false);
        }
        // The circles are 0-based, so class ID 1 lights circle 0 and class ID 8 lights circle 7.
        CharacterSelectCircle.objs[m_SelectCharacterIndex-1].SetActive(true);

        CharacterDetailObjs.textures[(int)eCharacterObjsIndex.Character].mainTexture = in_Pack.Detail.TextureBase;

        LabelClassName.text = in_Pack.Detail.strName;

        LabelClassDesc.SetWrapText(getTextClassDescription(m_SelectCharacterIndex));
    }

    private void CursorButtonClickFromFourPlusOnDetail(bool isRight)
    {
        this.StartCoroutine(ChangeFourPlusAnm(isRight));
    }
    /// <summary>
    /// Gallery counterpart of ChangeCharacterAnm. Indices wrap over 0 to 4, so right from 4 gives 0
    /// and left from 0 gives 4. The picture starts 200 units to the side and slides to
    /// m_FourPlusOneDefaultPos.
    /// </summary>
    private IEnumerator ChangeFourPlusAnm(bool isRight = true)
    {
        float time = 0.0f;

        // 配列をスライド ここから

        int characterIdEndTemp = FourPlusOneTexturePath.Length - 1;
        int characterIdStartTemp = 0;
        if (!isRight)
        {
            if (m_SelectCharacterIndex > characterIdStartTemp)
            {
                m_SelectCharacterIndex--;
            }
            else
            {
                m_SelectCharacterIndex = characterIdEndTemp;
            }
        }
        else
        {
            if (m_SelectCharacterIndex < characterIdEndTemp)
            {
                m_SelectCharacterIndex++;
            }
            else
            {
                m_SelectCharacterIndex = characterIdStartTemp;
            }
        }
        // 配列をスライド ここまで


        // 評価選択時にぱっと表示を変える ここから
        FourPlusOneDetailObjs.textures[0].mainTexture = fourPlusOneTextureList[m_SelectCharacterIndex];

        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);

        // 評価選択時にぱっと表示を変える ここまで

        // スライドアニメーション ここから

        TweenPosition tweenPosCloseUpTexture = TweenFourPlusOnPosTexture;

        if (isRight)
        {
            tweenPosCloseUpTexture.from = m_FourPlusOneRightFromPos;
        }
        else
        {
            tweenPosCloseUpTexture.from = m_FourPlusOneLeftFromPos;
        }

        tweenPosCloseUpTexture.to = m_FourPlusOneDefaultPos;
        tweenPosCloseUpTexture.duration = CHARACTER_TWEEN_TIME;
        tweenPosCloseUpTexture.ResetToBeginning();
        tweenPosCloseUpTexture.PlayForward();

        for (int i = 0; i < FourPlusOneSelectObjs.objs.Count; i++)
        {
            FourPlusOneSelectObjs.objs[i].SetActive(false);
        }
        // Only the marker at the new index stays active; all the others are switched off just
        // before.
        FourPlusOneSelectObjs.objs[m_SelectCharacterIndex].SetActive(true);
        StartCoroutine(assetSetting());

        do
        {
            yield return null;
            time += Time.deltaTime;
        } while (time < CHARACTER_TWEEN_TIME);

        _isAnimatingNowCharacterView = false;
    }

    /// <summary>
    /// Class IDs 1 to 7 map to Load_0010 through Load_0016 and class 8 maps to Load_0018; any other
    /// ID returns null.
    /// </summary>
    private string getTextClassDescription(int classID)
    {
        var systemText = Data.SystemText;
        switch (classID)
        {
            case 1:
                return systemText.Get("Load_0010");
            case 2:
                return systemText.Get("Load_0011");
            case 3:
                return systemText.Get("Load_0012");
            case 4:
                return systemText.Get("Load_0013");
            case 5:
                return systemText.Get("Load_0014");
            case 6:
                return systemText.Get("Load_0015");
            case 7:
                return systemText.Get("Load_0016");
            case 8:
                return systemText.Get("Load_0018");

            default:
                return null;
        }


    }
    /// <summary>
    /// Class IDs 1 to 7 map to Load_0003 through Load_0009 and class 8 maps to Load_0017; any other
    /// ID returns null.
    /// </summary>
    private string getTextCharacterName(int classID)
    {
        var systemText = Data.SystemText;
        switch (classID)
        {
            case 1:
                return systemText.Get("Load_0003");
            case 2:
                return systemText.Get("Load_0004");
            case 3:
                return systemText.Get("Load_0005");
            case 4:
                return systemText.Get("Load_0006");
            case 5:
                return systemText.Get("Load_0007");
            case 6:
                return systemText.Get("Load_0008");
            case 7:
                return systemText.Get("Load_0009");
            case 8:
                return systemText.Get("Load_0017");

            default:
                return null;
        }


    }




}

/// <summary>
/// Runs the shared progress loop: lodingAnimation starts from OnEnable and is stopped in OnDisable.
/// Subclasses supply the completed amount through CalculateProgress.
/// </summary>
public class LoadingBase : UIBase
{
    [SerializeField]
    private GameObject mainObj;
    [SerializeField]
    private UILabel ParLabel;
    [SerializeField]
    private Wizard.UIGauge LoadingBar;
    [SerializeField]
    protected UILabel LoadTitleLabel;
    [SerializeField]
    protected UILabel LoadTextLabel;
    [SerializeField]
    private UITexture BGTexture;
    /// <summary>
    /// Progress fraction written on every loop tick; shown on the percent label and the gauge.
    /// </summary>
    public float CurrentProgress
    {
        get;private set;
    }
    /// <summary>
    /// When true, the denominator is loadAssetsMaxNum from setMaxAssetsNum instead of the resource
    /// manager's reported maxima.
    /// </summary>
    public bool MaximumValueFixedMode { get; set; }
    private string comment = ""; // 表示する文字列
    /// <summary>
    /// Dot counter for the comment; cycles 0 to 3 so the text gains one to three dots and then
    /// starts again.
    /// </summary>
    private int loadIndex;
    private Coroutine coroutine;
    protected bool isLabelUpdate = true;
    private float loadAssetsMaxNum;
    /// <summary>
    /// While set, each tick swaps the comment and the percent label depending on whether progress
    /// has reached 1; OnDisable clears it.
    /// </summary>
    public bool IsOpponentWait = false;

    /// <summary>
    /// Hides the double-bar group until the first progress tick and wires the notice button to open
    /// the information page in a web view.
    /// </summary>
    private void Awake()
    {
        MaximumValueFixedMode = false;
        CurrentProgress = 0;

        if (mDoubleLoadingObj)
        {
            mDoubleLoadingObj.SetActive(false);
        }
        if (mBtnNotice)
        {
            EventDelegate.Set(mBtnNotice.onClick, OnClickNotice);
        }
    }
    private void OnClickNotice() {
        string url = Cute.CustomPreference.GetInformationUrl();
        UIManager.GetInstance().WebViewHelper.OpenWebViewZenvalor(url, Data.SystemText.Get("Common_0036"));
    }

    /// <summary>
    /// The explicit OnEnable call is harmless when the loop already runs, because OnEnable only
    /// starts a coroutine while none is stored.
    /// </summary>
    protected virtual void Start()
    {
        if (LoadTextLabel)
        {
            comment = Wizard.Data.SystemText.Get("System_0001");
        }
        if (ParLabel)
        {
            ParLabel.text = "0％";
        }
        if (mainObj)
        {
            mainObj.SetActive(false);
            mainObj.GetComponent<UIAnchor>().uiCamera = UIManager.GetInstance().UIRootLoadingCamera;
        }
        OnEnable();
    }

    public virtual void fadeOutLoading()
    {
    }
    /// <summary>
    /// Closes any open web view dialog before destroying the screen, so the dialog does not outlive
    /// it.
    /// </summary>
    public void closeLoading()
    {
        if (gameObject != null)
        {
            UIManager.GetInstance().WebViewHelper.CloseWebViewDialog(false);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// 開始
    /// </summary>
    private void OnEnable()
    {
        if (coroutine == null)
        {
            // ローディング
            setParLabelActive(true);
            coroutine = StartCoroutine(lodingAnimation());
        }
    }

    /// <summary>
    /// 終了
    /// </summary>
    private void OnDisable()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
        IsOpponentWait = false;
    }

    /// <summary>
    /// ローディングのタスク総数設定(アセットバンドルでダウンロード、パース処理とかを非同期で複数タスク実行するとき、終わるまで補正値を出せないので指定)
    /// </summary>
    /// <param name="num"></param>
    public void setMaxAssetsNum(bool enable, float num)
    {
        MaximumValueFixedMode = enable;
        loadAssetsMaxNum = num;
    }

    /// <summary>
    /// ローディング文章設定
    /// </summary>
    /// <param name="comment"></param>
    public void setLoadingComment(string comment)
    {
        this.comment = comment;
    }

    /// <summary>
    /// パーセントラベルの表示切替
    /// </summary>
    /// <param name="isactive"></param>
    public void setParLabelActive(bool isactive)
    {
        if (ParLabel && ParLabel.gameObject.activeSelf != isactive)
        {
            ParLabel.gameObject.SetActive(isactive);
        }
    }

    /// <summary>
    /// 読み込み中UIのアニメーション
    /// </summary>
    /// <returns></returns>
    public IEnumerator lodingAnimation()
    {
        if (mainObj)
        {
            mainObj.SetActive(false);
        }
        var waitTime = new WaitForSeconds(0.05f);
        // Runs until the coroutine is stopped; each pass recomputes progress, redraws the labels
        // and bars, then waits 0.05 s.
        while (true)
        {
            float maxValue = 0;
            if (MaximumValueFixedMode)
            {
                maxValue = loadAssetsMaxNum;
            }
            else
            {
                maxValue = Toolbox.ResourcesManager.GetDownloadMaxSize() + Toolbox.ResourcesManager.GetLoadingMax();
            }
            float currentValue = CalculateProgress();
            // A zero maximum gives 0 instead of dividing by zero, and ratios above 1 are capped.
            // For example, 30 of 120 gives 0.25.
            CurrentProgress = maxValue == 0 ? 0 : currentValue / maxValue;
            if (CurrentProgress > 1)
            {
                CurrentProgress = 1;
            }

            // The later assignments override the computed ratio in order: the download screen
            // takes NtCaculateDownloadRate's total percent, and a positive recovery progress value
            // wins over both.
            if (this is LoadingDownLoad)
            {
                CurrentProgress = NtCaculateDownloadRate.GetTotalDownloadPercent();
            }
            if (OCFastCompetitionManager.GetInstance().watchRecoveryProgress > 0)
            {
                CurrentProgress = OCFastCompetitionManager.GetInstance().watchRecoveryProgress;
            }


            if (ParLabel)
            {
                // Shown with one decimal place, so 0.4567 displays as "45.7%".
                ParLabel.text = string.Format("{0:f1}%", CurrentProgress * 100.0f);
            }
            if (LoadingBar)
            {
                LoadingBar.Value = CurrentProgress;
            }

            string str = "";
            for (int i = 0; i < this.loadIndex; ++i)
            {
                str += ".";
            }

            // When the text table is not ready yet, the tick waits one extra frame and then
            // carries on with the rest of the pass.
            if (Data.SystemText == null)
            {
                yield return 0;
            }
            if (isLabelUpdate)
            {
                if (LoadTextLabel)
                {
                    LoadTextLabel.text = comment + str;
                }
            }

            this.loadIndex++;
            if (this.loadIndex >= 4)
            {
                this.loadIndex = 0;
            }

            UpdateTotalFiles();
            UpdateSingleFileProgess();

            yield return waitTime;
            // mainObj is kept hidden until the first 0.05 s wait has passed, then shown with its
            // anchor enabled.
            if (mainObj)
            {
                if (!mainObj.activeSelf)
                {
                    mainObj.SetActive(true);
                    mainObj.GetComponent<UIAnchor>().enabled = true;
                }
            }
            if (IsOpponentWait)
            {
                if (CurrentProgress >= 1)
                {
                    setLoadingComment(Wizard.Data.SystemText.Get("Battle_0408"));
                    setParLabelActive(false);
                }
                else
                {
                    setLoadingComment(Wizard.Data.SystemText.Get("System_0001"));
                    setParLabelActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Default completed amount: load tasks only, paired with the non-fixed maximum that also
    /// counts downloads.
    /// </summary>
    protected virtual float CalculateProgress()
    {
        return Toolbox.ResourcesManager.GetLoadingCompleted();
    }

    /////////////////////////////////////下面是常规处理时候的更新/////////////////////////////////////////
    /// <summary>
    /// 这里是更新总下载进度的
    /// </summary>
    private void UpdateTotalFiles()
    {
        if (mDoubleLoadingObj)
        {
            mDoubleLoadingObj.SetActive(true);
        }
        float maxValue = 0;
        if (MaximumValueFixedMode)
        {
            maxValue = loadAssetsMaxNum;
        }
        else
        {
            maxValue = Toolbox.ResourcesManager.GetDownLoadMax() + Toolbox.ResourcesManager.GetLoadingMax();
        }
        float currentValue = Toolbox.ResourcesManager.GetDownLoadCompleted() + Toolbox.ResourcesManager.GetLoadingCompleted();
        float percentv = maxValue == 0 ? 0 : currentValue / maxValue;
        if (mTotalLoadingBar)
        {
            percentv = NtCaculateDownloadRate.GetTotalDownloadPercent();
            // Above 1 the total is capped, per-file updates are turned off and the single bar is
            // filled.
            if (percentv > 1)
            {
                percentv = 1;
                NtCaculateDownloadRate.SetUpdateFileProgressFlag(false);
                if (mSingleLoadingBar)
                {
                    mSingleLoadingBar.value = 1;
                }
            }
            mTotalLoadingBar.value = percentv;
        }
        if (mTotalFileUILabel)
        {
            mTotalFileUILabel.text = NtCaculateDownloadRate.GetTotalBytesStr();
        }
    }

    /// <summary>
    /// 这里是获取随机的数值 0.001-0.04 之间
    /// </summary>
    /// <returns></returns>
    private float GetRandomRate()
    {
        // Random.Range with float bounds returns a value between the two bounds, inclusive.
        return Random.Range(0.001f, 0.04f);
    }


    private float curSimulatorProgress;
    /// <summary>
    /// 这里是获取进度条需要的样子的数值
    /// 当前进度条需要增加的数值
    /// </summary>
    /// <returns></returns>
    private float GetProgress()
    {
        curSimulatorProgress += GetRandomRate();
        float rate = NtCaculateDownloadRate.GetDownloadRate() / 1024f;

        if (curSimulatorProgress >= 1.0f)
        {
            curSimulatorProgress = 0;
        }

        return curSimulatorProgress;
    }

    /// <summary>
    /// 这里是更新单个文件进度的
    /// </summary>
    /// 
    private void UpdateSingleFileProgess()
    {
        if (NtCaculateDownloadRate.GetFileProgressFlag())
        {
            if (mDoubleLoadingObj)
            {
                mDoubleLoadingObj.SetActive(true);
            }

            if (mSingleFileUILabel && mSingleLoadingBar)
            {
                if (TelreVan.TelreVanMgr.GetInstance().mCurDownloadState == TelreVan.DownloadConst.TelreVanStat.CheckingUpdate)
                {
                    mSingleFileUILabel.text = Data.SystemText.Get("TelreVan_201");
                    mSingleLoadingBar.value = 0;
                }
                else if (TelreVan.TelreVanMgr.GetInstance().mCurDownloadState == TelreVan.DownloadConst.TelreVanStat.Unziping)
                {
                    float percent = NtCaculateDownloadRate.GetSingleBarProgress();
                    // The unzip percent is formatted with "00", so 7.4 displays as "07" and the
                    // bar gets 0.074.
                    mSingleFileUILabel.text = Data.SystemText.Get("TelreVan_102") + "(" + percent.ToString("00") + "%)";
                    mSingleLoadingBar.value = percent / 100.0f;
                }
                else if (TelreVan.TelreVanMgr.GetInstance().mCurDownloadState == TelreVan.DownloadConst.TelreVanStat.DownloadingZip)
                {
                    float rate = NtCaculateDownloadRate.GetDownloadRate();
                    mSingleFileUILabel.text = rate.ToString() + " KB/S";
                    float percent = NtCaculateDownloadRate.GetSingleBarProgress();
                    mSingleLoadingBar.value = percent / 100.0f;
                }
                else if (TelreVan.TelreVanMgr.GetInstance().mCurDownloadState == TelreVan.DownloadConst.TelreVanStat.Finishing)
                {
                    //当是结束的时候
                    NtCaculateDownloadRate.SetDirtyFlag(false);
                    NtCaculateDownloadRate.SetUpdateFileProgressFlag(false);
                    mSingleFileUILabel.text = "";
                    mSingleLoadingBar.value = 1;
                    if (mTotalLoadingBar)
                    {
                        mTotalLoadingBar.value = 1;
                    }
                }
                else
                {
                    // For any other state the bar shows the fake looping value from GetProgress,
                    // clamped to 0..1, beside the real download rate.
                    float percentv = GetProgress();
                    percentv = percentv > 1 ? 1 : percentv;
                    percentv = percentv < 0 ? 0 : percentv;
                    mSingleLoadingBar.value = percentv;
                    float rate = NtCaculateDownloadRate.GetDownloadRate();
                    mSingleFileUILabel.text = rate.ToString() + " KB/S";
                }
            }
        }

    }


    /// <summary>
    /// Fills the single bar the rest of the way in 0.01 s steps. The step size depends on where the
    /// bar starts: below 0.3 it is 0.2, below 0.7 it is 0.1, otherwise 0.01, so a start of 0.5
    /// needs about five steps.
    /// </summary>
    private IEnumerator OnProcessFinished()
    {
        float percentv = mSingleLoadingBar.value;
        float step = 0.01f;
        if (percentv < 0.3f)
        {
            step = 0.2f;

        }
        else if (percentv < 0.7f)
        {
            step = 0.1f;
        }
        while (true && percentv < 1)
        {
            yield return new WaitForSeconds(0.01f);
            if (mSingleLoadingBar)
            {
                percentv = mSingleLoadingBar.value + step;
                mSingleLoadingBar.value = percentv;
            }

            // The loop also ends if the bar has been destroyed, so it never touches a missing
            // object.
            if (!mSingleLoadingBar || mSingleLoadingBar.value >= 1)
            {
                break;
            }
        }
        yield return null;
    }



    [SerializeField] private GameObject mDoubleLoadingObj;
    [SerializeField] private UIProgressBar mTotalLoadingBar;
    [SerializeField] private UIProgressBar mSingleLoadingBar;
    [SerializeField] private UILabel mTotalFileUILabel;
    [SerializeField] private UILabel mSingleFileUILabel;
    [SerializeField] private UIButton mBtnNotice;
}
