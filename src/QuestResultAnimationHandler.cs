/*
 * Owns the quest result agent. The constructor creates a fresh GameObject, attaches a
 * QuestResultAnimationAgent and gives it the battle camera. Destroy removes that GameObject
 * together with the agent on it.
 */
using UnityEngine;
using wizard.solaire.Scripts.RMT.Game.Battle;

public class QuestResultAnimationHandler : IResultAnimationHandler
{
	private readonly GameObject _resultAnimationAgentObj;

	private readonly QuestResultAnimationAgent _resultAnimationAgentIns;

	public ResultAnimationAgent m_resultAnimationAgent => _resultAnimationAgentIns;

	public QuestResultAnimationHandler(BattleCamera battleCamera)
	{
		_resultAnimationAgentObj = new GameObject();
		_resultAnimationAgentIns = _resultAnimationAgentObj.AddComponent<QuestResultAnimationAgent>();
		_resultAnimationAgentIns.GetComponent<QuestResultAnimationAgent>().SetBattleCamera(battleCamera);
	}

	public void Destroy()
	{
		Object.Destroy(_resultAnimationAgentObj);
	}
}
