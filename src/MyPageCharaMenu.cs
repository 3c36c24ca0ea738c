/*
 * Drives the home page's ring of character cards as a horizontally scrolled carousel whose scroll
 * position is mapped to a rotation angle. Start clones forty textures spaced 100 units apart as
 * scroll targets, restores the saved centre index, and wires drag listeners that measure swipe
 * speed. In each Update, once the managers report ready, it converts the scroll x into an angle
 * and a card index, plays a scroll sound and refreshes the selected card when the index changes,
 * rotates CardMainObj, and applies inertia by decelerating _currentSpeed before snapping to the
 * nearest card. The centre index is persisted through PlayerPrefsWrapper only when
 * SaveCenterCardIndex is called.
 */
using System.Collections.Generic;
using UnityEngine;
using Wizard;

/// <summary>
/// マイページのカード管理
/// </summary>
public class MyPageCharaMenu : MonoBehaviour
{
  /// <summary>
  /// Inertia tuning: InitialSpeed scales the measured swipe speed into _currentSpeed,
  /// DecelerationBase is the starting deceleration, and DecelerationAdd raises it every second, so
  /// the carousel slows harder the longer it coasts.
  /// </summary>
  [SerializeField]
  private float InitialSpeed = 22f;
  [SerializeField]
  private float DecelerationBase = 3.5f;
  [SerializeField]
  private float DecelerationAdd = 10f;
  /// <summary>
  /// These are minimum swipe speeds, in world units per second from GetLastTouchPos; the whole
  /// swipe must reach DragSpeed and the closing window of samples must reach DragSpeed2 before
  /// inertia starts.
  /// </summary>
  [SerializeField]
  private float DragSpeed = 2.1f;
  [SerializeField]
  private float DragSpeed2 = 0.1f;
  [SerializeField]
  UIButton sinkaButton;

  [SerializeField]
  UILabel labelSinkaButton;

  [SerializeField]
  UITexture originalTex;

  [SerializeField]
  GameObject texBase;

  UITexture[] caharaTex;

  [SerializeField]
  MyPageCenterCard cardManager;

  [SerializeField]
  GameObject CardMainObj;

  [SerializeField]
  UIScrollView scroll;

  [SerializeField]
  GameObject scrollColliderObj;

  [SerializeField]
  UICenterOnChild scrollCenterOnChild;

  [SerializeField]
  UIButton cardDetailButton;

  [SerializeField]
  UILabel labelCardDetailButton;

  const float SCROLL_X_SIZE = 100.0f;
  private float _beforeCircleAngle;
  /// <summary>
  /// This is true while dragging toward negative x; a drag delta of the opposite sign flips it and
  /// restarts sampling.
  /// </summary>
  private bool _isClockwise = false;
  private float _currentSpeed = 0f;
  private float _currentDeceleration;
  /// <summary>
  /// Set by OnEnable so that the next Update refreshes the evolve button.
  /// </summary>
  private bool _isOnEnable = false;
  /// <summary>
  /// Starting at -1 makes the first index computed in Update count as a change.
  /// </summary>
  private int _oldIndex = -1;
  /// <summary>
  /// The first ready Update only snaps to the restored index and returns, because the managers may
  /// not be ready at Start.
  /// </summary>
  private bool _isFirstUpdate = true;

  int _currentIndex = 0;

  float _soundTimer = 0f;

  public bool IsForceActive { get; set; }

  public UIButton EvolutionButton
  {
    get { return sinkaButton; }
  }

  const string LABEL_BUTTON_EVO_TEXT = "Card_0030";
  const string LABEL_BUTTON_RETURN_TEXT = "Card_0067";

  /// <summary>
  /// スワイプ状態保持構造体
  /// </summary>
  private struct DragInfo
  {
    public float time;
    public float posX;
    public DragInfo(float time, float posX)
    {
      this.time = time;
      this.posX = posX;
    }
  }

  private IList<DragInfo> _dragInfoList;

