/*
 * Handles touch on the home screen's centre card. A tap toggles a SimpleCardDetail window, a drag
 * tilts the card toward the finger and springs it back on release, and a long press asks for card
 * view mode. A release outside a central screen area reports a left or right move through
 * OnEvolved. Start creates the detail window as a child, links it to the MyPageCenterCard found by
 * hierarchy path, and registers the listener callbacks. UpdateCardData supplies the card id every
 * handler passes on. Voice and evolve callbacks stored before Start are copied into the window
 * when it is created, and the setters forward them later.
 */
using UnityEngine;

/// <summary>
/// カード詳細ウィンドウ
/// </summary>
public class MyPageCardDetail : MonoBehaviour 
{
	/// <summary>
	/// Instantiated as a child in Start to become CardDetailWindow.
	/// </summary>
	[SerializeField]
	private GameObject prefabCardDetailWindow;
    [SerializeField]
    private GameObject m_CardObj;

    [SerializeField]
    private UIEventListener m_TouchEventListener;
    [SerializeField]
    private UIEventListener _touchColliderBG; // タッチ取得用

    public SimpleCardDetail CardDetailWindow { get; private set; }

    /// <summary>
    /// Set while the release tween brings the card back to face front, and cleared by Update once
    /// it is close enough.
    /// </summary>
    public bool IsCardObjRotateTween { get; private set; }
    private bool m_IsDrag = false;
    /// <summary>
    /// Viewport position of the card captured at drag start; drag rotation is measured from it.
    /// </summary>
    private Vector3 m_CardViewPortPoint = Vector3.zero;

    /// <summary>
    /// May be left null; banner calls are skipped then.
    /// </summary>
    public MyPageMenu MyPageMenuClass;
    
    private const float POSITION_Y = 37;                // カード表示位置Y
    private const float CARD_ROTATION = 100f;           // カードの回転角度
    private const float CARD_ROTATION_MIN_X = -65f;     // カードの回転角度 x最小値
    private const float CARD_ROTATION_MAX_X = 35;       // カードの回転角度 x最大値    
    private const float CARD_ROTATION_MIN_Y = -50f;     // カードの回転角度 y最小値
    private const float CARD_ROTATION_MAX_Y = 50;       // カードの回転角度 y最大値
    private int _cardId;
    private const float xMinThreshold = 0.4f;
    private const float xMaxThreshold = 0.6f;
    private const float yMinThreshold = 0.4f;
    private const float yMaxThreshold = 0.8f;

    /// <summary>
    /// A press must last longer than this many seconds to count as a long press.
    /// </summary>
    private float _longPressThreshold = 1.0f;
    private float _pressTime = 0.0f;
    private bool _isPressingStay = false;
    private bool _isCardViewMode = false;
    private bool _isAnimationPlaying = false;
    /// <summary>
    /// Not read by the shown code.
    /// </summary>
    private const int DragThresHold = 50;
    private Vector2 _lastDragPos = Vector2.zero;

    private float _lastSoundTime = 0;
    private bool _isPlayingSound;
    public System.Action OnOpenCardViewMode { get; set; }
    public System.Action<int> OnPlaySound { get; set; }
    public System.Action<int,int> OnEvolved{ get; set; }

    public void SetEvolvedEvent(System.Action<int,int> e)
    {
        OnEvolved = e;
        // Before Start the window does not exist yet, so only the field is stored and Start copies
        // it across.
        if (this.CardDetailWindow != null)this.CardDetailWindow.OnEvolved = OnEvolved;
    }

    public void SetVoiceEvent(System.Action<int> e)
    {
        OnPlaySound = e;
        if (this.CardDetailWindow != null) this.CardDetailWindow.OnPlaySound = OnPlaySound;
    }

    void Start()
    {
        CardDetailWindow = NGUITools.AddChild(gameObject, prefabCardDetailWindow).GetComponent<SimpleCardDetail>();

        // マイキャラチェンジを無効
        CardDetailWindow.IsMyPageSimpleUI = true;
        // Copies the voice callback unconditionally, while the evolve callback is copied only when
        // set.
        CardDetailWindow.OnPlaySound = OnPlaySound;
        if(OnEvolved != null)
        {
            CardDetailWindow.OnEvolved = OnEvolved;
        }
        // Needs the object at this exact hierarchy path to exist when Start runs.
        CardDetailWindow.CardManager = GameObject.Find("MyPage/PanelMyPage/HomeStatic").GetComponent<MyPageCenterCard>();
        // Lets the centre card push evolve-state changes into the window's evolve button.
        CardDetailWindow.CardManager.OnEvolvedUpdate = CardDetailWindow.ChangeStateSinkaButton;
        // The evolve button and close collider start disabled on the home screen.
        CardDetailWindow.ActiveEvoButton(false);
        CardDetailWindow.ActiveCloseCollider(false);

        SetTouchEvent();
    }

