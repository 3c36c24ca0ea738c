using System;
using UnityEngine;

/// <summary>
/// The mulligan's screen: its title, the centre panels, the zone where cards are put back, the
/// submit button and the time left to choose.
/// </summary>
public class MulliganInfoControl : MonoBehaviour
{
    /// <summary>Seconds a side has to choose.</summary>
    public const float MULLIGAN_TIME = 30f;

    public UIButton SubmitBtn;
    [SerializeField] private GameObject _title;
    [SerializeField] private GameObject _centerUI;
    [SerializeField] private GameObject _opponentCenterUI;
    [SerializeField] private GameObject _timerUI;
    [SerializeField] private UILabel _timerLabel;
    [SerializeField] private UIWidget _abandonZonePlayer;
    [SerializeField] private GameObject _keepZonePlayer;

    private float _timeLeft = MULLIGAN_TIME;
    private bool _isTimerRunning;
    private bool _isPlayerReady;

    /// <summary>Raised when the mulligan screen opens and choosing starts.</summary>
    public event Action OnStartMulligan;

    /// <summary>Raised when the time to choose runs out.</summary>
    public event Action OnTimeUp;

    public bool IsPlayerReady { get { return _isPlayerReady; } }
    public float TimeLeft { get { return _timeLeft; } }

    public UIWidget GetAbandonZonePlayer()
    {
        return _abandonZonePlayer;
    }

    /// <summary>Where the player's opening hand lies.</summary>
    public GameObject GetKeepZonePlayer()
    {
        return _keepZonePlayer;
    }

    public void ShowMulliganUI()
    {
        SetActive(_title, true);
        SetActive(_centerUI, true);
        SetActive(_opponentCenterUI, true);
        OnStartMulligan?.Invoke();
    }

    public void ShowTimerUI()
    {
        SetActive(_timerUI, true);
        _isTimerRunning = true;
    }

    public void HideMulliganTitle()
    {
        SetActive(_title, false);
    }

    public void HideMulliganCenterUI()
    {
        SetActive(_centerUI, false);
    }

    public void HideMulliganOpponentCenterUI()
    {
        SetActive(_opponentCenterUI, false);
    }

    /// <summary>More time to choose, as a resumed battle gets.</summary>
    public void SetExtendTime(float extendTime)
    {
        _timeLeft += extendTime;
    }

    /// <summary>The player has chosen: the timer stops and the button can no longer be pressed.</summary>
    public void SetPlayerReady()
    {
        _isPlayerReady = true;
        _isTimerRunning = false;
        if (SubmitBtn != null)
        {
            SubmitBtn.isEnabled = false;
        }
        SetActive(_timerUI, false);
    }

    private void Update()
    {
        if (!_isTimerRunning)
        {
            return;
        }
        _timeLeft = Mathf.Max(0f, _timeLeft - Time.deltaTime);
        if (_timerLabel != null)
        {
            _timerLabel.text = Mathf.CeilToInt(_timeLeft).ToString();
        }
        if (_timeLeft <= 0f)
        {
            _isTimerRunning = false;
            OnTimeUp?.Invoke();
        }
    }

    private static void SetActive(GameObject target, bool isActive)
    {
        if (target != null)
        {
            target.SetActive(isActive);
        }
    }
}
