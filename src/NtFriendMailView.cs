/*
 * Runs the one-to-one friend chat screen. It shows the chat history with a friend, sends text and
 * emotion stamps, lets the player browse owned stamps and buy new ones through the exchange, and
 * shows the chat skin's Spine character. ShowFriendMailView sets the friend and calls Refresh,
 * which queues asset paths, lays out the messages and builds the Spine figure once loading ends;
 * Hide and onClose undo the screen state and release assets. The message list recycles a pool of
 * at least fifteen items, moving the top or bottom item to the other end as the scroll panel
 * moves. Finished loads append their paths to LoadedList, and one shared filter widget serves both
 * stamp panels, with currentFilterType telling OnValidateFilter which list to rebuild.
 */
using UnityEngine;

using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Zenvalor;
using static Cute.Toolbox;
using Wizard;
using Wizard.RoomMatch;
using Wizard.UIFriend;
using Spine.Unity;

/// <summary>
/// Derives from UIBase and overrides its onFirstStart, onOpen and onClose hooks, while
/// ShowFriendMailView and Hide switch the GameObject on and off directly.
/// </summary>
public class NtFriendMailView : UIBase
{
    // The master tables and the load data of Wizard.Data, by the names the view uses
    private static Master Master { get { return Data.Master; } }
    private static Load Load { get { return Data.Load; } }

    /// <summary>
    /// Chooses which list the shared emotionFilter edits. ShowFilterPanel and OnValidateFilter act
    /// only on OwnEmotion and ProductEmotion, so with Skin or None a filter confirmation rebuilds
    /// nothing.
    /// </summary>
    public enum FilterType
    {
        OwnEmotion,
        Skin,
        ProductEmotion,
        None
    }

    /// <summary>
    /// Job bitmask for owned stamps: bit (1 &lt;&lt; stamp_job_id) keeps that job, and the exact
    /// value 1 means no filtering. ShowEmotionPanel resets it to 1 on every opening.
    /// </summary>
    private int emotionFilterFlag = 1;

    /// <summary>
    /// Same bitmask rule for the purchasable product list; ShowProductEmotionPanel resets it to 1.
    /// </summary>
    private int emotionProductFlag = 1;

    /// <summary>
    /// Set by ShowFilterPanel and read by OnValidateFilter; it starts as None, so a confirmation
    /// before any filter panel was opened changes nothing.
    /// </summary>
    private FilterType currentFilterType = FilterType.None;

    /// <summary>
    /// Holds the Spine character and its mask sprite; LoadSpine parents both here and moves this
    /// panel to the FrontUI layer.
    /// </summary>
    [SerializeField]
    private GameObject topLeftPanel;

    [SerializeField]
    private UILabel lblSendMessage;

    [SerializeField]
    private UILabel lblSendMessageTarget;

    [SerializeField]
    private UITexture texEmblem;

    [SerializeField]
    private UITexture texRank;

    [SerializeField]
    private UITexture texDegree;

    [SerializeField]
    private UILabel lblOpponentSkinInfo;

    [SerializeField]
    private GameObject rightPanel;

    [SerializeField]
    private UIInput inpInput;

    [SerializeField]
    private GameObject btnEmotion;

    [SerializeField]
    private GameObject btnSendMessage;

    [SerializeField]
    private GameObject btnInvite;

    [SerializeField]
    private UILabel lblMessage;

    [SerializeField]
    private GameObject btnExit;

    [SerializeField]
    private UILabel lblBottomSendNotice;

    [SerializeField]
    private UILabel lblMessageTopNotice;

    [SerializeField]
    private UILabel lblCenterNotice;

    /// <summary>
    /// Awake takes every child of this object as a pooled NtFriendMailData, and the first child
    /// becomes the template for clones.
    /// </summary>
    [SerializeField]
    private GameObject msgParent;

    /// <summary>
    /// Awake caches its UIPanel in scrollPanel, and that panel's clip offset and view size drive
    /// the recycle checks.
    /// </summary>
    [SerializeField]
    private UIScrollView scrollView;

    [SerializeField]
    private UIScrollBar scrollBar;

    [SerializeField]
    private GameObject emotionPanel;

    /// <summary>
    /// Clicking this mask closes the stamp panel through OnExitEmotionClick.
    /// </summary>
    [SerializeField]
    private GameObject colliderMask;

    [SerializeField]
    private GameObject btnLeftNavigator;

    [SerializeField]
    private GameObject btnRightNavigator;

    [SerializeField]
    private GameObject btnEmotionFilter;

    [SerializeField]
    private GameObject btnMoreEmotion;

    [SerializeField]
    private UIScrollView scrvEmotion;

    [SerializeField]
    private UIScrollBar scrbEmotion;

    /// <summary>
    /// Template stamp cell; it becomes slot 0 of emotionComponentList and Awake clones it until
    /// there are twelve slots.
    /// </summary>
    [SerializeField]
    private NtEmotionItem baseEmotion;

    [SerializeField]
    private UILabel lblPage;

    /// <summary>
    /// The three cooldown masks share one fill amount, which Update drains from 1 to 0 over the
    /// cooldown interval.
    /// </summary>
    [SerializeField]
    private UISprite sprEmotionMask;

    [SerializeField]
    private UISprite sprSendMask;

    [SerializeField]
    private UISprite sprInviteMask;

    [SerializeField]
    private UILabel lblNoEmotion;

    /// <summary>
    /// One filter widget for both the owned and the product lists; its OnValidate event is
    /// subscribed in ShowFriendMailView and removed in Hide and onClose.
    /// </summary>
    [SerializeField]
    private NtEmotionJobFilter emotionFilter;

    [SerializeField]
    private GameObject emotionProductPanel;

    [SerializeField]
    private UILabel lblProductTitle;

    [SerializeField]
    private GameObject btnExitProduct;

    [SerializeField]
    private GameObject btnProductFilter;

    /// <summary>
    /// Template product cell, slot 0 of emotionProductComponentsList, cloned up to twelve slots in
    /// Awake.
    /// </summary>
    [SerializeField]
    private NtEmotionProductItem baseProduct;

    [SerializeField]
    private GameObject btnProductLeftNavigator;

    [SerializeField]
    private GameObject btnProductRightNavigator;

    [SerializeField]
    private UIScrollView scrvProductEmotion;

    [SerializeField]
    private UIScrollBar scrbProductEmotion;

    [SerializeField]
    private GameObject MailReceive;

    /// <summary>
    /// Prefab carrying a TradeSelectBuyNumPopup, which CreateClassExchangeDialog instantiates
    /// inside the purchase dialog.
    /// </summary>
    [SerializeField]
    private GameObject _PrefabDialogSelectBuyMeans;

    [SerializeField]
    private GameObject btnBuyEmotion;

    [SerializeField]
    private UILabel lblNoProduct;

    [SerializeField]
    private GameObject haveToObj;

    [SerializeField]
    private UITexture texCurrency;

    [SerializeField]
    private UILabel lblProductPrice;

    [SerializeField]
    private UILabel lblNoTextNotice;

    /// <summary>
    /// Clicking copies the friend's viewer id to the clipboard, at most once per
    /// SEND_MESSAGE_INTERVAL seconds.
    /// </summary>
    [SerializeField]
    private GameObject copyViewIdObj;

    /// <summary>
    /// friendParent is the owning Friend screen, which is told to show its own UI again on exit.
    /// currentFriend is the friend being chatted with; Refresh, SendMail and the cooldown read it,
    /// so ShowFriendMailView sets it before calling Refresh.
    /// </summary>
    private Friend   friendParent     = null;
    private Friend.PlayerData currentFriend;

    /// <summary>
    /// Asset paths whose async loads in this view have finished, appended by their callbacks.
    /// SetPlayerImage polls it, item setters receive it, the stamp and product panels remove their
    /// own paths from it again, and LoadClear releases the group on close.
    /// </summary>
    protected List<string>     LoadedList       = new List<string>();

    /// <summary>
    /// Paths that Refresh asks to load. An entry is added only when absent and the list is not
    /// emptied in this class, so it keeps every friend and emotion path seen while the view lives.
    /// </summary>
    private List<string>    Paths            = new List<string>();

    /// <summary>
    /// Awake points this at the newest instance, giving other code a static handle to the view.
    /// </summary>
    public static NtFriendMailView instance = null;
    
    /// <summary>
    /// Minimum gap between sends, in real seconds. It is also the copy-id lock and the cooldown
    /// mask length while the same friend is still shown.
    /// </summary>
    private readonly float SEND_MESSAGE_INTERVAL = 5f;

    /// <summary>
    /// Cooldown mask length once the shown friend differs from the one last messaged.
    /// </summary>
    private readonly float SEND_MESSAGE_INTERVAL_OTHER = 10f;
    
    /// <summary>
    /// True while Final runs LoadClear after the view closes.
    /// </summary>
    private bool m_isFinalizing = false;

    /// <summary>
    /// Real time at which the last send request completed; OnSendMessageClick ignores clicks within
    /// SEND_MESSAGE_INTERVAL of it.
    /// </summary>
    private float lastSendTime = 0f;

    /// <summary>
    /// Viewer id of the friend the cooldown started for; Update compares it with currentFriend to
    /// pick the interval.
    /// </summary>
    private int lastEntryViewID = 0;

    private UIPanel scrollPanel;

    /// <summary>
    /// 发送文字上限
    /// </summary>
    private const int MAX_SEND_LENGTH = 50;

    #region MEMBER

    /// <summary>
    /// Real time the current cooldown began; Update measures the remaining time from it.
    /// </summary>
    private float startTime = 0f;

    /// <summary>
    /// While true, Update drains the masks; StartSendCooldown sets it and Update clears it when the
    /// time runs out.
    /// </summary>
    private bool enableCooldown = false;

    #endregion

    #region EMOTION
    
    /// <summary>
    /// Twelve cells per page in both panels, two rows of six for owned stamps; the page counts use
    /// ceiling division by this value.
    /// </summary>
    private const int EMOTION_ITEM_PER_PAGE = 12;
    
    private const int EMOTION_ITEM_PER_LINE = 6;
    
    private const int EMOTION_X_OFFSET = 160;
    
    private const int EMOTION_Y_OFFSET = 100;

    /// <summary>
    /// Page count of ownEmotionData, set by InitEmotionPanel; it is zero when the list is empty.
    /// </summary>
    private int maxPage = 1;
    
    private int currentEmotionPageIndex = 0;
    
    /// <summary>
    /// Small-size stamp paths loaded for the open panel, released again by Co_RemoveEmotionAsset.
    /// </summary>
    private List<string> emotionResourcePaths = new List<string>();
    
    /// <summary>
    /// Owned stamps that pass the job filter, rebuilt by UpdateEmotionData and shown twelve at a
    /// time.
    /// </summary>
    private List<ZenvalorEmotionData> ownEmotionData = new List<ZenvalorEmotionData>();
    
