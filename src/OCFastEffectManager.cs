using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The effects of an offline competition's screens: the start of the competition, the count
/// down, the start button, the next round, the finish and the "click to continue" banners. An
/// effect asked for while its screen is not shown waits (addEffectDelay) until the screen calls
/// effectDelayCall. An effect ends by doing what it was played for (OCFAST_EFFECT_FUN).
/// </summary>
public class OCFastEffectManager
{
    /// <summary>What is done once an effect has played.</summary>
    public enum OCFAST_EFFECT_FUN
    {
        None,
        OC_SET_HISTORY,
        OC_NEXT_TURN,
        OC_FINISH,
        OC_FINISH_LOSE,
        OC_FINISH_RETIRE,
        OC_FINISH_HIDE,
        OC_FINISH_HIDE_RETIRE,
        OC_WAITING,
        OC_WAITING_RETIRE,
    }

    /// <summary>What the "click to continue" banner says of the player's round.</summary>
    public enum OCFAST_CONTINUE_TYPE
    {
        GO_IN,
        ELIMINATE,
        RUNNER_UP,
        CHAMPION,
    }

    private const float COMPETITION_START_TIME = 2.0f;
    private const float COMPETITION_FINISH_TIME = 2.0f;
    private const float TURN_TIME = 1.5f;
    private const float CLICK_CONTINUE_TIME = 2.0f;
    private const float NUM_COUNT_TIME = 3.0f;

    private static OCFastEffectManager _instance;

    /// <summary>The round's history is to be refreshed once the effect playing now ends.</summary>
    public bool isNeedSetHistory;
    /// <summary>The next round's effect plays once the banner shown now is clicked away.</summary>
    public bool isNeedPlayNextRoundEffect;
    /// <summary>The object the count down is shown on.</summary>
    public GameObject countDownObj;

    private readonly List<Action> _delayedEffects = new List<Action>();
    private readonly List<Action> _startEffectCallBacks = new List<Action>();
    private readonly List<Coroutine> _playing = new List<Coroutine>();
    private bool _isPlayingCompetitionStart;
    private bool _isPlayingClickContinue;

