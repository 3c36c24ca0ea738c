using System.Collections;
using UnityEngine;

/// <summary>
/// A watch over time in a realtime battle: once started it checks, every frame, how long it has
/// run (from startTick) and acts when its limit is passed. Started again, it counts from zero.
/// The checks run on the battle's coroutine host, so they stop with the battle.
/// </summary>
public abstract class NetworkBattleIntervalCheckerBase
{
    /// <summary>When the checker was started (absolute ticks); 0 while it is reset.</summary>
    protected long startTick;

    private bool _isStarted;
    private Coroutine _coroutine;

    public bool IsStarted()
    {
        return _isStarted;
    }

    /// <summary>Starts counting from now; a running checker starts over.</summary>
    public virtual void StartChecker(string log = "")
    {
        startTick = Cute.TimeUtil.GetAbsoluteTime().Ticks;
        _isStarted = true;
        if (_coroutine == null)
        {
            _coroutine = BattleCoroutine.GetInstance().StartCoroutine(CheckLoop());
        }
    }

    public void StartCheckerIfNotStarted()
    {
        if (!_isStarted)
        {
            StartChecker();
        }
    }

    /// <summary>Stops the checks; the time counted so far is kept.</summary>
    public virtual void StopChecker()
    {
        _isStarted = false;
    }

    /// <summary>Stops the checks for good and resets the time.</summary>
    public virtual void FinishChecker()
    {
        StopChecker();
        InitTimer();
    }

    protected void InitTimer()
    {
        startTick = 0;
    }

    /// <summary>One check; the kinds compare the time since startTick with their limits.</summary>
    protected virtual void IntervalCheck()
    {
    }

    private IEnumerator CheckLoop()
    {
        while (true)
        {
            yield return null;
            if (_isStarted)
            {
                IntervalCheck();
            }
        }
    }
}
