/*
 * Drives the name-entry screen. Awake wires the input and deck events and starts the unfold
 * animation, Start picks an initial name, and the confirm button checks the name before firing
 * OnCreateSuccessCallback. The initial name comes from DefaultName when it is set; otherwise a
 * server lookup supplies it, with RandomNameGenerator as the fallback. Both paths first load the
 * two random-name master assets. Swiping the deck left or pressing the draw button plays a card
 * animation that swaps in a fresh random name partway through. The shared isInAnimation flag
 * blocks confirm and new draws while either animation coroutine is playing.
 */
#region Using Directives

using Cute;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

#endregion

public class CreateNameDynamicView : UIBase
{
    public enum DrawStatus
    {
        Fold = 0,
        UnFold
    }

    #region Serialize Variables

    [SerializeField]
    private UIInputWizard inpName;
    [SerializeField]
    private UISprite cardBase;
    [SerializeField]
    private GameObject cardBaseFx;
    [SerializeField]
    private GameObject deckRoot;
    [SerializeField]
    private GameObject drawArea;
    [SerializeField]
    private Animator cardBaseAnimation;
    [SerializeField]
    private Animator deckRootAnimation;
    [SerializeField]
    private TweenPosition deckTwp;

    [SerializeField]
    private GameObject createObj;
    [SerializeField]
    private GameObject bgObj;
    [SerializeField]
    private GameObject drawObj;

    [SerializeField]
    private GameObject blinkObj;
    [SerializeField]
    private UILabel inpLabel;

    public UILabel txtBtnCreate;

    #endregion


    #region AnimeControl Constant Define

    public const string ANIME_FOLD = "Nt_CreateNameFold";
    public const string ANIME_UNFOLD = "Nt_CreateNameUnfold";
    public const string ANIME_CREATENAME = "Nt_CreateNameCenter";

    #endregion

    #region Private Member Data

    /// <summary>
    /// Set by both animation coroutines while their Animator plays. While it is true, OnBtnConfirm
    /// and StartGetRandomNameAnimation do nothing.
    /// </summary>
    bool isInAnimation;

    #endregion

    private DialogBase mDialog;

    public Action OnCreateSuccessCallback;

    public Action OnExitCallback;

    /// <summary>
    /// Holds the name only after CheckName accepts it, so GetUserName returns empty until then.
    /// </summary>
    private string userName = string.Empty;

    private GameObject titleObj = null;

    /// <summary>
    /// When it is non-empty before Start runs, it is used as the initial name in place of the
    /// server lookup.
    /// </summary>
    public string DefaultName = null;

    private DrawStatus _currentStatus;

    /// <summary>
    /// Setting a different value runs OnStatusChange, and assigning the current value does nothing.
    /// </summary>
    public DrawStatus currentStatus
    {
        get { return _currentStatus; }
        set
        {
            if (_currentStatus != value)
            {
                _currentStatus = value;
                OnStatusChange();
            }
        }
    }

    private void Awake()
    {
        // リサイズ時のポジション調整を行うため子のUIAnchorにカメラを設定して有効にする
        UIAnchor[] anchors = gameObject.GetComponentsInChildren<UIAnchor>();
        foreach (UIAnchor anchor in anchors)
        {
            anchor.uiCamera = UIManager.GetInstance().getCamera();
            anchor.enabled = true;
        }

        // イベントを設定する
        BindEvent();

        cardBaseFx.SetActive(false);

        // The backing field starts at Fold (0), so this assignment counts as a change and starts
        // the unfold animation on the next frame.
        this.currentStatus = DrawStatus.UnFold;

        drawArea.SetActive(true);

        this.inpName.defaultText = Wizard.Data.SystemText.Get("Nt_CreateRole_015");
        // Requires children named AnchorR and AnchorBL. Each gets a fixed pixel offset and is
        // re-enabled so the anchor applies it.
        if(UIManager.IsIphoneX)
        {
            var t = transform.Find("AnchorR").GetComponent<UIAnchor>();
            t.pixelOffset = new Vector2(-60, 45);
            t.enabled = true;
            var t1 = transform.Find("AnchorBL").GetComponent<UIAnchor>();
            t1.pixelOffset = new Vector2(50, -13);
            t1.enabled = true;
        }
    }