    // Update is called once per frame
    void Update () 
	{
        if (this.IsCardObjRotateTween == true)
        {
            // Snaps to exactly zero once the Euler angle vector is under 3 in magnitude, ending
            // the spring-back without waiting for the tween to finish.
            if(this.m_CardObj.transform.localEulerAngles.magnitude < 3f)
            {
                this.ResetAngleCardObj();
                this.IsCardObjRotateTween = false;
            }
        }

        if (this._isPressingStay)
        {
            // Accumulates hold time only while OnPress reports the finger down; releasing resets
            // it.
            this._pressTime += Time.deltaTime;
            if (_pressTime > _longPressThreshold)
            {
                // While a drag voice is inside its 5-second window, the long press is consumed
                // without opening view mode; either way it fires once per press.
                if (this._isPlayingSound == false) OpenCardViewMode();
                this._pressTime = 0.0f;
                this._isPressingStay = false;
            }
        }

        if (this._isPlayingSound)
        {
            this._lastSoundTime += Time.deltaTime;
            // Throttles drag-triggered voices to at most one per 5 seconds.
            if (this._lastSoundTime > 5.0f)
            {
                this._isPlayingSound = false;
                this._lastSoundTime = 0;
            }
        }
	}

    /// <summary>
    /// キャラクターデータの更新
    /// </summary>
    /// <param name="cardId">カードID</param>
    public void UpdateCardData(int cardId)
    {
        // カードID更新
        _cardId = cardId;

        // カードウィンドウ表示中なら
        if (CardDetailWindow != null && CardDetailWindow.IsVisible)
        {
            // カード詳細 更新
            CardDetailWindow.ChangeDetail(_cardId, Wizard.CardMaster.CardMasterId.Default);
        }
    }

    /// <summary>
    /// 角度のリセット
    /// </summary>
    public void ResetAngleCardObj()
    {
        // The tween is stopped first so that it cannot overwrite the zeroed angle on its next
        // step.
        iTween.Stop(m_CardObj);
        m_CardObj.transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// タッチのコールバック登録
    /// </summary>
    private void SetTouchEvent()
    {
        // Background taps close the window and restore hidden UI; taps on the card toggle the
        // window.
        _touchColliderBG.onClick += OnClickBG;
        m_TouchEventListener.onClick += OnClick;
        m_TouchEventListener.onDrag += OnDrag;
        m_TouchEventListener.onDragStart += OnDragStart;
        m_TouchEventListener.onDragEnd   += OnDragEnd;
        m_TouchEventListener.onPress     += OnPress;
    }

    /// <summary>
    /// カード詳細ウィンドウを非表示
    /// </summary>
    /// <param name="gameObj"></param>
    private void OnClickBG(GameObject gameObj)
    {
        // カードパネル表示中？
        if (CardDetailWindow.IsVisible)
        {
            // カード詳細ウィンドウをクリックしたら非表示
            CardDetailWindow.HideDetail();
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_INFO_CANCEL);

            // バナー表示
            if (MyPageMenuClass != null)
            {
                // The banner is shown again only when the window was actually closed by this tap.
                MyPageMenuClass.ShowBanner();
            }
        }

        // UI非表示中
        if (MyPageMenu.Instance.HomeMenu.isHideUI)
        {
            // UI 再表示
            MyPageMenu.Instance.HomeMenu.OnDisplayUIButton();
        }
    }

    /// <summary>
    /// クリック時のコールバック
    /// </summary>
    /// <param name="gameObj"></param>
    private void OnClick(GameObject gameObj)
    {
        // カードパネル表示中？
        if (CardDetailWindow.IsVisible)
        {
            // カード詳細ウィンドウをクリックしたら非表示
            CardDetailWindow.HideDetail();
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_INFO_CANCEL);
        }
        // カードパネル非表示中？
        else
        {
            // カード詳細 更新
            CardDetailWindow.ChangeDetail(_cardId, Wizard.CardMaster.CardMasterId.Default);
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_INFO_SMALL);

