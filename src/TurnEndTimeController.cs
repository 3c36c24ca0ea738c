using UnityEngine;
using Wizard.Battle.View.Vfx;

/// <summary>
/// The time limit of this side's turn in a realtime battle: counts down while the turn runs,
/// shows the last seconds on the turn end button (red at the very end) and ends the turn when
/// the time is up.
/// </summary>
public class TurnEndTimeController
{
    /// <summary>Seconds a turn may last.</summary>
    public const float TURN_TIME = 90f;
    /// <summary>The button shows the time left from here on.</summary>
    private const float SHOW_TIMER_TIME = 20f;
    /// <summary>The time left turns red from here on.</summary>
    private const float RED_TIMER_TIME = 10f;

    protected readonly BattleManagerBase _battleMgr;
    protected readonly BattlePlayer _battlePlayer;
    protected readonly ITurnEndButtonUI _turnEndButton;

    private bool _isCountdownRunning;
    private float _timeLeft;
    private bool _isShowingTimer;

    /// <summary>Whether the time runs down (a watcher's copy only shows the button).</summary>
    protected virtual bool IsTurnTimeDecrement { get; set; }

    public TurnEndTimeController(BattleManagerBase battleMgr, BattlePlayer battlePlayer, ITurnEndButtonUI turnEnd)
    {
        _battleMgr = battleMgr;
        _battlePlayer = battlePlayer;
        _turnEndButton = turnEnd ?? new NullTurnEndButtonUi();
        IsTurnTimeDecrement = true;
    }

    public bool IsCountdownRunning()
    {
        return _isCountdownRunning;
    }

    /// <summary>The turn started: its full time runs from now.</summary>
    public void StartCountDown(string log)
    {
        _isCountdownRunning = true;
        _timeLeft = TURN_TIME;
        _isShowingTimer = false;
    }

    /// <summary>The turn ended: the count stops and the button's timer goes.</summary>
    public void EndCountDown(string log)
    {
        _isCountdownRunning = false;
        if (_isShowingTimer)
        {
            _isShowingTimer = false;
            _turnEndButton.HideAnimation();
        }
    }

    /// <summary>Moves the end of the turn: a negative time is time already spent (a rebuilt battle).</summary>
    public void SetExtendTime(float extendTime)
    {
        _timeLeft = Mathf.Clamp(TURN_TIME + extendTime, 0f, TURN_TIME);
    }

    /// <summary>Time left of the running turn, in seconds.</summary>
    public float TimeLeft
    {
        get { return _timeLeft; }
    }

    public void Update(float dt)
    {
        if (!_isCountdownRunning || !IsTurnTimeDecrement)
        {
            return;
        }
        _timeLeft -= dt;
        if (_timeLeft <= SHOW_TIMER_TIME)
        {
            if (!_isShowingTimer)
            {
                _isShowingTimer = true;
                _turnEndButton.StartTurnEndCountdown();
            }
            UpdateTimerPosition(Mathf.Max(_timeLeft, 0f), TouchControl.KeepAlertCard != null);
        }
        if (_timeLeft <= 0f && CompulsionTurnEnd())
        {
            EndCountDown("CompulsionTurnEnd");
        }
    }

    /// <summary>The time is up: the turn is ended for the player. Returns whether it was.</summary>
    protected virtual bool CompulsionTurnEnd()
    {
        if (!_battlePlayer.IsSelfTurn || _battleMgr.IsBattleEnd)
        {
            return false;
        }
        _battleMgr.TouchControl.SelectCancelActCard();
        _battleMgr.VfxMgr.RegisterSequentialVfx(_battleMgr.OperateMgr.PlayerTurnEnd(true));
        return true;
    }

    /// <summary>Shows the seconds left on the button, red at the end.</summary>
    protected virtual void UpdateTimerPosition(float timeDifference, bool isShowingAlert)
    {
        _turnEndButton.SettingTimer(Mathf.Ceil(timeDifference), timeDifference <= RED_TIMER_TIME);
    }
}