    private void Start()
    {
        // titleObj is set by Regist, so Regist must run before this first frame for the title
        // panel to be hidden. CloseView restores it.
        if(titleObj != null)
        {
            var titleUI = titleObj.GetComponent<TitleUI>();
            if(titleUI != null)
            {
                titleUI.HideTopPanelAndEffect();
            }
        }

        if(string.IsNullOrEmpty(DefaultName))
        {
            StartCoroutine(initCoroutine());
        }
        else
        {
            StartCoroutine(initCoroutineDefaultNotNull());
        }
    }

    /// <summary>
    /// Loads the random-name assets and then uses DefaultName. The recheck falls back to a random
    /// name if DefaultName was cleared while loading.
    /// </summary>
    private IEnumerator initCoroutineDefaultNotNull()
    {
        ResourcesManager resM = Toolbox.ResourcesManager;

        List<string> list = new List<string>();
        list.Add(Toolbox.ResourcesManager.GetAssetTypePath("random_name_mainland", ResourcesManager.AssetLoadPathType.Master, false));
        list.Add(Toolbox.ResourcesManager.GetAssetTypePath("random_name_HM", ResourcesManager.AssetLoadPathType.Master, false));
        yield return StartCoroutine(resM.LoadAssetGroupAsync(list, null, true));

        if(string.IsNullOrEmpty(DefaultName))
        {
            GetRandomName();
        }
        else
        {
            inpName.value = DefaultName;
        }
    }

    /// <summary>
    /// Loads the random-name assets, then asks the server for a previously used name.
    /// </summary>
    private IEnumerator initCoroutine()
    {
        ResourcesManager resM = Toolbox.ResourcesManager;

        List<string> list = new List<string>();
        list.Add(Toolbox.ResourcesManager.GetAssetTypePath("random_name_mainland", ResourcesManager.AssetLoadPathType.Master, false));
        list.Add(Toolbox.ResourcesManager.GetAssetTypePath("random_name_HM", ResourcesManager.AssetLoadPathType.Master, false));
        yield return StartCoroutine(resM.LoadAssetGroupAsync(list, null, true));

        var task = new GetUXNameTask();
        yield return Toolbox.NetworkManager.Connect(task, (resultCode) =>
        {
            // Uses used_name only when the response has it and it is non-empty. An empty value, a
            // missing key or the failure callback each fall back to a random name.
            if(task.ResponseData["data"].Keys.Contains("used_name"))
            {
                var name = task.ResponseData["data"]["used_name"].ToString();
                this.inpName.value = name;
                if(string.IsNullOrEmpty(name))
                {
                    this.GetRandomName();
                }
            }
            else
            {
                this.GetRandomName();
            }
        }, (resultCode) =>
        {
            this.GetRandomName();
        }
        , null, true, false, true, true);
    }

    private void GetRandomName()
    {
        // Overseas builds draw from the Island table, and all others draw from Mainland.
        RandomNameGenerator.ServerType type = Wizard.SystemDefine.isOverSea() ? RandomNameGenerator.ServerType.Island : RandomNameGenerator.ServerType.Mainland;
        inpName.value = RandomNameGenerator.RequestForName(type);
    }