            if (OnPlaySound != null)
            {
                OnPlaySound(_cardId);
            }
        }

    }

    /// <summary>
    /// ドラッグ処理
    /// </summary>
    /// <param name="g"></param>
    /// <param name="delta"></param>
    private void OnDrag(GameObject g, Vector2 delta)
    {
        // Ignores drag events that arrive without a preceding OnDragStart.
        if (m_IsDrag == false)
            return;

        // Offset from the touch to the card in viewport units, times 100 degrees. A touch 0.2 to
        // the right of the card gives vec.x -0.2 and a Y rotation of -20. A touch 0.5 above gives
        // an X rotation of 50, which is clamped to 35.
        Vector3 vec = m_CardViewPortPoint - UICamera.currentCamera.ScreenToViewportPoint(UICamera.lastEventPosition);
        Vector3 eulerAngle = new Vector3(-vec.y, vec.x, 0) * CARD_ROTATION;
        eulerAngle = new Vector3(
            Mathf.Clamp(eulerAngle.x, CARD_ROTATION_MIN_X, CARD_ROTATION_MAX_X),
            Mathf.Clamp(eulerAngle.y, CARD_ROTATION_MIN_Y, CARD_ROTATION_MAX_Y),
            0);

        m_CardObj.transform.localEulerAngles = eulerAngle;

        // _isPlayingSound is set only when a voice callback exists, so without one this branch is
        // retried on every drag event.
        if (m_IsDrag && _isPlayingSound == false)
        {
            if (OnPlaySound != null)
            {
                OnPlaySound(_cardId);
                _isPlayingSound = true;
                _lastSoundTime = 0;
            }
        }
    }

    /// <summary>
    /// ドラッグ開始時のコールバック
    /// </summary>
    /// <param name="gameObj"></param>
    private void OnDragStart(GameObject gameObj)
    {
        // カードのtweenがあるなら止める
        var itween = this.m_CardObj.GetComponent<iTween>();
        // Disables any running tween so that it does not fight the manual rotation; OnDragEnd
        // re-enables it.
        if(null != itween) itween.enabled = false;

        m_CardViewPortPoint = UICamera.currentCamera.WorldToViewportPoint(m_CardObj.transform.position);
        m_IsDrag = true;
    }

    /// <summary>
    /// ドラッグ終了時のコールバック
    /// </summary>
    /// <param name="gameObj"></param>
    private void OnDragEnd(GameObject gameObj)
    {
        // カードのtweenがあるなら再開する
        var itween = this.m_CardObj.GetComponent<iTween>();
        if (null != itween) itween.enabled = true;

        // ドラッグ終了時に、正面にカードを戻す
        IsCardObjRotateTween = true;
        // Rotates back to face front over 0.5 s; Update finishes the last few degrees.
        iTween.RotateTo(m_CardObj, iTween.Hash("rotation", Vector3.zero, "islocal", true, "time", 0.5f));

        m_IsDrag = false;

        // In card view mode a release never counts as a swipe.
        if (CardDetailWindow.CardManager.isCardViewMode) return;

        // The release point is converted to viewport coordinates (0–1) before the area test.
        JudgeOutside(UICamera.currentCamera.ScreenToViewportPoint(UICamera.lastEventPosition));
    }

    private void OnApplicationPause(bool paused)
    {
        // ポーズ解除時に、正面にカードを戻す
        if (!paused)
            ResetAngleCardObj();
    }

    /// <summary>
    /// カードビューモードに移行する
    /// </summary>
    private void OpenCardViewMode()
    {
        bool isFirstGuide = MyPageMenu.Instance.FirstGuidEffect != null && MyPageMenu.Instance.FirstGuidEffect.IsPlay();
        // View mode opens only on the MyPage scene, with no first tips shown and no first-guide
        // effect playing.
        if (UIManager.GetInstance().GetCurrentScene() != UIManager.ViewScene.MyPage || UIManager.GetInstance().IsActiveFirstTips() || isFirstGuide){return;}
        if (OnOpenCardViewMode != null)
        {
            OnOpenCardViewMode();
        }

    }

    /// <summary>
    /// 押下中か
    /// </summary>
    /// <param name="go"></param>
    /// <param name="state"></param>
    private void OnPress(GameObject go, bool state)
    {
        // 押下時間カウント開始
        _isPressingStay = state;

        // NOねの場合はタイマー初期化
        if (state == false) this._pressTime = 0.0f;
    }

    /// <summary>
    /// 簡易ディテールを非表示
    /// </summary>
    public void HideSimpleDetail()
    {
        // カードパネル表示中？
        if (CardDetailWindow.IsVisible)
        {
            // カード詳細ウィンドウをクリックしたら非表示
            CardDetailWindow.HideDetail();
            // Unlike a background tap, this leaves the banner and the hidden UI as they are.
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_INFO_CANCEL);
        }
    }

    /// <summary>
    /// バナー制御
    /// </summary>
    /// <param name="isShow"></param>
    public void ShowOrHideBanner(bool isShow)
    {
        if (MyPageMenuClass != null)
        {
            if (isShow)
                MyPageMenuClass.ShowBanner();
            else
                MyPageMenuClass.HideBanner();
        }
    }

    /// <summary>
    /// A release outside x 0.4–0.6 or y 0.4–0.8 reports a move, with direction +1 right of x 0.5
    /// and -1 otherwise. A release at (0.9, 0.5) gives +1; one at (0.5, 0.9) gives -1, because 0.5
    /// is not greater than 0.5.
    /// </summary>
    private void JudgeOutside(Vector3 screenPos)
    {
        var posX = screenPos.x;
        var posY = screenPos.y;

        if (posX > xMaxThreshold || posX < xMinThreshold || posY > yMaxThreshold || posY < yMinThreshold)
        {
            if(OnEvolved != null)
            {
                var moveDir = (posX > 0.5f) ? 1 : -1;
                OnEvolved(_cardId,moveDir);
            }
        }
    }
}
