/*
 * Drives the entrance and idle motion of one to four home card panels. SetCardPanelList stores and
 * numbers the panels, and, when _panel is null, captures each UIPanel and current local position
 * as its rest position. StartCardPanelAnimation parks the cards off screen, then Update walks
 * Start → Move → Color → End. The cards are placed transparent at x -1000, tweened to rest with
 * staggered delays and faded in, and then they sway for as long as the state stays End. OnClicked
 * adds a two-turn spin to one card. Nothing updates while _panel is null.
 */
using System;
using UnityEngine;


/// <summary>
/// ホームタブ　カードパネルのアニメーション
/// </summary>
public class MyPageCardPanelAnimation : MonoBehaviour
{
    /// <summary>
    /// UpdateCard advances states by incrementing _state, so the declared order is the run order.
    /// </summary>
    public enum State
    {
        Start,        // 開始
        Move,         // カーニバルカード移動
        Color,        // 色変更
        End,          // 終了
    }

    private const float RANDOM_TIMER_RANGE = 0.3f;      // 揺れの補正値
    private const float ORIGINAL_POS_X = -22100;        // 画面外の位置
    private const float COLOR_TIME = 0.6f;              // 変色時間
    private const float START_WAIT_TIMER = 0.05f;       // 待機時間
    private const float CARD_ORIGINAL_POS_X = -1000;    // オリジナルの位置
    private const float CARD_DELAY_FACTOR = 0.03f;      // 遅延値
    /// <summary>
    /// Tween duration used for every card in cut mode, which makes the move near-instant.
    /// </summary>
    private const float CARD_TIME_MOTION = 0.0001f;     // modeによって変更する
    private const float CARD_TIME_BASE = 0.2f;         // ベースの時間
    private const float CARD_TIME_FACTOR = 0.03f;       // 時間補正
    private const float ALPHA_FACTOR = 4;               // 透過の時間補正

    private float ClickRotateTimeTotal = 0.0f;
    private float ClickRotateTime      = 0.0f;
    private float ClickIndex           = 0.0f;

    /// <summary>
    /// Switches the Move step to near-instant tweens and no sound.
    /// </summary>
    private bool _isCutCardMotion;      // カードカットモードか

    private State _state;

    private float _timer;               // タイマー
    private float[] _randomTimer;       // 揺れのタイマー
    private int[] _randomDir;           // 揺れの方向

    private GameObject[] _cardPanel;    // パネル
    private UIPanel[] _panel;           // UIPanelはx,zが反映されないので
    private Vector3[] _defaultPosition; // デフォルト位置

    private bool isUseNewPosX = false;      // 新カードリストの座標変更がありか
    private bool isUseNewFloatPos = false;  // 新カードリストの揺れ設定の変更がありか
    private float newFloatPosX;             // 揺れの設定 x
    private float newFloatPosY;             // 揺れの設定 y

    /// <summary>
    /// カード移動中？
    /// </summary>
    public bool IsCardMoving
    {
        // Reports moving while a click spin is still running, even after the entrance has ended.
        get
        {
            // 回転が終わってから
            if (this.ClickRotateTime > 0.0f) return true;

            // カードが動いていない場合は問題ない
            return (_state != State.End);
        }
    }

    /// <summary>
    /// Sway amplitude in degrees for the Y rotation in End; SetCardFloatPos can overwrite it.
    /// </summary>
    private float RANDOM_FACTOR = 5.0f;   // 揺れの補正値

    #region 新カードホーム UI

    private float newDefaultPosX = -155;
    private float[] newFloatAnlge = { 0.0f, 0.0f, -2.0f };

    #endregion // 新カードホーム UI




