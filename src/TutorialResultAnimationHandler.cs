/*
 * Owns the tutorial result agent's lifetime. It creates a new GameObject carrying a
 * TutorialResultAnimationAgent, gives it the battle camera at construction and exposes it as the
 * base ResultAnimationAgent. Destroy removes that GameObject and the agent with it.
 */
using UnityEngine;

public class TutorialResultAnimationHandler : IResultAnimationHandler 
{
    private readonly GameObject m_resultAnimationAgentObj;
    private readonly TutorialResultAnimationAgent m_resultAnimationAgentIns;
    public ResultAnimationAgent m_resultAnimationAgent { get { return m_resultAnimationAgentIns; } }

    public TutorialResultAnimationHandler(BattleCamera battleCamera)
    {
        m_resultAnimationAgentObj = new GameObject();
        m_resultAnimationAgentIns = m_resultAnimationAgentObj.AddComponent<TutorialResultAnimationAgent>();
        // The camera is set before any RunUI call, since RunUI reads m_BattleCamera.
        m_resultAnimationAgentIns.GetComponent<TutorialResultAnimationAgent>().SetBattleCamera(battleCamera);
    }
    public void Destroy()
    {
        Object.Destroy(m_resultAnimationAgentObj);
    }
}
