/*
 * Creates a new GameObject that carries a room-match result agent, exposes that agent through the
 * IResultAnimationHandler property, and destroys the object when Destroy is called.
 */
using UnityEngine;

public class RoomMatchResultAnimationHandler : IResultAnimationHandler
{
    private readonly GameObject m_resultAnimationAgentObj;
    private readonly RoomMatchResultAnimationAgent m_resultAnimationAgentIns;

    public ResultAnimationAgent m_resultAnimationAgent
    {
        get
        {
            return m_resultAnimationAgentIns;
        }
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="battleCamera">BattleCamera</param>
    public RoomMatchResultAnimationHandler(BattleCamera battleCamera)
    {
        // The agent receives the camera right after it is added, and Destroy removes this whole
        // object, agent included.
        m_resultAnimationAgentObj = new GameObject();
        m_resultAnimationAgentIns = m_resultAnimationAgentObj.AddComponent<RoomMatchResultAnimationAgent>();
        m_resultAnimationAgentIns.GetComponent<RoomMatchResultAnimationAgent>().SetBattleCamera(battleCamera);
    }

    /// <summary>
    /// 破棄
    /// </summary>
    public void Destroy()
    {
        Object.Destroy(m_resultAnimationAgentObj);
    }
}
