/*
 * Creates an empty GameObject carrying an ArenaResultAnimationAgent, gives the agent the battle
 * camera, and exposes it as the result animation agent; Destroy removes that GameObject.
 */
using UnityEngine;
using Wizard;
using Wizard.Battle;
using Wizard.Battle.Presenter;
using Wizard.Battle.View;


public class ArenaResultAnimationHandler : IResultAnimationHandler
{
    private readonly GameObject              m_resultAnimationAgentObj;
    private readonly ArenaResultAnimationAgent  m_resultAnimationAgentIns;

    public ResultAnimationAgent m_resultAnimationAgent => m_resultAnimationAgentIns;

    public ArenaResultAnimationHandler(BattleCamera battleCamera)
    {
        // 初期化(Animation(Asset)ノロード)
        m_resultAnimationAgentObj = new GameObject();
        m_resultAnimationAgentIns = m_resultAnimationAgentObj.AddComponent<ArenaResultAnimationAgent>();
        // GetComponent on the new GameObject finds the agent added just above, since it is that
        // object's only component of this type.
        m_resultAnimationAgentIns.GetComponent<ArenaResultAnimationAgent>().SetBattleCamera( battleCamera );
    }

    public void Destroy()
    {
        GameObject.Destroy( m_resultAnimationAgentObj );
    }
}
