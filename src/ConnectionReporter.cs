/*
 * Runs a callback repeatedly on a MonoBehaviour's coroutine: StartReporter begins a loop that
 * calls the report action at once and then after every interval seconds, and StopReporter ends it.
 * Only one loop exists at a time, because StartReporter does nothing while a coroutine is held.
 */
using System;
using System.Collections;
using UnityEngine;

public class ConnectionReporter {
    private const float DEFAULT_INTERVAL = 10f;

    private Coroutine coroutine;
    private readonly MonoBehaviour runner;
    private readonly Action report;
    private readonly float interval;

    public ConnectionReporter(MonoBehaviour runner, Action report, float interval = DEFAULT_INTERVAL) {
        this.runner = runner;
        this.report = report;
        this.interval = interval;
    }

    public void StopReporter() {
        if (coroutine != null) {
            runner.StopCoroutine(coroutine);
            coroutine = null;
        }
    }

    public void StartReporter() {
        // With no runner there is nothing to host the coroutine, so the call is ignored.
        if (coroutine == null && runner != null) {
            coroutine = runner.StartCoroutine(LoopCoroutine());
        }
    }

    private IEnumerator LoopCoroutine() {
        // One WaitForSeconds is built and reused each pass, so the interval is fixed when the loop
        // starts.
        var secondWait = new WaitForSeconds(interval);
        while (true) {
            Cute.EventExtension.Call(report);
            yield return secondWait;
        }
    }
}