    /// <summary>
    /// 最初のアニメーションに使うカードリストの変更
    /// </summary>
    /// <param name="list"></param>
    public void SetCardPanelList(GameObject[] list)
    {
        // Copies the references into a new array sized to the list; each panel's Index is its
        // position here.
        _cardPanel = new GameObject[list.Length];
        for (int i = 0; i < list.Length; ++i)
        {
            _cardPanel[i] = list[i];
            MyPageCardPanel panel = list[i].GetComponent<MyPageCardPanel>();
            if (panel != null)
            {
                panel.Index = i;
            }
        }
        InitRandom();

        // 再度初期化
        InitializePanel();
    }

    /// <summary>
    /// アニメーションの設定初期化
    /// </summary>
    public void UpdateCardPanelDefaultPosition(Vector3[] newPosition)
     {
        // Replaces the rest positions the Start and Move steps read, without touching _panel.
        this._defaultPosition = newPosition;
    }

    /// <summary>
    /// パネルの座標等をアサインしていない場合は初期化する
    /// </summary>
    public void PanelClear()
    {
        this._panel = null;
    }

    private void InitializePanel()
    {
        if (_panel == null)
        {
            _panel = new UIPanel[_cardPanel.Length];
            _defaultPosition = new Vector3[_cardPanel.Length];
            for (int i = 0; i < _cardPanel.Length; ++i)
            {
                GameObject panel = _cardPanel[i];
                _panel[i] = panel.GetComponent<UIPanel>();
                _defaultPosition[i] = panel.transform.localPosition;
            }
        }
    }

    /// <summary>
    /// カード移動開始
    /// </summary>
    /// <param name="isCutCardMotion">カットインか</param>
    public void StartCardPanelAnimation(bool isCutCardMotion = false)
    {
        _state = State.Start;
        _timer = 0;
        _isCutCardMotion = isCutCardMotion;

        for (int i = 0; i < _cardPanel.Length; ++i)
        {
            GameObject card = _cardPanel[i];
            Vector3 vec = card.transform.transform.localPosition;
            // Parks each card off screen and stops its tweens, so that no earlier move pulls it
            // back before the Start step places it.
            vec.x = ORIGINAL_POS_X;
            card.transform.transform.localPosition = vec;
            iTween.Stop(card);
        }
    }

    /// <summary>
    /// カードの移動を強制終了
    /// ※ StartCardPanelAnimation()を呼ぶと、カードを最大5枚までランダムに表示させる処理があり高負荷なため、
    ///   カード移動を完了させるにはStartCardPanelAnimation()を呼ばず、こちらを使用する。
    /// </summary>
    public void SkipMoveAnimation()
    {
        // Jumps to the sway state and forces full opacity without moving the cards.
        _state = State.End;
        ColorChange(true);
    }

    void Update()
    {
        if (_panel == null)
        {
            return;
        }
        // UpdateCard runs only after InitializePanel has filled _panel.
        UpdateCard();
    }

    private static readonly float[] ANGLES_1 = { 0.0f };
    private static readonly float[] ANGLES_2 = { 5.0f, -5.0f };
    private static readonly float[] ANGLES_3 = { 5.0f, 0.0f, -5.0f };
    private static readonly float[] ANGLES_4 = { 5.0f, 0.0f, -5.0f, 0.0f };