    private Dictionary<int, ZenvalorEmotionData>  emotionDics = new Dictionary<int, ZenvalorEmotionData>();
    
    /// <summary>
    /// The twelve stamp cells, reused for every page.
    /// </summary>
    private List<NtEmotionItem> emotionComponentList = new List<NtEmotionItem>();
    
    #endregion
    
    #region MESSAGE

    /// <summary>
    /// First pooled mail item, the template that CloneMailItems copies.
    /// </summary>
    private NtFriendMailData mailBaseItem;

    /// <summary>
    /// item列表
    /// </summary>
    private List<NtFriendMailData> mailList = new List<NtFriendMailData>();

    private Vector3 topPos = Vector3.zero;

    /// <summary>
    /// Where UpdateMessageInfo places the next message; each placed item lowers it by its height
    /// plus spacing.
    /// </summary>
    private Vector3 bottomPos = Vector3.zero;

    /// <summary>
    /// Minimum pool size and the most messages laid out at once; earlier or later messages come in
    /// through recycling.
    /// </summary>
    private readonly int MAX_DISPLAY_AMOUNT = 15;

    /// <summary>
    /// A swap runs only when this many or fewer active items are hidden past the edge being
    /// scrolled toward, so the pool keeps a few items ready beyond that edge.
    /// </summary>
    private readonly int OUT_THRESHOLD = 2;
    
    /// <summary>
    /// Pool positions of the first and last laid-out items, set only by UpdateMessageInfo.
    /// </summary>
    private int messageStartIndex = 0;
    
    private int messageEndIndex = 0;

    /// <summary>
    /// Index into Load.data._chatMessages of the message on the top item. SwapItem shifts it
    /// together with messageDataEndIndex, so the window always spans the same number of messages.
    /// </summary>
    private int messageDataStartIndex = 0;

    /// <summary>
    /// Index of the message on the bottom item; a forward swap needs it to be below the last
    /// message index.
    /// </summary>
    private int messageDataEndIndex = 0;

    private readonly int ITEM_HEIGHT_SPACING;

    #endregion

    #region SPINE

    /// <summary>
    /// The instantiated chat skin character. LoadSpine destroys and rebuilds it, and the stamp
    /// panel hides it while open.
    /// </summary>
    private GameObject _spineObject;

    private Transform _animationTransform;

    private Vector3 _initPosition;

    private readonly Vector3 SPINE_DEFAULT_SCALE = new Vector3(6.4f, 6.4f, 20.48f);

    private readonly Vector3 SPINE_POS = new Vector3(0f, -60f, 0f);

    /// <summary>
    /// Child looked up by name inside the spine prefab.
    /// </summary>
    private readonly string ANIMATION_TRANSFORM_NAME = "AnimationTransform";

    private readonly int SPINE_CHARA_STENCIL = 3;

    private readonly int SPINE_CHARA_SORTING_ORDER = 2;

    private readonly int SPINE_MASK_STENCIL = 3;

    private readonly int SPINE_MASK_SORTING_ORDER = 2;

    private readonly Vector3 SPINE_MASK_POSITION = new Vector3(0f, -60f, 0f);

    private readonly Vector3 SPINE_MASK_SCALE = new Vector3(48f, 48f, 10f);

    private SkeletonMecanim _skeletonMecanim;

    private Animator _animator;

    /// <summary>
    /// Unlike the character, the mask sprite is created once and kept across refreshes.
    /// </summary>
    private SpriteRenderer _maskSprite;

    private SpriteRenderer _maskOutSprite;

    /// <summary>
    /// Instantiated copies of the materials, so the stencil values set on them leave the loaded
    /// material assets untouched.
    /// </summary>
    private Material _spineMaterial;

    private Material _maskMaterial;

    #endregion

    #region PRODUCT

    /// <summary>
    /// Page count of avaiableProducts, with the same ceiling rule as maxPage.
    /// </summary>
    private int maxProductPage = 1;
    
    private int currentProductPageIndex = 0;
    
    private List<NtEmotionProductItem> emotionProductComponentsList = new List<NtEmotionProductItem>();
    
    /// <summary>
    /// Unowned emotion products that pass emotionProductFlag, built by UpdateProductEmotionData.
    /// </summary>
    private List<ExchangeInfoTask.ExchangeProduct> avaiableProducts = new List<ExchangeInfoTask.ExchangeProduct>();
    
    /// <summary>
    /// The purchase dialog; while this holds a value, CreateClassExchangeDialog opens no other.
    /// </summary>
    private DialogBase _dialogExchangeBuy = null;
    
    private readonly int PRODUCT_EMOTION_X_OFFSET = 188;
    
    private readonly int PRODUCT_EMOTION_Y_OFFSET = 85;
    
    /// <summary>
    /// Product picked on the current page; null hides the buy button and the price row.
    /// </summary>
    private ExchangeInfoTask.ExchangeProduct selectedProduct = null;

    /// <summary>
    /// Added in onFirstStart when the GameObject has none.
    /// </summary>
    private ResourceHandler _resourceHandler = null;
    
    /// <summary>
    /// Product, ticket and currency paths loaded for the product panel, released again when it
    /// exits.
    /// </summary>
    private List<string> productLoadList = new List<string>();
    
    private const int EMOTION_PRODUCT_PER_LINE = 5;

    #endregion

    #region CopyView
    
    /// <summary>
    /// Blocks repeated copy-id clicks for SEND_MESSAGE_INTERVAL seconds; Update clears it.
    /// </summary>
    private bool isInCopyColdDown = false;

    private float copyStartTime = 0f;

    #endregion

    /// <summary>
    /// Where a mail item sits against the scroll panel's visible band. CheckOutOfBoundItem returns
    /// only Upper, InPanel or Below, and GetMailComponent skips items marked Undefine.
    /// </summary>
    public enum PosInPanel
    {
        Upper,
        InPanel,
        Below,
        Undefine,
    }
    
    /// <summary>
    /// Builds the pools and wires the handlers before the first show. The stamp and product pools
    /// start from their templates and clone up to twelve each, matching the twelve slots that
    /// ShowEmotionPage and ShowProductEmotionPage index.
    /// </summary>
    void Awake()
    {
        instance = this;

        // The double cast goes through object, so it yields null if the master table is not
        // exactly a Dictionary<int, ZenvalorEmotionData>. It never throws.
        emotionDics = (object)Master.ZenvalorEmotionData as Dictionary<int, ZenvalorEmotionData>;

        // Recycling is driven by clip movement: OnPanelMove checks the bounds each time the panel
        // scrolls.
        scrollPanel = scrollView.GetComponent<UIPanel>();
        scrollPanel.onClipMove = OnPanelMove;
        scrollView.onMomentumMove = OnMsgMomentumMove;
        mailList.Clear();
        for (int i = 0; i < msgParent.transform.childCount; ++i)
        {
            Transform item = msgParent.transform.GetChild(i);
            // Pooled items stay hidden until SetMessageData shows them.
            item.gameObject.SetActive(false);
            mailList.Add(item.GetComponent<NtFriendMailData>());
        }
        // mailList[0] is the clone template, so msgParent needs at least one child; the loop then
        // pads the pool to MAX_DISPLAY_AMOUNT.
        mailBaseItem = mailList[0];

        for (int i = mailList.Count; i < MAX_DISPLAY_AMOUNT; ++i) 
        {
            CloneMailItems();
        }

        emotionComponentList.Add(baseEmotion);
        for(int i = 1; i < EMOTION_ITEM_PER_PAGE; ++i)
        {
            CloneEmotionItems();
        }

        emotionProductComponentsList.Add(baseProduct);
        for (int i = 1; i < EMOTION_ITEM_PER_PAGE; ++i)
        {
            CloneProductEmotionItems();
        }

        UIEventListener.Get(btnEmotion).onClick      = OnEmotionClick;
        UIEventListener.Get(btnSendMessage).onClick = OnSendMessageClick;
        UIEventListener.Get(btnExit).onClick        = OnExitClick;
        UIEventListener.Get(btnInvite).onClick      = OnInviteClick;
        UIEventListener.Get(colliderMask).onClick   = OnExitEmotionClick;
        UIEventListener.Get(btnLeftNavigator).onClick = OnLeftNavigatorClick;
        UIEventListener.Get(btnRightNavigator).onClick = OnRightNavigatorClick;
        UIEventListener.Get(btnMoreEmotion).onClick = OnMoreEmotionClick;
        UIEventListener.Get(btnEmotionFilter).onClick = OnEmotionFilterClick;

        inpInput.onChange.Add(new EventDelegate(OnInputChange));

        UIEventListener.Get(btnProductLeftNavigator).onClick   = OnProductLeftNavigatorClick;
        UIEventListener.Get(btnProductRightNavigator).onClick  = OnProductRightNavigatorClick;
        UIEventListener.Get(btnProductFilter).onClick          = OnProductFilterClick;
        UIEventListener.Get(btnExitProduct).onClick    = OnExitProductClick;
        UIEventListener.Get(btnBuyEmotion).onClick    = OnBuyEmotionClick;

        UIEventListener.Get(copyViewIdObj).onClick = OnCopyViewIDClick;

        lblMessageTopNotice.color = LabelDefine.TEXT_COLOR_CREAM;

        btnEmotion.SetActive(true);
        // The invite button is shown only while the open flag for room invites is on.
        btnInvite.SetActive(Zenvalor.OpenFlagMgr.IsEnabled(OpenFlagType.FRIEND_MSG_OPEN_ROOM_FLAG));
    }

    /// <summary>
    /// Adds a ResourceHandler only when the GameObject lacks one.
    /// </summary>
    public override void onFirstStart()
    {
        base.onFirstStart();
        _resourceHandler = NGUITools.AddMissingComponent<ResourceHandler>(gameObject);
    }

    /// <summary>
    /// Leaves at once when the input is empty. With unsent text it asks first, and it leaves only
    /// through the dialog's first button.
    /// </summary>
    private void OnExitClick(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);

