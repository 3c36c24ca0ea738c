using UnityEngine;

/// <summary>
/// A state of a mecanim scene: the animator state it plays on entering.
/// </summary>
public class MecanimStateBase : MonoBehaviour
{
	[SerializeField]
	protected Animator m_animator;
	[SerializeField]
	protected string m_stateName;

	/// <summary>
	/// Plays the state from its start, or at its end when immediate.
	/// </summary>
	public virtual void OnEnter(bool isImmediate)
	{
		if (m_animator != null && !string.IsNullOrEmpty(m_stateName))
		{
			m_animator.Play(m_stateName, 0, isImmediate ? 1f : 0f);
		}
	}

	public virtual void OnExit()
	{
	}
}
