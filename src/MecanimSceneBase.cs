using UnityEngine;

/// <summary>
/// A group of mecanim states of which one is current; buttons change the current state.
/// </summary>
public class MecanimSceneBase : MonoBehaviour
{
	public MecanimStateBase CurrentState { get; private set; }

	/// <summary>
	/// Leaves the current state and enters state; the same state is entered again only when
	/// forced.
	/// </summary>
	public void ChangeState(MecanimStateBase state, bool isForce, bool isImmediate)
	{
		if (state == null || (!isForce && state == CurrentState))
		{
			return;
		}
		if (CurrentState != null)
		{
			CurrentState.OnExit();
		}
		CurrentState = state;
		state.OnEnter(isImmediate);
	}
}
