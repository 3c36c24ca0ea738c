/*
 * Owns the rank match result agent. The constructor creates a new GameObject, adds a
 * RankMatchResultAnimationAgent and passes it the battle camera. Destroy removes that GameObject,
 * taking the attached agent with it.
 */
using UnityEngine;
using wizard.solaire.Scripts.RMT.Game.Battle;

public class RankMatchResultAnimationHandler : IResultAnimationHandler
{
	private readonly GameObject m_resultAnimationAgentObj;

	private readonly RankMatchResultAnimationAgent m_resultAnimationAgentIns;

	public ResultAnimationAgent m_resultAnimationAgent => m_resultAnimationAgentIns;

	public RankMatchResultAnimationHandler(BattleCamera battleCamera)
	{
		m_resultAnimationAgentObj = new GameObject();
		m_resultAnimationAgentIns = m_resultAnimationAgentObj.AddComponent<RankMatchResultAnimationAgent>();
		m_resultAnimationAgentIns.GetComponent<RankMatchResultAnimationAgent>().SetBattleCamera(battleCamera);
	}

	public void Destroy()
	{
		Object.Destroy(m_resultAnimationAgentObj);
	}
}
