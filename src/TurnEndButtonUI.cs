using UnityEngine;

/// <summary>
/// The turn end button beside the play points: shown and pressable on the side's turn, the
/// countdown of the time left and the pulse that says nothing is left to do. A press is passed to
/// the battle's button control.
/// </summary>
public class TurnEndButtonUI : MonoBehaviour, ITurnEndButtonUI
{
    private const string LABEL_NAME = "Label";
    private const string TIMER_LABEL_NAME = "TimerLabel";
    private const string PULSE_EFFECT_NAME = "PulseEffect";
    /// <summary>Seconds of the countdown when the time left is not set.</summary>
    private const float DEFAULT_COUNTDOWN_SECONDS = 20f;

    private UIButton _button;
    private UILabel _label;
    private UILabel _timerLabel;
    private GameObject _pulseEffect;
    private float _countdown = -1f;

    /// <summary>While set, the button stays hidden whatever asks to show it.</summary>
    public bool _isButtonForcedOff { get; set; }
    /// <summary>While set, the look of whose turn it is does not change.</summary>
    public bool _isChangeViewLock { get; set; }

    public GameObject GameObject { get { return gameObject; } }

    /// <summary>Whether the label is shown on the button.</summary>
    public bool GetEnableLabel { get { return Label != null && Label.enabled; } }

    private UIButton Button
    {
        get
        {
            if (_button == null)
            {
                _button = GetComponentInChildren<UIButton>(true);
            }
            return _button;
        }
    }

    private UILabel Label
    {
        get
        {
            if (_label == null)
            {
                _label = FindChild<UILabel>(LABEL_NAME);
            }
            return _label;
        }
    }

    private UILabel TimerLabel
    {
        get
        {
            if (_timerLabel == null)
            {
                _timerLabel = FindChild<UILabel>(TIMER_LABEL_NAME);
            }
            return _timerLabel;
        }
    }

    private GameObject PulseEffect
    {
        get
        {
            if (_pulseEffect == null)
            {
                var child = transform.Find(PULSE_EFFECT_NAME);
                _pulseEffect = child != null ? child.gameObject : null;
            }
            return _pulseEffect;
        }
    }

    private T FindChild<T>(string childName) where T : Component
    {
        var child = transform.Find(childName);
        return child != null ? child.GetComponent<T>() : null;
    }

    public Vector3 GetBtnPosition()
    {
        return transform.position;
    }

    public GameObject GetTurnEndButton()
    {
        return Button != null ? Button.gameObject : gameObject;
    }

    /// <summary>The button is pressable, and its label shown, only on the side's own turn.</summary>
    public void ChangeButtonView(bool isMyTurn)
    {
        if (_isChangeViewLock)
        {
            return;
        }
        if (Label != null)
        {
            Label.enabled = isMyTurn;
        }
        if (isMyTurn)
        {
            EnableButton();
        }
        else
        {
            DisableButton();
        }
    }

    public void ShowBtn(bool canPlayerEndTurnImmediately = false, string log = "")
    {
        if (_isButtonForcedOff)
        {
            return;
        }
        gameObject.SetActive(true);
        ChangeButtonView(true);
        if (canPlayerEndTurnImmediately)
        {
            EnableEndTurnPulsateEffect();
        }
        else
        {
            DisableEndTurnPulsateEffect();
        }
    }

    public void HideBtn()
    {
        DisableButton();
        DisableEndTurnPulsateEffect();
        HideAnimation();
    }

    public void HideAnimation()
    {
        _countdown = -1f;
        if (TimerLabel != null)
        {
            TimerLabel.gameObject.SetActive(false);
        }
        ChangeButtonView(false);
    }

    public void EnableButton()
    {
        if (Button != null && !_isButtonForcedOff)
        {
            Button.isEnabled = true;
        }
    }

    public void DisableButton()
    {
        if (Button != null)
        {
            Button.isEnabled = false;
        }
    }

    /// <summary>Shows the seconds left, in red when little is left.</summary>
    public void SettingTimer(float second, bool isRed)
    {
        _countdown = second;
        if (TimerLabel == null)
        {
            return;
        }
        TimerLabel.gameObject.SetActive(second >= 0f);
        TimerLabel.text = Mathf.CeilToInt(Mathf.Max(0f, second)).ToString();
        TimerLabel.color = isRed ? Color.red : Color.white;
    }

    public void StartTurnEndCountdown()
    {
        SettingTimer(_countdown > 0f ? _countdown : DEFAULT_COUNTDOWN_SECONDS, false);
    }

    /// <summary>The button looks as the battle left it after a resumed battle is rebuilt.</summary>
    public void Recovery()
    {
        var battleMgr = BattleManagerBase.GetIns();
        bool isMyTurn = battleMgr != null && battleMgr.BattlePlayer.IsSelfTurn && !battleMgr.IsBattleEnd;
        if (isMyTurn)
        {
            ShowBtn();
        }
        else
        {
            HideBtn();
        }
    }

    public void EnableEndTurnPulsateEffect()
    {
        if (PulseEffect != null)
        {
            PulseEffect.SetActive(true);
        }
    }

    public void DisableEndTurnPulsateEffect()
    {
        if (PulseEffect != null)
        {
            PulseEffect.SetActive(false);
        }
    }

    private void Update()
    {
        if (_countdown <= 0f)
        {
            return;
        }
        _countdown -= Time.deltaTime;
        SettingTimer(Mathf.Max(0f, _countdown), _countdown <= 5f);
    }
}