    /// <summary>
    /// カードの更新
    /// </summary>
    void UpdateCard()
    {
        // The tilt table is picked by panel count and indexed directly, so the count must be 1 to
        // 4; three cards get tilts of 5, 0 and -5 degrees.
        float[] angles = (new[] { null, ANGLES_1, ANGLES_2, ANGLES_3, ANGLES_4 })[_cardPanel.Length];

        if (_panel == null)
        {
            return; // nullの事もあるので
        }

        switch (_state)
        {
            case State.Start:
                ClickRotateTime = 0; 
                _timer += Time.deltaTime;
                for (int i = 0; i < _cardPanel.Length; ++i)
                {
                    GameObject card = _cardPanel[i];
                    Vector3 vec = card.transform.transform.localPosition;
                    vec.x = CARD_ORIGINAL_POS_X;
                    vec.y = _defaultPosition[i].y;
                    card.transform.transform.localPosition = vec;
                    // Repeated every frame of Start, so the cards stay fixed at x -1000,
                    // transparent and tilted until the wait ends.
                    card.transform.transform.localEulerAngles = new Vector3(0, 0, angles[i]);
                }
                for (int i = 0; i < _cardPanel.Length; ++i)
                {
                    _panel[i].alpha = 0;
                }
                // Holds the Start step for at least 0.05 s before the tweens begin.
                if (_timer >= START_WAIT_TIMER)
                {
                    _state += 1;
                }
                break;

            case State.Move:
                for (int i = 0; i < _cardPanel.Length; ++i)
                {
                    float posX = _defaultPosition[i].x;

                    // Runs for one frame. Card i starts after i × 0.03 s and lasts 0.2 + i × 0.03
                    // s, so card 2 starts at 0.06 s and takes 0.26 s. In cut mode only the
                    // duration shrinks to 0.0001 s, and the delays stay.
                    iTween.MoveTo(_cardPanel[i], iTween.Hash("x", posX, "time", _isCutCardMotion ? CARD_TIME_MOTION : CARD_TIME_BASE + i * CARD_DELAY_FACTOR, "delay", i * CARD_DELAY_FACTOR, "islocal", true, "easetype", iTween.EaseType.easeOutExpo));
                }
                if (!_isCutCardMotion)
                {
                    GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_SWITCH_MENU_CARD);
                }
                _state += 1;
                break;

            case State.Color:
                // _timer is not reset after Start, so the fade phase ends once the combined time
                // reaches 0.6 s.
                _timer += Time.deltaTime;
                ColorChange();
                if (_timer >= COLOR_TIME)
                {
                    // Forces full opacity, resets the timer and picks new sway directions and
                    // phases for End.
                    ColorChange(true);
                    _state += 1;
                    _timer = 0;
                    InitRandom();
                }
                break;

            case State.End:
                for (int i = 0; i < _cardPanel.Length; ++i)
                {
                    float AngleZ = 0.0f;
                    // Only the clicked card spins, and only while its spin time remains.
                    if (i == ClickIndex && ClickRotateTime > 0)
                    {
                        ClickRotateTime -= Time.deltaTime;
                        if(ClickRotateTime < 0)
                        {
                            ClickRotateTime = 0;
                            _state = State.End;
                        }

                        // t is the elapsed fraction, and 1 - (t - 1)^4 is an ease-out curve scaled
                        // to 720 degrees. At t = 0.5 this gives 0.9375, or 675 degrees. The frame
                        // that reaches zero gives a full 720 degrees.
                        float step = (float)(ClickRotateTimeTotal - ClickRotateTime) / ClickRotateTimeTotal;
                        step--;
                        step = -(step * step * step * step - 1);
                        AngleZ = 720f * step;
                    }

                    _randomTimer[i] += Time.deltaTime;
                    // Each timer starts between -0.3 and 0, so each card begins swaying after its
                    // own random delay.
                    if (_randomTimer[i] >= 0)
                    {
                        // The spin is added to the Y rotation, which also sways by ±RANDOM_FACTOR
                        // with a period of 4π s. The Z rotation sways ±1 degree around the card's
                        // base tilt with a period of 2π s.
                        _cardPanel[i].transform.localEulerAngles = new Vector3(0, AngleZ + _randomDir[i] * RANDOM_FACTOR * Mathf.Sin(_randomTimer[i] / 2f), angles[i] + _randomDir[i] * Mathf.Sin(_randomTimer[i]));
                    }
                }
                break;
        }
    }

    /// <summary>
    /// カードパネルの角度を座標等を変更した時にリセット
    /// </summary>
    public void SetCardPanelAngle()
    {
        // Resets each card to its base tilt from the same table, so the count must again be 1 to
        // 4.
        float[] angles = (new[] { null, ANGLES_1, ANGLES_2, ANGLES_3, ANGLES_4 })[_cardPanel.Length];
        for (int i = 0; i < _cardPanel.Length; ++i)
        {
            _cardPanel[i].transform.localEulerAngles = new Vector3(0, 0, angles[i]);
        }
    }

    /// <summary>
    /// 色の変更
    /// </summary>
    private void ColorChange(bool isForceOpacity = false)
    {
        if(_panel == null)
        {
            return; // nullの事もあるので
        }

        for (int i = 0; i < _cardPanel.Length; ++i)
        {
            // Without forcing, alpha rises 4 per second, so a card fades from 0 to 1 in 0.25 s.
            if (_panel[i].alpha < 1.0f && !isForceOpacity)
            {
                float alpha = _panel[i].alpha;
                alpha += Time.deltaTime * ALPHA_FACTOR;
                if (alpha >= 1.0f)
                {
                    alpha = 1.0f;
                }
                    _panel[i].alpha = alpha;
            }
            else
            {
                _panel[i].alpha = 1.0f;
            }
        }
    }

    /// <summary>
    /// カードがクリックされた
    /// </summary>
    /// <param name="i"></param>
    public void OnClicked(int i, bool isPlaySe = true, bool skipCardRotation = false)
    {
        ClickRotateTimeTotal = 1.0f;
        // With skipCardRotation no spin runs, so IsCardMoving is not extended.
        ClickRotateTime = skipCardRotation ? 0f : ClickRotateTimeTotal;
        // The index is stored in a float field and compared with the int loop index in UpdateCard.
        ClickIndex = i;

        if (isPlaySe)
        {
            GameMgr.GetIns().GetSoundMgr().PlaySe(Se.TYPE.SYS_MENU_CARD);
        }
    }

    /// <summary>
    /// カードの移動を停止
    /// </summary>
    public void StopMove()
    {
        // Stops every tween and forces full opacity, leaving each card wherever it was when
        // stopped.
        _state = State.End;
        for (int i = 0; i < _cardPanel.Length; ++i)
        {
            iTween.Stop(_cardPanel[i]);

            // _panelはnullの事もあるので
            if (null != _panel)
            {
                _panel[i].alpha = 1.0f;
            }
        }
        InitRandom();
        ColorChange(true);
    }



    /// <summary>
    /// 揺れの方向、タイマーの初期化
    /// </summary>
    private void InitRandom()
    {
        _randomDir   = new int[_cardPanel.Length];
        _randomTimer = new float[_cardPanel.Length];

        for (int i = 0; i < _cardPanel.Length; ++i)
        {
            // Each card sways in a random direction, +1 or -1.
            _randomDir[i]   = (UnityEngine.Random.value > 0.5) ? 1 : -1;
            _randomTimer[i] = UnityEngine.Random.Range(-RANDOM_TIMER_RANGE, 0);
        }
    }


    /// <summary>
    /// カードの移動値を定義する
    /// </summary>
    /// <param name="x">座標x</param>
    public void SetDefaultMovePosX(float x)
    {
        this.newDefaultPosX = x;
        this.isUseNewPosX = true;
    }

    /// <summary>
    /// カードの揺れを定義しする
    /// </summary>
    /// <param name="posX"></param>
    /// <param name="posY"></param>
    /// <param name="factor"></param>
    public void SetCardFloatPos(float posX, float posY, float factor)
    {
        this.newFloatPosX = posX;
        this.newFloatPosY = posY;
        // The factor becomes the sway amplitude used in the End step; the x and y values are only
        // stored.
        this.RANDOM_FACTOR = factor;
        this.isUseNewFloatPos = true;
    }

    /// <summary>
    /// カードのアニメーション停止用
    /// </summary>
    public void EndCardState()
    {
        // Only switches to the sway state; running tweens and alpha are left as they are.
        this._state = State.End;
    }
}
