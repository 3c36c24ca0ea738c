/*
 * Fades a target object's alpha through a list of steps. Each step waits its delay, starts a
 * TweenAlpha towards its value over its time, then waits its waitTime, and the list restarts from
 * the first step while _loop is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class OCFastEffectAlphaChange : MonoBehaviour
{
    public float _delayStartTime;
    public GameObject tweenTarget;
    public GameObject tweenTarget2;
    public bool _autoStart;
    public bool _loop;

    [SerializeField]
    public List<OCFastEffectAlphaChangeParam> paramData;

    void Awake()
    {
        if (_autoStart)
            startTween();
    }

    public void startTween()
    {
        StartCoroutine(NumCountEffectCo());
    }

    IEnumerator NumCountEffectCo()
    {
        if (_delayStartTime > 0f)
            yield return new WaitForSeconds(_delayStartTime);

        int index = 0;
        // Steps run only while _loop is true; with it false the coroutine ends after the start
        // delay and no tween starts.
        while (_loop)
        {
            yield return NumCountEffectCo2(paramData[index]);
            if (++index >= paramData.Count)
                index = 0;
        }
    }

    IEnumerator NumCountEffectCo2(OCFastEffectAlphaChangeParam param)
    {
        if (param.delaytime > 0f)
            yield return new WaitForSeconds(param.delaytime);

        TweenAlpha.Begin(this.tweenTarget, param.time, param.value);
        yield return new WaitForSeconds(param.waitTime);
    }
}

public class OCFastEffectAlphaChangeParam : MonoBehaviour
{
    [SerializeField]
    public float delaytime;
    [SerializeField]
    public float time;
    [SerializeField]
    public float value;
    [SerializeField]
    public float waitTime;
}
