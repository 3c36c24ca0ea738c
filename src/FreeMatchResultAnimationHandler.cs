/*
 * Owns one free match result agent. The constructor creates a fresh GameObject, attaches the agent
 * and passes it the battle camera. Destroy removes that GameObject together with the agent.
 */
using UnityEngine;

public class FreeMatchResultAnimationHandler : IResultAnimationHandler
{
    readonly GameObject m_resultAnimationAgentObj;
    public ResultAnimationAgent m_resultAnimationAgent
    {
        get { return m_resultAnimationAgentIns; }
    }

    readonly FreeMatchResultAnimationAgent m_resultAnimationAgentIns;
    


    public FreeMatchResultAnimationHandler(BattleCamera battleCamera)
    {
        m_resultAnimationAgentObj = new GameObject();
        m_resultAnimationAgentIns = m_resultAnimationAgentObj.AddComponent<FreeMatchResultAnimationAgent>();
        m_resultAnimationAgentIns
            .GetComponent<FreeMatchResultAnimationAgent>().SetBattleCamera(battleCamera);
    }

    public void Destroy()
    {
        Object.Destroy(m_resultAnimationAgentObj);
    }
}
