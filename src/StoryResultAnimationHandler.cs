/*
 * Creates a new GameObject with a StoryResultAnimationAgent set to the given battle camera,
 * exposes the agent as the base ResultAnimationAgent, and destroys that GameObject on Destroy.
 */
using UnityEngine;

public class StoryResultAnimationHandler : IResultAnimationHandler {
	private readonly GameObject m_resultAnimationAgentObj;
	private readonly StoryResultAnimationAgent m_resultAnimationAgentIns;

	public ResultAnimationAgent m_resultAnimationAgent {
		get { return m_resultAnimationAgentIns; }
	}

	public StoryResultAnimationHandler(BattleCamera battleCamera) {
		this.m_resultAnimationAgentObj = new GameObject();
		this.m_resultAnimationAgentIns = m_resultAnimationAgentObj.AddComponent<StoryResultAnimationAgent>();
		this.m_resultAnimationAgentIns.GetComponent<StoryResultAnimationAgent>().SetBattleCamera(battleCamera);
	}
	public void Destroy() {
		// Destroying the host object also removes the attached agent component.
		Object.Destroy(this.m_resultAnimationAgentObj);
	}
}