    /// <summary>
    /// Checks run in this order: empty input, then any space, then the SDK nickname review. The
    /// first failure shows its warning and stops.
    /// </summary>
    private void CheckName()
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_BTN_DECIDE);

        string name = inpName.value;

        if(string.IsNullOrEmpty(name))
        {
            ShowWarning(Wizard.Data.SystemText.Get("Nt_CreateRole_009"));
        }
        else if(name.Contains(" "))
        {
            ShowWarning(Wizard.Data.SystemText.Get("Nt_CreateRole_008"));
        }
        else
        {
            // A rejected name is cleared from the input before the warning shows.
            if(!EnvSDK.instance.ReviewNickname(name, null, 1))
            {
                inpName.value = string.Empty;
                ShowWarning(Wizard.Data.SystemText.Get("Nt_CreateRole_007"));
                return;
            }

            // Only a name that passes all three checks is stored and reported through
            // OnCreateSuccessCallback.
            userName = name;

            if(OnCreateSuccessCallback != null)
            {
                OnCreateSuccessCallback();
            }
        }
    }

    /// <summary>
    /// Opens a dialog that has only a close button and no title, showing the given text.
    /// </summary>
    private void ShowWarning(string warningText)
    {
        DialogBase dialogBase = UIManager.GetInstance().CreateDialogClose(false);
        dialogBase.SetButtonLayout(DialogBase.ButtonLayout.CloseBtn);
        dialogBase.SetTitleLabel(string.Empty);
        dialogBase.SetText(warningText, false);
    }

    public string GetUserName()
    {
        return userName;
    }

    /// <summary>
    /// Called once from Awake. The deck's click handler is empty, so only its drag callbacks act.
    /// </summary>
    private void BindEvent()
    {
        UIEventListener.Get(createObj).onClick = OnBtnConfirm;
        UIEventListener.Get(deckRoot).onClick = OnDeckRootClick;
        UIEventListener.Get(deckRoot).onDragStart = OnDeckRootDragStart;
        UIEventListener.Get(deckRoot).onDragEnd = OnDeckRootDragEnd;
        UIEventListener.Get(deckRoot).onDrag = OnDeckDrag;

        UIEventListener.Get(drawObj).onClick = OnDrawClick;

        inpName.onChange.Add(new EventDelegate(OnInputChange));
        inpName.onSelect.Add(new EventDelegate(OnInputSelect));
        inpName.onDeselect.Add(new EventDelegate(OnInputDeSelect));
    }

    private Vector2 _dragVal = Vector2.zero;

    /// <summary>
    /// Only drags that began with onDragStart add to _dragVal.
    /// </summary>
    private bool _startDragDetect;

    private void OnDeckRootDragStart(GameObject go)
    {
        _startDragDetect = true;
        _dragVal = Vector2.zero;
    }

    private void OnDeckDrag(GameObject go, Vector2 delta)
    {
        if(_startDragDetect)
        {
            _dragVal += delta;
        }
    }

    /// <summary>
    /// A net leftward swipe with under 300 of vertical travel draws a new name. For example, deltas
    /// (-40, 10) then (-30, 5) sum to (-70, 15) and trigger a draw, while (20, 0) does not. The
    /// drag sound plays on every drag end.
    /// </summary>
    private void OnDeckRootDragEnd(GameObject go)
    {
        if(_dragVal.x < 0 && Mathf.Abs(_dragVal.y) < 300)
        {
            StartGetRandomNameAnimation();
        }
        _dragVal = Vector2.zero;
        _startDragDetect = false;
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_DRAG_CARD);
    }

    /// <summary>
    /// Clears drag tracking, so an unfinished deck drag adds nothing more and ends with a zero
    /// total.
    /// </summary>
    private void OnDrawClick(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SWITCH_MENU);
        StartGetRandomNameAnimation();
        _dragVal = Vector2.zero;
        _startDragDetect = false;
    }

    private void OnDeckRootClick(GameObject go)
    {
    }

    private void OnInputChange()
    {
        AdjustBlinkPosition();
    }

    /// <summary>
    /// Puts the blink object 5 units right of half the label's printed width. A printed width of
    /// 120 gives x = 65. When the text is empty, the object keeps its last position.
    /// </summary>
    private void AdjustBlinkPosition()
    {
        if(inpLabel.text != string.Empty)
        {
            float aimX = inpLabel.printedSize.x / 2f + 5f;
            blinkObj.transform.localPosition = new Vector3(aimX, blinkObj.transform.localPosition.y, blinkObj.transform.localPosition.z);
        }
    }

    /// <summary>
    /// The blink object shows only while the input is not selected, and it is realigned to the
    /// current text on deselect.
    /// </summary>
    private void OnInputDeSelect()
    {
        blinkObj.SetActive(true);
        AdjustBlinkPosition();
    }

    private void OnInputSelect()
    {
        blinkObj.SetActive(false);
    }

    private void OnBtnConfirm(GameObject go)
    {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SWITCH_MENU);
        if(! isInAnimation)
        {
            CheckName();
        }
    }

    /// <summary>
    /// Stores the title object, whose top panel Start hides and CloseView restores, and the
    /// callback that OnExit invokes.
    /// </summary>
    public void Regist(GameObject in_titleObj, Action OnExitCreateName)
    {
        titleObj = in_titleObj;
        OnExitCallback = OnExitCreateName;
    }

    private void OnExit()
    {
        CloseView();
        if(OnExitCallback != null)
        {
            OnExitCallback();
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the title panel restore below still runs.
    /// </summary>
    public void CloseView()
    {
        Destroy(gameObject);

        if(titleObj != null)
        {
            var titleUI = titleObj.GetComponent<TitleUI>();
            if(titleUI != null)
            {
                titleUI.RevertTopPanelAndEffect();
            }
        }
    }

    private void StartGetRandomNameAnimation()
    {
        if(! isInAnimation)
            StartCoroutine(Co_StartDrawName());
    }

    /// <summary>
    /// Polls the card animation every 0.03 s. Once normalized time passes 0.3, it plays a sound and
    /// swaps in a random name exactly once. After 0.99, it returns to Idle and clears
    /// isInAnimation.
    /// </summary>
    private IEnumerator Co_StartDrawName()
    {
        // 再生開始に0.5秒ラグがある問題の暫定対応
        // 原因ははっきりしていないが解消されるまではこの方法で回避する
        cardBaseAnimation.enabled = false;
        yield return null;
        cardBaseAnimation.enabled = true;
        cardBaseAnimation.Play(ANIME_CREATENAME, 0);
        // Update(0) applies the new state at once, so the first normalizedTime read belongs to
        // this clip and not to the previous state.
        cardBaseAnimation.Update(0f);
        isInAnimation = true;
        bool alreadyGetName = false;
        while(true)
        {
            if(! alreadyGetName)
            {
                if(cardBaseAnimation.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.3f)
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_MYPAGE_EVOLVE);
                    GetRandomName();
                    alreadyGetName = true;
                }
            }

            if(cardBaseAnimation.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.99f)
                break;
            yield return new WaitForSeconds(0.03f);
        }

        cardBaseAnimation.Play("Idle", 0);
        isInAnimation = false;
    }

    private void OnStatusChange()
    {
        // Always passes false, so any status change plays the unfold clip whatever value was set.
        StartCoroutine(Co_CardDeckPlayAnimation(false));
    }

    /// <summary>
    /// Waits a frame and shows or hides the draw area. It then plays the fold or unfold clip until
    /// it is nearly finished, disables the Animator and enables deckTwp.
    /// </summary>
    private IEnumerator Co_CardDeckPlayAnimation(bool isFold)
    {
        yield return null;

        string aniName = isFold ? ANIME_FOLD : ANIME_UNFOLD;

        drawArea.SetActive(!isFold);

        deckRootAnimation.enabled = true;
        deckRootAnimation.Play(aniName, 0);
        deckRootAnimation.Update(0f);
        isInAnimation = true;
        while(true)
        {
            if(deckRootAnimation.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.99f)
                break;
            yield return new WaitForSeconds(0.03f);
        }

        deckRootAnimation.enabled = false;
        deckTwp.enabled = true;

        isInAnimation = false;
    }
}
