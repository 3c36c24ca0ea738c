using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class MyPageBanner : MyPageBannerBase
{
    #region 型定義
    protected enum MoveSide
    {
        Left,
        Right,
    }
    #endregion

    #region 定数
    private const int SLIDE_LIMIT_VALUE = 30;
    private const string PAGER_OFF_SPRITE_NAME = "carousel_marker_off";
    private const string PAGER_ON_SPRITE_NAME = "carousel_marker_on";
    private const string CSV_NAME = "banner";
    #endregion

    #region パラメータ
    [SerializeField] protected UICenterOnChild _uiCenterOnChild;
    [SerializeField] protected GameObject _pagerPrefab;
    [SerializeField] protected UIWrapContent _uiWrapContent;
    [SerializeField] protected GameObject _pagerBaseObject;
    [SerializeField] protected GameObject _buttonBase;
    [SerializeField] protected GameObject _buttonLeftObject;
    [SerializeField] protected GameObject _buttonRightObject;

    protected bool _isAnimation = false;
    protected bool _isCanSlide = false;
    protected bool _isClickStart = false;
    protected Vector3 _touchPoint = Vector3.zero;

    protected int _bannerNo = 0;

    protected List<UISprite> _pagerSpriteList = null;

    protected float _updateTimer = 0.0f;

    protected GameObject _centerObject = null;

    protected bool _isLeftButtonPressed = false;
    protected bool _isRightButtonPressed = false;

    private float checkInterval = 5.0f;

    private float accuTime;

    // 背景画像のオブジェクト
    [SerializeField]
    private GameObject _bgObject;
    #endregion

    public UIScrollView scrollViewNt;

    #region 生成・破棄
    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start()
    {
        // イベントを付ける
        UIEventListener.Get(_buttonLeftObject).onPress = LeftButtonOnPress;
        UIEventListener.Get(_buttonRightObject).onPress = RightButtonOnPress;
        _buttonBase.SetActive(false);

        // Bgのレイヤー設定をMyPageのUILayerに変更してUIのカメラで映るように
         this.gameObject.transform.Find("Anchor/Bg").gameObject.GetComponent<UISprite>().enabled = false;

        this.gameObject.SetLayer(LayerMask.NameToLayer("MyPage"), true);

        EventDelegate.Add(NtBannerTextureHelper.instance.OnDownloadTextureDone, OnTextureMappingModify);
        instance = this;

        if (UIManager.IsIphoneX)
        {
            var parentRect = _pagerBaseObject.transform.parent;
            parentRect.localPosition = new Vector3(-160.0f, parentRect.localPosition.y, parentRect.localPosition.z);
        }

        scrollViewNt.isNtSpecaillBound = true;
        scrollViewNt.UpdateScrollbars();
        scrollViewNt.UpdatePosition();

        UIManager.GetInstance().AttachAtlas(this.gameObject, true);
    }

    #endregion

    #region 更新
    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
        if (IsCreateEnd == true)
        {
            slideMoveUpdate();

            if (_bannerList.Count > 1 && _isCanSlide == true)
            {
                // 自動スライドの処理
                _updateTimer += Time.deltaTime;
                float changeTime = _bannerList[_bannerNo]._changeTime;
                if (_updateTimer >= changeTime)
                {
                    SlideStartSetting(MoveSide.Right);
                }
            }

            // ボタンでのスライドの処理
            if (_isCanSlide == true)
            {
                if (_isLeftButtonPressed == true)
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
                    SlideStartSetting(MoveSide.Left);
                }
                else if (_isRightButtonPressed == true)
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);
                    SlideStartSetting(MoveSide.Right);
                }
            }
        }

    }
    #endregion

    #region 非公開メソッド

    /// <summary>
    /// バナー画像作成
    /// </summary>
    protected override IEnumerator CreateBannerImage()
    {
        _bannerList = new List<BannerInfo>(Wizard.Data.MyPage.data._bannerList);

        // 現在開催中で有効なバナーが存在しない場合、ここで終了
        if (!IsEnableBanner)
        {
            this.gameObject.SetActive(false);
            yield break;
        }

        // バナー画像読み込み終了まで待つ
        yield return LoadBannerImage();

        // UIWrapContent内のプレハブ破棄
        for (int i = 0; i < _uiWrapContent.transform.childCount; ++i)
        {
            Destroy(_uiWrapContent.transform.GetChild(i).gameObject);
        }
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < _bannerList.Count; ++i)
        {
            // バナー生成
            GameObject cloneBanner = Instantiate(_bannerImagePrefab);
            cloneBanner.transform.SetParent(_uiWrapContent.transform);
            cloneBanner.transform.localScale = Vector3.one;
            cloneBanner.transform.localPosition = Vector3.zero;
            _bannerList[i].BannerGameObject = cloneBanner;
        }
        _uiWrapContent.onInitializeItem = _OnInitializeItem;
        _uiWrapContent.SortBasedOnScrollMovement();
        _uiCenterOnChild.onFinished = _OnFinishedCenterChild;

        // バナー数が一つの場合、配置変更、ページャー非表示を行う。
        if (_bannerList.Count > 1)
        {
            // ２つ目以降のオブジェクトを、一つ目のオブジェクトの左側に配置する。
            GameObject zeroObject = _uiWrapContent.transform.Find("0").gameObject;
            GameObject LastObject = _uiWrapContent.transform.Find((_bannerList.Count - 1).ToString()).gameObject;
            LastObject.transform.localPosition = new Vector3(zeroObject.transform.localPosition.x - _uiWrapContent.itemSize, zeroObject.transform.localPosition.y, zeroObject.transform.localPosition.z);

            // 現在表示中のバナー箇所のみOn表示、残り箇所はOff表示
            if (_pagerSpriteList != null)
            {
                for (int i = 0; i < _pagerSpriteList.Count; ++i)
                {
                    // もともといた箇所は削除
                    Destroy(_pagerSpriteList[i].gameObject);
                }
            }
            _pagerSpriteList = new List<UISprite>();
            for (int i = 0; i < _bannerList.Count; ++i)
            {
                // 今表示している箇所のみOn、残り箇所はOff
                GameObject cloneObject = Instantiate(_pagerPrefab);
                cloneObject.transform.SetParent(_pagerBaseObject.transform);
                cloneObject.transform.localScale = Vector3.one;
                cloneObject.transform.localPosition = Vector3.zero;
                cloneObject.name = i.ToString();
                _pagerSpriteList.Add(cloneObject.GetComponent<UISprite>());
            }
            _PagerUpDate();

            // バナー数からx座標を計算して再配置
            UIGrid grid = _pagerBaseObject.GetComponent<UIGrid>();
            grid.enabled = true;
            float xPosition = -((grid.cellWidth * (_bannerList.Count - 1)) / 2);
            grid.transform.localPosition = new Vector3(xPosition, grid.transform.localPosition.y, grid.transform.localPosition.z);
        }
        else
        {
            _buttonBase.SetActive(false);
        }
        _pagerBaseObject.SetActive(false);

        // バナー数が複数であれば、スライダーを使用する。
        if (_bannerList.Count > 1)
        {
            _barObj.SetActive(true);

            float rate = ((float)(_barBg.width - 10) / (float)_bannerList.Count);
            _barThumb.width = (rate < 7) ? 7 : (int)rate;
            _barThumbRate = rate;
        }
        else
        {
            _barObj.SetActive(false);
        }

        _uiWrapContent.SortBasedOnScrollMovement();
        _uiWrapContent.WrapContent();
        _centerObject = _uiWrapContent.transform.Find(_bannerNo.ToString()).gameObject;
    }

    /// <summary>
    /// バナーがタッチされた時の処理
    /// </summary>
    protected void BannerOnPress(GameObject inObject, bool inState)
    {
        if (inState == true && Input.GetMouseButtonDown(0) == true)
        {
            _touchPoint = Input.mousePosition;
            _isClickStart = true;
            _isCanSlide = true;

            StartCoroutine(BannerPressAnimation(inObject));
        }
    }

    private void slideMoveUpdate()
    {
        if (_isAnimation == false)
        {
            _isCanSlide = true;
        }

        if (_isClickStart == true && Input.GetMouseButton(0) == true && _isCanSlide == true
            && UIManager.GetInstance().NowOpenDialog == null)
        {
            if (Input.mousePosition.x < _touchPoint.x - SLIDE_LIMIT_VALUE)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);

                SlideStartSetting(MoveSide.Right);
            }
            else if (Input.mousePosition.x > _touchPoint.x + SLIDE_LIMIT_VALUE)
            {
                GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SLIDE_BTN);

                SlideStartSetting(MoveSide.Left);
            }
        }
    }

    /// <summary>
    /// バナーの左ボタンのイベント処理
    /// </summary>
    protected void LeftButtonOnPress(GameObject inObject, bool isPressed)
    {
        _isLeftButtonPressed = isPressed;
        _OnFinishedCenterChild();
    }

    /// <summary>
    /// バナーの右ボタンのイベント処理
    /// </summary>
    protected void RightButtonOnPress(GameObject inObject, bool isPressed)
    {
        _isRightButtonPressed = isPressed;
        _OnFinishedCenterChild();
    }

    /// <summary>
    /// スライドのデータ設定
    /// </summary>
    protected void SlideStartSetting(MoveSide inMoveSide)
    {
        _isAnimation = true;
        _isCanSlide = false;
        _isClickStart = false;
        _touchPoint = Input.mousePosition;
        _updateTimer = 0.0f;

        // 次のバナーを計算
        if (inMoveSide == MoveSide.Left)
        {
            _bannerNo = ((_bannerNo - 1) < 0) ? _bannerList.Count - 1 : _bannerNo - 1;
        }
        else
        {
            _bannerNo = (_bannerNo + 1) % _bannerList.Count;
        }

        // バナー数が２の場合はスライドするもう一つのバナーを表示
        if (_bannerList.Count == 2)
        {
            GameObject nextBannerObject = _uiWrapContent.transform.Find(_bannerNo.ToString()).gameObject;
            Vector3 centerObjectPosition = _centerObject.transform.localPosition;
            if (inMoveSide == MoveSide.Left)
            {
                centerObjectPosition.x -= _uiWrapContent.itemSize;
                nextBannerObject.transform.localPosition = centerObjectPosition;
            }
            else
            {
                centerObjectPosition.x += _uiWrapContent.itemSize;
                nextBannerObject.transform.localPosition = centerObjectPosition;
            }
        }
        _centerObject = _uiWrapContent.transform.Find(_bannerNo.ToString()).gameObject;
        _uiCenterOnChild.CenterOn(_centerObject.transform);
        _PagerUpDate();
    }

    /// <summary>
    /// Item生成
    /// </summary>
    protected void _OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
    {
        int index = wrapIndex;

        UIEventListener.Get(go).onPress = BannerOnPress;
        go.name = index.ToString();
        // the banner is shown by the object the wrap gives it now
        _bannerList[index].BannerGameObject = go;
        InitializeEventHandler(go, _bannerList[index]);

        UIEventListener.Get(go).onClick += delegate (GameObject gameobject)
        {
            _isClickStart = false;
        };
    }

    /// <summary>
    /// センターになった時の処理
    /// </summary>
    protected void _OnFinishedCenterChild()
    {
        _isAnimation = false;
    }

    /// <summary>
    /// ページャーの更新
    /// </summary>
    protected void _PagerUpDate()
    {
        if (_bannerList.Count > 1)
        {
            // Pager更新
            for (int i = 0; i < _bannerList.Count; ++i)
            {
                if (_pagerSpriteList != null && i < _pagerSpriteList.Count)
                {
                    if (i == _bannerNo)
                    {
                        // 表示中のものはOn表示
                        _pagerSpriteList[i].spriteName = PAGER_ON_SPRITE_NAME;
                    }
                    else
                    {
                        // 非表示のものはOff表示
                        _pagerSpriteList[i].spriteName = PAGER_OFF_SPRITE_NAME;
                    }
                }
            }
            float xPosition = _bannerNo * _barThumbRate + 5.0f;
            Vector3 localPos = _barThumb.transform.localPosition;
            localPos.x = xPosition;
            if (localPos.x + _barThumb.width > _barBg.width - 5)
            {
                localPos.x = _barBg.width - 5 - _barThumb.width;
            }
            _barThumb.transform.localPosition = localPos;
        }
    }

    /// <summary>
    /// バナーがタッチされた時のアニメーション
    /// </summary>
    private IEnumerator BannerPressAnimation(GameObject inTweenObject)
    {
        TweenScale tweenScaleComponent = inTweenObject.GetComponent<TweenScale>();

        // tweenが存在しなければ終了
        if (!tweenScaleComponent)
        {
            yield break;
        }

        // フォワード再生
        tweenScaleComponent.PlayForward();

        // リリースされるまで待つ
        while (Input.GetMouseButton(0))
        {
            yield return null;
        }

        // リバース再生
        tweenScaleComponent.PlayReverse();
    }
    #endregion

    #region 公開メソッド
    /// <summary>
    /// 押した状態で別の画面に行った時の処理
    /// </summary>
    protected void OnDisable()
    {
        // スライドできないようにする
        _isClickStart = false;
        // ダウンロードがまだなら終了
        StopCoroutine("_Download");
    }

    /// <summary>
    /// バナーを表示するためのオブジェクトの親を変更する
    /// </summary>
    public void SetChild(GameObject obj)
    {
        obj.transform.parent = _bgObject.transform;
    }
    #endregion
   #region Event

  /// <summary>
  /// テクスチャマッピングが完了した時
  /// </summary>
  private void OnTextureMappingModify()
  {
    if( null==_bannerList )return;

    if( NtBannerTextureHelper.instance.GetTextureAmount() == _bannerList.Count )
    {
      _isCreate = true;
    }

    if( null != _uiWrapContent )
    {
      for( int i = 0;i < _uiWrapContent.transform.childCount;++i )
      {
        Transform child = _uiWrapContent.transform.GetChild( i );
        int index = int.Parse( child.name );
        child.name = index.ToString();
        UITexture texture = child.gameObject.GetComponent<UITexture>();
        if( null == texture.mainTexture && i < _bannerList.Count )
        {
          string url = _bannerList[index].ImageName;
          string fileName = url.Substring( url.LastIndexOf( "/" ) + 1 );
          Texture2D tex = NtBannerTextureHelper.instance.GetImage( fileName );
          texture.mainTexture = tex;
        }
      }
    }
  }
#endregion

  #region 注单静态变量

  /// <summary>
  /// 静态实例
  /// </summary>
  private static MyPageBanner _instance;

  public static MyPageBanner instance
  {
    get
    {
      return _instance;
    }
    set
    {
      _instance = value;
    }
  }

  #endregion
  #region UIParameter

  [SerializeField]
  private GameObject _barObj;

  [SerializeField]
  private UISprite _barBg;

  [SerializeField]
  private UISprite _barThumb;

  private float _barThumbRate = 0.0f;

  #endregion
}