    public static OCFastEffectManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new OCFastEffectManager();
        }
        return _instance;
    }

    private void Play(IEnumerator effect)
    {
        _playing.Add(UIManager.GetInstance().StartCoroutine(effect));
    }

    #region waiting effects

    public void addEffectDelay(Action effect)
    {
        _delayedEffects.Add(effect);
    }

    public void addEffectDelay(Action<OCFAST_EFFECT_FUN> effect, OCFAST_EFFECT_FUN fun)
    {
        _delayedEffects.Add(() => effect(fun));
    }

    public void addEffectDelay(Action<OCFAST_CONTINUE_TYPE, OCFAST_EFFECT_FUN> effect, OCFAST_CONTINUE_TYPE type, OCFAST_EFFECT_FUN fun)
    {
        _delayedEffects.Add(() => effect(type, fun));
    }

    /// <summary>The screen of the waiting effects is shown: they play, in the order they were asked for.</summary>
    public void effectDelayCall()
    {
        List<Action> effects = new List<Action>(_delayedEffects);
        _delayedEffects.Clear();
        foreach (Action effect in effects)
        {
            effect();
        }
    }

    #endregion

    #region competition start

    public bool isPlayingCompetitionStartEffect()
    {
        return _isPlayingCompetitionStart;
    }

    /// <summary>What else waits for the start effect to end.</summary>
    public void addStartEffectCallBack(Action callBack)
    {
        _startEffectCallBacks.Add(callBack);
    }

    /// <summary>The competition starts: its effect plays, then onEnd and what waited for it run.</summary>
    public void playCompetitionStartEffect(GameObject parent, Action onEnd, bool isShowCountDown, bool isOwnerExist)
    {
        if (onEnd != null)
        {
            _startEffectCallBacks.Insert(0, onEnd);
        }
        _isPlayingCompetitionStart = true;
        Play(CompetitionStartEffectCo(isShowCountDown));
    }

    private IEnumerator CompetitionStartEffectCo(bool isShowCountDown)
    {
        yield return new WaitForSeconds(COMPETITION_START_TIME);
        if (isShowCountDown && countDownObj != null)
        {
            yield return new WaitForSeconds(NUM_COUNT_TIME);
        }
        DoEffectFinishCallBackList();
    }

    /// <summary>The start effect is over (or cut short): what waited for it runs.</summary>
    public void DoEffectFinishCallBackList()
    {
        _isPlayingCompetitionStart = false;
        List<Action> callBacks = new List<Action>(_startEffectCallBacks);
        _startEffectCallBacks.Clear();
        foreach (Action callBack in callBacks)
        {
            callBack();
        }
    }

    #endregion

    #region rounds

    /// <summary>A round ends: its effect plays, then what it was played for is done.</summary>
    public void playTurnEffect(OCFAST_EFFECT_FUN fun)
    {
        Play(TimedEffectCo(TURN_TIME, fun));
    }

    public void playCompetitionFinishEffect()
    {
        Play(TimedEffectCo(COMPETITION_FINISH_TIME, OCFAST_EFFECT_FUN.OC_FINISH));
    }

    private IEnumerator TimedEffectCo(float time, OCFAST_EFFECT_FUN fun)
    {
        yield return new WaitForSeconds(time);
        DoEffectFunction(fun);
    }

    public bool isPlayingClickConitnue()
    {
        return _isPlayingClickContinue;
    }

    /// <summary>The banner of the player's round (through, out, second, first).</summary>
    public void playClickConitnueEffect(OCFAST_CONTINUE_TYPE type, OCFAST_EFFECT_FUN fun)
    {
        Play(clickConitnueEffectCo(type, fun));
    }

    public IEnumerator clickConitnueEffectCo(OCFAST_CONTINUE_TYPE type, Action onEnd)
    {
        yield return clickConitnueEffectCo(type, OCFAST_EFFECT_FUN.None);
        if (onEnd != null)
        {
            onEnd();
        }
    }

    public IEnumerator clickConitnueEffectCo(OCFAST_CONTINUE_TYPE type, OCFAST_EFFECT_FUN fun)
    {
        _isPlayingClickContinue = true;
        yield return new WaitForSeconds(CLICK_CONTINUE_TIME);
        _isPlayingClickContinue = false;
        DoEffectFunction(fun);
        if (isNeedPlayNextRoundEffect)
        {
            isNeedPlayNextRoundEffect = false;
            playTurnEffect(OCFAST_EFFECT_FUN.OC_SET_HISTORY);
        }
    }

    /// <summary>What an effect was played for: the round's history is refreshed, or the screen shows the new state.</summary>
    private void DoEffectFunction(OCFAST_EFFECT_FUN fun)
    {
        OCFastCompetitionManager manager = OCFastCompetitionManager.GetInstance();
        switch (fun)
        {
            case OCFAST_EFFECT_FUN.OC_SET_HISTORY:
            case OCFAST_EFFECT_FUN.OC_NEXT_TURN:
                isNeedSetHistory = false;
                manager.setHistoryNextRoundData(true);
                break;
            case OCFAST_EFFECT_FUN.None:
                break;
            default:
                if (isNeedSetHistory)
                {
                    isNeedSetHistory = false;
                    manager.setHistoryNextRoundData(true);
                }
                manager.callProtocolListener(OCFastCompetitionManager.EventType.ROOM_INFO);
                break;
        }
    }

    #endregion

    #region buttons

    /// <summary>Counts down on the given object before the competition starts.</summary>
    public void playNumCountEffect(GameObject target)
    {
        countDownObj = target;
        if (target != null)
        {
            target.SetActive(true);
        }
    }

    /// <summary>The start button comes up.</summary>
    public void playStartBtnEffect(GameObject button)
    {
        if (button != null)
        {
            button.SetActive(true);
            TweenScale.Begin(button, 0.2f, Vector3.one);
        }
    }

    #endregion

    /// <summary>Every effect stops; with isClearDelay the waiting ones go too.</summary>
    public void ClearAllOCEffect(bool isClearDelay)
    {
        foreach (Coroutine coroutine in _playing)
        {
            if (coroutine != null)
            {
                UIManager.GetInstance().StopCoroutine(coroutine);
            }
        }
        _playing.Clear();
        _isPlayingClickContinue = false;
        _isPlayingCompetitionStart = false;
        isNeedPlayNextRoundEffect = false;
        if (isClearDelay)
        {
            _delayedEffects.Clear();
        }
    }
}