        if (inpInput.value == string.Empty)
        {
            HideMailView();
        }
        else
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_INFO);

            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.BlueBtn_CancelBtn);
            dialog.SetTitleLabel(SystemText.Get("Common_0133"));
            dialog.SetText(SystemText.Get("Nt_Friend_012"), false);
            dialog.SetButtonText(SystemText.Get("TelreVan_003"), null, null, null);
            dialog.SetButtonDelegate(
                () =>
                {
                    HideMailView();
                },
                null,
                null,
                null,
                null
            );  
        }

    }

    /// <summary>
    /// Clears the draft, lets the Friend screen show its own UI and fetch friend info again, and
    /// then hides this view; the Friend step is skipped when no parent was set.
    /// </summary>
    private void HideMailView()
    {
        inpInput.value = string.Empty;
        
        if (friendParent != null)
        {
            friendParent.ShowOrHideNotMailUI(true);
            friendParent.GetFriendInfo();
        }

        Hide();
    }
    
    /// <summary>
    /// Validates the draft before SendMail. Blank or whitespace-only text shows a notice and clears
    /// the box. Otherwise the click sound plays, and a click within SEND_MESSAGE_INTERVAL of the
    /// last completed send does nothing more.
    /// </summary>
    private void OnSendMessageClick(GameObject go)
    {
        string sendMessage = inpInput.value.Trim();

        if (string.IsNullOrEmpty(sendMessage))
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetTitleLabel(SystemText.Get("Nt_ChangeName_001"));
            dialog.SetText(SystemText.Get("Nt_Friend_026"), false);
            dialog.SetTextAlignment(NGUIText.Alignment.Center);
            dialog.SetPanelDepth(3000);
            dialog.SetSize(DialogBase.Size.S);
            inpInput.value = string.Empty;
        }
        else
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

            if (Time.realtimeSinceStartup - lastSendTime < SEND_MESSAGE_INTERVAL)
            {
                return;
            }
            // The untrimmed value is what gets checked and sent; only the emptiness test used the
            // trimmed copy.
            string input = inpInput.value;
            bool IsEmotion = false;
            // SendEmotion builds this same shape, '#' plus four digits such as #0012, so typed
            // text of exactly that form is refused with a notice rather than sent.
            if (input.StartsWith("#") && input.Length == 5)
            {
                IsEmotion = true;
                for (int i = 1; i < input.Length; ++i)
                {
                    char c = input[i];
                    if (c <= '9' && c >= '0')
                    {
                        continue;
                    }
                    IsEmotion = false;
                    break;
                }
            }
            if (IsEmotion)
            {
                inpInput.value = string.Empty;
                DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
                dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
                dialog.SetTitleLabel(SystemText.Get("Nt_ChangeName_001"));
                dialog.SetText(SystemText.Get("Nt_Friend_027"), false);
                dialog.SetTextAlignment(NGUIText.Alignment.Center);
                dialog.SetPanelDepth(3000);
                dialog.SetSize(DialogBase.Size.S);
                inpInput.value = string.Empty;
            }
            else
            {
                SendMail(input);
            }
        }
    }

    /// <summary>
    /// Truncates the text to MAX_SEND_LENGTH characters, so 60 characters become the first 50, and
    /// passes it to EnvSDK.instance.ReviewWords. Its callback receives the reviewed message and
    /// sends both strings to the friend through FriendSendMsgTask. When the request finishes,
    /// whatever its result code, the callback stamps lastSendTime, clears the input, reloads the
    /// chat through Refresh and starts the cooldown. If ReviewWords returns false, a notice dialog
    /// appears instead. SendEmotion also sends through here.
    /// </summary>
    private void SendMail(string sendMessage)
    {
        int messageType = 0;
        int lang = 0;
        if (sendMessage.Length > MAX_SEND_LENGTH)
        {
            sendMessage = sendMessage.Substring(0, MAX_SEND_LENGTH);
        }
        if (!EnvSDK.instance.ReviewWords(lang.ToString(), messageType.ToString(), (int)SdkWordsChecker.MESSAGE_TYPE.WHIHTE_SPACE, sendMessage, (message) =>
        {
            if (sendMessage != string.Empty)
            {
                FriendSendMsgTask task = new FriendSendMsgTask();
                task.SetParameter( currentFriend.ViewerId, sendMessage, message, (int)PlayerStaticData.Friend_MsgType.MSG_TYPE_TEXT);
                StartCoroutine(NetworkManager.Connect(task, resultCode =>
                {
                    lastSendTime = Time.realtimeSinceStartup;
                    inpInput.value = string.Empty;
                    Refresh();
                    
                    // 开始冷却计时
                    StartSendCooldown();
                })
                );
            }
        }, true))
        {
            DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
            dialog.SetButtonLayout(DialogBase.ButtonLayout.OkBtn);
            dialog.SetTitleLabel(SystemText.Get("Nt_ChangeName_001"));
            dialog.SetText(SystemText.Get("Nt_Friend_034"), false);
            dialog.SetTextAlignment(NGUIText.Alignment.Center);
            dialog.SetPanelDepth(3000);
            dialog.SetSize(DialogBase.Size.S);
        }
    }

    /// <summary>
    /// Shows the three masks at full fill and records the friend and the start time, so Update can
    /// drain the masks.
    /// </summary>
    private void StartSendCooldown()
    {
        sprEmotionMask.SetActive(true);
        sprEmotionMask.fillAmount = 1f;
        
        sprSendMask.SetActive(true);
        sprSendMask.fillAmount = 1f;

        sprInviteMask.SetActive(true);
        sprInviteMask.fillAmount = 1f;
        
        enableCooldown = true;
        lastEntryViewID = currentFriend.ViewerId;
        startTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Drains the cooldown masks and ends the copy-id lock. The interval is 5 s while the same
    /// friend is shown and 10 s once another friend's view is open. Example: same friend, 2 s after
    /// the send, 3 s remain, so every mask is filled to 3 / 5 = 0.6.
    /// </summary>
    void Update()
    {
        if (enableCooldown)
        {
            float interval = currentFriend.ViewerId == lastEntryViewID ? SEND_MESSAGE_INTERVAL : SEND_MESSAGE_INTERVAL_OTHER;
            float duration = interval - (Time.realtimeSinceStartup - startTime); // 计算剩余冷却时间

            if (duration <= 0)
            {
                sprEmotionMask.SetActive(false);
                sprSendMask.SetActive(false);
                sprInviteMask.SetActive(false);
                enableCooldown = false; // 冷却完成，禁用冷却
            }
            else
            {
                float fillAmount = duration / interval; // 计算遮罩的比例
                sprEmotionMask.fillAmount = fillAmount;
                sprSendMask.fillAmount = fillAmount;
                sprInviteMask.fillAmount = fillAmount;
            }
        }

        // The copy-id lock lasts SEND_MESSAGE_INTERVAL seconds from copyStartTime.
        if (isInCopyColdDown)
        {
            float endTime = Time.realtimeSinceStartup - copyStartTime;
            float smay = SEND_MESSAGE_INTERVAL - endTime;
            if (smay <= 0)
            {
                isInCopyColdDown = false;
                copyStartTime = 0f;
            }
        }
    }

    /// <summary>
    /// Resets the shared filter to 1, which means no filter, and drops the OnValidate handler
    /// before turning the view off and bringing the footer back.
    /// </summary>
    public void Hide()
    {
        emotionFilter.flags = 1;
        emotionFilter.UpdateButtonStatus();
        emotionFilter.OnValidate -= OnValidateFilter;
        UIManager.GetInstance().ShowFooterMenu(true);
        UIManager.GetInstance().MyPageUICameraObj.SetActive(true);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Entry point. currentFriend and friendParent are set first because Refresh reads them. The
    /// scroll position is reset before the messages are laid out, and ExitEmotionPanel shows the
    /// character again with the stamp panel closed. The OnValidate subscription made here is
    /// removed by Hide or onClose.
    /// </summary>
    public void ShowFriendMailView(Friend.PlayerData opponent, Friend in_friend)
    {
        currentFriend = opponent;
        friendParent = in_friend;
        gameObject.SetActive(true);
        scrollView.ResetPosition();
        Refresh();
        ExitEmotionPanel();
        UIManager.GetInstance().ShowFooterMenu(false);
        UIManager.GetInstance().MyPageUICameraObj.SetActive(true);
        emotionFilter.OnValidate += OnValidateFilter;
    }

    /// <summary>
    /// Sets the empty-input notice and starts with both stamp panels closed.
    /// </summary>
    protected override void onOpen()
    {
        CheckInputStatus();

        emotionPanel.SetActive(false);
        emotionProductPanel.SetActive(false);
    }

    /// <summary>
    /// Final runs as a coroutine on UIManager rather than on this view, so it still runs if this
    /// GameObject is inactive, where Unity will not start coroutines.
    /// </summary>
    protected override void onClose()
    {
        UIManager.GetInstance().StartCoroutine(Final());
        emotionFilter.OnValidate -= OnValidateFilter;
    }

    /// <summary>
    /// Shows the loading indicator, releases and forgets every path in LoadedList, hides the
    /// indicator, and starts loading the group that LoadedList names, calling in_LoadEndCallBack
    /// when that load ends.
    /// </summary>
    protected IEnumerator LoadAssetGroup(Action in_LoadEndCallBack)
    {
        // ローカルローディング開始
        UIManager.GetInstance().createInSceneCenterLoading(false, false, true);

        if (LoadedList.Count != 0)
        {
            ResourcesManager.RemoveAssetGroup(LoadedList);
        }
        LoadedList.Clear();

        // ローカルローディング終了
        UIManager.GetInstance().createInSceneCenterLoading(false, true, true);
        
        StartCoroutine(ResourcesManager.LoadAssetGroupAsync(LoadedList, in_LoadEndCallBack));

        yield return null;
    }

    /// <summary>
    /// Raises m_isFinalizing while LoadClear runs, then hands off to UIBase.onClose.
    /// </summary>
    private IEnumerator Final()
    {
        m_isFinalizing = true;

        yield return UIManager.GetInstance().StartCoroutine(LoadClear());
        
        m_isFinalizing = false;
        base.onClose();
    }

    /// <summary>
    /// Releases the LoadedList asset group and the degree, emblem and honour resources, but only
    /// when something was loaded.
    /// </summary>
    private IEnumerator LoadClear()
    {

        if (LoadedList.Count != 0)
        {
            ResourcesManager.RemoveAssetGroup(LoadedList);
            Master.DegreeMgr.UnloadDegreeResources();
            Master.EmblemMgr.UnloadEmblemResources();
            Master.NtHonourMgr.UnloadResources();
        }
        yield return null;
    }

    /// <summary>
    /// Destroys the current character so that LoadSpine can build a new one.
    /// </summary>
    private void ClearSpineObject()
    {
        if (_spineObject != null)
        {
            Destroy(_spineObject);
            _spineObject = null;
        }
    }

    /// <summary>
    /// Adds the small-size path of each filtered owned stamp, once each, and loads them under the
    /// loading indicator; on completion the paths join LoadedList, which SetEmotionData receives.
    /// Ids are padded to four digits, so id 12 becomes nt_stamp_0012_s before the NtEmotion_S type
    /// path is applied.
    /// </summary>
    private void LoadEmotionResources()
    {
        UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
        string path = null;
        for (int i = 0; i < ownEmotionData.Count; ++i)
        {
            path = path = ResourcesManager.GetAssetTypePath(EmotionPathWrapper(ownEmotionData[i].stamp_id.ToString("0000"), true), Cute.ResourcesManager.AssetLoadPathType.NtEmotion_S);
            if (!emotionResourcePaths.Contains(path))
            {
                emotionResourcePaths.Add(path);
            }
        }
        StartCoroutine(ResourcesManager.LoadAssetGroupAsync(emotionResourcePaths, () =>
        {
            LoadedList.AddRange(emotionResourcePaths);
            UIManager.GetInstance().closeInSceneCenterLoading(true, false);
        }));
    }

    private void UnloadEmotionResources()
    {
        StartCoroutine(Co_RemoveEmotionAsset());
    }

    /// <summary>
    /// Shows the character again, closes the stamp panel and releases its stamp assets.
    /// </summary>
    private void ExitEmotionPanel()
    {
        if (_spineObject != null)
        {
            _spineObject.SetActive(true);
        }

        emotionPanel.gameObject.SetActive(false);
        UnloadEmotionResources();
    }

    /// <summary>
    /// Hides the character behind the panel, resets the job filter to 1, then rebuilds the list,
    /// page count, assets and first page in that order, since the page count and the page both read
    /// the filtered list.
    /// </summary>
    private void ShowEmotionPanel()
    {
        if (_spineObject != null)
        {
            _spineObject.SetActive(false);
        }

        emotionFilterFlag = 1;
        emotionPanel.gameObject.SetActive(true);

        // Widens three backgrounds for the IsIphoneX layout.
        if (UIManager.IsIphoneX)
        {
            emotionPanel.transform.Find("Background").GetComponent<UISprite>().width = 1600;
            emotionPanel.transform.Find("UpperLine").GetComponent<UISprite>().width = 1550;
            emotionPanel.transform.Find("CenterDivision").GetComponent<UISprite>().width = 1260;
        }
        UpdateEmotionData();
        InitEmotionPanel();
        LoadEmotionResources();
        ShowEmotionPage();
    }

    /// <summary>
    /// Keeps the master stamps whose stamp_id is in the player's owned list. With emotionFilterFlag
    /// 1 every owned stamp stays; otherwise a stamp stays when its job bit is set, e.g. flag 10
    /// (binary 1010) keeps job ids 1 and 3.
    /// </summary>
    private void UpdateEmotionData()
    {
        ownEmotionData.Clear();
        foreach( long key in Master.ZenvalorEmotionData.Keys)
        {
            int emotionID = (int)key;
            ZenvalorEmotionData emotionData = Master.ZenvalorEmotionData[key];
            if(Load.data._emotionList.Contains(emotionData.stamp_id))
            {
                if (emotionFilterFlag == 1)
                {
                    ownEmotionData.Add(Master.ZenvalorEmotionData[key]);
                }
                else
                {
                    int job_flag = 1 << emotionData.stamp_job_id;
                    if (((emotionFilterFlag & job_flag) != 0))
                    {
                        ownEmotionData.Add(Master.ZenvalorEmotionData[key]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs when the filter widget confirms. The new flags go to the list named by
    /// currentFilterType, which is rebuilt with the same steps its panel uses when it opens.
    /// </summary>
    private void OnValidateFilter()
    {
        switch(currentFilterType)
        {
            case FilterType.OwnEmotion:
                emotionFilterFlag = emotionFilter.flags;
                UpdateEmotionData();
                InitEmotionPanel();
                LoadEmotionResources();
                ShowEmotionPage();
                break;
            case FilterType.ProductEmotion:
                emotionProductFlag = emotionFilter.flags;
                UpdateProductEmotionData();
                InitProductEmotionPanel();
                LoadProductEmotionResources();
                ShowProductEmotionPage();
                LoadEmotionCurrencyData();
                break;
        }
    }

    /// <summary>
    /// Returns to page 0 and counts pages by ceiling division: 25 stamps give 2 + min(1, 1) = 3
    /// pages, 24 give 2, and none give 0.
    /// </summary>
    private void InitEmotionPanel()
    {
        currentEmotionPageIndex = 0;
        int count = ownEmotionData.Count;
        maxPage = (count / EMOTION_ITEM_PER_PAGE) + Math.Min(1, count % EMOTION_ITEM_PER_PAGE);
        scrbEmotion.value = 1f;
        scrvEmotion.ResetPosition();
        CheckNavigatorStatus();
    }
    

    /// <summary>
    /// Fills the twelve cells from ownEmotionData[page * 12] on, hides cells past the end and
    /// places each cell with GetEmotionItemPosition. With 15 stamps, page 1 shows stamps 12 to 14
    /// in cells 0 to 2.
    /// </summary>
    private void ShowEmotionPage()
    {
        int index = currentEmotionPageIndex * EMOTION_ITEM_PER_PAGE;
        NtEmotionItem item = null;
        for(int i = 0; i < EMOTION_ITEM_PER_PAGE; ++i)
        {
            item = emotionComponentList[i];
            if (index + i < ownEmotionData.Count)
            {
                item.gameObject.SetActive(true);
                item.SetEmotionData(ownEmotionData[index + i], LoadedList);
                item.OnClickCallBack = OnEmotionSendClick;
                item.transform.localPosition = GetEmotionItemPosition(i);
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }

        // Recomputes the page count with InitEmotionPanel's formula for the page label.
        string totalPage = ((ownEmotionData.Count / EMOTION_ITEM_PER_PAGE) + Math.Min(1, ownEmotionData.Count % EMOTION_ITEM_PER_PAGE)).ToString();
        string currentPage = (currentEmotionPageIndex + 1).ToString();
        lblPage.text = string.Format("{0} {1}/{2} {3}", SystemText.Get("Nt_Friend_019"), currentPage, totalPage, SystemText.Get("Profile_0016"));
        
        // With no stamps, the empty notice replaces the page label.
        bool haveEmotion = ownEmotionData.Count > 0;
        lblNoEmotion.SetActive(!haveEmotion);
        lblPage.SetActive(haveEmotion);
    }

    /// <summary>
    /// Six cells per row, 160 apart, each row 100 lower: index 7 lands at (160, -100).
    /// </summary>
    private Vector3 GetEmotionItemPosition(int index)
    {
        int offsetX = (index % EMOTION_ITEM_PER_LINE) * EMOTION_X_OFFSET;
        int offsetY = (int)(index/ EMOTION_ITEM_PER_LINE) * EMOTION_Y_OFFSET;
        return new Vector3(offsetX, -offsetY, 0);
    }

    /// <summary>
    /// Left shows after page 0 and right before the last page; with zero pages both stay hidden,
    /// since 0 &lt; -1 is false.
    /// </summary>
    private void CheckNavigatorStatus()
    {
        btnLeftNavigator.SetActive(currentEmotionPageIndex != 0);
        btnRightNavigator.SetActive(currentEmotionPageIndex < maxPage - 1);
    }

    /// <summary>
    /// Encodes the stamp as '#' plus a four-digit id, so 12 becomes #0012, sends it like text and
    /// closes the panel.
    /// </summary>
    private void SendEmotion(int id)
    {
        string message = "#" + id.ToString("0000");
        SendMail(message);
        ExitEmotionPanel();
    }

    private void OnEmotionSendClick(int id)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        SendEmotion(id);
    }

    /// <summary>
    /// Fetches the owned-stamp list from the server; OnEmotionRequestFinished opens the panel
    /// afterwards.
    /// </summary>
    private void OnEmotionClick(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        FriendStampListTask task = new FriendStampListTask();
        StartCoroutine(NetworkManager.Connect(task, OnEmotionRequestFinished));
    }

    /// <summary>
    /// Hands the room invite for the current friend to the Friend screen, so friendParent must be
    /// set.
    /// </summary>
    private void OnInviteClick(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        friendParent.InviteFriendMatchRoom(currentFriend);
    }

    /// <summary>
    /// Runs after a stamp list request, whatever its result code, including the one made when the
    /// product panel closes. It syncs the filter widget, opens the stamp panel, and hides the
    /// filter widget and the product panel.
    /// </summary>
    private void OnEmotionRequestFinished(Cute.NetworkTask.ResultCode resultCode)
    {
        emotionFilter.flags = emotionFilterFlag;
        emotionFilter.UpdateButtonStatus();
        ShowEmotionPanel();
        emotionFilter.gameObject.SetActive(false);
        emotionProductPanel.SetActive(false);
    }

    private void OnExitEmotionClick(GameObject go)
    {
        ExitEmotionPanel();
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
    }

    /// <summary>
    /// Steps back one page; the left button shows only above page 0, which keeps the index in
    /// range.
    /// </summary>
    private void OnLeftNavigatorClick(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        currentEmotionPageIndex--;
        CheckNavigatorStatus();
        ShowEmotionPage();
    }

    /// <summary>
    /// Steps forward one page; the right button shows only before maxPage - 1.
    /// </summary>
    private void OnRightNavigatorClick(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        currentEmotionPageIndex++;
        CheckNavigatorStatus();
        ShowEmotionPage();
    }

    /// <summary>
    /// Fetches exchange data; OnExchangeRequestFinished opens the product panel afterwards.
    /// </summary>
    private void OnMoreEmotionClick(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        ExchangeInfoTask task = new ExchangeInfoTask();
        StartCoroutine(NetworkManager.Connect(task, OnExchangeRequestFinished));
    }

    /// <summary>
    /// Opens the shared filter for owned stamps, one depth above the deepest panel under the stamp
    /// panel.
    /// </summary>
    private void OnEmotionFilterClick(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        ShowFilterPanel(FilterType.OwnEmotion, UIManager.GetMaxPanelDepth(emotionPanel));
    }

    private void OnInputChange()
    {
        CheckInputStatus();
    }

    /// <summary>
    /// Shows the placeholder notice only while the input is empty.
    /// </summary>
    private void CheckInputStatus()
    {
        if (string.IsNullOrEmpty(inpInput.value))
        {
            lblNoTextNotice.SetActive(true);
            return;
        }
        lblNoTextNotice.SetActive(false);
    }

    /// <summary>
    /// Points the shared filter at one list. currentFilterType tells OnValidateFilter what to
    /// rebuild, the widget takes this view's layer and that list's flags, and its depth goes one
    /// above maxPanelDepth so it draws on top. Other types leave the flags and layer untouched.
    /// </summary>
    public void ShowFilterPanel(FilterType type, int maxPanelDepth = 0)
    {
        string title = string.Empty;
        currentFilterType = type;
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        emotionFilter.gameObject.SetActive(true);
        switch (type)
        {
            case FilterType.OwnEmotion:
                emotionFilter.gameObject.SetLayer(gameObject.layer);
                title = SystemText.Get("Nt_Friend_020");
                emotionFilter.flags = emotionFilterFlag;
                break;
            case FilterType.ProductEmotion:
                emotionFilter.gameObject.SetLayer(gameObject.layer);
                title = SystemText.Get("Nt_Friend_020");
                emotionFilter.flags = this.emotionProductFlag;
                break;
        }
        emotionFilter.SetTitle(title);
        emotionFilter.UpdateButtonStatus();
        emotionFilter.SetPanelDepth(maxPanelDepth + 1);
    }

    #region CLONE
    /// <summary>
    /// Copies the stamp template under the same parent with its scale and rotation, names the copy
    /// by its slot index and appends its NtEmotionItem; nothing is added when the template is
    /// missing.
    /// </summary>
    private void CloneEmotionItems()
    {
        if (baseEmotion != null && baseEmotion.gameObject != null)
        {
            GameObject clone = (GameObject)Instantiate(baseEmotion.gameObject);
            clone.transform.parent     =   baseEmotion.transform.parent;
            clone.transform.localScale =   baseEmotion.transform.localScale;
            clone.transform.localRotation = baseEmotion.transform.localRotation;
            clone.transform.localPosition = Vector3.zero;
            clone.name                 =   emotionComponentList.Count.ToString();

            NtEmotionItem item = clone.GetComponent<NtEmotionItem>();
            emotionComponentList.Add(item);
        }
    }

    /// <summary>
    /// Releases the panel's stamp group and takes its paths out of LoadedList, so LoadedList no
    /// longer lists them.
    /// </summary>
    private IEnumerator Co_RemoveEmotionAsset()
    {
        if (emotionResourcePaths.Count != 0)
        {
            ResourcesManager.RemoveAssetGroup(emotionResourcePaths);
            foreach (string path in emotionResourcePaths)
            {
                if (LoadedList.Contains(path))
                {
                    LoadedList.Remove(path);
                }
            }
            emotionResourcePaths.Clear();
        }
        yield return null;
    }

    /// <summary>
    /// Same cloning as CloneEmotionItems, for the mail template and mailList.
    /// </summary>
    private void CloneMailItems()
    {
        if (mailBaseItem != null && mailBaseItem.gameObject != null)
        {
            GameObject clone = (GameObject)Instantiate(mailBaseItem.gameObject);
            clone.transform.parent      =   mailBaseItem.transform.parent;
            clone.transform.localScale  =   mailBaseItem.transform.localScale;
            clone.transform.localRotation = mailBaseItem.transform.localRotation;
            clone.transform.localPosition = Vector3.zero;
            clone.name                  =   mailList.Count.ToString();
            
            NtFriendMailData item = clone.GetComponent<NtFriendMailData>();
            mailList.Add(item);
        }
    }
    #endregion

    #region SCROLL

    /// <summary>
    /// Runs on every clip move. The sign of the vertical momentum gives the direction, with
    /// positive counting as moving upper, and momentum of 0.002 or less is ignored, so a settled
    /// list does not recycle.
    /// </summary>
    void OnPanelMove(UIPanel panel)
    {
        float momentum = scrollView.currentMomentum[1];
        if (Mathf.Abs(momentum) > 0.002f)
        {
            CheckAllOutOfBoundItem(momentum > 0);
        }
    }

    private void OnMsgMomentumMove()
    {
    }

    /// <summary>
    /// 先获取所有的item边界信息
    /// </summary>
    private void CheckAllOutOfBoundItem(bool isMoveUpper)
    {
        // Records each active item's PosInPanel and counts the items hidden above and below. With
        // messages before the window, downward movement and at most OUT_THRESHOLD items above, the
        // bottom item goes to the top; with messages after the window, upward movement and at most
        // OUT_THRESHOLD items below, the top item goes to the bottom. Example: 3 items hidden
        // below is more than 2, so no forward swap yet.
        int countOutUpper = 0;
        int countOutBelow = 0;
        
        for (int i = 0; i < mailList.Count; ++i)
        {
            NtFriendMailData item = mailList[i];
            if (item.gameObject.activeInHierarchy)
            {
                PosInPanel outInfo = CheckOutOfBoundItem(item);
                item.posStatus = outInfo;

                if (outInfo == PosInPanel.Below)
                {
                    countOutBelow++;
                }
                else if (outInfo == PosInPanel.Upper)
                {
                    countOutUpper++;
                }
            }
        }

        // 向上滚动，并且还有下一页数据
        if (messageDataStartIndex > 0 && !isMoveUpper && countOutUpper <= OUT_THRESHOLD)
        {
            SwapItem(false);
        }
        // 向下滚动，并且还有上一页数据
        else if (messageDataEndIndex < Load.data._chatMessages.Count - 1 && isMoveUpper && countOutBelow <= OUT_THRESHOLD)
        {
            SwapItem(true);
        }
    }

    /// <summary>
    /// Moves one pooled item across the window. Every item in mailList, active or not, is
    /// classified first; then for topToBottom the highest item moves and the lowest is the anchor,
    /// otherwise the reverse. The data window shifts by one and the moved item takes the message
    /// entering it.
    /// </summary>
    private void SwapItem(bool topToBottom)
    {
        for (int i = 0; i < mailList.Count; ++i)
        {
            NtFriendMailData item = mailList[i];
            item.posStatus = CheckOutOfBoundItem(item);
        }

        // GetMailComponent(true) finds the lowest item and false the highest; a null from either
        // ends the swap with nothing changed.
        NtFriendMailData moveItem = GetMailComponent(!topToBottom);
        if (moveItem == null)
            return;

        NtFriendMailData refItem = GetMailComponent(topToBottom);
        if (refItem == null)
            return;
        
        moveItem.Reset();

        // A forward move goes one anchor height below the lowest item; a backward move goes its
        // own height above the highest, so its bottom meets the anchor's top. Example: anchor at y
        // -400 with height 80 and a moved item of height 50 give -480 forward and -350 backward.
        Vector3 refPos = refItem.transform.localPosition;
        // 交互位置
        if (topToBottom)
        {
            messageDataStartIndex++;
            messageDataEndIndex++;
            this.SetMessageData(moveItem, messageDataEndIndex);
            
            Vector3 posUpdate = refItem.GetBoundingHeight() * Vector3.down + refPos;
            moveItem.transform.localPosition = posUpdate;
            moveItem.posStatus = CheckOutOfBoundItem(moveItem);
        }
        else
        {
            messageDataStartIndex--;
            messageDataEndIndex--;
            this.SetMessageData(moveItem, messageDataStartIndex);
            
            Vector3 posUpdate = moveItem.GetBoundingHeight() * Vector3.up + refPos;
            moveItem.transform.localPosition = posUpdate;
            moveItem.posStatus = CheckOutOfBoundItem(moveItem);
        }
        
        // 检查所有的边界
        for(int i = 0; i < mailList.Count; ++i)
        {
            NtFriendMailData item = mailList[i];
            item.posStatus = CheckOutOfBoundItem(item);
        }
        
        scrollView.restrictWithinPanel = true;
    }

    /// <summary>
    /// Scans every pooled item whose status is not Undefine and returns the one with the lowest
    /// local y when findBelowItem is true, else the highest; it returns null when no item
    /// qualifies.
    /// </summary>
    private NtFriendMailData GetMailComponent(bool findBelowItem)
    {
        float refValue = findBelowItem ? float.MaxValue : float.MinValue;
        int finalIndex = -1;
        for (int i = 0;i < mailList.Count; ++i)
        {
            NtFriendMailData item = mailList[i];

            if (findBelowItem)
            {
                if (item.posStatus != PosInPanel.Undefine && item.gameObject.transform.localPosition.y < refValue)
                {
                    refValue = item.gameObject.transform.localPosition.y;
                    finalIndex = i;
                }
            }
            else
            {
                if (item.posStatus != PosInPanel.Undefine && item.gameObject.transform.localPosition.y > refValue)
                {
                    refValue = item.gameObject.transform.localPosition.y;
                    finalIndex = i;
                }
            }
        }
        if (finalIndex == -1)
        {
            return null;
        }
        return mailList[finalIndex];
    }

    /// <summary>
    /// Classifies an item against the panel's visible band, which is centred on the clip offset.
    /// Upper means its y is above the offset by more than half the view height plus its own height;
    /// Below means the offset is above its y by more than half the view height. Example: view
    /// height 600 and offset -200 make an item at 150 with height 40 Upper (350 &gt; 340) and one
    /// at -520 Below (320 &gt; 300).
    /// </summary>
    private PosInPanel CheckOutOfBoundItem(NtFriendMailData data)
    {
        float boundWidth = data.GetBoundingHeight();
        Vector3 localPos = msgParent.transform.localPosition;
        float panelOffsetY = scrollPanel.clipOffset.y;
        float itemPosY = data.transform.localPosition.y;
        float halfPanelHeight = scrollPanel.GetViewSize().y / 2;
        
        // 上边缘检测
        bool aboveUpperBounding =  itemPosY - panelOffsetY - (halfPanelHeight + boundWidth) > 0;

        // 下边缘检测
        bool belowLowerBounding =  panelOffsetY - itemPosY - halfPanelHeight > 0;

        if (aboveUpperBounding)
        {
            return PosInPanel.Upper;
        }
        else if (belowLowerBounding)
        {
            return PosInPanel.Below;
        }
        else
        {
            return PosInPanel.InPanel;
        }
    }

    /// <summary>
    /// 更新mail内容（顶端位置，底端位置）
    /// </summary>
    private void UpdateMessageInfo()
    {
        // Hides the whole pool and resets the window, then lays out the first min(count, 15)
        // messages from y 0 downward, cloning items if the pool is short. Each item lowers the
        // next position by its height plus ITEM_HEIGHT_SPACING: heights 40 and 60 put items at 0,
        // at -(40 + spacing), and the next one a further 60 plus spacing lower. With no messages
        // the pool stays hidden.
        for (int i = 0; i < mailList.Count; ++i)
        {
            mailList[i].gameObject.SetActive(false);
        }

        messageStartIndex = messageEndIndex = 0;
        messageDataStartIndex = messageDataEndIndex = 0;
        bottomPos = Vector3.zero;
        if (Load.data._chatMessages == null || Load.data._chatMessages.Count == 0)
        {
            return;
        }

        int count = Mathf.Min(Load.data._chatMessages.Count, MAX_DISPLAY_AMOUNT);

        for (int i = 0; i < count; ++i)
        {
            if (i >= mailList.Count)
            {
                CloneMailItems();
            }

            NtFriendMailData component = mailList[i];
            SetMessageData(component, i);
            component.transform.localPosition = bottomPos;
            // Each status is set as the item is placed, so the later swaps can find the extreme
            // items.
            component.posStatus = CheckOutOfBoundItem(component);
            bottomPos =  (mailList[i].GetBoundingHeight() + Mathf.Abs(bottomPos.y) + ITEM_HEIGHT_SPACING) * Vector3.down;
            messageEndIndex = messageDataEndIndex = i;
        }

        scrollBar.value = 0.0f;
        scrollView.ResetPosition();
    }

    /// <summary>
    /// Uses the player's selected emblem for their own messages and the friend's emblem for the
    /// rest, shows the item and hands it this view.
    /// </summary>
    private void SetMessageData(NtFriendMailData component, int dataIndex)
    {
        var data = Load.data._chatMessages[dataIndex];
        long emblemID = data.isPlayer ? Load.data._userInfo.selected_emblem_id : currentFriend.EmblemId;
        component.gameObject.SetActive(true);
        component.SetTextData(data, emblemID, LoadedList);
        component.SetFriendView(this);
    }
    #endregion
    
    /// <summary>
    /// Shows the friend's viewer id as three groups of three, e.g. 123456789 as 123 456 789, so the
    /// id needs at least nine characters. It then waits one frame at a time until the emblem,
    /// degree, rank, skin and player emblem paths appear in LoadedList, and only then sets the
    /// emblem and degree through their managers and loads the rank icon. The rank is padded to two
    /// digits, so rank 7 uses 07.
    /// </summary>
    private IEnumerator SetPlayerImage(Friend.PlayerData in_PlayerData)
    {
        int skinId = Load.data._friendChatSkinID;

        string opponentViewerId = in_PlayerData.ViewerId.ToString();
        lblOpponentSkinInfo.text = string.Format("{0} {1} {2} {3}", SystemText.Get("Nt_Friend_036"),
            opponentViewerId.Substring(0, 3), opponentViewerId.Substring(3, 3),
            opponentViewerId.Substring(6, 3));

        texEmblem.mainTexture = null;
        texDegree.mainTexture = null;
        texRank.mainTexture = null;
        string player_emblem_name = ResourcesManager.GetAssetTypePath(Load.data._userInfo.selected_emblem_id.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M);
        string emblem_file_name = ResourcesManager.GetAssetTypePath(in_PlayerData.EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M);
        string degree_file_name = ResourcesManager.GetAssetTypePath(in_PlayerData.DegreeId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_M);
        string rank_file_name = ResourcesManager.GetAssetTypePath(in_PlayerData.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S);
        string spine_file_name = ResourcesManager.GetAssetTypePath(skinId.ToString(), Cute.ResourcesManager.AssetLoadPathType.ClassCharaSpine);
        while (true)
        {
            if (
                LoadedList.Contains(emblem_file_name)
                && LoadedList.Contains(degree_file_name)
                && LoadedList.Contains(rank_file_name)
                && LoadedList.Contains(spine_file_name)
                && LoadedList.Contains(player_emblem_name)
                )
            {
                break;
            }
            yield return null;
        }

        // The paths are built again with the extra true argument, the form that
        // ResourcesManager.LoadObject is given in this class.
        emblem_file_name = ResourcesManager.GetAssetTypePath(in_PlayerData.EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M, true);
        degree_file_name = ResourcesManager.GetAssetTypePath(in_PlayerData.DegreeId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_M, true);
        rank_file_name = ResourcesManager.GetAssetTypePath(in_PlayerData.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S, true);
        
        Master.EmblemMgr.SetEmblemTextureOrMaterial(texEmblem, in_PlayerData.EmblemId, PlayerStaticData.EmblemTexSize.M, null);
        Master.DegreeMgr.SetDegreeTextureOrMaterial(texDegree, in_PlayerData.DegreeId, PlayerStaticData.DegreeTexSize.M, null);
        texRank.mainTexture = ResourcesManager.LoadObject<Texture>(rank_file_name);
    }

    /// <summary>
    /// Rebuilds the screen for currentFriend. It queues the friend's emblem, degree and rank, the
    /// chat skin Spine, the mask texture and material, the player's emblem and the medium image of
    /// each emotion message, skipping paths already in Paths. The load callback appends them to
    /// LoadedList, closes the loading indicator and builds the character, while SetPlayerImage
    /// waits for the same paths.
    /// </summary>
    private void Refresh()
    {
        int skinId = Load.data._friendChatSkinID;

        string currentEmblemPath = ResourcesManager.GetAssetTypePath(currentFriend.EmblemId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M);
        string currentDegreePath = ResourcesManager.GetAssetTypePath(currentFriend.DegreeId.ToString(), Cute.ResourcesManager.AssetLoadPathType.Degree_M);
        string currentRankPath = ResourcesManager.GetAssetTypePath(currentFriend.Rank.ToString("00"), Cute.ResourcesManager.AssetLoadPathType.RankIcon_S);
        string currentSkinPath = ResourcesManager.GetAssetTypePath(skinId.ToString(), Cute.ResourcesManager.AssetLoadPathType.ClassCharaSpine);
        string currentSkinMaskPath = ResourcesManager.GetAssetTypePath("nt_friend_live_mask", Cute.ResourcesManager.AssetLoadPathType.ClassCharaTexture);
        string currentSkinMaskOutPath = ResourcesManager.GetAssetTypePath("mt_encampment_mask", Cute.ResourcesManager.AssetLoadPathType.ClassCharaMaterial);
        string userEmblemPath = ResourcesManager.GetAssetTypePath(Load.data._userInfo.selected_emblem_id.ToString(), Cute.ResourcesManager.AssetLoadPathType.Emblem_M);
        if (!Paths.Contains(currentEmblemPath))
        {
            Paths.Add(currentEmblemPath);
        }
        if (!Paths.Contains(currentDegreePath))
        {
            Paths.Add(currentDegreePath);
        }
        if (!Paths.Contains(currentRankPath))
        {
            Paths.Add(currentRankPath);
        }
        if (!Paths.Contains(currentSkinPath))
        {
            Paths.Add(currentSkinPath);
        }
        if (!Paths.Contains(currentSkinMaskPath))
        {
            Paths.Add(currentSkinMaskPath);
        }
        if (!Paths.Contains(currentSkinMaskOutPath))
        {
            Paths.Add(currentSkinMaskOutPath);
        }
        if (!Paths.Contains(userEmblemPath))
        {
            Paths.Add(userEmblemPath);
        }

        // 取消先加载所有的表情，只加载需要的
        string message = string.Empty;
        // Only the emotions used in the chat are queued, at medium size, e.g. emotion 12 as
        // nt_stamp_0012_m.
        List<Friend.FriendChatData> messageData = Load.data._chatMessages;
        for(int i = 0; i < messageData.Count; ++i)
        {
            Friend.FriendChatData data = messageData[i];
            if (data.IsEmotion())
            {
                message = ResourcesManager.GetAssetTypePath(EmotionPathWrapper(data.EmotionId().ToString("0000"), false), Cute.ResourcesManager.AssetLoadPathType.NtEmotion_M);
                if (!Paths.Contains(message))
                {
                    Paths.Add(message);
                }
            }
        }


        StartCoroutine(ResourcesManager.LoadAssetGroupAsync(Paths, () =>
        {
            LoadedList.AddRange(Paths);
            UIManager.GetInstance().closeInSceneCenterLoading(true, false);
            LoadSpine();
        }));

        StartCoroutine(SetPlayerImage(currentFriend));

        List<Friend.FriendChatData> chatMessgaes = Load.data._chatMessages;
        // The centre notice marks an empty chat.
        if (chatMessgaes == null || chatMessgaes.Count == 0)
        {
            lblCenterNotice.SetActive(true);
        }
        else
        {
            lblCenterNotice.SetActive(false);
        }

        lblSendMessageTarget.text = currentFriend.Name;
        UpdateMessageInfo();
    }
    /// <summary>
    /// 加载spine
    /// </summary>
    private void LoadSpine()
    {
        // Called after Refresh's load has finished. It replaces the character with a new instance
        // of the skin prefab under topLeftPanel, sets its sorting order and a copied material
        // carrying the character stencil, and runs the animator at normal speed; if the prefab
        // does not load, no character is built. The mask sprite is created once, with its own
        // material copy and stencil, and then reused.
        int skinId = Load.data._friendChatSkinID;
        ClearSpineObject();
        GameObject obj = ResourcesManager.LoadObject<GameObject>(ResourcesManager.GetAssetTypePath(skinId.ToString(),
            Cute.ResourcesManager.AssetLoadPathType.ClassCharaSpine, true), true, false);

        if (obj != null)
        {
            _spineObject = (GameObject) GameObject.Instantiate(obj);
            _animationTransform = _spineObject.transform.Find(ANIMATION_TRANSFORM_NAME);
            Transform _spineTransform = _spineObject.transform;
            _spineTransform.parent = topLeftPanel.transform;
            _spineTransform.localPosition = SPINE_POS;
            _spineTransform.localScale = SPINE_DEFAULT_SCALE;
            _skeletonMecanim = _spineTransform.GetComponentInChildren<SkeletonMecanim>();
            _skeletonMecanim.gameObject.GetComponent<MeshRenderer>().sortingOrder = SPINE_CHARA_SORTING_ORDER;
            _animator = _spineTransform.GetComponentInChildren<Animator>();
            _animator.speed = 1.0f;
            _spineMaterial = Instantiate(_skeletonMecanim.GetComponent<MeshRenderer>().material);
            _spineMaterial.SetInt("_Stencil", SPINE_CHARA_STENCIL);
            _skeletonMecanim.GetComponent<MeshRenderer>().material = _spineMaterial;
        }

        if (_maskSprite == null)
        {
            _maskSprite = new GameObject().AddComponent<SpriteRenderer>();
            _maskSprite.sprite = ResourcesManager.LoadObject<Sprite>(ResourcesManager.GetAssetTypePath("nt_friend_live_mask", Cute.ResourcesManager.AssetLoadPathType.ClassCharaTexture, true), true, false);
            //BG表示用マスクメテリアルの読込。
            _maskMaterial = Instantiate(ResourcesManager.LoadObject<Material>(ResourcesManager.GetAssetTypePath("mt_encampment_mask", Cute.ResourcesManager.AssetLoadPathType.ClassCharaMaterial, true), true, false));
            _maskMaterial.SetInt("_Stencil", SPINE_MASK_STENCIL);
            _maskSprite.material = _maskMaterial;
            _maskSprite.transform.parent = topLeftPanel.transform;
            _maskSprite.transform.localPosition = SPINE_MASK_POSITION;
            _maskSprite.transform.localScale = SPINE_MASK_SCALE;
            _maskSprite.gameObject.layer = 10;
            _maskSprite.sortingOrder = SPINE_MASK_SORTING_ORDER;
            _maskSprite.name = "SpineMask";
            _maskSprite.transform.localRotation = Quaternion.identity;
        }
        topLeftPanel.SetLayer(LayerMask.NameToLayer("FrontUI"));
    }

    /// <summary>
    /// Builds a stamp asset name from the id as given plus s or m, so ("0012", true) gives
    /// nt_stamp_0012_s.
    /// </summary>
    public static string EmotionPathWrapper(string id, bool isSmall = false)
    {
        string suffix = isSmall? "s" : "m";
        return string.Format("nt_stamp_{0}_{1}", id, suffix);
    }

    
    #region PRODUCT_PANEL

    /// <summary>
    /// Runs after the exchange request, whatever its result code.
    /// </summary>
    private void OnExchangeRequestFinished(Cute.NetworkTask.ResultCode resultCode)
    {
        emotionProductPanel.SetActive(true);
        ShowProductEmotionPanel();
    }

    /// <summary>
    /// Steps back one product page; the left button shows only above page 0.
    /// </summary>
    private void OnProductLeftNavigatorClick(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        currentProductPageIndex--;
        CheckProductNavigatorStatus();
        ShowProductEmotionPage();
    }

    /// <summary>
    /// Steps forward one product page; the right button shows only before maxProductPage - 1.
    /// </summary>
    private void OnProductRightNavigatorClick(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        currentProductPageIndex++;
        CheckProductNavigatorStatus();
        ShowProductEmotionPage();
    }

    /// <summary>
    /// Same rule as CheckNavigatorStatus, for the product pages.
    /// </summary>
    private void CheckProductNavigatorStatus()
    {
        btnProductLeftNavigator.SetActive(currentProductPageIndex != 0);
        btnProductRightNavigator.SetActive(currentProductPageIndex < maxProductPage - 1);
    }
    
    /// <summary>
    /// Uses the same ceiling rule as the stamp pages, so 13 products give 2 pages.
    /// </summary>
    private void InitProductEmotionPanel()
    {
        currentProductPageIndex = 0;
        int count = avaiableProducts.Count;
        maxProductPage = (count / EMOTION_ITEM_PER_PAGE) + Math.Min(1, count % EMOTION_ITEM_PER_PAGE);
        scrvProductEmotion.ResetPosition();
        scrbProductEmotion.value = 0f;
        CheckProductNavigatorStatus();
    }

    /// <summary>
    /// Queues each product's image, and when its series currency maps to an item, that item's
    /// ticket thumbnail and currency icon, once each. The series is the entry in
    /// Load.data._exchangeSeries with the product's exchange_id. On completion the paths join
    /// LoadedList, which SetProductData receives.
    /// </summary>
    private void LoadProductEmotionResources()
    {
        // ローカルローディング開始
        UIManager.GetInstance().createInSceneCenterLoading(false, false, true);
        for (int i = 0; i < avaiableProducts.Count; ++i)
        {
            ExchangeInfoTask.ExchangeProduct product = avaiableProducts[i];
            ExchangeInfoTask.ExchangeSeries series = Load.data._exchangeSeries.Find(item => { return item.exchange_id == product.exchange_id; });

            // <emotion>
            string emotionUrl = Cute.Toolbox.ResourcesManager.GetAssetTypePath(product.item_image, Cute.ResourcesManager.AssetLoadPathType.ExchangeEmotionItem);
            if (!productLoadList.Contains(emotionUrl))
            {
                productLoadList.Add(emotionUrl);
            }

            // <Rupy or CRY[]>
            Wizard.ZenvalorItemData item = Wizard.ShopCommonUtility.GetItemDataByType(series.currency_type, series.currency_id);
            if (item != null)
            {
                string ticketUrl = Cute.Toolbox.ResourcesManager.GetAssetTypePath(item.thumbnail_path, Cute.ResourcesManager.AssetLoadPathType.ExchangeTicketItem);
                if (!productLoadList.Contains(ticketUrl))
                {
                    productLoadList.Add(ticketUrl);
                }

                string currencyUrl = Cute.Toolbox.ResourcesManager.GetAssetTypePath(item.currency_path, Cute.ResourcesManager.AssetLoadPathType.ExchangeCurrency);
                if (!productLoadList.Contains(currencyUrl))
                {
                    productLoadList.Add(currencyUrl);
                }
            }
        }

        StartCoroutine(Cute.Toolbox.ResourcesManager.LoadAssetGroupAsync(productLoadList, () =>
        {
            LoadedList.AddRange(productLoadList);
            UIManager.GetInstance().closeInSceneCenterLoading(true, false);
        }));
    }

    /// <summary>
    /// Releases the product group and takes its paths out of LoadedList, like
    /// Co_RemoveEmotionAsset.
    /// </summary>
    private IEnumerator Co_RemoveProductEmotionAsset()
    {
        if (productLoadList.Count != 0)
        {
            ResourcesManager.RemoveAssetGroup(productLoadList);
            foreach (string path in productLoadList)
            {
                if (LoadedList.Contains(path))
                {
                    LoadedList.Remove(path);
                }
            }
            productLoadList.Clear();
        }
        yield return null;
    }

    private void UnloadProductEmotionResources()
    {
        StartCoroutine(Co_RemoveProductEmotionAsset());
    }

    /// <summary>
    /// Closes the product panel and releases its assets, then fetches the stamp list again;
    /// OnEmotionRequestFinished reopens the stamp panel from that result.
    /// </summary>
    private void ExitProductEmotionPanel()
    {
        emotionProductPanel.gameObject.SetActive(false);
        UnloadProductEmotionResources();
        
        //退室したら交換済み商品情報を更新しておく
        FriendStampListTask task = new FriendStampListTask();
        StartCoroutine(NetworkManager.Connect(task, OnEmotionRequestFinished));
    }

    /// <summary>
    /// Resets the product filter to 1 and reloads the panel with fresh data.
    /// </summary>
    private void ShowProductEmotionPanel()
    {
        emotionProductFlag = 1;
        emotionProductPanel.gameObject.SetActive(true);
        ReloadProductEmotionPanel(true);
    }

    /// <summary>
    /// When updateData is true, avaiableProducts is rebuilt first; then the page count, assets,
    /// first page and currency icons follow in that order.
    /// </summary>
    private void ReloadProductEmotionPanel(bool updateData = false)
    {
        if (updateData)
        {
            UpdateProductEmotionData();
        }
        InitProductEmotionPanel();
        LoadProductEmotionResources();
        ShowProductEmotionPage();
        LoadEmotionCurrencyData();
    }

    /// <summary>
    /// Loads the currency icon of each listed product's series, once each, and refreshes the price
    /// row after the load.
    /// </summary>
    private void LoadEmotionCurrencyData()
    {
        List<string> emotionCurrency = new List<string>();
        foreach (ExchangeInfoTask.ExchangeProduct product in avaiableProducts)
        {
            ExchangeInfoTask.ExchangeSeries series = Load.data._exchangeSeries.Find(item => { return item.exchange_id == product.exchange_id; });
            Wizard.ZenvalorItemData item = Wizard.ShopCommonUtility.GetItemDataByType(series.currency_type, series.currency_id);
            string currencyUrl = ResourcesManager.GetAssetTypePath(item.currency_path, Cute.ResourcesManager.AssetLoadPathType.ExchangeCurrency, true);
            if (!emotionCurrency.Contains(currencyUrl))
            {
                emotionCurrency.Add(currencyUrl);
            }
        }

        StartCoroutine(ResourcesManager.LoadAssetGroupAsync(emotionCurrency, () => {
            LoadedList.AddRange(emotionCurrency);
            UpdateCurrencyUI();
        }));
    }

    /// <summary>
    /// Clears currentData on all twelve cells before filling them, so cells past the end of the
    /// list hold null. It then highlights whatever cell 0 holds, which selects the page's first
    /// product by default.
    /// </summary>
    private void ShowProductEmotionPage()
    {
        int index = currentProductPageIndex * EMOTION_ITEM_PER_PAGE;
        NtEmotionProductItem item = null;
        for (int i = 0; i < EMOTION_ITEM_PER_PAGE; ++i)
        {
            item = emotionProductComponentsList[i];
            item.currentData = null;
            if( index + i < avaiableProducts.Count)
            {
                item.gameObject.SetActive(true);
                item.SetProductData(avaiableProducts[index + i], LoadedList);
                item.OnClickCallBack = OnProductEmotionClick;
                item.SetHighLight(false);
                item.transform.localPosition = GetProductEmotionItemPosition(i);
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }
        // On an empty page cell 0 holds null; every cell's currentData is null too, so
        // OnSelectedHighLight compares nothing with it and hides the buy controls.
        OnSelectedHighLight(emotionProductComponentsList[0].currentData);
    }

    private void OnProductEmotionClick(ExchangeInfoTask.ExchangeProduct product)
    {
        OnSelectedHighLight(product);
    }

    /// <summary>
    /// Highlights the cell whose product has the same product_id and unhighlights the rest.
    /// selectedProduct stays null when no cell matches, and the buy button and price row follow
    /// that.
    /// </summary>
    private void OnSelectedHighLight(ExchangeInfoTask.ExchangeProduct product)
    {
        selectedProduct = null;
        for (int i = 0; i < emotionProductComponentsList.Count; ++i)
        {
            NtEmotionProductItem item = emotionProductComponentsList[i];
            if (item.currentData != null && item.currentData.product_id == product.product_id)
            {
                selectedProduct = product;
                item.SetHighLight(true);
                UpdateCurrencyUI();
            }
            else
            {
                item.SetHighLight(false);
            }
        }

        bool haveProduct = selectedProduct != null;
        btnBuyEmotion.SetActive(haveProduct);
        haveToObj.SetActive(haveProduct);
    }

    /// <summary>
    /// Shows the price as price, currency name, a slash and the classifier, in red when the held
    /// amount of the series currency is below the price, and then sets the currency icon.
    /// </summary>
    private void UpdateCurrencyUI()
    {
        if (selectedProduct != null)
        {
            ExchangeInfoTask.ExchangeSeries series = Load.data._exchangeSeries.Find(item => { return item.exchange_id == selectedProduct.exchange_id; });
            Wizard.ZenvalorItemData item = Wizard.ShopCommonUtility.GetItemDataByType(series.currency_type, series.currency_id);

            string currrencyName = string.Empty;
            if (item != null)
            {
                currrencyName = SystemText.Get(item.item_name);
            }
            string productType = SystemText.Get(selectedProduct.product_classifier);
            bool hasEnoughItem = Wizard.ShopCommonUtility.GetItemAmount(series.currency_type, series.currency_id) >= selectedProduct.price;
            lblProductPrice.text = string.Format("{0}{1}/{2}", selectedProduct.price, currrencyName, productType);
            lblProductPrice.color = hasEnoughItem ? Color.white : Color.red;

            string currencyUrl = ResourcesManager.GetAssetTypePath(item.currency_path, Cute.ResourcesManager.AssetLoadPathType.ExchangeCurrency, true);
            texCurrency.mainTexture = ResourcesManager.LoadObject(currencyUrl) as Texture2D;
        }
    }

    /// <summary>
    /// Keeps the products from GetEmotionProducts that pass emotionProductFlag, with the same bit
    /// rule as UpdateEmotionData, and shows the empty notice when none remain.
    /// </summary>
    private void UpdateProductEmotionData()
    {
        avaiableProducts.Clear();
        foreach (ExchangeInfoTask.ExchangeProduct product in GetEmotionProducts())
        {
            if (emotionProductFlag == 1)
            {
                avaiableProducts.Add(product);
            }
            else
            {
                int job_flag = 1 << product.stamp_job_id;
                if (((emotionProductFlag & job_flag) != 0))
                {
                    avaiableProducts.Add(product);
                }
            }
        }

        bool haveProduct = avaiableProducts.Count > 0;
        lblNoProduct.SetActive(!haveProduct);
    }

    /// <summary>
    /// Gathers emotion products from every product list, leaving out any whose product_id is
    /// already in _exchangeOwnReward.
    /// </summary>
    private List<ExchangeInfoTask.ExchangeProduct> GetEmotionProducts()
    {
        List<ExchangeInfoTask.ExchangeProduct> result = new List<ExchangeInfoTask.ExchangeProduct>();
        foreach (List<ExchangeInfoTask.ExchangeProduct> productList in Load.data._exchangeProducts.Values)
        {
            foreach (ExchangeInfoTask.ExchangeProduct product in productList)
            {
                if (product.IsEmotionProduct())
                {
                    // 去掉已交换过的贴图
                    if (Load.data._exchangeOwnReward.ContainsKey(product.product_id))
                    {
                        continue;
                    }
                    result.Add(product);
                }
            }
        }
        return result;
    }
    
    /// <summary>
    /// Opens the purchase dialog with a TradeSelectBuyNumPopup inside, wired to OnBuyProductSuccess
    /// and set up with the product's series.
    /// </summary>
    private void CreateClassExchangeDialog(ExchangeInfoTask.ExchangeProduct product)
    {
        if (_dialogExchangeBuy != null)
        {
            return;
        }

        _dialogExchangeBuy = CreateBaseDialogForExchangeBuy(product);
        TradeSelectBuyNumPopup component = Instantiate(_PrefabDialogSelectBuyMeans).GetComponent<TradeSelectBuyNumPopup>();
        _dialogExchangeBuy.SetObj(component.gameObject);
        _dialogExchangeBuy.SetButtonLayout(DialogBase.ButtonLayout.NONE);
        component.OnProductBySuccess = OnBuyProductSuccess;
        ExchangeInfoTask.ExchangeSeries series = Load.data._exchangeSeries.Find(item => { return item.exchange_id == product.exchange_id; });
        component.Init(_dialogExchangeBuy, series, product);
        _dialogExchangeBuy.SetPanelDepth(200);
    }

    /// <summary>
    /// For emotion products, the title appends the description of the stamp named by the first
    /// reward's detail id; for other products the title stays string.Empty.
    /// </summary>
    private DialogBase CreateBaseDialogForExchangeBuy(ExchangeInfoTask.ExchangeProduct product)
    {
        DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
        dialog.SetSize(DialogBase.Size.M);
        string title = string.Empty;
        if (product.IsEmotionProduct())
        {
            ZenvalorEmotionData emotionData = Master.ZenvalorEmotionData[(long)((int)product.rewards[0].reward_detail_id)];
            title = SystemText.Get("Nt_Trade_005") + Master.ZenvalorEmotionConfigTextDic[emotionData.stamp_description];
        }
        dialog.SetTitleLabel(title);
        dialog.SetReturnMsg(null, "", "", "", "", "");
        return dialog;
    }

    /// <summary>
    /// Shows a success dialog above the view and writes the post-purchase amount into
    /// _exchangeCurrency when that currency is tracked. It then reloads the product panel with
    /// fresh data and updates the header currency counts.
    /// </summary>
    private void OnBuyProductSuccess(ExchangeInfoTask.ExchangeProduct product)
    {
        DialogBase dialog = UIManager.GetInstance().CreateDialogClose(false);
        dialog.SetPanelDepth(UIManager.GetMaxPanelDepth(gameObject) + 1);
        dialog.SetTitleLabel(SystemText.Get("Nt_Friend_030"));
        dialog.SetText(SystemText.Get("Nt_Friend_031"), false);

        int curAmount = Load.data._exchangeCurrencyAmountAfterBuy;
        ExchangeInfoTask.ExchangeSeries series = Load.data._exchangeSeries.Find(item => { return item.exchange_id == product.exchange_id; });
        if (Load.data._exchangeCurrency.Keys.Contains(series.currency_id))
        {
            Load.data._exchangeCurrency[series.currency_id] = curAmount;
        }

        ReloadProductEmotionPanel(true);
        UIManager.GetInstance().UpDateRupyNum();
        UIManager.GetInstance().UpDateCrystalNum();
    }

    /// <summary>
    /// Copies every entry of _exchangeRewards into a new list through CloneReceiveReward.
    /// </summary>
    private List<ReceivedReward> ConvertFromExchangeReward()
    {
        List<ReceivedReward> returnValue = new List<ReceivedReward>();
        for (int i = 0; i < Load.data._exchangeRewards.Count; i++)
        {
            ReceivedReward rewardObject = new ReceivedReward();
            rewardObject = ReceivedReward.CloneReceiveReward(Load.data._exchangeRewards[i]);
            returnValue.Add(rewardObject);
        }
        return returnValue;
    }

    /// <summary>
    /// Same cloning as CloneEmotionItems, for the product template.
    /// </summary>
    private void CloneProductEmotionItems()
    {
        if (baseProduct != null && baseProduct.gameObject != null)
        {
            GameObject clone = (GameObject)Instantiate(baseProduct.gameObject);
            clone.transform.parent = baseProduct.transform.parent;
            clone.transform.localScale = baseProduct.transform.localScale;
            clone.transform.localRotation = baseProduct.transform.localRotation;
            clone.transform.localPosition = Vector3.zero;
            clone.name = emotionProductComponentsList.Count.ToString();

            NtEmotionProductItem item = clone.GetComponent<NtEmotionProductItem>();
            emotionProductComponentsList.Add(item);
        }
    }

    private Vector3 GetProductEmotionItemPosition(int index)
    {
        // Five cells per row, 188 apart. Row 0 sits at y +85 and each later row 170 lower, so the
        // third row of a twelve-product page is at y -255.
        int offsetX = (index % EMOTION_PRODUCT_PER_LINE) * PRODUCT_EMOTION_X_OFFSET;
        int offsetY = ((int)(index / EMOTION_PRODUCT_PER_LINE) * 2 - 1) * PRODUCT_EMOTION_Y_OFFSET;
        return new Vector3(offsetX, -offsetY, 0);
    }

    /// <summary>
    /// Closes the product panel, which also reopens the stamp panel after its request.
    /// </summary>
    private void OnExitProductClick(GameObject go)
    {
        ExitProductEmotionPanel();
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_CANCEL);
    }

    /// <summary>
    /// Opens the shared filter for products, one depth above the product panel.
    /// </summary>
    private void OnProductFilterClick(GameObject go)
    {
        ShowFilterPanel(FilterType.ProductEmotion, UIManager.GetMaxPanelDepth(emotionProductPanel));
    }
    
    /// <summary>
    /// Copies the friend's viewer id to the clipboard and shows a notice; during the lock a click
    /// only plays the sound.
    /// </summary>
    private void OnCopyViewIDClick(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        if(isInCopyColdDown == true)
        {
            return;
        }
        Cute.NativePluginWrapper.SetStringToClipboard(currentFriend.ViewerId.ToString());
        ZenvalorCommonNotice notice = UIManager.GetInstance().CreateNoticeClose(true);
        notice.AutoAdjust(gameObject);
        notice.SetNoticeText(SystemText.Get("Nt_Friend_039"));
        isInCopyColdDown = true;
        copyStartTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Acts only with a selected product. If the held currency covers the price, the purchase
    /// dialog opens; otherwise a jump tip opens by currency type: 1 goes to YiTai, 2 and 3 to
    /// Crystal, 9 to Coin, and any other type to Exchange with the currency type and id.
    /// </summary>
    private void OnBuyEmotionClick(GameObject go)
    {
        if (selectedProduct != null)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
            ExchangeInfoTask.ExchangeSeries series = Load.data._exchangeSeries.Find(item => { return item.exchange_id == selectedProduct.exchange_id; });
            bool hasEnoughItem = Wizard.ShopCommonUtility.GetItemAmount(series.currency_type, series.currency_id) >= selectedProduct.price;
            if(hasEnoughItem)
            {
                CreateClassExchangeDialog(selectedProduct);
            }
            else
            {
                switch(series.currency_type)
                {
                    case 1:
                    {
                        Zenvalor.NtJumpTipsMgr.GetInstance().OpenJumpTips(UIManager.GetInstance().NtJumpTipsObj,
                        Zenvalor.NtJumpTipsMgr.JumpType.YiTai, -1, -1, null, null);
                        break;
                    }
                    case 2:
                    case 3:
                    {
                        Zenvalor.NtJumpTipsMgr.GetInstance().OpenJumpTips(UIManager.GetInstance().NtJumpTipsObj,
                        Zenvalor.NtJumpTipsMgr.JumpType.Crystal, -1, -1, null, null);
                        break;
                    }
                    case 9:
                    {
                        Zenvalor.NtJumpTipsMgr.GetInstance().OpenJumpTips(UIManager.GetInstance().NtJumpTipsObj,
                        Zenvalor.NtJumpTipsMgr.JumpType.Coin, -1, -1, null, null);
                        break;
                    }
                    default:
                    {
                        Zenvalor.NtJumpTipsMgr.GetInstance().OpenJumpTips(UIManager.GetInstance().NtJumpTipsObj,
                        Zenvalor.NtJumpTipsMgr.JumpType.Exchange, series.currency_type, series.currency_id, null, null);
                        break;
                    }
                }
            }
        }
    }
    #endregion

    #region ACCCEPT INVITE
    
    /// <summary>
    /// Accepts the current friend's room invite through the Friend screen. The callback clears the
    /// invite flag and removes the invite from the parent's list, whatever arguments it receives.
    /// </summary>
    public void AcceptInviteMatchRoom()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);
        friendParent.AcceptFriendMatchRoom(currentFriend, (isInvite, room) =>
        {
            currentFriend.isInvite = false;
            friendParent.RemoveFriendInvite(currentFriend.ViewerId);
        });
    }
    #endregion

    #region SEND_DECK

    /// <summary>
    /// Passes the deck straight to the Friend screen, which shows the viewer dialog.
    /// </summary>
    public void ShowDeckViewerDialog(DeckData deck, bool isUseShareBtn)
    {
        friendParent.ShowDeckViewerDialog(deck, isUseShareBtn);
    }

    #endregion
}