  private void Start()
  {
      // The 40 matches loopScroll / SCROLL_X_SIZE = 4000 / 100 in Update, giving one texture per
      // index.
      caharaTex = new UITexture[40];

      for(int i = 0; i < 40; ++i)
      {
          caharaTex[i] = Instantiate(originalTex);
          caharaTex[i].transform.parent = texBase.transform;
          caharaTex[i].transform.localScale = new Vector3(0.35f, 0.35f, 1.0f);
          caharaTex[i].transform.transform.localPosition = new Vector3(i * SCROLL_X_SIZE, 0.0f, 0.0f);
          caharaTex[i].gameObject.name = i.ToString();
      }

      // The template is hidden once it has been cloned, so only the 40 copies show.
      originalTex.gameObject.SetActive(false);

      LoadCenterCardIndex();

      sinkaButton.onClick.Clear();
      sinkaButton.onClick.Add(new EventDelegate(() =>
      {
        // Presses are ignored while the card is still in its rotation tween.
        if (cardManager.CardDetail.IsCardObjRotateTween) return;
          cardManager.ChangeEvoDisplay(_currentIndex, 0);
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_MYPAGE_EVOLVE);

        GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_MYPAGE_EVO_1);
        GameMgr.GetIns().GetEffectMgr().Start(EffectMgr.EffectType.CMN_MYPAGE_EVO_1, new Vector3(0f,0.3f,0f), null);

        ChangeStateSinkaButton(_currentIndex);
      }));

      // ChangeStateSinkaButton only hides the button, whatever index it is given.
      ChangeStateSinkaButton(_currentIndex);

      if (_dragInfoList == null)
      {
          _dragInfoList = new List<DragInfo>();
      }
      // A tap stops any coasting.
      UIEventListener.Get(scrollColliderObj).onClick += (GameObject) =>
      {
          _currentSpeed = 0f;
      };

      UIEventListener.Get(scrollColliderObj).onDragStart += (GameObject) =>
      {
          _dragInfoList.Clear();
          _dragInfoList.Add(new DragInfo(Time.time, GetLastTouchPos().x));
      };

      UIEventListener.Get(scrollColliderObj).onDrag += (g, delta) =>
      {
          // A drag in the same direction adds a sample; a reversal stops coasting, flips the
          // direction and restarts the samples from this point.
          if(_isClockwise == (delta.x < 0f))
          {
              _dragInfoList.Add(new DragInfo(Time.time, GetLastTouchPos().x));
          }
          else
          {
              _currentSpeed = 0f;
              _isClockwise = !_isClockwise;
              _dragInfoList.Clear();
              _dragInfoList.Add(new DragInfo(Time.time, GetLastTouchPos().x));
          }
      };

      UIEventListener.Get(scrollColliderObj).onDragEnd += (GameObject) =>
      {
          //ドラッグの時間と座標距離と個数の取得します。
          _dragInfoList.Add(new DragInfo(Time.time, GetLastTouchPos().x));
          int count = _dragInfoList.Count - 1;
          _currentSpeed = 0f;

          // Zero elapsed time or zero distance cancels inertia here instead of dividing by zero.
          float time = Mathf.Abs(_dragInfoList[count].time - _dragInfoList[0].time);
          if (time <= float.Epsilon)
          {
              return;
          }
          float distance = Mathf.Abs(_dragInfoList[count].posX - _dragInfoList[0].posX);
          if (distance <= float.Epsilon)
          {
              return;
          }
          //取得したドラッグ情報から速度を算出
          float speed = distance / time;

          //指定した速度以下の場合は何もしません。
          if (speed < DragSpeed)
          {
              return;
          }

          //最後データと数個前のデータからドラッグの速度を再度取得(理由　:　一番最後のドラッグ速度で決めるとスクロールが上手くいかなかった為)
          int second = 2;
          // This compares the last sample with the one two samples before it, so a swipe that
          // slowed below DragSpeed2 at its end gets no inertia even if its average was fast.
          if (count >= second)
          {
              time = Mathf.Abs(_dragInfoList[count].time - _dragInfoList[count - second].time);
              if (time <= float.Epsilon)
              {
                  return;
              }
              distance = Mathf.Abs(_dragInfoList[count].posX - _dragInfoList[count - second].posX);
              if (distance <= float.Epsilon)
              {
                  return;
              }
              speed = distance / time;

              //指定した速度以下の場合は何もしません。
              if (speed < DragSpeed2)
              {
                  return;
              }
          }

          // For example, a swipe of 3 units in 0.5 s gives a speed of 6, so with InitialSpeed 22,
          // _currentSpeed becomes 22 × 6 × 0.1 = 13.2.
          _currentSpeed = InitialSpeed * speed * 0.1f;
          _currentDeceleration = DecelerationBase;
      };
  }

  /// <summary>
  /// All three readiness checks must pass before Update does any work.
  /// </summary>
  private bool IsAbleUpdate()
  {
    //=== Manager非同期問題対策 処理を止める ===
    //完全にManagerを生成し切るまでは、まだObjectが生成されていないので、CardEvoDisplayがNull落ちするため
    if (UIManager.GetInstance().getUIBase_CardManager().getCreateEndFlag() == false)
    {
      return false;
    }
    if (MyPageMenu.Instance.IsCardLoadFinish == false)
    {
      //まだカードの読込が終わっていない場合はスクロール動作はさせない
      return false;
    }
    if (cardManager.canMyPageCardMove() == false)
    {
      //マイページ全体が移動不可能状態の場合はスクロールもさせない
      return false;
    }
    return true;
  }

  /// <summary> フレーム処理 </summary>
  private void Update()
  {
    if (!IsAbleUpdate()) { return; }

    if (_isFirstUpdate)
    {
      _isFirstUpdate = false;
      // This uses SCROLL_X_SIZE, 100, as the spring strength, far above the 1 used after a swipe.
      ScrollCenterOn(_currentIndex, SCROLL_X_SIZE);
      return;
    }

    if (_soundTimer > 0f)
    {
      // Throttles the scroll sound to at most once every 0.1 s.
      _soundTimer -= Time.deltaTime;
    }
    if (_isOnEnable)
    {
      _isOnEnable = false;
      ChangeStateSinkaButton(_currentIndex);
    }

    //それぞれの割合を求める
    Vector3 createScrollPos = scroll.gameObject.transform.localPosition;
    float loopScroll = -4000f;
    float splitScroll = loopScroll / 360f;
    // There are 4000 scroll units per full turn, so splitScroll is about -11.11 units per degree,
    // and an x of -300 gives 27°.
    float circleAngle = createScrollPos.x / splitScroll;

    //オブジェクトのスクロールがポジションリセットしてるのでその値を回避する為に
    float circleScroll = (createScrollPos.x - (SCROLL_X_SIZE / 2f));
    // The half-card offset plus wrapping keeps circleScroll in [-4000, 0): x = -300 becomes -350,
    // and x = 60 becomes 10, which wraps to -3990.
    while (circleScroll >= 0f)
    {
      circleScroll += loopScroll;
    }
    while (circleScroll < loopScroll)
    {
      circleScroll -= loopScroll;
    }

    // Continuing the example, -350 gives index 3, so card 3 covers x from -250 down to -350; -3990
    // gives index 39.
    int newIndex = (int)Mathf.Abs(circleScroll / SCROLL_X_SIZE);

    //現在選ばれているキャラインデックスが変更した時実行
    if (_oldIndex != newIndex)
    {
      // The sound is skipped during a UI fade or while throttled, but the index is still updated.
      if (!UIManager.GetInstance().isFading() && _soundTimer <= 0f)
      {
        GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_CARD_SCROLL);
        _soundTimer = 0.1f;
      }
      _currentIndex = newIndex;

      //新しい値にする
      _oldIndex = _currentIndex;

      //カードの状態更新
      cardManager.UpdateSelectCard();

      ChangeStateSinkaButton(_currentIndex);
      GameMgr.GetIns().GetEffectMgr().Stop(EffectMgr.EffectType.CMN_MYPAGE_EVO_1);
    }

    //カード回転
    if (_beforeCircleAngle != circleAngle)
    {
      _beforeCircleAngle = circleAngle;
      CardMainObj.transform.eulerAngles = new Vector3(0, circleAngle, 0);
      cardManager.SetCardTransform();
    }
    if (_currentSpeed > 0f)
    {
      float deltaTime = Time.deltaTime;
      // The deceleration grows every frame; with the defaults it starts at 3.5 and gains 10 per
      // second, so the speed drops by about 8.5 over the first second.
      _currentDeceleration += DecelerationAdd * deltaTime;
      _currentSpeed -= _currentDeceleration * deltaTime;
      // Once the speed reaches zero or below, the else branch snaps to newIndex a single time;
      // later frames skip this block because _currentSpeed is no longer positive.
      if (_currentSpeed > 0f)
      {
        float val = _currentSpeed * deltaTime * (_isClockwise ? 1f : -1f);
        // Clockwise gives a positive scroll amount, and the result is scaled down by 10 before
        // being applied to the view.
        val = val / 10f;
        scroll.Scroll(val);
      }
      else
      {
          //最後にスクロールが中央で止まるように値を補正
        ScrollCenterOn(newIndex, 1f);   //← スワイプした後の動きを滑らかにするためSpring係数を小さい値にしている
      }
    }
  }

  void ChangeStateSinkaButton(int index)
  {
    // The index is not used; the button is always hidden.
    sinkaButton.gameObject.SetActive(false);
  }

  private void OnEnable()
  {
    //押すと初期化されちゃうので止めておく
    _currentSpeed = 0f;

    _isOnEnable = true;

    cardManager.CardDetail.ResetAngleCardObj();
    // While IsForceActive is set, the drag collider is disabled, so swipes and taps on it are
    // ignored.
    scrollColliderObj.SetActive(!IsForceActive);
  }

  private void OnDisable()
  {
    if (cardManager.CardDetail.CardDetailWindow == null)
    {
      return;
    }
    cardManager.CardDetail.CardDetailWindow.HideDetail();
  }

  private void LoadCenterCardIndex()
  {
    // The restored value is used unchanged as the caharaTex index for the first snap in Update.
    _currentIndex = PlayerPrefsWrapper.GetValue(PlayerPrefsWrapper.HOME_CENTER_CARD_INDEX);
  }

  public void SaveCenterCardIndex()
  {
    PlayerPrefsWrapper.SetValue(PlayerPrefsWrapper.HOME_CENTER_CARD_INDEX, _currentIndex);
  }

  public int getNowSelIndex()
  {
    return _currentIndex;
  }

  private Vector2 GetLastTouchPos()
  {
      // Returns a world-space point, so the speeds compared with DragSpeed are in world units.
      return UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastEventPosition);
  }

  private void ScrollCenterOn(int index)
  {
      scrollCenterOnChild.CenterOn(caharaTex[index].transform);
  }

  private void ScrollCenterOn(int index, float springStrength)
  {
      // Temporarily overrides the spring strength for this CenterOn and then restores it, so other
      // centring keeps its usual strength.
      float pre = scrollCenterOnChild.springStrength;
      scrollCenterOnChild.springStrength = springStrength;
      scrollCenterOnChild.CenterOn(caharaTex[index].transform);
      scrollCenterOnChild.springStrength = pre;
  }

  void OnCardDetailClick()
  {
    // Switches to the Page4 tab and keeps the footer's selected index in step with it.
    MyPageMenu.Instance.ChangeMenu((int)MyPageMenu.PageTab.Page4, false);
    UIManager.GetInstance()._Footer.UpdateCurrentIndex((int)MyPageMenu.PageTab.Page4);
    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SWITCH_MENU);
  }

  /// <summary>
  /// カード詳細ボタンの表示・非表示
  /// </summary>
  /// <param name="isShow"></param>
  public void ShowOrHideDetailButton(bool isShow)
  {
    if (cardDetailButton != null)
    {
      MonoUtils.SetActive(cardDetailButton, isShow);
    }
  }
}
