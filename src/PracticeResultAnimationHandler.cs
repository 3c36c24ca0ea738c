/*
 * Owns a practice result agent. The constructor creates a new GameObject, adds a
 * PracticeResultAnimationAgent to it and gives it the battle camera, the property exposes it as
 * the base agent type, and Destroy removes the GameObject together with the agent.
 */
using UnityEngine;

/// <summary>
/// プラクティスバトルのリザルトアニメーションを作成するクラス
/// </summary>
public class PracticeResultAnimationHandler : IResultAnimationHandler
{
	public ResultAnimationAgent m_resultAnimationAgent
	{
		get
		{
			return m_resultAnimationAgentIns;
		}
	}
	private readonly GameObject m_resultAnimationAgentObj;
	private readonly PracticeResultAnimationAgent m_resultAnimationAgentIns;

	/// <summary>
	/// リザルションアニメーションを行うエージェントを動的生成する
	/// </summary>
	/// <param name="battleCamera">リザルション演出を行うバトルカメラ</param>
	public PracticeResultAnimationHandler(BattleCamera battleCamera)
	{
		m_resultAnimationAgentObj = new GameObject();
		m_resultAnimationAgentIns = m_resultAnimationAgentObj.AddComponent<PracticeResultAnimationAgent>();
		m_resultAnimationAgentIns.GetComponent<PracticeResultAnimationAgent>().SetBattleCamera(battleCamera);
	}

	/// <summary>
	/// リザルションアニメーションエージェントを破棄する
	/// </summary>
	public void Destroy()
	{
		Object.Destroy(m_resultAnimationAgentObj);
	}
}
