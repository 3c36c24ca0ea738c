/*
 * Starts each newly entered looping animator state at a random point in its clip, using the last
 * exited state to skip a repeat entry.
 */
using UnityEngine;

namespace Wizard
{
	public class ScenarioCharacterStateMachine : StateMachineBehaviour
	{
		private AnimatorStateInfo stateInfoBefore;


		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			AnimatorClipInfo info = animator.GetCurrentAnimatorClipInfo(0)[0];

			if (stateInfo.loop && stateInfo.fullPathHash != this.stateInfoBefore.fullPathHash)
			{
				// A transition time of zero jumps at once; Random.value gives a normalized start
				// time between 0 and 1.
				animator.CrossFade(info.clip.name, 0, 0, UnityEngine.Random.value);
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			this.stateInfoBefore = stateInfo;
		}
	}
}
