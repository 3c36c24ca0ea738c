/*
 * Sends ping statistics through a network agent at a fixed interval. StartReporter runs a loop
 * coroutine on the agent that emits a ping stat for the current category every five seconds, and
 * StopReporter stops that coroutine.
 */
using System.Collections;
using UnityEngine;

public class ZenvalorConnectionReporter {
    private const float PING_STAT_INTERVAL = 5.0f;

    private Coroutine coroutine;

    public ZenvalorConnectionReporter(ZenvalorNetworkAgent agent) {
        _agent = agent;
    }

    public void StopReporter() {
        if (coroutine != null) {
            _agent.StopCoroutine(coroutine);
            this.coroutine = null;
        }
    }

    public void StartReporter() {
        // Starting while a loop is already running does nothing, so repeated calls never stack
        // loops.
        if (coroutine == null) {
            this.coroutine = this._agent.StartCoroutine(LoopCoroutine());
        }
    }

    public void SetCategory(RealTimeNetworkAgent.EmitCategory categoryType) {
        category = categoryType;
    }

    private IEnumerator LoopCoroutine() {
        WaitForSeconds secondWait = new WaitForSeconds(PING_STAT_INTERVAL);
        while (true) {
            // Emits right away on start, then after each wait. The category is read on every pass,
            // so SetCategory takes effect from the next emission.
            _agent.EmitPingStat(category);
            yield return secondWait;
        }
    }

    ZenvalorNetworkAgent _agent;
    RealTimeNetworkAgent.EmitCategory category;
}
